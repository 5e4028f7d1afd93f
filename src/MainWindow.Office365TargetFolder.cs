/*
 * Gets a fresh OAuth token silently from the shared authentication app, rebuilds the shared EWS
 * client and mailbox info with it, and then maps a source folder path onto a folder in the
 * Exchange Online mailbox, reusing an existing folder or creating one. When merging is on, a path
 * ending in one of several string-table suffixes goes straight to the matching well-known mailbox
 * folder. Otherwise the path is searched for a standard folder marker, the marker is cut out, and
 * the rest is created under that well-known folder, or under the root if nothing matches. Without
 * merging, the path is placed under outputPath beneath the calendar, contacts or root folder. The
 * result comes back through the ref parameter, and the Client, Credential and MailboxInfo fields
 * are replaced as a side effect, so later writes use the state set here.
 */
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static GoogleServices.StringTable;

namespace WLMConverterWizard
{
    public partial class MainWindow
    {
        /// <summary>
        /// Connects the EWS client for Exchange Online and resolves or creates the target folder for the given path.
        /// A failure goes to the caller, whose catch logs it for the message, so nothing is written with a stale client or folder.
        /// </summary>
        private void ResolveTargetFolder(int sourceType, string mailboxName, ref ExchangeFolderInfo targetFolder, string folderPath, string rootFolderName, bool extraOption1, bool isContacts, bool isCalendar, bool extraOption2, bool extraOption3, bool extraOption4)
        {
            try
            {
                // The previous client is disposed before it is replaced. Any exception is
                // swallowed, including one from a Client that was never set, so reconnecting
                // always goes ahead.
                try { Client.Dispose(); } catch { }
                // A single-entry scope list built from string-table entry 30485, used for the
                // silent token request.
                string[] scopesArray = new string[] { GetString(30485) };
                var accountsTask = AuthApp.GetAccountsAsync();
                // Reading Result blocks the calling thread until the cached account list is
                // available.
                var accounts = accountsTask.Result;
                // Asks for a token for the first cached account, or for null when none is cached.
                // WithForceRefresh(true) makes the token come fresh from the identity service
                // instead of the token cache, and Result blocks again until the request finishes
                // or throws.
                var authResultTask = AuthApp.AcquireTokenSilent(scopesArray, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync();
                var authResult = authResultTask.Result;
                string accessToken = authResult.AccessToken;
                // The access token is wrapped as the network credential kept in the shared
                // Credential field.
                Credential = new OAuthNetworkCredential(accessToken);
                // Builds the client from the OAuth credential, or from the user name and password
                // boxes when no credential is present.
                if (Credential != null) Client = EWSClient.GetEWSClient(ServiceUrl, Credential);
                else Client = EWSClient.GetEWSClient(ServiceUrl, UserNameBox.Text, PasswordBox.Text);

                // Folder paths given to FolderExists and CreateFolder are read with this setting
                // on. The typed calendar and contacts creates below switch it off for their single
                // call and turn it back on right after, so every other call sees it on.
                Client.UseSlashAsFolderSeparator = true;
                // Loads mailbox info for the signed-in user. Its well-known folder URIs are the
                // parents for every lookup and create below.
                MailboxInfo = Client.GetMailboxInfo(UserNameBox.Text);
                // Impersonation is considered only when the admin box is checked and the source
                // type is 11 or 23.
                if (adminAccountCheck.Checked && (sourceType == 11 || sourceType == 23))
                {
                    // A mailbox name equal to string-table entry 4265 keeps the signed-in mailbox.
                    // Any other name impersonates that mailbox by SMTP address and reloads
                    // MailboxInfo, so the folder URIs below point into the impersonated mailbox.
                    if (mailboxName != GetString(4265))
                    {
                        Client.ImpersonateUser(ItemChoice.SmtpAddress, mailboxName); MailboxInfo = Client.GetMailboxInfo(mailboxName);
                    }
                }
                try
                {
                    // fullPath starts as a copy of folderPath. The branches below cut markers out
                    // of fullPath, while folderPath is used only for the suffix checks.
                    string fullPath = folderPath;
                    if (mergeFoldersCheck.Checked)
                    {
                        // With a non-empty root name, every occurrence of that name followed by
                        // entry 1144 is removed. folderPath is updated too, so the suffix checks
                        // below see the trimmed path.
                        if (rootFolderName.Length > 0)
                        {
                            fullPath = fullPath.Replace(rootFolderName + GetString(1144), "");
                            folderPath = fullPath;
                        }
                        // Default standard-folder names from the string table. The searches in the
                        // fallback branch use them joined with entry 1144.
                        string deletedItemsName = GetString(27497);
                        string inboxName = GetString(23522);
                        string outboxName = GetString(27524);
                        string draftsName = GetString(27537);
                        string sentName = GetString(27550);
                        string calendarName = GetString(27571);
                        string contactsName = GetString(4272);

                        // When translation is checked, the names are passed by reference, so
                        // LoadStandardFolderNames can replace them. Only the fallback searches use
                        // these variables, while the suffix checks below still use the fixed
                        // string-table entries.
                        if (translateFoldersCheck.Checked) {
                            LoadStandardFolderNames(ref deletedItemsName, ref inboxName, ref outboxName, ref draftsName, ref sentName, ref calendarName, ref contactsName);
                        }

                        try
                        {
                            string fp = folderPath;
                            // The checks run in order and the first match wins, each comparing the
                            // lower-cased path. The isCalendar and isContacts flags are tested
                            // only in the calendar and contacts conditions. So with isCalendar
                            // true, a path that ends in the inbox suffix still goes to the inbox,
                            // because that check comes earlier.
                            if (fp.ToLower().EndsWith(GetString(27627))) targetFolder = Client.GetFolderInfo(MailboxInfo.NotesUri);
                            else if (fp.ToLower().EndsWith(GetString(27599))) targetFolder = Client.GetFolderInfo(MailboxInfo.TasksUri);
                            else if (fp.ToLower().EndsWith(GetString(23522))) targetFolder = Client.GetFolderInfo(MailboxInfo.InboxUri);
                            else if (fp.ToLower().EndsWith(GetString(27497))) targetFolder = Client.GetFolderInfo(MailboxInfo.DeletedItemsUri);
                            else if (fp.ToLower().EndsWith(GetString(27537))) targetFolder = Client.GetFolderInfo(MailboxInfo.DraftsUri);
                            else if (fp.ToLower().EndsWith(GetString(27550)) || fp.ToLower().EndsWith(GetString(27638))) targetFolder = Client.GetFolderInfo(MailboxInfo.SentItemsUri);
                            else if (fp.ToLower().EndsWith(GetString(27524))) targetFolder = Client.GetFolderInfo(MailboxInfo.OutboxUri);
                            else if (fp.ToLower().EndsWith(GetString(30580))) targetFolder = Client.GetFolderInfo(MailboxInfo.JournalUri);
                            else if ((fp.ToLower().EndsWith(GetString(27571)) && !fp.ToLower().EndsWith(GetString(30595))) || isCalendar) targetFolder = Client.GetFolderInfo(MailboxInfo.CalendarUri);
                            else if ((fp.ToLower().EndsWith(GetString(4272)) && !fp.ToLower().EndsWith(GetString(30614))) || isContacts) targetFolder = Client.GetFolderInfo(MailboxInfo.ContactsUri);
                            else
                            {
                                // Reached only when no suffix matched. Each branch below searches
                                // the whole path case-insensitively for a marker and removes it.
                                // It then replaces every entry 1144 with entry 20632, looks the
                                // result up under the matching well-known folder, creates it there
                                // when the lookup gives null, and returns.
                                if (fullPath.IndexOf(GetString(30633), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // The position comes from entry 30646, not from the 30633
                                    // entry tested above. A match removes a fixed 6 characters at
                                    // its first occurrence, and the Replace after it strips any
                                    // remaining occurrences.
                                    int startIndex = fullPath.IndexOf(GetString(30646), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 6);
                                    fullPath = fullPath.Replace(GetString(30646), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    // The boolean result is not read. Whether targetFolder came
                                    // back null decides if the folder is created.
                                    bool fe = Client.FolderExists(MailboxInfo.NotesUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.NotesUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30659), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    int startIndex = fullPath.IndexOf(GetString(30672), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 6);
                                    fullPath = fullPath.Replace(GetString(30672), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.TasksUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.TasksUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30685), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(inboxName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // The possibly translated inbox name plus its trailing entry
                                    // 1144 is removed first, taking the name length plus one
                                    // characters, so a 5-character name removes 6. Then 6
                                    // characters at marker 30685 are removed, and every entry
                                    // 30698 is stripped.
                                    int startIndex = fullPath.IndexOf(inboxName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, inboxName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(30685), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 6);
                                    fullPath = fullPath.Replace(GetString(30698), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.InboxUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.InboxUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30711), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(deletedItemsName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Same pattern for deleted items: the name plus one character,
                                    // then a fixed 14 characters at marker 30711, then every entry
                                    // 30740.
                                    int startIndex = fullPath.IndexOf(deletedItemsName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, deletedItemsName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(30711), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 14);
                                    fullPath = fullPath.Replace(GetString(30740), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.DeletedItemsUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.DeletedItemsUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30769), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(draftsName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Same pattern for drafts: the name plus one character, then a
                                    // fixed 7 characters at marker 30769, then every entry 30784.
                                    int startIndex = fullPath.IndexOf(draftsName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, draftsName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(30769), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 7);
                                    fullPath = fullPath.Replace(GetString(30784), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.DraftsUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.DraftsUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30799), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(GetString(30822), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(sentName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Sent items accept three markers, each removed in turn. These
                                    // are the name plus one character, then 11 characters at entry
                                    // 30799 and 5 characters at entry 30822. Every entry 30833 is
                                    // stripped afterwards.
                                    int startIndex = fullPath.IndexOf(sentName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, sentName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(30799), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 11);
                                    startIndex = fullPath.IndexOf(GetString(30822), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 5);
                                    fullPath = fullPath.Replace(GetString(30833), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.SentItemsUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.SentItemsUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30856), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Outbox has no name variable, so only a fixed 7 characters at
                                    // marker 30856 are removed, and then every entry 30871.
                                    int startIndex = fullPath.IndexOf(GetString(30856), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 7);
                                    fullPath = fullPath.Replace(GetString(30871), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.OutboxUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.OutboxUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30886), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Journal removes a fixed 8 characters at marker 30886 and
                                    // every entry 30903. Here the FolderExists result is
                                    // discarded, and the null check alone decides creation.
                                    int startIndex = fullPath.IndexOf(GetString(30886), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 8);
                                    fullPath = fullPath.Replace(GetString(30903), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    Client.FolderExists(MailboxInfo.JournalUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.JournalUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30920), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Junk mail removes a fixed 12 characters at marker 30920 and
                                    // every entry 30945, then resolves under JunkeMailsUri.
                                    int startIndex = fullPath.IndexOf(GetString(30920), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 12);
                                    fullPath = fullPath.Replace(GetString(30945), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.JunkeMailsUri, subPath, out targetFolder);
                                    if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.JunkeMailsUri, subPath);
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(30968), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(calendarName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Calendar removes the name plus one character, then 9
                                    // characters at marker 30968, then every entry 30987.
                                    int startIndex = fullPath.IndexOf(calendarName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, calendarName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(30968), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 9);
                                    fullPath = fullPath.Replace(GetString(30987), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    Client.FolderExists(MailboxInfo.CalendarUri, subPath, out targetFolder);
                                    // The missing calendar subfolder is created with the
                                    // Appointment folder type. The separator setting is switched
                                    // off only around this create and then restored.
                                    if (targetFolder == null) { Client.UseSlashAsFolderSeparator = false; targetFolder = Client.CreateFolder(MailboxInfo.CalendarUri, subPath, ExchangeFolderType.Appointment); Client.UseSlashAsFolderSeparator = true; }
                                    return;
                                }
                                else if (fullPath.IndexOf(GetString(31006), StringComparison.OrdinalIgnoreCase) != -1 || fullPath.IndexOf(contactsName + GetString(1144), StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    // Contacts removes the name plus one character, then 9
                                    // characters at marker 31006, then every entry 31025.
                                    int startIndex = fullPath.IndexOf(contactsName + GetString(1144), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, contactsName.Length + 1);
                                    startIndex = fullPath.IndexOf(GetString(31006), StringComparison.OrdinalIgnoreCase);
                                    if (startIndex != -1) fullPath = fullPath.Remove(startIndex, 9);
                                    fullPath = fullPath.Replace(GetString(31025), "");
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    Client.FolderExists(MailboxInfo.ContactsUri, subPath, out targetFolder);
                                    // The missing contacts subfolder is created with the Contact
                                    // folder type, with the same temporary separator toggle as the
                                    // calendar branch.
                                    if (targetFolder == null) { Client.UseSlashAsFolderSeparator = false; targetFolder = Client.CreateFolder(MailboxInfo.ContactsUri, subPath, ExchangeFolderType.Contact); Client.UseSlashAsFolderSeparator = true; }
                                    return;
                                }
                                else
                                {
                                    // No marker was found, so the whole converted path is resolved
                                    // or created under the mailbox root.
                                    string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                                    bool fe = Client.FolderExists(MailboxInfo.RootUri, subPath, out targetFolder); if(targetFolder==null) targetFolder = Client.CreateFolder(MailboxInfo.RootUri, subPath);
                                }
                            }
                        }
                        catch { throw; }
                    }
                    else
                    {
                        // Without merging, the path is never trimmed or searched. It is placed
                        // under outputPath, and the isCalendar or isContacts flag chooses the
                        // parent folder and the folder type.
                        if (isCalendar)
                        {
                            string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                            // The lookup path is outputPath, then entry 20632, then the converted
                            // sub-path. If the sub-path is empty, the result still ends with entry
                            // 20632.
                            string checkPath = outputPath + GetString(20632) + subPath;
                            bool fe = Client.FolderExists(MailboxInfo.CalendarUri, checkPath, out targetFolder);
                            // A missing calendar path is created as an Appointment folder, with
                            // the separator setting off only for this call.
                            if (targetFolder == null) { Client.UseSlashAsFolderSeparator = false; targetFolder = Client.CreateFolder(MailboxInfo.CalendarUri, checkPath, ExchangeFolderType.Appointment); Client.UseSlashAsFolderSeparator = true; }
                        }
                        else if (isContacts)
                        {
                            string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                            string checkPath = outputPath + GetString(20632) + subPath;
                            bool fe = Client.FolderExists(MailboxInfo.ContactsUri, checkPath, out targetFolder);
                            // A missing contacts path is created as a Contact folder, with the
                            // same temporary separator toggle.
                            if (targetFolder == null) { Client.UseSlashAsFolderSeparator = false; targetFolder = Client.CreateFolder(MailboxInfo.ContactsUri, checkPath, ExchangeFolderType.Contact); Client.UseSlashAsFolderSeparator = true; }
                        }
                        else
                        {
                            string subPath = fullPath.Replace(GetString(1144), GetString(20632));
                            // Any other item type is placed under outputPath beneath the mailbox
                            // root, and is created untyped when the lookup gives null.
                            string checkPath = outputPath + GetString(20632) + subPath;
                            bool fe = Client.FolderExists(MailboxInfo.RootUri, checkPath, out targetFolder);
                            if (targetFolder == null) targetFolder = Client.CreateFolder(MailboxInfo.RootUri, checkPath);
                        }
                    }
                }
                catch { throw; }
            }
            catch { throw; }
        }
    }
}
