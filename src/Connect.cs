using Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Win32;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Diagnostics;
using System.Security.Permissions;
using System.Security;

namespace DocumentumAddin
{
    /// <summary>
    /// Outlook finds and loads the add-in through this COM Guid and ProgId. If either changes, the
    /// add-in is a different COM class and has to be registered again.
    /// </summary>
    [Guid("81172534-28B0-43C3-9292-7AECDE173DF5"), ProgId("DocumentumAddin.Connect")]
    public class Connect : Extensibility.IDTExtensibility2, Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Separates the saved file paths inside the single URL query value.
        /// </summary>
        const string DELIMITER = "*";
        private Microsoft.Office.Interop.Outlook.Application applicationObject;
        private object addInInstance;

        public Connect()
        {
        }

        /// <summary>
        /// Implements OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification when the add-in is loaded into Outlook.
        /// </summary>
        /// <param name="application">Outlook Application instance.</param>
        /// <param name="connectMode">Connection mode.</param>
        /// <param name="addInInst">Add-in COM  instance.</param>
        /// <param name="custom">Array of parameters that are host application specific.</param>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            // Any failure here, including the temp-file cleanup, is shown to the user and not
            // thrown back to Outlook.
            try
            {
                //keep Outlook Application instance.
                this.applicationObject = (Microsoft.Office.Interop.Outlook.Application)application;
                this.addInInstance = addInInst;
                // Removes files saved in earlier sessions. This runs only at load, so files handed
                // to the web page stay on disk until the next start.
                Utils.DeleteOldTempFiles();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        //uniquify filenames
        public static string GetAvailableFileName(string originalFileName, string directory)
        {
            // Returns the first path that does not exist yet. For example, if "Report.pdf" exists
            // the result is "Report_1.pdf", and if that exists too it is "Report_2.pdf". Suffixes
            // _1 through _1001 are tried before it throws. The file is not created here, so each
            // returned path must be saved before the next call, or two calls can return the same
            // path.
            string nameOnly = Path.GetFileNameWithoutExtension(originalFileName);
            string extension = Path.GetExtension(originalFileName);
            string resultPath = Path.Combine(directory, originalFileName);
            if (!File.Exists(resultPath))
                return resultPath;
            for (int i = 1; ; ++i)
            {
                resultPath = Path.Combine(directory, nameOnly + "_" + i.ToString() + extension);
                if (!File.Exists(resultPath))
                    return resultPath;
                if (i > 1000) // we might have to delete some tempfiles
                    throw new ApplicationException(string.Format("Problem Locating File loation. Directory: {0} File name: {1}", directory, originalFileName));
            }
        }


        /// <summary>
        /// Implements OnDisconnection method of the IDTExtensibility2 interface.
        /// Receives notification when the add-in is unloaded.
        /// </summary>
        /// <param name="disconnectMode">Disconnection mode.</param>
        /// <param name="custom">Array of parameters that are host application specific.</param>
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            // Releases the Application reference that OnConnection kept. GC.Collect then lets
            // finalizers release any item wrappers not released explicitly.
            if (this.applicationObject != null)
                Marshal.ReleaseComObject(this.applicationObject);
            GC.Collect();
        }

        /// <summary>
        /// Implements OnAddInsUpdate method of the IDTExtensibility2.
        /// </summary>
        /// <param name="custom">Array of parameters that are host application specific.</param>
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        /// Implements OnStartupComplete method of the IDTExtensibility2 interface
        /// Receives notification that the host application have completed init and it has loaded add-ins.
        /// </summary>
        /// <param name="custom">Array of parameters that are host application specific.</param>
        public void OnStartupComplete(ref System.Array custom)
        {

        }

        /// <summary>
        /// Implements OnBeginShutdown method of the IDTExtensibility interface.
        /// This method is called before host application unloads the Add-Ins.
        /// Receives notification that the application is being unloaded.
        /// </summary>
        /// <param name="custom">Array of parameters that are host application specific.</param>
        public void OnBeginShutdown(ref System.Array custom)
        {
        }

