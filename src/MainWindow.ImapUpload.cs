/*
 * Uploads a list of mbox files to an IMAP mailbox by one of four routes: an API path that opens no
 * connection here, a Chilkat connection, an Aspose client, or a MailBee connection.
 * StartConversionAsync connects once, then for each file in srcMboxFiles derives a target IMAP
 * folder path from where the file sits under strSourceDirectory. It passes that path and the
 * chosen client to ReadFolderStructure. After the loop it closes the connection, writes closing
 * log lines, resets the form controls, shows a summary message and opens results_summary.txt if it
 * exists.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MailBee.ImapMail;

namespace WLMConverterWizard
{
	public partial class MainWindow : System.Windows.Forms.Form
	{

		/// <summary>
		/// Being async void, it cannot be awaited by callers. Every failure is caught in here,
		/// shown in a message box and followed by ResetControls. The route is chosen from
		/// providerIndex, connectionState and the form's check boxes.
		/// </summary>
		private async void StartConversionAsync()
		{
			// Later Substring(sourceRootLength + 1) skips both the root and its separator, giving
			// the path relative to the root.
			int sourceRootLength= strSourceDirectory.Length;

			string strSubDirectory;
			string foldersStructure;
			Chilkat.Imap imap = null;
			Aspose.Email.Clients.Imap.ImapClient imapClient = null;
			MailBee.ImapMail.Imap imapMail = new MailBee.ImapMail.Imap();
			// Stays true unless the Chilkat connect or login fails. When false, each file is
			// skipped in the loop instead of the run being stopped.
			bool chilkatLoggedIn = true;

			try
			{
				// Provider index 15 or 34 with the API box ticked makes no IMAP connection here,
				// and ReadFolderStructure is later called with no client.
				if ((this.providerIndex == 15 || this.providerIndex == 34) && this.gmailApiCheck.Checked)
				{

				} else if (this.alternativeImapCheck.Checked)
				{
					try
					{
						imap = new Chilkat.Imap();
						imap.UnlockComponent("CHILKAT_UNLOCK_CODE");
					} catch
					{
						MessageBoxButtons btnOK = MessageBoxButtons.OK;
						MessageBox.Show("Error when starting Chilkat Component.", messageBoxCaption, btnOK, MessageBoxIcon.Hand);
						return;
					}

					imap.Ssl = true;
					imap.Port = imapPort;
					bool success = imap.Connect(host);
					// A failed connect is recorded the same way as a failed login, so this path
					// shows no error message.
					if (success == true)
					{
						chilkatLoggedIn = imap.Login(imapUserName, imapPassword);
					} else
					{
						chilkatLoggedIn = false;
					}

				} else
				{
					// connectionState 0 selects Aspose, which takes the credentials in its
					// constructor. Any other value selects MailBee, which must connect and log in
					// before use.
					if (this.connectionState == 0)
					{
						imapClient = new Aspose.Email.Clients.Imap.ImapClient(host, imapPort, imapUserName, imapPassword);
						imapClient.Timeout = 400000;
					} else
					{
						try {
							imapMail = new MailBee.ImapMail.Imap();
							bool imapMailResult = imapMail.Connect(host, imapPort);
							if(imapMailResult) {
								imapMailResult = imapMail.Login(imapUserName, imapPassword);
								if(imapMailResult) {
									try {
										// Session logging is turned on only after a successful
										// login and is capped at 5 MB. Failures while setting it
										// up are ignored.
										if (autoSave) {
											imapMail.Log.Enabled = true;
											imapMail.Log.Filename = LogFolder + "\\" + "imap_session.log";
											imapMail.Log.MaxSize = 5 * 1024 * 1024;
										}
									} catch {
									}
								}
							}
							// This covers both a failed connect and a failed login, since
							// imapMailResult holds the last result.
							if(!imapMailResult) {
								MessageBox.Show("Error when connecting to the IMAP server.", messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								ResetControls();
								return;
							}
						} catch (Exception ex) {
							MessageBox.Show(ex.Message);
							ResetControls();
							return;
						}
					}
				}

				// An exception for any file shows its message and returns. The remaining files are
				// then not processed and the connection is not closed.
				for (int index = 0; index < srcMboxFiles.Count; index++)
				{
					try {
						strSubDirectory	= string.Empty;
						foldersStructure= string.Empty;
						int pos;

						if (mergeFoldersCheck.Checked)
						{
							strSubDirectory = string.Empty;
							// errorContext is the file's directory, cut to its last 40 characters
							// with a leading "...\\" when it is longer, for use in error reports.
							pos = srcMboxFiles[index].ToString().LastIndexOf('\\');
							errorContext = srcMboxFiles[index].ToString().Substring(0, pos);

							string shortContext = errorContext;
							if (shortContext.Length > 40)
							{
								shortContext = shortContext.Remove(0, shortContext.Length - 40);
								shortContext = "...\\" + shortContext;
							}
							errorContext = shortContext;
							shortContext = null;

						} else {
							// Without merging, the target starts with folderTextBox plus the last
							// segment of the source root. For source "D:\\Export\\Mail" and folder
							// text "Imported" this gives "Imported\\Mail".
							pos = this.strSourceDirectory.ToString().LastIndexOf('\\');
							if (pos != -1)
							{
								foldersStructure= strSourceDirectory.ToString().Substring(pos+1);

								pos				= srcMboxFiles[index].ToString().LastIndexOf('\\');
								errorContext	= srcMboxFiles[index].ToString().Substring(0, pos);

								string shortContext		= errorContext;
								if (shortContext.Length > 40)
								{
									shortContext			= shortContext.Remove(0, shortContext.Length - 40);
									shortContext			= "...\\" + shortContext;
								}
								errorContext	= shortContext;

								strSubDirectory	= foldersStructure;

								try {
									strSubDirectory = folderTextBox.Text + "\\" + strSubDirectory;
									if (strSubDirectory.Length > 5)
									{
										string lastFive = strSubDirectory.Substring(strSubDirectory.Length - 5, 5);
										// Only a trailing two-backslash-SYS suffix triggers the
										// replace, which then removes every occurrence of that
										// text.
										if (lastFive == "\\\\SYS")
											strSubDirectory = strSubDirectory.Replace("\\\\SYS", "");
										lastFive = null;
									}
								} catch{
								}
								shortContext = null;
							} else
							{
								strSubDirectory	= folderTextBox.Text;
							}

						}

						string strTargetFolder = string.Empty;
						try
						{
							// This is the path relative to the root, e.g.
							// "Acct\\Inbox\\msgs.mbox". With one account and merging, the first
							// segment is dropped. A path too short to cut throws and leaves it
							// empty.
							strTargetFolder	= srcMboxFiles[index].ToString().Substring(sourceRootLength + 1);
							if (accountNames.Count == 1 && mergeFoldersCheck.Checked)
							{
								pos			= strTargetFolder.IndexOf('\\');
								if(pos != -1)
								{
									strTargetFolder	= strTargetFolder.Substring(pos + 1);
								}
							}
						} catch
						{
							strTargetFolder	= string.Empty;
						}
						// Runs only when the source root contains a backslash. Each leading
						// segment except the last (the file name) goes through NormalizeFolderName
						// and is appended. So "Imported\\Mail" with "Acct\\Inbox\\msgs.mbox"
						// becomes "Imported\\Mail\\Acct\\Inbox".
						pos = strSourceDirectory.ToString().LastIndexOf('\\');
						while(pos != -1)
						{
							pos				= strTargetFolder.IndexOf('\\');
							if (pos != -1)
							{
								string folderPart	= strTargetFolder.Substring(0, pos);
								NormalizeFolderName(ref folderPart);
								if (strSubDirectory.Length == 0)
									strSubDirectory += folderPart;
								else
									strSubDirectory		= strSubDirectory +  "\\" + folderPart ;

								strTargetFolder		= strTargetFolder.Remove(0, pos+1);
								folderPart				= null;
							} else {
								break;
							}
						}

						if ((this.providerIndex == 15 || this.providerIndex == 34) && this.gmailApiCheck.Checked)
						{
							strSubDirectory	= strSubDirectory.Replace("\\\\SYS", "");
							await ReadFolderStructure(index, 21, null, strSubDirectory, srcFoldersList[index].ToString(), "", selectedFolder, null, null, null, srcMboxFiles[index].ToString());
							continue;
						} else if (this.alternativeImapCheck.Checked)
						{
							if (chilkatLoggedIn == false)
							{
								continue;
							}
							// When isExporting is set, the loop stops before the next file.
							if (this.isExporting)
								break;
							// The client is stored on the form as well as passed, so code reached
							// through ReadFolderStructure can use it through the field.
							this.chilkatImap= imap;
							strSubDirectory	= strSubDirectory.Replace("\\\\SYS", "");
							await ReadFolderStructure(index, 21, null, strSubDirectory, srcFoldersList[index].ToString(), "", selectedFolder, null, imap, null, srcMboxFiles[index].ToString());
							continue;
						} else {
							if (this.isExporting)
								break;
							if (this.connectionState == 0)
							{
								try
								{
									// Runs for every file. Without merging, the folder named in
									// folderTextBox is created if missing; with merging, that
									// folder is deleted. Errors are ignored.
									if( !mergeFoldersCheck.Checked )
									{
										if( !imapClient.ExistFolder(folderTextBox.Text.ToString()) )
										{
											imapClient.CreateFolder(folderTextBox.Text.ToString());
										}
									} else
									{
										imapClient.DeleteFolder(folderTextBox.Text.ToString());
									}
								} catch
								{
								}
							} else
							{
								try
								{
									if( !mergeFoldersCheck.Checked )
									{
										// DownloadFolders is filtered by the folder name, so an
										// empty result means the folder is absent.
										MailBee.ImapMail.FolderCollection foundFolders = imapMail.DownloadFolders(false, null, folderTextBox.Text.ToString());
										if(foundFolders.Count == 0)
										{
											imapMail.CreateFolder(folderTextBox.Text.ToString());
										}
										foundFolders = null;
									} else
									{
										imapMail.DeleteFolder(folderTextBox.Text.ToString());
									}
								} catch
								{
								}

							}

							// Same pattern as the Chilkat route: the form field and the argument
							// carry the same client.
							this.imapClient = imapClient;
							await ReadFolderStructure(index, 21, null, strSubDirectory, srcFoldersList[index].ToString(), "", selectedFolder, imapClient, null, imapMail, srcMboxFiles[index].ToString());
						}
					
					} catch (Exception ex)
					{
						MessageBox.Show(ex.Message);
						ResetControls();
						return;
					}
					// END per mbox
				}

				// Disconnect and dispose errors are swallowed so the summary still appears.
				if (this.alternativeImapCheck.Checked)
				{
					try {
						imap.Disconnect();
					} catch
					{
					}
				} else
				{
					try {
						if (this.connectionState == 0)
						{
							imapClient.Dispose();
						} else
						{
							imapMail.Disconnect();
						}
					} catch
					{
					}
				}

				string messageText;
				// Both branches produce the same text.
				if (this.isExporting == true)
					messageText	= "Ready ...";
				else
					messageText	= "Ready ...";

				string folder	= folderTextBox.Text.Trim();

				// When merging, the folder name is cleared, so the message carries no folder.
				// Provider indexes not listed add nothing after "Ready ...".
				if( mergeFoldersCheck.Checked )
				{
					folder = string.Empty;
					if(providerIndex == 15) //15==MIGRATE_YAHOO
						messageText = messageText + "Yahoo Mail migration result " + folder;
					else if(providerIndex == 16)
						messageText = messageText + "iCloud Mail migration result " + folder;
					else if(providerIndex == 34)
						messageText = messageText + "Office365 Mail migration result " + folder;
					else if(providerIndex == 35)
						messageText = messageText + "Amazon WorkMail migration result " + folder;
					else if(providerIndex == 36) //MIGRATE_STARTMAIL
						messageText = messageText + "Startmail migration result " + folder;
					else if(providerIndex == 37) //MIGRATE_GMAIL
						messageText = messageText + "Gmail migration result " + folder;
				} else
				{
					if(providerIndex == 15) //15==MIGRATE_YAHOO
						messageText = messageText + "Yahoo Mail migration result: " + folder;
					else if(providerIndex == 16)
						messageText = messageText + "iCloud Mail migration result: " + folder;
					else if(providerIndex == 34)
						messageText = messageText + "Office365 Mail migration result: " + folder;
					else if(providerIndex == 35)//MIGRATE_WORKMAIL
						messageText = messageText + "WorkMail migration result: " + folder;
					else if(providerIndex == 36) //MIGRATE_STARTMAIL
						messageText = messageText + "Startmail migration result: " + folder;
					else if(providerIndex == 37) //MIGRATE_GMAIL
						messageText = messageText + "Gmail migration result: " + folder;
				}


				// The title line and then the end marker are appended to the log. Failures while
				// writing are ignored.
				try
				{
					string strLogFileTitle	= string.Empty;

					if(providerIndex == 15) //MIGRATE_YAHOO
						strLogFileTitle		 = "iCloud Mail migration result - with errors: " + folder;
					else if(providerIndex == 16)
						strLogFileTitle		 = "iCloud Mail migration result - with errors: " + folder;
					else if(providerIndex == 34)
						strLogFileTitle		 = "Office365 Mail migration result - with errors: " + folder;
					else if(providerIndex == 35) //MIGRATE_WORKMAIL
						strLogFileTitle		 = "WorkMail migration result - with errors: " + folder;
					else if(providerIndex == 36) //MIGRATE_STARTMAIL
						strLogFileTitle		 = "Startmail migration result - with errors: " + folder;
					else if(providerIndex == 37) //MIGRATE_GMAIL
						strLogFileTitle		 = "Gmail migration result - with errors: " + folder;

					AppendLogLine(strLogFileTitle);
					if (this.isExporting)
						AppendLogLine("*** End ***");
					else
						AppendLogLine("*** End ***");
					strLogFileTitle = null;
				} catch
				{
				}

				// Controls are reset before any message box is shown.
				ResetControls();

				MainWindow.TopMostMessageBox.Show(messageText, messageBoxCaption);

				if (this.useDefaultSettings == true)
				{
					messageText		= "You can click the OK button yet, as you might like to navigate to the target folders and let the search index work. The summarized results will be opened in your default text editor.";
					MainWindow.TopMostMessageBox.Show(messageText, messageBoxCaption);
				}

				// Opened in Notepad only if the file already exists in LogFolder.
				string resultsSummaryFile = LogFolder + "\\results_summary.txt";
				if (File.Exists(resultsSummaryFile))
				{
					System.Diagnostics.Process.Start("notepad.exe", resultsSummaryFile);
				}

				imap				= null;
				imapClient			= null;
				imapMail			= null;
				messageText			= null;
				folder				= null;
				resultsSummaryFile	= null;
			} catch (Exception ex)
			{
				// Any exception outside the per-file handler, including during setup, ends the run
				// with its message and a control reset.
				System.Windows.Forms.MessageBox.Show(ex.Message);
				ResetControls();
				return;
			}
		}

	}
}
