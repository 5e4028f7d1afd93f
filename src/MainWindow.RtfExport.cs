using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private async void ExportToRtfFiles()
        {
            try
            {
                int srcDirLen = strSourceDirectory.Length;
                string strCurrParentDirectory = string.Empty;
                int strCurrParentDirCount = 0;
                int count = 0;

                for (count = 0; count < srcMboxFiles.Count; count++)
                {
                    try
                    {
                        if (isExporting)
                            break;

                        try
                        {
                            if (rootPath.Length == 0)
                            {
                                int intpos4 = srcMboxFiles[count].ToString().IndexOf(StringTable.Get(1144), 3);
                                if (intpos4 != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[count].ToString().Substring(0, intpos4);
                                    srcDirLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[count].ToString().Substring(0, 3);
                                    srcDirLen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }

                        string currMboxAcctDirectory = string.Empty;
                        int curr2LastIndex = srcMboxFiles[count].ToString().LastIndexOf('\\');
                        if (curr2LastIndex != -1)
                        {
                            currMboxAcctDirectory = srcMboxFiles[count].ToString().Substring(curr2LastIndex + 1);
                            errorContext =
                                srcMboxFiles[count].ToString().Substring(0, curr2LastIndex);
                            string cutVal4 = errorContext;
                            if (cutVal4.Length > 40)
                            {
                                cutVal4 = cutVal4.Remove(0, (cutVal4.Length - 40));
                                cutVal4 = StringTable.Get(4265) + cutVal4;
                            }

                            errorContext = cutVal4;
                            curr2LastIndex = currMboxAcctDirectory.ToString().LastIndexOf('.');
                            if (curr2LastIndex != -1)
                                currMboxAcctDirectory = currMboxAcctDirectory.ToString().Substring(0, curr2LastIndex);


                        }

                        string strDestinationDirectory = string.Empty;
                        string tmpSrcDirectory = string.Empty;
                        curr2LastIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (curr2LastIndex != -1)
                        {                                                                                           //If source directory had subdirectory including it
                            tmpSrcDirectory = strSourceDirectory.ToString().Substring(curr2LastIndex + 1);
                            strDestinationDirectory = tmpSrcDirectory;
                            try
                            {
                                strDestinationDirectory =
                                    folderTextBox.Text + StringTable.Get(1144) +
                                    strDestinationDirectory;
                                if (!Directory.Exists(strDestinationDirectory))
                                {
                                    Directory.CreateDirectory(strDestinationDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                AppendLogLine(strDestinationDirectory + " : " + ex.Message);
                                continue;
                            }
                        }
                        else                                                                                         //Source directory had no subdirectory 
                        {
                            strDestinationDirectory = folderTextBox.Text;
                        }

                        if (srcDirLen == 3)
                            srcDirLen = 2;

                        if (srcDirLen + 1 < srcMboxFiles[count].ToString().Length)
                        {
                            string strTempDirectory =
                                srcMboxFiles[count].ToString().Substring(srcDirLen + 1);
                            curr2LastIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (curr2LastIndex != -1)
                            {
                                while (curr2LastIndex != -1)
                                {
                                    curr2LastIndex = strTempDirectory.IndexOf('\\');
                                    if (curr2LastIndex != -1)
                                    {
                                        string tempSubDir = strTempDirectory.Substring(0, curr2LastIndex);
                                        if (!Directory.Exists(strDestinationDirectory + StringTable.Get(1144) +
                                                              tempSubDir))
                                        {
                                            strDestinationDirectory = strDestinationDirectory +
                                                                      StringTable.Get(1144) + tempSubDir;
                                            Directory.CreateDirectory(strDestinationDirectory);
                                        }
                                        else
                                            strDestinationDirectory = strDestinationDirectory +
                                                                      StringTable.Get(1144) + tempSubDir;

                                        strTempDirectory =
                                            strTempDirectory.Remove(0, curr2LastIndex + 1);
                                    }
                                    else
                                        break;
                                }
                            }
                        }

                        string copyCurrentDirMsg = string.Empty;
                        int lastLoc = srcMboxFiles[count].ToString().LastIndexOf('\\');
                        if (lastLoc != -1)
                        {
                            copyCurrentDirMsg = srcMboxFiles[count].ToString().Substring(0, lastLoc);
                            if (copyCurrentDirMsg == strCurrParentDirectory ||
                                strCurrParentDirectory.Length == 0)
                                strCurrParentDirCount = strCurrParentDirCount + 1;
                            else
                                strCurrParentDirCount = 1;

                            strCurrParentDirectory = copyCurrentDirMsg;
                        }
                        else
                            strCurrParentDirCount = count;


                        await ReadFolderStructure(strCurrParentDirCount, 3, null,
                                                  strDestinationDirectory,
                                                  srcFoldersList[count].ToString(), string.Empty, null, null, null, null,
                                                  srcMboxFiles[count].ToString());
                    }
                    catch (Exception ex)
                    {
                        AppendLogLine(srcMboxFiles[count].ToString() + " : " + ex.Message);
                    }
                }

                string migrationModeName = isExporting
                                               ? StringTable.Get(39848)
                                               : StringTable.Get(39887);

                string copyModelcompletionMessage = migrationModeName
                                                    + StringTable.Get(39973)
                                                    + folderTextBox.Text.Trim();

                try
                {
                    string strAppFolder = StringTable.Get(40040)
                                          + folderTextBox.Text.Trim();
                    AppendLogLine(strAppFolder);
                    if (isExporting)
                        AppendLogLine(
                            StringTable.Get(40079));
                    else
                        AppendLogLine(
                            StringTable.Get(40134));
                }
                catch
                {
                }

                string llocalCopDestDir = folderTextBox.Text;
                {
                    ResetControls();
                    TopMostMessageBox.Show(copyModelcompletionMessage, messageBoxCaption);
                    if (useDefaultSettings)
                    {
                        copyModelcompletionMessage = StringTable.Get(40219);
                        TopMostMessageBox.Show(copyModelcompletionMessage, messageBoxCaption);
                    }

                    string reportFile = LogFolder + StringTable.Get(1781);
                    if (File.Exists(reportFile))
                    {
                        Process p = Process.Start(StringTable.Get(40495), reportFile);
                        p?.Dispose();
                    }

                    if (Directory.Exists(llocalCopDestDir))
                    {
                        Process p = Process.Start(StringTable.Get(40495), llocalCopDestDir);
                        p?.Dispose();
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
    }
}
