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
        
        public async void ExportToPst()
        {
            Aspose.Email.Storage.Pst.PersonalStorage personalStorage = null;
            bool bDirectPST = false;
            string strSourcePath = string.Empty;
            string strSubjectName = string.Empty;
            string strCheck = string.Empty;
            int iMboxDirLen = -1;
            string strParentFolder = string.Empty;
            string strPreviousParent = string.Empty;
            string strPreviousRoot = string.Empty;
            
            try
            {
                if (verboseCheck.Checked == false || bDirectPST == true)
                {
                    personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(folderTextBox.Text.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    personalStorage.Store.ChangeDisplayName(saveDialog.FileName);
                    iMboxDirLen = strSourceDirectory.Length;
                }
                else
                {
                    System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(folderTextBox.Text.Trim());
                    di = null;
                }

                bool bFirstMbox = true;
                string sPreviousRootFolder = string.Empty;
                int inCount = 0;
                int intParentFolder = 0;
                
                for (int iCount = 0; iCount < srcMboxFiles.Count; iCount++)
                {
                   
                    try
                    {
                        if (isExporting) break;
                        bool bChangeDirectory = false;
                        string sCurrentFolderName = string.Empty;
                        if (verboseCheck.Checked && bFirstMbox)
                        {
                            iMboxDirLen = strSourceDirectory.Length;

                            bool bSubFolder = false;
                            int iSubFolderPos = -1;
                            if (exportSelectedRadio.Checked)
                            {
                                iSubFolderPos = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), strSourceDirectory.Length, StringComparison.CurrentCultureIgnoreCase);
                                int iSubIndex = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubFolderPos + 1, StringComparison.CurrentCultureIgnoreCase);
                                if (iSubIndex != -1)
                                {
                                    bChangeDirectory = true;
                                    iMboxDirLen = iSubIndex;
                                }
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

                                    personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(folderTextBox.Text.Trim() + StringTable.Get(1144) + saveDialog.FileName + StringTable.Get(14287), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                    personalStorage.Store.ChangeDisplayName(saveDialog.FileName);
                                    iMboxDirLen = strSourceDirectory.Length;
                                }
                            }

                            if (iSubFolderPos != -1)
                            {
                                if (bSubFolder == false)
                                {
                                    int iSubIndex = srcMboxFiles[iCount].ToString().IndexOf(StringTable.Get(1144), iSubFolderPos);
                                    if (iSubIndex != -1)
                                        sPreviousRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubFolderPos, iSubIndex - iSubFolderPos);
                                    else
                                        sPreviousRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubFolderPos, srcMboxFiles[iCount].ToString().Length - iSubFolderPos);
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
                                            sPreviousRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubIndex, iNextPos - iSubIndex);
                                            iMboxDirLen = iSubIndex + iNextPos - iSubIndex;

                                        }
                                        else
                                            sPreviousRootFolder = srcMboxFiles[iCount].ToString().Substring(iSubIndex, srcMboxFiles[iCount].ToString().Length - iSubIndex);
                                    }

                                }

                            }

                            if (strPreviousRoot != sPreviousRootFolder && sPreviousRootFolder.Length > 0) //Start off by re-creating the PST so the MB name is correct
                            {
                                if (personalStorage != null) personalStorage.Dispose();
                                string strPSTPath = folderTextBox.Text.Substring(0, folderTextBox.Text.Length);
                                strPSTPath = strPSTPath + StringTable.Get(1144) + sPreviousRootFolder + StringTable.Get(14287);
                                personalStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(strPSTPath.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                sCurrentFolderName = saveDialog.FileName + StringTable.Get(11872) + sPreviousRootFolder;
                                personalStorage.Store.ChangeDisplayName(sCurrentFolderName);
                                strPreviousRoot = sPreviousRootFolder;
                                strPSTPath = null;
                            }
                        }

                        Aspose.Email.Storage.Pst.FolderInfo foldInfo0 = null;
                        int iDirLen = 0;
                        if (bChangeDirectory)
                        {
                            try
                            {
                                foldInfo0 = personalStorage.RootFolder;
                            }
                            catch
                            {
                            }
                        }
                        else
                        {

                            string sDestFolder = string.Empty;
                            iDirLen = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (iDirLen != -1)
                            {
                                int iMBIndex = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                                if (iMBIndex != -1)
                                {
                                    string strTempDirectory = srcMboxFiles[iCount].ToString().Substring(iMBIndex + 1);
                                    errorContext = srcMboxFiles[iCount].ToString().Substring(0, iMBIndex);
                                    string strChkVal = errorContext;
                                    if (strChkVal.Length > 40)
                                    {
                                        strChkVal = strChkVal.Remove(0, strChkVal.Length - 40);
                                        strChkVal = StringTable.Get(4265) + strChkVal;
                                    }
                                    errorContext = strChkVal;
                                    strTempDirectory = null;
                                    strChkVal = null;
                                }
                                sDestFolder = strSourceDirectory.ToString().Substring(iDirLen + 1);
                                if (sDestFolder == string.Empty) sDestFolder = StringTable.Get(39764);
                                try
                                {
                                    foldInfo0 = personalStorage.CreatePredefinedFolder(sDestFolder, Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                }
                                catch
                                {
                                  
                                    foldInfo0 = personalStorage.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                }
                            }
                            else
                            {
                               
                                foldInfo0 = personalStorage.CreatePredefinedFolder(StringTable.Get(23279), Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                            }
                            sDestFolder = null;
                        }

                        try
                        {
                            if (iMboxDirLen == 3) iMboxDirLen = 2;
                            if ((iMboxDirLen + 1) < srcMboxFiles[iCount].ToString().Length)
                            {
                                string sourceparentpath = string.Empty;
                                sourceparentpath = srcMboxFiles[iCount].ToString().Substring(iMboxDirLen + 1);
                                iDirLen = strSourceDirectory.ToString().LastIndexOf('\\');
                                if (iDirLen != -1)
                                {
                                    int iMBIndex = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                                    if (iMBIndex != -1)
                                    {
                                        string strTempDirectory = srcMboxFiles[iCount].ToString().Substring(iMBIndex + 1);
                                        errorContext = srcMboxFiles[iCount].ToString().Substring(0, iMBIndex);
                                        string strChkVal = errorContext;
                                        if (strChkVal.Length > 40)
                                        {
                                            strChkVal = strChkVal.Remove(0, strChkVal.Length - 40);
                                            strChkVal = StringTable.Get(4265) + strChkVal;
                                        }
                                        errorContext = strChkVal;
                                        strTempDirectory = null;
                                        strChkVal = null;
                                    }
                                    bool bIsSent = false; bool bIsDeleted = false;
                                    if (sourceparentpath.ToLower().Contains(StringTable.Get(27571)))
                                        bIsSent = true;
                                    else if (sourceparentpath.ToLower().Contains(StringTable.Get(4272)))
                                        bIsDeleted = true;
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
                                                Aspose.Email.Storage.Pst.FolderInfo foldInfo1 = foldInfo0.GetSubFolder(strParentFolder);
                                                if (foldInfo1 == null)
                                                {
                                                    if (bIsSent)
                                                        foldInfo0 = foldInfo0.AddSubFolder(strParentFolder, StringTable.Get(39794));
                                                    else if (bIsDeleted)
                                                        foldInfo0 = foldInfo0.AddSubFolder(strParentFolder, StringTable.Get(39825));
                                                    else
                                                        foldInfo0 = foldInfo0.AddSubFolder(strParentFolder);
                                                }
                                                else
                                                    foldInfo0 = foldInfo1;
                                                foldInfo1 = null;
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

                            strPreviousParent = string.Empty;
                            intParentFolder = srcMboxFiles[iCount].ToString().LastIndexOf('\\');
                            if (intParentFolder != -1)
                            {
                                strPreviousParent = srcMboxFiles[iCount].ToString().Substring(0, intParentFolder); ;
                                if (strPreviousParent == strCheck || strCheck.Length == 0)
                                {
                                    inCount = inCount + 1;
                                }
                                else
                                    inCount = 1;
                                strCheck = strPreviousParent;
                            }
                            else inCount = iCount;

                            await ReadFolderStructure(inCount, 0, foldInfo0, "", srcFoldersList[iCount].ToString(),"",null,null,null,null,srcMboxFiles[iCount].ToString());

                            sCurrentFolderName = null;
                            foldInfo0 = null;
                            strPreviousParent = null;
                        }

                        catch (Exception ex) { AppendLogLine(srcMboxFiles[iCount].ToString() + " : " + ex.Message); }
                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[iCount].ToString() + " : " + ex.Message); }
                }

                if (personalStorage != null) personalStorage.Dispose();
                string strTitleText = string.Empty;
                if (isExporting)
                    strTitleText = StringTable.Get(39848);
                else
                    strTitleText = StringTable.Get(39887);
                string strTargetPath = folderTextBox.Text.Trim();
                if (verboseCheck.Checked)
                {
                    strTargetPath = strTargetPath.Substring(0, strTargetPath.Length);
                    strTargetPath = strTargetPath + StringTable.Get(39956);
                }
                strTitleText = strTitleText + StringTable.Get(39973) + strTargetPath;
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
                string strOutputFolder = string.Empty;
                int iLastSlash = folderTextBox.Text.LastIndexOf('\\');
                if (iLastSlash != -1)
                {
                    if (verboseCheck.Checked)
                    {
                        strOutputFolder = folderTextBox.Text.Substring(0);
                    }
                    else
                    {
                        strOutputFolder = folderTextBox.Text.Substring(0);
                        strOutputFolder = strOutputFolder.Remove(iLastSlash + 1);
                    }
                }
                ResetControls();
                System.Windows.Forms.DialogResult doneResult = MainWindow.TopMostMessageBox.Show(strTitleText, messageBoxCaption);
                if (useDefaultSettings)
                {
                    strTitleText = StringTable.Get(40219);
                    System.Windows.Forms.DialogResult noteResult = MainWindow.TopMostMessageBox.Show(strTitleText, messageBoxCaption);
                }
                string strLogFile = LogFolder + StringTable.Get(1781);
                if (System.IO.File.Exists(strLogFile))
                {
                    System.Diagnostics.Process.Start(StringTable.Get(40495), strLogFile);
                }
                if (System.IO.Directory.Exists(strOutputFolder)) System.Diagnostics.Process.Start(StringTable.Get(40495), strOutputFolder);
              
                personalStorage = null;
                strSourcePath = null;
                strSubjectName = null;
                sPreviousRootFolder = null;
                strPreviousRoot = null;
                strCheck = null;
                strTitleText = null;
                strTargetPath = null;
                strOutputFolder = null;
                strLogFile = null;
            }
            catch (Exception exp)
            {
                if (personalStorage != null) personalStorage.Dispose();
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(exp.Message);
                ResetControls();
            }
        }

    }
}
