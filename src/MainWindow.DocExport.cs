/*
 * Exports each mailbox file listed in srcMboxFiles into the folder named in folderTextBox. For
 * each file it works out a source root and rebuilds the file's subfolder path under the output
 * folder, creating any missing directories. It then awaits ReadFolderStructure with that
 * destination, the matching srcFoldersList entry and the file path, so srcFoldersList must have at
 * least as many entries as srcMboxFiles. An error on one file is logged through AppendLogLine and
 * the loop moves on to the next file. When the loop ends, it logs a summary, calls ResetControls,
 * shows message boxes, and opens the log file and the output folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
        /// <summary>
        /// Each file is awaited in turn, so files are processed one at a time in list order. The
        /// loop stops early as soon as isExporting is true.
        /// </summary>
        private async void ExportToDocFiles()
        {
            int sourceDirLength;
            string previousFolder;
            int folderDepth;
            string message;
            string outputDirectory;
            string logFilePath;
            int fileIndex;
            string fileName;
            int separatorIndex;
            string destinationPath;
            string sourceFolderName;
            string parentFolder;
            int parentSeparatorIndex;
            int markerIndex;
            string shortPath;
            string remainingPath;
            string nextSegment;
            string logLine;
            try
            {
                // Holds the length of the source root prefix, which is cut off each file path to
                // get its relative subfolders. It is recomputed per file when rootPath is empty.
                sourceDirLength = strSourceDirectory.Length;
                previousFolder = string.Empty;
                folderDepth = 0;
                for (fileIndex = 0; fileIndex < srcMboxFiles.Count; fileIndex++)
                {
                    try
                    {
                        if (isExporting) break;

                        try
                        {
                            // With no fixed root, the root is the path up to the first backslash
                            // found from index 3 on. For example, "C:\Mail\Inbox.mbx" gives
                            // "C:\Mail" (length 7). With no such backslash, the root is the drive
                            // "C:\". Errors from short paths, such as a start index past the end,
                            // are swallowed and leave the previous root in place.
                            if (rootPath.Length == 0)
                            {
                                markerIndex = srcMboxFiles[fileIndex].ToString().IndexOf("\\", 3);
                                if (markerIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, markerIndex);
                                    sourceDirLength = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, 3);
                                    sourceDirLength = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }

                        // Use the mailbox name as root for the output folder
                        fileName = string.Empty;
                        // Takes the file name without its extension. It also sets errorContext to
                        // the parent folder, cut to its last 40 characters with "..." in front.
                        // For example, a 50-character folder path loses its first 10 characters.
                        separatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            fileName = srcMboxFiles[fileIndex].ToString().Substring(separatorIndex + 1);
                            errorContext = srcMboxFiles[fileIndex].ToString().Substring(0, separatorIndex);
                            shortPath = errorContext;
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = ("...") + shortPath;
                            }
                            errorContext = shortPath;
                            separatorIndex = fileName.ToString().LastIndexOf('.');
                            if (separatorIndex != -1)
                                fileName = fileName.ToString().Substring(0, separatorIndex);
                            shortPath = null;
                        }
                        destinationPath = string.Empty;
                        sourceFolderName = string.Empty;

                        // Find the last backslash
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                        // The last folder name of the root becomes the top folder under the output
                        // path. For example, "C:\Mail" with output "D:\Out" gives "D:\Out\Mail".
                        // If that folder cannot be created, the error is logged and the file is
                        // skipped.
                        if (separatorIndex != -1)
                        {
                            sourceFolderName = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            destinationPath = sourceFolderName;

                            // Create the base for the destination path
                            try
                            {

                                destinationPath = folderTextBox.Text + ("\\") + destinationPath;

                                // Create the destination directory if it doesn't already exist
                                if (!Directory.Exists(destinationPath))
                                {
                                    Directory.CreateDirectory(destinationPath);
                                }
                            }
                            catch (Exception ex)
                            {
                                AppendLogLine(destinationPath + " : " + ex.Message);
                                continue;
                            }
                        }
                        else
                        {
                            // A root with no backslash puts output directly in the chosen folder.
                            destinationPath = folderTextBox.Text;
                        }

                        // Create the full path to the message filename
                        if (sourceDirLength == 3) sourceDirLength = 2;
                        // A drive root "C:\" has length 3 and is treated as 2, so
                        // Substring(sourceDirLength + 1) always starts just after the root's
                        // trailing backslash. For example, "C:\Mail\Work\Inbox.mbx" with root
                        // "C:\Mail" leaves "Work\Inbox.mbx".
                        if (sourceDirLength + 1 < srcMboxFiles[fileIndex].ToString().Length)
                        {
                            remainingPath = srcMboxFiles[fileIndex].ToString().Substring(sourceDirLength + 1);
                            separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                // Each segment before a backslash is appended to destinationPath
                                // and created if missing, then removed from remainingPath. The
                                // final segment, the file name, has no backslash and ends the
                                // loop. For example, "Work\Inbox.mbx" gives "D:\Out\Mail\Work".
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = remainingPath.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        nextSegment = remainingPath.Substring(0, separatorIndex);
                                        if (!Directory.Exists(destinationPath + ("\\") + nextSegment))
                                        {
                                            destinationPath = destinationPath + ("\\") + nextSegment;
                                            Directory.CreateDirectory(destinationPath);

                                        }
                                        else
                                        {
                                            destinationPath = destinationPath + ("\\") + nextSegment;
                                        }

                                        // Remove the just added folder from the string
                                        remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                                        nextSegment = null;
                                    }
                                    else
                                    {
                                        break; // No more subfolders, we are at the end
                                    }
                                }
                            }
                            remainingPath = null;
                        }

                        parentFolder = string.Empty;
                        parentSeparatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        // folderDepth counts consecutive files that share a parent folder. It
                        // rises for the first file or the same parent and resets to 1 on a new
                        // parent. For example, three files in A and then one in B give 1, 2, 3, 1.
                        // A path with no backslash uses the loop index instead.
                        if (parentSeparatorIndex != -1)
                        {
                            parentFolder = srcMboxFiles[fileIndex].ToString().Substring(0, parentSeparatorIndex);
                            if ((parentFolder == previousFolder) || (previousFolder.Length == 0))
                            {
                                folderDepth++;
                            }
                            else
                                folderDepth = 1;
                            previousFolder = parentFolder;
                        }
                        else
                            folderDepth = fileIndex;


                        // Write the data
                        await ReadFolderStructure(folderDepth, 16, null, destinationPath, srcFoldersList[fileIndex].ToString(), "", null, null, null, null, srcMboxFiles[fileIndex].ToString());
                        fileName = null;
                        destinationPath = null;
                        sourceFolderName = null;
                        parentFolder = null;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for this file is logged with its full path, and the
                        // next file is processed.
                        AppendLogLine(srcMboxFiles[fileIndex].ToString() + " : " + ex.Message);
                    }
                }


                // The status word depends on isExporting and is followed by the trimmed output
                // folder path.
                if (isExporting) message = ("Read");
                else message = ("Saved");
                message = message + (" ") + folderTextBox.Text.Trim();
                // Logging errors are ignored so the reset, message boxes and opening steps still
                // run.
                try
                {
                    logLine = ("Finished. Total ") + folderTextBox.Text.Trim();
                    AppendLogLine(logLine);
                    if (isExporting)
                        AppendLogLine("All found databases have been processed");
                    else
                        AppendLogLine("All mbox files have been processed");
                    logLine = null;
                }
                catch
                {
                }

                // The output folder is read here, before ResetControls is called, and is used by
                // the Explorer step at the end.
                outputDirectory = folderTextBox.Text;

                ResetControls();
                TopMostMessageBox.Show(message, messageBoxCaption);

                // An extra instruction box appears only when useDefaultSettings is set.
                if (useDefaultSettings)
                {
                    message = ("The Files have been Saved For Export. Copy To Your Local Client. Select the Copy and Open As Local Client.");
                    TopMostMessageBox.Show(message, messageBoxCaption);
                }

                // Open the log file and the output directory
                logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                // Notepad and Explorer are started only for paths that exist on disk.
                if (File.Exists(logFilePath)) Process.Start("notepad.exe", logFilePath);
                if (Directory.Exists(outputDirectory)) Process.Start("explorer.exe", outputDirectory);
                previousFolder = null;
                message = null;
                outputDirectory = null;
                logFilePath = null;
            }
            catch (Exception caughtException)
            {
                // Catching here keeps errors from leaving this async void method, since it returns
                // no task that a caller could observe.
                MessageBox.Show(caughtException.Message);
            }
        }
    }
}
