/*
 * Converts a list of source mailbox files into a tree of MBOX files under the folder typed in
 * folderTextBox, mirroring each file's source folder path. For each entry in srcMboxFiles it works
 * out a source root, builds the matching destination folders, and opens a new MboxrdStorageWriter
 * in the mboxWriter field whenever it creates a folder. It then awaits ReadFolderStructure with
 * the file path, the srcFoldersList entry at the same index and a counter for files in the same
 * folder. The writer stays open across iterations until it is replaced and is disposed once after
 * the loop. Finally the method logs the destination, resets the form, shows a completion message
 * and opens the log and output folder in Explorer.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Aspose.Email.Storage.Mbox;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// srcMboxFiles and srcFoldersList are read with the same index, so srcFoldersList needs at
        /// least as many entries. A failure for one file is logged and the loop goes on to the next
        /// file. Only failures outside the per-file block reach the outer catch, which shows them
        /// in a plain dialog.
        /// </summary>
        private async void ExportToThunderbirdMbox()
        {

             try
            {
                // The loop can overwrite strSourceDirectory and sourceLength for each file, so
                // later files may use a different root.
                int sourceLength = strSourceDirectory.Length;
                string lastFolder = string.Empty;
                // Counts consecutive files that share a parent folder and is passed to
                // ReadFolderStructure.
                int parentFolderCounter = 0;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        int rootSeparatorIndex = 0;
                        try
                        {
                            if (isExporting)
                            {
                                // The root is recomputed from each file only while exporting and
                                // only when no rootPath was set.
                                if (rootPath.Length == 0)
                                {
                                    // The search starts at index 3 to skip a drive prefix. For
                                    // C:\Mail\Inbox.mbx the first backslash after it is at index
                                    // 7, so the root becomes C:\Mail with length 7.
                                    rootSeparatorIndex = srcMboxFiles[i].ToString().IndexOf(@"\", 3);
                                    if (rootSeparatorIndex != -1)
                                    {

                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, rootSeparatorIndex);
                                        sourceLength = strSourceDirectory.Length;

                                    }
                                    else
                                    {
                                        // With no further backslash the root is the
                                        // three-character drive prefix, such as C:\.
                                        strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                                        sourceLength = strSourceDirectory.Length;
                                    }
                                }
                            }
                        }
                        catch
                        {


                        }
                        string sourceFileName = string.Empty;

                        // Splits the path at its last backslash: the part after it, without its
                        // extension, is the file name, and the part before it is kept in
                        // errorContext for error messages.
                        int separatorIndex = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            sourceFileName = srcMboxFiles[i].ToString().Substring(separatorIndex + 1);
                            errorContext = srcMboxFiles[i].ToString().Substring(0, separatorIndex);
                            string shortPath = errorContext;
                            // Keeps only the last 40 characters. A 50-character folder path loses
                            // its first 10 characters and gets a ..\ prefix, giving 43 characters.
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = @"..\" + shortPath;
                            }
                            errorContext = shortPath;

                            separatorIndex = sourceFileName.LastIndexOf('.');
                            if (separatorIndex != -1)
                                sourceFileName = sourceFileName.Substring(0, separatorIndex);
                            shortPath = null;
                        }

                        string mboxFolder = string.Empty;
                        string subFolder = string.Empty;

                        // Start creating destination folder using the last folder of the source location
                        separatorIndex = strSourceDirectory.LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            subFolder = strSourceDirectory.Substring(separatorIndex + 1);
                            mboxFolder = subFolder;

                            try
                            {


                                // Builds the destination folder from the destination text, the
                                // root's last segment and the suffix string from StringTable entry
                                // 3802, ending in a backslash.
                                mboxFolder = folderTextBox.Text + @"\" + mboxFolder + GoogleServices.StringTable.Get(3802) + @"\";

                                // A writer is opened only when this folder is newly created. If
                                // the folder already exists, the current mboxWriter is left as it
                                // is.
                                if (!Directory.Exists(mboxFolder))
                                {
                                    Directory.CreateDirectory(mboxFolder);
                                    exportFilePath = folderTextBox.Text + @"\" + subFolder;
                                    if (!File.Exists(exportFilePath))
                                    {
                                        if (mboxWriter != null)
                                        {
                                            mboxWriter.Dispose();
                                            mboxWriter = null;
                                        }
                                        // Any earlier writer is disposed first, so at most one
                                        // writer is held in the field at a time.
                                        mboxWriter = new MboxrdStorageWriter(exportFilePath, false);
                                    }
                                }
                            }


                            catch (Exception ex)
                            {
                                AppendLogLine(mboxFolder + " : " + ex.Message);
                                // If the folder or writer cannot be created, the error is logged
                                // and this source file is skipped entirely.
                                continue;
                            }
                        }
                        else
                        {
                            // When the root has no backslash, files go straight into the
                            // destination folder.
                            mboxFolder = folderTextBox.Text;
                        }


                        // A drive root such as C:\ already ends in its separator. Lowering the
                        // length to 2 makes Substring(sourceLength + 1) start at index 3, right
                        // after the backslash, so C:\Mail\Inbox.mbx gives Mail\Inbox.mbx instead
                        // of losing the M.
                        if (sourceLength == 3)
                            sourceLength = 2; // Substring down one character to get the new slash to split the \\

                        // The guard keeps Substring from running past the end when the path is no
                        // longer than the root.
                        if (sourceLength + 1 < srcMboxFiles[i].ToString().Length)
                        {
                            string sourceSubFolder = srcMboxFiles[i].ToString().Substring(sourceLength + 1);
                            separatorIndex = strSourceDirectory.LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                // Consumes one leading folder name per pass until only the file
                                // name is left. For A\B\Inbox.mbx, it appends A plus the suffix,
                                // then B plus the suffix, then stops at Inbox.mbx.
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = sourceSubFolder.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        string sourceFolderName = sourceSubFolder.Substring(0, separatorIndex);
                                        if (!Directory.Exists(mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802)))
                                        {
                                            // The MBOX file takes the bare folder name beside its
                                            // suffixed directory, the same pattern used for the
                                            // top-level folder.
                                            string mboxFilePath = mboxFolder + @"\" + sourceFolderName;
                                            mboxFolder = mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802) + @"\";
                                            Directory.CreateDirectory(mboxFolder);
                                            exportFilePath = mboxFilePath;
                                            if (!File.Exists(exportFilePath))
                                            {
                                                if (mboxWriter != null)
                                                {
                                                    mboxWriter.Dispose();
                                                    mboxWriter = null;
                                                }
                                                mboxWriter = new MboxrdStorageWriter(exportFilePath, false);
                                            }
                                            mboxFilePath = null;
                                        }
                                        else
                                            mboxFolder = mboxFolder + @"\" + sourceFolderName + GoogleServices.StringTable.Get(3802);
                                        // Drops the consumed segment and its backslash so the next
                                        // pass sees the next folder name.
                                        sourceSubFolder = sourceSubFolder.Remove(0, separatorIndex + 1);
                                        sourceFolderName = null;
                                    }
                                    else
                                        break;
                                }
                            }
                            sourceSubFolder = null;
                        }

                        string Folder = string.Empty;

                        separatorIndex = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            Folder = srcMboxFiles[i].ToString().Substring(0, separatorIndex);
                            // The counter grows while consecutive files share a parent and
                            // restarts at 1 when the parent changes. For files in A, A, then B,
                            // the values are 1, 2, 1.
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

                        // The call is awaited, so each file finishes before the next iteration
                        // changes strSourceDirectory, mboxFolder or the writer.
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

                        sourceFileName = null;
                        mboxFolder = null;
                        subFolder = null;
                        Folder = null;
                    }
                    catch (Exception ex)
                    {
                        AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                    }
                }

                // Releases the last writer that was opened, after every file has been handled.
                if (mboxWriter != null)
                {
                    mboxWriter.Dispose();
                    mboxWriter = null;
                }

                string message;
                // isExporting chooses which completion text is read from the resources.
                if (isExporting)
                    message = resourceMan.GetString("msgconvertHCLIBM");
                else
                    message = resourceMan.GetString("mbsgconvertemx");

                string destination = folderTextBox.Text.Trim();
                // For provider index 26 the destination goes on its own line after a blank line.
                // For every other provider it follows after a space.
                if (providerIndex == 26)
                    message = message + "\n\n" + destination;
                else
                    message = message + " " + destination;



                // Errors while writing these log lines are caught and ignored, so they cannot
                // block the completion message.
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

                // The destination is read before ResetControls, which runs next and may change the
                // form's controls.
                string outputPath = folderTextBox.Text;
                ResetControls();

                TopMostMessageBox.Show(message, messageBoxCaption);

                // A second message box is shown only when useDefaultSettings is set.
                if (useDefaultSettings)
                {
                    message = resourceMan.GetString("msglaunchDestinationFolder");

                    TopMostMessageBox.Show(message, messageBoxCaption);
                }
                // The HTML log and the output folder are each opened in Explorer only if they
                // exist on disk.
                string sLog = LogFolder + @"\converter_log.html";
                if (File.Exists(sLog))
                {
                    Process.Start(@"explorer.exe", sLog);
                }
                if (Directory.Exists(outputPath))
                {
                    Process.Start(@"explorer.exe", outputPath);
                }

                lastFolder = null;
                message = null;
                destination = null;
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
