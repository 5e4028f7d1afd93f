using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Aspose.Email.Storage.Mbox;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private async void ExportToThunderbirdMbox()
        {

             try
            {
                int sourceLength = strSourceDirectory.Length;
                string lastFolder = string.Empty;
                int parentFolderCounter = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        int s = 0;
                        try
                        {
                            if (isExporting)
                            {
                                if (rootPath.Length == 0)
                                {
                                    s = srcMboxFiles[i].ToString().IndexOf(@"\", 3);
                                    if (s != -1)
                                    {

                                        string strDomainName = srcMboxFiles[i].ToString().Substring(0, s);
                                        strSourceDirectory = strDomainName;
                                        sourceLength = strSourceDirectory.Length;
                                        strDomainName = null;

                                    }
                                    else
                                    {
                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                                        sourceLength = strSourceDirectory.Length;
                                    }
                                }
                            }
                        }
                        catch
                        {


                        }
                        string nsfFilename = string.Empty;

                        int i2 = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (i2 != -1)
                        {
                            nsfFilename = srcMboxFiles[i].ToString().Substring(i2 + 1);
                            errorContext = srcMboxFiles[i].ToString().Substring(0, i2);
                            string subsrcDomino = errorContext;
                            if (subsrcDomino.Length > 40)
                            {
                                subsrcDomino = subsrcDomino.Remove(0, subsrcDomino.Length - 40);
                                subsrcDomino = @"..\" + subsrcDomino;
                            }
                            errorContext = subsrcDomino;

                            i2 = nsfFilename.ToString().LastIndexOf('.');
                            if (i2 != -1)
                                nsfFilename = nsfFilename.ToString().Substring(0, i2);
                            subsrcDomino = null;
                        }

                        string mboxFolder = string.Empty;
                        string subFolder = string.Empty;

                        // Start creating destination folder using the last folder of the source location
                        i2 = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (i2 != -1)
                        {
                            subFolder = strSourceDirectory.ToString().Substring(i2 + 1);
                            mboxFolder = subFolder;

                            try
                            {


                                mboxFolder = folderTextBox.Text + @"\" + mboxFolder + GoogleServices.StringTable.Get(3802) + @"\";

                                if (!Directory.Exists(mboxFolder))
                                {
                                    DirectoryInfo di = Directory.CreateDirectory(mboxFolder);
                                    exportFilePath = folderTextBox.Text + @"\" + subFolder;
                                    if (!File.Exists(exportFilePath))
                                    {
                                        if (mboxWriter != null)
                                        {
                                            mboxWriter.Dispose();
                                            mboxWriter = null;
                                        }
                                        mboxWriter = new MboxrdStorageWriter(exportFilePath, false);
                                    }
                                    di = null;
                                }
                            }


                            catch (Exception ex)
                            {
                                AppendLogLine(mboxFolder + " : " + ex.Message);
                                continue;
                            }
                        }
                        else
                        {
                            mboxFolder = folderTextBox.Text;
                        }


                        if (sourceLength == 3)
                            sourceLength = 2; // Substring down one character to get the new slash to split the \\

                        if (sourceLength + 1 < srcMboxFiles[i].ToString().Length)
                        {
                            string sourceSubFolder = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                            i2 = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (i2 != -1)
                            {
                                while (i2 != -1)
                                {
                                    i2 = sourceSubFolder.IndexOf('\\');
                                    if (i2 != -1)
                                    {
                                        string sourceFolderName = sourceSubFolder.Substring(0, i2);
                                        if (!Directory.Exists(mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802)))
                                        {
                                            string strMboxFile2 = mboxFolder + @"\" + sourceFolderName;
                                            mboxFolder = mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802) + @"\";
                                            DirectoryInfo di = Directory.CreateDirectory(mboxFolder);
                                            exportFilePath = strMboxFile2;
                                            if (!File.Exists(exportFilePath))
                                            {
                                                if (mboxWriter != null)
                                                {
                                                    mboxWriter.Dispose();
                                                    mboxWriter = null;
                                                }
                                                mboxWriter = new MboxrdStorageWriter(exportFilePath, false);
                                            }
                                            strMboxFile2 = null;
                                            di = null;
                                        }
                                        else
                                            mboxFolder = mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802);
                                        sourceSubFolder = sourceSubFolder.Remove(0, i2 + 1);
                                        sourceFolderName = null;
                                    }
                                    else
                                        break;
                                }
                            }
                            sourceSubFolder = null;
                        }

                        string Folder = string.Empty;

                        i2 = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (i2 != -1)
                        {
                            Folder = srcMboxFiles[i].ToString().Substring(0, i2);
                            if (Folder == lastFolder || lastFolder.Length == 0)
                            {
                                parentFolderCounter = parentFolderCounter + 1;
                            }
                            else
                                parentFolderCounter = 1;

                            lastFolder = Folder;

                        }
                        else
                            parentFolderCounter = i;

                        await ReadFolderStructure(parentFolderCounter,
                                        ParentTypes.PRIMARY_INBOX,
                                        null,
                                        mboxFolder,
                                        srcFoldersList[i].ToString(),
                                        string.Empty,
                                        null,
                                        null,
                                        null,
                                        null,
                                        srcMboxFiles[i].ToString());

                        nsfFilename = null;
                        mboxFolder = null;
                        subFolder = null;
                        Folder = null;
                    }
                    catch (Exception ex)
                    {
                        AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                    }
                }

                if (mboxWriter != null)
                {
                    mboxWriter.Dispose();
                    mboxWriter = null;
                }

                string message;
                if (isExporting)
                    message = resourceMan.GetString("msgconvertHCLIBM");
                else
                    message = resourceMan.GetString("mbsgconvertemx");

                string strFilename = folderTextBox.Text.Trim();
                if (providerIndex == 26)
                    message = message + "\n\n" + strFilename;
                else
                    message = message + " " + strFilename;



                try
                {
                    string log = "Destination: " + folderTextBox.Text.Trim();

                    AppendLogLine(log);

                    if (isExporting)
                        AppendLogLine(@"Converted  HCL data to MBOX");
                    else
                        AppendLogLine(@"Converted  IBM data to MBOX");
                    log = null;
                }

                catch
                {

                }

                string outputPath = folderTextBox.Text;
                ResetControls();

                DialogResult result;

                result = TopMostMessageBox.Show(message, messageBoxCaption);

                if (useDefaultSettings)
                {
                    message = resourceMan.GetString("msglaunchDestinationFolder");

                    result = TopMostMessageBox.Show(message, messageBoxCaption);
                }
                string sLog = LogFolder + @"\converter_log.html";
                if (File.Exists(sLog))
                {
                    Process p = Process.Start(@"explorer.exe", sLog);
                }
                if (Directory.Exists(outputPath))
                {
                    Process p = Process.Start(@"explorer.exe", outputPath);
                }

                lastFolder = null;
                message = null;
                strFilename = null;
                outputPath = null;
                sLog = null;
            }
            catch (Exception exCeption)
            {
                MessageBox.Show(exCeption.Message);
            }

        }
    }

}
