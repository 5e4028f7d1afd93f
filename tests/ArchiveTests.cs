/*
 * Drives the wizard over a fresh TestStore to the archive and mail-client outputs, then checks
 * what ends up on disk. Each test makes a new store and output folder, runs one conversion in a
 * Harness that is disposed before the files are read, and checks zips, mbox files, package markers
 * or .eml trees against TestStore.Subjects. The Thunderbird tests point XDG_CONFIG_HOME or
 * XDG_DATA_HOME at a temporary home and put the earlier value back in finally. These variables
 * belong to the whole process, so that value is shared state for as long as a test runs.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using MimeKit;
using Xunit;

namespace WLMConverterWizard.Tests
{
    /// <summary>The archive and mailbox outputs: zip (13), Entourage package (22), Zimbra tree (24), Thunderbird (26, 27).</summary>
    public class ArchiveTests
    {
        [Fact]
        public void VCardOutputIsZipped()
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 13, dest);
            // Single throws unless exactly one zip was written straight into dest, so a second zip
            // or none fails here.
            string zipFile = Directory.GetFiles(dest, "*.zip").Single();
            using (ZipArchive zip = ZipFile.OpenRead(zipFile))
            {
                var cards = zip.Entries.Where(e => e.FullName.EndsWith(".vcf")).ToList();
                Assert.Equal(6, cards.Count);
                Assert.All(cards, e => Assert.Contains("EMAIL;TYPE=INTERNET:carol@example.net", new StreamReader(e.Open()).ReadToEnd()));
            }
        }

        [Fact]
        public void OutputStaysWhenItsZipFails()
        {
            // The store is moved into a folder named Mail under a new src folder, so its output
            // lands under dest/Mail, where the assertion looks.
            string store = Path.Combine(TestStore.NewFolder("src"), "Mail");
            Directory.Move(TestStore.Create(), store);
            string dest = TestStore.NewFolder("out");
            // open.txt stays open with FileShare.None until the conversion has returned, so
            // nothing else can read it while the output folder is zipped. The assertion then
            // checks that the six vCards are still there loose.
            using (new FileStream(Path.Combine(dest, "open.txt"), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var h = new Harness())
                h.Convert(store, 13, dest);
            Assert.Equal(6, TestStore.FilesUnder(Path.Combine(dest, "Mail"), "*.vcf").Length);
        }

        [Fact]
        public void EntouragePackageStaysWhenTheZipComponentRefusesToUnlock()
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 22, dest);
            Assert.True(File.Exists(Path.Combine(dest, "Archive.mbox")));
            Assert.Equal("BNDLOPIM", File.ReadAllText(Path.Combine(dest, ".DS_Store_PkgInfo")));
            // Archive.mbox and the "._" companions are left out, so only the per-folder mbox files
            // are counted.
            string[] mboxes = TestStore.FilesUnder(dest, "*.mbox").Where(f => !f.EndsWith("Archive.mbox") && !Path.GetFileName(f).StartsWith("._")).ToArray();
            // Every remaining mbox must have a "._" file of the same name beside it.
            Assert.All(mboxes, f => Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(f), "._" + Path.GetFileName(f)))));
            // The sorted subjects of all the mbox files must equal TestStore.Subjects, so each
            // message appears once across them. Subjects must already be in the order OrderBy
            // gives.
            Assert.Equal(TestStore.Subjects, mboxes.SelectMany(TestStore.MboxSubjects).OrderBy(s => s));
            // Only the top level of dest is searched for a zip.
            Assert.Empty(Directory.GetFiles(dest, "*.zip"));
        }

        [Fact]
        public void ZimbraTreeStaysWhenTheTarComponentRefusesToUnlock()
        {
            string store = TestStore.Create();
            string dest = TestStore.NewFolder("out");
            using (var h = new Harness())
                h.Convert(store, 24, dest);
            // The Zimbra tree must hold one .eml per message even though the tar step produced no
            // .tgz.
            Assert.Equal(TestStore.Subjects, TestStore.FilesUnder(Path.Combine(dest, "Zimbra"), "*.eml").Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s));
            Assert.Empty(Directory.GetFiles(dest, "*.tgz"));
        }

        [Theory]
        [InlineData(26, "XDG_CONFIG_HOME", "Thunderbird/Profiles/abcd.default/Mail/Local Folders")]
        [InlineData(27, "XDG_DATA_HOME", "TBP/Mail/Local Folders")]
        public void ThunderbirdLocalFoldersGetAnMboxPerFolder(int provider, string variable, string localFolders)
        {
            string home = TestStore.NewFolder("home");
            // Provider 26 finds its profile under XDG_CONFIG_HOME and 27 under XDG_DATA_HOME. dest
            // is null, so the output goes to the Local Folders made here.
            string mail = Path.Combine(home, localFolders);
            Directory.CreateDirectory(mail);
            string saved = Environment.GetEnvironmentVariable(variable);
            Environment.SetEnvironmentVariable(variable, home);
            try
            {
                string store = TestStore.Create();
                using (var h = new Harness())
                    h.Convert(store, provider, null);
                // Only files named Inbox… or …Items are taken as mail files.
                string[] mboxes = TestStore.FilesUnder(mail, "*").Where(f => Path.GetFileName(f).StartsWith("Inbox") || Path.GetFileName(f).EndsWith("Items")).ToArray();
                Assert.Equal(TestStore.Subjects, mboxes.SelectMany(TestStore.MboxSubjects).OrderBy(s => s));
                // Each of them must sit in a folder ending in .sbd, nested below its parent
                // mailbox.
                Assert.All(mboxes, f => Assert.EndsWith(".sbd", Path.GetDirectoryName(f)));
            }
            finally
            {
                Environment.SetEnvironmentVariable(variable, saved);
            }
        }

        /// <summary>A folder whose mbox folder (its name + ".sbd") is too long to make: the store's own (the first
        /// one made) or an account's. The log names the folder that failed.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThunderbirdFolderThatCannotBeMadeIsLogged(bool storeFolder)
        {
            string home = TestStore.NewFolder("home");
            string mail = Path.Combine(home, "TBP/Mail/Local Folders");
            Directory.CreateDirectory(mail);
            // With ".sbd" added, the name is 252 + 4 = 256 characters, one over the 255-character
            // limit most file systems set on a single name.
            string longName = new string('n', 252);
            string store = TestStore.Create();
            // If storeFolder is true, the whole store is renamed to the long name in a new src
            // folder. Otherwise only the first account's folder inside the store is renamed.
            string failed = storeFolder ? Path.Combine(TestStore.NewFolder("src"), longName) : Path.Combine(store, longName);
            Directory.Move(storeFolder ? store : Path.Combine(store, TestStore.AccountFolders[0]), failed);
            string saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Migration.log");
            // The log beside the test binaries is deleted first, so every line checked comes from
            // this run.
            File.Delete(log);
            try
            {
                using (var h = new Harness())
                    h.Convert(storeFolder ? failed : store, 27, null);
                string[] lines = File.ReadAllLines(log);
                // A failed store folder is named by its .sbd folder. A failed account is named by
                // the Windows form of its Inbox path, followed by "\ : ".
                if (storeFolder) Assert.Contains(lines, l => l.Contains(longName + ".sbd\\ : "));
                else Assert.Contains(lines, l => l.StartsWith(TestStore.Windows(failed) + "\\Inbox\\ : "));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
            }
        }

        /// <summary>Provider 26's page: its message without a Thunderbird folder, then without a profile; then the
        /// "*.default" profile when profiles.ini names none.</summary>
        [Fact]
        public void ThunderbirdPageShowsItsMessageWithoutAProfile()
        {
            string home = TestStore.NewFolder("home");
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                string store = TestStore.Create();
                using (var h = new Harness())
                {
                    TreeView tree = h.ScanStore(store);
                    h.Ui(() => tree.Nodes[0].Checked = true);
                    h.Press("nextButton");
                    // The page's message is compared with string table entries, not with literal
                    // text.
                    h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = 26);
                    Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(15845)));
                    Directory.CreateDirectory(Path.Combine(home, "Thunderbird", "Profiles", "abcd.other"));
                    // Moving to index 1 and back to 26 changes SelectedIndex twice. Setting the
                    // same index again would raise no change, so without this the page would not
                    // look for a profile again.
                    h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = 1);
                    h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = 26);
                    Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(16127)));
                    // A profiles.ini of one line names no profile: the page takes the "*.default" folder.
                    File.WriteAllText(Path.Combine(home, "Thunderbird", "profiles.ini"), "[General]\n");
                    string profile = Path.Combine(home, "Thunderbird", "Profiles", "abcd.default");
                    Directory.CreateDirectory(profile);
                    h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = 1);
                    h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = 26);
                    // The folder box must hold the Windows-style path, with backslashes, below the
                    // "*.default" profile.
                    Assert.Equal(profile + @"\Mail\Local Folders", h.Ui(() => h.Control<TextBox>("folderTextBox").Text));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
            }
        }
    }
}
