using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WLMConverterWizard.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnStepOneInTrialMode()
        {
            using (var h = new Harness())
            {
                Assert.Equal(1, h.Get("wizardStep"));
                // Trial mode shows as useDefaultSettings being true at start.
                Assert.True((bool)h.Get("useDefaultSettings"));
                Assert.False(string.IsNullOrEmpty(h.Ui(() => h.Window.Text)));
            }
        }

        /// <summary>The folder tree's right-click menu: Settings and About show their pages; Exit asks the form's closing
        /// question, and No keeps the window (Yes ends the process). Open and Save, which no code gives a job, are not on it.</summary>
        [Fact]
        public void TheTreeMenuShowsItsPagesAndExitAsksFirst()
        {
            using (var h = new Harness())
            {
                ContextMenuStrip menu = h.Control<TreeView>("folderTree").ContextMenuStrip;
                // Only ToolStripMenuItems are compared, so separators do not count.
                Assert.Equal(new[] { "Settings", "Help", "About", "Exit" }, h.Ui(() => menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray()));
                h.Ui(() => h.Control<ToolStripMenuItem>("settingsMenuItem").PerformClick());
                Assert.Same(h.Get("pageAdvanced"), h.Ui(() => h.Control<TabControl>("mainTabs").SelectedTab));
                h.Ui(() => h.Control<ToolStripMenuItem>("aboutMenuItem").PerformClick());
                Assert.Same(h.Get("pageAbout"), h.Ui(() => h.Control<TabControl>("mainTabs").SelectedTab));
                h.Ui(() => h.Control<ToolStripMenuItem>("exitMenuItem").PerformClick());
                Assert.True(h.WaitForMessage(m => m == "Are you sure want to Cancel Import Operation?"));
                // After the closing question the window must still be shown and not disposed.
                Assert.True(h.Ui(() => h.Window.Visible && !h.Window.IsDisposed));
            }
        }
    }
}
