/*
 * Converts each selected MBOX file in turn and writes the output under the destination folder
 * typed in folderTextBox, recreating the file's source subfolders there. For each index the loop
 * reads srcMboxFiles and srcFoldersList together, so the two lists must line up entry by entry.
 * Unless exporting or rootPath is set, the source root strSourceDirectory is derived again from
 * each file path before that file's target folder is built. A file that fails is logged through
 * AppendLogLine and the loop moves on. After the loop the controls are reset, completion dialogs
 * are shown, and the log file and output folder are opened in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Diagnostics;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Callers cannot await this async void method, so the outer catch is the last point that
        /// handles errors; it shows any exception not caught for a single file in a message box.
        /// </summary>
        private async void ExportToIcsFiles()
        {
            try
            {
                // The number of leading characters of a file path that belong to the source root;
                // the relative subfolder path starts just after them.
                int directoryTrimLength = strSourceDirectory.Length;
                string previousFolder = string.Empty;
                // Counts files in the same parent folder, in list order, and starts again at 1
                // when the folder changes.
                int folderIndex = 0;
                for (int iCnt = 0; iCnt < srcMboxFiles.Count; iCnt++)
                {
                    try
                    {
                        if ((!isExporting) && (rootPath.Length == 0))
                        {
                            // setup working source directory
                            int rootSeparatorIndex = srcMboxFiles[iCnt].ToString().IndexOf("\\", 3);
                            // The search for a separator starts at index 3, which skips the
                            // drive's own backslash; "C:\Mail\Inbox.mbx" gives index 7 and root
                            // "C:\Mail", while "C:\Inbox.mbx" has no later separator and falls
                            // back to the drive root "C:\".
                            if (rootSeparatorIndex != -1)
                            {
                                strSourceDirectory = srcMboxFiles[iCnt].ToString().Substring(0, rootSeparatorIndex);
                                directoryTrimLength = strSourceDirectory.Length;
                            }
                            else
                            {
                                strSourceDirectory = srcMboxFiles[iCnt].ToString().Substring(0, 3);
                                directoryTrimLength = strSourceDirectory.Length;
                            }                           
                        }
                    }
                    catch
                    {
                        // continue on error
                    }

                    try
                    {
                        // setup working destination/target
                        string sourceFileName = string.Empty;
                        // Splits the path into the file name and its containing folder;
                        // errorContext keeps only the last 40 characters of the folder with a
                        // "..." prefix, so a 50-character folder becomes 43 characters.
                        int dirBreak = srcMboxFiles[iCnt].ToString().LastIndexOf('\\');
                        if (dirBreak != -1)
                        {
                            sourceFileName = srcMboxFiles[iCnt].ToString().Substring(dirBreak + 1);
                            errorContext = srcMboxFiles[iCnt].ToString().Substring(0, dirBreak);
                            string shortPath = errorContext;
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = "..." + shortPath;
                            }
                            errorContext = shortPath;

                            // Drops the extension at the last dot, so "Inbox.mbx" becomes "Inbox".
                            dirBreak = sourceFileName.ToString().LastIndexOf('.');
                            if (dirBreak != -1) sourceFileName = sourceFileName.ToString().Substring(0, dirBreak);
                        }

                        string updatedStrTargetDirectory = string.Empty;
                        string shortDirName = string.Empty;
                        string baseStrSourceDirectory = string.Empty;
                        // The last segment of the source root becomes the top-level output folder:
                        // root "C:\Mail" gives "<dest>\Mail", and a root without a backslash puts
                        // output straight into the destination.
                        dirBreak = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (dirBreak != -1)
                        {
                            baseStrSourceDirectory = strSourceDirectory.ToString().Substring(dirBreak + 1);
                            shortDirName = baseStrSourceDirectory;

                            try
                            {
                                // setup base destination path
                                updatedStrTargetDirectory = folderTextBox.Text + "\\" + shortDirName;

                                if (!System.IO.Directory.Exists(updatedStrTargetDirectory))
                                {
                                    System.IO.Directory.CreateDirectory(updatedStrTargetDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                // continue on error
                                AppendLogLine(updatedStrTargetDirectory + " : " + ex.Message);
                                // If that folder cannot be created, the error is logged and the
                                // file is skipped without conversion.
                                continue;
                            }
                        }
                        else
                        {
                            updatedStrTargetDirectory = folderTextBox.Text;
                        }

                        // A drive root such as "C:\" is 3 characters long, and its separator is
                        // already counted; cutting it to 2 makes the "+ 1" below land after that
                        // backslash, the same as after the separator that follows "C:\Mail".
                        if (directoryTrimLength == 3) directoryTrimLength = 2;

                        // Each directory segment between the root and the file name is appended to
                        // the target and created if it is missing; with root "C:\Mail" and file
                        // "C:\Mail\Work\Old\Inbox.mbx", the remainder "Work\Old\Inbox.mbx" gives
                        // "<dest>\Mail\Work\Old".
                        if ((directoryTrimLength + 1) < srcMboxFiles[iCnt].ToString().Length)
                        {
                            // check for sub dirs
                            string subSrcDirName = srcMboxFiles[iCnt].ToString().Substring(directoryTrimLength + 1);
                            dirBreak = strSourceDirectory.ToString().LastIndexOf('\\');
                            // The outer while reuses dirBreak from this check to enter the loop;
                            // the loop stops once only the file name is left and no backslash
                            // remains.
                            if (dirBreak != -1)
                            {
                                while (dirBreak != -1)
                                {
                                    dirBreak = subSrcDirName.IndexOf('\\');
                                    if (dirBreak != -1)
                                    {
                                        string shortSubDirName = subSrcDirName.Substring(0, dirBreak);
                                        if (!System.IO.Directory.Exists(updatedStrTargetDirectory + "\\" + shortSubDirName))
                                        {
                                            updatedStrTargetDirectory = updatedStrTargetDirectory + "\\" + shortSubDirName;
                                            System.IO.Directory.CreateDirectory(updatedStrTargetDirectory);
                                        }
                                        else updatedStrTargetDirectory = updatedStrTargetDirectory + "\\" + shortSubDirName;
                                        subSrcDirName = subSrcDirName.Remove(0, dirBreak + 1);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        string mailboxFolder = string.Empty;
                        int dirIndex = srcMboxFiles[iCnt].ToString().LastIndexOf('\\');
                        if (dirIndex != -1)
                        {
                            mailboxFolder = srcMboxFiles[iCnt].ToString().Substring(0, dirIndex);
                            // The first file, and each file that shares the previous file's
                            // folder, increases the index; a new folder resets it to 1, so files
                            // A\x, A\y and B\z get 1, 2 and 1.
                            if ((mailboxFolder == previousFolder) || (previousFolder.Length == 0))
                            {
                                folderIndex++;
                            }
                            else
                            {
                                folderIndex = 1;
                            }
                            previousFolder = mailboxFolder;
                        }
                        else
                        {
                            // A path with no backslash uses its list position as the index.
                            folderIndex = iCnt;
                        }

                        // Awaiting each call converts the files one at a time in list order,
                        // passing the folder index, the computed target folder, the matching
                        // srcFoldersList entry and the file path.
                        await ReadFolderStructure(
                            folderIndex,
                            19,
                            null,
                            updatedStrTargetDirectory,
                            srcFoldersList[iCnt].ToString(),
                            string.Empty,
                            null,
                            null,
                            null,
                            null,
                            srcMboxFiles[iCnt].ToString());
                    }
                    catch (Exception ex)
                    {
                        // Continue on error
                        AppendLogLine(srcMboxFiles[iCnt].ToString() + " : " + ex.Message);
                    }
                }

                // Show completion message
                string completionMessage;
                // The wording of the dialog depends on isExporting, and the trimmed destination
                // path is added after it.
                if (isExporting)
                    completionMessage = "\n Converter have completed importing of any selected MBOX files to format \nfor external use using Outlook (PST), EML or MBOX files to be saved to \nyour selected destination directory.";
                else completionMessage = "\n Converter have completed importing of any selected MBOX files \nusing selected format Outlook (MS-Outlook PST), EML or MBOX to be saved to \nyour selected destination directory.";

                completionMessage = completionMessage + "\n\n Your selected destination directory is : \n\n" + folderTextBox.Text.Trim();
                
                try
                {
                    string logLine = "\n Your selected destination directory is : " + folderTextBox.Text.Trim();
                    // The same outcome is written to the log; a failure while logging is ignored
                    // so the completion dialog is still shown.
                    AppendLogLine(logLine);
                    if (isExporting) AppendLogLine("\n Converter have completed importing of any selected MBOX files to format for external use using Outlook (PST), EML or MBOX files to be saved to  your selected destination directory..");
                    else AppendLogLine("\n Converter have completed importing any selected MBOX files using selected format Outlook (MS-Outlook PST), EML or MBOX to be saved to  your selected destination directory..");
                    logLine = null;
                }
                catch
                {
                    // fail silent
                }

                // The destination is read before ResetControls runs and is used for the Explorer
                // step at the end.
                string outputFolder = folderTextBox.Text;
                ResetControls();
                                
                MainWindow.TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                // When useDefaultSettings is set, a second dialog shows a note about the deleted
                // source files.
                if (useDefaultSettings)
                {
                    completionMessage = "\n\n Note! All MBOX files have been deleted from Source directory and their represented folders.";
                    System.Windows.Forms.DialogResult resultDeleteCompleteMessage = TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                }

                // The log path is LogFolder joined directly to the constant file name, with no
                // separator added here.
                string logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;

                // Explorer opens the log only if the file exists; Process.Start can return null,
                // hence the null-conditional Dispose.
                if (System.IO.File.Exists(logFilePath))
                {
                    System.Diagnostics.Process explorerProcess = System.Diagnostics.Process.Start("explorer.exe", logFilePath);
                    explorerProcess?.Dispose();
                }

                // The output folder is opened the same way, and only if it exists.
                if (System.IO.Directory.Exists(outputFolder)) System.Diagnostics.Process.Start("explorer.exe", outputFolder)?.Dispose();                
                
                // clean up
                previousFolder = null;
                completionMessage = null;
                outputFolder = null;
                logFilePath = null;
            }
            catch (Exception _Exception)
            {
                // Error
                System.Windows.Forms.MessageBox.Show(_Exception.Message);
            }
        }
    }
}
