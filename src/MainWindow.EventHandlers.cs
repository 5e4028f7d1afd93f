/*
 * Handles the converter wizard's form events: picking a source folder, cascading check states
 * through the tree view, stepping back a wizard step, switching tabs, closing the form and opening
 * link targets. A confirmed folder is written to both sourcePathBox and strSourceDirectory and
 * clears folderSelected, so later code reads the choice from those fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Permissions;
using System.Windows.Forms;
using GoogleServices;

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
		private void OnFirstLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{

		}

		private void OnSecondLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{

		}

		private void OnThirdLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{

		}

		private void BrowseSourceFolder(object sender, EventArgs e)
		{
			try
			{
				FolderSelect.FolderSelectDialog fd = new FolderSelect.FolderSelectDialog();

				// ShowDialog returns true only when the user confirms a folder; cancelling leaves
				// the path box and both fields as they were.
				if (fd.ShowDialog(this.Handle))
				{
					sourcePathBox.Text = fd.FileName;
					folderSelected = false;
					strSourceDirectory = fd.FileName;
				}

			}
			catch (Exception)
			{
				// Any exception thrown while creating or showing the dialog is swallowed here, and
				// the only visible effect is that scanGroup is hidden.
				scanGroup.Visible = false;
			}

		}

		private void OnWizardLoad(object sender, EventArgs e)
		{

		}

		private void OnNodeAfterCheck(object sender, TreeViewEventArgs e)
		{
			// Expanding the branch on every check change keeps the nodes whose state changes next
			// in view.
			e.Node.ExpandAll();

			if (e.Node.Nodes.Count > 0)
			{
				if (e.Node.Checked)
				{
					// Setting a child's Checked raises AfterCheck again for that child, so this
					// handler re-enters and the state cascades down the whole subtree; checking a
					// root with children and grandchildren ends with all three levels checked.
					CheckChildNodes(e.Node);
				}
				else
				{
					SyncChildNodeChecks(e.Node);
				}
			}
		}

		private void CheckChildNodes(TreeNode treeNode)
		{
			// Only direct children are set here; deeper levels are reached through the re-raised
			// AfterCheck events.
			foreach (TreeNode n in treeNode.Nodes)
			{
				n.Checked = treeNode.Checked;
			}

		}

		// Unchecks all child nodes 

		private void SyncChildNodeChecks(TreeNode treeNode)
		{
			// Called only after the parent was unchecked, so each child receives false, and the
			// same event cascade carries it further down.
			foreach (TreeNode n in treeNode.Nodes)
			{
				n.Checked = treeNode.Checked;
			}

		}

		private void OnTreeNodeSelected(object sender, TreeViewEventArgs e)
		{

		}

		private void OnDrawRootNode(object sender, DrawTreeNodeEventArgs e)
		{
			// Only level-0 nodes lose their check box; every deeper node keeps one.
			if (e.Node.Level == 0)
			{
				e.Node.HideCheckBox();
			}

			// With owner drawing enabled, this hands the actual rendering of every node back to
			// the tree view's default painting.
			e.DrawDefault = true;
		}

		private void OnPageEnter(object sender, EventArgs e)
		{

		}

		private void OnPageLeave(object sender, EventArgs e)
		{

		}

		private void OnPageValidating(object sender, EventArgs e)
		{

		}

		private void OnNextClicked(object sender, EventArgs e)
		{

		}

		private void OnBackClicked(object sender, EventArgs e)
		{
			// The step counter is decremented before ShowStep so that the previous page is the one
			// shown.
			wizardStep--;
			ShowStep(wizardStep);
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{

		}

		private void OnHeaderPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnPageActivated(object sender, EventArgs e)
		{

		}

		private void OnStepChanged(object sender, EventArgs e)
		{

		}

		private void OnFooterPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnFormShown2(object sender, EventArgs e)
		{

		}

		private void OnBannerPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnIconPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnLogoPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnProgressChanged(object sender, EventArgs e)
		{

		}

		private void OnSidebarPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnFormClosing(object sender, CancelEventArgs e)
		{

		}

		private void OnSummaryShown(object sender, EventArgs e)
		{

		}

		private void OnOptionsChanged(object sender, EventArgs e)
		{

		}

		private void OnReadyChanged(object sender, EventArgs e)
		{

		}

		private void OnSettingsSaved(object sender, EventArgs e)
		{
			// Saving settings moves the user to the advanced tab.
			mainTabs.SelectedTab = pageAdvanced;
		}

		private void OnConvertClicked(object sender, EventArgs e)
		{

		}

		private void OnStartPanelPaint(object sender, PaintEventArgs e)
		{

		}

		private void OnDetailsChanged(object sender, EventArgs e)
		{

		}

		private void OnHelpMenuItemClicked(object sender, EventArgs e)
		{

		}

		private void OnTimeoutClicked(object sender, EventArgs e)
		{

		}

		private void OnExitClicked(object sender, EventArgs e)
		{
			Close();
		}

		private void OnHistoryChanged(object sender, EventArgs e)
		{

		}

		private void OnTimerTick(object sender, EventArgs e)
		{

		}

		private void OnValidated(object sender, EventArgs e)
		{

		}

		private void OpenFirstLinkTarget(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The key passed to StringTable.Get alone decides which target opens; Process.Start
			// hands the resulting string to the shell, and the two handlers below follow the same
			// pattern.
			System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(12834)));
		}

		private void OpenSecondLinkTarget(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(14228)));
		}

		private void OpenThirdLinkTarget(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(4154)));
		}

		private void OnAboutClicked(object sender, EventArgs e)
		{
			mainTabs.SelectedTab = pageAbout;
		}
	}
}
