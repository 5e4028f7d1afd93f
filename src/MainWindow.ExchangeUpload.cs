/*
 * Uploads a list of source mailbox files into Exchange folders through the Aspose Exchange web
 * service client, placing each file according to its directory path. The loop walks srcMboxFiles
 * in order. For each file it may first switch to the owning user's mailbox (admin mode), then
 * rebuild the relative folder path below strSourceDirectory, then find or create the matching
 * Exchange folder under a well-known folder or the root, and finally await ReadFolderStructure
 * with that folder. Form fields such as Client, MailboxInfo, selectedFolder, outputPath,
 * mailboxName and errorContext are shared with the rest of the class and are overwritten as the
 * loop moves on. A failure for one file is logged with AppendLogLine and the loop continues; a
 * summary is logged and shown when the loop ends or isExporting stops it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Runs as an async void method, so callers cannot await it or see its exceptions; the
        /// outer try/catch reports failures by showing the message and resetting the controls. It
        /// needs srcMboxFiles, srcFoldersList and strSourceDirectory filled, and Client and
        /// MailboxInfo set, before it starts.
        /// </summary>
        private async void UploadToExchangeAsync()
        {
            try
            {
                // The destination base path comes from the folder text box and is later joined
                // with "/" segments, the separator passed to the Exchange client for folder paths
                // here.
                string strTargetDirName = folderTextBox.Text.ToString();
                string directoryName = string.Empty;

                // Takes the last segment of the source directory so the upload nests under it. For
                // "C:\Export\WLM" lastSlash is 9 and directoryName becomes "WLM", so a box value
                // "Migrated" gives "Migrated/WLM". With no backslash directoryName stays empty and
                // the path ends in "/".
                int lastSlash = strSourceDirectory.ToString().LastIndexOf('\\');
                if (lastSlash != -1)
                {
                    directoryName = strSourceDirectory.ToString().Substring(lastSlash + 1);
                }

                strTargetDirName = strTargetDirName + "/" + directoryName;
                // outputPath keeps this combined path, and the non-merge branches below prefix
                // every folder they create with it.
                this.outputPath = strTargetDirName;

                // In single-mailbox mode the target folder is created once up front in the current
                // mailbox. In admin mode it is instead found or created per file after the mailbox
                // has been switched.
                if (adminAccountCheck.Checked == false)
                {
                    selectedFolder = Client.CreateFolder(MailboxInfo.RootUri, strTargetDirName);
                }

                // olduserDetails and emailAddress remember the last user segment and mailbox
                // address seen. The log header is written only when the mailbox changes, and the
                // owner segment can later be stripped from merged paths.
                string olduserDetails = string.Empty;
                string emailAddress = string.Empty;
                Boolean foundValidFolder = true;
                // lookupSource is the length of the source directory prefix, and file paths are
                // cut at lookupSource + 1 to skip that prefix and its trailing backslash. It is
                // recomputed whenever strSourceDirectory is derived again below.
                var lookupSource = strSourceDirectory.Length;
                string oldRelative = string.Empty;

                // RootCnt counts how many consecutive files share the same parent directory and is
                // passed to ReadFolderStructure.
                int RootCnt = 0;

                // Each entry is handled on its own. An exception for one file is logged by the
                // catch at the end of the loop body, and the loop goes on with the next index.
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    if (adminAccountCheck.Checked)
                    {
                        try
                        {
                            var userEmailAddress = string.Empty;
                            var userdetails = srcMboxFiles[i].ToString();

                            userdetails = userdetails.Substring(strSourceDirectory.Length + 1);

                            var userSlash = userdetails.IndexOf('\\');
                            if (userSlash != -1)
                            {
                                userdetails = userdetails.Substring(0, userSlash);
                            }

                            if (userdetails == "")
                                continue;

                            // Looks the user key up case-insensitively in accountNames and takes
                            // the entry at the same index in excludedFolders as the mailbox
                            // address, so the two lists must stay aligned by index. The first
                            // match wins, and with no match the address stays empty.
                            for (int j = 0; j < accountNames.Count; j++)
                            {
                                try
                                {
                                    if (string.Equals(userdetails, accountNames[j], StringComparison.OrdinalIgnoreCase))
                                    {
                                        userEmailAddress = excludedFolders[j];
                                        break;
                                    }
                                }
                                catch
                                {

                                }
                            }

                            // Only the literal "..." address skips the file here; any other value,
                            // an empty one included, goes on to impersonation.
                            if (userEmailAddress != "...")
                            {
                                try
                                {
                                    try
                                    {
                                        // A failed impersonation is ignored, but if GetMailboxInfo
                                        // then throws, the catch below skips this file.
                                        Client.ImpersonateUser(ItemChoice.SmtpAddress, userEmailAddress);
                                    }
                                    catch
                                    {

                                    }

                                    var exInfo = Client.GetMailboxInfo(userEmailAddress);
                                    // MailboxInfo is replaced with the impersonated user's
                                    // mailbox, so every RootUri and well-known folder URI used
                                    // later in this iteration points into that mailbox.
                                    MailboxInfo = exInfo;
                                    string currentUserEmail = userEmailAddress;
                                    // The header lines are logged only when the address differs
                                    // from the previous file's, so a run of files for one user
                                    // produces one header. They read "01 Start Of Folder:<user
                                    // key>" and "01 Mailbox is:<address>".
                                    if (currentUserEmail != emailAddress)
                                    {
                                        if (currentUserEmail.Length > 0)
                                        {
                                            try
                                            {
                                                var fpath = String.Empty;
                                                fpath = "01 Start Of Folder" + ":" + userdetails;
                                                this.AppendLogLine(fpath);

                                                fpath = "01 Mailbox is" + ":" + currentUserEmail;
                                                this.AppendLogLine(fpath);
                                            }
                                            catch
                                            {

                                            }
                                        }

                                        // Stored even when the address is empty, so olduserDetails
                                        // tracks the latest user whose mailbox was opened, and it
                                        // is later stripped from merged folder paths.
                                        olduserDetails = userdetails;
                                        emailAddress = currentUserEmail;
                                    }
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            // rootClient and rootUri capture the client and the root of the
                            // mailbox just switched to, for the folder lookup that follows.
                            var rootClient = Client;
                            var rootUri = MailboxInfo.RootUri;
                            // With merging on, the target is the mailbox root itself; otherwise a
                            // folder named by strTargetDirName is looked up under the root and
                            // created if it is absent.
                            if (mergeFoldersCheck.Checked)
                            {
                                // this needs to be found from the emails in the source directory
                                var tpath = String.Empty;
                                var safeRoot = String.Empty;
                                try
                                {
                                    // Checks whether every file shares the first segment below the
                                    // source directory with the first file. For t = 0 safeRoot
                                    // becomes that segment; any later file whose remainder does
                                    // not start with it clears foundValidFolder and ends the scan.
                                    // Exceptions during the scan are ignored.
                                    for (int t = 0; t < this.srcMboxFiles.Count; t++)
                                    {
                                        var prevFolder = this.srcMboxFiles[t].ToString().IndexOf('\\', lookupSource);
                                        if (prevFolder != -1)
                                        {
                                            tpath = this.srcMboxFiles[t].ToString().Substring(prevFolder + 1);
                                            if (t > 0)
                                            {
                                                if (tpath.IndexOf(safeRoot, 0) != 0)
                                                {
                                                    foundValidFolder = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                safeRoot = tpath;
                                                var tslash = safeRoot.IndexOf("\\", 0);
                                                if (tslash != -1)
                                                {
                                                    safeRoot = safeRoot.Substring(0, tslash);
                                                }
                                            }
                                        }
                                    }

                                    tpath = null;
                                    safeRoot = null;
                                }
                                catch
                                {

                                }

                                selectedFolder = rootClient.GetFolderInfo(rootUri);
                            }
                            else
                            {
                                // FolderExists returns the match through the out parameter, and a
                                // null selectedFolder, not the returned bool, is what triggers
                                // creation.
                                var exists = rootClient.FolderExists(rootUri, strTargetDirName, out selectedFolder);
                                if (selectedFolder == null)
                                    selectedFolder = rootClient.CreateFolder(rootUri, strTargetDirName);
                            }

                            userEmailAddress = null;
                            userdetails = null;
                        }
                        catch
                        {

                        }
                    }

                    // The upload steps start here for every file. A failure in the admin setup
                    // above was swallowed without a continue, so these steps then run against
                    // whichever MailboxInfo is current.
                    try
                    {
                        // Once isExporting is set, the loop stops before the next file, and the
                        // summary below reports the folder structure process instead of a
                        // conversion.
                        if (isExporting)
                            break;

                        try
                        {
                            // With no rootPath, the source directory is derived again from each
                            // file, ending at the first backslash at or after index 3, past a
                            // drive root such as "C:\". For "C:\Mail\Box\a.mbx" that backslash is
                            // at 7, giving "C:\Mail"; with none, the first three characters are
                            // used.
                            if (rootPath.Length == 0)
                            {
                                var sourceSlash = srcMboxFiles[i].ToString().IndexOf("\\", 3);
                                if (sourceSlash != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, sourceSlash);
                                    lookupSource = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                                    lookupSource = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {

                        }

                        directoryName = string.Empty;
                        // directoryName is recomputed from the current source directory in the
                        // same way as at the start.
                        lastSlash = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (lastSlash != -1)
                        {
                            directoryName = strSourceDirectory.ToString().Substring(lastSlash + 1);
                        }

                        this.mailboxName = string.Empty;
                        // When the file path extends past the source prefix, mailboxName becomes
                        // the directories between the prefix and the file name, and errorContext
                        // becomes the file's full parent directory. Otherwise only errorContext is
                        // set.
                        if (lookupSource + 1 < srcMboxFiles[i].ToString().Length)
                        {
                            string teststring = srcMboxFiles[i].ToString().Substring(lookupSource + 1);
                            var lastSeparator = teststring.LastIndexOf("\\");
                            if (lastSeparator != -1)
                            {
                                teststring = teststring.Substring(0, lastSeparator);
                                this.mailboxName = teststring;

                                var fileSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');
                                this.errorContext = srcMboxFiles[i].ToString().Substring(0, fileSlash);

                                string checkerFolderPath = this.errorContext;
                                // errorContext is cut to its last 40 characters with "..." in
                                // front: a 55-character directory loses its first 15 characters
                                // and ends up 43 characters long.
                                if (checkerFolderPath.Length > 40)
                                {
                                    checkerFolderPath = checkerFolderPath.Remove(0, checkerFolderPath.Length - 40);
                                    checkerFolderPath = "..." + checkerFolderPath;
                                }

                                this.errorContext = checkerFolderPath;
                                checkerFolderPath = null;
                            }

                            teststring = null;
                        }
                        else
                        {
                            var fileSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');
                            this.errorContext = srcMboxFiles[i].ToString().Substring(0, fileSlash);

                            // Same 40-character cut for files that lie at or directly under the
                            // source prefix.
                            string checkerFolderPath = this.errorContext;
                            if (checkerFolderPath.Length > 40)
                            {
                                checkerFolderPath = checkerFolderPath.Remove(0, checkerFolderPath.Length - 40);
                                checkerFolderPath = "..." + checkerFolderPath;
                            }

                            this.errorContext = checkerFolderPath;
                            checkerFolderPath = null;
                        }

                        string relativePath = string.Empty;
                        // RootCnt climbs while consecutive files share a parent directory and
                        // restarts at 1 on a new one: parents A, A, B, B, B give 1, 2, 1, 2, 3.
                        // The first file starts at 1 because oldRelative is still empty.
                        var separatorPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (separatorPos != -1)
                        {
                            relativePath = srcMboxFiles[i].ToString().Substring(0, separatorPos);
                            if (relativePath == oldRelative || oldRelative.Length == 0)
                            {
                                RootCnt = RootCnt + 1;
                            }
                            else
                            {
                                RootCnt = 1;
                            }

                            oldRelative = relativePath;
                        }
                        else
                        {
                            // Without any backslash in the path, the count falls back to the loop
                            // index.
                            RootCnt = i;
                        }

                        string folderName = string.Empty;

                        try
                        {
                            // Builds folderName from every directory segment between the source
                            // prefix and the file name, joined with backslashes: the remainder
                            // "user1\Inbox\Work\mbox" gives "user1\Inbox\Work". The loop only
                            // starts if the source directory itself contains a backslash;
                            // otherwise folderName stays empty.
                            var structureString = String.Empty;
                            structureString = srcMboxFiles[i].ToString().Substring(lookupSource + 1);

                            separatorPos = strSourceDirectory.ToString().LastIndexOf('\\');
                            while (separatorPos != -1)
                            {
                                separatorPos = structureString.IndexOf('\\');
                                if (separatorPos != -1)
                                {
                                    var tempString = structureString.Substring(0, separatorPos);
                                    if (folderName.Length == 0)
                                    {
                                        folderName = folderName + tempString;
                                    }
                                    else
                                    {
                                        folderName = folderName + "\\" + tempString;
                                    }
                                    structureString = structureString.Remove(0, separatorPos + 1);

                                    tempString = null;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            structureString = null;
                        }
                        catch
                        {

                        }

                        // Calendar and contacts are detected by a case-insensitive substring test
                        // on the path before normalization, with calendar checked first. These
                        // flags steer the folder type in both the merge and non-merge branches.
                        Boolean bCalendar = false;
                        Boolean contactFolder = false;

                        if (folderName.ToLower().Contains("calendar"))
                        {
                            bCalendar = true;
                        }
                        else if (folderName.ToLower().Contains("contacts"))
                        {
                            contactFolder = true;
                        }

                        // NormalizeFolderName may rewrite folderName in place through ref, and
                        // mailboxName is then set to the result, replacing the value worked out
                        // above.
                        this.NormalizeFolderName(ref folderName);
                        this.mailboxName = folderName;

                        // Starts as an empty folder info. Each branch below replaces it with the
                        // found or created destination, which is what ReadFolderStructure
                        // receives.
                        ExchangeFolderInfo subfolderInformation = new ExchangeFolderInfo();

                        try
                        {
                            string testString = folderName;
                            // In merge mode folders go into the mailbox's own standard folders
                            // rather than under outputPath.
                            if (mergeFoldersCheck.Checked)
                            {
                                // This bit removes the mailbox owner folder from the target tree
                                if (olduserDetails.Length > 0)
                                {
                                    // Removes the owner segment and its backslash wherever they
                                    // appear, so "user1\Inbox\Work" becomes "Inbox\Work". In
                                    // single-mailbox mode olduserDetails is empty and nothing is
                                    // removed.
                                    testString = testString.Replace(olduserDetails + "\\", "");
                                    folderName = testString;
                                }

                                // Default lower-case names of the standard folders. When
                                // translation is on, LoadStandardFolderNames can replace them
                                // through ref, and the branches below then match the translated
                                // names next to the English ones.
                                string deletedItemsLocation = "deleted items";
                                string inboxLocation = "inbox";
                                string outboxLocation = "outbox";
                                string draftsLocation = "drafts";
                                string sentItemsLocation = "sent items";
                                string calendarLocation = "calendar";
                                string contactsLocation = "contacts";

                                if (translateFoldersCheck.Checked)
                                {
                                    LoadStandardFolderNames(ref deletedItemsLocation, ref inboxLocation, ref outboxLocation, ref draftsLocation, ref sentItemsLocation, ref calendarLocation, ref contactsLocation);
                                }

                                try
                                {
                                    // The first chain matches paths that end with a standard
                                    // folder name and uploads straight into that well-known
                                    // folder, tested in this order. A path ending in "Inbox"
                                    // therefore goes to the inbox itself even when an earlier
                                    // segment names another folder.
                                    string lowerFolderName = folderName;
                                    if (lowerFolderName.ToLower().EndsWith("notes"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.NotesUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("tasks"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.TasksUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("inbox"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.InboxUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("deleted items"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.DeletedItemsUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("drafts"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.DraftsUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("sent items") || lowerFolderName.ToLower().EndsWith("sent"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.SentItemsUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("outbox"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.OutboxUri);
                                    }
                                    else if (lowerFolderName.ToLower().EndsWith("journal"))
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.JournalUri);
                                    }
                                    else if ((lowerFolderName.ToLower().EndsWith("calendar") && !lowerFolderName.ToLower().EndsWith(@"\calendar")) | bCalendar)
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.CalendarUri);
                                    }
                                    else if ((lowerFolderName.ToLower().EndsWith("contacts") && !lowerFolderName.ToLower().EndsWith(@"\contacts")) | contactFolder)
                                    {
                                        subfolderInformation = Client.GetFolderInfo(MailboxInfo.ContactsUri);
                                    }
                                    else if (testString.IndexOf("Notes", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        var matchAt = testString.IndexOf("Notes", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 6);
                                        }

                                        testString = testString.Replace(@"Notes", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");

                                        // FolderExists and CreateFolder take slash-separated paths
                                        // relative to the well-known folder URI, and a null out
                                        // value means the folder is created.
                                        var exists = Client.FolderExists(MailboxInfo.NotesUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.NotesUri, t_folderpath);
                                        }

                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Tasks", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        var matchAt = testString.IndexOf("Tasks", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 6);
                                        }

                                        testString = testString.Replace(@"Tasks", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");

                                        var exists = Client.FolderExists(MailboxInfo.TasksUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.TasksUri, t_folderpath);
                                        }

                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Inbox", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(inboxLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // Tries the translated name with its backslash first, then
                                        // the English name. With inboxLocation "inbox",
                                        // "Inbox\Work\Projects" loses "Inbox\" at index 0 and is
                                        // uploaded to "Work/Projects" under the inbox.
                                        int matchAt = testString.IndexOf(inboxLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, inboxLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Inbox", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 6);
                                        }

                                        // Any further occurrences of the English name are deleted,
                                        // without their separators, before backslashes are turned
                                        // into "/".
                                        testString = testString.Replace(@"Inbox", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.InboxUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.InboxUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Deleted Items", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(deletedItemsLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // Same pattern as the inbox branch; 14 covers the 13
                                        // characters of "Deleted Items" plus its separator.
                                        int matchAt = testString.IndexOf(deletedItemsLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, deletedItemsLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Deleted Items", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 14);
                                        }

                                        testString = testString.Replace(@"Deleted Items", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.DeletedItemsUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.DeletedItemsUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Drafts", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(draftsLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // Drafts branch, where 7 is the six characters of "Drafts"
                                        // plus the separator.
                                        int matchAt = testString.IndexOf(draftsLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, draftsLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Drafts", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 7);
                                        }

                                        testString = testString.Replace(@"Drafts", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.DraftsUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.DraftsUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Sent Items", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(@"Sent\", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(sentItemsLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // Sent items accept three forms, each removed once in this
                                        // order: the translated name with a backslash, then "Sent
                                        // Items" (10 characters plus separator), then "Sent\" (5
                                        // characters including the backslash).
                                        int matchAt = testString.IndexOf(sentItemsLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, sentItemsLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Sent Items", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 11);
                                        }

                                        matchAt = testString.IndexOf(@"Sent\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 5);
                                        }

                                        testString = testString.Replace(@"Sent Items", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        Client.FolderExists(MailboxInfo.SentItemsUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.SentItemsUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Outbox", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // Outbox, journal and junk follow the same find-or-create
                                        // pattern under their well-known folders. 7 and 8 are the
                                        // names plus separator, and "Junk Email\" is 11 characters
                                        // including its backslash.
                                        int matchAt = testString.IndexOf("Outbox", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 7);
                                        }

                                        testString = testString.Replace(@"Outbox", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.OutboxUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.OutboxUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Journal", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        int matchAt = testString.IndexOf("Journal", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 8);
                                        }

                                        testString = testString.Replace(@"Journal", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.JournalUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.JournalUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf(@"Junk Email\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        int matchAt = testString.IndexOf(@"Junk Email\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 11);
                                        }

                                        testString = testString.Replace(@"Junk Email", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        bool exists = Client.FolderExists(MailboxInfo.JunkeMailsUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.JunkeMailsUri, t_folderpath);
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(calendarLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        // The calendar subfolder is created with
                                        // ExchangeFolderType.Appointment so it holds calendar
                                        // items; 9 is "Calendar" plus separator.
                                        int matchAt = testString.IndexOf(calendarLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, calendarLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 9);
                                        }

                                        testString = testString.Replace(@"Calendar", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        Client.FolderExists(MailboxInfo.CalendarUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            // Slash separators are switched off only around the
                                            // typed CreateFolder call. The finally turns them back
                                            // on even if creation throws, so later calls that pass
                                            // "/" paths keep the same separator. The flag is left
                                            // true afterwards whatever it was before.
                                            Client.UseSlashAsFolderSeparator = false;
                                            try
                                            {
                                                subfolderInformation = Client.CreateFolder(MailboxInfo.CalendarUri, t_folderpath, ExchangeFolderType.Appointment);
                                            }
                                            finally
                                            {
                                                Client.UseSlashAsFolderSeparator = true;
                                            }
                                        }
                                        t_folderpath = null;
                                    }
                                    else if (testString.IndexOf("Contacts", StringComparison.OrdinalIgnoreCase) != -1 || testString.IndexOf(contactsLocation + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        int matchAt = testString.IndexOf(contactsLocation + @"\", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, contactsLocation.Length + 1);
                                        }

                                        matchAt = testString.IndexOf("Contacts", StringComparison.OrdinalIgnoreCase);
                                        if (matchAt != -1)
                                        {
                                            testString = testString.Remove(matchAt, 9);
                                        }

                                        testString = testString.Replace(@"Contacts", "");
                                        var t_folderpath = testString.Replace(@"\", @"/");
                                        Client.FolderExists(MailboxInfo.ContactsUri, t_folderpath, out subfolderInformation);
                                        if (subfolderInformation == null)
                                        {
                                            Client.UseSlashAsFolderSeparator = false;
                                            try
                                            {
                                                // Contacts mirror the calendar branch but use
                                                // ExchangeFolderType.Contact.
                                                subfolderInformation = Client.CreateFolder(MailboxInfo.ContactsUri, t_folderpath, ExchangeFolderType.Contact);
                                            }
                                            finally
                                            {
                                                Client.UseSlashAsFolderSeparator = true;
                                            }
                                        }
                                        t_folderpath = null;
                                    }
                                    else
                                    {
                                        // Paths naming no standard folder go under the mailbox
                                        // root, found or created there. A failure here is logged
                                        // against the file, and the file is skipped.
                                        var testFolderNameFrom = testString.Replace(@"\", @"/");
                                        try
                                        {
                                            bool exists = Client.FolderExists(MailboxInfo.RootUri, testFolderNameFrom, out subfolderInformation);
                                            if (subfolderInformation == null)
                                            {
                                                subfolderInformation = Client.CreateFolder(MailboxInfo.RootUri, testFolderNameFrom);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                                            continue;
                                        }

                                        testFolderNameFrom = null;
                                    }

                                    lowerFolderName = null;
                                }
                                catch (Exception ex)
                                {
                                    // Any other failure while resolving a merged folder is logged
                                    // with the file path, and the file is skipped without
                                    // uploading.
                                    AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                                    continue;
                                }
                            }
                            else
                            {
                                // Without merging, every folder is placed under outputPath: with
                                // outputPath "Migrated/WLM" and folderName "Calendar\Work", the
                                // calendar folder path is "Migrated/WLM/Calendar/Work" below the
                                // calendar's well-known URI.
                                if (bCalendar)
                                {
                                    var t_folderpath = testString.Replace(@"\", @"/");
                                    var destPath = this.outputPath + "/" + t_folderpath;
                                    Client.FolderExists(MailboxInfo.CalendarUri, destPath, out subfolderInformation);
                                    if (subfolderInformation == null)
                                    {
                                        Client.UseSlashAsFolderSeparator = false;
                                        try
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.CalendarUri, destPath, ExchangeFolderType.Appointment);
                                        }
                                        finally
                                        {
                                            Client.UseSlashAsFolderSeparator = true;
                                        }
                                    }
                                    t_folderpath = null;
                                    destPath = null;
                                }
                                else if (contactFolder)
                                {
                                    var t_folderpath = testString.Replace(@"\", @"/");
                                    var destPath = this.outputPath + "/" + t_folderpath;
                                    bool exists = Client.FolderExists(MailboxInfo.ContactsUri, destPath, out subfolderInformation);
                                    if (subfolderInformation == null)
                                    {
                                        Client.UseSlashAsFolderSeparator = false;
                                        try
                                        {
                                            subfolderInformation = Client.CreateFolder(MailboxInfo.ContactsUri, destPath, ExchangeFolderType.Contact);
                                        }
                                        finally
                                        {
                                            Client.UseSlashAsFolderSeparator = true;
                                        }
                                    }
                                    t_folderpath = null;
                                    destPath = null;
                                }
                                else
                                {
                                    // Other folders are created under the root at outputPath plus
                                    // the relative path, without the existence check used in the
                                    // calendar and contacts cases.
                                    var t_folderpath = testString.Replace(@"\", @"/");
                                    var destPath = this.outputPath + "/" + t_folderpath;
                                    subfolderInformation = Client.CreateFolder(MailboxInfo.RootUri, destPath);
                                    t_folderpath = null;
                                    destPath = null;
                                }
                            }

                            testString = null;
                        }
                        catch (Exception ex)
                        {
                            // Catches failures that escape the branches above, the non-merge path
                            // included, logs them and skips the file.
                            AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                            continue;
                        }

                        // Hands the file to ReadFolderStructure with the destination resolved
                        // above, RootCnt, the srcFoldersList entry at the same index i, and the
                        // file path. srcFoldersList must therefore line up with srcMboxFiles, and
                        // an exception from the call is logged by the catch below.
                        await ReadFolderStructure(RootCnt, 24, null, "", srcFoldersList[i].ToString(), "", subfolderInformation, null, null, null, srcMboxFiles[i].ToString());

                        relativePath = null;
                        folderName = null;
                        subfolderInformation = null;
                    }
                    catch (Exception ex)
                    {
                        // This per-file catch keeps the loop going, so a failing file does not end
                        // the run.
                        AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
                    }
                }

                // Display a message box to show if successful
                string msgText = string.Empty;
                // The wording of the summary depends on isExporting, which also ends the loop
                // early when set.
                if (isExporting)
                    msgText = "The folder structure process is complete." + Environment.NewLine + Environment.NewLine;
                else
                    msgText = "The Conversion process is complete." + Environment.NewLine + Environment.NewLine;

                string strDestFolder = folderTextBox.Text.Trim();

                // In merge mode no destination folder is reported, since content went into the
                // mailbox's own folders.
                if (mergeFoldersCheck.Checked)
                    strDestFolder = string.Empty;
                msgText = msgText + "Configured O365?:" + Environment.NewLine + strDestFolder;

                // The same summary goes to the log. Logging failures are ignored so the message
                // box still appears.
                try
                {
                    string teststring = "\t" + "Configured O365?: " + strDestFolder;
                    AppendLogLine(teststring);

                    if (isExporting)
                        AppendLogLine("\t" + "The folder structure process is complete.");
                    else
                        AppendLogLine("\t" + "The Conversion process is complete.");

                    teststring = null;
                }
                catch
                {

                }

                // Controls are reset on this path and in the outer catch, so both completion and
                // failure restore them before the user is prompted.
                this.ResetControls();
                TopMostMessageBox.Show(msgText, messageBoxCaption);

                // With default settings an extra notice is shown after the summary.
                if (useDefaultSettings)
                {
                    msgText = "Click OK to open the PST file location in Explorer";
                    TopMostMessageBox.Show(msgText, messageBoxCaption);
                }

                // If the log folder holds the completion report, it is opened in Notepad for the
                // user.
                string strPath = LogFolder + "//importCompleteRTF.rtf";
                if (File.Exists(strPath))
                {
                    Process.Start("notepad.exe", strPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the loop, such as one from the first CreateFolder
                // when MailboxInfo is null, is shown in a message box, and the controls are reset.
                MessageBox.Show(ex.Message);
                this.ResetControls();
            }
        }
    }
}
