using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private async void ExportToMaildir()
        {
            int sorcDirnameLen;
            int boxNum = 0;
            int folderLevel = 0;
            string previousFolder = string.Empty;
            string srcfilename = string.Empty;

            try
            {
                sorcDirnameLen = strSourceDirectory.Length;
                previousFolder = string.Empty;

                for (boxNum = 0; boxNum < srcMboxFiles.Count; boxNum++)
                {
                    try
                    {
                        if (isExporting)
                            break;

                        try
                        {
                            if (rootPath.Length == 0)
                            {
                                int markerIndex = srcMboxFiles[boxNum].ToString().IndexOf("\\", 3);
                                if (markerIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[boxNum].ToString().Substring(0, markerIndex);
                                    sorcDirnameLen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[boxNum].ToString().Substring(0, 3);
                                    sorcDirnameLen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch { }

                        srcfilename = string.Empty;
                        int il = srcMboxFiles[boxNum].ToString().LastIndexOf("\\");
                        if (il != -1)
                        {
                            srcfilename = srcMboxFiles[boxNum].ToString().Substring(il + 1);
                            errorContext = srcMboxFiles[boxNum].ToString().Substring(0, il);
                            string safeFilename = errorContext;
                            if (safeFilename.Length>40)
                            {
                            safeFilename = safeFilename.Remove(0, safeFilename.Length-40);
                            safeFilename = "c:\\" + safeFilename;
                            }
                            errorContext = safeFilename;
                            il = srcfilename.ToString().LastIndexOf(".");
                            if (il != -1)
                                srcfilename = srcfilename.ToString().Substring(0, il);
                        }

                        string finalFolder = string.Empty;
                        string srcDir = string.Empty;
                        il = strSourceDirectory.ToString().LastIndexOf("\\");
                        if (il != -1)
                        {
                            srcDir = strSourceDirectory.ToString().Substring(il + 1);
                            finalFolder = srcDir;
                            try
                            {

                                finalFolder = folderTextBox.Text + "\\" + finalFolder;
                                if (!Directory.Exists(finalFolder))
                                {
                                    Directory.CreateDirectory(finalFolder);
                                }
                            }
                            catch (Exception ex) { AppendLogLine(finalFolder + " : " + ex.Message); continue; }
                        }
                        else
                            finalFolder = folderTextBox.Text;

                        // this will be where the data is processed
                        if (sorcDirnameLen == 3)
                            sorcDirnameLen = 2;
                        if (sorcDirnameLen + 1 < srcMboxFiles[boxNum].ToString().Length)
                        {
                            string newFolder = srcMboxFiles[boxNum].ToString().Substring(sorcDirnameLen + 1);

                            il = strSourceDirectory.ToString().LastIndexOf("\\");
                            if (il != -1)
                            {
                                do
                                {
                                    il = newFolder.IndexOf('\\');
                                    if (il != -1)
                                    {
                                        string FolderPath = newFolder.Substring(0, il);
                                        if (!Directory.Exists(finalFolder + "\\" + FolderPath))
                                        {
                                            finalFolder = finalFolder + "\\" + FolderPath;
                                            Directory.CreateDirectory(finalFolder);
                                        }
                                        else
                                            finalFolder = finalFolder + "\\" + FolderPath;
                                        newFolder = newFolder.Remove(0, il + 1);
                                    }
                                    else break;          // end occurs
                                } while (il > -1);       // loop occurs
                            }
                        }
                        string secondoryFolder = string.Empty;
                        il = srcMboxFiles[boxNum].ToString().LastIndexOf("\\");
                        if (il != -1)
                        {
                            secondoryFolder = srcMboxFiles[boxNum].ToString().Substring(0, il);
                            if (secondoryFolder == previousFolder || previousFolder.Length == 0)
                            {
                                folderLevel++;
                            }
                            else
                            {
                                folderLevel = 1;
                            }
                            previousFolder = secondoryFolder;
                        }
                        else
                        {
                            folderLevel = boxNum;
                        }
                        await ReadFolderStructure(folderLevel, 25, null, finalFolder, srcFoldersList[boxNum].ToString(), "",
                            null, null, null, null, srcMboxFiles[boxNum].ToString());
                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[boxNum].ToString() + " : " + ex.Message); }
                }

                string message;


                if (isExporting)
                    message = "MailBox Conversion is complete...\n\n\t   - Conversion METHOD: Outlook\n\n"; // this is post operation display
                else
                    message = "MailBox Conversion is complete...\n\n\t- Conversion METHOD: MailBee\n\n"; // this is post operation message display

                message += "\t- Results are located: " + folderTextBox.Text.Trim();
                try
                {
                    string dirProcesspress = "\n\n\t   S o u r c e - D a t a:\n\n\t" + folderTextBox.Text.Trim();
                    AppendLogLine(dirProcesspress);
                    if (isExporting)
                        AppendLogLine("\n\n\t- Conversion METHOD: Outlook\n");
                    else
                        AppendLogLine("\n\n\t- Conversion METHOD: MailBee\n");
                    dirProcesspress = null;
                }
                catch { }

                string outputFolder = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(message, messageBoxCaption);
                if (useDefaultSettings)
                {
                    message = "Create database entry? Import SQL script...: ";
                    DialogResult popupMessage = TopMostMessageBox.Show(message, messageBoxCaption);
                }

                string outputSource = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (File.Exists(outputSource))
                {
                    Process.Start(@"explorer", outputSource);
                }
                if (Directory.Exists(outputFolder))
                {
                    Process.Start(@"explorer", outputFolder);
                }
                // Force destruction - release heavy data
                previousFolder = null;
                message = null;
                outputFolder = null;
                outputSource = null;

                return;
            }
            catch (System.Exception error)
            {
                System.Windows.Forms.MessageBox.Show(error.Message);
            }
            return;
        }
    }
}
