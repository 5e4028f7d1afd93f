/*
 * Exports each source mailbox file into a folder tree shaped like a Mac Entourage archive, then
 * packs that tree into a zip and reports the result to the user. It first writes the embedded
 * Archive.mbox and the Finder metadata files, then creates Files\Inbox. For each entry in
 * srcMboxFiles it rebuilds the source subfolder path under Inbox and awaits ReadFolderStructure,
 * which writes the mail. The fields strSourceDirectory, errorContext and isExporting are shared
 * with other members of the form. After the loop the output folder is zipped with Chilkat, deleted
 * once the zip is written, and the folder to open is chosen from the zip result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Aspose.Email;


using Chilkat;

using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Steps run strictly in order: the base files and folders must exist before any mailbox is
        /// converted, and zipping assumes every conversion has finished, so each
        /// ReadFolderStructure call is awaited inside the loop.
        /// </summary>
        private async void ExportToEntourageArchive()
        {
            try
            {
                // Starts from the configured source directory, but it is recalculated per file
                // below whenever rootPath is empty.
                int sourceDirLength = this.strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int folderIndex = 0;

                // check for creation of base directory --------------

                string archiveName = folderTextBox.Text;

                // create the archive mbox file if it does not exist yet
                if (!System.IO.File.Exists(archiveName + @"\Archive.mbox"))
                {
                    // save the archive mbox file for Mac OS X display
                    StreamWriter archiveWriter = new StreamWriter(archiveName + @"\Archive.mbox");

                    // The embedded Archive content is written as text through the StreamWriter,
                    // unlike the Info and PkgInfo blobs below, which are written as raw bytes.
                    archiveWriter.Write(EmbeddedFiles.Archive);

                    archiveWriter.Flush();
                    archiveWriter.Close();

                    // Every file or directory created here is also recorded through WriteOPIM,
                    // tagged with its kind.
                    OpimLogWriter.WriteOPIM(archiveName + @"\Archive.mbox", OPIMType.Text);

                    archiveWriter = null;
                }


                // From here archiveName ends in a backslash, so the joined entry paths below
                // contain a doubled separator.
                archiveName += @"\Files\";

                if (!System.IO.Directory.Exists(archiveName))
                {
                    System.IO.Directory.CreateDirectory(archiveName);
                    OpimLogWriter.WriteOPIM(archiveName, OPIMType.Directory);
                }

                // write the mbox icons to the directory root
                string entryName = archiveName + @"\" + ".DS_Store";
                if (!System.IO.File.Exists(entryName))
                {
                    // The path climbs out of Files with "..", so the bytes land beside
                    // Archive.mbox as Archive.mbox_DS_Store rather than inside Files.
                    FileStream infoStream = new FileStream(archiveName + @"\..\" + "Archive.mbox_DS_Store", FileMode.Create, FileAccess.Write);
                    infoStream.Write(EmbeddedFiles.Info, 0, EmbeddedFiles.Info.Length);
                    infoStream.Close();

                    OpimLogWriter.WriteOPIM(archiveName + @"\..\" + "Archive.mbox_DS_Store", OPIMType.Info);

                    infoStream = null;
                }

                entryName = archiveName + @"\" + @"._.DS_Store";
                if (!System.IO.File.Exists(entryName))
                {
                    // Written to the parent folder in the same way, as .DS_Store_PkgInfo, whenever
                    // Files\._.DS_Store is absent.
                    FileStream pkgInfoStream = new FileStream(archiveName + @"\..\" + ".DS_Store_PkgInfo", FileMode.Create, FileAccess.Write);
                    pkgInfoStream.Write(EmbeddedFiles.PkgInfo, 0, EmbeddedFiles.PkgInfo.Length);
                    pkgInfoStream.Close();

                    OpimLogWriter.WriteOPIM(archiveName + @"\..\" + ".DS_Store_PkgInfo", OPIMType.PkgInfo);

                    pkgInfoStream = null;
                }

                // Rebuilt from the text box so that archiveName points at Files\Inbox; every
                // per-mailbox target folder below hangs off it.
                archiveName = folderTextBox.Text;

                archiveName += @"\Files\Inbox";
                if (!System.IO.Directory.Exists(archiveName))
                {
                    System.IO.Directory.CreateDirectory(archiveName);
                    OpimLogWriter.WriteOPIM(archiveName, OPIMType.Directory);
                }


                for (int mboxIndex = 0; mboxIndex < srcMboxFiles.Count; mboxIndex++)
                {

                    try
                    {

                        // The flag is checked at the top of each pass, so setting it stops the
                        // loop before the next mailbox; the same flag later selects the aborted
                        // message.
                        if (this.isExporting)
                        {
                            break;
                        }

                        // check we don't have huge roaming paths -----------
                        try
                        {
                            if (this.rootPath.Length == 0)
                            {
                                // The search starts at index 3 to skip a drive root such as "C:\";
                                // for "C:\Mail\Inbox.mbx" it finds index 7, giving the root
                                // "C:\Mail".
                                int rootSeparatorIndex = srcMboxFiles[mboxIndex].ToString().IndexOf(@"\", 3);

                                if (rootSeparatorIndex != -1)
                                {
                                    this.strSourceDirectory = srcMboxFiles[mboxIndex].ToString().Substring(0, rootSeparatorIndex);
                                    sourceDirLength = this.strSourceDirectory.Length;
                                }
                                else
                                {

                                    // we have an old style path, create the root path and length
                                    this.strSourceDirectory = srcMboxFiles[mboxIndex].ToString().Substring(0, 3);
                                    // A file sitting directly under a drive root gets a root of
                                    // just its first three characters, for example "C:\"; a
                                    // shorter path makes Substring throw, and the empty catch then
                                    // keeps the previous root.
                                    sourceDirLength = this.strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        // ------------------------------

                        string sourceFileName = string.Empty;

                        // get the mail file name without its extension and its folder
                        int separatorIndex = srcMboxFiles[mboxIndex].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {

                            // The name after the last backslash is kept with its extension cut
                            // off, while errorContext gets the containing folder for use in
                            // messages.
                            sourceFileName = srcMboxFiles[mboxIndex].ToString().Substring(separatorIndex + 1);

                            this.errorContext = srcMboxFiles[mboxIndex].ToString().Substring(0, separatorIndex);

                            // truncate this path name down to make it tidier
                            string shortPath = this.errorContext;
                            if (shortPath.Length > 40)
                            {
                                // Keeps only the last 40 characters: a 55-character folder path
                                // loses its first 15 and is shown as "..." plus the rest.
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = @"..." + shortPath;
                            }
                            this.errorContext = shortPath;

                            separatorIndex = sourceFileName.LastIndexOf('.');
                            if (separatorIndex != -1)
                                sourceFileName = sourceFileName.Substring(0, separatorIndex);
                        }

                        string targetFolder = string.Empty;

                        string sourceFolderName = string.Empty;
                        // create a directory under Files\Inbox named after the last part of the source directory
                        separatorIndex = this.strSourceDirectory.LastIndexOf('\\');
                        // The target becomes Files\Inbox\<last segment of the root>, so "C:\Mail"
                        // yields Inbox\Mail; a failed create is swallowed and the path is still
                        // used.
                        if (separatorIndex != -1)
                        {
                            sourceFolderName = this.strSourceDirectory.Substring(separatorIndex + 1);
                            targetFolder = sourceFolderName;

                            try
                            {
                                targetFolder = archiveName + @"\" + targetFolder;
                                if (!System.IO.Directory.Exists(targetFolder))
                                {
                                    System.IO.Directory.CreateDirectory(targetFolder);
                                    OpimLogWriter.WriteOPIM(targetFolder, OPIMType.Directory);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            targetFolder = archiveName;
                        }


                        // A bare drive root of length 3 is treated as 2 so that
                        // Substring(sourceDirLength + 1) begins right after "C:\"; for "C:\a.mbx"
                        // the remaining path is "a.mbx".
                        if (sourceDirLength == 3)
                            sourceDirLength = 2;

                        // Guards the Substring below; the remaining path is the mailbox path
                        // relative to the root, for example "Sub\Deep\Inbox.mbx".
                        if (sourceDirLength + 1 < srcMboxFiles[mboxIndex].ToString().Length)
                        {
                            string remainingPath = srcMboxFiles[mboxIndex].ToString().Substring(sourceDirLength + 1);
                            separatorIndex = this.strSourceDirectory.LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                while (separatorIndex != -1)
                                {

                                    // Each pass peels one directory segment off the front and
                                    // descends into it under targetFolder, creating it if needed;
                                    // the loop ends when only the file name is left, so
                                    // "Sub\Deep\Inbox.mbx" yields Inbox\Mail\Sub\Deep.
                                    separatorIndex = remainingPath.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        string pathSegment = remainingPath.Substring(0, separatorIndex);
                                        if (!System.IO.Directory.Exists(targetFolder + @"\" + pathSegment))
                                        {
                                            targetFolder += @"\" + pathSegment;
                                            System.IO.Directory.CreateDirectory(targetFolder);
                                            OpimLogWriter.WriteOPIM(targetFolder, OPIMType.Directory);
                                        }
                                        else
                                            targetFolder += @"\" + pathSegment;

                                        remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                                    }
                                    else
                                        break;
                                }
                            }
                        }

                        string currentFolderName = string.Empty;

                        int lastSeparatorIndex = srcMboxFiles[mboxIndex].ToString().LastIndexOf('\\');
                        if (lastSeparatorIndex != -1)
                        {
                            currentFolderName = srcMboxFiles[mboxIndex].ToString().Substring(0, lastSeparatorIndex);

                            // Counts consecutive mailboxes in the same source folder: files A\x,
                            // A\y, B\z get 1, 2, 1, and the empty previousFolder makes the first
                            // file 1.
                            if (currentFolderName == previousFolder || previousFolder.Length == 0)
                            {
                                folderIndex++;
                            }
                            else
                                folderIndex = 1;

                            previousFolder = currentFolderName;
                        }
                        else
                        {
                            // A path with no backslash falls back to the loop position as the
                            // index.
                            folderIndex = mboxIndex;
                        }

                        // Passes the per-folder index, the rebuilt target folder, the matching
                        // srcFoldersList entry and the mailbox path; srcFoldersList must be at
                        // least as long as srcMboxFiles.
                        await this.ReadFolderStructure(folderIndex, 22, null, targetFolder, srcFoldersList[mboxIndex].ToString(), String.Empty, null, null, null, null, srcMboxFiles[mboxIndex].ToString());


                        sourceFileName = null;
                        targetFolder = null;
                        sourceFolderName = null;
                        currentFolderName = null;

                    }
                    catch (Exception ex)
                    {
                        // A failure in one mailbox is logged with its path and the loop moves on
                        // to the next, so a single bad file does not end the export.
                        this.AppendLogLine(srcMboxFiles[mboxIndex].ToString() + " : " + ex.Message);
                        continue;
                    }

                }

                // Set only when files were appended and the zip was then written successfully,
                // because of the &= below.
                bool isCompressed = false;

                // the zip goes beside the output folder, which is deleted once it is in the zip
                string zipPath = this.folderTextBox.Text + @"\..\DominoData.zip";

                try
                {
                    // Status -1 is shown before zipping starts and -2 before the output folder is
                    // deleted.
                    this.ShowClosingStatus(-1);

                    Zip zipArchive = new Zip();
                    // Every later Chilkat call is skipped when unlocking fails, which leaves
                    // isCompressed false.
                    bool isFirstEntry = zipArchive.UnlockComponent("CHILKAT_UNLOCK_CODE");
                    if (isFirstEntry)
                    {
                        isFirstEntry = zipArchive.NewZip(zipPath);
                        if (isFirstEntry)
                        {

                            bool appendRecursive = true;
                            string appendPattern = this.folderTextBox.Text + @"\*.*";

                            // Appends everything under the output folder recursively; the result
                            // is held in isFirstEntry as a plain success flag.
                            isFirstEntry = zipArchive.AppendFiles(appendPattern, appendRecursive);
                            if (isFirstEntry)
                            {

                                isCompressed = true;
                            }

                            appendPattern = null;

                        }

                        // The zip is written and closed even when NewZip or AppendFiles failed,
                        // but the AND keeps isCompressed false in that case.
                        isCompressed &= zipArchive.WriteZipAndClose();

                        // If successful, delete the temp folder.
                        if (isCompressed)
                        {

                            this.ShowClosingStatus(-2);

                            try
                            {
                                // The whole output tree is removed recursively; if that fails, the
                                // catch ignores it and the folder stays behind.
                                System.IO.Directory.Delete(this.folderTextBox.Text, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                    zipArchive = null;
                }
                catch
                {
                    // Any exception from the zip step lands here, and the method still goes on to
                    // report completion.
                    MessageBox.Show("Could not create zip file of output data");
                }


                // empty string to hold the message
                string completionMessage;

                if (this.isExporting)
                    completionMessage = "Migration aborted.\n To roll-back this aborted migration manually delete the:  ";
                else
                    completionMessage = "You can now delete the:  ";

                // The opening quote is added here, and the message ends with the output folder
                // path.
                completionMessage += "\"" + folderTextBox.Text.Trim();


                string exportFolder = string.Empty;

                // we have a zip file, rooted at folderTextBox.Text

                if (isCompressed)
                {
                    int lastBackslashIndex = folderTextBox.Text.LastIndexOf('\\');
                    if (lastBackslashIndex != -1)
                    {
                        // With a zip, the folder to open is the parent, up to and including the
                        // last backslash: "D:\Out\Export" becomes "D:\Out\", where DominoData.zip
                        // sits.
                        exportFolder = folderTextBox.Text.Substring(0);
                        exportFolder = exportFolder.Remove(lastBackslashIndex + 1);
                    }
                }
                else
                {
                    // Without a zip the output folder was not deleted, so it is opened itself.
                    exportFolder = folderTextBox.Text;
                }


                try
                {
                    // The explorer command lines are only appended to the log here; the folders
                    // are actually opened by the Process.Start calls further down.
                    string logLine = @"explorer.exe /select," + exportFolder;
                    this.AppendLogLine(logLine);
                    if (this.isExporting)
                        this.AppendLogLine(@"/root,C:\Users\Default\Desktop");
                    else
                        this.AppendLogLine(@"/root,C:\Users\Default\Desktop /select," + @"C:\Users\Default\Desktop");
                    logLine = null;
                }
                catch
                {
                }


                // Controls are reset before the blocking message boxes, so the form is back in its
                // idle state while the user reads them.
                this.ResetControls();


                TopMostMessageBox.Show(completionMessage, this.messageBoxCaption);


                // The extra notice about the log size appears only when default settings are in
                // use.
                if (this.useDefaultSettings)
                {
                    completionMessage = "Note: The log file for this happens to be quite big.  " +
                                        "The log will be opened using your default Web Browser.";
                    TopMostMessageBox.Show(completionMessage, this.messageBoxCaption);
                }

                // open the log file if it was written
                string logFilePath = this.LogFolder + @"\Notebook.html";
                // Notebook.html is opened only if the log folder actually contains it.
                if (System.IO.File.Exists(logFilePath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", logFilePath);
                }

                // The existence check matters because a successful zip deletes the output folder;
                // in that case exportFolder already points at the parent, which still exists.
                if (System.IO.Directory.Exists(exportFolder))
                {
                    System.Diagnostics.Process.Start("explorer.exe", exportFolder);
                }
            }
            catch (Exception caughtException)
            {
                // Because the method is async void, no task carries exceptions back to a caller,
                // so any failure outside the inner handlers surfaces here as a message box.
                MessageBox.Show(caughtException.Message);
            }
        }
    }
}
