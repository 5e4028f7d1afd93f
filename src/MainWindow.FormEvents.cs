/*
 * Handles the main window's form events and file helpers: saving MAPI attachments under
 * outputRoot, copying source files, finding a Gmail label by name, and closing, help and tree
 * updates. Attachment saving flattens the folder path into one directory name, picks a file name,
 * creates the target directory with a fallback, and writes only files that do not already exist,
 * setting anyAttachmentSaved. Closing is refused while exportThread is alive; otherwise a
 * confirmed cancel deletes the lastMessage directory and kills the process. Most methods swallow
 * every exception.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
		private void SaveAttachments(Aspose.Email.Mapi.MapiMessage msgTemp, string strFolderPath, string strMailBoxPath)
		{
			try
			{
				try
				{
					// Every separator and reserved character becomes '_', so the folder path turns
					// into a single directory name, e.g. "Inbox\Work:2" becomes "Inbox_Work_2".
					if (strFolderPath.Length > 0)
					{
						strFolderPath = strFolderPath.Replace(':', '_');
						strFolderPath = strFolderPath.Replace('*', '_');
						strFolderPath = strFolderPath.Replace('?', '_');
						strFolderPath = strFolderPath.Replace('>', '_');
						strFolderPath = strFolderPath.Replace('<', '_');
						strFolderPath = strFolderPath.Replace('|', '_');
						strFolderPath = strFolderPath.Replace('"', '_');
						strFolderPath = strFolderPath.Replace('\\', '_');
						strFolderPath = strFolderPath.Replace('/', '_');
						strFolderPath = strFolderPath.Replace('\t', '_');
						strFolderPath = strFolderPath.Replace('\n', '_');
					}
				}
				catch
				{
				}
				foreach (Aspose.Email.Mapi.MapiAttachment attachment in msgTemp.Attachments)
				{
					try
					{
						// The name prefers LongFileName, then DisplayName, then FileName; if all
						// are null it stays empty.
						string str2 = string.Empty;
						if (attachment.LongFileName != null)
						{
							str2 = attachment.LongFileName;
						}
						else if (attachment.DisplayName != null)
						{
							str2 = attachment.DisplayName;
						}
						else if (attachment.FileName != null)
						{
							str2 = attachment.FileName;
						}
						// Keeps only the final name segment, so "..\a.txt" becomes "a.txt".
						str2 = Path.GetFileName(str2);
						// Target looks like
						// outputRoot\strMailBoxPath\Attachments&TXTFiles\Inbox_Work_2.
						string str3 = string.Concat(this.outputRoot, "\\", strMailBoxPath, "\\Attachments&TXTFiles\\", strFolderPath);
						try
						{
							if (!Directory.Exists(str3))
							{
								Directory.CreateDirectory(str3);
							}
						}
						catch
						{
							// If the per-folder directory cannot be created, attachments go
							// straight into the shared Attachments&TXTFiles directory.
							str3 = string.Concat(this.outputRoot, "\\", strMailBoxPath, "\\", "Attachments&TXTFiles");
							if (!Directory.Exists(str3))
							{
								Directory.CreateDirectory(str3);
							}
						}
						string str4 = string.Concat(str3, "\\", str2);
						// The trailing separator makes the prefix test match whole directory
						// names, so a sibling folder with a longer name sharing the same prefix is
						// not treated as inside.
						string strBaseFull = Path.GetFullPath(str3).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
						// Attachments whose resolved full path falls outside the target directory
						// are skipped.
						if (!Path.GetFullPath(str4).StartsWith(strBaseFull, StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						// Existing files are never overwritten, so the first attachment with a
						// given name wins.
						if (!File.Exists(str4))
						{
							attachment.Save(str4);
							this.anyAttachmentSaved = true;
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
		}

		private void CopyFileToFolder(string strFolderPath, string strSourcePath)
		{
			try
			{
				string str = string.Concat(this.outputRoot, "\\", strFolderPath);
				if (!Directory.Exists(str))
				{
					Directory.CreateDirectory(str);
				}
				if (Directory.Exists(str))
				{
					string str1 = string.Empty;
					// Takes the text after the last backslash as the file name, e.g. "C:\in\a.eml"
					// gives "a.eml".
					int num = strSourcePath.LastIndexOf('\\');
					if (num != -1)
					{
						str1 = strSourcePath.Substring(num + 1);
					}
					str = string.Concat(str, "\\", str1);
					// Overwrites any file of the same name already in the destination.
					File.Copy(strSourcePath, str, true);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns true and sets strLabelId to the first label whose name matches strFolderPath
		/// case-insensitively; on no match or an API error it returns false and leaves strLabelId
		/// unchanged.
		/// </summary>
		private bool FindGmailLabelId(GmailService service, string strUserMailId, string strFolderPath, ref string strLabelId)
		{
			bool flag = false;
			try
			{
				UsersResource.LabelsResource.ListRequest listRequest = service.Users.Labels.List(strUserMailId);
				ListLabelsResponse listLabelsResponse = listRequest.Execute();
				try
				{
					for (int i = 0; i < listLabelsResponse.Labels.Count; i++)
					{
						try
						{
							// A label with a null name throws here and is skipped by the inner
							// catch.
							if (listLabelsResponse.Labels[i].Name.ToLower() == strFolderPath.ToLower())
							{
								strLabelId = listLabelsResponse.Labels[i].Id;
								flag = true;
								break;
							}
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}
			catch
			{
			}
			return flag;
		}

		private string GetParentPath(string strSource)
		{
			string str;
			int num = strSource.LastIndexOf("\\");
			// "C:\a\b.eml" gives "C:\a"; a path with no backslash is returned whole.
			str = (num == -1 ? strSource : strSource.Substring(0, num));
			return str;
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			string str;
			MessageBoxButtons messageBoxButton;
			try
			{
				try
				{
					if (this.exportThread != null && this.exportThread.IsAlive)
					{
						if (this.exportThread != null)
						{
							// The export thread is paused while the warning box is shown and
							// resumed after it closes.
							this.exportThread.Suspend();
						}
						str = "Importing process is running, Wait till the completion of the process and then try to close the form.";
						messageBoxButton = MessageBoxButtons.OK;
						MessageBox.Show(str, this.messageBoxCaption, messageBoxButton, MessageBoxIcon.Exclamation);
						if (this.exportThread != null)
						{
							this.exportThread.Resume();
						}
						// Cancelling the close keeps the window open while the import runs.
						e.Cancel = true;
						return;
					}
				}
				catch
				{
				}
				string str1 = "Are you sure want to Cancel Import Operation?";
				MessageBoxButtons messageBoxButton1 = MessageBoxButtons.YesNo;
				DialogResult dialog1 = MessageBox.Show(str1, this.messageBoxCaption, messageBoxButton1, MessageBoxIcon.Question);
				if (dialog1 == DialogResult.Yes)
				{
					try
					{
						// Recursively removes the lastMessage directory before the process is
						// ended.
						Directory.Delete(this.lastMessage, true);
					}
					catch
					{
					}
					// Killing the process ends it at once, so no further closing code or cleanup
					// runs.
					Process.GetCurrentProcess().Kill();
				}
				else
				{
					e.Cancel = true;
				}
			}
			catch
			{
			}
		}

		private void OnFormLoad(object sender, EventArgs e)
		{
		}

		private void OnFormShown(object sender, EventArgs e)
		{
		}

		private void OnFormResized(object sender, EventArgs e)
		{
		}

		private void LaunchHelperAndRefresh(object sender, EventArgs e)
		{
			try
			{
				if (File.Exists("WLM_Help_File.exe"))
				{
					// The relative name resolves against the current working directory.
					Process process = Process.Start("WLM_Help_File.exe", this.helperArguments);
					// Blocks the UI thread until the helper exits, then reloads registry settings
					// and resets the form.
					process.WaitForExit();
					bool flag = this.LoadRegistrySettings();
					this.ResetForm();
				}
			}
			catch
			{
			}
		}

		private void OpenHelpDocument(object sender, EventArgs e)
		{
			Process.Start(new ProcessStartInfo("https://www.mailtools.example/wizard-manual/"));
		}

		private void BrowseFiles_Click(object sender, EventArgs e)
		{
			string str;
			try
			{
				DialogResult dialogResult = this.messageFilesDialog.ShowDialog();
				if (!dialogResult.Equals(DialogResult.Cancel))
				{
					this.folderSelected = true;
					// Forward slashes are normalized so the LastIndexOf('\\') below finds the
					// directory part.
					string[] fileNames = Array.ConvertAll(this.messageFilesDialog.FileNames, name => name.Replace('/', '\\'));
					if (fileNames.Length > 0)
					{
						// Only the first selected file's directory is shown in sourcePathBox.
						int num = fileNames[0].ToString().LastIndexOf('\\');
						if (num != -1)
						{
							str = fileNames[0].Substring(0, num);
							this.sourcePathBox.Text = str;
						}
					}
				}
			}
			catch
			{
				this.scanGroup.Visible = false;
			}
		}

		private void StopScan_Click(object sender, EventArgs e)
		{
			string str = "";
			MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
			DialogResult dialog = MessageBox.Show(str, this.messageBoxCaption, messageBoxButton, MessageBoxIcon.Question);
			if (dialog == DialogResult.Yes)
			{
				this.scanStopped = true;
			}
			else
			{
				this.scanStopped = false;
			}
		}

		public void AddTreeNode(TreeNode treeNodes, string strSource, int iImage, int yImage)
		{
			this.elapsedLabel.Text = string.Concat(strSource, " Folder Selected");
			// The first node added becomes the tree's root and is selected; later nodes go under
			// treeNodes, and lastAddedNode always holds the newest one.
			if (this.folderTree.Nodes.Count == 0)
			{
				this.lastAddedNode = this.folderTree.Nodes.Add(strSource, strSource, iImage, yImage);
				this.folderTree.SelectedNode = this.folderTree.Nodes[0];
				this.folderTree.Focus();
				return;
			}
			this.lastAddedNode = treeNodes.Nodes.Add(strSource, strSource, iImage, yImage);
		}
	}
}
