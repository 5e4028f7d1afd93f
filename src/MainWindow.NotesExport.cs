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
		private async void ExportToNotesDatabase()
		{
            string strNSFTemplate = "";
            string strNSFTemplateTemp = "";
			string strServer = "";
            string strVersion;
            string strConfigNotesDirectory;
            string strConfigOutputDirectoryTemp;
            NotesDatabase dbLookup;
            NotesDatabase dbLookupTemp;
            String strMessage;
            string conversionMessage;
			try	
			{
                try
                {
                    UpdateStatusLabel(-1);
                    notesSession = new NotesSessionClass();
                    notesSession.Initialize("");
                    strVersion = notesSession.NotesVersion;
                    strVersion = strVersion.Replace(" 32-Bit","");       //   Normalize the version number, strip off the OS type.
                    strNSFTemplateTemp = strVersion.Substring(0, 3);
                    if (strNSFTemplateTemp.Length > 0)
                    {
                        strNSFTemplateTemp = strNSFTemplateTemp.Replace("/", "");
                        strNSFTemplateTemp = strNSFTemplateTemp.Replace(" ", "");
                    }
                    strVersion = null;
                }
                catch
                {
                    strConfigNotesDirectory = "This conversion to NSF (Notes) requires IBM/Lotus Notes or Domino Designer to be " +
                                             "  installed on this machine rather than a Domino Server. " +
                                             "  Please install either client then try again.";

                    System.Windows.Forms.DialogResult Resulta = TopMostMessageBox.Show(strConfigNotesDirectory, messageBoxCaption, MessageBoxButtons.OK);
                    ResetControls();
                    return;
                }
                dbLookup = null;
                try
                {
                    notesTarget = null;
                    notesArchive = null;
                    mboxFileName = folderTextBox.Text + DBSuffix;
                    strConfigOutputDirectoryTemp = folderTextBox.Text;
                    strNSFTemplate = "WLMMailConversion" + strNSFTemplateTemp + ".ntf";
                    dbLookup = notesSession.GetDatabase("", strNSFTemplate, true);
                    //  Create the new database from the template and copy the ACL from the template.
                    notesArchive = dbLookup.CreateFromTemplate("", strConfigOutputDirectoryTemp, true, 0);
                    notesArchive.GrantAccess("CN=ConversionAdmin/O=ExampleOrg", ACLLEVEL.ACLLEVEL_READER);
                    dbLookupTemp = notesSession.GetDatabase("", strNSFTemplate, true);
                    strServer = mboxFileName;
                    notesTarget = dbLookupTemp.CreateFromTemplate("", strServer, true, 0);
                    notesTarget.GrantAccess("CN=ConversionAdmin/O=ExampleOrg", ACLLEVEL.ACLLEVEL_READER);
                    strConfigOutputDirectoryTemp = null;
                    strNSFTemplate = null;
                    dbLookupTemp = null;
                    strServer = null;
                }
                catch
                {
                    strMessage = "We were unable to find the DataDirectory in your Domino Server.\n" +
                                "      This may mean that your Notes Server was not installed onto this computer." +
                                "  You may not have appropriate rights to the Domino Server.  " +
                                "  Please check with your administrator";
                    System.Windows.Forms.DialogResult Resulta = TopMostMessageBox.Show(strMessage, messageBoxCaption, MessageBoxButtons.OK);
                    ResetControls();
                    return;
                }
            }
			catch(Exception x)
			{
                System.Windows.Forms.DialogResult Result = MessageBox.Show(x.Message);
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
                int iRankInArchive = 0;
                string strTestRank1 = "";
                for (i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (isExporting)
                            break;
                        //   Strip the file extension off to pass on as the file name, the extension
                        //   is appended onto the destination.
                        strTemp = "";
                        iPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (iPos != -1)
                        {
                            strTemp = srcMboxFiles[i].ToString().Substring(iPos + 1);
                            errorContext = srcMboxFiles[i].ToString().Substring(0, iPos);

                            string tempMbxDir = errorContext;
                            const int MAX_PATH = 40;
                            if(tempMbxDir.Length > MAX_PATH)
                            {
                                tempMbxDir = tempMbxDir.Remove(0, tempMbxDir.Length - MAX_PATH);
                                tempMbxDir = "...." + tempMbxDir;
                            }

                            errorContext = tempMbxDir;
                            iPos = strTemp.ToString().LastIndexOf('.');
                            if (iPos != -1)
                                strTemp = strTemp.ToString().Substring(0, iPos);
                        }
                        try
                        {
                            //   Entering the conversion routine
                            string testStrDestFolderName = "";
                            int testInt = strSourceDirectory.Length;
                            if (testInt + 1 < srcMboxFiles[i].ToString().Length)
                            {
                                testInt = strSourceDirectory.LastIndexOf('\\');
                                if (testInt + 1 < srcMboxFiles[i].ToString().Length)
                                {
                                    testStrDestFolderName = srcMboxFiles[i].ToString().Substring(testInt + 1);
                                    iPos = testStrDestFolderName.LastIndexOf('\\');
                                    if (iPos != -1)
                                    {
                                        testStrDestFolderName = testStrDestFolderName.Substring(0, iPos);
                                    }
                                    else
                                    {
                                        testStrDestFolderName = "";
                                    }
                                }
                            }
                            else
                            {
                                testStrDestFolderName = strTemp;
                            }
                            //   This calls the MBox file loader.
                            string strTestRank3 = "";
                            int iTestRank3 = srcMboxFiles[i].ToString().LastIndexOf('\\');
                            if (iTestRank3 != -1)
                            {
                                strTestRank3 = srcMboxFiles[i].ToString().Substring(0, iTestRank3);
                                if (strTestRank3 == strTestRank1 || strTestRank1.Length == 0)
                                {
                                    iRankInArchive++;
                                }
                                else
                                {
                                    iRankInArchive = 1;
                                }
                                strTestRank1 = strTestRank3;
                            }
                            else
                            {
                                iRankInArchive = i;
                            }

                            await ReadFolderStructure(
                                iRankInArchive,
                                10,
                                null,
                                "",
                                srcFoldersList[i].ToString(),
                                testStrDestFolderName,
                                null,
                                null,
                                null,
                                null,
                                srcMboxFiles[i].ToString()
                            );

                            testStrDestFolderName = null;
                            strTestRank3 = null;
                        }
                        catch (Exception ex)
                        {
                            AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                        }
                        strTemp = null;
                    }
                    catch { }
                }

                try
                {
                    notesTarget = null;
                    notesArchive = null;
                    dbLookup = null;
                    notesSession = null;
                }
                catch
                { }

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
                int iLastSeparator = folderTextBox.Text.LastIndexOf('\\');
                if (iLastSeparator != -1)
                {
                    destinationFolder = folderTextBox.Text.Substring(0);
                    destinationFolder = destinationFolder.Remove(iLastSeparator + 1);
                }

                ResetControls();
				System.Windows.Forms.DialogResult Result = TopMostMessageBox.Show(conversionMessage, messageBoxCaption);
                if (useDefaultSettings)
                {
                    conversionMessage = "You have selected the option to view the results of the conversion process in Lotus Notes.  You " +
                        "can do this either manually using Lotus Notes or the manual way in Outlook by starting Outlook and viewing " +
                        "the Personal Folders directory.  You must first be out of Outlook to view these results in " +
                        "Lotus Notes";
                    Result = TopMostMessageBox.Show(conversionMessage, messageBoxCaption);
                }

                string iniFile = LogFolder + GoogleServices.StringTable.Get(1781);
                if (File.Exists(iniFile))
                    System.Diagnostics.Process.Start("explorer.exe", iniFile);

                if (Directory.Exists(destinationFolder))
                    System.Diagnostics.Process.Start("explorer.exe", destinationFolder);

                iniFile = null;
				return;
			}
			catch(Exception x)
			{
                System.Windows.Forms.DialogResult Result = MessageBox.Show(x.Message);
                ResetControls();
                return;
            }
		}
    }
}
