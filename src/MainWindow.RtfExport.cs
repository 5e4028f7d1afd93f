using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Exports every file in srcMboxFiles under folderTextBox (mode 3), mirroring the source
        /// subdirectories. A failing file is logged and skipped.
        /// </summary>
        private async void ExportToRtfFiles()
        {
            try
            {
                int srcDirLen = strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int folderIndex = 0;
                int count = 0;

                for (count = 0; count < srcMboxFiles.Count; count++)
                {
                    try
                    {
                        if (isExporting)
                            break;

                        try
                        {
                            // With rootPath empty, strSourceDirectory is rewritten from each
                            // file's path: up to the first 1144 match after index 2, else its
                            // first three characters. For example, a match at 12 gives a length of
                            // 12. Paths too short for these calls throw, and the throw is ignored.
                            if (rootPath.Length == 0)
                            {
                                int rootSeparatorIndex = srcMboxFiles[count].ToString().IndexOf(StringTable.Get(1144), 3);
                                if (rootSeparatorIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[count].ToString().Substring(0, rootSeparatorIndex);
                                    srcDirLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[count].ToString().Substring(0, 3);
                                    srcDirLen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }

                        string sourceFileName = string.Empty;
                        int separatorIndex = srcMboxFiles[count].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            sourceFileName = srcMboxFiles[count].ToString().Substring(separatorIndex + 1);
                            // errorContext keeps only the last 40 characters of the folder,
                            // prefixed with the 4265 text.
                            errorContext =
                                srcMboxFiles[count].ToString().Substring(0, separatorIndex);
                            string shortPath = errorContext;
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, (shortPath.Length - 40));
                                shortPath = StringTable.Get(4265) + shortPath;
                            }

                            errorContext = shortPath;
                            separatorIndex = sourceFileName.ToString().LastIndexOf('.');
                            if (separatorIndex != -1)
                                sourceFileName = sourceFileName.ToString().Substring(0, separatorIndex);


                        }

                        string strDestinationDirectory = string.Empty;
                        string tmpSrcDirectory = string.Empty;
                        // The last segment of the source directory becomes a subfolder of the
                        // output. If it cannot be created, the file is logged and skipped.
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {                                                                                           //If source directory had subdirectory including it
                            tmpSrcDirectory = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            strDestinationDirectory = tmpSrcDirectory;
                            try
                            {
                                strDestinationDirectory =
                                    folderTextBox.Text + StringTable.Get(1144) +
                                    strDestinationDirectory;
                                if (!Directory.Exists(strDestinationDirectory))
                                {
                                    Directory.CreateDirectory(strDestinationDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                AppendLogLine(strDestinationDirectory + " : " + ex.Message);
                                continue;
                            }
                        }
                        else                                                                                         //Source directory had no subdirectory 
                        {
                            strDestinationDirectory = folderTextBox.Text;
                        }

                        // Same 3-to-2 adjustment as the PST export, so the relative path starts at
                        // index 3.
                        if (srcDirLen == 3)
                            srcDirLen = 2;

                        if (srcDirLen + 1 < srcMboxFiles[count].ToString().Length)
                        {
                            string strTempDirectory =
                                srcMboxFiles[count].ToString().Substring(srcDirLen + 1);
                            separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                // Each backslash-separated segment except the final file name
                                // becomes a nested output directory.
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = strTempDirectory.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        string tempSubDir = strTempDirectory.Substring(0, separatorIndex);
                                        if (!Directory.Exists(strDestinationDirectory + StringTable.Get(1144) +
                                                              tempSubDir))
                                        {
                                            strDestinationDirectory = strDestinationDirectory +
                                                                      StringTable.Get(1144) + tempSubDir;
                                            Directory.CreateDirectory(strDestinationDirectory);
                                        }
                                        else
                                            strDestinationDirectory = strDestinationDirectory +
                                                                      StringTable.Get(1144) + tempSubDir;

                                        strTempDirectory =
                                            strTempDirectory.Remove(0, separatorIndex + 1);
                                    }
                                    else
                                        break;
                                }
                            }
                        }

                        string mailboxFolder = string.Empty;
                        int lastLoc = srcMboxFiles[count].ToString().LastIndexOf('\\');
                        // Counts files per parent directory, restarting at 1 when the parent
                        // changes; with no backslash, the zero-based loop count is used.
                        if (lastLoc != -1)
                        {
                            mailboxFolder = srcMboxFiles[count].ToString().Substring(0, lastLoc);
                            if (mailboxFolder == previousFolder ||
                                previousFolder.Length == 0)
                                folderIndex = folderIndex + 1;
                            else
                                folderIndex = 1;

                            previousFolder = mailboxFolder;
                        }
                        else
                            folderIndex = count;


                        // Awaited, so files are written one at a time.
                        await ReadFolderStructure(folderIndex, 3, null,
                                                  strDestinationDirectory,
                                                  srcFoldersList[count].ToString(), string.Empty, null, null, null, null,
                                                  srcMboxFiles[count].ToString());
                    }
                    catch (Exception ex)
                    {
                        AppendLogLine(srcMboxFiles[count].ToString() + " : " + ex.Message);
                    }
                }

                string migrationModeName = isExporting
                                               ? StringTable.Get(39848)
                                               : StringTable.Get(39887);

                string completionMessage = migrationModeName
                                                    + StringTable.Get(39973)
                                                    + folderTextBox.Text.Trim();

                try
                {
                    string logLine = StringTable.Get(40040)
                                          + folderTextBox.Text.Trim();
                    AppendLogLine(logLine);
                    if (isExporting)
                        AppendLogLine(
                            StringTable.Get(40079));
                    else
                        AppendLogLine(
                            StringTable.Get(40134));
                }
                catch
                {
                }

                // Captured before ResetControls clears folderTextBox.Text; completionMessage was
                // built from it above for the same reason.
                string outputFolder = folderTextBox.Text;
                {
                    ResetControls();
                    TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                    if (useDefaultSettings)
                    {
                        completionMessage = StringTable.Get(40219);
                        TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                    }

                    string reportFile = LogFolder + StringTable.Get(1781);
                    if (File.Exists(reportFile))
                    {
                        // Process.Start can return null when no new process is started, hence the
                        // null-conditional Dispose.
                        Process p = Process.Start(StringTable.Get(40495), reportFile);
                        p?.Dispose();
                    }

                    if (Directory.Exists(outputFolder))
                    {
                        Process p = Process.Start(StringTable.Get(40495), outputFolder);
                        p?.Dispose();
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
    }
}
