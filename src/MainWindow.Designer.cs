using System;
namespace WLMConverterWizard
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
		private void UpdateWizardPage(object sender, System.EventArgs e)
		{
			convertButton.Text = GoogleServices.StringTable.GetString(792);
			hostLabel.Visible = false;
			hostBox.Visible = false;
			portLabel.Visible = false;
			portBox.Visible = false;
			selectionLabel.Visible = false;
			adminAccountCheck.Visible = false;
			folderTextBox.Text = "";
			destinationBrowseButton.Enabled = true;
			pathLabel.Text = GoogleServices.StringTable.GetString(7526);
			PasswordBox.UseSystemPasswordChar = true;
			gmailApiCheck.Visible = false;
			gmailApiCheck.Checked = false;
			alternativeImapCheck.Visible = false;
			mergeFoldersCheck.Visible = false;
			translateFoldersCheck.Visible = false;
			folderLanguageCombo.Visible = false;
			translateFoldersCheck.Enabled = false;
			folderLanguageCombo.Enabled = false;
			dateFormatLabel.Visible = false;
			dateFormatCombo.Visible = false;
			bodyLabel.Visible = false;
			attachmentLabel.Visible = false;
			attachmentLabel.Text = GoogleServices.StringTable.GetString(5191);
			bodyLabel.Text = GoogleServices.StringTable.GetString(4870);
			mainTabs.TabPages.Remove(pageMapping);
			providerIndex = providerCombo.SelectedIndex;
			if (providerIndex == 0)
			{
				destinationPathLabel.Visible = true;
				folderTextBox.Visible = true;
				destinationBrowseButton.Visible = true;
				userNameLabel.Visible = false;
				UserNameBox.Visible = false;
				pathLabel.Visible = false;
				PasswordBox.Visible = false;
				hostLabel.Visible = false;
				portLabel.Visible = false;
				hostBox.Visible = false;
				portBox.Visible = false;
				onePerAccountCheck.Checked = false;
				onePerAccountCheck.Enabled = true;
				onePerAccountCheck.Visible = true;
				onePerAccountCheck.Text = GoogleServices.StringTable.GetString(5729);
				fileNamingCombo.Enabled = false;
				fileNamingCombo.Visible = false;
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
				onePerAccountCheck.Enabled = true;
			}
			else
			{
				onePerAccountCheck.Enabled = false;
				onePerAccountCheck.Visible = false;
				translateFoldersCheck.Visible = false;
				folderLanguageCombo.Visible = false;
				translateFoldersCheck.Enabled = false;
				folderLanguageCombo.Enabled = false;
				if ( !(providerIndex != 15 && providerIndex != 16 && providerIndex != 30 && providerIndex != 31 && providerIndex != 32 && providerIndex != 33 && providerIndex != 34 && providerIndex != 35 && providerIndex != 36) || providerIndex == 37)
				{
					if (providerIndex == 15)
					{
						gmailApiCheck.Visible = true;
						gmailApiCheck.Checked = true;
						userNameLabel.Text = GoogleServices.StringTable.GetString(14296);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
						if (gmailApiCheck.Checked)
						{
							alternativeImapCheck.Visible = false;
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
						userNameLabel.Text = GoogleServices.StringTable.GetString(15029);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					else if (providerIndex == 30)
					{
						userNameLabel.Text = GoogleServices.StringTable.GetString(7409);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					else if (providerIndex == 31)
					{
						pageMapping.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						userNameLabel.Text = GoogleServices.StringTable.GetString(15154);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
						adminAccountCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(15199);
						if (adminAccountCheck.Checked) convertButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 32)
					{
						pageMapping.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						userNameLabel.Text = GoogleServices.StringTable.GetString(15333);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
						adminAccountCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(5914);
						if (adminAccountCheck.Checked) convertButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 33)
					{
						pageMapping.Text = GoogleServices.StringTable.GetString(15074);
						folderGroup.Text = GoogleServices.StringTable.GetString(15105);
						userNameLabel.Text = GoogleServices.StringTable.GetString(15370);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
						adminAccountCheck.Visible = true;
						selectionLabel.Visible = true;
						selectionLabel.Text = GoogleServices.StringTable.GetString(5914);
						if (adminAccountCheck.Checked) convertButton.Text = GoogleServices.StringTable.GetString(853);
					}
					else if (providerIndex == 34)
					{
						gmailApiCheck.Visible = true;
						gmailApiCheck.Checked = true;
						if (gmailApiCheck.Checked)
						{
							alternativeImapCheck.Visible = false;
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
						userNameLabel.Text = GoogleServices.StringTable.GetString(15526);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					else if (providerIndex == 35)
					{
						userNameLabel.Text = GoogleServices.StringTable.GetString(15579);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					else if (providerIndex == 36)
					{
						userNameLabel.Text = GoogleServices.StringTable.GetString(15624);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					else if (providerIndex == 37)
					{
						userNameLabel.Text = GoogleServices.StringTable.GetString(15661);
						mergeFoldersCheck.Visible = true;
						translateFoldersCheck.Visible = true;
						folderLanguageCombo.Visible = true;
						translateFoldersCheck.Enabled = true;
						if (translateFoldersCheck.Checked) folderLanguageCombo.Enabled = true; else folderLanguageCombo.Enabled = false;
					}
					copyDestination = GoogleServices.StringTable.GetString(3721);
					fileNamingCombo.Enabled = false;
					fileNamingCombo.Visible = false;
					formatLabel.Visible = false;
					if (providerIndex != 30 && providerIndex != 31 && providerIndex != 32 && !(providerIndex == 33))
					{
						if (!gmailApiCheck.Checked) alternativeImapCheck.Visible = true;
					}
					else
					{
						if (!gmailApiCheck.Checked) alternativeImapCheck.Visible = false;
					}
					destinationPathLabel.Visible = false;
					folderTextBox.Visible = false;
					destinationBrowseButton.Visible = false;
					userNameLabel.Visible = true;
					UserNameBox.Visible = true;
					if (providerIndex == 31)
					{
						pathLabel.Visible = false;
						PasswordBox.Visible = false;
					}
					else
					{
						if (!gmailApiCheck.Checked)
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
						adminAccountCheck.Enabled = true;
					}
					else if (providerIndex == 32 || providerIndex == 33)
					{
						hostLabel.Visible = true;
						hostLabel.Text = GoogleServices.StringTable.GetString(15704);
						hostBox.Visible = true;
						portLabel.Visible = false;
						portBox.Visible = false;
						adminAccountCheck.Enabled = true;
					}
					else if (providerIndex == 37)
					{
						hostLabel.Visible = true;
						hostLabel.Text = GoogleServices.StringTable.GetString(15731);
						portLabel.Visible = true;
						hostBox.Visible = true;
						portBox.Visible = true;
					}
					else
					{
						hostLabel.Visible = false;
						portLabel.Visible = false;
						hostBox.Visible = false;
						portBox.Visible = false;
					}
				}
				else if (providerIndex == 23)
				{
					destinationPathLabel.Visible = true;
					folderTextBox.Visible = true;
					destinationBrowseButton.Visible = true;
					userNameLabel.Visible = false;
					UserNameBox.Visible = false;
					pathLabel.Visible = false;
					PasswordBox.Visible = false;
					hostLabel.Visible = false;
					portLabel.Visible = false;
					hostBox.Visible = false;
					portBox.Visible = false;
					fileNamingCombo.Enabled = false;
					fileNamingCombo.Visible = false;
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
					fileNamingCombo.Enabled = true;
					fileNamingCombo.Visible = true;
					formatLabel.Visible = true;
					destinationPathLabel.Visible = true;
					folderTextBox.Visible = true;
					destinationBrowseButton.Visible = true;
					userNameLabel.Visible = false;
					UserNameBox.Visible = false;
					pathLabel.Visible = false;
					PasswordBox.Visible = false;
					hostLabel.Visible = false;
					portLabel.Visible = false;
					hostBox.Visible = false;
					portBox.Visible = false;
					if (providerIndex == 26)
					{
						isBusy = false;
						fileNamingCombo.Enabled = false;
						fileNamingCombo.Visible = false;
						formatLabel.Visible = false;
						string basePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
						basePath += GoogleServices.StringTable.GetString(15802);
						if (System.IO.Directory.Exists(basePath) == false)
						{
							string messageText = GoogleServices.StringTable.GetString(15845);
							System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
							System.Windows.Forms.MessageBox.Show(messageText, messageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Exclamation);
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
								dataFolderName = reader.ReadLine() ?? string.Empty;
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
							System.Windows.Forms.MessageBox.Show(notFoundText, messageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Exclamation);
						}
					}
					else if (providerIndex == 27)
					{
						isBusy = false;
						fileNamingCombo.Enabled = false;
						fileNamingCombo.Visible = false;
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
								dateFormatLabel.Visible = true;
								dateFormatCombo.Visible = true;
								onePerAccountCheck.Enabled = true;
								onePerAccountCheck.Visible = true;
								onePerAccountCheck.Text = GoogleServices.StringTable.GetString(16304);
							}
							fileNamingCombo.Enabled = false;
							fileNamingCombo.Visible = false;
							formatLabel.Visible = false;
						}
						else
						{
							fileNamingCombo.Enabled = true;
							fileNamingCombo.Visible = true;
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

namespace WLMConverterWizard
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using GoogleServices;

	public partial class MainWindow
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			void Put(Control parent, Control c, int x, int y, int w, int h, string text)
			{
				c.Location = new Point(x, y);
				c.Size = new Size(w, h);
				if (text != null) c.Text = text;
				parent.Controls.Add(c);
			}
			components = new Container();
			mainTabs = new TabControl(); pageSetup = new TabPage(); pageMapping = new TabPage(); pageAdvanced = new TabPage(); pageAbout = new TabPage();
			startPanel = new Panel(); sourcePanel = new Panel(); folderPanel = new Panel(); treePanel = new Panel(); destinationPanel = new Panel();
			formPanel = new Panel(); optionsPanel = new Panel(); bottomPanel = new Panel(); mailboxPanel = new Panel(); gridPanel = new Panel();
			gridButtonPanel = new Panel(); advancedPanel = new Panel(); folderGroup = new GroupBox(); scanGroup = new GroupBox();
			logoBox = new PictureBox(); logBox = new RichTextBox(); folderTree = new TreeView(); mappingGrid = new DataGridView();
			accountColumn = new DataGridViewTextBoxColumn(); mailboxColumn = new DataGridViewTextBoxColumn(); selectColumn = new DataGridViewButtonColumn();
			treeIcons = new ImageList(components); listIcons = new ImageList(components); gridIcons = new ImageList(components);
			contextMenu = new ContextMenuStrip(components); treeContextMenu = new ContextMenuStrip(components);
			openMenuItem = new ToolStripMenuItem(); saveMenuItem = new ToolStripMenuItem(); exitMenuItem = new ToolStripMenuItem();
			aboutMenuItem = new ToolStripMenuItem(); helpMenuItem = new ToolStripMenuItem(); settingsMenuItem = new ToolStripMenuItem();
			menuSeparator1 = new ToolStripSeparator(); menuSeparator2 = new ToolStripSeparator(); menuSeparator3 = new ToolStripSeparator();
			folderDialog = new FolderBrowserDialog(); saveDialog = new SaveFileDialog(); openDialog = new OpenFileDialog(); messageFilesDialog = new OpenFileDialog();
			mainWorker = new BackgroundWorker(); scanWorker = new BackgroundWorker();
			nextButton = new Button(); backButton = new Button(); convertButton = new Button(); startButton = new Button(); selectFolderButton = new Button();
			selectFilesButton = new Button(); browseButton = new Button(); destinationBrowseButton = new Button(); stopScanButton = new Button(); mappingStartButton = new Button();
			mappingCancelButton = new Button(); browseOutputButton = new Button(); clearButton = new Button(); testButton = new Button();
			productLabel = new Label(); detailLabel = new Label(); sourceLabel = new Label(); optionsLabel = new Label(); defaultSourceLabel = new Label();
			sourcePathLabel = new Label(); hintLabel = new Label(); folderLabel = new Label(); searchLabel = new Label(); elapsedLabel = new Label();
			destinationLabel = new Label(); providerLabel = new Label(); destinationPathLabel = new Label(); userNameLabel = new Label(); formatLabel = new Label();
			pathLabel = new Label(); hostLabel = new Label(); dateFormatLabel = new Label(); portLabel = new Label(); selectionLabel = new Label();
			modeLabel = new Label(); attachmentLabel = new Label(); bodyLabel = new Label(); statusLabel = new Label(); progressLabel = new Label();
			mailboxLabel = new Label(); startDateLabel = new Label(); endDateLabel = new Label(); outputLabel = new Label(); extensionLabel = new Label();
			versionLabel = new Label(); copyrightLabel = new Label(); authorLabel = new Label(); emailLabel = new Label(); licenseLabel = new Label();
			websiteLink = new LinkLabel(); supportLink = new LinkLabel(); donateLink = new LinkLabel();
			sourcePathBox = new TextBox(); folderTextBox = new TextBox(); UserNameBox = new TextBox(); PasswordBox = new TextBox(); hostBox = new TextBox();
			portBox = new TextBox(); SubjectFilterBox = new TextBox(); SenderFilterBox = new TextBox(); RecipientFilterBox = new TextBox();
			extensionBox = new TextBox(); customNameBox = new TextBox(); timeoutBox = new TextBox();
			providerCombo = new ComboBox(); fileNamingCombo = new ComboBox(); dateFormatCombo = new ComboBox(); folderLanguageCombo = new ComboBox();
			customSourceRadio = new RadioButton(); defaultSourceRadio = new RadioButton();
			onePerAccountCheck = new CheckBox(); mergeFoldersCheck = new CheckBox(); alternativeImapCheck = new CheckBox(); translateFoldersCheck = new CheckBox();
			adminAccountCheck = new CheckBox(); gmailApiCheck = new CheckBox(); advancedSettingsCheck = new CheckBox(); FilterByDate = new CheckBox();
			FilterBySubject = new CheckBox(); FilterBySender = new CheckBox(); FilterByRecipient = new CheckBox(); extensionCheck = new CheckBox();
			customFileNameCheck = new CheckBox(); timeoutCheck = new CheckBox(); compressCheck = new CheckBox(); encryptCheck = new CheckBox();
			flattenCheck = new CheckBox(); overwriteCheck = new CheckBox();
			StartDatePicker = new DateTimePicker(); EndDatePicker = new DateTimePicker();
			progressBar = new ProgressBar(); secondaryProgress = new ProgressBar();
			SuspendLayout();
			mainTabs.SuspendLayout();
			//
			// image lists (indices 0..22 are used by the folder tree)
			//
			treeIcons.ColorDepth = ColorDepth.Depth32Bit;
			treeIcons.ImageSize = new Size(16, 16);
			for (int i = 0; i < 23; i++) treeIcons.Images.Add(new Bitmap(16, 16));
			listIcons.ImageSize = new Size(16, 16);
			gridIcons.ImageSize = new Size(16, 16);
			//
			// menus
			//
			openMenuItem.Text = "Open"; saveMenuItem.Text = "Save"; exitMenuItem.Text = "Exit";
			aboutMenuItem.Text = "About"; helpMenuItem.Text = "Help"; settingsMenuItem.Text = "Settings";
			treeContextMenu.Items.AddRange(new ToolStripItem[] { settingsMenuItem, helpMenuItem, aboutMenuItem, menuSeparator3, exitMenuItem });
			//
			// dialogs
			//
			folderDialog.Description = "Select the destination folder";
			messageFilesDialog.Multiselect = true;
			messageFilesDialog.Filter = "Email files (*.eml)|*.eml|All files (*.*)|*.*";
			messageFilesDialog.Title = "Select message files";
			//
			// mainTabs
			//
			mainTabs.Dock = DockStyle.Fill;
			mainTabs.Size = new Size(660, 520);
			mainTabs.TabPages.AddRange(new TabPage[] { pageSetup, pageMapping, pageAdvanced, pageAbout });
			pageSetup.Text = StringTable.Get(807);
			pageMapping.Text = StringTable.Get(15074);
			pageAdvanced.Text = "Advanced Settings";
			pageAbout.Text = "About";
			foreach (TabPage page in mainTabs.TabPages) { page.UseVisualStyleBackColor = true; page.Size = new Size(652, 494); }
			//
			// step 1: start
			//
			foreach (Panel step in new Panel[] { startPanel, sourcePanel, treePanel, destinationPanel }) { step.Dock = DockStyle.Fill; step.Size = new Size(652, 450); }
			Put(startPanel, logoBox, 16, 16, 64, 64, null);
			logoBox.SizeMode = PictureBoxSizeMode.Zoom;
			Put(startPanel, productLabel, 96, 18, 520, 28, "WLM Converter Wizard");
			productLabel.Font = new Font(DefaultFont.FontFamily, 14F, FontStyle.Bold);
			Put(startPanel, detailLabel, 96, 52, 520, 30, "Converts Windows Live Mail folders to files and mail accounts in four steps. Click Next to choose the source.");
			Put(startPanel, logBox, 16, 96, 612, 320, null);
			logBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			logBox.ReadOnly = true;
			logBox.BackColor = SystemColors.Window;
			//
			// step 2: source
			//
			Put(sourcePanel, sourceLabel, 16, 12, 600, 22, "Select the Windows Live Mail data to convert");
			sourceLabel.Font = new Font(DefaultFont, FontStyle.Bold);
			Put(sourcePanel, optionsLabel, 16, 40, 600, 18, "Source:");
			Put(sourcePanel, customSourceRadio, 16, 62, 600, 22, "Select a storage folder or message files");
			customSourceRadio.Checked = true;
			Put(sourcePanel, folderPanel, 36, 88, 592, 64, null);
			Put(folderPanel, sourcePathLabel, 0, 6, 60, 18, "Path:");
			Put(folderPanel, sourcePathBox, 64, 3, 520, 20, null);
			Put(folderPanel, selectFolderButton, 64, 32, 140, 26, "Select Folder...");
			Put(folderPanel, selectFilesButton, 212, 32, 140, 26, "Select Files...");
			Put(sourcePanel, defaultSourceRadio, 16, 162, 600, 22, "Use the default Windows Live Mail storage location:");
			Put(sourcePanel, defaultSourceLabel, 36, 188, 592, 18, System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Windows Live Mail");
			Put(sourcePanel, hintLabel, 16, 220, 612, 40, "Click Next to scan the source for accounts and folders.");
			Put(sourcePanel, browseButton, 488, 12, 140, 26, "Browse...");
			browseButton.Visible = false;
			//
			// step 3: scanned tree
			//
			Put(treePanel, folderLabel, 16, 10, 600, 18, "Tick the folders to convert:");
			Put(treePanel, folderTree, 16, 32, 612, 330, null);
			folderTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			folderTree.CheckBoxes = true;
			folderTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
			folderTree.HideSelection = false;
			folderTree.ImageList = treeIcons;
			folderTree.ContextMenuStrip = treeContextMenu;
			Put(treePanel, scanGroup, 16, 366, 612, 52, "Scanning");
			scanGroup.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			scanGroup.Visible = false;
			Put(scanGroup, searchLabel, 10, 22, 200, 18, "Scanning the source, please wait...");
			Put(scanGroup, secondaryProgress, 216, 22, 250, 16, null);
			secondaryProgress.Style = ProgressBarStyle.Marquee;
			Put(scanGroup, stopScanButton, 480, 16, 120, 26, "Stop Scan");
			stopScanButton.Visible = false;
			Put(treePanel, elapsedLabel, 16, 424, 612, 18, "");
			elapsedLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			//
			// step 4: output (provider and its fields)
			//
			Put(destinationPanel, destinationLabel, 16, 10, 600, 20, "Select the saving option");
			destinationLabel.Font = new Font(DefaultFont, FontStyle.Bold);
			Put(destinationPanel, providerLabel, 16, 41, 150, 18, "Saving option:");
			Put(destinationPanel, providerCombo, 170, 38, 360, 21, null);
			providerCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			providerCombo.MaxDropDownItems = 20;
			providerCombo.Items.AddRange(new object[] { "PST", "MSG", "EML", "EMLX", "TXT", "MBOX", "HTML", "MHT", "PDF", "RTF",
				"DOC", "Windows Live Mail", "CSV", "vCard", "ICS", "Gmail", "Yahoo", "TIFF", "PNG", "GIF",
				"JPEG", "BMP", "RGE", "Lotus Notes", "Zimbra", "Maildir", "Thunderbird", "Thunderbird Local Mail Folder", "Apple Mail MBOX", "Apple Mail EMLX Files",
				"Outlook.com", "Office 365", "Exchange Server", "Hosted Exchange Server", "G Suite", "GoDaddyEU", "Amazon WorkMail", "IMAP" });
			Put(destinationPanel, formPanel, 16, 70, 612, 124, null);
			Put(formPanel, destinationPathLabel, 0, 4, 150, 18, "Destination path:");
			Put(formPanel, userNameLabel, 0, 4, 150, 18, "Email address:");
			Put(formPanel, folderTextBox, 154, 0, 360, 20, null);
			Put(formPanel, UserNameBox, 154, 0, 360, 20, null);
			Put(formPanel, destinationBrowseButton, 520, -2, 90, 24, "Browse...");
			Put(formPanel, formatLabel, 0, 36, 150, 18, "File naming:");
			Put(formPanel, pathLabel, 0, 36, 150, 18, "Password:");
			Put(formPanel, fileNamingCombo, 154, 32, 360, 21, null);
			fileNamingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			fileNamingCombo.Items.AddRange(new object[] { "Original file name", "Subject_DD-MM-YYYY", "From_Subject_YYYY-MM-DD", "From_Subject_DD-MM-YYYY",
				"DD-MM-YYYY_From_Subject", "YYYY-MM-DD HH_MM_SS_From_Subject", "YYYY-MM-DD-HHMM", "From_YYYY-MM-DD-HHMM",
				"MM-DD-YYYY_Subject_From", "YYYY-MM-DD_From_Subject", "To_Subject_DD-MM-YYYY", "Auto increment number" });
			fileNamingCombo.SelectedIndex = 0;
			Put(formPanel, PasswordBox, 154, 32, 360, 20, null);
			Put(formPanel, hostLabel, 0, 68, 150, 18, "Server:");
			Put(formPanel, dateFormatLabel, 0, 68, 150, 18, "Date format:");
			Put(formPanel, hostBox, 154, 64, 360, 20, null);
			Put(formPanel, dateFormatCombo, 154, 64, 200, 21, null);
			dateFormatCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			dateFormatCombo.Items.AddRange(new object[] { "dd-MM-yyyy", "MM-dd-yyyy", "yyyy-MM-dd" });
			dateFormatCombo.SelectedIndex = 0;
			Put(formPanel, portLabel, 0, 100, 150, 18, "Port:");
			Put(formPanel, portBox, 154, 96, 100, 20, null);
			Put(formPanel, onePerAccountCheck, 0, 96, 612, 22, "One output per account");
			Put(destinationPanel, optionsPanel, 16, 196, 612, 240, null);
			optionsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Put(optionsPanel, mergeFoldersCheck, 0, 0, 300, 22, "Merge into the existing standard folders");
			Put(optionsPanel, alternativeImapCheck, 310, 0, 300, 22, "Use the alternative IMAP connection");
			Put(optionsPanel, translateFoldersCheck, 0, 28, 226, 22, "Translate folder names to:");
			Put(optionsPanel, folderLanguageCombo, 230, 28, 160, 21, null);
			folderLanguageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			folderLanguageCombo.Items.AddRange(new object[] { "Dutch", "French", "German", "Spanish", "Swedish", "Norwegian", "Italian", "Finnish" });
			folderLanguageCombo.SelectedIndex = 0;
			folderLanguageCombo.Enabled = false;
			Put(optionsPanel, adminAccountCheck, 0, 56, 440, 22, "Admin account: map each WLM account to a mailbox");
			Put(optionsPanel, gmailApiCheck, 0, 56, 440, 22, "Sign in with the Gmail API");
			Put(optionsPanel, selectionLabel, 0, 84, 612, 80, "");
			Put(optionsPanel, modeLabel, 0, 84, 612, 40, "Your browser will ask you to sign in to the Google account.");
			modeLabel.Visible = false;
			Put(optionsPanel, attachmentLabel, 0, 84, 612, 40, "");
			Put(optionsPanel, bodyLabel, 0, 128, 612, 60, "");
			bodyLabel.ForeColor = SystemColors.HotTrack;
			bodyLabel.Cursor = Cursors.Hand;
			//
			// bottom bar of the setup page
			//
			bottomPanel.Dock = DockStyle.Bottom;
			bottomPanel.Size = new Size(652, 44);
			Put(bottomPanel, statusLabel, 8, 14, 300, 18, "");
			Put(bottomPanel, progressLabel, 8, 4, 300, 16, "");
			progressLabel.Visible = false;
			Put(bottomPanel, progressBar, 8, 22, 300, 16, null);
			progressBar.Visible = false;
			Put(bottomPanel, backButton, 318, 8, 90, 28, "< Back");
			Put(bottomPanel, nextButton, 414, 8, 90, 28, "Next >");
			Put(bottomPanel, convertButton, 510, 8, 120, 28, "Convert");
			Put(bottomPanel, startButton, 510, 8, 120, 28, "Start");
			startButton.Visible = false;
			foreach (Control button in new Control[] { backButton, nextButton, convertButton, startButton }) button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pageSetup.Controls.Add(startPanel);
			pageSetup.Controls.Add(sourcePanel);
			pageSetup.Controls.Add(treePanel);
			pageSetup.Controls.Add(destinationPanel);
			pageSetup.Controls.Add(bottomPanel);
			//
			// mailbox mapping page
			//
			mappingGrid.Dock = DockStyle.Fill;
			mappingGrid.AllowUserToAddRows = false;
			mappingGrid.AllowUserToDeleteRows = false;
			mappingGrid.RowHeadersVisible = false;
			mappingGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			accountColumn.HeaderText = "Account";
			accountColumn.ReadOnly = true;
			mailboxColumn.HeaderText = "Mailbox";
			mailboxColumn.ReadOnly = true;
			selectColumn.HeaderText = "Select";
			selectColumn.Text = "...";
			selectColumn.UseColumnTextForButtonValue = true;
			folderGroup.Dock = DockStyle.Fill;
			folderGroup.Size = new Size(652, 418);
			folderGroup.Text = StringTable.Get(15105);
			folderGroup.Controls.Add(mappingGrid);
			gridPanel.Dock = DockStyle.Fill;
			gridPanel.Size = new Size(652, 418);
			gridPanel.Controls.Add(folderGroup);
			mailboxPanel.Dock = DockStyle.Top;
			mailboxPanel.Size = new Size(652, 32);
			Put(mailboxPanel, mailboxLabel, 8, 8, 600, 18, "Choose the mailbox for each Windows Live Mail account:");
			gridButtonPanel.Dock = DockStyle.Bottom;
			gridButtonPanel.Size = new Size(652, 44);
			Put(gridButtonPanel, mappingStartButton, 414, 8, 100, 28, "Start");
			Put(gridButtonPanel, mappingCancelButton, 520, 8, 100, 28, "Cancel");
			pageMapping.Controls.Add(gridPanel);
			pageMapping.Controls.Add(gridButtonPanel);
			pageMapping.Controls.Add(mailboxPanel);
			//
			// advanced settings page
			//
			Put(pageAdvanced, advancedSettingsCheck, 16, 12, 400, 22, "Use advanced settings");
			Put(pageAdvanced, FilterByDate, 16, 44, 170, 22, "Date range:");
			Put(pageAdvanced, startDateLabel, 190, 47, 40, 18, "From");
			Put(pageAdvanced, StartDatePicker, 232, 44, 150, 20, null);
			Put(pageAdvanced, endDateLabel, 392, 47, 24, 18, "To");
			Put(pageAdvanced, EndDatePicker, 418, 44, 150, 20, null);
			Put(pageAdvanced, FilterBySubject, 16, 76, 170, 22, "Subject contains:");
			Put(pageAdvanced, SubjectFilterBox, 190, 76, 378, 20, null);
			Put(pageAdvanced, FilterBySender, 16, 108, 170, 22, "From contains:");
			Put(pageAdvanced, SenderFilterBox, 190, 108, 378, 20, null);
			Put(pageAdvanced, FilterByRecipient, 16, 140, 170, 22, "To contains:");
			Put(pageAdvanced, RecipientFilterBox, 190, 140, 378, 20, null);
			Put(pageAdvanced, extensionCheck, 16, 172, 170, 22, "File extension:");
			Put(pageAdvanced, extensionBox, 190, 172, 378, 20, null);
			Put(pageAdvanced, customFileNameCheck, 16, 204, 170, 22, "Custom file name:");
			Put(pageAdvanced, customNameBox, 190, 204, 378, 20, null);
			Put(pageAdvanced, advancedPanel, 16, 236, 600, 120, null);
			Put(advancedPanel, timeoutCheck, 0, 2, 170, 22, "Timeout (seconds):");
			Put(advancedPanel, timeoutBox, 174, 2, 80, 20, null);
			Put(advancedPanel, compressCheck, 0, 30, 170, 22, "Compress");
			Put(advancedPanel, encryptCheck, 174, 30, 170, 22, "Encrypt");
			Put(advancedPanel, flattenCheck, 0, 58, 170, 22, "Flatten folders");
			Put(advancedPanel, overwriteCheck, 174, 58, 170, 22, "Overwrite");
			Put(advancedPanel, outputLabel, 0, 90, 80, 18, "Output:");
			Put(advancedPanel, extensionLabel, 84, 90, 80, 18, "Extension:");
			Put(advancedPanel, browseOutputButton, 260, 86, 90, 26, "Browse...");
			Put(advancedPanel, clearButton, 356, 86, 90, 26, "Clear");
			Put(advancedPanel, testButton, 452, 86, 90, 26, "Test");
			foreach (Control unused in new Control[] { compressCheck, encryptCheck, flattenCheck, overwriteCheck, outputLabel, extensionLabel, browseOutputButton, clearButton, testButton }) unused.Visible = false;
			foreach (Control filter in new Control[] { advancedPanel, FilterByDate, FilterBySender, FilterBySubject, FilterByRecipient, extensionCheck, customFileNameCheck, startDateLabel, StartDatePicker, EndDatePicker, endDateLabel, SenderFilterBox, RecipientFilterBox, SubjectFilterBox, extensionBox, customNameBox }) filter.Visible = false;
			//
			// about page
			//
			Put(pageAbout, versionLabel, 16, 16, 600, 18, "Version 8.2");
			Put(pageAbout, copyrightLabel, 16, 40, 600, 18, "Copyright (c) WLM Converter Wizard");
			Put(pageAbout, authorLabel, 16, 64, 600, 18, "");
			Put(pageAbout, emailLabel, 16, 88, 600, 18, "Contact us");
			emailLabel.ForeColor = SystemColors.HotTrack;
			emailLabel.Cursor = Cursors.Hand;
			Put(pageAbout, licenseLabel, 16, 120, 600, 18, "Activate the full version...");
			licenseLabel.ForeColor = SystemColors.HotTrack;
			licenseLabel.Cursor = Cursors.Hand;
			Put(pageAbout, websiteLink, 16, 152, 300, 18, "Visit our website");
			Put(pageAbout, supportLink, 16, 176, 300, 18, "Get support");
			Put(pageAbout, donateLink, 16, 200, 300, 18, "Donate");
			//
			// events
			//
			nextButton.Click += new System.EventHandler(NavigateNext);
			nextButton.Click += new System.EventHandler(OnNextClicked);
			convertButton.Click += new System.EventHandler(NavigateNext);
			convertButton.Click += new System.EventHandler(OnCancelClicked);
			backButton.Click += new System.EventHandler(OnBackClicked);
			startButton.Click += new System.EventHandler(OnConvertClicked);
			providerCombo.SelectedIndexChanged += new System.EventHandler(UpdateWizardPage);
			mainWorker.DoWork += new DoWorkEventHandler(OnProviderWork);
			mainWorker.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
			scanWorker.DoWork += (sender, e) => ScanSource();
			folderTree.AfterCheck += new TreeViewEventHandler(OnNodeAfterCheck);
			folderTree.AfterSelect += new TreeViewEventHandler(OnTreeNodeSelected);
			folderTree.DrawNode += new DrawTreeNodeEventHandler(OnDrawRootNode);
			mappingGrid.CellClick += new DataGridViewCellEventHandler(OnGridCellClick);
			mappingStartButton.Click += new System.EventHandler(OnValidateRows);
			mappingCancelButton.Click += new System.EventHandler(ResetControls);
			mainTabs.SelectedIndexChanged += new System.EventHandler(OnTabSelected);
			pageSetup.Enter += new System.EventHandler(OnPageEnter);
			pageSetup.Leave += new System.EventHandler(OnPageLeave);
			pageSetup.Validating += new CancelEventHandler(OnPageValidating);
			pageSetup.Validated += new System.EventHandler(OnValidated);
			selectFolderButton.Click += new System.EventHandler(BrowseSourceFolder);
			selectFilesButton.Click += new System.EventHandler(BrowseFiles_Click);
			defaultSourceRadio.Click += new System.EventHandler(OnSourceSelected);
			customSourceRadio.Click += new System.EventHandler(OnSourceCleared);
			stopScanButton.Click += new System.EventHandler(StopScan_Click);
			destinationBrowseButton.Click += new System.EventHandler(OnBrowseClick);
			onePerAccountCheck.CheckedChanged += new System.EventHandler(OnBuildOutputName);
			dateFormatCombo.SelectedIndexChanged += new System.EventHandler(OnDateFormatChanged);
			translateFoldersCheck.CheckedChanged += new System.EventHandler(OnTranslateFoldersChanged);
			folderLanguageCombo.SelectedIndexChanged += new System.EventHandler(OnFolderLanguageChanged);
			adminAccountCheck.CheckedChanged += new System.EventHandler(OnAdminAccountChanged);
			gmailApiCheck.CheckedChanged += new System.EventHandler(OnGmailApiChanged);
			bodyLabel.Click += new System.EventHandler(OnHelpClicked);
			advancedSettingsCheck.CheckedChanged += new System.EventHandler(OnAdvancedToggled);
			timeoutCheck.Click += new System.EventHandler(OnTimeoutClicked);
			licenseLabel.Click += new System.EventHandler(LaunchHelperAndRefresh);
			emailLabel.Click += new System.EventHandler(OpenWebsite);
			websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OpenFirstLinkTarget);
			websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnFirstLinkClicked);
			supportLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OpenSecondLinkTarget);
			supportLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnSecondLinkClicked);
			donateLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OpenThirdLinkTarget);
			donateLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnThirdLinkClicked);
			helpMenuItem.Click += new System.EventHandler(OpenHelpDocument);
			helpMenuItem.Click += new System.EventHandler(OnHelpMenuItemClicked);
			aboutMenuItem.Click += new System.EventHandler(OnAboutClicked);
			exitMenuItem.Click += new System.EventHandler(OnExitClicked);
			settingsMenuItem.Click += new System.EventHandler(OnSettingsSaved);
			logoBox.Paint += new PaintEventHandler(OnLogoPaint);
			startPanel.Paint += new PaintEventHandler(OnStartPanelPaint);
			bottomPanel.Paint += new PaintEventHandler(OnFooterPaint);
			//
			// MainWindow
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(660, 520);
			MinimumSize = new Size(676, 558);
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(mainTabs);
			FormClosing += new FormClosingEventHandler(OnFormClosing);
			Closing += new CancelEventHandler(OnFormClosing);
			Load += new System.EventHandler(OnFormLoad);
			Load += new System.EventHandler(OnWizardLoad);
			Shown += new System.EventHandler(OnFormShown);
			Shown += new System.EventHandler(OnFormShown2);
			Activated += new System.EventHandler(OnPageActivated);
			Resize += new System.EventHandler(OnFormResized);
			mainTabs.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>Shows wizard step n (1 start, 2 source, 3 scanned tree, 4 output); Next on step 4 converts.</summary>
		private void ShowStep(int step)
		{
			wizardStep = step;
			startPanel.Visible = step == 1;
			sourcePanel.Visible = step == 2;
			treePanel.Visible = step == 3;
			destinationPanel.Visible = step == 4;
			backButton.Enabled = step > 1;
			convertButton.Visible = step == 4;
			if (step < 4) mainTabs.TabPages.Remove(pageMapping);
			else if (providerCombo.SelectedIndex < 0) providerCombo.SelectedIndex = 0;
		}
	}
}
