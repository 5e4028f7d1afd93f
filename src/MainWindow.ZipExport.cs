using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;			/* Used to open associated program for a file */

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// This is async void, so callers cannot await it. The outer catch is the only handler for
		/// errors raised after an await.
		/// </summary>
		private async void ExportToZipFile()
		{
			try
			{
				// Define and initialize variable(s)
				int intSourceDirLength = strSourceDirectory.Length;
				string strPreviousDirectory = string.Empty;
				int intFolderIndex = 0;
				for (int intLoop = 0; intLoop < srcMboxFiles.Count; intLoop++)
				{
					try
					{
						// Checked before each file, so setting isExporting stops the loop at the
						// next file.
						if (isExporting) break;

						try
						{
							// With an empty rootPath, the source directory is the path up to the
							// first backslash at or after index 3. "C:\Mail\x.mbox" gives
							// "C:\Mail", and "C:\x.mbox" gives the drive root "C:\". Paths too
							// short to cut are ignored by the empty catch.
							if (rootPath.Length == 0)
							{
								//|>--Without a root path, derive the source directory from the mailbox file itself.
								if (srcMboxFiles[intLoop].ToString().IndexOf("\\", 3) != -1) strSourceDirectory = srcMboxFiles[intLoop].ToString().Substring(0, srcMboxFiles[intLoop].ToString().IndexOf("\\", 3));
								else strSourceDirectory = srcMboxFiles[intLoop].ToString().Substring(0, 3);
								intSourceDirLength = strSourceDirectory.Length;
							}
						}
						catch
						{
						}

						// Define and initialize additional variable(s)
						string strSourceFile = string.Empty;

						//|>--Determine the folder of the mailbox file
						int intPosition = srcMboxFiles[intLoop].ToString().LastIndexOf('\\');
						if (intPosition != -1)
						{
							strSourceFile = srcMboxFiles[intLoop].ToString().Substring(intPosition + 1);
							errorContext = srcMboxFiles[intLoop].ToString().Substring(0, intPosition);
							//|>--Shorten long folder names for display.
							string strMailFolder = errorContext;
							// Keeps the last 40 characters behind ".../". A 50-character folder is
							// shown as 44 characters.
							if (strMailFolder.Length > 40)
							{
								strMailFolder = strMailFolder.Remove(0, strMailFolder.Length - 40);
								strMailFolder = ".../" + strMailFolder;
							}
							errorContext = strMailFolder;

							//|>--Remove file extension
							intPosition = strSourceFile.LastIndexOf('.');
							if (intPosition != -1) strSourceFile = strSourceFile.Substring(0, intPosition);
							strMailFolder = null;
						}

						// Define and initialize additional variable(s)
						string strSourceDir = string.Empty;
						string strTargDirectory = string.Empty;

						//|>--Determine the destination directory
						intPosition = strSourceDirectory.LastIndexOf('\\');
						if (intPosition != -1)
						{
							strSourceDir = strSourceDirectory.Substring(intPosition + 1);
							strTargDirectory = strSourceDir;

							try
							{
								strTargDirectory = folderTextBox.Text + "\\" + strTargDirectory;

								//|>--Create the directory if it does not exist
								if (!Directory.Exists(strTargDirectory)) { System.IO.Directory.CreateDirectory(strTargDirectory); }
							}
							catch
							{
							}
						}
						else
						{
							strTargDirectory = folderTextBox.Text;
						}
						// For a drive root such as "C:\", the length drops to 2 so that the +1
						// skips only the backslash: "C:\A\b.mbox" leaves "A\b.mbox".
						if (intSourceDirLength == 3) intSourceDirLength = 2;
						// Determine indented folders
						if ((intSourceDirLength + 1) < srcMboxFiles[intLoop].ToString().Length)
						{
							string strOutDir = srcMboxFiles[intLoop].ToString().Substring((intSourceDirLength + 1));
							intPosition = strSourceDirectory.LastIndexOf('\\');
							if (intPosition != -1)
							{
								// Creates one target subfolder per directory level below the
								// source directory, mirroring the tree. The file name after the
								// last backslash never becomes a folder.
								while (intPosition != -1)
								{
									intPosition = strOutDir.IndexOf('\\');
									if (intPosition != -1)
									{
										string strSubDirName = strOutDir.Substring(0, intPosition);
										if (!Directory.Exists(strTargDirectory + "\\" + strSubDirName))
										{
											strTargDirectory += "\\" + strSubDirName;
											Directory.CreateDirectory(strTargDirectory);
										}
										else strTargDirectory += "\\" + strSubDirName;
										strOutDir = strOutDir.Remove(0, intPosition + 1);
									}
									else break;
								}
							}
							strOutDir = null;
						}

						string strCurrentDirectory = string.Empty;
						//|>--Determine folder directory and the index of the file within it
						int intSeparatorPosition = srcMboxFiles[intLoop].ToString().LastIndexOf('\\');
						if (intSeparatorPosition != -1)
						{
							strCurrentDirectory = srcMboxFiles[intLoop].ToString().Substring(0, intSeparatorPosition);
							// Numbers files 1, 2, 3 within one directory and restarts at 1 when
							// the directory changes. Paths without a backslash use the 0-based
							// loop index.
							if (strCurrentDirectory == strPreviousDirectory || strPreviousDirectory.Length == 0) intFolderIndex++;
							else intFolderIndex = 1;
							strPreviousDirectory = strCurrentDirectory;
						}
						else intFolderIndex = intLoop;

						// Get the Folders List
						await ReadFolderStructure(intFolderIndex, 13, null, strTargDirectory, srcFoldersList[intLoop].ToString(), "", null, null, null, null, srcMboxFiles[intLoop].ToString());

						// Release Used Resources
						strSourceFile = null;
						strTargDirectory = null;
						strSourceDir = null;
						strCurrentDirectory = null;
					}
					catch (Exception ex)
					{
						// A failing file is logged and the loop goes on with the next one.
						AppendLogLine(srcMboxFiles[intLoop].ToString() + " : " + ex.Message);
					}
				}

				// Compress the entire Output Directory
				bool blnZipped = false;
				try
				{
					// Setup the Output File Name
					DateTime dt = DateTime.Now;
					// hh is the 12-hour clock, so tt is needed to tell AM from PM. Two runs within
					// one second produce the same name.
					string strLNFilename = dt.ToString("MM-dd-yyyy_hh_mm_ss_tt");
					string strLNZipFilename = @"Migration_" + strLNFilename + @".zip";
					string outPathname = folderTextBox.Text + "\\" + strLNZipFilename;

					// Compress the generated directory
					ZipDirectory(folderTextBox.Text, outPathname);
					blnZipped = true;

					// Release Used Resources
					strLNFilename = null;
					strLNZipFilename = null;
					outPathname = null;
				}
				catch (Exception ex)
				{
					AppendLogLine(folderTextBox.Text + " : " + ex.Message);
				}

				// Delete the (uncompressed) output folders once they are in the zip
				try
				{
					string strDirToDelete = folderTextBox.Text + "\\" + "Mail";

					// Write the UTILITY DATA
					ShowClosingStatus(-2);
					// The Mail folder is deleted only when the zip was written, so a failed
					// compression leaves the output on disk.
					if (blnZipped) System.IO.Directory.Delete(strDirToDelete, true);
					strDirToDelete = null;
				}
				catch { }

				// Inform the user that the migration is complete
				string strMsg;
				if (isExporting) strMsg = "Lotus Notes Scan Complete!";
				else strMsg = "Lotus Notes Migration Complete!";

				strMsg = strMsg + "\n\n" + "Target Folder: " + folderTextBox.Text.Trim();
				try
				{
					string strLogLine = "Output Folder: " + folderTextBox.Text.Trim();
					AppendLogLine(strLogLine);
					if (isExporting) AppendLogLine("Lotus Notes Scan Complete!");
					else AppendLogLine("Lotus Notes Migration Complete!");
					strLogLine = null;
				}
				catch
				{
				}

				// Compose a message to the user and display it
				string strOutputFolder = folderTextBox.Text;
				ResetControls();

				// Display the Message Box
				TopMostMessageBox.Show(strMsg, messageBoxCaption);

				// Present an Extended Message
				if (useDefaultSettings)
				{
					strMsg = "Some Emails Encountered Errors during Migration</b>.<p>--> Please consult the Skipped Items list for Item Details</p>";
					TopMostMessageBox.Show(strMsg, messageBoxCaption);
				}

				// Open the Log File
				string strLogFile = LogFolder + @"\MigrationHistory.log";
				// Explorer opens the log with its associated program, and only if the file exists.
				if (File.Exists(strLogFile)) { System.Diagnostics.Process.Start("explorer.exe", strLogFile); }

				// Open the Target Folder in Explorer
				if (Directory.Exists(strOutputFolder)) { System.Diagnostics.Process.Start("explorer.exe", strOutputFolder); }

				// Release Used Resources
				strPreviousDirectory = null;
				strMsg = null;
				strOutputFolder = null;
				strLogFile = null;
			}
			catch (Exception ex)
			{
				// Any error that escapes the per-step handlers ends the export with a plain
				// message box.
				MessageBox.Show(ex.Message);
			}
		}
	}
}
