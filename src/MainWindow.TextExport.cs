using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using static WLMConverterWizard.NCGeneralGlobal;



namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
    

        #region Convert Wizard Event

        /// <summary>
        /// This is the same per-file walk as the tar.gz export, with type 4 and no archive step, so
        /// the folder tree stays under folderTextBox.Text. Failures end in a log line or a message
        /// box and never reach the caller.
        /// </summary>
        private async void ExportToTextFiles()
        {


            try
            {
                int strDirPathLen = strSourceDirectory.Length;
                string strLastFolder = string.Empty;
                int folderIndex = 0;
                for (int iSrc = 0; iSrc < srcMboxFiles.Count; iSrc++)
                {
                    try
                    {
                        try
                        {
                        // The check sits inside the inner try, but break still leaves the file
                        // loop.
                        if (isExporting == true)
                        {
                            break;
                        }
                            // With no rootPath, the root is worked out again for each file from
                            // the first FILE_BACK_SLASH at index 3 or later. If that throws, the
                            // empty catch keeps the previous root.
                            if (rootPath.Length == 0)
                            {
                                int ret = srcMboxFiles[iSrc].ToString().IndexOf(NCConstant.FILE_BACK_SLASH, 3);
                                if (ret != -1)
                                {

                                    strSourceDirectory = srcMboxFiles[iSrc].ToString().Substring(0, ret);
                                    strDirPathLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[iSrc].ToString().Substring(0, 3);
                                    strDirPathLen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch { }
                        string file = string.Empty;
                        int loc = srcMboxFiles[iSrc].ToString().LastIndexOf('\\');
                        if (loc != -1)
                        {
                            file = srcMboxFiles[iSrc].ToString().Substring(loc + 1);
                            // errorContext gets the file's folder. When that is longer than 40
                            // characters it is cut to its last 40 and THREE_DOTS is put in front.
                            errorContext = srcMboxFiles[iSrc].ToString().Substring(0, loc);
                            string strTemp = errorContext;
                            if (strTemp.Length > 40)
                            {
                                strTemp = strTemp.Remove(0, strTemp.Length - 40);
                                strTemp = CNCDataMigrator.THREE_DOTS + strTemp;
                            }

                            errorContext = strTemp;
                            loc = file.ToString().LastIndexOf('.');
                            if (loc != -1)
                                file = file.ToString().Substring(0, loc);
                            strTemp = null;
                        }
                        string strTargetDirectory = string.Empty;
                        string sourceFolderName = string.Empty;

                        // The target is the output folder plus the root's last segment. If the
                        // folder can't be created, the error is logged and the file is skipped, so
                        // nothing is exported for it.
                        loc = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (loc != -1)
                        {
                            sourceFolderName = strSourceDirectory.ToString().Substring(loc + 1);
                            strTargetDirectory = sourceFolderName;

                            try
                            {
                                strTargetDirectory = folderTextBox.Text + CNCDataMigrator.BACK_SLASH + strTargetDirectory;

                                if (!Directory.Exists(strTargetDirectory))
                                {
                                    Directory.CreateDirectory(strTargetDirectory);
                                }
                            }
                            catch (Exception ex) { AppendLogLine(strTargetDirectory + " : " + ex.Message); continue; }
                        }
                        else
                        {
                            strTargetDirectory = folderTextBox.Text;
                        }

                        // A bare drive root of length 3 already ends in its separator. Using 2
                        // makes the cut start right after it at index 3, not one character later.
                        if (strDirPathLen == 3)
                            strDirPathLen = 2;
                        // Only a path longer than root plus separator has segments to mirror. Each
                        // directory segment is created below the target, and the file name is left
                        // out.
                        if (strDirPathLen + 1 < srcMboxFiles[iSrc].ToString().Length)
                        {
                            string str1 = srcMboxFiles[iSrc].ToString().Substring(strDirPathLen + 1);

                            loc = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (loc != -1)
                            {
                                while (loc != -1)
                                {
                                    loc = str1.IndexOf('\\');
                                    if (loc != -1)
                                    {
                                        string folder = str1.Substring(0, loc);
                                        if (!Directory.Exists(strTargetDirectory + CNCDataMigrator.BACK_SLASH + folder))
                                        {
                                            strTargetDirectory = strTargetDirectory + CNCDataMigrator.BACK_SLASH + folder;
                                            Directory.CreateDirectory(strTargetDirectory);
                                        }
                                        else
                                            strTargetDirectory = strTargetDirectory + CNCDataMigrator.BACK_SLASH + folder;

                                        str1 = str1.Remove(0, loc + 1);
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                        // Consecutive files from one parent folder are numbered 1, 2, 3, and the
                        // count goes back to 1 at each new parent. The first file always gets 1,
                        // and a path with no separator uses the loop index.
                        string mailboxFolder = string.Empty;

                        loc = srcMboxFiles[iSrc].ToString().LastIndexOf('\\');
                        if (loc != -1)
                        {
                            mailboxFolder = srcMboxFiles[iSrc].ToString().Substring(0, loc);
                            if (mailboxFolder == strLastFolder || strLastFolder.Length == 0)
                                folderIndex++;
                            else
                                folderIndex = 1;

                            strLastFolder = mailboxFolder;
                        }
                        else
                            folderIndex = iSrc;
                        // This is awaited, so files are exported one at a time. An exception is
                        // logged with the file path and the next file follows.
                        await ReadFolderStructure(folderIndex, 4, null, strTargetDirectory, srcFoldersList[iSrc].ToString(), string.Empty, null, null, null, null, srcMboxFiles[iSrc].ToString());
                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[iSrc].ToString() + " : " + ex.Message); }
                }
                // Any writer left open by the per-file exports is disposed and cleared, so a later
                // export never reuses it.
                if (mboxWriter != null)
                {
                    mboxWriter.Dispose();
                    mboxWriter = null;
                }
                string strMessage = string.Empty;
                if (isExporting == true)
                    strMessage = "Export to Eml Process Completed.\n";
                else
                    strMessage = "Convert Process Completed.\n";
                strMessage += string.Concat("Please check the Migration Process details at the destination folder:\n" , folderTextBox.Text.Trim());
                try
                {
                    string strLogLine = string.Concat("Destination folder: ", folderTextBox.Text.Trim());
                    AppendLogLine(strLogLine);
                    if (isExporting == true)
                        AppendLogLine("  Email files exported to the target directory.");
                    else
                        AppendLogLine("  Mailbox Folders created in the target directory.");

                   
                    strLogLine = null;

                }
                catch { }
                // This is read before ResetControls, and the Explorer step below uses this copy,
                // not the text box.
                string outputFolder = folderTextBox.Text;
                ResetControls();
               
                TopMostMessageBox.Show(strMessage, messageBoxCaption);
                if (useDefaultSettings)
                {
                    strMessage = "To Convert all email messages and folders, please buy a license costs USD 299 from: ";
                    DialogResult dr = TopMostMessageBox.Show(strMessage, messageBoxCaption);
                }
                // No separator is put between the two parts, so LogFolder or MIGRATION_PROCESS_LOG
                // has to supply it.
                string strLogFilePath = string.Concat(LogFolder, MIGRATION_PROCESS_LOG);
                if (File.Exists(strLogFilePath))
                {
                    Process.Start(CNCDataMigrator.WINDOWS_EXPLORER, strLogFilePath);

                }
                if (Directory.Exists(outputFolder))
                {
                    Process.Start(CNCDataMigrator.WINDOWS_EXPLORER, outputFolder);


                }
               

                strLastFolder = null;
                strMessage = null;
                strLogFilePath = null;
                outputFolder = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        #endregion
    }
}
