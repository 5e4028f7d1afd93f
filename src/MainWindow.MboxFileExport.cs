/*
 * Exports each queued mbox file into a folder tree under the chosen output folder, keeping the
 * source's subfolder layout. The method first sets a source root from the first file's path when
 * rootPath is empty, then, for each file, builds and creates the matching target folders. It
 * passes the target path, a per-folder file counter and the matching srcFoldersList entry to
 * ReadFolderStructure. When the loop ends it logs a summary, resets the controls and shows a
 * message box, then may open the conversion log and the output folder in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.IO;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Runs as async void, so its own catch blocks are the only handlers for any error raised
        /// after an await.
        /// </summary>
        private async void ExportToMboxFiles()
        {
            int sourceDirectoryLength = strSourceDirectory.Length;
            string previousFolder = string.Empty;
            int folderIndex = 0;
            string targetPath = "";
            string sourceFolderName = "";
            string pathSegment = "";
            try
            {
                string destinationFolder = "";
                string logFilePath = "";
                // srcFoldersList is indexed with the same fileIndex, so it must hold at least as
                // many entries as srcMboxFiles.
                for (int fileIndex = 0; fileIndex < srcMboxFiles.Count; fileIndex++)
                {
                    try
                    {
                        // The loop stops as soon as isExporting is set, so any remaining files are
                        // not exported.
                        if (isExporting)
                        {
                            break;
                        }
                        string mboxFile = srcMboxFiles[fileIndex].ToString();
                        try
                        {
                            // The root is recomputed on each pass while rootPath is empty. The
                            // search for a separator starts at index 3 to skip a drive root, so
                            // "C:\Mail\Inbox.mbx" gives "C:\Mail", and a path with no later
                            // separator gives just "C:\".
                            if (rootPath.Length == 0)
                            {
                                int rootSeparatorIndex = mboxFile.IndexOf("\\", 3);
                                if (rootSeparatorIndex != -1)
                                {
                                    strSourceDirectory = mboxFile.Substring(0, rootSeparatorIndex);
                                    sourceDirectoryLength = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = mboxFile.Substring(0, 3);
                                    sourceDirectoryLength = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        // errorContext keeps only the file's folder path, trimmed to its last 40
                        // characters with a "..." prefix; a 50-character folder path loses its
                        // first 10 characters.
                        int separatorIndex = mboxFile.LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            errorContext = mboxFile.Substring(0, separatorIndex);
                            string shortenedPath = errorContext;
                            if (shortenedPath.Length > 40)
                            {
                                shortenedPath = shortenedPath.Remove(0, shortenedPath.Length - 40);
                                shortenedPath = "..." + shortenedPath;
                            }
                            errorContext = shortenedPath;
                        }
                        targetPath = string.Empty;
                        sourceFolderName = string.Empty;
                        // The last segment of the source root names a top-level folder under the
                        // output folder; for "C:\Mail" and output "D:\Out" this gives
                        // "D:\Out\Mail".
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            sourceFolderName = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            targetPath = sourceFolderName;
                            try
                            {
                                targetPath = folderTextBox.Text + "\\" + targetPath;
                                if (!Directory.Exists(targetPath))
                                {
                                    Directory.CreateDirectory(targetPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                AppendLogLine(targetPath + " : " + ex.Message);
                                // If this folder cannot be created, the error is logged and only
                                // this file is skipped.
                                continue;
                            }
                        }
                        else
                        {
                            targetPath = folderTextBox.Text;
                        }
                        // A bare drive root such as "C:\" has length 3. Reducing it to 2 makes the
                        // Substring below start at index 3, just after the backslash.
                        if (sourceDirectoryLength == 3)
                        {
                            sourceDirectoryLength = 2;
                        }
                        // The file path left after the root is walked one folder at a time, and
                        // any missing target folder is created. For root "C:\Mail" and file
                        // "C:\Mail\Sub\Inbox.mbx", the remainder "Sub\Inbox.mbx" adds "Sub" to the
                        // target path, and the file name is left over, which ends the loop.
                        if (sourceDirectoryLength + 1 < mboxFile.Length)
                        {
                            string remainingPath = mboxFile.Substring(sourceDirectoryLength + 1);
                            separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                            // The folder walk runs only when the source root itself contains a
                            // backslash.
                            if (separatorIndex != -1)
                            {
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = remainingPath.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        pathSegment = remainingPath.Substring(0, separatorIndex);
                                        if (!Directory.Exists(targetPath + "\\" + pathSegment))
                                        {
                                            targetPath = targetPath + "\\" + pathSegment;
                                            Directory.CreateDirectory(targetPath);
                                        }
                                        else
                                        {
                                            targetPath = targetPath + "\\" + pathSegment;
                                        }
                                        remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        string parentFolder = string.Empty;
                        // folderIndex counts files within the same parent folder. It starts at 1
                        // for the first file, goes up while the parent stays the same and goes
                        // back to 1 when the parent changes. A path without a separator uses the
                        // loop index instead.
                        int lastSeparatorIndex = mboxFile.LastIndexOf('\\');
                        if (lastSeparatorIndex != -1)
                        {
                            parentFolder = mboxFile.Substring(0, lastSeparatorIndex);
                            if (parentFolder == previousFolder || previousFolder.Length == 0)
                            {
                                folderIndex++;
                            }
                            else
                            {
                                folderIndex = 1;
                            }
                            previousFolder = parentFolder;
                        }
                        else
                        {
                            folderIndex = fileIndex;
                        }
                        await ReadFolderStructure(folderIndex, 5, null, targetPath, srcFoldersList[fileIndex].ToString(), "", null, null, null, null, srcMboxFiles[fileIndex].ToString());
                    }
                    catch (Exception ex)
                    {
                        // An error with one file is logged with its path, and the loop goes on to
                        // the next file.
                        AppendLogLine(srcMboxFiles[fileIndex].ToString() + " : " + ex.Message);
                    }
                }
                // With isExporting false the summary reports a background start, and with it true
                // it reports completed conversion.
                string message = ((!isExporting) ? "Conversion was initiated successfully in the 'background'." : "Successfully converted the selected Email Messages.");
                message += "\nExtracted files are located in the directory below.\n" + folderTextBox.Text.Trim();
                try
                {
                    string reportText = "\n\nLog file is available at " + folderTextBox.Text.Trim();
                    AppendLogLine(reportText);
                    if (isExporting)
                    {
                        AppendLogLine("\n");
                    }
                    else
                    {
                        AppendLogLine("\n\n");
                    }
                }
                catch
                {
                }
                destinationFolder = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(message, messageBoxCaption);
                // Yes is the default, so when useDefaultSettings is false the log opens without a
                // prompt if the file exists.
                DialogResult dialogResult = DialogResult.Yes;
                if (useDefaultSettings)
                {
                    message = "Do you want to open the File Conversion Log?";
                    dialogResult = TopMostMessageBox.Show(message, messageBoxCaption, MessageBoxButtons.YesNo);
                }
                logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (dialogResult == DialogResult.Yes && File.Exists(logFilePath))
                {
                    Process.Start("explorer", logFilePath);
                }
                // The output folder opens in Explorer whenever it exists, whatever the answer
                // about the log was.
                if (Directory.Exists(destinationFolder))
                {
                    Process.Start("explorer", destinationFolder);
                }
            }
            catch (Exception pendingException)
            {
                // Any error outside the per-file handlers ends the export and is shown in a plain
                // message box.
                MessageBox.Show(pendingException.Message);
            }
        }
    }
}
