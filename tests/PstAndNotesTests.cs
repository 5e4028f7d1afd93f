/*
 * Drives the wizard end to end through Harness.Convert, with provider 0 for PST and provider 23
 * for Notes, then opens the written output with ZipFile and reads its .eml entries back with
 * MimeKit. Each test makes its own store with TestStore.Create and its own output folder, so no
 * test reads another's files. The subjects read back are compared, sorted, with
 * TestStore.Subjects, and entry paths are checked to run from the store folder's name through the
 * account folder to the mail folder. Other tests cover one file per account, an account whose file
 * is logged as failed, and the message shown when no destination is given.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using MimeKit;
using Xunit;

namespace WLMConverterWizard.Tests
{
    /// <summary>The single-file outputs: PST (provider 0) and the Lotus Notes database (provider 23), both stand-ins kept as ZIP files.</summary>
    public class PstAndNotesTests
    {
        /// <summary>
        /// Keeps only the .eml entries whose full name starts with the prefix (with the default
        /// empty prefix, every .eml entry), loads each as a MimeMessage and sorts the subjects, so
        /// the check does not depend on the order the entries were written in.
        /// </summary>
        static string[] Subjects(ZipArchive zip, string prefix = "") =>
            zip.Entries.Where(e => e.FullName.StartsWith(prefix) && e.FullName.EndsWith(".eml")).Select(e => MimeMessage.Load(e.Open()).Subject).OrderBy(s => s).ToArray();

        [Fact]
        public void PstHoldsEveryMessageUnderItsFolderPath()
        {
            string store = TestStore.Create();
            string pst = Path.Combine(TestStore.NewFolder("pst"), "mail.pst");
            using (var h = new Harness())
                h.Convert(store, 0, pst);
            using (ZipArchive zip = ZipFile.OpenRead(pst))
            {
                Assert.Equal(TestStore.Subjects, Subjects(zip));
                // The entry path keeps the account folder's name as it is on disk, " (bob)"
                // included; the expected pair is sorted the same way Subjects sorts.
                Assert.Equal(new[] { "Plain hello 1", "Html report 1" }.OrderBy(s => s), Subjects(zip, Path.GetFileName(store) + "/Hotmail (bob)/Inbox/"));
            }
        }

        [Fact]
        public void PstPerAccountWritesOneFilePerAccount()
        {
            string store = TestStore.Create();
            string folder = TestStore.NewFolder("pst");
            using (var h = new Harness())
                h.Convert(store, 0, null, () => h.Ui(() =>
                {
                    // This runs as Convert's before callback, after the provider is picked and
                    // before Convert is pressed; the destination passed was null, so the callback
                    // fills the box itself with the folder.
                    h.Control<CheckBox>("onePerAccountCheck").Checked = true;
                    h.Control<TextBox>("folderTextBox").Text = TestStore.Windows(folder);
                }));
            string[] files = Directory.GetFiles(folder, "*.pst").Select(Path.GetFileName).OrderBy(f => f).ToArray();
            // One file per account, each named after its account folder.
            Assert.Equal(new[] { "Account1.pst", "Hotmail (bob).pst" }, files);
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(folder, "Account1.pst")))
                Assert.Equal(TestStore.Subjects.Where(s => s.EndsWith("0")), Subjects(zip));
        }

        [Fact]
        public void PstPerAccountThatCannotBeMadeIsLogged()
        {
            string store = TestStore.Create();
            // The first account folder is renamed to 252 letters, which the test expects to make
            // that account's PST fail while the other account still converts.
            string account = Path.Combine(store, new string('n', 252));
            Directory.Move(Path.Combine(store, TestStore.AccountFolders[0]), account);
            string folder = TestStore.NewFolder("pst");
            string log = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Migration.log");
            // The log is deleted first, so the lines read below can only come from this run.
            File.Delete(log);
            using (var h = new Harness())
                h.Convert(store, 0, null, () => h.Ui(() =>
                {
                    h.Control<CheckBox>("onePerAccountCheck").Checked = true;
                    h.Control<TextBox>("folderTextBox").Text = TestStore.Windows(folder);
                }));
            // A failure line is the source folder's Windows path, its trailing backslash, " : ",
            // then the error text.
            Assert.Contains(File.ReadAllLines(log), l => l.StartsWith(TestStore.Windows(account) + "\\Inbox\\ : "));
            // The long-named account has no file, but the failure did not stop the other account's
            // file from being written.
            Assert.Equal(new[] { "Hotmail (bob).pst" }, Directory.GetFiles(folder, "*.pst").Select(Path.GetFileName));
        }

        [Fact]
        public void NotesDatabaseHoldsEveryMessageInItsFolderAndAContactsDatabaseBeside()
        {
            string store = TestStore.Create();
            string nsf = Path.Combine(TestStore.NewFolder("nsf"), "mail.nsf");
            string opened = Path.Combine(TestStore.NewFolder("host"), "opened.txt");
            // The test expects the file named by WLM_HOST_LOG to collect what is handed on to be
            // opened; it waits below for it to name Migration.log.
            System.Environment.SetEnvironmentVariable("WLM_HOST_LOG", opened);
            using (var h = new Harness())
            {
                h.Convert(store, 23, nsf);
                Assert.True(h.WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Contains("Migration.log"), 20), "the log was not opened" + h.ShownTexts());
            }
            using (ZipArchive zip = ZipFile.OpenRead(nsf))
            {
                Assert.Equal(TestStore.Subjects, Subjects(zip));
                Assert.Equal(new[] { "Plain hello 1", "Html report 1" }.OrderBy(s => s), Subjects(zip, Path.GetFileName(store) + "/Hotmail (bob)/Inbox/"));
            }
            // The contacts go to a second database named after the mail path plus "_Contacts.nsf".
            Assert.True(File.Exists(nsf + "_Contacts.nsf"));
        }

        [Fact]
        public void NotesWithoutADestinationShowsItsMessage()
        {
            string store = TestStore.Create();
            using (var h = new Harness())
            {
                // An empty destination is typed, not skipped as null; Convert only waits for some
                // new message and the button text to change, so the exact text is checked here.
                h.Convert(store, 23, "");
                Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(3824), 20), h.ShownTexts());
            }
        }
    }
}
