/*
 * Drives the conversion setup steps of the main form. StartConversion and StartConversionDeferred
 * lock the destination and credential inputs and launch StartConversionAsync on a new thread,
 * calling back onto the form's thread when needed. OnProviderWork chooses a provider routine from
 * providerIndex. OnBrowseClick and ResetForm build timestamped output paths from baseFileName and
 * record the result in folderTextBox and copyDestination. BuildFileName turns each message's
 * subject, sender, first recipient and date into a file name according to fileNamingIndex.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GoogleServices;

namespace WLMConverterWizard
{
    #region CLASS
    public partial class MainWindow : System.Windows.Forms.Form
    {
        #region GLOBAL_VARIABLES
        #endregion GLOBAL_VARIABLES

        #region DELEGATES_EVENTS

        #region StartConversion

        /// <summary>
        /// Starts the export thread, but only on the thread that owns formPanel; from any other
        /// thread it re-enters itself through Invoke, where the check then passes. Any exception,
        /// including one from Start, restores the inputs through ResetControls.
        /// </summary>
        private void StartConversion()
        {
            try
            {
                // All threads must do their work modifying controls on the main window by invoking. 
                // A delegate is required to marshal (begin) the call.
                if (!formPanel.InvokeRequired)
                {
                    convertButton.Enabled = true;
                    // The thread is stored in the exportThread field, so each call replaces the
                    // reference to any earlier thread.
                    exportThread = new Thread(new ThreadStart(StartConversionAsync));

                    if (exportThread != null)
                    {
                        // The destination, user name, password, host and port inputs stay locked
                        // while the export runs; ResetControls is the path back when starting
                        // fails.
                        convertButton.Text = StringTable.Get(1147);
                        destinationBrowseButton.Enabled = false;
                        UserNameBox.Enabled = false;
                        PasswordBox.Enabled = false;
                        hostBox.Enabled = false;
                        portBox.Enabled = false;
                    }

                    // start the conversion in a separate thread/process
                    exportThread.Start();
                }
                else
                {
                    // Invoke blocks until the re-entrant call has finished on the form's thread,
                    // so the caller never returns before the thread has been started.
                    ConversionStarter handler = new ConversionStarter(StartConversion);
                    this.Invoke(handler, new object[] { });
                }
            }
            catch
            {
                ResetControls();
            }
        } // private void StartConversion()
        #endregion StartConversion

        #region StartConversionDeferred

        /// <summary>
        /// Same steps as StartConversion, but it marshals itself through a CancelHandler delegate
        /// instead of ConversionStarter.
        /// </summary>
        private void StartConversionDeferred()
        {
            try
            {
                // All threads must do their work modifying controls on the main window by invoking. 
                // A delegate is required to marshal (begin) the call.
                if (!formPanel.InvokeRequired)
                {
                    convertButton.Enabled = true;
                    exportThread = new Thread(new ThreadStart(StartConversionAsync));

                    if (exportThread != null)
                    {
                        convertButton.Text = StringTable.Get(1147); 
                        destinationBrowseButton.Enabled = false;
                        UserNameBox.Enabled = false;
                        PasswordBox.Enabled = false;
                        hostBox.Enabled = false;
                        portBox.Enabled = false;
                    }

                    // start the conversion in a separate thread/process
                    exportThread.Start();
                }
                else
                {
                    CancelHandler handler = new CancelHandler(StartConversionDeferred);
                    this.Invoke(handler, new object[] { });
                }
            }
            catch
            {
                ResetControls();
            }
        } // private void StartConversionDeferred()
        #endregion StartConversionDeferred

        #region OnProviderWork

		/// <summary>
		/// Routes to one provider routine from providerIndex: 15, 16 and 34 to 37 go to GmailOption
		/// unless alternativeImapCheck is ticked, which sends them to IMAPOption instead. 30 and 31
		/// go to Office365Option, and 32 and 33 go to ExchangeServerOption. Any other index does
		/// nothing.
		/// </summary>
		private void OnProviderWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				if (providerIndex == 15 || providerIndex == 16 || providerIndex == 34 || providerIndex == 35 || providerIndex == 36 || providerIndex == 37)
				{
					if (alternativeImapCheck.Checked == false)
					{
						GmailOption();
					}
					else
					{
						IMAPOption();
					}
				}
				else
					if (providerIndex == 30 || providerIndex == 31)
					{
						Office365Option();
					}
					else
						if (providerIndex == 32 || providerIndex == 33)
						{
							ExchangeServerOption();
						}
			}
			catch (Exception ex)
			{
				// A failure in a provider routine is shown in a message box and the inputs are
				// reset, so nothing is thrown back to the caller.
				MessageBox.Show(ex.Message);
				ResetControls();
			}
		} // private void OnProviderWork(object sender, DoWorkEventArgs e)
		#endregion OnProviderWork

		#region OnBrowseClick

		/// <summary>
		/// Picks the destination in one of three ways. Index 0 uses a save dialog with a default
		/// name. Index 23 uses a save dialog with its own date format and filter. Every other index
		/// uses a folder dialog and creates a new timestamped subfolder under the chosen folder.
		/// Cancelling a dialog leaves every field unchanged.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs e)
        {
            string sFolder, sFolderDate;

            if(providerIndex != 0 && !(providerIndex == 23))
            {
                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    DateTime date1 = DateTime.Now;
                    sFolderDate = date1.ToString(StringTable.Get(1810));

                    sFolder = folderDialog.SelectedPath;
                    // The subfolder name is the chosen path, then a separator, baseFileName,
                    // another separator and the current time formatted by the table's date
                    // pattern.
                    sFolder += StringTable.Get(1144) + baseFileName + StringTable.Get(3718) + sFolderDate;

                    // Providers 26 and 27 get an empty file at the built path, plus a directory at
                    // that path with a suffix added. The directory, not the file, becomes
                    // exportFilePath, the text box value and lastOutputPath.
                    if (providerIndex == 26 || providerIndex == 27)
                    {
                        exportFilePath = sFolder;
                        // Dispose releases the handle that File.Create opens, so only an empty
                        // file is left behind.
                        File.Create(exportFilePath).Dispose();
                        exportFilePath = sFolder + StringTable.Get(3802);
                        System.IO.Directory.CreateDirectory(exportFilePath);
                        folderTextBox.Text = exportFilePath;
					}
                    else
                    {
                        // CreateDirectory makes the directory immediately, even if the conversion
                        // is never started.
                        System.IO.Directory.CreateDirectory(sFolder);
                        folderTextBox.Text = sFolder;
                        copyDestination = StringTable.Get(3721);
                    }
                    if (providerIndex == 26 || providerIndex == 27)
                    {
                        lastOutputPath = folderTextBox.Text;
                    }
                }
            }
            else if(providerIndex == 0)
            {
                DateTime date1 = DateTime.Now;
                string sFolderDate2 = date1.ToString(StringTable.Get(1810));
                string fileName = baseFileName + StringTable.Get(3718) + sFolderDate2;
                // The default name is baseFileName, a separator and the current timestamp; the
                // user may overwrite it in the dialog.
                saveDialog.FileName = fileName;
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    folderTextBox.Text = saveDialog.FileName;
                    copyDestination = StringTable.Get(3811);
                    // The default name is put back after the selection has been copied to
                    // folderTextBox, so the next opening of the dialog again offers the
                    // timestamped default.
                    saveDialog.FileName = fileName;
                }
            }
            else if(providerIndex == 23)
            {
                DateTime date1 = DateTime.Now;
                // This branch formats the timestamp with a different table pattern than index 0,
                // and it also sets a dialog filter.
                string sFolderDate2 = date1.ToString(StringTable.Get(23533));
                string fileName = baseFileName + StringTable.Get(3718) + sFolderDate2 ;
                saveDialog.FileName = fileName;
                saveDialog.Filter = StringTable.Get(15762);
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    folderTextBox.Text = saveDialog.FileName;
                    copyDestination = StringTable.Get(3811);
                }
            }
        }
        #endregion OnBrowseClick

        #region ResetForm

        /// <summary>
        /// Restores the form to its start state and returns false if any step throws, true
        /// otherwise. A step that throws ends the reset there, so the earlier steps stay applied.
        /// </summary>
        private bool ResetForm()
        {
            try
            {
                // The table default is replaced only when advanced settings and the custom name
                // option are both ticked and the custom name box is not empty.
                baseFileName = StringTable.Get(1282);
                if (advancedSettingsCheck.Checked)
                {
                    if (customFileNameCheck.Checked)
                    {
                        if (customNameBox.Text.Length > 0)
                        {
                            baseFileName = customNameBox.Text;
                        }
                    }
                }

				dateFormatCombo.SelectedIndex = 0;
				folderLanguageCombo.SelectedIndex = 0;
                fileNamingIndex = 0;
                fileNamingCombo.SelectedIndex = 0;
                providerCombo.SelectedIndex = 0;
                providerIndex = 0;
                fileNamingCombo.Enabled = false;
                fileNamingCombo.Visible = false;
                formatLabel.Visible = false;
                // folderTextBox first holds the Desktop path only so that the save dialog starts
                // there. It is then extended into a full default file path below.
                folderTextBox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                saveDialog.InitialDirectory = folderTextBox.Text;
                copyDestination = StringTable.Get(3811);

                
                string sFolderDate;
                DateTime date1 = DateTime.Now;
                sFolderDate = date1.ToString(StringTable.Get(1810));
                string fileName = baseFileName + StringTable.Get(3718) + sFolderDate;
                saveDialog.FileName = fileName;

                // The final default path is the Desktop path, a separator, baseFileName, a
                // separator, the timestamp and an ending from the table.
                folderTextBox.Text = folderTextBox.Text + StringTable.Get(1144) + fileName + StringTable.Get(14287);
                // RemoveAt shifts later items down, so each repeated call at one index removes the
                // next item. Seven calls at 31 delete the items at 31 through 37. In extended mode
                // nothing is removed while isFirstRun is true.
                if (extendedMode && !isFirstRun)
                {
                    providerCombo.Items.RemoveAt(31);
                    providerCombo.Items.RemoveAt(31);
                    providerCombo.Items.RemoveAt(31);

                    providerCombo.Items.RemoveAt(31);
                    providerCombo.Items.RemoveAt(31);
                    providerCombo.Items.RemoveAt(31);
                    providerCombo.Items.RemoveAt(31);
                }
                else if (!extendedMode)
                {
                    // Outside extended mode, sixteen calls at 22 delete the items at 22 through
                    // 37, so the list must hold at least 38 items here or the call throws and the
                    // method returns false.
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);

                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                    providerCombo.Items.RemoveAt(22);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }	// private bool ResetForm()
        #endregion ResetForm

        #region Utility

        // Buiuld the subject naming value based on user selection
        private string BuildFileName(Aspose.Email.Mapi.MapiMessage message, Aspose.Email.MailMessage aspMessage, int i, string sOrigFile)
        {
            // Every part starts empty, and a part whose read fails stays empty, so the name keeps
            // its shape with a blank in that place.
            string sName = String.Empty;
            string __nameS = String.Empty;		// SafeSubject
            string __nameF = String.Empty;          // sender  
            string __nameL = String.Empty;		// 
            string __year = String.Empty;
            string __mo = String.Empty;
            string __day = String.Empty;
            string __hour = String.Empty;
            string __min = String.Empty;
            string __sec = String.Empty;

			// chars not allowed
			// < > : " / \ | ? *
			try
            {
                // The subject is trimmed, and the characters listed above, plus tab, line feed and
                // carriage return, become underscores, so the subject can be used as a file name
                // part.
                if (aspMessage.Subject.ToString().Length > 0)
                {
                    __nameS = aspMessage.Subject.ToString();
                    __nameS = __nameS.Trim();
                    __nameS = __nameS.Replace(':', '_');
					__nameS = __nameS.Replace('*', '_');
					__nameS = __nameS.Replace('?', '_');
					__nameS = __nameS.Replace('>', '_');
					__nameS = __nameS.Replace('<', '_');
					__nameS = __nameS.Replace('|', '_');
					__nameS = __nameS.Replace('"', '_');
					__nameS = __nameS.Replace('\\', '_');
					__nameS = __nameS.Replace('/', '_');
					__nameS = __nameS.Replace('\t', '_');
					__nameS = __nameS.Replace('\n', '_');
					__nameS = __nameS.Replace('\r', '_');
				}
            }
            catch
            {
            }
            try
            {
                // The sender gets the same replacements as the subject, except that carriage
                // returns are left unchanged.
                if (aspMessage.From.ToString().Length > 0)
                {
                    __nameF = aspMessage.From.ToString();
                    __nameF = __nameF.Trim();
                    __nameF = __nameF.Replace(':', '_');
					__nameF = __nameF.Replace('*', '_');
					__nameF = __nameF.Replace('?', '_');
					__nameF = __nameF.Replace('>', '_');
					__nameF = __nameF.Replace('<', '_');
					__nameF = __nameF.Replace('|', '_');
					__nameF = __nameF.Replace('"', '_');
					__nameF = __nameF.Replace('\\', '_');
					__nameF = __nameF.Replace('/', '_');
					__nameF = __nameF.Replace('\t', '_');
					__nameF = __nameF.Replace('\n', '_');
				}
            }
            catch
            {
            }
            try
            {                
                // Only the first To recipient is used, by address or by display name when the
                // address is empty. With no recipients the indexer throws, and __nameL stays
                // empty.
                __nameL = aspMessage.To[0].Address;
                if (__nameL.Length == 0)
                    __nameL = aspMessage.To[0].DisplayName;
                __nameL = __nameL.Trim();
                __nameL = __nameL.Replace(':', '_');
				__nameL = __nameL.Replace('*', '_');
				__nameL = __nameL.Replace('?', '_');
				__nameL = __nameL.Replace('>', '_');
				__nameL = __nameL.Replace('<', '_');
				__nameL = __nameL.Replace('|', '_');
				__nameL = __nameL.Replace('"', '_');
				__nameL = __nameL.Replace('\\', '_');
				__nameL = __nameL.Replace('/', '_');
				__nameL = __nameL.Replace('\t', '_');
				__nameL = __nameL.Replace('\n', '_');
			}
            catch
            {
            }
            try
            {
                // Date parts come from the MAPI delivery time and fall back to the message's Date
                // header if that read fails. Every part except the year is formatted with the same
                // table pattern. An exception from the fallback is not caught and leaves the
                // method.
                __day = message.DeliveryTime.Day.ToString(StringTable.Get(23566));
                __mo = message.DeliveryTime.Month.ToString(StringTable.Get(23566));
                __year = message.DeliveryTime.Year.ToString();
                __hour = message.DeliveryTime.Hour.ToString(StringTable.Get(23566));
                __min = message.DeliveryTime.Minute.ToString(StringTable.Get(23566));
                __sec = message.DeliveryTime.Second.ToString(StringTable.Get(23566));
            }
            catch
            {
                // may prevent exception when Outlook PST is visiular corrupt and no MAPIMessage is returned
                __day = aspMessage.Date.Day.ToString(StringTable.Get(23566));
                __mo = aspMessage.Date.Month.ToString(StringTable.Get(23566));
                __year = aspMessage.Date.Year.ToString();
                __hour = aspMessage.Date.Hour.ToString(StringTable.Get(23566));
                __min = aspMessage.Date.Minute.ToString(StringTable.Get(23566));
                __sec = aspMessage.Date.Second.ToString(StringTable.Get(23566));
            }

            // Index 0 keeps the source file's own name. For example, C:\mail\inbox.eml gives
            // "inbox", and a.b.eml gives "a.b". A path without a backslash gives an empty name.
            if (fileNamingIndex == 0)
            {
                string sFilename = string.Empty;
                int lastIndex = sOrigFile.LastIndexOf('\\');
                if (lastIndex != -1)
                {
                    sFilename = sOrigFile.Substring(lastIndex + 1);
                    lastIndex = sFilename.ToString().LastIndexOf('.');
                    if (lastIndex != -1)
                        sFilename = sFilename.ToString().Substring(0, lastIndex);
                }

                sName = sFilename;
            }
            else if (fileNamingIndex == 1)
            {
                // The other indices join the subject, sender, recipient and date parts with two
                // table separators; 3718 goes between fields and 11872 between date parts. Any
                // index above 11 returns an empty string.
                sName = __nameS + StringTable.Get(3718) + __day + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __year;
            }
            else if (fileNamingIndex == 2)
            {
                sName = __nameF + StringTable.Get(3718) + __nameS + StringTable.Get(3718) + __year + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __day;
            }
            else if (fileNamingIndex == 3)
            {
                sName = __nameF + StringTable.Get(3718) + __nameS + StringTable.Get(3718) + __day + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __year;
            }
            else if (fileNamingIndex == 4)
            {
                sName = __day + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __year + StringTable.Get(3718) + __nameF + StringTable.Get(3718) + __nameS;
            }
            else if (fileNamingIndex == 5)
            {
                // Index 5 is the only layout with seconds, and it puts a different separator
                // between the date and the hour.
                sName = __year + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __day + StringTable.Get(23571) + __hour + StringTable.Get(3718) + __min + StringTable.Get(3718) + __sec + StringTable.Get(3718) + __nameF + StringTable.Get(3718) + __nameS;
            }
            else if (fileNamingIndex == 6)
            {
                // Indices 6 and 7 put the hour and minute together with no separator between them.
                sName = __year + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __day + StringTable.Get(11872) + __hour + __min;
            }
            else if (fileNamingIndex == 7)
            {
                sName = __nameF + StringTable.Get(3718) + __year + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __day + StringTable.Get(11872) + __hour + __min;
            }
            else if (fileNamingIndex == 8)
            {
                sName = __mo + StringTable.Get(11872) + __day + StringTable.Get(11872) + __year + StringTable.Get(3718) + __nameS + StringTable.Get(3718) + __nameF;
            }
            else if (fileNamingIndex == 9)
            {
                sName = __year + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __day + StringTable.Get(3718) + __nameF + StringTable.Get(3718) + __nameS;
            }
            else if (fileNamingIndex == 10)
            {
                sName = __nameL + StringTable.Get(3718) + __nameS + StringTable.Get(3718) + __day + StringTable.Get(11872) + __mo + StringTable.Get(11872) + __year;
            }
            else if (fileNamingIndex == 11)
            {
                // Index 11 ignores the message contents and uses the caller's counter i, so the
                // caller must pass distinct values to keep the names distinct.
                sName = i.ToString();
            }

            return sName;
        }	// private string BuildFileName()

        #endregion Utility

        #endregion  DELEGATES_EVENTS
    } // public partial class MainWindow : System.Windows.Forms.Form
    #endregion CLASS
} // namespace WLMConverterWizard
