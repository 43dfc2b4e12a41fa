/*
 * Static helpers shared by the add-in: file-name cleanup, the per-user temp folder and its
 * cleanup, settings read from the local machine registry, and the test that decides which
 * attachments are offered. TempDir is where Connect writes exported files, and DeleteOldTempFiles
 * empties it when Outlook loads the add-in. Each registry setting is cached in a static field
 * after its first successful read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data;
using Microsoft.Office.Core;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DocumentumAddin
{
    public class Utils
    {
        public enum menuOptions : int
        {
            BUTTON_ATTACHMENT = 0,
            BUTTON_MESSAGE = 1
        }

        /// <summary>
        /// This is appended to the local application data path by plain concatenation. The leading
        /// backslash separates the two parts, and the trailing one makes TempDir end in a
        /// separator.
        /// </summary>
        const string TEMPDIR = "\\SAMPLEVENDOR_DCTM_ADDIN\\temp\\";

        //To get ext. chars.
        public static string RemoveInvalidFileNameChars(string strFileName)
        {
            // Every invalid character is removed rather than replaced, so on Windows "Re: a/b"
            // becomes "Re ab". A name made only of such characters becomes "", and a null name
            // throws at the first Replace.
            System.Char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char invalid in invalidChars)
            {
                strFileName = strFileName.Replace(invalid.ToString(), "");
            }
            return strFileName;
        }

        public static void DeleteOldTempFiles()
        {
            try
            {

                string exportPath = TempDir;

                if (Directory.Exists(exportPath))
                {
                    // Only files directly in the folder are deleted; subfolders are left alone. A
                    // file that cannot be deleted is reported, and the loop moves on to the next
                    // one.
                    string[] files = Directory.GetFiles(exportPath);
                    foreach (string file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Delete File failed: " + e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }



        public static string TempDir
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return appData + TEMPDIR;
            }
        }

        private static string _TargetUrl;
        public static string TargetUrl
        {
            get
            {
                // If the key or the value is missing, the null result throws and nothing is
                // cached, so each later read tries the registry again.
                if (_TargetUrl == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NESS\DCTM_AddIn"))
                        _TargetUrl = key.GetValue("TargetUrl").ToString();
                    // Callers append the file list directly after this value, so it must end in
                    // "="; for example, a value ending in "?files" becomes "?files=".
                    if (!_TargetUrl.EndsWith("="))
                        _TargetUrl += '=';
                }
                return _TargetUrl;
            }
        }

        private static string _AllowMultipleAttachments;
        public static bool AllowMultipleAttachments
        {
            get
            {
                if (_AllowMultipleAttachments == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NESS\DCTM_AddIn"))
                        _AllowMultipleAttachments = key.GetValue("MultipleAttachments").ToString();
                }

                // Only the exact string "1" turns the setting on; values such as "true" or "01"
                // count as off.
                return _AllowMultipleAttachments == "1";
            }
        }

        private static string _LangCode;
        public static string LangCode
        {
            get
            {
                if (_LangCode == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NESS\DCTM_AddIn"))
                        _LangCode = key.GetValue("LanguageCode").ToString();
                }

                return _LangCode;
            }
        }

        public static bool IsAttachmentReal(Microsoft.Office.Interop.Outlook.Attachment attachment)
        {
            // An attachment counts as real when its content id does not start with its file
            // name and its attach flags are not 4.
            Microsoft.Office.Interop.Outlook.PropertyAccessor olPA = attachment.PropertyAccessor;
            string contentId = "";
            bool retVal = false;
            try
            {
                int attachFlags = olPA.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");
                contentId = olPA.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E");

                if (!contentId.StartsWith(attachment.FileName) && attachFlags != 4)
                    retVal = true;
            }
            catch (Exception)
            {
                // This branch runs when reading a property or doing the comparison throws.
                // contentId is still "" unless the content id was already read, so here only a
                // by-value attachment with no content id counts as real.
                if (attachment.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue && contentId == "")
                    retVal = true;
                else
                    retVal = false;
            }
            return retVal;
        }
    }


}
