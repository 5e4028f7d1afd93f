/*
 * Checks the user's connection details and starts the background upload for the Exchange
 * web-service provider and the IMAP providers. ExchangeServerOption checks the required fields,
 * builds the service URL and the domain/user pair, creates the shared Client and reads the mailbox
 * info. For admin accounts it loads the mailboxes and switches to the mapping page without
 * uploading; otherwise it calls StartExchangeUpload. IMAPOption picks host and port from
 * providerIndex, tests the login with a Chilkat IMAP client, stores host, port and credentials in
 * fields, and then calls StartConversion. The failure paths show a message box and, in almost
 * every case, call ResetControls to return the form to idle.
 */
using Aspose.Email.Clients.Exchange.WebService;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using static GoogleServices.StringTable;
using System.Drawing.Text;

namespace WLMConverterWizard
{
   public partial class MainWindow : Form
   {
      private void StartOffice365Upload()
      {
         // Starts the Office 365 upload thread, marshalling the call
         // to the UI thread when needed.
         try
         {
            // The thread may only be created and the controls changed on the UI thread, so a
            // worker call is routed through the else branch.
            if (!formPanel.InvokeRequired)
            {
               {
                  convertButton.Enabled = true;
                  // exportThread is the shared field that ResetControls sets back to null. The
                  // thread runs UploadToOffice365Async.
                  exportThread =
                     new Thread(
                         new ThreadStart(
                             UploadToOffice365Async
                         )
                     );
                  if (exportThread != null)
                  {
                     convertButton.Text =
                        GetString(
                            1147
                        );

                     // The inputs are locked while the thread runs. ResetControls re-enables the
                     // browse button for every provider, but re-enables the credential boxes only
                     // for its own provider group.
                     destinationBrowseButton.Enabled = false;
                     UserNameBox.Enabled =
                        false;
                     PasswordBox.Enabled =
                        false;
                  }

                  // Start returns at once; the upload runs on the new thread while this method
                  // returns to the UI.
                  exportThread.Start();
               }
            }
            else
            {
               /*
                * Runs this method on the UI thread.
                */
               ClosingHandler closingHandler =
                  new ClosingHandler(
                     StartOffice365Upload
                  );
               // Invoke blocks the calling thread until the UI thread has created and started the
               // upload thread.
               Invoke(closingHandler);
            }
         }
         catch
         {
            // If creating or starting the thread fails, the form goes back to idle so the user can
            // try again.
            ResetControls();
         }
      }

