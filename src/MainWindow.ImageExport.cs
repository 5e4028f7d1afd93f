/*
 * Converts each mailbox file listed in srcMboxFiles in turn, recreating its folder path under the
 * destination typed in folderTextBox and then awaiting ReadFolderStructure for it. For every file
 * the loop works out the source root, creates the matching destination directories, and counts how
 * many files in a row share one parent folder so that count can be passed on. A failure on one
 * file is written to the log and the loop moves to the next. After the loop it logs completion,
 * resets the form, reports the destination, and may open the processing log in Notepad and the
 * output folder in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Declared async void, so callers cannot await it; the outer catch is what turns an
        /// unexpected error into a message box.
        /// </summary>
        private async void ExportToImageFiles()
        {
            try
            {
                // Number of characters in the source root, used later to cut that root off the
                // front of each file path.
                int rootLength = strSourceDirectory.Length;
                string previousFolder = string.Empty;
                // Position of the current file among consecutive files that share the same parent
                // folder.
                int folderIndex = 0;

                for (int fileIndex = 0; fileIndex < srcMboxFiles.Count; fileIndex++)
                {
                    try
                    {
                        // Once isExporting is true the loop stops before the current file; the
                        // same flag later selects the "Importing" wording.
                        if (isExporting)
                            break;

                        try
                        {
                            if (rootPath.Length == 0)
                            {
                                // Starting the search at index 3 skips the drive prefix:
                                // "C:\Mail\Inbox.mbx" gives root "C:\Mail", while "C:\Inbox.mbx"
                                // finds no backslash and falls back to "C:\". With rootPath empty
                                // this runs for every file, so the root follows the current file.
                                int markerIndex = srcMboxFiles[fileIndex].ToString().IndexOf(@"\", 3);
                                if (markerIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, markerIndex);
                                    rootLength = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, 3);
                                    rootLength = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }

                        String mboxFileName = String.Empty;
                        int separatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf(@"\");
                        if (separatorIndex != -1)
                        {
                            mboxFileName = srcMboxFiles[fileIndex].ToString().Substring(separatorIndex + 1);
                            // errorContext is set to the file's directory, shortened to its last
                            // 40 characters with a "..." prefix when longer.
                            errorContext = srcMboxFiles[fileIndex].ToString().Substring(0, separatorIndex);
                            String shortenedName = errorContext;
                            if (shortenedName.Length > 40)
                            {
                                shortenedName = shortenedName.Remove(0, shortenedName.Length - 40);
                                shortenedName = "..." + shortenedName;
                            }

                            errorContext = shortenedName;
                            separatorIndex = mboxFileName.ToString().LastIndexOf('.');
                            if (separatorIndex != -1)
                                mboxFileName = mboxFileName.ToString().Substring(0, separatorIndex);
                            shortenedName = null;
                        }

                        string destinationPath = string.Empty;
                        string sourceDirectoryName = string.Empty;
                        // The top destination folder is the last segment of the source root, so
                        // root "C:\Mail" with output "D:\Out" gives "D:\Out\Mail".
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf(@"\");
                        if (separatorIndex != -1)
                        {
                            sourceDirectoryName = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            destinationPath = sourceDirectoryName;
                            try
                            {
                                destinationPath = folderTextBox.Text + @"\" + destinationPath;
                                if (!Directory.Exists(destinationPath))
                                {
                                    Directory.CreateDirectory(destinationPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                AppendLogLine(destinationPath + " : " + ex.Message);
                                // If that folder cannot be created, the error is logged and this
                                // file is skipped.
                                continue;
                            }
                        }
                        else
                        {
                            destinationPath = folderTextBox.Text;
                        }

                        // A drive root such as "C:\" has length 3 but already ends in the
                        // separator; using 2 makes the Substring below start at index 3, right
                        // after "C:\", instead of dropping the first character.
                        if (rootLength == 3)
                            rootLength = 2;

                        if (rootLength + 1 < srcMboxFiles[fileIndex].ToString().Length)
                        {
                            // Path below the root, e.g. "C:\Mail\Work\2020\a.mbx" with root
                            // "C:\Mail" (length 7) leaves "Work\2020\a.mbx".
                            String remainingPath = srcMboxFiles[fileIndex].ToString().Substring(rootLength + 1);
                            separatorIndex = strSourceDirectory.ToString().LastIndexOf(@"\");
                            if (separatorIndex != -1)
                            {
                                // Each segment before a backslash is appended to destinationPath
                                // and created if absent, so the example yields
                                // "D:\Out\Mail\Work\2020"; the loop ends when only the file name
                                // remains.
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = remainingPath.IndexOf(@"\");
                                    if (separatorIndex != -1)
                                    {
                                        string pathSegment = remainingPath.Substring(0, separatorIndex);
                                        if (!Directory.Exists(destinationPath + @"\" + pathSegment))
                                        {
                                            destinationPath = destinationPath + @"\" + pathSegment;
                                            Directory.CreateDirectory(destinationPath);
                                        }
                                        else
                                            destinationPath = destinationPath + @"\" + pathSegment;
                                        remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                                        pathSegment = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            remainingPath = null;
                        }

                        string parentFolder = string.Empty;
                        int parentSeparatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf(@"\");
                        if (parentSeparatorIndex != -1)
                        {
                            parentFolder = srcMboxFiles[fileIndex].ToString().Substring(0, parentSeparatorIndex);
                            // The first file, or one in the same folder as the previous file,
                            // increments the count; a new folder restarts it at 1. Files A and B
                            // in one folder, then C elsewhere, get 1, 2, 1.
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
                            // A path with no backslash uses its position in the list instead.
                            folderIndex = fileIndex;
                        }

                        // Files are processed one at a time: each conversion finishes before the
                        // next iteration begins, and srcFoldersList is read at the same index as
                        // srcMboxFiles.
                        await ReadFolderStructure(folderIndex, 17, null, destinationPath, srcFoldersList[fileIndex].ToString(), "", null,
                            null, null, null, srcMboxFiles[fileIndex].ToString());
                    }
                    catch (Exception ex)
                    {
                        // Errors from any step for this file are logged with its full path and do
                        // not stop the loop.
                        AppendLogLine(srcMboxFiles[fileIndex].ToString() + " : " + ex.Message);
                    }
                }

                string confirmMessage = isExporting ? "Importing" : "Converting";
                confirmMessage = confirmMessage + " WLM, WAB, PST data complete." + "\r\n";
                confirmMessage = confirmMessage + "Destination folder is : " + folderTextBox.Text.Trim();
                try
                {
                    string logEntry = "Destination folder is : " + folderTextBox.Text.Trim();
                    AppendLogLine(logEntry);
                    if (isExporting)
                        AppendLogLine("Importing WLM, WAB, PST data complete........");
                    else
                        AppendLogLine("Converting WLM, WAB, PST data complete.........");
                }
                catch
                {
                }

                // The destination text is read here, before ResetControls runs, and this copy is
                // what the Explorer launch below uses.
                string outputFolder = folderTextBox.Text;
                ResetControls();

                MainWindow.TopMostMessageBox.Show(confirmMessage, messageBoxCaption);
                // Without default settings no question is asked and Yes stands, so the log opens
                // whenever it exists.
                DialogResult dlgResult = DialogResult.Yes;
                if (useDefaultSettings)
                {
                    confirmMessage = "Do you want to open the processing log file ? ";
                    dlgResult = MainWindow.TopMostMessageBox.Show(confirmMessage, messageBoxCaption, MessageBoxButtons.YesNo);
                }

                // The log is opened only if the file is actually present.
                string logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (dlgResult == DialogResult.Yes && File.Exists(logFilePath))
                {
                    System.Diagnostics.Process.Start("notepad.exe", logFilePath);
                }

                if (System.IO.Directory.Exists(outputFolder))
                {
                    System.Diagnostics.Process.Start("explorer.exe", outputFolder);
                }
                previousFolder = null;
                confirmMessage = null;
                outputFolder = null;
                logFilePath = null;
            }
            catch (Exception caughtException)
            {
                System.Windows.Forms.MessageBox.Show(caughtException.Message);
            }
        }
    }
}
