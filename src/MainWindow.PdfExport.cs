/*
 * Converts each file listed in srcMboxFiles by recreating its subfolder layout under the folder
 * typed in folderTextBox and handing the file, its target folder and a running per-folder counter
 * to ReadFolderStructure one at a time. Each file's failure is swallowed so the loop continues.
 * Afterwards it logs a summary, resets the controls, shows one or two message boxes and opens the
 * HTML log and the output folder in Firefox when they exist.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{

    public partial class MainWindow : Form
    {



        private async void ExportToPdfFiles()
        {

            try
            {
                // Holds the length of the source root; the path-mirroring step below cuts this
                // many characters (plus one) off each file path.
                int SourceDirectoryLength = strSourceDirectory.Length;
                string PreviousFolder = string.Empty;
                int FolderDepth = 0;

                for (int FileIndex = 0; FileIndex < srcMboxFiles.Count; FileIndex++)
                {
                    try
                    {
                        try
                        {
                            // Only when exporting with an empty rootPath is the source root
                            // re-derived for every file from that file's own path. Otherwise the
                            // strSourceDirectory field is used unchanged.
                            if (isExporting && rootPath.Length == 0)
                            {
                                // The search starts at index 3 to skip a drive prefix such as
                                // "C:\". For "C:\Mail\Inbox\a.eml" the next backslash is at index
                                // 7, giving the root "C:\Mail". With no further backslash, the
                                // root is the three-character drive "C:\".
                                int MboxMarkerIndex = srcMboxFiles[FileIndex].ToString().IndexOf("\\", 3);
                                if (MboxMarkerIndex != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[FileIndex].ToString().Substring(0, MboxMarkerIndex);
                                    SourceDirectoryLength = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[FileIndex].ToString().Substring(0, 3);
                                    SourceDirectoryLength = strSourceDirectory.Length;
                                }

                            }
                        }
                        catch { }


                        string FileName = string.Empty;
                        int IndexPosition = srcMboxFiles[FileIndex].ToString().LastIndexOf("\\");
                        if (IndexPosition != -1)
                        {
                            FileName = srcMboxFiles[FileIndex].ToString().Substring(IndexPosition + 1);
                            // errorContext receives the file's parent folder, cut to its last 40
                            // characters and prefixed with "...\" when longer.
                            errorContext = srcMboxFiles[FileIndex].ToString().Substring(0, IndexPosition);

                            string TrimmedPath = errorContext;
                            if (TrimmedPath.Length > 40)
                            {
                                TrimmedPath = TrimmedPath.Remove(0, TrimmedPath.Length - 40);
                                TrimmedPath = "...\\" + TrimmedPath;
                            }
                            errorContext = TrimmedPath;

                            IndexPosition = FileName.ToString().LastIndexOf(".");
                            // FileName ends up as the last path segment without its extension.
                            if (IndexPosition != -1) FileName = FileName.ToString().Substring(0, IndexPosition);
                            TrimmedPath = null;
                        }

                        string TargetPath = string.Empty;
                        string SourceDirName = string.Empty;


                        // The output subfolder is named after the last segment of the source root,
                        // so "C:\Mail" maps to "<output>\Mail". Creation errors are ignored and
                        // the path is still used.
                        IndexPosition = strSourceDirectory.ToString().LastIndexOf("\\");
                        if (IndexPosition != -1)
                        {
                            SourceDirName = strSourceDirectory.ToString().Substring(IndexPosition + 1);
                            TargetPath = SourceDirName;

                            try
                            {
                                TargetPath = folderTextBox.Text + "\\" + TargetPath;
                                if (!Directory.Exists(TargetPath))
                                {
                                    Directory.CreateDirectory(TargetPath);
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            TargetPath = folderTextBox.Text;

                        }




                        // A drive-root source such as "C:\" has length 3. Treating it as 2 makes
                        // the cut below start at index 3, right after the backslash, instead of
                        // dropping the first folder character. The changed value persists for
                        // later files.
                        if (SourceDirectoryLength == 3) SourceDirectoryLength = 2;
                        if (SourceDirectoryLength + 1 < srcMboxFiles[FileIndex].ToString().Length)
                        {
                            // RemainingPath is the file path relative to the source root. For root
                            // "C:\Mail" (length 7) and file "C:\Mail\Inbox\2020\a.eml", it is
                            // "Inbox\2020\a.eml".
                            string RemainingPath = srcMboxFiles[FileIndex].ToString().Substring(SourceDirectoryLength + 1);
                            IndexPosition = strSourceDirectory.ToString().LastIndexOf("\\");
                            if (IndexPosition != -1)
                            {
                                // Each segment before a backslash becomes one folder level under
                                // TargetPath and is created if missing. In the example this yields
                                // "<output>\Mail\Inbox\2020". The loop stops when no backslash is
                                // left, so the file name itself is never made a folder.
                                while (IndexPosition != -1)
                                {
                                    IndexPosition = RemainingPath.IndexOf("\\");
                                    if (IndexPosition != -1)
                                    {
                                        string PathSegment = RemainingPath.Substring(0, IndexPosition);
                                        if (!Directory.Exists("" + TargetPath + "\\" + PathSegment + ""))
                                        {
                                            TargetPath = TargetPath + "\\" + PathSegment;
                                            Directory.CreateDirectory(TargetPath);
                                        }
                                        else TargetPath = TargetPath + "\\" + PathSegment;

                                        RemainingPath = RemainingPath.Remove(0, IndexPosition + 1);
                                        PathSegment = null;
                                    }
                                    else break;
                                }

                            }
                            RemainingPath = null;
                        }




                        string ParentFolder = string.Empty;

                        // FolderDepth counts consecutive files sharing the same parent folder,
                        // restarting at 1 when the parent changes. A path without a backslash uses
                        // the loop index instead.
                        int ParentSeparatorIndex = srcMboxFiles[FileIndex].ToString().LastIndexOf('\\');
                        if (ParentSeparatorIndex != -1)
                        {
                            ParentFolder = srcMboxFiles[FileIndex].ToString().Substring(0, ParentSeparatorIndex);
                            if (ParentFolder == PreviousFolder || PreviousFolder.Length == 0)
                            {
                                FolderDepth++;
                            }
                            else FolderDepth = 1;
                            PreviousFolder = ParentFolder;
                        }
                        else FolderDepth = FileIndex;

                        // srcFoldersList is read at the same index as srcMboxFiles. If it is
                        // shorter, the exception is caught below and that file is skipped.
                        await ReadFolderStructure(FolderDepth, 8, null, TargetPath, srcFoldersList[FileIndex].ToString(), "", null, null, null, null, srcMboxFiles[FileIndex].ToString());

                        FileName = null;
                        TargetPath = null;
                        SourceDirName = null;
                        ParentFolder = null;
                    }
                    catch { }

                }

                string Message = string.Empty;
                // The closing message differs only in the source folder kind it names, depending
                // on isExporting. The output folder path is appended after it.
                if (isExporting) Message = "" + "\r\n\r\n" + "To convert the emails of each EML file from " + "\r\n" + "folders to a PDF file, start WLMConverterWizard" + "\r\n" + "with the Button \"Edit\"  -  \"Options\" - \"Setting a custom" + "\r\n" + "name for PDF file\".";
                else Message = "" + "\r\n\r\n" + "To convert the emails of each EML file from " + "\r\n" + "GMAIL_MBOX folders to a PDF file, start WLMConverterWizard" + "\r\n" + "with the Button \"Edit\"  -  \"Options\" - \"Setting a custom" + "\r\n" + "name for PDF file\".";
                Message = Message + "\r\n\r\n" + folderTextBox.Text.Trim();

                try
                {

                    string LogMessage = "Actual PDF files were created from previously saved EML files" + folderTextBox.Text.Trim();

                    AppendLogLine(LogMessage);
                    if (isExporting) AppendLogLine("" + "\r\n");
                    else AppendLogLine("" + "\r\n");

                    LogMessage = null;
                }
                catch { }

                string OutputPath = folderTextBox.Text;
                // The output path is captured before ResetControls, so the later Process.Start
                // opens the folder chosen for this run.
                ResetControls();

                TopMostMessageBox.Show(Message, messageBoxCaption);

                // With default settings a second confirmation box follows the first. Its result is
                // not used.
                if (useDefaultSettings)
                {
                    Message = "Нажмите кнопку OK, чтобы завершить создание PDF-файлов\r\n" + "из ранее сохраненных EML-файлов папок";
                    DialogResult dialogResult_03 = TopMostMessageBox.Show(Message, messageBoxCaption);

                }

                string LogFilePath = LogFolder + "\\" + "localhost_all_Mail_items.html";
                if (File.Exists(LogFilePath))
                {
                    // Firefox is started by executable name, with quoted paths so spaces survive.
                    // This needs firefox.exe to be resolvable; a failure lands in the outer catch.
                    System.Diagnostics.Process.Start("firefox.exe", "\"" + LogFilePath + "\"");
                }

                if (Directory.Exists(OutputPath)) System.Diagnostics.Process.Start("firefox.exe", "\"" + OutputPath + "\"");

                PreviousFolder = null;
                Message = null;
                OutputPath = null;
                LogFilePath = null;

            }
            catch (Exception CaughtException)
            {
                // Because the method is async void, callers cannot observe errors. Anything
                // escaping the per-file handling, including the final dialogs and launches, is
                // reported only through this message box.
                System.Windows.Forms.MessageBox.Show(CaughtException.Message);

            }
        }

    }
}
