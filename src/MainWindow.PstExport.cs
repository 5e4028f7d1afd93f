/*
 * Exports each mbox file listed in srcMboxFiles into Aspose PST storage, either into one PST at
 * the path in folderTextBox or, when onePerAccountCheck is checked, into a separate PST for each
 * account root folder found under strSourceDirectory. For each file the relative source path is
 * turned into a chain of nested PST subfolders, and ReadFolderStructure is then awaited to fill
 * the deepest one, so files are handled one at a time in list order. srcFoldersList is read at the
 * same index as srcMboxFiles. When the loop ends, the method disposes the storage, logs and shows
 * a result message, calls ResetControls, and opens the log file and output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.Identity.Client; 
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions; the end of the
        /// run shows up only through ResetControls and the message box. Errors for one file are
        /// logged and the loop moves on, while an error outside the loop shows a message box and
        /// resets the controls.
        /// </summary>
        public async void ExportToPst()
        {
            // Holds the PST being written; in per-account mode it is disposed and replaced each
            // time a new account root is found.
            Aspose.Email.Storage.Pst.PersonalStorage personalStorage = null;
            bool bDirectPST = false;
            string strLastParent = string.Empty;
            // Position in each mbox path after which the relative folder path begins; -1 until one
            // of the branches below sets it.
            int iMboxDirLen = -1;
            string strParentFolder = string.Empty;
            string strCurrentParent = string.Empty;
            // Root folder name of the last PST created in per-account mode, so later files with
            // the same root keep writing to the open PST.
            string strPreviousRoot = string.Empty;
            
            try
            {
                // bDirectPST is false on this path, so the check box alone decides whether one PST
                // is created now or whether only the output directory is created and PSTs are made
                // later for each root.
                if (onePerAccountCheck.Checked == false || bDirectPST == true)
                {
                    personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(folderTextBox.Text.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    personalStorage.Store.ChangeDisplayName(saveDialog.FileName);
                    iMboxDirLen = strSourceDirectory.Length;
                }
                else
                {
                    System.IO.Directory.CreateDirectory(folderTextBox.Text.Trim());
                }

                bool bFirstMbox = true;
                string sRootFolder = string.Empty;
                // Running count of consecutive files that share a parent directory, passed to
                // ReadFolderStructure as the first argument.
                int iFolderIndex = 0;
                int iParentEnd = 0;
                
                for (int iCount = 0; iCount < srcMboxFiles.Count; iCount++)
                {
                   
                    try
                    {
                        if (isExporting) break;
                        bool bChangeDirectory = false;
                        string sCurrentFolderName = string.Empty;
                        // bFirstMbox becomes false only in the custom-source branch when no
                        // string-table entry 1144 follows the source directory, so in
                        // default-source mode this detection runs again for every file.
                        if (onePerAccountCheck.Checked && bFirstMbox)
                        {
                            iMboxDirLen = strSourceDirectory.Length;

                            bool bSubFolder = false;
                            int iSubFolderPos = -1;
                            if (defaultSourceRadio.Checked)
                            {
                                // Searches from the end of strSourceDirectory for entry 1144, then
                                // searches again just past that hit; a second hit makes the
                                // relative path start there and sends the file to the PST root
                                // folder instead of a named top folder.
                                iSubFolderPos = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), strSourceDirectory.Length, StringComparison.CurrentCultureIgnoreCase);
                                int iSubIndex = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubFolderPos + 1, StringComparison.CurrentCultureIgnoreCase);
                                if (iSubIndex != -1)
                                {
                                    bChangeDirectory = true;
                                    iMboxDirLen = iSubIndex;
                                }
                                // Moves past the first character of the match so the root name
                                // read below starts after it.
                                if (iSubFolderPos != -1) iSubFolderPos++;
                            }
                            else
                            {
                                iSubFolderPos = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), strSourceDirectory.Length, StringComparison.CurrentCultureIgnoreCase);
                                if (iSubFolderPos != -1)
                                {
                                    iSubFolderPos++;
                                }
                                else
                                {
                                    bFirstMbox = false;

                                    // No account level follows the source directory, so a single
                                    // PST named from saveDialog.FileName plus entry 14287 is
                                    // created inside the output directory.
                                    personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(folderTextBox.Text.Trim() + StringTable.Get(1144) + saveDialog.FileName + StringTable.Get(14287), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                    personalStorage.Store.ChangeDisplayName(saveDialog.FileName);
                                    iMboxDirLen = strSourceDirectory.Length;
                                }
                            }

                            if (iSubFolderPos != -1)
                            {
                                if (bSubFolder == false)
                                {
                                    // The root name runs from iSubFolderPos to the next entry
                                    // 1144, or to the end of the path if none follows.
                                    int iSubIndex = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubFolderPos);
                                    if (iSubIndex != -1)
                                        sRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubFolderPos, iSubIndex - iSubFolderPos);
                                    else
                                        sRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubFolderPos, srcMboxFiles[iCount].ToString().Length - iSubFolderPos);
                                }
                                else
                                {
                                    iSubFolderPos = iSubFolderPos + 8;
                                    int iSubIndex = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubFolderPos);
                                    if (iSubIndex != -1)
                                    {
                                        iSubIndex++;
                                        int iNextPos = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubIndex);
                                        if (iNextPos != -1)
                                        {
                                            bChangeDirectory = true;
                                            sRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubIndex, iNextPos - iSubIndex);
                                            // This sum equals iNextPos, so the relative path
                                            // starts at the entry 1144 that ends the root name.
                                            iMboxDirLen = iSubIndex + iNextPos - iSubIndex;

                                        }
                                        else
                                            sRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubIndex, srcMboxFiles[iCount].ToString().Length - iSubIndex);
                                    }

                                }

                            }

                            // A root name different from the last one closes the current PST and
                            // opens one named after the root, with display name
                            // saveDialog.FileName plus entry 11872 plus the root. Files that share
                            // a root in a row reuse the open PST.
                            if (strPreviousRoot != sRootFolder && sRootFolder.Length > 0) //Start off by re-creating the PST so the MB name is correct
                            {
                                if (personalStorage != null) personalStorage.Dispose();
                                string strPSTPath = folderTextBox.Text.Substring(0, folderTextBox.Text.Length);
                                strPSTPath = strPSTPath + StringTable.Get(1144) + sRootFolder + StringTable.Get(14287);
                                personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(strPSTPath.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                sCurrentFolderName = saveDialog.FileName + StringTable.Get(11872) + sRootFolder;
                                personalStorage.Store.ChangeDisplayName(sCurrentFolderName);
                                strPreviousRoot = sRootFolder;
                                strPSTPath = null;
                            }
                        }

                        Aspose.Email.Storage.Pst.FolderInfo pstFolder = null;
                        int iDirLen = 0;
                        // With bChangeDirectory set, folders are built from the PST root; if
                        // RootFolder throws, pstFolder stays null and the per-file catch logs the
                        // failure that follows.
                        if (bChangeDirectory)
                        {
                            try
                            {
                                pstFolder = personalStorage.RootFolder;
                            }
                            catch
                            {
                            }
                        }
                        else
                        {

                            string sDestFolder = string.Empty;
                            // The top PST folder is named after the last segment of
                            // strSourceDirectory; for example "D:\Mail\Accounts" gives "Accounts".
                            // A trailing backslash leaves an empty segment, which is replaced by
                            // entry 39764.
                            iDirLen = strSourceDirectory.LastIndexOf('\\');
                            if (iDirLen != -1)
                            {
                                int iMBIndex = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                                if (iMBIndex != -1)
                                {
                                    errorContext = srcMboxFiles[iCount].ToString().Substring(0, iMBIndex);
                                    string strShortFolder = errorContext;
                                    // Keeps only the last 40 characters of the folder for log
                                    // messages and puts entry 4265 in front; a 55-character path
                                    // loses its first 15 characters.
                                    if (strShortFolder.Length > 40)
                                    {
                                        strShortFolder = strShortFolder.Remove(0, strShortFolder.Length - 40);
                                        strShortFolder = StringTable.Get(4265) + strShortFolder;
                                    }
                                    errorContext = strShortFolder;
                                    strShortFolder = null;
                                }
                                sDestFolder = strSourceDirectory.Substring(iDirLen + 1);
                                if (sDestFolder == string.Empty) sDestFolder = StringTable.Get(39764);
                                try
                                {
                                    // Creates the folder as a predefined Inbox; if that throws,
                                    // the existing predefined Inbox is used instead.
                                    pstFolder = personalStorage.CreatePredefinedFolder(sDestFolder, Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                }
                                catch
                                {
                                  
                                    pstFolder = personalStorage.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                }
                            }
                            else
                            {
                               
                                // A source directory with no backslash falls back to a fixed
                                // folder name, entry 23279.
                                pstFolder = personalStorage.CreatePredefinedFolder(StringTable.Get(23279), Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                            }
                            sDestFolder = null;
                        }

                        try
                        {
                            // An offset of 3 is cut to 2, so the relative path is taken from index
                            // 3 instead of index 4.
                            if (iMboxDirLen == 3) iMboxDirLen = 2;
                            // Subfolders are built only when the path has characters past the
                            // offset; otherwise the file goes straight into pstFolder.
                            if ((iMboxDirLen + 1) < srcMboxFiles[iCount].ToString().Length)
                            {
                                string sourceparentpath = string.Empty;
                                sourceparentpath = srcMboxFiles[iCount].ToString().Substring(iMboxDirLen + 1);
                                iDirLen = strSourceDirectory.LastIndexOf('\\');
                                if (iDirLen != -1)
                                {
                                    int iMBIndex = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                                    if (iMBIndex != -1)
                                    {
                                        errorContext = srcMboxFiles[iCount].ToString().Substring(0, iMBIndex);
                                        string strShortFolder = errorContext;
                                        if (strShortFolder.Length > 40)
                                        {
                                            strShortFolder = strShortFolder.Remove(0, strShortFolder.Length - 40);
                                            strShortFolder = StringTable.Get(4265) + strShortFolder;
                                        }
                                        errorContext = strShortFolder;
                                        strShortFolder = null;
                                    }
                                    bool bIsSent = false; bool bIsDeleted = false;
                                    // The Sent and Deleted flags are tested on the whole relative
                                    // path, so every folder newly created along it gets the
                                    // matching second argument to AddSubFolder. Folders that
                                    // already exist are reused unchanged.
                                    if (sourceparentpath.ToLower().Contains(StringTable.Get(27571)))
                                        bIsSent = true;
                                    else if (sourceparentpath.ToLower().Contains(StringTable.Get(4272)))
                                        bIsDeleted = true;
                                    // Each pass takes the text before the next backslash as one
                                    // folder level, moves pstFolder down into it (creating it if
                                    // missing), and drops that text. A leading backslash is simply
                                    // removed, and three names from the string table are skipped
                                    // without adding a level. For example "Inbox\Work\a.mbx" walks
                                    // into Inbox and then Work, and the loop stops at "a.mbx"
                                    // because it has no backslash, so the file name never becomes
                                    // a folder.
                                    while (iDirLen != -1)
                                    {
                                        iDirLen = sourceparentpath.IndexOf('\\');
                                        if (iDirLen == 0)
                                        {
                                            sourceparentpath = sourceparentpath.Remove(0, iDirLen + 1);
                                        }
                                        else if (iDirLen != -1)
                                        {
                                            strParentFolder = sourceparentpath.Substring(0, iDirLen);
                                            if (strParentFolder != StringTable.Get(39773) && strParentFolder != StringTable.Get(39780) && strParentFolder != StringTable.Get(39787))
                                            {
                                                Aspose.Email.Storage.Pst.FolderInfo pstSubFolder = pstFolder.GetSubFolder(strParentFolder);
                                                if (pstSubFolder == null)
                                                {
                                                    if (bIsSent)
                                                        pstFolder = pstFolder.AddSubFolder(strParentFolder, StringTable.Get(39794));
                                                    else if (bIsDeleted)
                                                        pstFolder = pstFolder.AddSubFolder(strParentFolder, StringTable.Get(39825));
                                                    else
                                                        pstFolder = pstFolder.AddSubFolder(strParentFolder);
                                                }
                                                else
                                                    pstFolder = pstSubFolder;
                                                pstSubFolder = null;
                                            }
                                            sourceparentpath = sourceparentpath.Remove(0, iDirLen + 1);
                                            strParentFolder = null;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                sourceparentpath = null;
                            }

                            strCurrentParent = string.Empty;
                            // The counter grows while files share a parent directory and drops to
                            // 1 when the parent changes; for example A\1, A\2 and B\1 give 1, 2,
                            // 1. The first file starts from 0 because strLastParent is empty, and
                            // a path with no backslash uses the loop index instead.
                            iParentEnd = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                            if (iParentEnd != -1)
                            {
                                strCurrentParent = srcMboxFiles[iCount].ToString().Substring(0, iParentEnd);
                                if (strCurrentParent == strLastParent || strLastParent.Length == 0)
                                {
                                    iFolderIndex = iFolderIndex + 1;
                                }
                                else
                                    iFolderIndex = 1;
                                strLastParent = strCurrentParent;
                            }
                            else iFolderIndex = iCount;

                            // Awaiting here keeps the export of one file finished before the next
                            // file changes pstFolder or personalStorage.
                            await ReadFolderStructure(iFolderIndex, 0, pstFolder, "", srcFoldersList[iCount].ToString(),"",null,null,null,null,srcMboxFiles[iCount].ToString());

                            sCurrentFolderName = null;
                            pstFolder = null;
                            strCurrentParent = null;
                        }

                        catch (Exception ex) { AppendLogLine(srcMboxFiles[iCount].ToString() + " : " + ex.Message); }
                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[iCount].ToString() + " : " + ex.Message); }
                }

                // Disposing here closes the last PST written in either mode.
                if (personalStorage != null) personalStorage.Dispose();
                string strTitleText = string.Empty;
                if (isExporting)
                    strTitleText = StringTable.Get(39848);
                else
                    strTitleText = StringTable.Get(39887);
                string strTargetPath = folderTextBox.Text.Trim();
                // In per-account mode the reported target is the output directory followed by
                // entry 39956 instead of a single PST file.
                if (onePerAccountCheck.Checked)
                {
                    strTargetPath = strTargetPath.Substring(0, strTargetPath.Length);
                    strTargetPath = strTargetPath + StringTable.Get(39956);
                }
                strTitleText = strTitleText + StringTable.Get(39973) + strTargetPath;
                // Failures while writing these log lines are ignored so the completion steps still
                // run.
                try
                {
                    string strLogLine = StringTable.Get(40040) + strTargetPath;
                    AppendLogLine(strLogLine);
                    if (isExporting) AppendLogLine(StringTable.Get(40079));
                    else AppendLogLine(StringTable.Get(40134));
                    strLogLine = null;
                }
                catch (Exception)
                { }
                // In per-account mode the folder to open is the whole output path; otherwise
                // everything after the last backslash is removed, so "C:\Out\mail.pst" gives
                // "C:\Out\". With no backslash the folder stays empty, Directory.Exists fails, and
                // nothing is opened.
                string strOutputFolder = string.Empty;
                int iLastSlash = folderTextBox.Text.LastIndexOf('\\');
                if (iLastSlash != -1)
                {
                    if (onePerAccountCheck.Checked)
                    {
                        strOutputFolder = folderTextBox.Text.Substring(0);
                    }
                    else
                    {
                        strOutputFolder = folderTextBox.Text.Substring(0);
                        strOutputFolder = strOutputFolder.Remove(iLastSlash + 1);
                    }
                }
                // The controls are reset before the modal message box, so the window is usable
                // again once the user dismisses it.
                ResetControls();
                MainWindow.TopMostMessageBox.Show(strTitleText, messageBoxCaption);
                if (useDefaultSettings)
                {
                    strTitleText = StringTable.Get(40219);
                    MainWindow.TopMostMessageBox.Show(strTitleText, messageBoxCaption);
                }
                // The log file and output folder are each opened with the program named by entry
                // 40495, and only if they exist.
                string strLogFile = LogFolder + StringTable.Get(1781);
                if (System.IO.File.Exists(strLogFile))
                {
                    System.Diagnostics.Process.Start(StringTable.Get(40495), strLogFile);
                }
                if (System.IO.Directory.Exists(strOutputFolder)) System.Diagnostics.Process.Start(StringTable.Get(40495), strOutputFolder);
              
                personalStorage = null;
                sRootFolder = null;
                strPreviousRoot = null;
                strLastParent = null;
                strTitleText = null;
                strTargetPath = null;
                strOutputFolder = null;
                strLogFile = null;
            }
            catch (Exception exp)
            {
                // Any failure that escapes the per-file handlers ends the whole export: the open
                // PST is disposed, the message is shown and the controls are reset.
                if (personalStorage != null) personalStorage.Dispose();
                System.Windows.Forms.MessageBox.Show(exp.Message);
                ResetControls();
            }
        }

    }
}