        /// <summary>
        /// Return XML for ribbon UI.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            try
            {
                string resourceFile = "RibbonUI.xml";
                // Only "en", in any letter case, selects the English ribbon. Every other language
                // code gets RibbonUI.xml.
                if (Utils.LangCode.Equals("en", StringComparison.InvariantCultureIgnoreCase))
                {
                    resourceFile = "RibbonUI_en.xml";
                }

                //Open "Mail" tab.
                if (RibbonID == "Microsoft.Outlook.Explorer")
                    return GetResource(resourceFile);

                return null;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Manifest resource names carry namespace and folder prefixes, so they are matched by
        /// suffix and the first match is returned. Returns null when no name matches.
        /// </summary>
        private string GetResource(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (resourceNames[i].EndsWith(resourceName))
                {
                    using (StreamReader resourceReader = new StreamReader(
                        asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            string result = resourceReader.ReadToEnd();
                            resourceReader.Close();
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        //this method implements relevant ribbon action, 
        //specified in XML file by "onAction" attribute of one of the ribbon controls
        public void ImportMsg(Microsoft.Office.Core.IRibbonControl control)
        {
            // Saves every selected item as a .msg file in the temp folder and opens the target
            // page with all the paths. An empty selection does nothing.
            try
            {
                if (applicationObject.ActiveExplorer().Selection.Count > 0)
                {
                    string filenames = "";

                    // the path to export the msg files to
                    string exportPath = Utils.TempDir;

                    if (!Directory.Exists(exportPath))
                    {
                        Directory.CreateDirectory(exportPath);
                    }

                    // cycle through all items of the current selection
                    Outlook.Selection sel = applicationObject.ActiveExplorer().Selection;
                    // Outlook collections are 1-based, so i runs from 1 to Count.
                    for (int i = 1; i <= sel.Count; i++)
                    {
                        // the MAPI item 
                        OutlookItem itmTmp = new OutlookItem(applicationObject.ActiveExplorer().Selection[i]);

                        string fileName = "";
                        string origName;

                        // Reading the subject can fail. An empty subject after invalid characters
                        // are removed also falls back to the fixed name. Name clashes are resolved
                        // below.
                        try
                        {
                            fileName = itmTmp.Subject;
                            fileName = Utils.RemoveInvalidFileNameChars(fileName);
                            if (fileName != "" && fileName != null)
                            {
                                origName = fileName + ".msg";
                            }
                            else
                            {
                                origName = "import_msg_from_outlook.msg";
                            }
                        }
                        catch (Exception)
                        {
                            origName = "import_msg_from_outlook.msg";
                        }

                        // The save follows directly, so the next call sees this file and picks a
                        // new suffix.
                        fileName = GetAvailableFileName(origName, exportPath);
                        // save the item as msg
                        itmTmp.SaveAs(fileName, Outlook.OlSaveAsType.olMSG);

                        // Releases the item wrapper after saving, so it is not held for the rest
                        // of the loop.
                        itmTmp.ReleaseComObject();

                        // append file to request
                        if (filenames != "")
                            filenames += DELIMITER;
                        filenames += fileName;

                    }

                    // open browser and attach all files stored in sel
                    // Starting a URL through the shell opens it in the default browser.
                    Process.Start(Utils.TargetUrl + Uri.EscapeDataString(filenames));

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        // this method implements relevant ribbon action, 
        // specified in XML file by "onAction" attribute of one of the ribbon controls
        public void ImportAttach(Microsoft.Office.Core.IRibbonControl control)
        {
            // Failures during collecting, saving or opening the page are shown to the user, not
            // thrown to Outlook.
            try
            {
                FillAttachmentList();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        // the method to handle the selected items and fill the attachments list
        private void FillAttachmentList()
        {
            // Collects the attachments that count as real from all selected items and lets the
            // user pick from a checklist. Nothing is shown when the selection is empty or has no
            // such attachment.
            try
            {
                // get the current selection
                Outlook.Selection sel = applicationObject.ActiveExplorer().Selection;
                // check if there is any selection
                if (sel.Count < 1) return;
                // used to store all mail item attachments
                System.Collections.Generic.List<AttachmentWrapper> attachments = new System.Collections.Generic.List<AttachmentWrapper>();
                // cycle through all selected items and pick up all attachments
                for (int i = 1; i < sel.Count + 1; i++)
                {
                    OutlookItem itmTmp = new OutlookItem(sel[i]);
                    // if the selected item has any attachments
                    if (itmTmp.Attachments.Count > 0)
                    {
                        // copy all real attachments into the attachments list
                        int j = 1;
                        // Attachments is 1-based, so j runs from 1 to Count. An attachment that
                        // fails is reported and skipped, and the loop goes on.
                        while (j < itmTmp.Attachments.Count + 1)
                        {
                            try
                            {
                                Outlook.Attachment attachment = itmTmp.Attachments[j];
                                if (Utils.IsAttachmentReal(attachment))
                                {
                                    AttachmentWrapper item = new AttachmentWrapper(attachment);
                                    attachments.Add(item);
                                }
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show(e.ToString());
                            }
                            j++;
                        }
                    }
                }
                // check if we've got any attachments
                if (attachments.Count == 0) return;

                // display the attach. selector frmAttachmentList
                frmAttachmentList frm = new frmAttachmentList();
                // the string to hold the file names to be attached to the request
                string filenames = "";
                try
                {
                    //fill the attach. list
                    frm.chkAttachmentList.Items.AddRange(attachments.ToArray());

                    // the path to export the attachments to
                    string exportPath = Utils.TempDir;

                    // The folder is created before the dialog is shown, so it exists when the
                    // checked items are saved.
                    if (!Directory.Exists(exportPath))
                    {
                        Directory.CreateDirectory(exportPath);
                    }

                    // show the stuff to the user and wait
                    DialogResult result = frm.ShowDialog();

                    switch (result)
                    {

                        case DialogResult.OK:
                            // save all checked attachments
                            for (int j = 0; j < frm.chkAttachmentList.CheckedItems.Count; j++)
                            {
                                // save attachment to drive
                                Outlook.Attachment att = ((AttachmentWrapper)frm.chkAttachmentList.CheckedItems[j]).getAttachment();
                                // Each name gets a fresh path right before its save. For example,
                                // two attachments named "a.pdf" become "a.pdf" and "a_1.pdf". Any
                                // folder part of the name is dropped, so the file stays in exportPath.
                                string fileName = GetAvailableFileName(Path.GetFileName(att.FileName), exportPath);
                                att.SaveAsFile(fileName);
                                // append file to request
                                if (filenames != "")
                                    filenames += DELIMITER;
                                // Here each path is escaped on its own, and the delimiter is
                                // appended unescaped.
                                filenames += Uri.EscapeDataString(fileName);
                            }

                            break;
                        // A cancel leaves filenames empty, so no page is opened.
                        case DialogResult.Cancel:
                            break;

                    }

                }
                finally
                {
                    // The checked items are read before the form is closed and disposed.
                    frm.Close();
                    frm.Dispose();
                }
                // The page opens only when at least one attachment was saved.
                if (filenames != "")
                {
                    // open browser and attach all files stored in frm.chkAttachmentList

                    Process.Start(Utils.TargetUrl + filenames);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return;
            }
        }

    }
}
