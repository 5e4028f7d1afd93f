/*
 * Handles the wizard's Next button, and what it does depends on the step it would move to. Moving
 * to step 3 needs a source path. Moving to step 4 turns the checked folder-tree items into the
 * parallel lists srcMboxFiles and srcFoldersList, and collects account names. From step 5 on, the
 * same button either starts a conversion or, while one is running, asks a Yes/No question. A run
 * is started either on the mainWorker background worker or on exportThread, chosen by
 * providerIndex and copyDestination. Step 5 never advances wizardStep; earlier steps increment it,
 * call ShowStep and, on reaching step 3, start the folder scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private void NavigateNext(object sender, EventArgs e)
        {
            // This check looks at the step being entered (wizardStep + 1), not the current one. An
            // empty source path blocks the move to step 3: the tab text is changed, a warning is
            // shown and wizardStep stays as it is.
            if (wizardStep + 1 == 3 && sourcePathBox.Text.Length == 0)
            {
                mainTabs.SelectedTab.Text = GoogleServices.StringTable.Get(734);
                MessageBox.Show(GoogleServices.StringTable.Get(870), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // When this block finishes without an early return, control falls through to the
                // wizardStep increment near the end of the method. So building the source lists
                // and advancing to step 4 happen in the same click.
                if (wizardStep + 1 == 4)
                {
                    List<string> folderPaths = new List<string>();
                    // GetSelectedPaths returns the selected items and fills folderPaths through
                    // the ref argument. The loop below reads folderPaths[index] with the same
                    // index as selectedPaths, so both lists must stay the same length and in the
                    // same order.
                    List<string> selectedPaths = GetSelectedPaths(folderTree.Nodes, ref folderPaths);
                    // With nothing checked, the warning returns before any list is cleared, so the
                    // lists from an earlier pass stay intact.
                    if (selectedPaths.Count == 0)
                    {
                        MessageBox.Show(GoogleServices.StringTable.Get(971), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // The convert button stays disabled while the source lists are rebuilt and is
                    // enabled again after DoEvents.
                    convertButton.Enabled = false;
                    // All three lists are cleared so that clicking Next again replaces the earlier
                    // selection instead of adding to it.
                    accountNames.Clear();
                    srcMboxFiles.Clear();
                    srcFoldersList.Clear();
                    // Forward slashes are replaced with backslashes so the source directory
                    // matches the backslash-split paths used in the comparisons below.
                    strSourceDirectory = sourcePathBox.Text.Replace('/', '\\');
                    ListSelectedPath = selectedPaths;
                    for (int index = 0; index < selectedPaths.Count; index++)
                    {
                        // With a custom source and folderSelected set, the selected paths go
                        // straight into srcMboxFiles and the tree paths into srcFoldersList. The
                        // other branch stores a derived parent path in srcMboxFiles and the
                        // selected path in srcFoldersList.
                        if (customSourceRadio.Checked && folderSelected)
                        {
                            srcMboxFiles.Add(selectedPaths[index].ToString());
                            srcFoldersList.Add(folderPaths[index].ToString());
                        }
                        else
                        {
                            string parentPath = string.Empty;
                            string remaining = folderPaths[index].ToString();
                            // The loop walks the tree path one backslash-terminated segment at a
                            // time. Each kept segment is appended to parentPath followed by table
                            // entry 1144. The text after the last backslash is never appended. For
                            // "A\B\C", segments A and B are added and C is left in remaining and
                            // dropped, so parentPath ends up as A, separator, B, separator.
                            while (true)
                            {
                                int slashIndex = remaining.IndexOf('\\');
                                if (!(slashIndex == -1))
                                {
                                    string segment = remaining.Substring(0, slashIndex);
                                    try
                                    {
                                        // If the text after the last marker, with its trailing ')'
                                        // removed, parses as an integer, the next line cuts the
                                        // segment before the marker. If parsing throws, the empty
                                        // catch leaves the segment whole, so a folder whose own
                                        // name merely resembles the pattern keeps its full text.
                                        int.Parse(segment.Substring(segment.LastIndexOf(GoogleServices.StringTable.Get(1139)) + GoogleServices.StringTable.Get(1139).Length).TrimEnd(')')); // cut only a node text's " (n)" count
                                        segment = segment.Substring(0, segment.LastIndexOf(GoogleServices.StringTable.Get(1139)));
                                    }
                                    catch
                                    {
                                    }
                                    parentPath = parentPath + segment + GoogleServices.StringTable.Get(1144);
                                    // Removing slashIndex + 1 characters drops the consumed
                                    // segment together with its backslash, so the next IndexOf
                                    // finds the following separator.
                                    remaining = remaining.Remove(0, slashIndex + 1);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // A parent path equal to the source directory plus the same separator
                            // entry is skipped, as is any path when the source directory is empty.
                            // Only items that sit deeper than the source root are added here.
                            if (parentPath != strSourceDirectory + GoogleServices.StringTable.Get(1144) && strSourceDirectory.Length > 0)
                            {
                                srcMboxFiles.Add(parentPath);
                                srcFoldersList.Add(selectedPaths[index].ToString());
                                try
                                {
                                    string accountName = parentPath;
                                    // This skips the source directory and the one character after
                                    // it. For example, with "C:\Mail" (7 characters), Substring(8)
                                    // removes those characters plus the separator, and the text up
                                    // to the next backslash becomes the account name. If
                                    // parentPath is shorter than that, Substring throws and the
                                    // outer catch skips account tracking, but the entry added
                                    // above stays.
                                    accountName = accountName.Substring(strSourceDirectory.Length + 1);
                                    int separatorIndex = accountName.IndexOf('\\');
                                    if (!(separatorIndex == -1))
                                    {
                                        accountName = accountName.Substring(0, separatorIndex);
                                    }
                                    bool found = false;
                                    int position = 0;
                                    // This is a linear, case-insensitive search, so "Acct" and
                                    // "ACCT" count as the same account. Only a name not already
                                    // present, and not empty, is added to accountNames.
                                    while (position < accountNames.Count)
                                    {
                                        try
                                        {
                                            if (string.Equals(accountName, accountNames[position], StringComparison.OrdinalIgnoreCase))
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        position++;
                                    }
                                    if (!found && accountName.Length > 0)
                                    {
                                        accountNames.Add(accountName);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // This is the fallback for a single selected item that produced no entry, for
                    // example one lying directly under the source directory and filtered out
                    // above. It repeats the same segment parsing on folderPaths[0] and adds that
                    // parent path. The folder entry gets the separator entry appended to it.
                    if (srcMboxFiles.Count == 0 && selectedPaths.Count == 1)
                    {
                        string parentPath = string.Empty;
                        string remaining = folderPaths[0].ToString();
                        while (true)
                        {
                            int slashIndex = remaining.IndexOf('\\');
                            if (!(slashIndex == -1))
                            {
                                string segment = remaining.Substring(0, slashIndex);
                                try
                                {
                                    int.Parse(segment.Substring(segment.LastIndexOf(GoogleServices.StringTable.Get(1139)) + GoogleServices.StringTable.Get(1139).Length).TrimEnd(')')); // cut only a node text's " (n)" count
                                    segment = segment.Substring(0, segment.LastIndexOf(GoogleServices.StringTable.Get(1139)));
                                }
                                catch
                                {
                                }
                                parentPath = parentPath + segment + GoogleServices.StringTable.Get(1144);
                                remaining = remaining.Remove(0, slashIndex + 1);
                            }
                            else
                            {
                                break;
                            }
                        }
                        srcMboxFiles.Add(parentPath);
                        srcFoldersList.Add(selectedPaths[0].ToString() + GoogleServices.StringTable.Get(1144));
                    }
                    // Pending window messages are processed before the convert button is enabled
                    // again.
                    Application.DoEvents();
                    convertButton.Enabled = true;
                }
                else if (wizardStep + 1 >= 5)
                {
                    try
                    {
                        // The button text is set to entry 1147 whenever a run starts (see the
                        // mainWorker and exportThread branches below). A click while that text is
                        // shown therefore comes here instead of starting another run.
                        if (convertButton.Text == GoogleServices.StringTable.Get(1147))
                        {
                            // exportThread is paused only if it exists and is alive while the
                            // Yes/No question is shown, and it is resumed under the same check.
                            // Answering Yes sets isExporting to true; any other answer sets it to
                            // false.
                            if (exportThread != null && exportThread.IsAlive) exportThread.Suspend();
                            DialogResult answer = MessageBox.Show(GoogleServices.StringTable.Get(1156), messageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (answer == DialogResult.Yes) isExporting = true; else isExporting = false;
                            if (exportThread != null && exportThread.IsAlive) exportThread.Resume();
                        }
                        else
                        {
                            rootPath = strSourceDirectory;
                            // The progress bar maximum equals the number of source entries. It is
                            // set before the zero check, so an empty list leaves the maximum at 0
                            // and returns with a warning.
                            progressBar.Maximum = srcMboxFiles.Count;
                            if (srcMboxFiles.Count == 0)
                            {
                                MessageBox.Show(GoogleServices.StringTable.Get(1219), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return;
                            }
                            // baseFileName is reset to the default entry on every start. Only the
                            // custom-name option below replaces it, and later code compares
                            // against this same entry to decide whether to add a timestamp.
                            baseFileName = GoogleServices.StringTable.Get(1282);
                            // Each enabled advanced option needs its text box filled in. The
                            // checks run in the order shown, and the first empty box shows its own
                            // warning and returns before anything is logged or started.
                            if (advancedSettingsCheck.Checked)
                            {
                                if (FilterBySubject.Checked)
                                {
                                    if (SubjectFilterBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1299), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                                if (FilterBySender.Checked)
                                {
                                    if (SenderFilterBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1374), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                                if (FilterByRecipient.Checked)
                                {
                                    if (RecipientFilterBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1443), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                                if (timeoutCheck.Checked)
                                {
                                    if (timeoutBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1508), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                                if (extensionCheck.Checked)
                                {
                                    if (extensionBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1599), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                                if (customFileNameCheck.Checked)
                                {
                                    if (customNameBox.Text.Length == 0)
                                    {
                                        MessageBox.Show(GoogleServices.StringTable.Get(1688), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                    baseFileName = customNameBox.Text;
                                }
                            }
                            string logFilePath, startTime, headerLine;
                            DateTime now;
                            try
                            {
                                // logFilePath is used here only to test for an existing log. If
                                // one exists, two empty lines are written first, so this run's
                                // block starts after a gap.
                                logFilePath = LogFolder + GoogleServices.StringTable.Get(1781);
                                if (File.Exists(logFilePath))
                                {
                                    AppendLogLine("");
                                    AppendLogLine("");
                                }
                                now = DateTime.Now;
                                startTime = now.ToString(GoogleServices.StringTable.Get(1810));
                                headerLine = GoogleServices.StringTable.Get(1843) + startTime;
                                // The start-time header is written between two identical lines
                                // from entry 1884. One further line is chosen by providerIndex;
                                // values outside 0 to 37 add nothing.
                                AppendLogLine(GoogleServices.StringTable.Get(1884));
                                AppendLogLine(headerLine);
                                AppendLogLine(GoogleServices.StringTable.Get(1884));
                                if (providerIndex == 0) AppendLogLine(GoogleServices.StringTable.Get(2042));
                                else if (providerIndex == 1) AppendLogLine(GoogleServices.StringTable.Get(2077));
                                else if (providerIndex == 2) AppendLogLine(GoogleServices.StringTable.Get(2112));
                                else if (providerIndex == 3) AppendLogLine(GoogleServices.StringTable.Get(2147));
                                else if (providerIndex == 4) AppendLogLine(GoogleServices.StringTable.Get(2184));
                                else if (providerIndex == 5) AppendLogLine(GoogleServices.StringTable.Get(2219));
                                else if (providerIndex == 6) AppendLogLine(GoogleServices.StringTable.Get(2256));
                                else if (providerIndex == 7) AppendLogLine(GoogleServices.StringTable.Get(2293));
                                else if (providerIndex == 8) AppendLogLine(GoogleServices.StringTable.Get(2328));
                                else if (providerIndex == 9) AppendLogLine(GoogleServices.StringTable.Get(2363));
                                else if (providerIndex == 10) AppendLogLine(GoogleServices.StringTable.Get(2398));
                                else if (providerIndex == 11) AppendLogLine(GoogleServices.StringTable.Get(2433));
                                else if (providerIndex == 12) AppendLogLine(GoogleServices.StringTable.Get(2496));
                                else if (providerIndex == 13) AppendLogLine(GoogleServices.StringTable.Get(2531));
                                else if (providerIndex == 14) AppendLogLine(GoogleServices.StringTable.Get(2570));
                                else if (providerIndex == 15) AppendLogLine(GoogleServices.StringTable.Get(2605));
                                else if (providerIndex == 16) AppendLogLine(GoogleServices.StringTable.Get(2644));
                                else if (providerIndex == 17) AppendLogLine(GoogleServices.StringTable.Get(2683));
                                else if (providerIndex == 18) AppendLogLine(GoogleServices.StringTable.Get(2720));
                                else if (providerIndex == 19) AppendLogLine(GoogleServices.StringTable.Get(2755));
                                else if (providerIndex == 20) AppendLogLine(GoogleServices.StringTable.Get(2790));
                                else if (providerIndex == 21) AppendLogLine(GoogleServices.StringTable.Get(2827));
                                else if (providerIndex == 22) AppendLogLine(GoogleServices.StringTable.Get(2862));
                                else if (providerIndex == 23) AppendLogLine(GoogleServices.StringTable.Get(2897));
                                else if (providerIndex == 24) AppendLogLine(GoogleServices.StringTable.Get(2948));
                                else if (providerIndex == 25) AppendLogLine(GoogleServices.StringTable.Get(2989));
                                else if (providerIndex == 26) AppendLogLine(GoogleServices.StringTable.Get(3032));
                                else if (providerIndex == 27) AppendLogLine(GoogleServices.StringTable.Get(3083));
                                else if (providerIndex == 28) AppendLogLine(GoogleServices.StringTable.Get(3170));
                                else if (providerIndex == 29) AppendLogLine(GoogleServices.StringTable.Get(3229));
                                else if (providerIndex == 30) AppendLogLine(GoogleServices.StringTable.Get(3300));
                                else if (providerIndex == 31) AppendLogLine(GoogleServices.StringTable.Get(3351));
                                else if (providerIndex == 32) AppendLogLine(GoogleServices.StringTable.Get(3400));
                                else if (providerIndex == 33) AppendLogLine(GoogleServices.StringTable.Get(3459));
                                else if (providerIndex == 34) AppendLogLine(GoogleServices.StringTable.Get(3532));
                                else if (providerIndex == 35) AppendLogLine(GoogleServices.StringTable.Get(3575));
                                else if (providerIndex == 36) AppendLogLine(GoogleServices.StringTable.Get(3622));
                                else if (providerIndex == 37) AppendLogLine(GoogleServices.StringTable.Get(3681));
                            }
                            catch
                            {
                            }
                            // Any exception while writing the log is caught by the empty catch
                            // above, so a logging failure never stops the run from starting.
                            UpdateStatusLabel(-1);
                            now = DateTime.Now;
                            string timestamp = now.ToString(GoogleServices.StringTable.Get(1810));
                            outputRoot = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            // The output folder is the Desktop path, a separator and the base
                            // name. Only the default name gets entry 3718 and a timestamp
                            // appended, so a custom name that equals the default text is treated
                            // as the default.
                            if (baseFileName != GoogleServices.StringTable.Get(1282)) outputRoot = outputRoot + GoogleServices.StringTable.Get(1144) + baseFileName; else outputRoot = outputRoot + GoogleServices.StringTable.Get(1144) + baseFileName + GoogleServices.StringTable.Get(3718) + timestamp;
                            // The negated chain is true for providerIndex 15, 16 and 30 to 36, and
                            // the extra test adds 37. Those ten indexes run on mainWorker; every
                            // other index goes to the exportThread branches below.
                            if (!(providerIndex != 15 && providerIndex != 16 && providerIndex != 30 && providerIndex != 31 && providerIndex != 32 && providerIndex != 33 && providerIndex != 34 && providerIndex != 35 && providerIndex != 36) || providerIndex == 37)
                            {
                                now = DateTime.Now;
                                string runStamp = now.ToString(GoogleServices.StringTable.Get(1810));
                                // Before the worker starts, the folder text box is overwritten
                                // with a timestamp, the button text changes to the running text,
                                // the credential boxes are locked, Client is cleared and the
                                // credentials are trimmed.
                                folderTextBox.Text = runStamp;
                                convertButton.Text = GoogleServices.StringTable.Get(1147);
                                UserNameBox.Enabled = false;
                                PasswordBox.Enabled = false;
                                Client = null;
                                try
                                {
                                    // Trimming runs inside its own try, so a failure here cannot
                                    // prevent RunWorkerAsync from being called.
                                    UserNameBox.Text = UserNameBox.Text.Trim();
                                    PasswordBox.Text = PasswordBox.Text.Trim();
                                }
                                catch
                                {
                                }
                                mainWorker.RunWorkerAsync();
                            }
                            else if (!(folderTextBox.Text.Trim() == string.Empty))
                            {
                                // Table entries 3721 and 3811 select between the two groups of
                                // export threads. An empty folder box goes to the else branch at
                                // the end, which resets the controls and warns.
                                if (copyDestination == GoogleServices.StringTable.Get(3721))
                                {
                                    // The destination folder is created unless it already exists
                                    // or providerIndex is 26. Index 26 builds its own folder under
                                    // lastOutputPath further down.
                                    if (!Directory.Exists(folderTextBox.Text) && !(providerIndex == 26)) Directory.CreateDirectory(folderTextBox.Text);
                                    if (providerIndex == 2 || providerIndex == 3)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToEmlFiles));
                                    }
                                    else if (providerIndex == 1)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToMsgFiles));
                                    }
                                    else if (providerIndex == 4)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToTextFiles));
                                    }
                                    else if (providerIndex == 5)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToMboxFiles));
                                    }
                                    else if (providerIndex == 6 || providerIndex == 7)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToHtmlFiles));
                                    }
                                    else if (providerIndex == 8)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToPdfFiles));
                                    }
                                    else if (providerIndex == 9)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToRtfFiles));
                                    }
                                    else if (providerIndex == 10)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToDocFiles));
                                    }
                                    // This if starts a second chain, separate from the one above.
                                    // Indexes 1 to 10 are set by the first chain and match nothing
                                    // in this one, so the thread assigned earlier is kept.
                                    if (providerIndex == 11)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToEmlFiles));
                                    }
                                    else if (providerIndex == 12)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToCsvFiles));
                                    }
                                    else if (providerIndex == 13)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToZipFile));
                                    }
                                    else if (providerIndex == 14)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToIcsFiles));
                                    }
                                    else if (!(providerIndex != 17 && providerIndex != 18 && providerIndex != 19 && providerIndex != 20) || providerIndex == 21)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToImageFiles));
                                    }
                                    else if (providerIndex == 22)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToEntourageArchive));
                                    }
                                    else if (providerIndex == 24)
                                    {
                                        now = DateTime.Now;
                                        string dateStamp = now.ToString(GoogleServices.StringTable.Get(3738));
                                        // lastFolderPath is built from the folder text before that
                                        // text is changed. It combines the folder, a separator, a
                                        // date stamp in format 3738 and entry 3759. The folder box
                                        // then gets entry 3768 appended, and that folder is
                                        // created before ExportToTarGz starts.
                                        lastFolderPath = folderTextBox.Text;
                                        lastFolderPath = lastFolderPath + GoogleServices.StringTable.Get(1144) + dateStamp + GoogleServices.StringTable.Get(3759);
                                        folderTextBox.Text = folderTextBox.Text + GoogleServices.StringTable.Get(3768);
                                        Directory.CreateDirectory(folderTextBox.Text);
                                        exportThread = new Thread(new ThreadStart(ExportToTarGz));
                                    }
                                    else if (providerIndex == 25)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToMaildir));
                                    }
                                    else if (providerIndex == 26 || providerIndex == 27)
                                    {
                                        fileNamingCombo.Enabled = false;
                                        // A failure to create lastOutputPath is ignored here.
                                        // File.Create and CreateDirectory below then throw, and
                                        // the outer catch shows the exception.
                                        if (!Directory.Exists(lastOutputPath))
                                        {
                                            try
                                            {
                                                Directory.CreateDirectory(lastOutputPath);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        now = DateTime.Now;
                                        string backupStamp = now.ToString(GoogleServices.StringTable.Get(1810));
                                        exportFilePath = lastOutputPath + GoogleServices.StringTable.Get(1144) + GoogleServices.StringTable.Get(3783) + backupStamp;
                                        // An empty file named with entry 3783 and the timestamp is
                                        // created and closed at once by Dispose. A directory with
                                        // the same name plus entry 3802 is then created, and the
                                        // folder box is pointed at it before the thread starts.
                                        File.Create(exportFilePath).Dispose();
                                        exportFilePath = lastOutputPath + GoogleServices.StringTable.Get(1144) + GoogleServices.StringTable.Get(3783) + backupStamp + GoogleServices.StringTable.Get(3802);
                                        Directory.CreateDirectory(exportFilePath);
                                        folderTextBox.Text = exportFilePath;
                                        exportThread = new Thread(new ThreadStart(ExportToThunderbirdMbox));
                                    }
                                    else if (providerIndex == 28)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToMboxFolders));
                                    }
                                    else if (providerIndex == 29)
                                    {
                                        exportThread = new Thread(new ThreadStart(ExportToMboxFolders));
                                    }
                                    // Controls are locked and the button switches to the running
                                    // text only when a thread was assigned. The null-conditional
                                    // Start means an index matched by no branch starts nothing.
                                    if (exportThread != null)
                                    {
                                        convertButton.Text = GoogleServices.StringTable.Get(1147);
                                        destinationBrowseButton.Enabled = false;
                                        fileNamingCombo.Enabled = false;
                                        providerCombo.Enabled = false;
                                    }
                                    exportThread?.Start();
                                }
                                else if (copyDestination == GoogleServices.StringTable.Get(3811))
                                {
                                    // Under the other destination, only index 0 (ExportToPst) and
                                    // index 23 (ExportToNotesDatabase) create a thread.
                                    if (providerIndex == 0) exportThread = new Thread(new ThreadStart(ExportToPst));
                                    else if (providerIndex == 23) exportThread = new Thread(new ThreadStart(ExportToNotesDatabase));
                                    if (exportThread != null)
                                    {
                                        convertButton.Text = GoogleServices.StringTable.Get(1147);
                                        fileNamingCombo.Enabled = false;
                                        providerCombo.Enabled = false;
                                    }
                                    exportThread?.Start();
                                }
                            }
                            else
                            {
                                // An empty destination folder restores the controls through
                                // ResetControls before the warning is shown.
                                ResetControls();
                                MessageBox.Show(GoogleServices.StringTable.Get(3824), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the start or stop handling is shown as its full text,
                        // and the wizard stays on this step.
                        MessageBox.Show(ex.ToString());
                    }
                    // Step 5 always returns here, so wizardStep is never incremented past it.
                    return;
                }
                // Only steps below 5 reach this point: moving to step 2, moving to step 3 with a
                // source path, or step 4 after the lists were built.
                wizardStep++;
                ShowStep(wizardStep);
                if (wizardStep == 3)
                {
                    // Entering step 3 clears the scan flag, the nodes of currentNode, the tree and
                    // the account list before scanWorker starts. This way a new scan never shows
                    // nodes or accounts from an earlier one.
                    scanStopped = false;
                    if (currentNode != null) currentNode.Nodes.Clear();
                    if (folderTree != null) folderTree.Nodes.Clear();
                    accountNames.Clear();
                    scanGroup.Visible = true;
                    stopScanButton.Visible = true;
                    scanWorker.RunWorkerAsync();
                }
            }
        }
    }
}
