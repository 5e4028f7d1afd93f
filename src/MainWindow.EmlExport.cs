using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private async void ExportToEmlFiles()
        {
            try
            {

                int idir = strSourceDirectory.Length;
                string strSubFolder = string.Empty;
                int nonameCnt = 0;

                for (int i = 0; i < srcMboxFiles.Count; ++i)
                {
                    try
                    {
                        if (!isExporting)
                        {
                            try
                            {
                                if (rootPath.Length == 0)
                                {
                                    int ipos1 = srcMboxFiles[i].ToString().IndexOf("\\", 3);
                                    if (ipos1 != -1)
                                    {

                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, ipos1);
                                        idir = strSourceDirectory.Length;
                                    }
                                    else
                                    {
                                        //directory selected, not a mailbox..
                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                                        idir = strSourceDirectory.Length;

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
                            errorContext = srcMboxFiles[i].ToString().Substring(0, pos3);
                            string k2 = errorContext;
                            if (k2.Length > 40)
                            {
                                k2 = k2.Remove(0, k2.Length - 40);
                                k2 = "..." + k2;
                            }
                            errorContext = k2;

                            int pos4 = mboxSubDirName.ToString().LastIndexOf('.');
                            if (pos4 != -1) mboxSubDirName = mboxSubDirName.ToString().Substring(0, pos4);
                        }
                        string mailboxDir = string.Empty;
                        string strDestDirectory = string.Empty;

                        //should e-mails be placed in a sub-folder named after mailbox?
                        string msSubDirectory = String.Empty;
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
                            strDestDirectory = folderTextBox.Text;
                        }
                        if (idir == 3)
                            idir = 2;

                        if (idir + 1 < srcMboxFiles[i].ToString().Length)
                        {
                            mailboxDir = srcMboxFiles[i].ToString().Substring(idir + 1);

                            //make the sub-directory tree in the destination folder.
                            //
                            srcDirPos = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (srcDirPos != -1)
                            {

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


                        string desiredMailDir = String.Empty;
                        int ix = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (ix != -1)
                        {
                            desiredMailDir = srcMboxFiles[i].ToString().Substring(0, ix);
                            if ((desiredMailDir == strSubFolder) || (strSubFolder.Length == 0))
                            {
                                nonameCnt = nonameCnt + 1;
                            }
                            else
                                nonameCnt = 1;

                            strSubFolder = desiredMailDir;

                        }
                        else
                        {
                            nonameCnt = i;
                        }

                        int cnt = await ReadFolderStructure(nonameCnt, 2, null, strDestDirectory, srcFoldersList[i].ToString(), "", null, null, null, null, srcMboxFiles[i].ToString());



                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message); }

                }

                string sers = string.Empty;

                if (isExporting)
                    sers = "Exported Outlook .pst files to this location (converting to bmp iamges, other file types and compressing .xml eMails)";
                else
                    sers = "Exported Outlook .pst files to this location (converting to bmp iamges, other file types and compressing .xml eMails)";
                sers = sers + ": " + folderTextBox.Text.Trim();

                try
                {
                    string Path2M1 = "Path to Manifest for Imaged Msgs export: " + folderTextBox.Text.Trim();
                    AppendLogLine(Path2M1);
                    if (isExporting)
                        AppendLogLine("Path to Manifest for Imaged Msgs export: ");
                    else
                        AppendLogLine("Path to Manifest for Imaged Msgs export: ");

                }
                catch { }

                string destFolder = folderTextBox.Text;

                ResetControls();
                TopMostMessageBox.Show(sers, messageBoxCaption);
                if (useDefaultSettings)
                {
                    sers = "Note: to view the entire history report, ensure multi-line logging is enabled in Edit --> Settings...menu";
                    TopMostMessageBox.Show(sers, messageBoxCaption);
                }
                string ExportLocation = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (File.Exists(ExportLocation))
                {
                    Process.Start("explorer.exe", ExportLocation);
                }
                if (Directory.Exists(destFolder))
                {
                    Process.Start("explorer.exe", destFolder);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
