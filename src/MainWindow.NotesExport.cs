/*
 * Converts the selected mailbox files into Notes databases. It starts a Notes session, builds a
 * template name from the client version, and creates a mail database plus a second database at the
 * same path with DBSuffix added, both from that template. It then passes each source file in turn
 * to ReadFolderStructure. Form fields carry the shared state: notesSession, notesArchive and
 * notesTarget hold the session and databases, errorContext holds a shortened directory of the
 * current file, and isExporting stops the loop between files. Setup failures show a message, call
 * ResetControls and return before any file is read, while a failure on one file is logged and the
 * loop goes on. At the end it drops the Notes references, logs the destination, reports completion
 * and opens the log file and destination folder in Explorer when they exist.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using System.ComponentModel;
using Domino;
using System.Runtime.CompilerServices;
using EseView;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
		/// <summary>
		/// Runs as async void, so no caller can await it or catch its errors, which is why every
		/// phase has its own catch that resets the controls before returning.
		/// </summary>
		private async void ExportToNotesDatabase()
		{
            string strNSFTemplate = "";
            string strTemplateVersion = "";
			string strContactsDatabase = "";
            string strVersion;
            string strNoClientMessage;
            string strMailDatabase;
            NotesDatabase dbTemplate;
            NotesDatabase dbContactsTemplate;
            String strMessage;
            string conversionMessage;
			try	
			{
                try
                {
                    UpdateStatusLabel(-1);
                    notesSession = new NotesSessionClass();
                    // An exception from creating or initializing the session or reading its
                    // version goes to the catch below, which reports that a Notes client is
                    // required.
                    notesSession.Initialize("");
                    strVersion = notesSession.NotesVersion;
                    strVersion = strVersion.Replace(" 32-Bit","");       //   Normalize the version number, strip off the OS type.
                    // The first three characters of the normalized version become the template
                    // version, with slashes and spaces removed; a version starting 9.0.1 gives 9.0
                    // and the template WLMMailConversion9.0.ntf, and a version shorter than three
                    // characters throws here and is reported as a missing client.
                    strTemplateVersion = strVersion.Substring(0, 3);
                    if (strTemplateVersion.Length > 0)
                    {
                        strTemplateVersion = strTemplateVersion.Replace("/", "");
                        strTemplateVersion = strTemplateVersion.Replace(" ", "");
                    }
                    strVersion = null;
                }
                catch
                {
                    strNoClientMessage = "This conversion to NSF (Notes) requires IBM/Lotus Notes or Domino Designer to be " +
                                             "  installed on this machine rather than a Domino Server. " +
                                             "  Please install either client then try again.";

                    TopMostMessageBox.Show(strNoClientMessage, messageBoxCaption, MessageBoxButtons.OK);
                    ResetControls();
                    return;
                }
                dbTemplate = null;
                try
                {
                    // The shared database fields are cleared first, so a failure below leaves them
                    // null rather than holding databases from an earlier run.
                    notesTarget = null;
                    notesArchive = null;
                    // The mail database is created at the path typed in folderTextBox and the
                    // second database at that path plus DBSuffix, which is also kept in
                    // mboxFileName.
                    mboxFileName = folderTextBox.Text + DBSuffix;
                    strMailDatabase = folderTextBox.Text;
                    strNSFTemplate = "WLMMailConversion" + strTemplateVersion + ".ntf";
                    // The empty server name opens the template locally; a missing template or a
                    // failed creation goes to the catch that reports a data directory problem.
                    dbTemplate = notesSession.GetDatabase("", strNSFTemplate, true);
                    //  Create the new database from the template and copy the ACL from the template.
                    notesArchive = dbTemplate.CreateFromTemplate("", strMailDatabase, true, 0);
                    // Each new database gets reader access for one fixed administrator entry right
                    // after it is created.
                    notesArchive.GrantAccess("CN=ConversionAdmin/O=ExampleOrg", ACLLEVEL.ACLLEVEL_READER);
                    dbContactsTemplate = notesSession.GetDatabase("", strNSFTemplate, true);
                    strContactsDatabase = mboxFileName;
                    notesTarget = dbContactsTemplate.CreateFromTemplate("", strContactsDatabase, true, 0);
                    notesTarget.GrantAccess("CN=ConversionAdmin/O=ExampleOrg", ACLLEVEL.ACLLEVEL_READER);
                    strMailDatabase = null;
                    strNSFTemplate = null;
                    dbContactsTemplate = null;
                    strContactsDatabase = null;
                }
                catch
                {
                    strMessage = "We were unable to find the DataDirectory in your Domino Server.\n" +
                                "      This may mean that your Notes Server was not installed onto this computer." +
                                "  You may not have appropriate rights to the Domino Server.  " +
                                "  Please check with your administrator";
                    TopMostMessageBox.Show(strMessage, messageBoxCaption, MessageBoxButtons.OK);
                    ResetControls();
                    return;
                }
            }
			catch(Exception x)
			{
                MessageBox.Show(x.Message);
                ResetControls();
                return;
			}
            //  End of Check NSF
            //   Begin the conversion.
			try
			{
                blNsfURL = true;

                int i;
                int iPos = 0;
                string strTemp = "";
                int iFolderIndex = 0;
                string strPreviousFolder = "";
                // srcMboxFiles and srcFoldersList are parallel lists read with the same index, and
                // each ReadFolderStructure call is awaited, so files are converted one at a time
                // in list order.
                for (i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // isExporting is checked only between files, so a stop request takes
                        // effect after the current file finishes.
                        if (isExporting)
                            break;
                        //   Strip the file extension off to pass on as the file name, the extension
                        //   is appended onto the destination.
                        strTemp = "";
                        // strTemp becomes the file name without its extension and errorContext its
                        // directory, so C:\Mail\Inbox.mbx gives Inbox and C:\Mail; a path with no
                        // backslash leaves strTemp empty and errorContext unchanged.
                        iPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (iPos != -1)
                        {
                            strTemp = srcMboxFiles[i].ToString().Substring(iPos + 1);
                            errorContext = srcMboxFiles[i].ToString().Substring(0, iPos);

                            string tempMbxDir = errorContext;
                            const int MAX_SHOWN_LENGTH = 40;
                            // Long directories are cut to their last 40 characters with four dots
                            // in front, so a 50-character directory is shown as 44 characters.
                            if(tempMbxDir.Length > MAX_SHOWN_LENGTH)
                            {
                                tempMbxDir = tempMbxDir.Remove(0, tempMbxDir.Length - MAX_SHOWN_LENGTH);
                                tempMbxDir = "...." + tempMbxDir;
                            }

                            errorContext = tempMbxDir;
                            iPos = strTemp.LastIndexOf('.');
                            if (iPos != -1)
                                strTemp = strTemp.Substring(0, iPos);
                        }
                        try
                        {
                            //   Entering the conversion routine
                            string strDestFolderName = "";
                            // The destination folder name is the path after the source directory's
                            // parent, minus the file name: with strSourceDirectory C:\Mail\Store
                            // and file C:\Mail\Store\Inbox\a.mbx the cut starts after C:\Mail\ and
                            // gives Store\Inbox, while a file directly in the source directory
                            // gives Store.
                            int iSourceEnd = strSourceDirectory.Length;
                            if (iSourceEnd + 1 < srcMboxFiles[i].ToString().Length)
                            {
                                iSourceEnd = strSourceDirectory.LastIndexOf('\\');
                                if (iSourceEnd + 1 < srcMboxFiles[i].ToString().Length)
                                {
                                    strDestFolderName = srcMboxFiles[i].ToString().Substring(iSourceEnd + 1);
                                    iPos = strDestFolderName.LastIndexOf('\\');
                                    if (iPos != -1)
                                    {
                                        strDestFolderName = strDestFolderName.Substring(0, iPos);
                                    }
                                    else
                                    {
                                        strDestFolderName = "";
                                    }
                                }
                            }
                            else
                            {
                                // A path no longer than the source directory plus one character
                                // falls back to the file name without its extension.
                                strDestFolderName = strTemp;
                            }
                            //   This calls the MBox file loader.
                            string strCurrentFolder = "";
                            // iFolderIndex numbers files within one parent directory, starting at
                            // 1 and restarting at 1 when the directory changes, so A\x, A\y, B\z
                            // get 1, 2, 1; a path with no backslash uses the loop index instead.
                            int iFolderEnd = srcMboxFiles[i].ToString().LastIndexOf('\\');
                            if (iFolderEnd != -1)
                            {
                                strCurrentFolder = srcMboxFiles[i].ToString().Substring(0, iFolderEnd);
                                if (strCurrentFolder == strPreviousFolder || strPreviousFolder.Length == 0)
                                {
                                    iFolderIndex++;
                                }
                                else
                                {
                                    iFolderIndex = 1;
                                }
                                strPreviousFolder = strCurrentFolder;
                            }
                            else
                            {
                                iFolderIndex = i;
                            }

                            // ReadFolderStructure receives the per-directory index, the matching
                            // srcFoldersList entry, the derived destination folder name and the
                            // full source path.
                            await ReadFolderStructure(
                                iFolderIndex,
                                10,
                                null,
                                "",
                                srcFoldersList[i].ToString(),
                                strDestFolderName,
                                null,
                                null,
                                null,
                                null,
                                srcMboxFiles[i].ToString()
                            );

                            strDestFolderName = null;
                            strCurrentFolder = null;
                        }
                        catch (Exception ex)
                        {
                            // The failing file's path and message go to the log, and the empty
                            // catch around each iteration also swallows errors from the path
                            // handling above, so one bad entry never ends the run.
                            AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                        }
                        strTemp = null;
                    }
                    catch { }
                }

                try
                {
                    // The session and database references are dropped once the loop has finished
                    // or stopped.
                    notesTarget = null;
                    notesArchive = null;
                    dbTemplate = null;
                    notesSession = null;
                }
                catch
                { }

                // Both the completion text and the last log line depend on isExporting.
                if (isExporting)
                    conversionMessage = "Conversion Successful. The MBOX File has been converted and the resultant EML " +
                        "files have been placed into";
                else
                    conversionMessage = "Conversion Successful.  The corresponding resultant EML folders and files have " +
                        "been placed into your";

                string strDestination = folderTextBox.Text.Trim();
                conversionMessage = conversionMessage + "\n\n" + "    " + strDestination;

                try
                {
                    string logLine = "Destination: " + folderTextBox.Text.Trim();
                    AppendLogLine(logLine);
                    if (isExporting)
                        AppendLogLine("Conversion ended.");
                    else
                        AppendLogLine("Conversion completed.");
                    logLine = null;
                }
                catch
                { }

                string destinationFolder = string.Empty;
                // destinationFolder keeps the database path up to and including its last
                // backslash, so C:\Out\mail.nsf gives C:\Out\; with no backslash it stays empty,
                // and the Explorer step below is skipped because Directory.Exists is false for an
                // empty string.
                int iLastSeparator = folderTextBox.Text.LastIndexOf('\\');
                if (iLastSeparator != -1)
                {
                    destinationFolder = folderTextBox.Text.Substring(0);
                    destinationFolder = destinationFolder.Remove(iLastSeparator + 1);
                }

                // Controls are reset before the messages are shown, so they are already back in
                // their idle state if a later step throws.
                ResetControls();
				TopMostMessageBox.Show(conversionMessage, messageBoxCaption);
                if (useDefaultSettings)
                {
                    conversionMessage = "You have selected the option to view the results of the conversion process in Lotus Notes.  You " +
                        "can do this either manually using Lotus Notes or the manual way in Outlook by starting Outlook and viewing " +
                        "the Personal Folders directory.  You must first be out of Outlook to view these results in " +
                        "Lotus Notes";
                    TopMostMessageBox.Show(conversionMessage, messageBoxCaption);
                }

                // The log file name comes from the string table by a numeric key, and Explorer
                // opens it only when that file exists.
                string logFile = LogFolder + GoogleServices.StringTable.Get(1781);
                if (File.Exists(logFile))
                    System.Diagnostics.Process.Start("explorer.exe", logFile);

                if (Directory.Exists(destinationFolder))
                    System.Diagnostics.Process.Start("explorer.exe", destinationFolder);

                logFile = null;
				return;
			}
			catch(Exception x)
			{
                // Any other exception during the conversion phase is shown in a plain message box
                // and the form is reset.
                MessageBox.Show(x.Message);
                ResetControls();
                return;
            }
		}
    }
}
