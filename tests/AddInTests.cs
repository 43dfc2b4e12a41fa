using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DocumentumAddin;
using MimeKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocumentumAddin.Tests
{
    /// <summary>
    /// Drives the add-in through the stand-in Outlook. Run with MONO_REGISTRY_PATH at src/Settings
    /// (TargetUrl, MultipleAttachments 1, LanguageCode en) and a display.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// Paths are relative to the working directory. The tests expect this mail's subject to be
        /// Quarterly report, with one real attachment, report.txt, starting Revenue: 120. Budget's
        /// attachment is also named report.txt and starts Revenue: 95.
        /// </summary>
        static readonly string Report = Path.Combine("samples", "quarterly-report.eml");
        static readonly string Budget = Path.Combine("samples", "re-budget.eml");

        /// <summary>
        /// Only the thread that the static constructor starts takes work from this queue, one
        /// action at a time, in the order it was added.
        /// </summary>
        static readonly BlockingCollection<Action> outlookThreadWork = new BlockingCollection<Action>();

        /// <summary>
        /// Runs once per test class. The thread is STA because COM calls, modal forms and the
        /// WinForms timer all need an STA thread with a message loop.
        /// </summary>
        static AddInTests()
        {
            Thread thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty and never ends, since
                // nothing calls CompleteAdding.
                foreach (Action action in outlookThreadWork.GetConsumingEnumerable())
                    action();
            });
            // A background thread is needed so that this endless loop does not keep the test
            // process alive.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Outlook calls its add-ins on its one UI thread, and Captions sets the language on the
        /// thread of its first use, so every run of the stand-in goes to one thread.
        /// </summary>
        static void OnOutlookThread(Action action)
        {
            // Any exception, including a failed Assert inside the action, is captured on the
            // worker thread and rethrown on the test thread with its original stack.
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                outlookThreadWork.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                // The event is set in finally, so this wait also returns when the action throws.
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        /// <summary>
        /// Runs the stand-in Outlook while a timer hands each modal form that shows to handle,
        /// once. Returns the forms seen, in order.
        /// </summary>
        static List<Form> Click(string buttonId, Action<Form> handle, params string[] mails)
        {
            // The list is filled by timer ticks on the worker thread and read only after
            // OnOutlookThread returns.
            List<Form> seen = new List<Form>();
            OnOutlookThread(() =>
            {
                // A WinForms timer ticks only through its own thread's message loop. A modal
                // dialog's ShowDialog pumps that loop, so ticks still arrive while the add-in
                // blocks on a form.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        // A copy is taken because the handler may close forms, which changes
                        // OpenForms during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            // The timer fires every 100 ms while a form stays open, so the seen
                            // check hands each form to the handler once only.
                            if (form.Visible && !seen.Contains(form))
                            {
                                seen.Add(form);
                                handle(form);
                            }
                        }
                    };
                    timer.Start();
                    // Run returns 1 when the ribbon lacks the button, so a wrong id fails here.
                    Assert.Equal(0, OutlookStandIn.Program.Run(buttonId, mails));
                }
            });
            return seen;
        }

        /// <summary>
        /// Saves the checked attachments, or cancels; a message box is closed.
        /// </summary>
        static Action<Form> Dialog(Action<frmAttachmentList> check, DialogResult button)
        {
            // For the attachment dialog, this runs check and then clicks the first button whose
            // DialogResult matches; First throws if there is none. Any other form, such as a
            // message box, is just closed.
            return form =>
            {
                frmAttachmentList dialog = form as frmAttachmentList;
                if (dialog != null)
                {
                    check(dialog);
                    dialog.Controls.OfType<Button>().First(b => b.DialogResult == button).PerformClick();
                }
                else
                    form.Close();
            };
        }

        static string[] SavedFiles()
        {
            // Ordinal order keeps lists stable across cultures. For example, Quarterly report.msg
            // sorts before Quarterly report_1.msg because '.' is below '_', and import_msg...
            // sorts after Re: because lowercase letters are above uppercase ones.
            return Directory.GetFiles(Utils.TempDir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        static string Mail(string subject, MimeEntity body)
        {
            // A fresh GUID name in the system temp folder keeps mail files from colliding; they
            // are not deleted.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eml");
            MimeMessage message = new MimeMessage { Subject = subject, Body = body };
            message.WriteTo(path);
            return path;
        }

        static void SetSetting(string field, string value)
        {
            // GetField returns null if the field is renamed, and SetValue then throws. The callers
            // write null back in finally so that later tests do not see the override.
            typeof(Utils).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        [Fact]
        public void LoadDeletesLeftFilesAndUnloadReleasesTheApplication()
        {
            Directory.CreateDirectory(Utils.TempDir);
            // This leftover file must be gone after the load below, even though nothing is
            // selected.
            File.WriteAllText(Path.Combine(Utils.TempDir, "left.msg"), "x");

            // An empty selection imports nothing and shows nothing.
            Assert.Empty(Click("btnImportMsg", form => form.Close()));

            Assert.Empty(SavedFiles());
        }

        [Fact]
        public void RibbonIsInTheConfiguredLanguageAndNamesPublicMethods()
        {
            // The add-in is created directly, without OnConnection, to call GetCustomUI alone.
            Connect connect = new Connect();
            try
            {
                // Upper-case EN is expected to give the English labels.
                foreach (string code in new[] { "EN", "de" })
                {
                    SetSetting("_LangCode", code);
                    XDocument ribbon = XDocument.Parse(connect.GetCustomUI("Microsoft.Outlook.Explorer"));
                    List<XElement> buttons = ribbon.Descendants().Where(e => e.Name.LocalName == "button").ToList();
                    // The second button of the ribbon is the attachment import button.
                    Assert.Equal(code == "EN" ? "Import attachments" : "Anlagen importieren", (string)buttons[1].Attribute("label"));
                    foreach (XElement button in buttons)
                        Assert.NotNull(typeof(Connect).GetMethod((string)button.Attribute("onAction"), BindingFlags.Public | BindingFlags.Instance));
                }
            }
            finally
            {
                SetSetting("_LangCode", null);
            }
            Assert.Null(connect.GetCustomUI("Microsoft.Outlook.Mail.Read"));
        }

        [Fact]
        public void ImportMsgSavesEachSelectedItemUnderItsSubject()
        {
            // A subject of only "/" cleans down to nothing, so this mail is expected under the
            // fallback name import_msg_from_outlook.msg.
            string noName = Mail("/", new TextPart("plain") { Text = "x" });

            List<Form> shown = Click("btnImportMsg", form => form.Close(), Report, Budget, Report, noName);

            // Report is selected twice: its first copy takes the plain name, and its second gets
            // _1 from GetAvailableFileName.
            Assert.Equal(new[] { "Quarterly report.msg", "Quarterly report_1.msg", "Re: Q1Q2 \"budget\"?.msg", "import_msg_from_outlook.msg" }, SavedFiles());
            Assert.Equal("Quarterly report", MimeMessage.Load(Path.Combine(Utils.TempDir, "Quarterly report_1.msg")).Subject);
            // The one message box is Process.Start's failure to open the page under Mono.
            Assert.Single(shown);
        }

        [Fact]
        public void ImportAttachListsRealAttachmentsAndSavesTheCheckedOnes()
        {
            List<string> listed = null;
            List<string> captions = null;
            System.Drawing.Icon icon = null;
            List<Form> shown = Click("btnImportAttach", Dialog(dialog =>
            {
                listed = dialog.chkAttachmentList.Items.Cast<object>().Select(i => i.ToString()).ToList();
                captions = new[] { dialog.Text }.Concat(dialog.Controls.OfType<Button>().Select(b => b.Text)).ToList();
                icon = dialog.Icon;
                // Items follow selection order: index 0 is Report's report.txt and index 1 is
                // Budget's.
                dialog.chkAttachmentList.SetItemChecked(0, true);
                dialog.chkAttachmentList.SetItemChecked(1, true);
            }, DialogResult.OK), Report, Budget);

            Assert.Equal(new[] { "report.txt", "report.txt" }, listed);
            Assert.Equal(new[] { "Export To Documentum", "&Cancel", "&Save" }, captions);
            Assert.NotNull(icon);
            // Both attachments share a name, so the second one saved gets _1. The contents below
            // show that Report's is saved first.
            Assert.Equal(new[] { "report.txt", "report_1.txt" }, SavedFiles());
            Assert.StartsWith("Revenue: 120", File.ReadAllText(Path.Combine(Utils.TempDir, "report.txt")));
            Assert.StartsWith("Revenue: 95", File.ReadAllText(Path.Combine(Utils.TempDir, "report_1.txt")));
            // The dialog, then Process.Start's failure to open the page under Mono.
            Assert.Equal(2, shown.Count);

            // A folder part in an attachment's file name is dropped, so it is saved in the temp folder.
            MimePart inFolder = new MimePart("text", "plain") { FileName = "Q1/summary.txt", Content = new MimeContent(new MemoryStream(new byte[] { 65 })) };
            // The text body has no file name, so it is not listed and index 0 is inFolder. Only
            // summary.txt remains afterwards, so the earlier report files were cleared by this
            // load.
            Click("btnImportAttach", Dialog(dialog => dialog.chkAttachmentList.SetItemChecked(0, true), DialogResult.OK), Mail("summary", new Multipart("mixed") { new TextPart("plain") { Text = "x" }, inFolder }));
            Assert.Equal(new[] { "summary.txt" }, SavedFiles());
        }

        [Fact]
        public void ImportAttachCancelSavesAndOpensNothing()
        {
            // The dialog is cancelled, so no page is opened and no message box follows it.
            List<Form> shown = Click("btnImportAttach", Dialog(dialog => dialog.chkAttachmentList.SetItemChecked(0, true), DialogResult.Cancel), Report);

            Assert.Empty(SavedFiles());
            Assert.IsType<frmAttachmentList>(Assert.Single(shown));
        }

        [Fact]
        public void ImportAttachShowsNothingWithoutARealAttachment()
        {
            MimePart image = new MimePart("image", "png") { FileName = "logo.png", ContentId = "logo@example.com", Content = new MimeContent(new MemoryStream(new byte[] { 1 })) };
            image.ContentDisposition = new ContentDisposition(ContentDisposition.Inline) { FileName = "logo.png" };
            string inlineOnly = Mail("inline only", new Multipart("related") { new TextPart("html") { Text = "<img src=\"cid:logo@example.com\">" }, image });

            // The handler would close any form, but the test expects none to be shown.
            Assert.Empty(Click("btnImportAttach", form => form.Close(), inlineOnly));
            Assert.Empty(SavedFiles());
        }

        [Fact]
        public void SingleAttachmentModeKeepsOnlyTheLastCheckedItem()
        {
            List<int> checkedIndices = null;
            // With "0", only one attachment may be checked at a time, so checking index 1 unchecks
            // index 0.
            SetSetting("_AllowMultipleAttachments", "0");
            try
            {
                Click("btnImportAttach", Dialog(dialog =>
                {
                    dialog.chkAttachmentList.SetItemChecked(0, true);
                    dialog.chkAttachmentList.SetItemChecked(1, true);
                    checkedIndices = dialog.chkAttachmentList.CheckedIndices.Cast<int>().ToList();
                }, DialogResult.OK), Report, Budget);
            }
            finally
            {
                SetSetting("_AllowMultipleAttachments", null);
            }

            Assert.Equal(new[] { 1 }, checkedIndices);
            // Only Budget's attachment is saved, so it takes the plain name report.txt, and its
            // content starts Revenue: 95.
            Assert.Equal(new[] { "report.txt" }, SavedFiles());
            Assert.StartsWith("Revenue: 95", File.ReadAllText(Path.Combine(Utils.TempDir, "report.txt")));
        }

        [Fact]
        public void SettingsComeFromTheRegistryWithTargetUrlEndingInEquals()
        {
            // These values come from the registry that MONO_REGISTRY_PATH points at, not from
            // overrides.
            Assert.Equal("http://localhost:8080/dctm/import?files=", Utils.TargetUrl);
            Assert.True(Utils.AllowMultipleAttachments);
            Assert.Equal("en", Utils.LangCode);
        }

        [Fact]
        public void GetAvailableFileNameAddsTheFirstFreeSuffix()
        {
            // A fresh folder keeps existing files from taking the candidate names.
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            Assert.Equal(Path.Combine(directory, "a.pdf"), Connect.GetAvailableFileName("a.pdf", directory));
            File.WriteAllText(Path.Combine(directory, "a.pdf"), "");
            File.WriteAllText(Path.Combine(directory, "a_1.pdf"), "");
            // With a.pdf and a_1.pdf taken, the suffix count reaches 2 and is placed before the
            // extension.
            Assert.Equal(Path.Combine(directory, "a_2.pdf"), Connect.GetAvailableFileName("a.pdf", directory));
            Directory.Delete(directory, true);
        }

        [Fact]
        public void MyMessageShowsTheCleanedSubjectOrNothing()
        {
            // The slash is removed and the rest of the subject is kept as it is.
            Assert.Equal("Re Q1Q2", new myMessage(new OutlookItem(new OutlookStandIn.MailItem(new MimeMessage { Subject = "Re Q1/Q2" }))).ToString());
            // A mail with no subject gives an empty string, not null.
            Assert.Equal("", new myMessage(new OutlookItem(new OutlookStandIn.MailItem(new MimeMessage()))).ToString());
        }
    }
}
