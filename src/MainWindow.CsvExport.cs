/*
 * Exports each source mailbox file in srcMboxFiles, one at a time, into a destination tree under
 * folderTextBox.Text that mirrors the file's source subfolders. For each file it works out the
 * source root, shortens errorContext for display, creates the matching destination folders and
 * gives each file a position number within its parent folder. It then awaits ReadFolderStructure
 * for that file. After the loop it logs a summary, resets the form, shows completion messages and
 * opens the log file and the output folder. Errors on one file are swallowed and the loop goes on
 * to the next.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using MailBee.Mime;
using MailBee.ImapMail;
using System.Resources;
using Domino;
using EseView;
using System.Runtime.CompilerServices;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        public async void ExportToCsvFiles()
        {
            try
            {
                // Length of the source root prefix; the later Substring(basefolderlen + 1) cuts
                // this prefix off each file path.
                int basefolderlen = strSourceDirectory.Length;
                string previousFolder = string.Empty;
                int parentfoldernumberseq = 0;
                int j = 0;
                // Files are handled strictly in order because each ReadFolderStructure call is
                // awaited before j advances.
                while (j < srcMboxFiles.Count)
                {
                    try
                    {
                        // When isExporting is true the loop stops early, and the same flag later
                        // selects the other completion and log messages.
                        if (isExporting == true) break;
                        try
                        {
                            // With no rootPath, the root is taken again from every file: up to the
                            // first string-table 1144 entry found at or after index 3, or else the
                            // first three characters.
                            if (rootPath.Length == 0)
                            {
                                int rootSeparatorIndex = srcMboxFiles[j].ToString().IndexOf(StringTable.Get(1144), 3);
                                if (rootSeparatorIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[j].ToString().Substring(0, rootSeparatorIndex);
                                    basefolderlen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[j].ToString().Substring(0, 3);
                                    basefolderlen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        string sourceFileName = string.Empty;
                        int separatorIndex = srcMboxFiles[j].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            sourceFileName = srcMboxFiles[j].ToString().Substring(separatorIndex + 1);
                            errorContext = srcMboxFiles[j].ToString().Substring(0, separatorIndex);
                            string shortPath = errorContext;
                            // Keeps only the last 40 characters of long paths. For example, a
                            // 50-character folder path loses its first 10 characters and is
                            // prefixed with string-table entry 4265.
                            if (shortPath.Length > 40)
                            {
                                shortPath = shortPath.Remove(0, shortPath.Length - 40);
                                shortPath = StringTable.Get(4265) + shortPath;
                            }
                            errorContext = shortPath;
                            // Removes the extension, so the name is cut at its last dot.
                            separatorIndex = sourceFileName.ToString().LastIndexOf('.');
                            if (separatorIndex != -1) sourceFileName = sourceFileName.ToString().Substring(0, separatorIndex);
                            shortPath = null;
                        }
                        string destfolderpath = string.Empty;
                        string destfoldersubpath = string.Empty;
                        // The destination root is folderTextBox.Text joined with the last segment
                        // of the source root. If the source root has no backslash, the chosen
                        // folder is used as it is.
                        separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            destfoldersubpath = strSourceDirectory.ToString().Substring(separatorIndex + 1);
                            destfolderpath = destfoldersubpath;
                            try
                            {
                                destfolderpath = folderTextBox.Text + StringTable.Get(1144) + destfolderpath;
                                if (!Directory.Exists(destfolderpath))
                                {
                                    Directory.CreateDirectory(destfolderpath);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            destfolderpath = folderTextBox.Text;
                        }
                        // A three-character root is treated as length 2, so the substring below
                        // starts at index 3, right after those characters.
                        if (basefolderlen == 3) basefolderlen = 2;
                        // Rebuilds the file's relative subfolders under the destination. For
                        // example, with root "D:\Mail" (length 7) and file
                        // "D:\Mail\Work\2020\a.mbx", foldername is "Work\2020\a.mbx", and the
                        // folders Work and 2020 are appended and created in turn. The trailing
                        // file name has no backslash after it, so it never becomes a folder.
                        if (basefolderlen + 1 < srcMboxFiles[j].ToString().Length)
                        {
                            string foldername = srcMboxFiles[j].ToString().Substring(basefolderlen + 1);
                            separatorIndex = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                // The first check reuses the index of the root's last backslash.
                                // After that, the loop is driven by the backslashes left in
                                // foldername.
                                while (separatorIndex != -1)
                                {
                                    separatorIndex = foldername.IndexOf('\\');
                                    if (separatorIndex != -1)
                                    {
                                        string pathSegment = foldername.Substring(0, separatorIndex);
                                        if (!Directory.Exists(destfolderpath + StringTable.Get(1144) + pathSegment))
                                        {
                                            destfolderpath = destfolderpath + StringTable.Get(1144) + pathSegment;
                                            Directory.CreateDirectory(destfolderpath);
                                        }
                                        else destfolderpath = destfolderpath + StringTable.Get(1144) + pathSegment;
                                        // Drops the segment just handled and its backslash, so the
                                        // next IndexOf finds the following level.
                                        foldername = foldername.Remove(0, separatorIndex + 1);
                                        pathSegment = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            foldername = null;
                        }
                        // Numbers files within runs of the same parent folder. For example, A\x,
                        // A\y, B\z get 1, 2, 1. The first file gets 1 because previousFolder
                        // starts empty and the counter starts at 0.
                        string rootfolder = string.Empty;
                        int parentSeparatorIndex = srcMboxFiles[j].ToString().LastIndexOf('\\');
                        if (parentSeparatorIndex != -1)
                        {
                            rootfolder = srcMboxFiles[j].ToString().Substring(0, parentSeparatorIndex);
                            if (rootfolder == previousFolder || previousFolder.Length == 0)
                            {
                                parentfoldernumberseq = parentfoldernumberseq + 1;
                            }
                            else parentfoldernumberseq = 1;
                            previousFolder = rootfolder;
                        }
                        else parentfoldernumberseq = j;
                        // srcFoldersList is indexed by the same j, so it must have an entry for
                        // every file. An index error here is caught below and only that file is
                        // skipped.
                        await ReadFolderStructure(parentfoldernumberseq, 18, null, destfolderpath, srcFoldersList[j].ToString(), "", null, null, null, null, srcMboxFiles[j].ToString());
                        sourceFileName = null;
                        destfolderpath = null;
                        destfoldersubpath = null;
                        rootfolder = null;
                    }
                    catch
                    {
                    }
                    // Kept outside the inner try, so a failing file still advances the loop
                    // instead of repeating.
                    j = j + 1;
                }
                string completionMessage;
                if (isExporting == true) completionMessage = StringTable.Get(39848);
                else completionMessage = StringTable.Get(39887);
                completionMessage = completionMessage + StringTable.Get(39973) + folderTextBox.Text.Trim();
                try
                {
                    string exportdetails = StringTable.Get(40040) + folderTextBox.Text.Trim();
                    AppendLogLine(exportdetails);
                    if (isExporting == true) AppendLogLine(StringTable.Get(40079));
                    else AppendLogLine(StringTable.Get(40134));
                    exportdetails = null;
                }
                catch
                {
                }
                // Captured before ResetControls runs, and it is this captured value that is opened
                // at the end.
                string finalfolder = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                if (useDefaultSettings == true)
                {
                    completionMessage = StringTable.Get(40219);
                    TopMostMessageBox.Show(completionMessage, messageBoxCaption);
                }
                // The log file, if present, is opened with string-table entry 40495, and then the
                // output folder is opened the same way.
                string textfilepath = LogFolder + StringTable.Get(1781);
                if (File.Exists(textfilepath))
                {
                    Process.Start(StringTable.Get(40495), textfilepath);
                }
                if (Directory.Exists(finalfolder)) Process.Start(StringTable.Get(40495), finalfolder);
                previousFolder = null;
                completionMessage = null;
                finalfolder = null;
                textfilepath = null;
            }
            catch (Exception ex)
            {
                // Because the method is async void, no caller can observe exceptions, so anything
                // not caught by the inner handlers is shown to the user here.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
