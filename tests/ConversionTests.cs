/*
 * Runs each local file output of the wizard over a fresh TestStore and reads the results back. The
 * main theory compares the subjects recovered from the output files with TestStore.Subjects, using
 * Read, with PdfText for PDFs, to parse each format. Other tests cover an account whose output
 * folder can't be made, date and subject filters, CSV quoting and repeated attachment names, HTML
 * Cc rows, a checked filter with an empty box, and stopping a run. Several tests set WLM_HOST_LOG
 * to a file and then wait for a line in it naming the run's log or an explorer.exe command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MimeKit;
using Xunit;

namespace WLMConverterWizard.Tests
{
    /// <summary>The local file outputs, each run through the worker that NavigateNext starts for it.</summary>
    public class ConversionTests
    {
        /// <summary>
        /// The pattern picks the output files. "*" (provider 25) also matches extensionless files,
        /// and "mbox" (28) matches files named exactly mbox, which Read handles by name.
        /// </summary>
        [Theory]
        [InlineData(1, "*.msg")]
        [InlineData(1, "*.msg", true)]
        [InlineData(2, "*.eml")]
        [InlineData(3, "*.emlx")]
        [InlineData(4, "*.txt")]
        [InlineData(5, "*.mbox")]
        [InlineData(6, "*.html")]
        [InlineData(7, "*.mht")]
        [InlineData(8, "*.pdf")]
        [InlineData(9, "*.rtf")]
        [InlineData(10, "*.doc")]
        [InlineData(11, "*.eml")]
        [InlineData(12, "*.csv")]
        [InlineData(14, "*.ics")]
        [InlineData(17, "*.tiff")]
        [InlineData(18, "*.png")]
        [InlineData(19, "*.gif")]
        [InlineData(20, "*.jpg")]
        [InlineData(21, "*.bmp")]
        [InlineData(25, "*")]
        [InlineData(28, "mbox")]
        [InlineData(29, "*.emlx")]
        public void ConvertsEveryTickedMessage(int provider, string pattern, bool typedPath = false)
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, provider, dest, null, typedPath);
            string[] files = TestStore.FilesUnder(dest, pattern);
            // The typed-path case expects the output to mirror the store: dest/<store folder
            // name>/<second account>/Inbox/plain.msg.
            if (typedPath)
                Assert.Contains(Path.Combine(dest, Path.GetFileName(store), TestStore.AccountFolders[1], "Inbox", "plain.msg"), files);
            // Providers 17 to 21 write images, so subjects can't be read back. The test instead
            // expects one image per message, each loading with a nonzero size.
            if (provider >= 17 && provider <= 21)
            {
                Assert.Equal(TestStore.Subjects.Length, files.Length);
                foreach (string file in files)
                    using (var image = new Bitmap(file))
                        Assert.True(image.Width > 0 && image.Height > 0);
            }
            else
                Assert.Equal(TestStore.Subjects, files.SelectMany(Read).OrderBy(s => s));
            if (provider == 11)
                Assert.Equal(2, TestStore.FilesUnder(dest, "*.oeaccount").Length);
            if (provider == 12)
                Assert.Contains(files, f => File.ReadAllText(f).Contains("\"Html body 1"));
        }

        /// <summary>A file in the output where an account's folder goes: each mailbox of that account fails and is named
        /// in the run's log with its error (not with a message count), and the job opens that log at its end (Yes to the
        /// question whether to open it); the other account is converted.</summary>
        [Theory]
        [InlineData(2)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(10)]
        [InlineData(14)]
        [InlineData(17)]
        [InlineData(25)]
        public void AMailboxThatFailsIsNamedInTheLog(int provider)
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            // An empty file takes the place where the first account's output folder goes, so
            // making that folder fails, while the second account's folder can still be made.
            Directory.CreateDirectory(Path.Combine(dest, Path.GetFileName(store)));
            File.WriteAllText(Path.Combine(dest, Path.GetFileName(store), TestStore.AccountFolders[0]), "");
            string opened = Path.Combine(TestStore.NewFolder("host"), "opened.txt");
            Environment.SetEnvironmentVariable("WLM_HOST_LOG", opened);
            using (var h = new Harness())
            {
                // Yes answers the end-of-job question, so the log gets opened and shows up in the
                // WLM_HOST_LOG file.
                h.Answer = DialogResult.Yes;
                h.Convert(store, provider, dest);
                // LogFolder is read through the harness, and its backslashes become slashes before
                // the file is opened.
                string log = File.ReadAllText(Path.Combine((string)h.Get("LogFolder"), "Migration.log").Replace('\\', '/'));
                // \D requires a non-digit after "\ : ". For example, "…\Inbox\ : 3" (a count)
                // fails, and an error text passes.
                Assert.Matches(System.Text.RegularExpressions.Regex.Escape(TestStore.Windows(Path.Combine(store, TestStore.AccountFolders[0], "Inbox")) + "\\ : ") + @"\D", log);
                // WaitFor polls the condition, with 20 as its limit. The opened file may appear
                // only after Convert has returned.
                Assert.True(h.WaitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Any(l => l.EndsWith("Migration.log")), 20), "the log was not opened");
            }
            // The second account must still produce output after the first one fails.
            Assert.NotEmpty(TestStore.FilesUnder(Path.Combine(dest, Path.GetFileName(store), TestStore.AccountFolders[1]), "*"));
        }

        [Fact]
        public void TheImageExportShowsItsOutputFolderInTheFileBrowser()
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            string opened = Path.Combine(TestStore.NewFolder("host"), "opened.txt");
            Environment.SetEnvironmentVariable("WLM_HOST_LOG", opened);
            using (var h = new Harness())
            {
                h.Convert(store, 17, dest);
                // The image export must record an explorer.exe command ending in the output
                // folder's name. The failure message shows everything recorded.
                Assert.True(h.WaitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Any(l => l.StartsWith("explorer.exe ") && l.EndsWith(Path.GetFileName(dest))), 20), "opened: " + (File.Exists(opened) ? File.ReadAllText(opened) : ""));
            }
        }

        /// <summary>The subjects of the messages in one output file, read as a reader of its format does.</summary>
        static IEnumerable<string> Read(string file)
        {
            string ext = Path.GetExtension(file);
            // Files named mbox without an extension, as from provider 28, are read as mbox like
            // .mbox files.
            if (ext == ".mbox" || Path.GetFileName(file) == "mbox")
                return TestStore.MboxSubjects(file);
            if (ext == ".emlx")
            {
                // An .emlx starts with the MIME length in ASCII digits and a newline. For
                // "1234\n…", newline is 4 and the message is the 1234 bytes from offset 5.
                byte[] data = File.ReadAllBytes(file);
                int newline = Array.IndexOf(data, (byte)'\n');
                int length = int.Parse(Encoding.ASCII.GetString(data, 0, newline));
                return new[] { MimeMessage.Load(new MemoryStream(data, newline + 1, length)).Subject };
            }
            // .msg, .mht and extensionless outputs are parsed with MimeKit just like .eml.
            if (ext == ".eml" || ext == ".msg" || ext == ".mht" || ext == "")
                return new[] { MimeMessage.Load(file).Subject };
            // Text formats return each known subject the file contains, each at most once. A file
            // only counts right if no subject is part of another one.
            string text = ext == ".pdf" ? PdfText(file) : File.ReadAllText(file);
            return TestStore.Subjects.Where(text.Contains);
        }

        static string PdfText(string file)
        {
            var reader = new iTextSharp.text.pdf.PdfReader(file);
            // Pages are numbered from 1. Each page's content is decoded as Latin-1 (code page
            // 28591), one char per byte, so only subjects stored there as single-byte text are
            // found.
            return string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(p => Encoding.GetEncoding(28591).GetString(reader.GetPageContent(p))));
        }

        [Fact]
        public void FiltersKeepOnlyTheMatchingMessages()
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 1, dest, () => h.Ui(() =>
                {
                    // advancedSettingsCheck is ticked first, along with the filter boxes it goes
                    // with.
                    h.Control<CheckBox>("advancedSettingsCheck").Checked = true;
                    h.Control<CheckBox>("FilterBySubject").Checked = true;
                    h.Control<TextBox>("SubjectFilterBox").Text = "hello";
                    h.Control<CheckBox>("FilterByDate").Checked = true;
                    h.Control<DateTimePicker>("StartDatePicker").Value = new DateTime(2020, 3, 1);
                    h.Control<DateTimePicker>("EndDatePicker").Value = new DateTime(2020, 3, 3);
                }));
            // The subject filter "hello" together with 1–3 March 2020 leaves exactly two messages.
            Assert.Equal(new[] { "Plain hello 0", "Plain hello 1" }, TestStore.FilesUnder(dest, "*.msg").Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s));

            dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 1, dest, () => h.Ui(() =>
                {
                    h.Control<CheckBox>("advancedSettingsCheck").Checked = true;
                    h.Control<CheckBox>("FilterByDate").Checked = true;
                    h.Control<DateTimePicker>("StartDatePicker").Value = new DateTime(2021, 1, 1);
                    h.Control<DateTimePicker>("EndDatePicker").Value = new DateTime(2021, 2, 1);
                }));
            // A range in 2021 leaves no message.
            Assert.Empty(TestStore.FilesUnder(dest, "*.msg"));

            dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 1, dest, () => h.Ui(() =>
                {
                    h.Control<CheckBox>("advancedSettingsCheck").Checked = true;
                    h.Control<CheckBox>("FilterByDate").Checked = true;
                    h.Control<DateTimePicker>("StartDatePicker").Value = new DateTime(2020, 3, 2);
                    h.Control<DateTimePicker>("EndDatePicker").Value = new DateTime(2020, 3, 2);
                }));
            // Start and end set to the same day, 2 March 2020, keep every message. So a one-day
            // range covers that whole day, and every store message falls on it.
            Assert.Equal(TestStore.Subjects.Length, TestStore.FilesUnder(dest, "*.msg").Length);
        }

        [Fact]
        public void CsvKeepsQuotedTextAndEveryAttachmentOfOneName()
        {
            string store = TestStore.Create();
            string inbox = Path.Combine(store, TestStore.AccountFolders[0], "Inbox");
            // This adds a second message whose subject has quotes and whose attachment is named
            // notes.txt.
            File.WriteAllText(Path.Combine(inbox, "second.eml"), TestStore.Message("alice@example.com", "Say \"hi\"", "text/plain", "Second body", "notes.txt"));
            string contacts = Path.Combine(store, TestStore.AccountFolders[0], "Contacts");
            Directory.CreateDirectory(contacts);
            // A copy of plain.eml and a vCard make up a Contacts folder, which gets its own
            // Contacts.csv.
            File.Copy(Path.Combine(inbox, "plain.eml"), Path.Combine(contacts, "plain.eml"));
            File.WriteAllText(Path.Combine(contacts, "dave.vcf"), "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Doe;Dave;;;\r\nFN:Dave Doe\r\nNOTE:Call him \"Dee\"\r\nEND:VCARD\r\n");
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 12, dest);
            // Quotes inside a field are doubled and the field is wrapped in quotes, as CSV does:
            // Say "hi" becomes "Say ""hi""".
            Assert.Contains("\"Say \"\"hi\"\"\",", File.ReadAllText(TestStore.FilesUnder(dest, "Inbox.csv")[0]));
            Assert.Contains("\"Call him \"\"Dee\"\"\",", File.ReadAllText(TestStore.FilesUnder(dest, "Contacts.csv")[0]));
            // Three notes*.txt files must exist, so attachments with the same name are each kept,
            // under names that differ between "notes" and ".txt".
            Assert.Equal(3, TestStore.FilesUnder(dest, "notes*.txt").Length);
        }

        [Fact]
        public void HtmlShowsTheCcRowsInTheCcArea()
        {
            string store = TestStore.Create();
            string inbox = Path.Combine(store, TestStore.AccountFolders[0], "Inbox");
            // A Cc header is inserted in front of the To header of html.eml.
            File.WriteAllText(Path.Combine(inbox, "html.eml"), File.ReadAllText(Path.Combine(inbox, "html.eml")).Replace("To: ", "Cc: Dave Doe <dave@example.com>\r\nTo: "));
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 6, dest);
            string html = File.ReadAllText(TestStore.FilesUnder(dest, "*.html").First(f => File.ReadAllText(f).Contains("Html report 0")));
            Assert.Matches("<b>Cc:</b></td><td><table><tr><td><a href=\"mailto:dave@example.com\"><font [^>]*>dave</font></a></td></tr><tr></br></tr></table>", html);
        }

        [Fact]
        public void ACheckedFilterWithAnEmptyBoxShowsItsMessage()
        {
            string store = TestStore.Create();
            using (var h = new Harness())
            {
                TreeView tree = h.ScanStore(store);
                h.Ui(() => tree.Nodes[0].Checked = true);
                h.Press("nextButton");
                h.Ui(() =>
                {
                    h.Control<ComboBox>("providerCombo").SelectedIndex = 1;
                    h.Control<CheckBox>("advancedSettingsCheck").Checked = true;
                    // FilterByRecipient is ticked while its text box stays empty.
                    h.Control<CheckBox>("FilterByRecipient").Checked = true;
                });
                h.Press("convertButton");
                Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(1443)));
                // exportThread is still null, so the check stopped the run before any worker
                // started.
                Assert.Null(h.Get("exportThread"));
            }
        }

        [Fact]
        public void StopEndsARunningConversionAndTheLogHoldsTheRun()
        {
            string store = TestStore.Create();
            string inbox = Path.Combine(store, "Account1", "Inbox");
            // 400 extra messages make the run long enough to press the button again while files
            // are still being written.
            for (int i = 0; i < 400; i++)
                File.WriteAllText(Path.Combine(inbox, "bulk" + i + ".eml"), TestStore.Message("alice@example.com", "Bulk " + i, "text/plain", "Bulk body " + i, null));
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
            {
                string log = Path.Combine((string)h.Get("LogFolder"), "Migration.log").Replace('\\', '/');
                // The old log is removed so that the check at the end only sees this run.
                if (File.Exists(log)) File.Delete(log);
                h.Answer = DialogResult.Yes;
                TreeView tree = h.ScanStore(store);
                h.Ui(() => tree.Nodes[0].Checked = true);
                h.Press("nextButton");
                h.Ui(() => { h.Control<ComboBox>("providerCombo").SelectedIndex = 1; h.Control<TextBox>("folderTextBox").Text = TestStore.Windows(dest); });
                h.Press("convertButton");
                Assert.True(h.WaitFor(() => TestStore.FilesUnder(dest, "*.msg").Length > 0));
                // The same convertButton is pressed again while the run is going, and that stops
                // it.
                h.Press("convertButton");
                Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(1156)));
                // Counting waits until the caption is no longer string 1147.
                Assert.True(h.WaitFor(() => h.Ui(() => h.Control<Button>("convertButton").Text != GoogleServices.StringTable.Get(1147))));
                // At least one file was written. The upper bound of 400 is below the 400 bulk
                // messages plus the store's own, so the run ended before every ticked message was
                // written.
                Assert.InRange(TestStore.FilesUnder(dest, "*.msg").Length, 1, 400);
                Assert.Contains(GoogleServices.StringTable.Get(2077), File.ReadAllText(log));
            }
        }
    }
}
