/*
 * Exports every file listed in srcMboxFiles into a folder tree under folderTextBox.Text that
 * repeats each file's source subfolders, awaiting ReadFolderStructure once per file in order. When
 * rootPath is empty, it works out the source root from the file path before building target
 * folders. Errors on one file are logged and the loop moves on to the next file. It then logs,
 * shows a summary chosen by isExporting, calls ResetControls, and opens the log file and the
 * output folder if they exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GoogleServices;

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Being async void, any exception that escapes would not reach a caller, so the outer
		/// catch shows it in a message box instead.
		/// </summary>
		private async void ExportToHtmlFiles()
		{
			try
			{
				int rootLength = strSourceDirectory.Length;
				string previousFolder = string.Empty;
				int folderIndex = 0;
				for (int fileIndex = 0; fileIndex < srcMboxFiles.Count; fileIndex++)
				{
					try
					{
						// When isExporting is true the loop stops before handling this file, and
						// the same flag later picks the summary text.
						if (isExporting)
						{
							break;
						}
						try
						{
							// The root is recomputed for every file while rootPath stays empty. If
							// no separator is found, the first three characters are used, such as
							// "C:\". A shorter path throws here, and the empty catch ignores it.
							if (rootPath.Length == 0)
							{
								int rootSeparatorIndex = srcMboxFiles[fileIndex].ToString().IndexOf(StringTable.Get(1144), StringComparison.InvariantCultureIgnoreCase);
								if (rootSeparatorIndex != -1)
								{
									strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, rootSeparatorIndex);
									rootLength = strSourceDirectory.Length;
								}
								else
								{
									strSourceDirectory = srcMboxFiles[fileIndex].ToString().Substring(0, 3);
									rootLength = strSourceDirectory.Length;
								}
							}
						}
						catch
						{
						}

						string fileName = string.Empty;
						int separatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
						if (separatorIndex != -1)
						{
							fileName = srcMboxFiles[fileIndex].ToString().Substring(separatorIndex + 1);
							errorContext = srcMboxFiles[fileIndex].ToString().Substring(0, separatorIndex);
							string shortPath = errorContext;
							// Keeps only the last 40 characters of the folder path, with a prefix
							// from the string table, so errorContext stays short.
							if (shortPath.Length > 40)
							{
								shortPath = shortPath.Remove(0, shortPath.Length - 40);
								shortPath = StringTable.Get(4265) + shortPath;
							}
							errorContext = shortPath;
							separatorIndex = fileName.LastIndexOf('.');
							if (separatorIndex != -1)
							{
								fileName = fileName.Substring(0, separatorIndex);
							}
						}

						string targetFolder = string.Empty;
						string sourceFolderName = string.Empty;
						separatorIndex = strSourceDirectory.LastIndexOf('\\');
						if (separatorIndex != -1)
						{
							sourceFolderName = strSourceDirectory.Substring(separatorIndex + 1);
							targetFolder = sourceFolderName;
							try
							{
								targetFolder = folderTextBox.Text + StringTable.Get(1144) + targetFolder;
								if (!Directory.Exists(targetFolder))
								{
									Directory.CreateDirectory(targetFolder);
								}
							}
							catch (Exception ex)
							{
								AppendLogLine(targetFolder + " : " + ex.Message);
								// If the target folder can't be created, this file is skipped and
								// the loop goes on.
								continue;
							}
						}
						else
						{
							targetFolder = folderTextBox.Text;
						}

						// For a drive root such as "C:\" (length 3) the length becomes 2, so the
						// substring below starts right after the backslash. For "C:\a\b\x.mbx" the
						// remaining path is "a\b\x.mbx".
						if (rootLength == 3)
						{
							rootLength = 2;
						}
						if (rootLength + 1 < srcMboxFiles[fileIndex].ToString().Length)
						{
							string remainingPath = srcMboxFiles[fileIndex].ToString().Substring(rootLength + 1);
							separatorIndex = strSourceDirectory.LastIndexOf('\\');
							if (separatorIndex != -1)
							{
								// Each directory segment before the last backslash is added to
								// targetFolder and created if missing. For "a\b\x.mbx" this adds
								// "a" and then "b", and the loop ends at "x.mbx".
								while (separatorIndex != -1)
								{
									separatorIndex = remainingPath.IndexOf('\\');
									if (separatorIndex == -1)
									{
										break;
									}
									string pathSegment = remainingPath.Substring(0, separatorIndex);
									if (!Directory.Exists(targetFolder + StringTable.Get(1144) + pathSegment))
									{
										targetFolder = targetFolder + StringTable.Get(1144) + pathSegment;
										Directory.CreateDirectory(targetFolder);
									}
									else
									{
										targetFolder = targetFolder + StringTable.Get(1144) + pathSegment;
									}
									remainingPath = remainingPath.Remove(0, separatorIndex + 1);
								}
							}
						}

						string mboxFolder = string.Empty;
						int lastSeparatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
						if (lastSeparatorIndex != -1)
						{
							mboxFolder = srcMboxFiles[fileIndex].ToString().Substring(0, lastSeparatorIndex);
							// Counts files in a row that share a folder. For files in folders A,
							// A, B the index is 1, 2, 1.
							if (mboxFolder == previousFolder || previousFolder.Length == 0)
							{
								folderIndex++;
							}
							else
							{
								folderIndex = 1;
							}
							previousFolder = mboxFolder;
						}
						else
						{
							folderIndex = fileIndex;
						}

						await ReadFolderStructure(folderIndex, 7, null, targetFolder, srcFoldersList[fileIndex].ToString(), "", null, null, null, null, srcMboxFiles[fileIndex].ToString());
					}
					catch (Exception ex)
					{
						AppendLogLine(srcMboxFiles[fileIndex].ToString() + " : " + ex.Message);
					}
				}

				string message;
				if (isExporting)
				{
					message = StringTable.Get(39848);
				}
				else
				{
					message = StringTable.Get(39887);
				}
				message = message + StringTable.Get(39973) + folderTextBox.Text.Trim();

				try
				{
					string logMessage = StringTable.Get(40040) + folderTextBox.Text.Trim();
					AppendLogLine(logMessage);
					if (isExporting)
					{
						AppendLogLine(StringTable.Get(40079));
					}
					else
					{
						AppendLogLine(StringTable.Get(40134));
					}
				}
				catch
				{
				}

				// Read before ResetControls, and this value is the folder opened at the end.
				string destinationFolder = folderTextBox.Text;
				ResetControls();
				TopMostMessageBox.Show(message, messageBoxCaption);
				if (useDefaultSettings)
				{
					message = StringTable.Get(40219);
					TopMostMessageBox.Show(message, messageBoxCaption);
				}

				string logFilePath = LogFolder + StringTable.Get(1781);
				if (File.Exists(logFilePath))
				{
					// Opens the log file and then the destination folder, each only if it exists,
					// using the program name from the string table.
					Process.Start(StringTable.Get(40495), logFilePath);
				}
				if (Directory.Exists(destinationFolder))
				{
					Process.Start(StringTable.Get(40495), destinationFolder);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}
	}
}
