using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Copies every file in srcMboxFiles into a mirrored folder tree under folderTextBox.Text,
        /// then shows completion messages and opens the migration report and the output folder.
        /// Everything is caught inside because an async void method's exceptions cannot reach a
        /// caller.
        /// </summary>
        private async void ExportToMboxFolders()
        {
            string previousFolder = "";
            int intCommonRootDirLen, intPrevSrcPathCount = 0;
            try
            {
                intCommonRootDirLen = strSourceDirectory.Length;
                previousFolder = string.Empty;
                intPrevSrcPathCount = 0;
                for (int intSrcMboxCounter = 0; intSrcMboxCounter < srcMboxFiles.Count; intSrcMboxCounter++)
                {
                    // Any exception for a single file is discarded without a log line, and the
                    // loop moves on to the next file.
                    try
                    {
                        // When isExporting is true, no further files start and the first
                        // completion text is used.
                        if (isExporting)
                            break;
                        try
                        {
                            // Without rootPath, the common root is re-derived from each file as
                            // the text before the first backslash at index 3 or later, which
                            // passes over a drive prefix. "F:\Store\Mail\b.mbx" yields "F:\Store"
                            // (length 8), and "F:\b.mbx" yields "F:\" (length 3). A path under 3
                            // characters throws, and the previous root is kept.
                            if (rootPath.Length == 0)
                            {
                                int intSlashPos1 = srcMboxFiles[intSrcMboxCounter].ToString().IndexOf(@"\", 3);
                                if (intSlashPos1 != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[intSrcMboxCounter].ToString().Substring(0, intSlashPos1);
                                    intCommonRootDirLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[intSrcMboxCounter].ToString().Substring(0, 3);
                                    intCommonRootDirLen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        { }
                        string sourceFileName = string.Empty;
                        // Identify the current source file name with extension. If the back slash is not found, there is no file name.
                        int separatorIndex = srcMboxFiles[intSrcMboxCounter].ToString().LastIndexOf(@"\");
                        if (separatorIndex != -1)
                        {
                            sourceFileName = srcMboxFiles[intSrcMboxCounter].ToString().Substring(separatorIndex + 1);

                            errorContext = srcMboxFiles[intSrcMboxCounter].ToString().Substring(0, separatorIndex);
                            string shortPath = errorContext;
                            // Keeps the last 40 characters of the parent folder behind a "...."
                            // marker, so a 60-character path loses its first 20.
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = "...." + shortPath;
                            }
                            errorContext = shortPath;
                            separatorIndex = sourceFileName.ToString().LastIndexOf(".");  // Removing extension
                            if (separatorIndex != -1)
                            {
                                sourceFileName = sourceFileName.ToString().Substring(0, separatorIndex);
                            }
                            shortPath = null;
                        }

                        string strDestDirectory = string.Empty;
                        string strSourceDirectoryExtn = string.Empty; // This is common source root directory name
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf(@"\"); // To extract only the folder name
                        if (separatorIndex != -1)
                        {
                            strSourceDirectoryExtn = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            strDestDirectory = strSourceDirectoryExtn;
                            // A failure to create the top output folder is ignored here, and the
                            // file is still processed with this path.
                            try
                            {
                                strDestDirectory = folderTextBox.Text + @"\" + strDestDirectory;
                                if (!Directory.Exists(strDestDirectory))
                                {
                                    Directory.CreateDirectory(strDestDirectory);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            strDestDirectory = folderTextBox.Text;
                        }
                        // "F:\" already ends in a backslash, so its length becomes 2. The +1 below
                        // then skips exactly one separator whether the root is a drive or a
                        // folder.
                        if (intCommonRootDirLen == 3)
                        {
                            intCommonRootDirLen = 2;
                        }
                        if ((intCommonRootDirLen + 1) < srcMboxFiles[intSrcMboxCounter].ToString().Length)
                        {
                            // Extract each folder name from the path - Source path
                            string strSubFolders = srcMboxFiles[intSrcMboxCounter].ToString().Substring(intCommonRootDirLen + 1);
                            // Extract each folder name from the path - Destination path
                            int intSlashPos = strSourceDirectory.ToString().LastIndexOf(@"\");
                            if (intSlashPos != -1)
                            {
                                // Each folder segment is appended to strDestDirectory and created
                                // when missing. The last segment is the file name with no
                                // backslash after it, so the loop stops there: "Old\Team\b.mbx"
                                // adds "\Old\Team".
                                while (intSlashPos != -1)
                                {
                                    intSlashPos = strSubFolders.IndexOf(@"\");
                                    if (intSlashPos != -1)
                                    {
                                        string pathSegment = strSubFolders.Substring(0, intSlashPos);
                                        if (!Directory.Exists(strDestDirectory + @"\" + pathSegment)) // Create destination folder if it does not exist
                                        {
                                            strDestDirectory += @"\" + pathSegment;
                                            Directory.CreateDirectory(strDestDirectory);
                                        }
                                        else
                                        {
                                            strDestDirectory += @"\" + pathSegment;
                                        }
                                        strSubFolders = strSubFolders.Remove(0, intSlashPos + 1);
                                        pathSegment = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            strSubFolders = null;
                        }

                        // The counter grows while consecutive files share a parent folder and
                        // restarts at 1 when the parent changes. Parents A, A, A, B give 1, 2, 3,
                        // 1. Without a backslash, the loop index is used instead.
                        string mailboxFolder = string.Empty;
                        int parentSeparatorIndex = srcMboxFiles[intSrcMboxCounter].ToString().LastIndexOf(@"\");
                        if (parentSeparatorIndex != -1)
                        {
                            mailboxFolder = srcMboxFiles[intSrcMboxCounter].ToString().Substring(0, parentSeparatorIndex);
                            if (mailboxFolder == previousFolder || previousFolder.Length == 0)
                                intPrevSrcPathCount++;
                            else
                                intPrevSrcPathCount = 1;
                            previousFolder = mailboxFolder;
                        }
                        else
                            intPrevSrcPathCount = intSrcMboxCounter;

                        // srcFoldersList is read at the same index as srcMboxFiles, so both lists
                        // must stay aligned.
                        await ReadFolderStructure(intPrevSrcPathCount, 20, null, strDestDirectory, srcFoldersList[intSrcMboxCounter].ToString(), "", null, null, null, null, srcMboxFiles[intSrcMboxCounter].ToString());
                        sourceFileName = null;
                        strDestDirectory = null;
                        strSourceDirectoryExtn = null;
                        mailboxFolder = null;
                    }
                    catch
                    {
                    }
                }

                string strMigrationFinishedMsg;
                if (isExporting)
                {
                    strMigrationFinishedMsg = "Search and extraction of PST and OST files from offshore PST location is completed!\n\nNumber of files processed: ";
                }
                else
                {
                    strMigrationFinishedMsg = "Migration of files is completed!";
                }
                strMigrationFinishedMsg += "\n\nMigration logs are stored at: " + folderTextBox.Text.Trim();
                try
                {
                    string strLogLine = "Windows version: " + folderTextBox.Text.Trim();
                    AppendLogLine(strLogLine);
                    if (isExporting)
                        AppendLogLine("PST/OST selected for Offshore PST Tool");
                    else
                        AppendLogLine("PST/OST selected for Datastore migrations/conversions");

                    strLogLine = null;
                }
                catch
                {
                }
                // Taken before ResetControls, so the folder opened below is the export's
                // destination.
                string outputFolder = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(strMigrationFinishedMsg, messageBoxCaption);
                if (useDefaultSettings)
                {
                    strMigrationFinishedMsg = "\nMigration logs for each user is also stored at their respective user directory: \n\n";
                    TopMostMessageBox.Show(strMigrationFinishedMsg, messageBoxCaption);
                }

                // Opens the .mht report under Reports in LogFolder rather than the process log
                // that the other exports show.
                string strReportName = LogFolder + @"\Reports\MigrationRpt.mht";
                if (File.Exists(strReportName))
                {
                    // Paths are quoted so a folder name containing spaces reaches explorer as one
                    // argument.
                    Process.Start("explorer.exe", "\"" + strReportName + "\"");
                }
                if (Directory.Exists(outputFolder))
                {
                    Process.Start("explorer.exe", "\"" + outputFolder + "\"");
                }

                previousFolder = null;
                strMigrationFinishedMsg = null;
                outputFolder = null;
                strReportName = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
