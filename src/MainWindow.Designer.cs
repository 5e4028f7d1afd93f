using System;
namespace WLMConverterWizard
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
		private void UpdateWizardPage(object sender, System.EventArgs e)
		{
			cancelButton.Text = GoogleServices.StringTable.GetString(792);
			dateToLabel.Visible = false;
			dateToBox.Visible = false;
			dateFromLabel.Visible = false;
			dateFromBox.Visible = false;
			selectionLabel.Visible = false;
			createIndexCheck.Visible = false;
			folderTextBox.Text = "";
			browseButton2.Enabled = true;
			pathLabel.Text = GoogleServices.StringTable.GetString(7526);
			PasswordBox.UseSystemPasswordChar = true;
			attachmentsCheck.Visible = false;
			attachmentsCheck.Checked = false;
			includeCheckBox.Visible = false;
			skipDuplicatesCheck.Visible = false;
			keepHeadersCheck.Visible = false;
			dateFormatCombo2.Visible = false;
			keepHeadersCheck.Enabled = false;
			dateFormatCombo2.Enabled = false;
			subjectLabel.Visible = false;
			dateFormatCombo.Visible = false;
			bodyLabel.Visible = false;
			attachmentLabel.Visible = false;
			attachmentLabel.Text = GoogleServices.StringTable.GetString(5191);
			bodyLabel.Text = GoogleServices.StringTable.GetString(4870);
			mainTabs.TabPages.Remove(pageFilters);
			providerIndex = domainCombo.SelectedIndex;
			if (providerIndex == 0)
			{
				passwordLabel.Visible = true;
				folderTextBox.Visible = true;
				browseButton2.Visible = true;
				serverLabel.Visible = false;
				UserNameBox.Visible = false;
				pathLabel.Visible = false;
				PasswordBox.Visible = false;
				dateToLabel.Visible = false;
				dateFromLabel.Visible = false;
				dateToBox.Visible = false;
				dateFromBox.Visible = false;
				verboseCheck.Checked = false;
				verboseCheck.Enabled = true;
				verboseCheck.Visible = true;
				verboseCheck.Text = GoogleServices.StringTable.GetString(5729);
				accountComboBox.Enabled = false;
				accountComboBox.Visible = false;
				formatLabel.Visible = false;
				//Set initial FILES folder
				folderTextBox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				//Set the dialog box's starting directory to the same as the FILES folder
				saveDialog.InitialDirectory = folderTextBox.Text;
				copyDestination = GoogleServices.StringTable.GetString(3811);
				DateTime now = DateTime.Now;
				string timeStamp = now.ToString(GoogleServices.StringTable.GetString(1810));
				string fileName = baseFileName + GoogleServices.StringTable.GetString(3718) + timeStamp;
				//Set the file name
				saveDialog.FileName = fileName;
				//Set the file filter
				saveDialog.Filter = GoogleServices.StringTable.GetString(13846);
				folderTextBox.Text = folderTextBox.Text + GoogleServices.StringTable.GetString(1144) + fileName + GoogleServices.StringTable.GetString(14287);
				verboseCheck.Enabled = true;
			}
			else
			{
				verboseCheck.Enabled = false;
				verboseCheck.Visible = false;
				keepHeadersCheck.Visible = false;
				dateFormatCombo2.Visible = false;
				keepHeadersCheck.Enabled = false;
				dateFormatCombo2.Enabled = false;
				if ( !(providerIndex != 15 && providerIndex != 16 && providerIndex != 30 && providerIndex != 31 && providerIndex != 32 && providerIndex != 33 && providerIndex != 34 && providerIndex != 35 && providerIndex != 36) || providerIndex == 37)
				{
					if (providerIndex == 15)
					{
						attachmentsCheck.Visible = true;
						attachmentsCheck.Checked = true;
						serverLabel.Text = GoogleServices.StringTable.GetString(14296);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
						if (attachmentsCheck.Checked)
						{
							includeCheckBox.Visible = false;
							pathLabel.Visible = false;
							PasswordBox.Visible = false;
							attachmentLabel.Visible = false;
							bodyLabel.Visible = false;
							modeLabel.Visible = true;
						}
						else
						{
							modeLabel.Visible = false;
							attachmentLabel.Visible = true;
							attachmentLabel.Text = GoogleServices.StringTable.GetString(14345);
							bodyLabel.Visible = true;
							bodyLabel.Text = GoogleServices.StringTable.GetString(14452);
						}
					}
					else if (providerIndex == 16)
					{
						bodyLabel.Visible = true;
						attachmentLabel.Visible = true;
						attachmentLabel.Text = GoogleServices.StringTable.GetString(14922);
						bodyLabel.Text = GoogleServices.StringTable.GetString(14452);
						serverLabel.Text = GoogleServices.StringTable.GetString(15029);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					else if (providerIndex == 30)
					{
						serverLabel.Text = GoogleServices.StringTable.GetString(7409);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					else if (providerIndex == 31)
					{
						pageFilters.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						serverLabel.Text = GoogleServices.StringTable.GetString(15154);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
						createIndexCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(15199);
						if (createIndexCheck.Checked) cancelButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 32)
					{
						pageFilters.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						serverLabel.Text = GoogleServices.StringTable.GetString(15333);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
						createIndexCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(5914);
						if (createIndexCheck.Checked) cancelButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 33)
					{
						pageFilters.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						serverLabel.Text = GoogleServices.StringTable.GetString(15370);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
						createIndexCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(5914);
						if (createIndexCheck.Checked) cancelButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 34)
					{
						attachmentsCheck.Visible = true;
						attachmentsCheck.Checked = true;
						if (attachmentsCheck.Checked)
						{
							includeCheckBox.Visible = false;
							pathLabel.Visible = false;
							PasswordBox.Visible = false;
							attachmentLabel.Visible = false;
							bodyLabel.Visible = false;
							modeLabel.Visible = true;
						}
						else
						{
							modeLabel.Visible = false;
							attachmentLabel.Visible = true;
							attachmentLabel.Text = GoogleServices.StringTable.GetString(15417);
							bodyLabel.Visible = true;
							bodyLabel.Text = GoogleServices.StringTable.GetString(14452);
						}
						serverLabel.Text = GoogleServices.StringTable.GetString(15526);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					else if (providerIndex == 35)
					{
						serverLabel.Text = GoogleServices.StringTable.GetString(15579);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					else if (providerIndex == 36)
					{
						serverLabel.Text = GoogleServices.StringTable.GetString(15624);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					else if (providerIndex == 37)
					{
						serverLabel.Text = GoogleServices.StringTable.GetString(15661);
						skipDuplicatesCheck.Visible = true;
						keepHeadersCheck.Visible = true;
						dateFormatCombo2.Visible = true;
						keepHeadersCheck.Enabled = true;
						if (keepHeadersCheck.Checked) dateFormatCombo2.Enabled = true; else dateFormatCombo2.Enabled = false;
					}
					copyDestination = GoogleServices.StringTable.GetString(3721);
					accountComboBox.Enabled = false;
					accountComboBox.Visible = false;
					formatLabel.Visible = false;
					if (providerIndex != 30 && providerIndex != 31 && providerIndex != 32 && !(providerIndex == 33))
					{
						if (!attachmentsCheck.Checked) includeCheckBox.Visible = true;
					}
					else
					{
						if (!attachmentsCheck.Checked) includeCheckBox.Visible = false;
					}
					passwordLabel.Visible = false;
					folderTextBox.Visible = false;
					browseButton2.Visible = false;
					serverLabel.Visible = true;
					UserNameBox.Visible = true;
					if (providerIndex == 31)
					{
						pathLabel.Visible = false;
						PasswordBox.Visible = false;
					}
					else
					{
						if (!attachmentsCheck.Checked)
						{
							pathLabel.Visible = true;
							PasswordBox.Visible = true;
						}
					}
					DateTime now = DateTime.Now;
					string timeStamp = now.ToString(GoogleServices.StringTable.GetString(1810));
					folderTextBox.Text = timeStamp;
					if (providerIndex == 31)
					{
						createIndexCheck.Enabled = true;
					}
					else if (providerIndex == 32 || providerIndex == 33)
					{
						dateToLabel.Visible = true;
						dateToLabel.Text = GoogleServices.StringTable.GetString(15704);
						dateToBox.Visible = true;
						dateFromLabel.Visible = false;
						dateFromBox.Visible = false;
						createIndexCheck.Enabled = true;
					}
					else if (providerIndex == 37)
					{
						dateToLabel.Visible = true;
						dateToLabel.Text = GoogleServices.StringTable.GetString(15731);
						dateFromLabel.Visible = true;
						dateToBox.Visible = true;
						dateFromBox.Visible = true;
					}
					else
					{
						dateToLabel.Visible = false;
						dateFromLabel.Visible = false;
						dateToBox.Visible = false;
						dateFromBox.Visible = false;
					}
				}
				else if (providerIndex == 23)
				{
					passwordLabel.Visible = true;
					folderTextBox.Visible = true;
					browseButton2.Visible = true;
					serverLabel.Visible = false;
					UserNameBox.Visible = false;
					pathLabel.Visible = false;
					PasswordBox.Visible = false;
					dateToLabel.Visible = false;
					dateFromLabel.Visible = false;
					dateToBox.Visible = false;
					dateFromBox.Visible = false;
					accountComboBox.Enabled = false;
					accountComboBox.Visible = false;
					formatLabel.Visible = false;
					//Set initial FILES folder
					folderTextBox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
					//Set the dialog box's starting directory to the same as the FILES folder
					saveDialog.InitialDirectory = folderTextBox.Text;
					copyDestination = GoogleServices.StringTable.GetString(3811);
					DateTime now = DateTime.Now;
					string timeStamp = now.ToString(GoogleServices.StringTable.GetString(1810));
					string fileName = baseFileName + GoogleServices.StringTable.GetString(3718) + timeStamp;
					//Set the file name
					saveDialog.FileName = fileName;
					//Set the file filter
					saveDialog.Filter = GoogleServices.StringTable.GetString(15762);
					folderTextBox.Text = folderTextBox.Text + GoogleServices.StringTable.GetString(1144) + fileName + GoogleServices.StringTable.GetString(15793);
				}
				else
				{
					accountComboBox.Enabled = true;
					accountComboBox.Visible = true;
					formatLabel.Visible = true;
					passwordLabel.Visible = true;
					folderTextBox.Visible = true;
					browseButton2.Visible = true;
					serverLabel.Visible = false;
					UserNameBox.Visible = false;
					pathLabel.Visible = false;
					PasswordBox.Visible = false;
					dateToLabel.Visible = false;
					dateFromLabel.Visible = false;
					dateToBox.Visible = false;
					dateFromBox.Visible = false;
					if (providerIndex == 26)
					{
						isBusy = false;
						accountComboBox.Enabled = false;
						accountComboBox.Visible = false;
						formatLabel.Visible = false;
						string basePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
						basePath += GoogleServices.StringTable.GetString(15802);
						if (System.IO.Directory.Exists(basePath) == false)
						{
							string messageText = GoogleServices.StringTable.GetString(15845);
							System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
							System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(messageText, messageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Exclamation);
							return;
						}
						string dataFolderName = string.Empty;
						try
						{
							string infoFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
							infoFilePath += GoogleServices.StringTable.GetString(15985);
							using (System.IO.StreamReader reader = new System.IO.StreamReader(infoFilePath))
							{
								reader.ReadLine();
								dataFolderName = reader.ReadLine();
								dataFolderName = dataFolderName.Replace(GoogleServices.StringTable.GetString(16036), "");
							}
						}
						catch { }
						copyDestination = GoogleServices.StringTable.GetString(3721);
						System.IO.DirectoryInfo baseDirectory = new System.IO.DirectoryInfo(basePath);
						string cachePath = string.Empty;
						if (System.IO.Directory.Exists(basePath + GoogleServices.StringTable.GetString(1144) + dataFolderName) && dataFolderName.Length > 0)
						{
							cachePath = basePath + GoogleServices.StringTable.GetString(1144) + dataFolderName;
						}
						else
						{
							foreach (System.IO.DirectoryInfo directory in baseDirectory.EnumerateDirectories())
							{
								if (directory.Name.EndsWith(GoogleServices.StringTable.GetString(16071)))
								{
									cachePath = directory.FullName;
									break;
								}
							}
						}
						if (cachePath.Length > 0)
						{
							isBusy = true;
							cachePath += GoogleServices.StringTable.GetString(16088);
							lastOutputPath = cachePath;
							folderTextBox.Text = lastOutputPath;
						}
						else
						{
							string notFoundText = GoogleServices.StringTable.GetString(16127);
							System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
							System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(notFoundText, messageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Exclamation);
						}
					}
					else if (providerIndex == 27)
					{
						isBusy = false;
						accountComboBox.Enabled = false;
						accountComboBox.Visible = false;
						formatLabel.Visible = false;
						string basePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
						basePath += GoogleServices.StringTable.GetString(16295);
						if (System.IO.Directory.Exists(basePath))
						{
							copyDestination = GoogleServices.StringTable.GetString(3721);
							basePath += GoogleServices.StringTable.GetString(16088);
							if (System.IO.Directory.Exists(basePath))
							{
								isBusy = true;
								lastOutputPath = basePath;
								folderTextBox.Text = lastOutputPath;
							}
						}
					}
					else
					{
						if (providerIndex == 5 || providerIndex == 12 || providerIndex == 13 || providerIndex == 14 || providerIndex == 24 || providerIndex == 26 || providerIndex == 27)
						{
							if (providerIndex == 13)
							{
								subjectLabel.Visible = true;
								dateFormatCombo.Visible = true;
								verboseCheck.Enabled = true;
								verboseCheck.Visible = true;
								verboseCheck.Text = GoogleServices.StringTable.GetString(16304);
							}
							accountComboBox.Enabled = false;
							accountComboBox.Visible = false;
							formatLabel.Visible = false;
						}
						else
						{
							accountComboBox.Enabled = true;
							accountComboBox.Visible = true;
							formatLabel.Visible = true;
						}
						DateTime now = DateTime.Now;
						string timeStamp = now.ToString(GoogleServices.StringTable.GetString(1810));
						string outputPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
						if (providerIndex == 28)
						{
							outputPath = outputPath + GoogleServices.StringTable.GetString(1144) + baseFileName + GoogleServices.StringTable.GetString(16343) + timeStamp + GoogleServices.StringTable.GetString(16348);
						}
						else
						{
							outputPath = outputPath + GoogleServices.StringTable.GetString(1144) + baseFileName + GoogleServices.StringTable.GetString(3718) + timeStamp;
						}
						folderTextBox.Text = outputPath;
						copyDestination = GoogleServices.StringTable.GetString(3721);
					}
				}
			}
		}
	}
}
