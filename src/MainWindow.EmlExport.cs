/*
 * Exports each selected mailbox file to the destination in folderTextBox. For each file it works
 * out a source root, rebuilds the mailbox's folder path under the destination, and passes the file
 * to ReadFolderStructure along with a running index for its folder. srcMboxFiles and
 * srcFoldersList are read by the same position, so the two lists must match entry for entry. The
 * shared fields strSourceDirectory and errorContext are rewritten as the loop runs. An error on
 * one file is logged and the loop moves on; afterwards the method shows a completion message and
 * opens the log and the destination in Explorer.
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
        /// This is async void, so nothing reaches a caller: the outer try turns any failure not
        /// handled per file into a message box, including failures after the await.
        /// </summary>
        private async void ExportToEmlFiles()
        {
            try
            {

                // rootLength is how many leading characters of each mailbox path count as the
                // source root and get cut off below.
                int rootLength = strSourceDirectory.Length;
                // previousFolder and folderIndex carry over between iterations so that files
                // sharing a parent folder are numbered in sequence.
                string previousFolder = string.Empty;
                int folderIndex = 0;

                for (int i = 0; i < srcMboxFiles.Count; ++i)
                {
                    try
                    {
                        if (!isExporting)
                        {
                            try
                            {
                                // With no rootPath set, the root is worked out again for every
                                // file from that file's own path. It runs up to the first
                                // backslash at or after index 3, so C:\Mail\Inbox.mbx gives
                                // C:\Mail (length 7). A path with no such backslash falls back to
                                // its first three characters, such as C:\.
                                if (rootPath.Length == 0)
                                {
                                    int ipos1 = srcMboxFiles[i].ToString().IndexOf("\\", 3);
                                    if (ipos1 != -1)
                                    {

                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, ipos1);
                                        rootLength = strSourceDirectory.Length;
                                    }
                                    else
                                    {
                                        //directory selected, not a mailbox..
                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                                        rootLength = strSourceDirectory.Length;

                                    }

                                }
                            }
                            catch { }
                        }
                        //make folder for mailbox
                        string mboxSubDirName = string.Empty;
                        int pos3 = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (pos3 != -1)
                        {
                            mboxSubDirName = srcMboxFiles[i].ToString().Substring(pos3 + 1);
                            // errorContext holds the mailbox's parent directory cut down to its
                            // last 40 characters with a leading "...". A 50-character path
                            // therefore keeps characters 10 to 49.
                            errorContext = srcMboxFiles[i].ToString().Substring(0, pos3);
                            string shortPath = errorContext;
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = "..." + shortPath;
                            }
                            errorContext = shortPath;

                            // Strips the extension from the file name, so Inbox.mbx becomes Inbox.
                            int pos4 = mboxSubDirName.ToString().LastIndexOf('.');
                            if (pos4 != -1) mboxSubDirName = mboxSubDirName.ToString().Substring(0, pos4);
                        }
                        string mailboxDir = string.Empty;
                        string strDestDirectory = string.Empty;

                        //should e-mails be placed in a sub-folder named after mailbox?
                        string msSubDirectory = String.Empty;
                        // The last segment of the root names a folder created directly under the
                        // destination, so root C:\Mail gives <dest>\Mail. If creating it throws,
                        // the error is logged and this mailbox is skipped.
                        int srcDirPos = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (srcDirPos != -1)
                        {
                            msSubDirectory = strSourceDirectory.ToString().Substring(srcDirPos + 1);
                            strDestDirectory = msSubDirectory;

                            //export selected folders
                            try
                            {
                                strDestDirectory = folderTextBox.Text + "\\" + strDestDirectory;

                                if (!System.IO.Directory.Exists(strDestDirectory))
                                {
                                    System.IO.Directory.CreateDirectory(strDestDirectory);

                                }
                            }
                            catch (Exception ex) { AppendLogLine(strDestDirectory + " : " + ex.Message); continue; }

                        }
                        else
                        {
                            // A root without any backslash sends output straight to the
                            // destination folder.
                            strDestDirectory = folderTextBox.Text;
                        }
                        // A drive root such as C:\ already ends in the separator. Using 2 instead
                        // of 3 makes the Substring below start just after the backslash, so
                        // C:\Mail\x.mbx yields Mail\x.mbx rather than ail\x.mbx.
                        if (rootLength == 3)
                            rootLength = 2;

                        if (rootLength + 1 < srcMboxFiles[i].ToString().Length)
                        {
                            // mailboxDir is the path relative to the root, so
                            // C:\Mail\Sub\Inbox.mbx with root C:\Mail gives Sub\Inbox.mbx.
                            mailboxDir = srcMboxFiles[i].ToString().Substring(rootLength + 1);

                            //make the sub-directory tree in the destination folder.
                            //
                            srcDirPos = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (srcDirPos != -1)
                            {

                                // Each pass takes the leading folder off mailboxDir, appends it to
                                // strDestDirectory and creates it if missing. For example,
                                // Sub\Inbox.mbx creates <dest>\Mail\Sub and leaves Inbox.mbx, then
                                // the loop stops because no backslash remains.
                                while (srcDirPos != -1)
                                {
                                    srcDirPos = mailboxDir.IndexOf('\\');
                                    if (srcDirPos != -1)
                                    {
                                        string parentFolder = mailboxDir.Substring(0, srcDirPos);
                                        if (!(System.IO.Directory.Exists(strDestDirectory + "\\" + parentFolder)))
                                        {
                                            strDestDirectory = strDestDirectory + "\\" + parentFolder;

                                            System.IO.Directory.CreateDirectory(strDestDirectory);

                                        }
                                        else strDestDirectory = strDestDirectory + "\\" + parentFolder;

                                        mailboxDir = mailboxDir.Remove(0, srcDirPos + 1);
                                    }
                                    else
                                        break;
                                }
                            }
                        }


                        string mailboxFolder = String.Empty;
                        int ix = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (ix != -1)
                        {
                            mailboxFolder = srcMboxFiles[i].ToString().Substring(0, ix);
                            // folderIndex counts files within a run that shares one parent folder.
                            // The first file gets 1 and each further file in the same folder adds
                            // one, so three files in C:\Mail get 1, 2, 3. A change of folder
                            // resets it to 1.
                            if ((mailboxFolder == previousFolder) || (previousFolder.Length == 0))
                            {
                                folderIndex = folderIndex + 1;
                            }
                            else
                                folderIndex = 1;

                            previousFolder = mailboxFolder;

                        }
                        else
                        {
                            // A path with no backslash has no parent folder to compare, so the
                            // loop position is used instead.
                            folderIndex = i;
                        }

                        // srcFoldersList is read at position i, so it needs at least as many
                        // entries as srcMboxFiles. An index out of range is caught below and
                        // logged against this file.
                        await ReadFolderStructure(folderIndex, 2, null, strDestDirectory, srcFoldersList[i].ToString(), "", null, null, null, null, srcMboxFiles[i].ToString());



                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message); }

                }

                string completionMessage = string.Empty;

                if (isExporting)
                    completionMessage = "Exported Outlook .pst files to this location (converting to bmp iamges, other file types and compressing .xml eMails)";
                else
                    completionMessage = "Exported Outlook .pst files to this location (converting to bmp iamges, other file types and compressing .xml eMails)";
                // The message ends with the trimmed destination path.
                completionMessage = completionMessage + ": " + folderTextBox.Text.Trim();

                try
                {
                    // Logging sits in its own try so that a logging failure cannot stop the
                    // completion steps that follow.
                    string logLine = "Path to Manifest for Imaged Msgs export: " + folderTextBox.Text.Trim();
                    AppendLogLine(logLine);
                    if (isExporting)
                        AppendLogLine("Path to Manifest for Imaged Msgs export: ");
                    else
                        AppendLogLine("Path to Manifest for Imaged Msgs export: ");

                }
                catch { }

                // The destination is read before ResetControls runs, and that value is the one
                // opened in Explorer at the end.
                string destFolder = folderTextBox.Text;

                ResetControls();
                TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                // A second note about multi-line logging appears only when useDefaultSettings is
                // set.
                if (useDefaultSettings)
                {
                    completionMessage = "Note: to view the entire history report, ensure multi-line logging is enabled in Edit --> Settings...menu";
                    TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                }
                // Explorer is started on the log file and on the destination folder only if each
                // one exists, so a missing path opens nothing.
                string logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (File.Exists(logFilePath))
                {
                    Process.Start("explorer.exe", logFilePath);
                }
                if (Directory.Exists(destFolder))
                {
                    Process.Start("explorer.exe", destFolder);
                }

            }
            catch (Exception ex)
            {
                // Shows only the exception message. No log line is written for failures caught
                // here.
                MessageBox.Show(ex.Message);
            }
        }

    }
}
