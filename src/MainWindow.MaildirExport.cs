/*
 * Converts each mailbox file listed in srcMboxFiles into a folder tree under the output folder in
 * folderTextBox that mirrors the source directory layout. Each file is then passed to
 * ReadFolderStructure with a nesting counter and its output folder. The files are handled in list
 * order, and the previous file's parent directory is kept to compute that counter. A failure on
 * one file is logged and the next file is tried. Afterwards the conversion method is reported in a
 * message box and the log, the controls are reset, and the log file and output folder are opened
 * in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Runs as async void, so no caller sees its exceptions; the outer catch shows them
        /// instead. It may overwrite the shared field strSourceDirectory and sets errorContext for
        /// each file.
        /// </summary>
        private async void ExportToMaildir()
        {
            int rootLength;
            int boxNum = 0;
            int folderLevel = 0;
            string previousFolder = string.Empty;
            string srcfilename = string.Empty;

            try
            {
                rootLength = strSourceDirectory.Length;
                previousFolder = string.Empty;

                for (boxNum = 0; boxNum < srcMboxFiles.Count; boxNum++)
                {
                    try
                    {
                        // isExporting is checked before each file, so once it is set the loop
                        // stops at the next file and goes on to the completion report.
                        if (isExporting)
                            break;

                        try
                        {
                            if (rootPath.Length == 0)
                            {
                                // With no rootPath, the root is taken from the current file. The
                                // search starts at index 3 to skip a drive prefix, so
                                // C:\Mail\Inbox.mbx gives C:\Mail, and a file in the drive root
                                // gives C:\. Any error here is swallowed and the previous root is
                                // kept.
                                int markerIndex = srcMboxFiles[boxNum].ToString().IndexOf("\\", 3);
                                if (markerIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[boxNum].ToString().Substring(0, markerIndex);
                                    rootLength = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[boxNum].ToString().Substring(0, 3);
                                    rootLength = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch { }

                        srcfilename = string.Empty;
                        int separatorIndex = srcMboxFiles[boxNum].ToString().LastIndexOf("\\");
                        if (separatorIndex != -1)
                        {
                            srcfilename = srcMboxFiles[boxNum].ToString().Substring(separatorIndex + 1);
                            errorContext = srcMboxFiles[boxNum].ToString().Substring(0, separatorIndex);
                            string shortPath = errorContext;
                            // A directory longer than 40 characters keeps only its last 40,
                            // prefixed with c:\.
                            if (shortPath.Length>40)
                            {
                            shortPath = shortPath.Remove(0, shortPath.Length-40);
                            shortPath = "c:\\" + shortPath;
                            }
                            errorContext = shortPath;
                            separatorIndex = srcfilename.ToString().LastIndexOf(".");
                            if (separatorIndex != -1)
                                srcfilename = srcfilename.ToString().Substring(0, separatorIndex);
                        }

                        string finalFolder = string.Empty;
                        string srcDir = string.Empty;
                        // The output base is the last segment of the root under
                        // folderTextBox.Text, for example C:\Mail becomes <output>\Mail. If it
                        // cannot be created, the error is logged and this file is skipped.
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf("\\");
                        if (separatorIndex != -1)
                        {
                            srcDir = strSourceDirectory.ToString().Substring(separatorIndex + 1);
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
                        if (rootLength == 3)
                            rootLength = 2;
                        // A root of length 3, such as C:\, already counts its backslash. Lowering
                        // rootLength to 2 makes the +1 land just after it, as it does for C:\Mail
                        // at length 7.
                        if (rootLength + 1 < srcMboxFiles[boxNum].ToString().Length)
                        {
                            // For the root C:\Mail and the file C:\Mail\Work\Inbox.mbx, this gives
                            // Work\Inbox.mbx.
                            string remainingPath = srcMboxFiles[boxNum].ToString().Substring(rootLength + 1);

                            separatorIndex = strSourceDirectory.ToString().LastIndexOf("\\");
                            if (separatorIndex != -1)
                            {
                                do
                                {
                                    // Each directory segment is appended to finalFolder and
                                    // created if missing, then removed from remainingPath. The
                                    // last segment, the file name, has no backslash and ends the
                                    // loop, so Work\Inbox.mbx leaves finalFolder at
                                    // <output>\Mail\Work.
                                    separatorIndex = remainingPath.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        string pathSegment = remainingPath.Substring(0, separatorIndex);
                                        if (!Directory.Exists(finalFolder + "\\" + pathSegment))
                                        {
                                            finalFolder = finalFolder + "\\" + pathSegment;
                                            Directory.CreateDirectory(finalFolder);
                                        }
                                        else
                                            finalFolder = finalFolder + "\\" + pathSegment;
                                        remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                                    }
                                    else break;          // end occurs
                                } while (separatorIndex > -1);       // loop occurs
                            }
                        }
                        string mailboxFolder = string.Empty;
                        separatorIndex = srcMboxFiles[boxNum].ToString().LastIndexOf("\\");
                        if (separatorIndex != -1)
                        {
                            mailboxFolder = srcMboxFiles[boxNum].ToString().Substring(0, separatorIndex);
                            // folderLevel counts consecutive files in the same parent directory.
                            // The first file and each further file there raise it, and a new
                            // directory restarts it at 1. A path without a backslash uses the list
                            // index instead.
                            if (mailboxFolder == previousFolder || previousFolder.Length == 0)
                            {
                                folderLevel++;
                            }
                            else
                            {
                                folderLevel = 1;
                            }
                            previousFolder = mailboxFolder;
                        }
                        else
                        {
                            folderLevel = boxNum;
                        }
                        // srcFoldersList is read at the same index as srcMboxFiles, so it needs an
                        // entry for every file. Any failure for this file is logged with its path.
                        await ReadFolderStructure(folderLevel, 25, null, finalFolder, srcFoldersList[boxNum].ToString(), "",
                            null, null, null, null, srcMboxFiles[boxNum].ToString());
                    }
                    catch (Exception ex) { AppendLogLine(srcMboxFiles[boxNum].ToString() + " : " + ex.Message); }
                }

                string message;


                // isExporting selects the reported method, Outlook when true and MailBee when
                // false. The same choice is written to the log below.
                if (isExporting)
                    message = "MailBox Conversion is complete...\n\n\t   - Conversion METHOD: Outlook\n\n"; // this is post operation display
                else
                    message = "MailBox Conversion is complete...\n\n\t- Conversion METHOD: MailBee\n\n"; // this is post operation message display

                message += "\t- Results are located: " + folderTextBox.Text.Trim();
                try
                {
                    string logLine = "\n\n\t   S o u r c e - D a t a:\n\n\t" + folderTextBox.Text.Trim();
                    AppendLogLine(logLine);
                    if (isExporting)
                        AppendLogLine("\n\n\t- Conversion METHOD: Outlook\n");
                    else
                        AppendLogLine("\n\n\t- Conversion METHOD: MailBee\n");
                    logLine = null;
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

                // The log file and output folder are opened only if they exist.
                string logFilePath = LogFolder + NCGeneralGlobal.MIGRATION_PROCESS_LOG;
                if (File.Exists(logFilePath))
                {
                    Process.Start(@"explorer", logFilePath);
                }
                if (Directory.Exists(outputFolder))
                {
                    Process.Start(@"explorer", outputFolder);
                }
                // Force destruction - release heavy data
                previousFolder = null;
                message = null;
                outputFolder = null;
                logFilePath = null;

                return;
            }
            catch (System.Exception error)
            {
                // Errors outside the per-file handler, such as those in the completion steps, are
                // shown here.
                System.Windows.Forms.MessageBox.Show(error.Message);
            }
            return;
        }
    }
}
