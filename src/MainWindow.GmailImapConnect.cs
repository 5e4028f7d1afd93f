/*
 * Checks the user's mail credentials and makes sure a destination folder exists on the mail server
 * before a conversion is started. It reads the provider, user name, password, host, port and
 * folder from the form. GmailOption is the entry point. For providers 15 and 34 with gmailApiCheck
 * ticked, it gets an OAuth access token through GmailServiceFactory. Otherwise it runs
 * TestImapConnection with the MailBee Imap class, and if that fails it repeats the same checks
 * with the Aspose ImapClient. Both paths write the form fields host, imapPort, imapUserName,
 * imapPassword and folderCreated, and failures end in a warning box followed by ResetControls.
 */
using Aspose.Email.Clients.Imap;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using GoogleServices;
using MailBee.ImapMail;
using System;
using System.IO;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns false after a warning when the user name or password is blank. Otherwise it
        /// returns the final value of connectFailed. It makes up to three attempts: first the
        /// provider's primary host; then a second attempt, on an alternate host for providers 35
        /// and 36 or the same host for the others; then a third host, for provider 36 only. Each
        /// attempt connects, logs in, selects a fixed folder, looks for the target folder and
        /// creates it if missing.
        /// </summary>
        private bool TestImapConnection()
        {
            // Declared outside the try so the catch can disconnect it; it stays null if the
            // exception came before construction, hence the null-conditional call.
            Imap imap = null;
            // Single result flag shared by all stages: each retry stage clears it before running,
            // so the value returned reflects only the last stage that ran.
            bool connectFailed = false;

            if (string.IsNullOrWhiteSpace(UserNameBox.Text) || string.IsNullOrWhiteSpace(PasswordBox.Text))
            {
                string credentialsMessage = string.Empty;

                // The warning text depends on the provider; a provider not listed here leaves an
                // empty message in the box.
                if (providerIndex == 15)
                    credentialsMessage = StringTable.Get(20825);
                else if (providerIndex == 16)
                    credentialsMessage = StringTable.Get(20920);
                else if (providerIndex == 34)
                    credentialsMessage = StringTable.Get(21015);
                else if (providerIndex == 35)
                    credentialsMessage = StringTable.Get(21114);
                else if (providerIndex == 36)
                    credentialsMessage = StringTable.Get(21217);
                else if (providerIndex == 37)
                    credentialsMessage = StringTable.Get(21332);

                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(credentialsMessage, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                // Puts the form back into an editable state before reporting failure to the
                // caller.
                this.ResetControls();
                return false;
            }
            else
            {
                // Read once here; a stage may replace it with a prefixed name, so later stages
                // re-read the text box.
                string folderName = folderTextBox.Text;

                try
                {
                    UpdateStatusLabel(-1);

                    string suffix = string.Empty;
                    string loginName;

                    // Per-provider settings: an optional suffix for bare user names, a host from
                    // the string table and port 993. Providers 15 and 34 share one entry. A
                    // provider not listed keeps whatever host and imapPort were set before.
                    if (providerIndex == 15 || providerIndex == 34)
                    {
                        suffix = StringTable.Get(21569);
                        host = StringTable.Get(21590);
                        imapPort = 993;
                    }
                    else if (providerIndex == 16)
                    {
                        suffix = StringTable.Get(21619);
                        host = StringTable.Get(21640);
                        imapPort = 993;
                    }
                    else if (providerIndex == 35)
                    {
                        suffix = "";
                        host = StringTable.Get(21679);
                        imapPort = 993;
                    }
                    else if (providerIndex == 36)
                    {
                        suffix = "";
                        host = StringTable.Get(21736);
                        imapPort = 993;
                    }
                    else if (providerIndex == 37)
                    {
                        // Provider 37 takes host and port from the form; the host is checked
                        // first, so with both blank the host message is the one shown.
                        if (hostBox.Text.Trim() == string.Empty || portBox.Text.Trim() == string.Empty)
                        {
                            string hostPortMessage = string.Empty;

                            if (hostBox.Text.Trim() == string.Empty)
                                hostPortMessage = StringTable.Get(21799);
                            else
                                hostPortMessage = StringTable.Get(21856);

                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show(hostPortMessage, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                            this.ResetControls();
                            return false;
                        }

                        suffix = "";
                        host = hostBox.Text;

                        // The parse result is not checked; for a non-numeric entry TryParse sets
                        // imapPort to 0 and the connect below uses that.
                        int.TryParse(portBox.Text, out imapPort);
                    }

                    // Stored in form fields so the retry stages, which do not read the text boxes,
                    // log in with the same credentials.
                    imapUserName = UserNameBox.Text;
                    imapPassword = PasswordBox.Text;
                    loginName = imapUserName;

                    imap = new Imap();

                    if (imap.Connect(host, imapPort))
                    {
                        bool loggedIn = false;

                        // The suffix is added only when the lower-cased, trimmed name does not
                        // already contain it. For example, a bare name "alice" is sent as "alice"
                        // plus the suffix, and loginName keeps that form. With an empty suffix
                        // Contains is true, so the name is sent as typed.
                        if (imapUserName.ToLower().Trim().Contains(suffix))
                        {
                            loggedIn = imap.Login(loginName, imapPassword);
                        }
                        else
                        {
                            loggedIn = imap.Login(loginName + suffix, imapPassword);
                            loginName += suffix;
                        }

                        if (loggedIn)
                        {
                            // A fixed folder from the string table is selected before listing, and
                            // the listing is filtered by the target folder name.
                            imap.SelectFolder(StringTable.Get(23279));
                            FolderCollection folders = imap.DownloadFolders(false, null, folderName);

                            // An empty result means the target folder was not found.
                            if (folders.Count == 0)
                            {
                                // If the plain name cannot be created, a second try uses a
                                // string-table prefix plus the name, for example prefix +
                                // "Archive". Only that prefixed success updates the shown path and
                                // sets folderCreated.
                                if (!imap.CreateFolder(folderName))
                                {
                                    connectFailed = true;
                                }

                                if (connectFailed)
                                {
                                    folderName = StringTable.Get(23290) + folderName;

                                    if (imap.CreateFolder(folderName))
                                    {
                                        connectFailed = false;
                                        SetPathText(folderName);
                                        folderCreated = true;
                                    }
                                }
                            }

                            // imapUserName becomes the suffixed login only on success; after a
                            // failure it stays the raw text, and that is what the retry stages log
                            // in with.
                            if (!connectFailed)
                                imapUserName = loginName;
                        }
                        else
                        {
                            connectFailed = true;
                        }

                        // Reached only when Connect returned true; exceptions are handled by the
                        // catch instead.
                        imap.Disconnect();
                    }
                }
                catch (Exception)
                {
                    connectFailed = true;  // Only when an exception occurs
                    // Disconnect errors are swallowed so they cannot replace the failure already
                    // recorded.
                    try { imap?.Disconnect(); } catch { }
                }

                if (connectFailed)
                {
                    // Second stage: providers 35 and 36 switch to an alternate host, and every
                    // other provider retries the same host and port. No suffix logic is applied
                    // here.
                    if (providerIndex == 35)
                    {
                        host = StringTable.Get(23303);
                        imapPort = 993;
                    }
                    else if (providerIndex == 36)
                    {
                        host = StringTable.Get(21921);
                        imapPort = 993;
                    }

                    connectFailed = false;

                    try
                    {
                        // Re-read because the first stage may have replaced folderName with the
                        // prefixed form.
                        folderName = folderTextBox.Text;

                        imap = new Imap();
                        if (imap.Connect(host, imapPort))
                        {
                            bool loggedIn = false;

                            loggedIn = imap.Login(imapUserName, imapPassword);

                            if (loggedIn)
                            {
                                imap.SelectFolder(StringTable.Get(23279));
                                FolderCollection folders = imap.DownloadFolders(false, null, folderName);

                                if (folders.Count == 0)
                                {
                                    if (!imap.CreateFolder(folderName))
                                    {
                                        connectFailed = true;
                                    }

                                    if (connectFailed)
                                    {
                                        folderName = StringTable.Get(23290) + folderName;

                                        if (imap.CreateFolder(folderName))
                                        {
                                            connectFailed = false;
                                            SetPathText(folderName);
                                            folderCreated = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                connectFailed = true;
                            }

                            imap.Disconnect();
                        }
                    }
                    catch
                    {
                        connectFailed = true;
                        try { imap?.Disconnect(); } catch { }
                    }
                }

                // Third stage, only for provider 36 when the second stage also failed, against yet
                // another host from the string table.
                if (connectFailed && providerIndex == 36)
                {
                    if (providerIndex == 36)
                    {
                        host = StringTable.Get(21984);
                        imapPort = 993;
                    }
                    connectFailed = false;
                    try
                    {
                        folderName = folderTextBox.Text;

                        imap = new Imap();
                        if (imap.Connect(host, imapPort))
                        {
                            bool loggedIn = false;

                            loggedIn = imap.Login(imapUserName, imapPassword);

                            if (loggedIn)
                            {
                                imap.SelectFolder(StringTable.Get(23279));
                                FolderCollection folders = imap.DownloadFolders(false, null, folderName);

                                if (folders.Count == 0)
                                {
                                    if (!imap.CreateFolder(folderName))
                                    {
                                        connectFailed = true;
                                    }

                                    if (connectFailed)
                                    {
                                        folderName = StringTable.Get(23290) + folderName;

                                        if (imap.CreateFolder(folderName))
                                        {
                                            connectFailed = false;
                                            SetPathText(folderName);
                                            folderCreated = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                connectFailed = true;
                            }

                            imap.Disconnect();
                        }
                    }
                    catch
                    {
                        connectFailed = true;
                        try { imap?.Disconnect(); } catch { }
                    }
                }

                if (connectFailed)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Entry point that validates the account and then calls StartConversionDeferred. With the
        /// API option it uses OAuth only and needs no password. Otherwise a TestImapConnection
        /// success sets connectionState to 1, and a failure sets it to 0 and repeats the host and
        /// folder checks with ImapClient. Each failing path warns the user and calls ResetControls.
        /// </summary>
        public void GmailOption()
        {
            // Early return if condition is met
            if ((providerIndex == 15 || providerIndex == 34) && gmailApiCheck.Checked)
            {
                try
                {
                    // Cleared first so the list holds only the account from this run.
                    addedAccounts.Clear();

                    if (string.IsNullOrWhiteSpace(UserNameBox.Text))
                    {
                        string hostPortMessage = string.Empty;

                        if (providerIndex == 15)
                            hostPortMessage = StringTable.Get(20825);
                        else if (providerIndex == 34)
                            hostPortMessage = StringTable.Get(23360);

                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(hostPortMessage, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                        this.ResetControls();
                        return;
                    }

                    UpdateStatusLabel(-1);

                    string newAccessToken = string.Empty;

                    // Token storage lives in a subdirectory of dataDirectory, which is created
                    // before the factory is given its path.
                    if (!Directory.Exists(dataDirectory + StringTable.Get(23477)))
                    {
                        Directory.CreateDirectory(dataDirectory + StringTable.Get(23477));
                    }

                    // The factory fills newAccessToken and credential through ref parameters;
                    // accessToken is replaced only when a non-empty token comes back.
                    gmailService = GmailServiceFactory.CreateGmailService(applicationName, clientId, clientSecret2, defaultSignature, UserNameBox.Text, dataDirectory, tokenFile, ref newAccessToken, ref credential, dataDirectory + StringTable.Get(23477));

                    // StartConversionDeferred below still runs when no token was returned; only an
                    // exception stops this path.
                    if (newAccessToken.Length > 0)
                    {
                        accessToken = newAccessToken;

                        string email = UserNameBox.Text;

                        // A name without '@' gets the same suffix string that the IMAP path uses
                        // for providers 15 and 34. For example, "alice" is recorded as "alice"
                        // plus that suffix in both addedAccounts and imapUserName.
                        if (email.IndexOf('@') == -1)
                        {
                            addedAccounts.Add(UserNameBox.Text + StringTable.Get(21569));
                            imapUserName = UserNameBox.Text + StringTable.Get(21569);
                        }
                        else
                        {
                            addedAccounts.Add(UserNameBox.Text);
                            imapUserName = UserNameBox.Text;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from directory creation or the factory is shown with its own
                    // message, and the conversion is not started.
                    MessageBox.Show(ex.Message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.ResetControls();
                    return;
                }
                StartConversionDeferred();
                return;
            }

            bool imapConnected = TestImapConnection();
            if (imapConnected)
            {
                // Success of the MailBee check is recorded as state 1; the ImapClient path below
                // leaves it at 0.
                connectionState = 1;
                StartConversionDeferred();
                return;
            }
            else
            {
                // Declared outside the try blocks so each catch can dispose the previous client
                // before building a new one.
                ImapClient client = null;
                connectionState = 0;

                try
                {
                    string credentialsMessage;

                    // Same blank-field check and provider messages as in TestImapConnection.
                    if (string.IsNullOrWhiteSpace(UserNameBox.Text) || string.IsNullOrWhiteSpace(PasswordBox.Text))
                    {
                        credentialsMessage = string.Empty;

                        if (providerIndex == 15)
                            credentialsMessage = StringTable.Get(20825);
                        else if (providerIndex == 16)
                            credentialsMessage = StringTable.Get(20920);
                        else if (providerIndex == 34)
                            credentialsMessage = StringTable.Get(21015);
                        else if (providerIndex == 35)
                            credentialsMessage = StringTable.Get(21114);
                        else if (providerIndex == 36)
                            credentialsMessage = StringTable.Get(21217);
                        else if (providerIndex == 37)
                            credentialsMessage = StringTable.Get(21332);

                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(credentialsMessage, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                        this.ResetControls();
                        return;
                    }

                    string folderName = folderTextBox.Text;

                    try
                    {
                        UpdateStatusLabel(-1);

                        string suffix = string.Empty;
                        string loginName;

                        // Same provider table as in TestImapConnection, so host and imapPort are
                        // reset to the primary values even if the MailBee stages changed them.
                        if (providerIndex == 15 || providerIndex == 34)
                        {
                            suffix = StringTable.Get(21569);
                            host = StringTable.Get(21590);
                            imapPort = 993;
                        }
                        else if (providerIndex == 16)
                        {
                            suffix = StringTable.Get(21619);
                            host = StringTable.Get(21640);
                            imapPort = 993;
                        }
                        else if (providerIndex == 35)
                        {
                            suffix = "";
                            host = StringTable.Get(21679);
                            imapPort = 993;
                        }
                        else if (providerIndex == 36)
                        {
                            suffix = "";
                            host = StringTable.Get(21736);
                            imapPort = 993;
                        }
                        else if (providerIndex == 37)
                        {
                            if (hostBox.Text.Trim() == string.Empty || portBox.Text.Trim() == string.Empty)
                            {
                                string hostPortMessage = string.Empty;

                                if (hostBox.Text.Trim() == string.Empty)
                                    hostPortMessage = StringTable.Get(21799);
                                else
                                    hostPortMessage = StringTable.Get(21856);

                                MessageBoxButtons buttons = MessageBoxButtons.OK;
                                MessageBox.Show(hostPortMessage, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                                this.ResetControls();
                                return;
                            }

                            suffix = "";
                            host = hostBox.Text;

                            int.TryParse(portBox.Text, out imapPort);
                        }

                        imapUserName = UserNameBox.Text;
                        imapPassword = PasswordBox.Text;
                        loginName = imapUserName;

                        // Same suffix rule as in TestImapConnection. The credentials go to the
                        // ImapClient constructor, and any failure from here down to Dispose falls
                        // into the catch that retries.
                        if (imapUserName.ToLower().Trim().Contains(suffix))
                        {
                            client = new ImapClient(host, imapPort, loginName, imapPassword);
                        }
                        else
                        {
                            client = new ImapClient(host, imapPort, loginName + suffix, imapPassword);
                            loginName += suffix;
                        }

                        // The first attempt allows 40000, longer than the 15000 set on the retry
                        // clients.
                        client.Timeout = 40000;
                        // Any exception from fetching the fixed folder's info counts as a
                        // connection failure and triggers the retry path.
                        client.GetFolderInfo(StringTable.Get(23522));

                        // If creating the plain name throws, the prefixed name is tried. If that
                        // also throws, the exception reaches the outer catch and starts the
                        // retries.
                        if (!client.ExistFolder(folderName))
                        {
                            try
                            {
                                client.CreateFolder(folderName);
                            }
                            catch
                            {
                                folderName = StringTable.Get(23290) + folderName;
                                client.CreateFolder(folderName);
                                SetPathText(folderName);
                                folderCreated = true;
                            }
                        }

                        client.Dispose();
                        // Only reached after every step succeeded, so the suffixed login is
                        // recorded only for a working account.
                        imapUserName = loginName;
                    }
                    catch (Exception)
                    {
                        // Retry path with the same host choice as the MailBee second stage: an
                        // alternate host for providers 35 and 36, the same host for the others. It
                        // logs in with imapUserName, which still holds the unsuffixed text.
                        if (providerIndex == 35)
                        {
                            host = StringTable.Get(23303);
                            imapPort = 993;
                        }
                        else if (providerIndex == 36)
                        {
                            host = StringTable.Get(21921);
                            imapPort = 993;
                        }

                        try
                        {
                            folderName = folderTextBox.Text;

                            // The failed client is disposed before it is replaced.
                            if (client != null)
                                client.Dispose();
                            client = new ImapClient(host, imapPort, imapUserName, imapPassword);
                            client.Timeout = 15000;
                            client.GetFolderInfo(StringTable.Get(23522));

                            if (!client.ExistFolder(folderName))
                            {
                                try
                                {
                                    client.CreateFolder(folderName);
                                }
                                catch
                                {
                                    folderName = StringTable.Get(23290) + folderName;
                                    client.CreateFolder(folderName);
                                    SetPathText(folderName);
                                    folderCreated = true;
                                }
                            }

                            client.Dispose();
                        }
                        catch
                        {
                            // Every provider except 36 stops after the second failure with its own
                            // warning. Provider 36 goes on to the third host.
                            if (providerIndex != 36)
                            {
                                MessageBoxButtons buttons = MessageBoxButtons.OK;

                                if (providerIndex == 15 || providerIndex == 34)
                                    MessageBox.Show(StringTable.Get(22047), messageBoxCaption, buttons, MessageBoxIcon.Warning);
                                else if (providerIndex == 16)
                                    MessageBox.Show(StringTable.Get(22487), messageBoxCaption, buttons, MessageBoxIcon.Warning);
                                else if (providerIndex == 35 || providerIndex == 36 || providerIndex == 37)
                                    MessageBox.Show(StringTable.Get(22993), messageBoxCaption, buttons, MessageBoxIcon.Warning);

                                this.ResetControls();
                                return;
                            }

                            // Third host for provider 36, matching the third MailBee stage.
                            host = StringTable.Get(21984);
                            imapPort = 993;

                            try
                            {
                                folderName = folderTextBox.Text;

                                if (client != null)
                                    client.Dispose();
                                client = new ImapClient(host, imapPort, imapUserName, imapPassword);
                                client.Timeout = 15000;
                                client.GetFolderInfo(StringTable.Get(23522));

                                if (!client.ExistFolder(folderName))
                                {
                                    try
                                    {
                                        client.CreateFolder(folderName);
                                    }
                                    catch
                                    {
                                        folderName = StringTable.Get(23290) + folderName;
                                        client.CreateFolder(folderName);
                                        SetPathText(folderName);
                                        folderCreated = true;
                                    }
                                }

                                client.Dispose();
                            }
                            catch
                            {
                                // The final failure for provider 36 ends here with a warning and a
                                // form reset.
                                MessageBoxButtons buttons = MessageBoxButtons.OK;

                                if (providerIndex == 15 || providerIndex == 34)
                                    MessageBox.Show(StringTable.Get(22047), messageBoxCaption, buttons, MessageBoxIcon.Warning);
                                else if (providerIndex == 16)
                                    MessageBox.Show(StringTable.Get(22487), messageBoxCaption, buttons, MessageBoxIcon.Warning);
                                else if (providerIndex == 35 || providerIndex == 36 || providerIndex == 37)
                                    MessageBox.Show(StringTable.Get(22993), messageBoxCaption, buttons, MessageBoxIcon.Warning);

                                this.ResetControls();
                                return;
                            }
                        }
                    }

                    // Reached when any attempt succeeded; connectionState stays 0 on this path.
                    StartConversionDeferred();
                }
                catch (Exception)
                {
                    // Catches exceptions outside the inner handlers, including any thrown by
                    // StartConversionDeferred, and shows one generic message.
                    string message = StringTable.Get(20752);
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(message, messageBoxCaption, buttons, MessageBoxIcon.Warning);
                    this.ResetControls();
                }
            }
        }
    }
}
