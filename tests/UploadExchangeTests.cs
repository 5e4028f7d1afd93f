/*
 * Drives the wizard through the Harness against a local EWS replacement, whose mailboxes are plain
 * folders under a temp root, and then checks where the uploaded .eml files landed by loading each
 * one with MimeKit and comparing subjects. Every test builds a fresh TestStore and calls Server,
 * which sets EWS_STORE_DIR for the whole process, so the server must exist before the Harness runs
 * the conversion. Fill returns a deferred action so that Convert can fill the server boxes once it
 * reaches that step. The admin test instead walks the steps itself to reach the mapping grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MimeKit;
using Xunit;
using static GoogleServices.StringTable;

namespace WLMConverterWizard.Tests
{
    /// <summary>The uploads to Exchange (providers 32, 33) and Office 365 (30) through the local EWS replacement.</summary>
    public class UploadExchangeTests
    {
        const string Host = "mail.example.com";
        /// <summary>The host of the code's first Office 365 service URL (Get(32643)), where providers 30 and 31 sign in.</summary>
        const string Office365 = "outlook.office365.com";
        /// <summary>
        /// Folder names the mailbox may already hold. RunRoot treats any other top folder as the
        /// one the run created, so a second non-standard top folder would make Single throw.
        /// </summary>
        static readonly string[] Standard = { "Inbox", "Sent Items", "Deleted Items", "Drafts", "Outbox", "Junk Email", "Calendar", "Contacts", "Tasks", "Notes", "Journal" };

        /// <summary>A fresh EWS store (EWS_STORE_DIR) with these mailboxes on host; returns the host's folder.</summary>
        static string Server(string host, params string[] mailboxes)
        {
            // Each call points EWS_STORE_DIR at a new temp root, so servers made by earlier tests
            // are no longer seen.
            string root = TestStore.NewFolder("ews");
            Environment.SetEnvironmentVariable("EWS_STORE_DIR", root);
            foreach (string box in mailboxes) Directory.CreateDirectory(Path.Combine(root, host, box));
            // Mailboxes sit at root/host/mailbox, and the host folder is returned so that callers
            // can combine it with a mailbox name.
            return Path.Combine(root, host);
        }

        /// <summary>
        /// Returns the action instead of running it, so Convert decides when the boxes are filled.
        /// The admin and merge defaults are written on every call, so leaving them out unticks both
        /// boxes.
        /// </summary>
        static Action Fill(Harness h, string server, string user, string password, bool admin = false, bool merge = false) => () => h.Ui(() =>
        {
            h.Control<TextBox>("hostBox").Text = server;
            h.Control<TextBox>("UserNameBox").Text = user;
            h.Control<TextBox>("PasswordBox").Text = password;
            h.Control<CheckBox>("adminAccountCheck").Checked = admin;
            h.Control<CheckBox>("mergeFoldersCheck").Checked = merge;
        });

        /// <summary>
        /// The search is recursive, so a folder's result also includes all of its subfolders. A
        /// missing folder yields an empty array through FilesUnder, and sorting makes the result
        /// comparable with TestStore.Subjects.
        /// </summary>
        static string[] Subjects(string folder) => TestStore.FilesUnder(folder, "*.eml").Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s).ToArray();

        /// <summary>The one folder of the mailbox besides the standard ones: the run's root folder.</summary>
        static string RunRoot(string box) => Directory.GetDirectories(box).Single(d => !Standard.Contains(Path.GetFileName(d)));

        [Theory]
        [InlineData(32, Host, @"EXAMPLE\carol")]
        [InlineData(30, Office365, "carol@example.com")]
        [InlineData(31, Office365, "carol@example.com")]
        public void UploadsEveryTickedMessageUnderTheRunsRootFolder(int provider, string host, string user)
        {
            string store = TestStore.Create();
            string box = Path.Combine(Server(host, "carol@example.com"), "carol@example.com");
            using (var h = new Harness())
                h.Convert(store, provider, null, Fill(h, host, user, "secret"));
            // The run root holds a folder named after the store, which mirrors the account
            // folders: all eight subjects are under it, and Account1/Inbox holds only account 0's
            // two inbox messages in sorted order.
            Assert.Equal(TestStore.Subjects, Subjects(Path.Combine(RunRoot(box), Path.GetFileName(store))));
            Assert.Equal(new[] { "Html report 0", "Plain hello 0" }, Subjects(Path.Combine(RunRoot(box), Path.GetFileName(store), "Account1", "Inbox")));
        }

        /// <summary>
        /// With mergeFoldersCheck ticked, messages go into the mailbox's own standard folders of
        /// the same name, with both accounts combined.
        /// </summary>
        [Theory]
        [InlineData(32, Host, "carol")]
        [InlineData(30, Office365, "carol@example.com")]
        public void SkipDuplicatesCheckMergesIntoTheStandardFolders(int provider, string host, string user)
        {
            string store = TestStore.Create();
            string box = Path.Combine(Server(host, "carol@example.com"), "carol@example.com");
            using (var h = new Harness())
                h.Convert(store, provider, null, Fill(h, host, user, "secret", merge: true));
            // Inbox gets four messages, two per account, while Sent Items and Deleted Items get
            // two each. The whole-mailbox check confirms that all eight arrived and that nothing
            // was placed twice.
            Assert.Equal(new[] { "Html report 0", "Html report 1", "Plain hello 0", "Plain hello 1" }, Subjects(Path.Combine(box, "Inbox")));
            Assert.Equal(new[] { "Sent note 0", "Sent note 1" }, Subjects(Path.Combine(box, "Sent Items")));
            Assert.Equal(new[] { "Old news 0", "Old news 1" }, Subjects(Path.Combine(box, "Deleted Items")));
            Assert.Equal(TestStore.Subjects, Subjects(box));
        }

        /// <summary>The folder, relative to the mailbox, of the one uploaded message with this subject, or null.</summary>
        static string Where(string box, string subject) => TestStore.FilesUnder(box, "*.eml").Where(f => MimeMessage.Load(f).Subject == subject)
            .Select(f => Path.GetDirectoryName(f).Substring(box.Length + 1)).SingleOrDefault();

        /// <summary>
        /// The expected spam path differs by provider: provider 32 nests Spam under the standard
        /// Junk Email, while provider 30 keeps it under Account1/Junk Email.
        /// </summary>
        [Theory]
        [InlineData(32, Host, "carol", "Junk Email/Account1/Spam")]
        [InlineData(30, Office365, "carol@example.com", "Account1/Junk Email/Spam")]
        public void SkipDuplicatesCheckKeepsTheNamesOfTheOtherFolders(int provider, string host, string user, string spam)
        {
            string store = TestStore.Create();
            // Each added folder gets one message whose subject is the folder's relative path, so
            // Where can find that message again by its subject.
            foreach (string folder in new[] { "Junk Email", "Junk Email/Spam", "Presentations" })
            {
                Directory.CreateDirectory(Path.Combine(store, "Account1", folder));
                File.WriteAllText(Path.Combine(store, "Account1", folder, "m.eml"), TestStore.Message(TestStore.Accounts[0], folder, "text/plain", "Body", null));
            }
            string box = Path.Combine(Server(host, "carol@example.com"), "carol@example.com");
            using (var h = new Harness())
                h.Convert(store, provider, null, Fill(h, host, user, "secret", merge: true));
            // Even with merging on, these folders keep their Account1 prefix, including the
            // store's own Junk Email folder.
            Assert.Equal("Account1/Junk Email", Where(box, "Junk Email"));
            Assert.Equal(spam, Where(box, "Junk Email/Spam"));
            Assert.Equal("Account1/Presentations", Where(box, "Presentations"));
        }

        /// <summary>
        /// Admin mode for providers 32 and 33. The test signs in as admin, waits for one grid row
        /// per account with each row's second cell at Get(4265), and presses start once to get
        /// Get(31947). It then maps each row to a mailbox through the context menu and presses
        /// start again.
        /// </summary>
        [Theory]
        [InlineData(32)]
        [InlineData(33)]
        public void AdminModeUploadsEachAccountToItsMappedMailbox(int provider)
        {
            string store = TestStore.Create();
            string server = Server(Host, "admin@example.com", "anna@example.com", "ben@example.com");
            using (var h = new Harness())
            {
                TreeView tree = h.ScanStore(store);
                h.Ui(() => tree.Nodes[0].Checked = true);
                h.Press("nextButton");
                h.Ui(() => h.Control<ComboBox>("providerCombo").SelectedIndex = provider);
                Fill(h, Host, "admin", "secret", admin: true)();
                h.Press("convertButton");
                var grid = h.Control<DataGridView>("mappingGrid");
                // There are two rows because the store has two accounts.
                Assert.True(h.WaitFor(() => h.Ui(() => grid.Rows.Count == 2)), "the mapping grid was not filled");
                h.Ui(() => Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(Get(4265), r.Cells[1].Value)));
                h.Press("mappingStartButton");
                Assert.True(h.WaitForMessage(m => m == Get(31947)));
                var menu = h.Control<ContextMenuStrip>("contextMenu");
                // menu.Tag carries the row index before the click, so the clicked item maps row 0
                // to anna and row 1 to ben.
                foreach (var map in new[] { (0, "anna@example.com"), (1, "ben@example.com") })
                    h.Ui(() => { menu.Tag = map.Item1; menu.Items.Cast<ToolStripItem>().Single(i => i.Text == map.Item2).PerformClick(); });
                // Any message shown after this count marks the end of the upload, and the wait
                // gets a longer limit of 120.
                int shown = h.Messages.Count;
                h.Press("mappingStartButton");
                Assert.True(h.WaitFor(() => h.Messages.Count > shown, 120), "the upload did not end");
            }
            // Account 0's four subjects end in "0" and go to anna, account 1's go to ben, and the
            // admin mailbox used for signing in receives nothing.
            Assert.Equal(TestStore.Subjects.Where(s => s.EndsWith("0")), Subjects(Path.Combine(server, "anna@example.com")));
            Assert.Equal(TestStore.Subjects.Where(s => s.EndsWith("1")), Subjects(Path.Combine(server, "ben@example.com")));
            Assert.Empty(Subjects(Path.Combine(server, "admin@example.com")));
        }

        /// <summary>
        /// Each row leaves a box empty or names an unknown user or host. The expected message must
        /// be the last one shown, exportThread must be gone, and the user box must be enabled
        /// again.
        /// </summary>
        [Theory]
        [InlineData(32, "", "carol", "secret", 20440)]
        [InlineData(32, Host, "carol", "", 20440)]
        [InlineData(30, "", "", "secret", 45129)]
        [InlineData(31, "", "", "", 45076)]
        [InlineData(32, Host, "nobody", "secret", 20635)]
        [InlineData(32, "unknown.example.com", "carol", "secret", 20635)]
        [InlineData(30, "", "nobody@example.com", "secret", 45711)]
        [InlineData(31, "", "nobody@example.com", "", 45711)]
        public void AMistakeShowsItsMessageAndResetsTheForm(int provider, string server, string user, string password, int message)
        {
            string store = TestStore.Create();
            // Providers below 32 (here 30 and 31) get a server on the Office 365 host and the
            // others get one on Host, so the only fault left is in the typed boxes.
            Server(provider < 32 ? Office365 : Host, "carol@example.com");
            using (var h = new Harness())
            {
                h.Convert(store, provider, null, Fill(h, server, user, password));
                Assert.Equal(Get(message), h.Messages.Last());
                Assert.Null(h.Get("exportThread"));
                Assert.True(h.Ui(() => h.Control<TextBox>("UserNameBox").Enabled));
            }
        }
    }
}