      public void ExchangeServerOption()
      {
         // Fetches user mail information from Exchange Server.
         try
         {
            bool fieldsMissing = false;
            // Trim makes whitespace-only input count as empty. The port box is not checked for
            // this provider.
            if (
                  (UserNameBox.Text.Trim()
                     == string.Empty)
                      || (PasswordBox.Text.Trim()
                      == string.Empty)
                      || (hostBox.Text.Trim()
                      == string.Empty))
            {
               fieldsMissing = true;
            }

            if (fieldsMissing)
            {
               /* 
                * Showing an error message if any required field is empty.
                */
               string message =
                  GetString(
                      20440
                  );
               MessageBoxButtons buttons =
                  MessageBoxButtons.OK;
               DialogResult result =
                  MessageBox.Show(
                     message,
                     messageBoxCaption,
                     buttons,
                     MessageBoxIcon.Exclamation
                  );
               // The method returns before any network call, so no Client is created when a field
               // is missing.
               ResetControls();
               return;
            }

            /* 
             * Connecting to the Exchange server 
             * and getting the mailbox details.
             */
            try
            {
               // For admin accounts the mapping grid is cleared before connecting; otherwise the
               // status label is updated.
               if (adminAccountCheck.Checked)
                  ShowMailboxMapping(0);
               else UpdateStatusLabel(-1);
               // A nonzero setting is replaced with TLS 1.2 only. Zero, which is SystemDefault, is
               // left for the operating system to choose.
               int securityProtocol =
                  (int)ServicePointManager.SecurityProtocol;
               try
               {
                  if (securityProtocol != 0)
                  {
                     ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls12;
                  }
               }

               catch
               {
                  // Do nothing.
               }

               // The URL is a fixed prefix, the host text as typed (not trimmed) and a fixed
               // suffix.
               string serviceUrl =
                  GetString(
                      20578
                  ) + hostBox.Text +
                  GetString(
                      20595
                  );
               // The user text is split at the first match of one separator string, or of a second
               // one if the first is absent.
               int separatorIndex =
                  UserNameBox.Text.IndexOf(
                      GetString(
                          1144
                      )
                  );
               if (separatorIndex == -1)
               {
                  separatorIndex =
                     UserNameBox.Text.IndexOf(
                         GetString(
                             20632
                         )
                     );
               }

               string userName = string.Empty;
               string domain = string.Empty;
               if (separatorIndex != -1)
               {
                  // With the separator at index 4, characters 0 to 3 become the domain and
                  // everything from index 5 on becomes the user name.
                  domain =
                     UserNameBox.Text.Substring(
                         0,
                         separatorIndex
                      );
                  userName =
                     UserNameBox.Text.Substring(
                         separatorIndex + 1
                     );
               }
               else
               {
                  // With no separator, the whole text is the user name and the domain stays empty.
                  userName = UserNameBox.Text;
               }

               try
               {
                  domain = domain.Trim();
                  userName = userName.Trim();
               }
               catch
               {
                  // Do not do anything.
               }
               // Client is the shared field that later upload code uses and that ResetControls
               // disposes for its provider group. The password is passed as typed, without
               // trimming.
               Client = EWSClient.GetEWSClient(
                  serviceUrl,
                  userName,
                  PasswordBox.Text,
                  domain
               );
               Client.UseSlashAsFolderSeparator = true;
               // GetMailboxInfo makes a server request, so wrong credentials or an unreachable
               // host usually surface here and go to the catch below.
               MailboxInfo =
                  Client.GetMailboxInfo();
               if (Client is null)
               {
                  string noClientMessage =
                     GetString(
                         20635
                     );
                  MessageBoxButtons noClientButtons =
                     MessageBoxButtons.OK;
                  DialogResult noClientResult =
                     MessageBox.Show(
                        noClientMessage,
                        messageBoxCaption,
                        noClientButtons,
                        MessageBoxIcon.Exclamation
                     );
                  ResetControls();
                  return;
               }

               // targetMailbox keeps the connected account's mailbox info for the upload.
               targetMailbox = MailboxInfo;
               if (adminAccountCheck.Checked)
               {
                  try
                  {
                     // On success the admin path shows the mapping page and returns without
                     // uploading. If GetMailboxes throws, isRunning is not set and control falls
                     // through to StartExchangeUpload.
                     contacts = Client.GetMailboxes();
                     isRunning = true;
                     ShowMailboxMapping(1);
                     return;
                  }
                  catch
                  {
                     // Do nothing
                  }
               }
               else isRunning = false;
            }
            catch (Exception ex)
            {
               // The log line records the user text and the exception message, while the user sees
               // only a generic string-table message.
               AppendLogLine(UserNameBox.Text + " : " + ex.Message);
               /* 
                * Showing a message if the client or the mailbox
                * could not be reached.
                */
               string noClientMessage =
                  GetString(
                      20635
                  );
               MessageBoxButtons noClientButtons =
                  MessageBoxButtons.OK;
               MessageBox.Show(
                  noClientMessage,
                  messageBoxCaption,
                  noClientButtons,
                  MessageBoxIcon.Exclamation
               );
               ResetControls();
               return;
            }

            // This is reached for non-admin accounts, and for admin accounts whose mailbox list
            // could not be loaded.
            StartExchangeUpload();
         }
         catch (Exception)
         {
            // The outer catch handles anything thrown outside the connection block and still
            // returns the form to idle.
            string errorMessage =
               GetString(
                     20752
               );
            MessageBoxButtons errorButtons =
               MessageBoxButtons.OK;
            DialogResult errorResult =
               MessageBox.Show(
                  errorMessage,
                  messageBoxCaption,
                  errorButtons,
                  MessageBoxIcon.Exclamation
               );
            ResetControls();
         }
      }

