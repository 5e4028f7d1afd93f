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
        private async void ExportToIcsFiles()
        {
            try
            {
                int directoryTrimLength = strSourceDirectory.Length;
                string pstWorkDirectory = string.Empty;
                int pstRegistrPoint = 0;
                for (int iCnt = 0; iCnt < srcMboxFiles.Count; iCnt++)
                {
                    try
                    {
                        if ((!isExporting) && (rootPath.Length == 0))
                        {
                            // setup working source directory
                            int ntrimMboxDir = srcMboxFiles[iCnt].ToString().IndexOf("\\", 3);
                            if (ntrimMboxDir != -1)
                            {
                                strSourceDirectory = srcMboxFiles[iCnt].ToString().Substring(0, ntrimMboxDir);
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
                        string shortPSTName = string.Empty;
                        int dirBreak = srcMboxFiles[iCnt].ToString().LastIndexOf('\\');
                        if (dirBreak != -1)
                        {
                            shortPSTName = srcMboxFiles[iCnt].ToString().Substring(dirBreak + 1);
                            errorContext = srcMboxFiles[iCnt].ToString().Substring(0, dirBreak);
                            string pstRegNameSource = errorContext;
                            if (pstRegNameSource.Length > 40)
                            {
                                pstRegNameSource = pstRegNameSource.Remove(0, pstRegNameSource.Length - 40);
                                pstRegNameSource = "..." + pstRegNameSource;
                            }
                            errorContext = pstRegNameSource;

                            dirBreak = shortPSTName.ToString().LastIndexOf('.');
                            if (dirBreak != -1) shortPSTName = shortPSTName.ToString().Substring(0, dirBreak);
                        }

                        string updatedStrTargetDirectory = string.Empty;
                        string shortDirName = string.Empty;
                        string baseStrSourceDirectory = string.Empty;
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
                                continue;
                            }
                        }
                        else
                        {
                            updatedStrTargetDirectory = folderTextBox.Text;
                        }

                        if (directoryTrimLength == 3) directoryTrimLength = 2;

                        if ((directoryTrimLength + 1) < srcMboxFiles[iCnt].ToString().Length)
                        {
                            // check for sub dirs
                            string subSrcDirName = srcMboxFiles[iCnt].ToString().Substring(directoryTrimLength + 1);
                            dirBreak = strSourceDirectory.ToString().LastIndexOf('\\');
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

                        string previousDirName = string.Empty;
                        int dirIndex = srcMboxFiles[iCnt].ToString().LastIndexOf('\\');
                        if (dirIndex != -1)
                        {
                            previousDirName = srcMboxFiles[iCnt].ToString().Substring(0, dirIndex);
                            if ((previousDirName == pstWorkDirectory) || (pstWorkDirectory.Length == 0))
                            {
                                pstRegistrPoint++;
                            }
                            else
                            {
                                pstRegistrPoint = 1;
                            }
                            pstWorkDirectory = previousDirName;
                        }
                        else
                        {
                            pstRegistrPoint = iCnt;
                        }

                        await ReadFolderStructure(
                            pstRegistrPoint,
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
                string strCompletedImportProcess;
                if (isExporting)
                    strCompletedImportProcess = "\n Converter have completed importing of any selected MBOX files to format \nfor external use using Outlook (PST), EML or MBOX files to be saved to \nyour selected destination directory.";
                else strCompletedImportProcess = "\n Converter have completed importing of any selected MBOX files \nusing selected format Outlook (MS-Outlook PST), EML or MBOX to be saved to \nyour selected destination directory.";

                strCompletedImportProcess = strCompletedImportProcess + "\n\n Your selected destination directory is : \n\n" + folderTextBox.Text.Trim();
                
                try
                {
                    string updateLog = "\n Your selected destination directory is : " + folderTextBox.Text.Trim();
                    AppendLogLine(updateLog);
                    if (isExporting) AppendLogLine("\n Converter have completed importing of any selected MBOX files to format for external use using Outlook (PST), EML or MBOX files to be saved to  your selected destination directory..");
                    else AppendLogLine("\n Converter have completed importing any selected MBOX files using selected format Outlook (MS-Outlook PST), EML or MBOX to be saved to  your selected destination directory..");
                    updateLog = null;
                }
                catch
                {
                    // fail silent
                }

                string newTargetDirectory = folderTextBox.Text;
                ResetControls();
                                
                MainWindow.TopMostMessageBox.Show(strCompletedImportProcess, messageBoxCaption);
                if (useDefaultSettings)
                {
                    strCompletedImportProcess = "\n\n Note! All MBOX files have been deleted from Source directory and their represented folders.";
                    System.Windows.Forms.DialogResult resultDeleteCompleteMessage = TopMostMessageBox.Show(strCompletedImportProcess, messageBoxCaption);
                }

                string openTargetFolder = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;

                if (System.IO.File.Exists(openTargetFolder))
                {
                    System.Diagnostics.Process notepadProcess = System.Diagnostics.Process.Start("explorer.exe", openTargetFolder);
                    notepadProcess?.Dispose();
                }

                if (System.IO.Directory.Exists(newTargetDirectory)) System.Diagnostics.Process.Start("explorer.exe", newTargetDirectory)?.Dispose();                
                
                // clean up
                pstWorkDirectory = null;
                strCompletedImportProcess = null;
                newTargetDirectory = null;
                openTargetFolder = null;
            }
            catch (Exception _Exception)
            {
                // Error
                System.Windows.Forms.MessageBox.Show(_Exception.Message);
            }
        }
    }
}
