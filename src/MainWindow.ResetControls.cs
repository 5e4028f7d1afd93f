/*
 * Resets the converter form after a run or a failed connection, and fills the mailbox-mapping grid
 * used for admin accounts. ResetControls clears the shared run state (export thread, attachment
 * and folder flags, isExporting) and re-enables conversion. It then shows or hides the naming,
 * destination and credential controls according to providerIndex, and for one group of indices it
 * disposes and drops the shared Client. ResetControls and ShowMailboxMapping both re-run
 * themselves on the UI thread when a worker thread calls them. ShowMailboxMapping lists account
 * names in the grid and mailbox names in the context menu, and SyncRowFromMenuItem copies the
 * picked menu text into the grid row whose index is held in contextMenu.Tag.
 */
using System;
using System.Windows.Forms;
using static GoogleServices.StringTable;

namespace WLMConverterWizard
{
   public partial class MainWindow : Form
   {
      private void ResetControls()
      {
         // Restores the form controls to their idle state,
         // marshalling the call to the UI thread when needed.
         try
         {
            // Any exception here, including one thrown by Invoke, is swallowed, so a failed reset
            // leaves the controls as they were.
            if (!formPanel.InvokeRequired)
            {
               {
                  // The run flags are cleared first so the next export starts from a clean state
                  // whatever the provider.
                  anyAttachmentSaved = false;
                  exportThread = null;
                  convertButton.Enabled = true;
                  progressBar.Visible = false;
                  progressLabel.Visible = false;
                  // The default caption is set for every provider; for indices 31 to 33 with the
                  // admin box checked it is overwritten just below with a different string.
                  convertButton.Text =
                     GetString(
                         12285
                     );

                  isExporting = false;
                  providerCombo.Enabled = true;
                  if (providerIndex == 31
                      || providerIndex == 32
                      || providerIndex == 33)
                  {
                     if (adminAccountCheck.Checked)
                     {
                        convertButton.Text =
                            GetString(
                                853
                            );
                     }
                  }

                  // These indices hide the naming combo, and the others show it. The next block
                  // runs afterwards and hides it again for its own indices: for index 15 it is
                  // shown here and then hidden at the lines that follow.
                  if (providerIndex == 0
                      || providerIndex == 5
                      || providerIndex == 12
                      || providerIndex == 13
                      || providerIndex == 14
                      || providerIndex == 23
                      || providerIndex == 24
                      || providerIndex == 26
                      || providerIndex == 27
                      || providerIndex == 28
                      || providerIndex == 29)
                  {
                     fileNamingCombo.Enabled = false;
                     fileNamingCombo.Visible = false;
                     formatLabel.Visible = false;
                  }
                  else
                  {
                     fileNamingCombo.Visible = true;
                     formatLabel.Visible = true;
                     fileNamingCombo.Enabled = true;
                  }

                  if (providerIndex == 15
                      || providerIndex == 16
                      || providerIndex == 30
                      || providerIndex == 31
                      || providerIndex == 32
                      || providerIndex == 33
                      || providerIndex == 34
                      || providerIndex == 35
                      || providerIndex == 36
                      || providerIndex == 37)
                  {
                     /* 
                      * Disposing the client.
                      */
                     try
                     {
                        // If Client is already null, Dispose throws and the catch ignores it, so
                        // Client always ends up null for these providers.
                        Client.Dispose();
                     }
                     catch
                     {
                        // Do not do anything.
                     }
                     Client = null;
                     copyDestination =
                        GetString(
                            3721
                        );
                     fileNamingCombo.Enabled = false;
                     fileNamingCombo.Visible = false;
                     formatLabel.Visible = false;
                     destinationPathLabel.Visible = false;
                     folderTextBox.Visible = false;
                     destinationBrowseButton.Visible = false;
                     userNameLabel.Visible = true;
                     UserNameBox.Visible = true;
                     // Index 31 always hides the password field. The other indices show it only
                     // when the Gmail API box is unchecked; when the box is checked, its
                     // visibility stays as it was.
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

                     UserNameBox.Enabled = true;
                     PasswordBox.Enabled = true;
                     hostBox.Enabled = true;
                     portBox.Enabled = true;
                  }

                  folderTextBox.Enabled = true;
                  destinationBrowseButton.Enabled = true;
                  // The destination text and the folderCreated flag are cleared for every
                  // provider, so no folder path carries over into the next run.
                  folderTextBox.Text = "";
                  folderCreated = false;
               }
            }
            else
            {
               /*
                * Runs the reset on the UI thread.
                */
               ResetControlsHandler resetHandler =
                  new ResetControlsHandler(
                     ResetControls
                  );
               // Invoke is synchronous, so the worker thread waits until the UI thread has
               // finished the reset.
               this.Invoke(
                  resetHandler
               );
            }
         }

         catch
         {
            // Do nothing
         }
      }

      private void ShowMailboxMapping(int state)
      {
         // 0: connecting, the mapping is cleared; 1: the mailboxes are loaded, each WLM account is
         // listed unmapped, the context menu offers the mailboxes and the mapping page is shown.
         if (InvokeRequired)
         {
            // The method runs again on the UI thread with the same state, and the return stops the
            // body from also running on the worker thread.
            Invoke(new Action<int>(ShowMailboxMapping), state);
            return;
         }
         // The grid and menu are cleared on every call, so loading twice does not add duplicate
         // rows or items. Any state other than 1 stops after this clearing.
         mappingGrid.Rows.Clear();
         contextMenu.Items.Clear();
         if (state != 1)
            return;
         foreach (string account in accountNames)
            mappingGrid.Rows.Add(account, GetString(4265));
         foreach (Aspose.Email.PersonalInfo.Contact mailbox in contacts)
            contextMenu.Items.Add(mailbox.DisplayName, null, SyncRowFromMenuItem);
         // This last item's text is what SyncRowFromMenuItem compares against to blank the mapping
         // cell instead of copying text into it.
         contextMenu.Items.Add(GetString(20425), null, SyncRowFromMenuItem);
         // The page is added only if it is missing, so repeated loads do not add a second mapping
         // tab.
         if (!mainTabs.TabPages.Contains(pageMapping))
            mainTabs.TabPages.Add(pageMapping);
         mainTabs.SelectedTab = pageMapping;
      }

      private void SyncRowFromMenuItem(
          object sender,
          EventArgs e
      )
      {
         // Writes the text of the chosen tool-strip menu item
         // into the grid row the context menu was opened for.
         if (!(sender is ToolStripItem))
         {
            return;
         }

         ToolStripItem menuItem = (ToolStripItem)sender;
         if (menuItem.Text ==
            GetString(20425))
         {
            // contextMenu.Tag must hold the boxed int index of the target row; a null or non-int
            // Tag makes the cast throw, and this handler does not catch it.
            mappingGrid.Rows[
               (int)contextMenu.Tag
            ].Cells[
               1
            ].Value = "";
         }
         else mappingGrid.Rows[
             (int)contextMenu.Tag
         ].Cells[1]
          .Value = menuItem.Text;
      }
   }
}
