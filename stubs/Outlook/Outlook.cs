// Stand-in for Outlook, the host program that loads this add-in; it is no mail client. It loads
// the add-in registered under the ProgId DocumentumAddin.Connect, makes the given mail files the
// active explorer's selection, clicks one button of the add-in's ribbon and unloads the add-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using MimeKit;
using Ol = Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public static class Program
    {
        const string AddInProgId = "DocumentumAddin.Connect";

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Outlook.exe BUTTON-ID MAIL.eml...");
                return 2;
            }
            return Run(args[0], args.Skip(1).ToArray());
        }

        /// <summary>
        /// Loads the add-in with the mails as the selection, clicks the button and unloads it.
        /// Returns 1 when the ribbon has no button with that id.
        /// </summary>
        public static int Run(string buttonId, params string[] mailFiles)
        {
            Application application = new Application(mailFiles.Select(f => new MailItem(MimeMessage.Load(f))));
            object addIn = CreateAddIn();
            IDTExtensibility2 extensibility = (IDTExtensibility2)addIn;
            Array custom = new object[0];
            extensibility.OnConnection(AsComObject(application), ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
            extensibility.OnStartupComplete(ref custom);
            try
            {
                string ribbon = ((IRibbonExtensibility)addIn).GetCustomUI("Microsoft.Outlook.Explorer");
                List<XElement> buttons = XDocument.Parse(ribbon).Descendants().Where(e => e.Name.LocalName == "button").ToList();
                XElement button = buttons.FirstOrDefault(b => (string)b.Attribute("id") == buttonId);
                if (button == null)
                {
                    Console.Error.WriteLine("The ribbon has no button " + buttonId + "; it has: "
                        + string.Join(", ", buttons.Select(b => (string)b.Attribute("id"))));
                    return 1;
                }
                // Outlook calls the onAction method by name when the button is clicked.
                addIn.GetType().GetMethod((string)button.Attribute("onAction"))
                    .Invoke(addIn, new object[] { new RibbonControl() });
                return 0;
            }
            finally
            {
                extensibility.OnBeginShutdown(ref custom);
                extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }
        }

        /// <summary>
        /// Creates the class that the add-in's assembly registers under its ProgId.
        /// </summary>
        static object CreateAddIn()
        {
            Type type = Assembly.Load("DocumentumAddin").GetTypes().First(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == AddInProgId));
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Outlook hands COM objects to its add-ins. Calls through the result reach obj, and
        /// what they return comes back as COM objects too.
        /// </summary>
        internal static object AsComObject(object obj)
        {
            return Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(obj), typeof(ComObject));
        }
    }

    [ComImport, Guid("C1CB84F5-74EF-446B-A269-8D0C9688654F")]
    class ComObject
    {
    }

    class RibbonControl : IRibbonControl
    {
    }

    [ComVisible(true)]
    public class Application : Ol.Application
    {
        readonly Explorer explorer;

        public Application(IEnumerable<MailItem> selection)
        {
            explorer = new Explorer(new Selection(selection.Select(Program.AsComObject).ToList()));
        }

        public Ol.Explorer ActiveExplorer()
        {
            return explorer;
        }
    }

    [ComVisible(true)]
    public class Explorer : Ol.Explorer
    {
        public Explorer(Ol.Selection selection)
        {
            Selection = selection;
        }

        public Ol.Selection Selection { get; private set; }
    }

    [ComVisible(true)]
    public class Selection : Ol.Selection
    {
        readonly List<object> items;

        public Selection(List<object> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public object this[int Index]
        {
            get { return items[Index - 1]; }
        }
    }

    /// <summary>
    /// A mail read from a MIME file; saved as .msg it is written back as MIME.
    /// </summary>
    [ComVisible(true)]
    public class MailItem : Ol.MailItem
    {
        readonly MimeMessage message;

        public MailItem(MimeMessage message)
        {
            this.message = message;
            Attachments = new Attachments(message.BodyParts.OfType<MimePart>()
                .Where(p => p.FileName != null).Select(p => new Attachment(p)).ToList());
        }

        public string Subject
        {
            get { return message.Subject; }
        }

        public Ol.Attachments Attachments { get; private set; }

        public void SaveAs(string Path, Ol.OlSaveAsType Type)
        {
            message.WriteTo(Path);
        }
    }

    [ComVisible(true)]
    public class Attachments : Ol.Attachments
    {
        readonly List<Attachment> items;

        public Attachments(List<Attachment> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Ol.Attachment this[int Index]
        {
            get { return items[Index - 1]; }
        }
    }

    /// <summary>
    /// A MIME part with a file name. Its property accessor knows the content id and, for an
    /// inline part with a content id, the attach flags 4; any other property is missing.
    /// </summary>
    [ComVisible(true)]
    public class Attachment : Ol.Attachment, Ol.PropertyAccessor
    {
        const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";
        const string PR_ATTACH_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
        const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        readonly MimePart part;

        public Attachment(MimePart part)
        {
            this.part = part;
        }

        public string FileName
        {
            get { return part.FileName; }
        }

        public Ol.OlAttachmentType Type
        {
            get { return Ol.OlAttachmentType.olByValue; }
        }

        public Ol.PropertyAccessor PropertyAccessor
        {
            get { return this; }
        }

        public void SaveAsFile(string Path)
        {
            using (FileStream stream = File.Create(Path))
                part.Content.DecodeTo(stream);
        }

        public dynamic GetProperty(string SchemaName)
        {
            if (part.ContentId != null)
            {
                if (SchemaName == PR_ATTACH_CONTENT_ID)
                    return part.ContentId;
                if (SchemaName == PR_ATTACH_FLAGS && !part.IsAttachment)
                    return 4;
            }
            throw new COMException("The property " + SchemaName + " is missing.", MAPI_E_NOT_FOUND);
        }
    }
}
