/*
 * Exports each selected mailbox file into a folder tree under the target folder typed in
 * folderTextBox, rebuilding each file's subfolders relative to its source directory. For each file
 * it works out the source root, creates the matching output directories, keeps a running count of
 * files within the same parent folder, and then awaits ReadFolderStructure to do the conversion.
 * srcMboxFiles and srcFoldersList are read side by side with the same index, and the
 * strSourceDirectory and errorContext fields are rewritten for each file. After the loop it writes
 * log lines, resets the controls, shows completion messages and opens the log and the output
 * folder in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Windows.Forms;
using EseView; //Get access to the dll project
using System.Diagnostics;
using System.Security.Principal;


namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Being async void, callers cannot await it: control returns to the caller at the first
        /// await, and the rest runs as a continuation.
        /// </summary>
        private async void ExportToMsgFiles()
        {
            try
            {
                // Length of the source-root prefix that is cut from each file path to get its
                // relative subfolder path; when rootPath is empty it is recomputed for every file.
                int iDirectoryLen = strSourceDirectory.Length;
                String previousFolder = String.Empty;
                int folderIndex = 0;
                int iMBoxLocation;
                for (iMBoxLocation = 0; iMBoxLocation < srcMboxFiles.Count; iMBoxLocation++)
                {
                    // A failure on one file lands in the empty catch at the end of this block, so
                    // the loop simply moves on to the next file.
                    try
                    {                        
                        // The loop stops before the next file once isExporting is set; the same
                        // flag later chooses which completion message is shown.
                        if (isExporting) break;
                        if (rootPath.Length == 0) //for single multiple mbox folder merging when right click on a folder
                        {
                            try
                            {
                                // Searching from index 3 skips the drive prefix, so
                                // "C:\Mail\Inbox.mbx" has its first backslash at 7 and gives the
                                // root "C:\Mail".
                                if ((srcMboxFiles[iMBoxLocation].ToString().IndexOf("\\", 3) != -1))
                                {
                                    strSourceDirectory = srcMboxFiles[iMBoxLocation].ToString().Substring(0,
                                        srcMboxFiles[iMBoxLocation].ToString().IndexOf("\\", 3));
                                    iDirectoryLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    // With no backslash after the drive prefix the root is just
                                    // the drive, e.g. "C:\".
                                    strSourceDirectory = srcMboxFiles[iMBoxLocation].ToString().Substring(0, 3);
                                    iDirectoryLen = strSourceDirectory.Length;
                                }                                
                            }
                            catch { }
                        }
                        String strFileName = String.Empty;
                        Int32 iPos = srcMboxFiles[iMBoxLocation].ToString().LastIndexOf('\\');
                        if (iPos != -1)
                        {
                            strFileName = srcMboxFiles[iMBoxLocation].ToString().Substring(iPos + 1);                            
                            // errorContext keeps the file's directory, cut to its last 40
                            // characters with "..." in front, so a 50-character path loses its
                            // first 10 characters.
                            errorContext = srcMboxFiles[iMBoxLocation].ToString().Substring(0, iPos);
                            String strPath = errorContext;
                            if (strPath.Length > 40)
                            {
                                strPath = strPath.Remove(0, (strPath.Length - 40));
                                strPath = "..." + strPath;
                            }
                            errorContext = strPath;
                            iPos = strFileName.ToString().LastIndexOf('.');
                            if (iPos != -1) strFileName = strFileName.ToString().Substring(0, iPos);
                            strPath = null;
                        }
                        String strGenMessageFolder = String.Empty;
                        String strGenFolder = String.Empty;                        
                        iPos = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (iPos != -1)
                        {                            
                            // The output folder is the target folder plus the last segment of the
                            // source root; any error while creating it is swallowed.
                            strGenFolder = strSourceDirectory.ToString().Substring(iPos + 1);
                            strGenMessageFolder = strGenFolder;
                            try
                            {
                                strGenMessageFolder = folderTextBox.Text + "\\" + strGenMessageFolder;
                                if (Directory.Exists(strGenMessageFolder) == false)
                                {
                                    Directory.CreateDirectory(strGenMessageFolder);
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            strGenMessageFolder = folderTextBox.Text;
                        }
                        // A drive root such as "C:\" has length 3; lowering it to 2 makes
                        // Substring(3) start just after "C:\", the same way Substring(len + 1)
                        // starts after "C:\Mail\".
                        if (iDirectoryLen == 3) iDirectoryLen = 2;
                        if ((iDirectoryLen + 1) < srcMboxFiles[iMBoxLocation].ToString().Length)
                        {
                            String strSubMailfolder = srcMboxFiles[iMBoxLocation].ToString().Substring((iDirectoryLen + 1));
                            iPos = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (iPos != -1)
                            {
                                // Walks the relative path one directory segment at a time,
                                // appending and creating each one, and breaks at the last segment,
                                // which is the file name. For example, source "C:\Mail" and file
                                // "C:\Mail\Work\Old\A.mbx" add "Work", then "Work\Old".
                                while (iPos != -1)
                                {
                                    iPos = strSubMailfolder.IndexOf('\\');
                                    if (iPos != -1)
                                    {                                        
                                        String strCreateDir = strSubMailfolder.Substring(0, iPos);
                                        if (Directory.Exists(strGenMessageFolder + "\\" + strCreateDir) == false)
                                        {
                                            strGenMessageFolder = strGenMessageFolder + "\\" + strCreateDir;
                                            Directory.CreateDirectory(strGenMessageFolder);
                                        }
                                        else
                                            strGenMessageFolder = strGenMessageFolder + "\\" + strCreateDir;
                                        strSubMailfolder = strSubMailfolder.Remove(0, (iPos + 1));
                                        strCreateDir = null;
                                    }
                                    else { break; }

                                }
                            }
                            strSubMailfolder = null;
                        }
                        
                        String mailboxFolder = String.Empty;
                        Int32 iPos1 = srcMboxFiles[iMBoxLocation].ToString().LastIndexOf('\\');                        
                        if (iPos1 != -1)
                        {
                            mailboxFolder = srcMboxFiles[iMBoxLocation].ToString().Substring(0, iPos1);
                            // Files in the same parent folder get 1, 2, 3 and so on. The first
                            // file starts at 1 because previousFolder is empty, and a change of
                            // folder resets the count to 1.
                            if (mailboxFolder == previousFolder || previousFolder.Length == 0)
                            {
                                folderIndex++;
                            }
                            else folderIndex = 1;                            
                            previousFolder = mailboxFolder;
                        }
                        else
                        {                            
                            // A path with no backslash falls back to the loop index as its folder
                            // index.
                            folderIndex = iMBoxLocation;
                        }                        
                        // srcFoldersList is indexed with the same position as srcMboxFiles, so it
                        // needs at least as many entries.
                        await ReadFolderStructure(folderIndex, 1, null, strGenMessageFolder,
                                                  srcFoldersList[iMBoxLocation].ToString(), "",
                                                  null, null, null, null,
                                                  srcMboxFiles[iMBoxLocation].ToString());
                        strFileName = null;
                        strGenFolder = null;
                        strGenMessageFolder = null;                        
                        mailboxFolder = null;
                    }
                    catch
                    {

                    }            
                }
                String completionMessage = String.Empty;
                if (isExporting == false)
                    completionMessage = StringResources.messageTypeUnique;
                else
                    completionMessage = StringResources.messageTypeDup;                

                // The message ends with the trimmed target folder path.
                completionMessage = completionMessage + StringResources.selectedAccount + folderTextBox.Text.Trim();

                try
                {
                    String logLine = StringResources.logPath + folderTextBox.Text.Trim();
                    // Logs the target path, then the same message text that the isExporting flag
                    // picks for the dialog.
                    AppendLogLine(logLine);
                    if (isExporting == false)
                        AppendLogLine(StringResources.messageTypeUnique);
                    else
                        AppendLogLine(StringResources.messageTypeDup);
                    logLine = null;
                }
                catch { }
                
                // The target path is read before ResetControls runs, and that value is used for
                // the Explorer call below.
                String strTargetPath = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(completionMessage, messageBoxCaption);

                // A second dialog appears only when default settings were used.
                if (useDefaultSettings) 
                {
                    completionMessage = StringResources.duplicatesMessage;
                    TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                }

                String strTargetLogPath = LogFolder + @"\log.txt";                
                // The log file is opened in Explorer only if it exists; the quotes keep paths with
                // spaces in one argument.
                if (System.IO.File.Exists(strTargetLogPath)) Process.Start("explorer.exe", "\"" + strTargetLogPath + "\"");

                if (Directory.Exists(strTargetPath))
                {
                    Process.Start("explorer.exe", "\"" + @strTargetPath + "\"");                    
                }                               
                previousFolder = null;                  
                completionMessage = null;
                strTargetPath = null;
                strTargetLogPath = null;
                return;
            }
            catch (Exception ex)
            {
                // Anything not caught per file, including failures in the completion steps, ends
                // here as a plain message box.
                MessageBox.Show(ex.Message);
            }
        }              
    }
}