      /// <summary>
      /// This is the same pattern as StartOffice365Upload, except the thread runs
      /// UploadToExchangeAsync and the host box is locked as well.
      /// </summary>
      private void StartExchangeUpload()
      {
         // Starts the Exchange upload thread,
         // marshalling the call to the UI thread when needed.
         try
         {
            if (!formPanel.InvokeRequired)
            {
               {
                  convertButton.Enabled = true;
                  exportThread =
                     new Thread(
                         new ThreadStart(
                             UploadToExchangeAsync
                         )
                     );
                  // The controls are locked before Start, so the user cannot edit them while the
                  // thread is starting.
                  if (exportThread != null)
                  {
                     convertButton.Text =
                        GetString(
                            1147
                        );
                     destinationBrowseButton.Enabled = false;
                     UserNameBox.Enabled =
                        false;
                     PasswordBox.Enabled =
                        false;
                     hostBox.Enabled =
                        false;
                  }

                  exportThread.Start();
               }
            }
            else
            {
               /*
                * Runs this method on the UI thread.
                */
               RefreshHandler refreshHandler =
                  new RefreshHandler(
                     StartExchangeUpload
                  );
               Invoke(refreshHandler);
            }
         }
         catch
         {
            ResetControls();
         }
      }

      /// <summary>
      /// On success, the host, imapPort, imapUserName and imapPassword fields hold the values that
      /// passed the test login, and StartConversion is called.
      /// </summary>
      public void IMAPOption()
      {
         // Checks the user's credentials against the IMAP server.
         try
         {
            bool fieldsMissing = false;
            if (
                  (UserNameBox.Text.Trim()
                     == string.Empty)
                  || (PasswordBox.Text.Trim()
                     == string.Empty)
               )
            {
               fieldsMissing = true;
            }

            if (fieldsMissing)
            {
               /* 
                * Showing an error message if the user name or password is empty.
                */
               string message =
                  string.Empty;
               // The message depends on the provider index; an index not listed here leaves the
               // message text empty.
               if (providerIndex == 15)
                  message =
                           GetString(
                               20825
                           );
               else if (providerIndex == 16)
                  message =
                           GetString(
                               20920
                           );
               else if (providerIndex == 34)
                  message =
                           GetString(
                               21015
                           );
               else if (providerIndex == 35)
                  message =
                           GetString(
                               21114
                           );
               else if (providerIndex == 36)
                  message =
                           GetString(
                               21217
                           );
               else if (providerIndex == 37)
                  message =
                           GetString(
                               21332
                           );
               MessageBoxButtons buttons =
                  MessageBoxButtons.OK;
               DialogResult result =
                  MessageBox.Show(
                     message,
                     messageBoxCaption,
                     buttons,
                     MessageBoxIcon.Exclamation
                  );
               ResetControls();
               return;
            }

            // Using Chilkat IMAP client.
            Chilkat.Imap chilkatIMap;

            try
            {
               chilkatIMap = new Chilkat.Imap();
               // The unlock key comes from the string table. A false result stops the method
               // before any connection is tried.
               bool unlocked =
                  chilkatIMap.UnlockComponent(
                      GetString(
                          21427
                  ));
               if (!unlocked)
               {
                  MessageBoxButtons buttons =
                     MessageBoxButtons.OK;
                  DialogResult result =
                     MessageBox.Show(
                        GetString(
                            21482
                        ),
                        messageBoxCaption,
                        buttons,
                        MessageBoxIcon.Error
                     );
                  ResetControls();
                  return;
               }
            }
            catch
            {
               MessageBoxButtons buttons =
                  MessageBoxButtons.OK;
               DialogResult result =
                  MessageBox.Show(
                     GetString(
                         21482
                     ),
                     messageBoxCaption,
                     buttons,
                     MessageBoxIcon.Error
                  );
               // This exception path returns after the message without calling ResetControls,
               // unlike the failed-unlock branch above.
               return;
            }

            try
            {
               UpdateStatusLabel(-1);
               // The fixed-host providers all use port 993, the IMAP-over-TLS port, and indices 15
               // and 34 share one host. An index not listed here keeps the host and imapPort from
               // an earlier run.
               if (providerIndex == 15
                     || providerIndex == 34)
               {
                  host =
                     GetString(
                         21590
                     );
                  imapPort = 993;
               }

               else if (providerIndex == 16)
               {
                  host =
                     GetString(
                         21640
                     );
                  imapPort = 993;
               }

               else if (providerIndex == 35)
               {
                  host =
                     GetString(
                         21679
                     );
                  imapPort = 993;
               }

               else if (providerIndex == 36)
               {
                  host =
                     GetString(
                         21736
                     );
                  imapPort = 993;
               }

               else if (providerIndex == 37)
               {
                  /* 
                   * Server name and port are taken from the form.
                   */
                  if ((hostBox.Text.Trim()
                        == string.Empty)
                        || (portBox.Text.Trim()
                           == string.Empty))
                  {
                     string portMessage =
                        string.Empty;
                     // An empty host takes priority: if both boxes are empty, only the host
                     // message is shown.
                     if (hostBox.Text.Trim()
                        == string.Empty)
                        portMessage =
                                 GetString(
                                     21799
                                 );
                     else portMessage =
                                 GetString(
                                     21856
                                 );
                     MessageBoxButtons portButtons =
                        MessageBoxButtons.OK;
                     DialogResult portResult =
                           MessageBox.Show(
                              portMessage,
                              messageBoxCaption,
                              portButtons,
                              MessageBoxIcon.Exclamation
                           );
                     ResetControls();
                     return;
                  }

                  host =
                     hostBox.Text;
                  int
                     port =
                        993;
                  // A text that is not an integer falls back to 993, for example "abc" gives 993
                  // and "143" gives 143. Any parsed integer is used without a range check.
                  if (!int.TryParse(
                     portBox.Text,
                     out port
                  ))
                     port = 993;
                  imapPort =
                              port;
               }

               // The credentials are stored untrimmed in fields so that the conversion logs in
               // with exactly what was tested here.
               imapUserName =
                  UserNameBox.Text;
               imapPassword =
                  PasswordBox.Text;
               string loginName =
                  imapUserName;
               // Ssl is set to true, so TLS starts at connect time on the chosen port.
               chilkatIMap.Ssl = true;
               chilkatIMap.Port = imapPort;
               bool connected =
                  chilkatIMap.Connect(
                     host
                  );
               /*
                * If connected -> login
                */
               bool loggedIn = true;
               if (connected)
               {
                  // The session only tests the credentials and is closed right after, whether or
                  // not the login succeeded.
                  loggedIn =
                     chilkatIMap.Login(
                         loginName,
                         imapPassword
                     );
                  /*
                   * Disconnect the user after the login, also after a refused one.
                   */
                  chilkatIMap.Disconnect();
               }

               // loggedIn starts as true, so a failed connect alone is enough to enter this
               // branch.
               if (
                     (connected
                            == false
                     ) ||
                     (
                           loggedIn
                           == false
                     )
               )
               {
                  // Only index 36 retries, first with one alternative host and then with a second;
                  // other indices show their error at once.
                  if (providerIndex == 36)
                  {
                     /*
                      * Retrying with an alternative server name.
                      */
                     host =
                        GetString(
                            21921
                        );
                     // Each retry overwrites the host field, so the host that finally succeeds is
                     // the one kept for the conversion.
                     imapPort = 993;
                     imapUserName =
                     UserNameBox.Text;
                     imapPassword =
                     PasswordBox.Text;
                     loginName =
                     imapUserName;
                     chilkatIMap.Ssl = true;
                     chilkatIMap.Port = imapPort;
                     connected =
                        chilkatIMap.Connect(
                           host
                        );
                     loggedIn = true;
                     if (connected)
                     {
                        loggedIn =
                              chilkatIMap.Login(
                                 loginName,
                                 imapPassword
                              );
                        chilkatIMap.Disconnect();
                     }

                     if (
                           (connected
                                    == false
                           ) ||
                           (
                                 loggedIn
                                 == false
                           )
                     )
                     {
                        /*
                         * Retrying with a second alternative server name.
                         */
                        host =
                           GetString(
                               21984
                           );
                        imapPort = 993;
                        imapUserName =
                        UserNameBox.Text;
                        imapPassword =
                        PasswordBox.Text;
                        loginName =
                        imapUserName;
                        chilkatIMap.Ssl = true;
                        chilkatIMap.Port = imapPort;
                        connected =
                           chilkatIMap.Connect(
                              host
                           );
                        loggedIn = true;
                        if (connected)
                        {
                           loggedIn =
                                 chilkatIMap.Login(
                                    loginName,
                                    imapPassword
                                 );
                           chilkatIMap.Disconnect();
                        }

                        if (
                              (connected
                                       == false
                              ) ||
                              (
                                    loggedIn
                                    == false
                              )
                        )
                        {
                           /* 
                            * Server not reachable or login refused.
                            */
                           MessageBoxButtons errorButtons =
                              MessageBoxButtons.OK;
                           // The error message depends on the provider; an index outside these
                           // groups gets no message but is still reset.
                           if (providerIndex == 15
                                    || providerIndex == 34)
                           {
                              DialogResult errorResult =
                                 MessageBox.Show(
                                    GetString(
                                        22047
                                    ),
                                    messageBoxCaption,
                                    errorButtons,
                                    MessageBoxIcon.Exclamation
                                 );
                           }

                           else if (providerIndex == 16)
                           {
                              DialogResult errorResult2 =
                                 MessageBox.Show(
                                    GetString(
                                        22487
                                    ),
                                    messageBoxCaption,
                                    errorButtons,
                                    MessageBoxIcon.Exclamation
                                 );
                           }

                           else if (providerIndex == 35 ||
                                    providerIndex == 36 ||
                                    providerIndex == 37)
                              MessageBox.Show(
                                    GetString(
                                        22993
                                    ),
                                    messageBoxCaption,
                                    errorButtons,
                                    MessageBoxIcon.Exclamation
                                 );
                           // The return after the reset keeps StartConversion from running after
                           // the last retry fails.
                           ResetControls();
                           return;
                        }
                     }
                  }
                  else
                  {
                     /* 
                      * Server not reachable or login refused.
                      */
                     MessageBoxButtons errorButtons =
                        MessageBoxButtons.OK;
                     if (providerIndex == 15
                              || providerIndex == 34)
                     {
                        DialogResult errorResult =
                           MessageBox.Show(
                              GetString(
                                  22047
                              ),
                              messageBoxCaption,
                              errorButtons,
                              MessageBoxIcon.Exclamation
                           );
                     }

                     else if (providerIndex == 16)
                     {
                        DialogResult errorResult2 =
                           MessageBox.Show(
                              GetString(
                                  22487
                              ),
                              messageBoxCaption,
                              errorButtons,
                              MessageBoxIcon.Exclamation
                           );
                     }

                     else if (providerIndex == 35 ||
                              providerIndex == 36 ||
                              providerIndex == 37)
                     {
                        DialogResult errorResult3 =
                           MessageBox.Show(
                              GetString(
                                  22993
                              ),
                              messageBoxCaption,
                              errorButtons,
                              MessageBoxIcon.Exclamation
                           );
                     }
                     // This is the no-retry failure path for every provider except 36.
                     ResetControls();
                     return;
                  }
               }
               else
               {
                  // loginName was copied from imapUserName, so this assignment leaves the stored
                  // name unchanged.
                  imapUserName =
                  loginName;
               }
            }
            catch
            {
               // This catch covers exceptions from the Chilkat calls and the port parsing, and
               // reports them with the same per-provider message as a refused login.
               MessageBoxButtons errorButtons =
                  MessageBoxButtons.OK;
               if (providerIndex == 15
                  || providerIndex == 34)
               {
                  DialogResult errorResult =
                      MessageBox.Show(
                         GetString(
                             22047
                         ),
                         messageBoxCaption,
                         errorButtons,
                         MessageBoxIcon.Exclamation
                      );
               }

               else if (providerIndex == 16)
                  MessageBox.Show(
                     GetString(
                         22487
                     ),
                     messageBoxCaption,
                     errorButtons,
                     MessageBoxIcon.Exclamation
                  );
               else if (providerIndex == 35 ||
                        providerIndex == 36 ||
                        providerIndex == 37)
                  MessageBox.Show(
                     GetString(
                         22993
                     ),
                     messageBoxCaption,
                     errorButtons,
                     MessageBoxIcon.Exclamation
                  );
               ResetControls();
               return;
            }

            /*
             * Server name and credentials are valid, 
             * so start the conversion.
             */
            StartConversion();
         }
         catch
         {
            // The outer catch reports anything thrown elsewhere, including from StartConversion,
            // with a generic message and resets the form.
            string errorMessage =
               GetString(
                  20752
               );
            MessageBoxButtons errorButtons =
               MessageBoxButtons.OK;
            DialogResult errorResult =
               MessageBox.Show(
                  errorMessage,
                  messageBoxCaption,
                  errorButtons,
                  MessageBoxIcon.Exclamation
               );
            ResetControls();
         }
      }
   }
}
