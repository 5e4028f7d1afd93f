/*
 * Builds the wizard's folder tree from a source directory and handles several of the wizard's
 * option controls. FillTree, started from OnFillTreeWork, reads the top tree node on the UI thread
 * and then runs AddDirectoryNodes on a worker task. AddDirectoryNodes walks the folders, adds one
 * node per qualifying folder through folderTree.Invoke and recurses into each folder.
 * ExpandTreeView then hides the scan controls, sorts the tree and expands it. The scanStopped flag
 * is checked in both loops of AddDirectoryNodes so a scan can end early, and ExpandTreeView clears
 * it afterward. The remaining handlers read and set shared form fields such as providerIndex,
 * folderSelected, strSourceDirectory, copyDestination and excludedFolders, and OnValidateRows
 * chooses which upload to start.
 */
using GoogleServices;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        public async void FillTree()
        {
            try
            {
                // The top node is read through Invoke because this method may run off the UI
                // thread. If the tree is empty, topNode is null and is passed on as the parent.
                TreeNode topNode = (TreeNode)folderTree.Invoke(new Func<TreeNode>(() => folderTree.Nodes.Count > 0 ? folderTree.Nodes[0] : null));
                // The recursive walk runs on a thread-pool task so the window stays responsive,
                // and the await resumes only after the whole walk is done.
                await Task.Run(() => AddDirectoryNodes(strSourceDirectory, topNode));
            }
            catch { }

            // This runs even when the scan threw, because the empty catch above swallows the
            // exception.
            ExpandTreeView();
        }

        /// <summary>
        /// Runs the same walk for one folder under a given parent node, and returns -1 whether the
        /// walk succeeds or throws.
        /// </summary>
        private async Task<int> ScanFolderNodesAsync(string strFolderPath, TreeNode parentNode)
        {
            try
            {
                await Task.Run(() => AddDirectoryNodes(strFolderPath, parentNode));
            }
            catch (Exception ex)
            {
            }

            return -1;
        }

        /// <summary>
        /// Runs on the worker task, so every node is created through folderTree.Invoke. Each
        /// per-folder step has its own empty catch, so one unreadable folder does not stop the
        /// remaining folders.
        /// </summary>
        void AddDirectoryNodes(string strPath, TreeNode parentNode)
        {
            try
            {
                string strPersonFolderFullPath = string.Empty;
                strPersonFolderFullPath = string.Empty; // Reset
                // Only the immediate subfolders are listed here, and deeper levels come from the
                // recursive call at the end of each iteration.
                string[] strPersonFolderDirs = Directory.GetDirectories(strPath, StringTable.Get(31508), SearchOption.TopDirectoryOnly);
                int i = 0;
                // This is a while loop with a manual index because the skip path below must
                // advance i itself before it continues.
                while (i < strPersonFolderDirs.Length)
                {
                    if (scanStopped == true)
                        break;

                    // Turning forward slashes into backslashes lets the LastIndexOf('\\') below
                    // find the folder name in either form.
                    strPersonFolderFullPath = strPersonFolderDirs[i].Replace('/', '\\');
                    try
                    {
                        // A folder whose full path contains this marker gets no node and is not
                        // descended into.
                        if (strPersonFolderFullPath.IndexOf(StringTable.Get(31515), 0) != -1)
                        {
                            // Without this increment the continue would revisit the same entry
                            // forever.
                            i++;
                            continue;
                        }
                    }
                    catch { }

                    string strPersonFolderName = string.Empty;
                    // For example, "C:\root\folderA" gives "folderA". A path with no backslash
                    // leaves the name empty.
                    int intLastSlash = strPersonFolderFullPath.ToString().LastIndexOf('\\');
                    if (intLastSlash != -1)
                        strPersonFolderName = strPersonFolderFullPath.ToString().Substring(intLastSlash + 1);

                    string strPersonEmail = string.Empty;
                    try
                    {
                        // Only the first matching file in the folder itself is read, not any file
                        // in its subfolders.
                        string[] strSessionsFile = Directory.GetFiles(strPersonFolderFullPath, StringTable.Get(31532), SearchOption.TopDirectoryOnly);
                        if (strSessionsFile.Length > 0)
                        {
                            string strSessionFullPath = strSessionsFile[0];
                            string[] strSessionLines = System.IO.File.ReadAllLines(strSessionFullPath);
                            foreach (string strSessionLine in strSessionLines)
                            {
                                string strLine = strSessionLine;
                                // Only the first line that contains the start marker is used,
                                // because the break below runs whether or not an end marker
                                // follows it.
                                int intEmail_Address = strLine.IndexOf(StringTable.Get(31555), 0);
                                if (intEmail_Address != -1)
                                {
                                    int intEmailAndMore = strLine.IndexOf(StringTable.Get(31604), intEmail_Address);
                                    if (intEmailAndMore != -1)
                                    {
                                        // The kept text runs from the start marker up to, but not
                                        // including, the end marker. For example, a start at 5 and
                                        // an end at 30 keep 25 characters, and the fixed text from
                                        // StringTable.Get(31647) is then stripped out.
                                        strLine = strLine.Substring(intEmail_Address, intEmailAndMore - intEmail_Address);
                                        strLine = strLine.Replace(StringTable.Get(31647), "");
                                        strPersonEmail = strLine;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // This searches the whole subtree, and only to decide whether the folder
                        // holds any file ending in one of the three suffixes checked below.
                        string[] strSubFoldersPeople = Directory.GetFiles(strPersonFolderFullPath, StringTable.Get(31508), SearchOption.AllDirectories);
                        if (strSubFoldersPeople.Length > 0)
                        {
                            string path = string.Empty;
                            bool bFoundMSSMST = false;
                            for (int k = 0; k < strSubFoldersPeople.Length; k++)
                            {
                                if (scanStopped == true)
                                    break;

                                path = strSubFoldersPeople[k];

                                // The loop stops at the first match, so path keeps that file and
                                // the check at 132 can tell which suffix matched. If scanStopped
                                // breaks the loop first, bFoundMSSMST stays false and the folder
                                // is skipped.
                                if (path.ToLower().EndsWith(StringTable.Get(31708)) ||
                                    path.ToLower().EndsWith(StringTable.Get(31717)) ||
                                    path.ToLower().EndsWith(StringTable.Get(31728))
                                   )
                                {
                                    bFoundMSSMST = true;
                                    break;
                                }
                            }

                            // personNode stays null when the match ends with the
                            // StringTable.Get(31728) suffix. In that case no node is added for
                            // this folder and the recursion receives null as its parent.
                            TreeNode personNode = null;

                            if (bFoundMSSMST)
                            {
                                if (!path.ToLower().EndsWith(StringTable.Get(31728)))
                                {
                                    // The array is reused for the top-level files matching
                                    // StringTable.Get(31735), and only its length is used, in the
                                    // label below.
                                    strSubFoldersPeople = Directory.GetFiles(strPersonFolderFullPath, StringTable.Get(31735), SearchOption.TopDirectoryOnly);
                                    string strPerson = string.Empty;
                                    if (strPersonEmail.Length > 0)
                                    {
                                        strPerson = strPersonEmail;
                                    }
                                    else
                                    {
                                        // Without an email, the label is the folder name, then a
                                        // fixed piece, then the file count, then a closing piece.
                                        // For example, "folderA" with 12 matching files shows 12
                                        // between the two pieces.
                                        strPerson = strPersonFolderName + StringTable.Get(1139) + strSubFoldersPeople.Length + StringTable.Get(16445);
                                    }
                                    // Image 6 is the default. The chain below tests the
                                    // lowercased, trimmed name in order and the first match wins,
                                    // so a name matching both the first group and a later test
                                    // gets 3. The EndsWith test uses the untrimmed name, so
                                    // trailing spaces make it fail.
                                    int iImage = 6;

                                    if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(4272)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31748)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31767)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31806)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31847)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31866)) ||
                                        strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31885))
                                       )
                                        iImage = 3;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27571)) ||
                                             strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(31902)) ||
                                             strPersonFolderName.ToLower().EndsWith(StringTable.Get(31923)))
                                        iImage = 2;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27497)))
                                        iImage = 4;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27537)))
                                        iImage = 5;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(23522)))
                                        iImage = 8;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27550)) ||
                                             strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27638)))
                                        iImage = 17;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27627)))
                                        iImage = 13;
                                    else if (strPersonFolderName.ToLower().Trim().Contains(StringTable.Get(27599)))
                                        iImage = 18;

                                    // A found email overrides the name-based icon, and image 22 is
                                    // used for both the normal and the selected image.
                                    if (strPersonEmail.Length > 0)
                                    {
                                        folderTree.Invoke(new Add(AddTreeNode), parentNode, strPerson, 22, 22);
                                    }
                                    else
                                    {
                                        folderTree.Invoke(new Add(AddTreeNode), parentNode, strPerson, iImage, iImage);
                                    }

                                    personNode = lastAddedNode;
                                    // GetSelectedPaths accepts a folder node only when its Tag
                                    // ends in a backslash, so this suffix decides whether the node
                                    // can be picked as a folder.
                                    personNode.Tag = strPersonFolderFullPath + StringTable.Get(1144);
                                }

                                // The recursion places nested folders as children of this node,
                                // and it checks scanStopped again at every level.
                                AddDirectoryNodes(strPersonFolderFullPath, personNode);
                            }
                        }
                    }
                    catch { }

                    i++;
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the paths (Tag) of the ticked folder nodes, or of the ticked files in file mode, and adds
        /// each one's path + node text to folderPaths, which NavigateNext cuts back to the folder.
        /// </summary>
        private List<string> GetSelectedPaths(TreeNodeCollection nodes, ref List<string> folderPaths)
        {
            List<string> paths = new List<string>();
            foreach (TreeNode node in nodes)
            {
                string path = node.Tag as string;
                // A node qualifies when it is ticked and tagged with a string, and either its Tag
                // ends in a backslash or folderSelected is set and the node has no children.
                if (node.Checked && path != null && (path.EndsWith("\\") || (folderSelected && node.Nodes.Count == 0)))
                {
                    paths.Add(path);
                    folderPaths.Add(path + node.Text);
                }
                // Children are searched whether or not their parent qualified, so ticked
                // descendants of a ticked folder are returned too, in depth-first order.
                paths.AddRange(GetSelectedPaths(node.Nodes, ref folderPaths));
            }
            return paths;
        }

        /// <summary>
        /// Called when the tree has been filled.
        /// </summary>
        void ExpandTreeView()
        {
            try
            {
                // When called from another thread, the method re-enters itself through this.Invoke
                // and returns, so everything below runs only on the UI thread.
                if (folderTree.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(ExpandTreeView));
                    return;
                }

                // A cancelled scan of the default source with no folder picked steps the wizard
                // back a page instead of showing the tree.
                if ((folderSelected == false) && (defaultSourceRadio.Checked == true) && isCancelled)
                {
                    this.wizardStep--;
                    ShowStep(this.wizardStep);
                    return;
                }

                stopScanButton.Visible = false;
                // Clearing the flag here keeps the next scan from breaking out at its first check.
                scanStopped = false;
                scanGroup.Visible = false;
                // Sorting comes before the first node is picked, so the selection and
                // sourceLocation come from the sorted order.
                folderTree.Sort();
                if (folderTree.Nodes.Count > 0)
                {
                    sourceLocation = folderTree.Nodes[0].FullPath;
                    folderTree.SelectedNode = folderTree.Nodes[0];
                    folderTree.Focus();
                    if (defaultSourceRadio.Checked)
                    {
                        try
                        {
                            // Only the top node and its first child are expanded. The empty catch
                            // covers a top node with no children, whose FirstNode is null.
                            this.folderTree.SelectedNode.Expand();
                            TreeNode nodeToExpand = this.folderTree.SelectedNode.FirstNode;
                            nodeToExpand.Expand();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        this.folderTree.ExpandAll();
                    }
                }
                else
                {
                    // With no nodes, sourceLocation falls back to the raw source directory instead
                    // of a node path.
                    sourceLocation = strSourceDirectory;
                    this.folderTree.ExpandAll();
                    this.folderTree.Focus();
                }
            }
            catch { }
        }

        /// <summary>
        /// FillTree is async void, so it returns to this handler at its first await and DoWork can
        /// finish before the tree is filled.
        /// </summary>
        void OnFillTreeWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                FillTree();
            }
            catch { }
        }

        private void OnGridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the header, so only data-row clicks in the third column open the
            // menu. The row index is stored in contextMenu.Tag for the menu's handlers.
            if (e.RowIndex >= 0 && e.ColumnIndex == 2)
            {
                contextMenu.Tag = e.RowIndex;
                contextMenu.Show(Cursor.Position);
            }
        }

        private void OnValidateRows(object sender, EventArgs e)
        {
            bool isEmailRowsEmpty = true;

            // excludedFolders is rebuilt from scratch from column 1 of every row on each
            // validation.
            excludedFolders.Clear();
            foreach (DataGridViewRow row in mappingGrid.Rows)
            {
                try
                {
                    // A null cell makes ToString throw, and the outer catch then skips that row
                    // entirely.
                    string strSingleElement = row.Cells[1].Value.ToString();
                    try
                    {
                        // This finds the same StringTable.Get(1139) piece used in the tree labels.
                        // Remove(0, index + 1) cuts through the first character of that piece, so
                        // a piece at index 7 drops the first 8 characters, and the two Replace
                        // calls strip further fixed texts.
                        int intLastSlash = strSingleElement.IndexOf(StringTable.Get(1139), 0);
                        if (intLastSlash != -1)
                        {
                            strSingleElement = strSingleElement.Remove(0, intLastSlash + 1);
                            strSingleElement = strSingleElement.Replace(StringTable.Get(31944), "");
                            strSingleElement = strSingleElement.Replace(StringTable.Get(16445), "");
                        }
                    }
                    catch { }

                    excludedFolders.Add(strSingleElement);

                    // Any row whose text differs from StringTable.Get(4265) counts as filled. If
                    // none does, including a grid with no rows, the warning shows and nothing
                    // starts.
                    if (strSingleElement != StringTable.Get(4265))
                        isEmailRowsEmpty = false;
                }
                catch { }
            }

            if (isEmailRowsEmpty)
            {
                MessageBox.Show(StringTable.Get(31947), messageBoxCaption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                return;
            }
            else
            {
                mappingStartButton.Enabled = false;
                mainTabs.SelectedIndex = 0;

                // A providerIndex of 31 starts StartOffice365Upload, and 32 or 33 starts
                // StartExchangeUpload. Any other value only disables the button and switches to
                // the first tab.
                if (providerIndex == 31)
                {
                    StartOffice365Upload();
                }
                else if (providerIndex == 32 || providerIndex == 33)
                {
                    StartExchangeUpload();
                }
            }
        }

        void ResetControls(object sender, EventArgs e)
        {
            mainTabs.SelectedIndex = 0;

            progressBar.Visible = false;
            progressLabel.Visible = false;
            progressLabel.Text = "";
            copyDestination = StringTable.Get(3721);

            fileNamingCombo.Enabled = false;
            fileNamingCombo.Visible = false;
            formatLabel.Visible = false;
            destinationPathLabel.Visible = false;
            folderTextBox.Visible = false;
            destinationBrowseButton.Visible = false;
            userNameLabel.Visible = true;
            UserNameBox.Visible = true;

            // With providerIndex 31 the path label and password box stay hidden, and with any
            // other provider they are shown.
            if (providerIndex == 31)
            {
                pathLabel.Visible = false;
                PasswordBox.Visible = false;
            }
            else
            {
                pathLabel.Visible = true;
                PasswordBox.Visible = true;
            }

            UserNameBox.Enabled = true;
            PasswordBox.Enabled = true;
            hostBox.Enabled = true;
            portBox.Enabled = true;
            convertButton.Text = StringTable.Get(853);
        }

        void OnTabSelected(object sender, EventArgs e)
        {
            string strSelectedTabPage = mainTabs.SelectedTab.Text.Trim();
            // The button label depends on the trimmed tab text exactly matching this table string.
            // For providers 31 to 33 with the admin box ticked, label 853 replaces 836.
            if (strSelectedTabPage == StringTable.Get(807))
            {
                convertButton.Text = StringTable.Get(836);
                if ((providerIndex == 31) || (providerIndex == 32) || (providerIndex == 33))
                {
                    if (adminAccountCheck.Checked)
                        convertButton.Text = StringTable.Get(853);
                }
            }
        }

        private void OnAdminAccountChanged(object sender, EventArgs e)
        {
            // This must give the same label as OnTabSelected for a ticked box, or the button text
            // will differ depending on which event fired last.
            if (adminAccountCheck.Checked)
                convertButton.Text = StringTable.Get(853);
            else
                convertButton.Text = StringTable.Get(792);
        }

        private void OnSourceSelected(object sender, EventArgs e)
        {
            selectFolderButton.Enabled = false;
            selectFilesButton.Enabled = false;
            sourcePathBox.Text = defaultSourceLabel.Text;
            // Clearing folderSelected affects ExpandTreeView's cancel check and the leaf-node rule
            // in GetSelectedPaths.
            folderSelected = false;
            strSourceDirectory = defaultSourceLabel.Text;
        }

        private void OnSourceCleared(object sender, EventArgs e)
        {
            selectFolderButton.Enabled = true;
            selectFilesButton.Enabled = true;
            sourcePathBox.Text = string.Empty;
            strSourceDirectory = string.Empty;
        }

        private void OnBuildOutputName(object sender, EventArgs e)
        {
            // Output names are built only when providerIndex is 0.
            if (providerIndex != 0)
                return;

            if (onePerAccountCheck.Checked)
            {
                folderTextBox.Text = string.Empty;
                folderDialog.SelectedPath = string.Empty;

                // Both branches give the save dialog baseFileName, a separator and a timestamp in
                // the table's format, and both set copyDestination to the same value.
                string strTimeStamp = DateTime.Now.ToString(StringTable.Get(23533));
                string strFileName = baseFileName + StringTable.Get(3718) + strTimeStamp;
                saveDialog.FileName = strFileName;

                string strOutputPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // In one-per-account mode the path is the desktop, a fixed piece and the name with
                // no suffix. The other branch appends StringTable.Get(14287) to the name.
                strOutputPath = strOutputPath + StringTable.Get(1144) + baseFileName + StringTable.Get(3718) + strTimeStamp;
                folderTextBox.Text = strOutputPath;
                copyDestination = StringTable.Get(3811);
            }
            else
            {
                copyDestination = StringTable.Get(3811);

                string strTimeStamp = DateTime.Now.ToString(StringTable.Get(23533));
                string strFileName = baseFileName + StringTable.Get(3718) + strTimeStamp;
                saveDialog.FileName = strFileName;

                folderTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                folderTextBox.Text = folderTextBox.Text + StringTable.Get(1144) + strFileName + StringTable.Get(14287);
            }
        }

        private void OnAdvancedToggled(object sender, EventArgs e)
        {
            // Both branches set the same sixteen controls, so a control added to one list must
            // also be added to the other.
            if (advancedSettingsCheck.Checked)
            {
                advancedPanel.Visible = true;
                FilterByDate.Visible = true;
                FilterBySender.Visible = true;
                FilterBySubject.Visible = true;
                FilterByRecipient.Visible = true;
                extensionCheck.Visible = true;
                customFileNameCheck.Visible = true;
                startDateLabel.Visible = true;
                StartDatePicker.Visible = true;
                EndDatePicker.Visible = true;
                endDateLabel.Visible = true;
                SenderFilterBox.Visible = true;
                RecipientFilterBox.Visible = true;
                SubjectFilterBox.Visible = true;
                extensionBox.Visible = true;
                customNameBox.Visible = true;
            }
            else
            {
                advancedPanel.Visible = false;
                FilterByDate.Visible = false;
                FilterBySender.Visible = false;
                FilterBySubject.Visible = false;
                FilterByRecipient.Visible = false;
                extensionCheck.Visible = false;
                customFileNameCheck.Visible = false;
                startDateLabel.Visible = false;
                StartDatePicker.Visible = false;
                EndDatePicker.Visible = false;
                endDateLabel.Visible = false;
                SenderFilterBox.Visible = false;
                RecipientFilterBox.Visible = false;
                SubjectFilterBox.Visible = false;
                extensionBox.Visible = false;
                customNameBox.Visible = false;
            }
        }

        private void OnDateFormatChanged(object sender, EventArgs e)
        {
            // The index is stored for later use, and onePerAccountCheck is shown only for the
            // first format.
            dateFormatIndex = dateFormatCombo.SelectedIndex;
            if (dateFormatIndex == 0)
                onePerAccountCheck.Visible = true;
            else
                onePerAccountCheck.Visible = false;
        }

        private void OnTranslateFoldersChanged(object sender, EventArgs e)
        {
            if (translateFoldersCheck.Checked == true)
            {
                folderLanguageCombo.Enabled = true;
            }
            else
            {
                folderLanguageCombo.Enabled = false;
            }
        }

        private void OnFolderLanguageChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that value is stored as it is.
            this.folderLanguageIndex = folderLanguageCombo.SelectedIndex;
        }

        private void OnHelpClicked(object sender, EventArgs e)
        {
            // One of three table strings is opened through Process.Start, chosen by providerIndex:
            // 16 gets the first, 15 or 34 gets the second, and any other value gets the third.
            if (providerIndex == 16)
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(32241)));
            }
            else if (providerIndex == 15 || providerIndex == 34)
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(32362)));
            }
            else
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(StringTable.Get(32461)));
            }
        }
    }
}
