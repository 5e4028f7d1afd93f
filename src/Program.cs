/*
 * Main starts the Windows Forms app on an STA thread and runs MainWindow until it closes.
 * ScanSource fills folderTree with what will be scanned. In folder mode it adds a machine-name
 * root, a node for the source directory, subfolder nodes, an async scan and, for the default
 * source, the local app data Locator folder. In file mode it adds one node per file picked in
 * messageFilesDialog. After each folderTree.Invoke add, the code reads lastAddedNode as the new
 * node, so these adds must stay in order.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace WLMConverterWizard
{
	static class Program
	{
		/// <summary>
		/// Windows Forms dialogs and controls need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// This must run before any window is created, or it throws InvalidOperationException.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainWindow());
		}
	}

	public partial class MainWindow : System.Windows.Forms.Form
	{
	//********************************************************
	//** Assign Email file to tree
	//********************************************************
		public async  void ScanSource()
		{
			// As async void, callers cannot await the scan, so errors are logged by the catch
			// below rather than thrown to the caller.
			try
			{
				// Reset so that only a running Locator process found below marks this scan
				// cancelled.
				isCancelled = false;

				if (folderSelected == false)
				{
					//** If the locator is still running, stop here
					if (defaultSourceRadio.Checked == true)
					{
						// GetProcesses or ProcessName can throw; such failures are ignored and the
						// scan goes on.
						try
						{
							Process[] processes = Process.GetProcesses();
							for (int processIndex = 0; processIndex < processes.Length; processIndex++)
							{
								Process currentProcess = processes[processIndex];
								String processName = currentProcess.ProcessName.ToLower();
								// Names are lowercased first, so a process named "Locator.User"
								// matches this check.
								if (processName.Contains("locator.user"))
								{
									isCancelled = true;

									string caption = "A copy of [Locator.User.Exe] is already running and you have already" + 
											                    "\n[check in] the option to only use the Outlook mail application.\n" +
											                    "[Locator.User.exe] can only be run 1 instance at a time.\n" +
											                    "To properly continue, you must first close the [Locator.User.Exe].\n" +
											                    "It looks like the process is still running.";

									var buttons = MessageBoxButtons.OK;
									MessageBox.Show(caption, messageBoxCaption, buttons, MessageBoxIcon.Question);

									// The return comes before any node is added, so the tree only
									// shows what it held before.
									ExpandTreeView();
									return;
								}
							}
							processes = null;
						}
						catch (Exception ex)
						{
						}
					}

					// A null parent puts the machine-name node at the top with image 0.
					folderTree.Invoke(new Add(this.AddTreeNode), null, Environment.MachineName, 0, 0);
					TreeNode currentNode = lastAddedNode;

					string fileSummary = string.Empty;

					try
					{
						// Only top-level files are counted, so 12 files gives "C:\Mail Files: 12
						// (CSV)". If GetFiles throws, the bare path is used.
						string[] directoryFiles = Directory.GetFiles(strSourceDirectory, "*", SearchOption.TopDirectoryOnly);
						fileSummary = strSourceDirectory + " Files: " + directoryFiles.Length + " (CSV)";
						directoryFiles = null;
					}
					catch
					{
						fileSummary = strSourceDirectory;
					}

					folderTree.Invoke(new Add(this.AddTreeNode), currentNode, fileSummary, 6, 6);

					currentNode = lastAddedNode;
					// The Tag keeps the real path, since the node text may carry the file count.
					currentNode.Tag = strSourceDirectory;
					AddDirectoryNodes(sourcePathBox.Text, currentNode);

					// The scan is awaited so that the app data scan and ExpandTreeView run only
					// after it ends.
					await ScanDirectoryAsync(sourcePathBox.Text, currentNode);

					// Still need to scan the temp directories
					if (defaultSourceRadio.Checked == true)
					{
						string appDataPath = System.Environment
									  .GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
						appDataPath = appDataPath + "\\Microsoft\\Locator";

						if (Directory.Exists(appDataPath) == true)
						{
							await ScanDirectoryAsync(appDataPath, currentNode);
						}
						appDataPath = null;
					}

					ExpandTreeView();
					currentNode = null;
					fileSummary = null;
				}
				else
				{
					//** Single File
					string currentFile = string.Empty;
					// Forward slashes become backslashes so the LastIndexOf('\\') searches below
					// find the separator.
					string[] items = Array.ConvertAll(messageFilesDialog.FileNames, name => name.Replace('/', '\\'));
					int count = items.Length;

					if (items.Length >= 1)
					{
						string fileFolder = string.Empty;
						int index = items[0].ToString().LastIndexOf('\\');
						if (index != -1)
						{
							fileFolder = items[0].ToString().Substring(0, (index + 1));
							// The parent node is labelled with the first file's folder, without
							// the trailing backslash.
							strSourceDirectory = items[0].ToString().Substring(0, index);

							// Process = <name>
							folderTree.Invoke(new Add(this.AddTreeNode), null, Environment.MachineName, 0, 0);
							TreeNode fileParentNode = lastAddedNode;

							// Path = [name]
							folderTree.Invoke(new Add(this.AddTreeNode), fileParentNode, strSourceDirectory, 6, 6);
							fileParentNode = lastAddedNode;
							fileParentNode.Tag = strSourceDirectory;

							// Only allow the Wizard to convert 25 or less files at a time
							if (useDefaultSettings == true)
							{
								// With default settings, 40 picked files give 25 nodes. Otherwise
								// every picked file is added.
								if (count >= 25)
									count = 25;
							}

							// Here depth is just the index into items.
							for (int depth = 0; depth < count; depth++)
							{
								currentFile = items[depth];

								string fileName = string.Empty;
								int nameSeparatorIndex = currentFile.ToString().LastIndexOf('\\');
								// A path with no backslash leaves fileName empty.
								if (nameSeparatorIndex != -1)
									fileName = currentFile.ToString().Substring(nameSeparatorIndex + 1);

								// See if the file contains OVR extension. We do not want to display it.
								if (fileName.Length > 8)
								{
									// "box.ovr.ost" has length 11, its last 8 characters match, so
									// it shows as "box". A name of exactly 8 characters is kept as
									// is.
									string extension = fileName.Substring(fileName.Length - 8, 8);
									if (extension == ".ovr.ost")
										fileName = fileName.Replace(".ovr.ost", "");
								}

								TreeNode childNode = null;
								// Both sides are lowercased, so the match ignores case. This name
								// gets a folder node tagged with the directory plus "\Work" and
								// one child.
								if (fileName.ToLower() == "Bad_System_Archive.ost".ToLower())
								{
									folderTree.Invoke(new Add(this.AddTreeNode), fileParentNode, fileName, 3, 3);
									childNode = lastAddedNode;
									childNode.Tag = strSourceDirectory + "\\Work";
									folderTree.Invoke(new Add(this.AddTreeNode), childNode, "Exilic_Bad_Person", 3, 3);
									childNode = lastAddedNode;
									childNode.Tag = currentFile + "\\Work" + "_Archive.ost";
								}
								else if (fileName.ToLower() == "ceased_to_look_Locator_mBox.ost".ToLower())
								{
									folderTree.Invoke(new Add(this.AddTreeNode), fileParentNode, fileName, 2, 2);
									childNode = lastAddedNode;
									childNode.Tag = strSourceDirectory + "\\Work";
									folderTree.Invoke(new Add(this.AddTreeNode), childNode, "Locator_mBox.ost", 2, 2);
									childNode = lastAddedNode;
									childNode.Tag = currentFile + "\\Work" + "_Locator_mBox.ost";
								}
								else
								{
									// Other files get image 19 and their full path as Tag.
									folderTree.Invoke(new Add(this.AddTreeNode), fileParentNode, fileName, 19, 19);
									childNode = lastAddedNode;
									childNode.Tag = currentFile;
								}
							}
							fileParentNode = null;
						}

						messageFilesDialog.FileName = items[0];

						// sourceLocation takes the first picked file.
						sourceLocation = messageFilesDialog.FileName;
						ExpandTreeView();
						fileFolder = null;
					}
					currentFile = null;
					items = null;
				}
			}
			catch (Exception error)
			{
				// Errors are logged with the source directory so that the entry shows which scan
				// failed.
				AppendLogLine(strSourceDirectory + " : " + error.Message);
			}
		}
	}
}
