/*
 * Covers steps 2 and 3 of the wizard: picking a source, scanning it into folderTree, ticking
 * folders and passing them on to step 4, and the messages shown when the source or the ticks are
 * missing. State that the form keeps private, such as wizardStep, srcMboxFiles, accountNames and
 * LogFolder, is read through Harness's reflection calls, and every button press runs on the UI
 * thread. Some tests shape their input with outside processes: a copy of sleep named Locator.User,
 * and folders nested deeper than any one path can reach.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WLMConverterWizard.Tests
{
    public class SourceTests
    {
        [Fact]
        public void ScansTheStoreIntoAccountsAndFolders()
        {
            string store = TestStore.Create();
            using (var h = new Harness())
            {
                // ScanStore presses Next from step 1 and then scans, so the wizard should end on
                // step 3.
                TreeView tree = h.ScanStore(store);
                Assert.Equal(3, h.Get("wizardStep"));
                h.Ui(() =>
                {
                    // The tree has a single root above a single store node, whose text begins with
                    // the store's Windows path.
                    TreeNode machine = tree.Nodes.Cast<TreeNode>().Single();
                    TreeNode storeNode = machine.Nodes.Cast<TreeNode>().Single();
                    Assert.StartsWith(TestStore.Windows(store), storeNode.Text);
                    // The account nodes' texts, once sorted, are the names in TestStore.Accounts.
                    Assert.Equal(TestStore.Accounts, storeNode.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
                    TreeNode alice = storeNode.Nodes.Cast<TreeNode>().First(n => n.Text == TestStore.Accounts[0]);
                    Assert.Equal(22, alice.ImageIndex);
                    var folders = alice.Nodes.Cast<TreeNode>().ToDictionary(n => n.Text, n => n.ImageIndex);
                    // Each folder node's text carries its message count in brackets, and each
                    // folder has its own image index.
                    Assert.Equal(new Dictionary<string, int> { { "Deleted Items (1)", 4 }, { "Inbox (2)", 8 }, { "Sent Items (1)", 17 } }, folders);
                });
            }
        }

        /// <summary>Ticking, Next to step 4 (the folder paths keep the account folder's " (bob)"), then Back to step 3
        /// and step 2, where another store is scanned.</summary>
        [Fact]
        public void TickingAFolderTicksItsChildrenAndNextHandsThemOnAndBackGoesBack()
        {
            string store = TestStore.Create();
            using (var h = new Harness())
            {
                h.ScanStore(store);
                // Ticking an account ticks all of its folders and none of the other account's.
                h.Ui(() => h.Node(TestStore.Accounts[1]).Checked = true);
                Assert.True(h.Ui(() => h.Node(TestStore.Accounts[1]).Nodes.Cast<TreeNode>().All(n => n.Checked)));
                Assert.False(h.Ui(() => h.Node(TestStore.Accounts[0]).Checked));
                h.Press("nextButton");
                Assert.Equal(4, h.Get("wizardStep"));
                // srcMboxFiles holds the ticked folders as Windows paths ending in a backslash,
                // built from the account folder on disk and not from the shown account name.
                var folders = ((System.Collections.IList)h.Get("srcMboxFiles")).Cast<string>().ToList();
                string account2 = TestStore.Windows(Path.Combine(store, TestStore.AccountFolders[1]));
                Assert.Contains(account2 + @"\Inbox\", folders);
                Assert.Contains(account2 + @"\Sent Items\", folders);
                Assert.DoesNotContain(folders, f => f.Contains(TestStore.AccountFolders[0]));
                Assert.Equal(new[] { TestStore.AccountFolders[1] }, ((List<string>)h.Get("accountNames")).ToArray());

                // The first Back returns from step 4 to the tree, and the second from the tree to
                // the source panel.
                h.Press("backButton");
                Assert.True(h.Ui(() => h.Control<Panel>("treePanel").Visible && !h.Control<Panel>("destinationPanel").Visible));
                h.Press("backButton");
                Assert.True(h.Ui(() => h.Control<Panel>("sourcePanel").Visible && !h.Control<Panel>("treePanel").Visible));
                string other = TestStore.Create();
                // Scan starts from step 2, so the new store can be scanned straight away, and its
                // node replaces the old store's as the first under the root.
                TreeView tree = h.Scan(other);
                Assert.StartsWith(TestStore.Windows(other), h.Ui(() => tree.Nodes[0].Nodes[0].Text));
            }
        }

        [Fact]
        public void NextWithoutSourceOrTickedFolderShowsItsMessage()
        {
            string store = TestStore.Create();
            using (var h = new Harness())
            {
                h.Press("nextButton");
                // The first Next reaches step 2; the second, with no source given, shows message
                // 870 and stays there.
                h.Press("nextButton");
                Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(870)));
                Assert.Equal(2, h.Get("wizardStep"));
                // Typing the path alone is enough to start a scan from here.
                h.Ui(() => h.Control<TextBox>("sourcePathBox").Text = TestStore.Windows(store));
                h.Press("nextButton");
                // The Stop button hiding is what Harness takes as the end of the scan.
                Assert.True(h.WaitFor(() => h.Ui(() => !h.Control<Button>("stopScanButton").Visible)));
                // Next with nothing ticked shows message 971 and stays on step 3.
                h.Press("nextButton");
                Assert.True(h.WaitForMessage(m => m == GoogleServices.StringTable.Get(971)));
                Assert.Equal(3, h.Get("wizardStep"));
            }
        }

        [Fact]
        public void FileModeListsThePickedFiles()
        {
            string store = TestStore.Create();
            string inbox = Path.Combine(store, "Account1", "Inbox");
            using (var h = new Harness())
            {
                h.Press("nextButton");
                h.Ui(() =>
                {
                    // Setting folderSelected and the dialog's FileName stands for a file having
                    // been picked; the node shows the file name and keeps its Windows path in Tag.
                    h.Control<OpenFileDialog>("messageFilesDialog").FileName = Path.Combine(inbox, "plain.eml");
                    h.Set("folderSelected", true);
                    h.Control<TextBox>("sourcePathBox").Text = TestStore.Windows(inbox);
                });
                h.Press("nextButton");
                Assert.True(h.WaitFor(() => h.Node("plain.eml") != null));
                Assert.Equal(TestStore.Windows(Path.Combine(inbox, "plain.eml")), h.Ui(() => h.Node("plain.eml").Tag));
            }
        }

        /// <summary>With the default storage location picked, a running Locator.User (its process name has no ".exe")
        /// stops the scan with its message and goes back to step 2.</summary>
        [Fact]
        public void ARunningLocatorStopsTheScanOfTheDefaultLocation()
        {
            string locator = Path.Combine(TestStore.NewFolder("locator"), "Locator.User");
            // Copying sleep under the name Locator.User gives a running process of that name for
            // 120 seconds; it is killed in finally so it does not outlive the test.
            Process.Start("cp", "/bin/sleep " + locator).WaitForExit();
            using (Process running = Process.Start(locator, "120"))
            using (var h = new Harness())
            {
                try
                {
                    h.Press("nextButton");
                    h.Ui(() => h.Control<RadioButton>("defaultSourceRadio").PerformClick());
                    h.Press("nextButton");
                    // The message is expected to begin with this text, naming the process with
                    // ".Exe" even though it runs without it.
                    Assert.True(h.WaitForMessage(m => m.StartsWith("A copy of [Locator.User.Exe] is already running"), 30), h.ShownTexts());
                    Assert.True(h.WaitFor(() => (int)h.Get("wizardStep") == 2, 20));
                }
                finally { running.Kill(); }
            }
        }

        /// <summary>A folder whose files lie past the system's path length is written to the log, and the scan goes on
        /// to the other folders: here one holding a .pst file, shown by its name.</summary>
        [Fact]
        public void AFolderPastThePathLengthIsLoggedAndTheScanGoesOn()
        {
            string store = TestStore.NewFolder("deep");
            Directory.CreateDirectory(Path.Combine(store, "Mail"));
            // An empty .pst in a short folder, which the scan should still list by its name after
            // the deep folder fails.
            File.WriteAllText(Path.Combine(store, "Mail", "old.pst"), "");
            string deep = Path.Combine(store, "Deep");
            Directory.CreateDirectory(deep);
            string name = new string('x', 250); // 18 such folders, each made inside the last: no one path that long can be made
            // Each step runs mkdir and cd on one short name inside the last, so no single call
            // needs the whole path.
            Process.Start(new ProcessStartInfo("sh", "-c \"for i in $(seq 18); do mkdir " + name + " && cd " + name + "; done\"") { WorkingDirectory = deep, UseShellExecute = false }).WaitForExit();
            using (var h = new Harness())
            {
                h.ScanStore(store);
                Assert.NotNull(h.Node("old.pst"));
                // LogFolder was set with backslashes, so they are turned back into "/" to read the
                // file, and the text is turned the other way before the Windows path is looked
                // for.
                string log = File.ReadAllText(Path.Combine((string)h.Get("LogFolder"), "Migration.log").Replace('\\', '/'));
                Assert.Contains(TestStore.Windows(deep) + " : ", log.Replace('/', '\\'));
            }
        }
    }
}
