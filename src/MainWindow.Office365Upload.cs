/*
 * Uploads a list of exported mail files to Exchange mailboxes through the Aspose IEWSClient held
 * in Client. For each entry in srcMboxFiles it works out a destination folder, finds or creates
 * it, and awaits ReadFolderStructure to copy that file's content into it. In admin mode the first
 * path segment of each file picks an account whose mapped SMTP address is impersonated, so
 * MailboxInfo and selectedFolder change as the files move between accounts. With merge folders
 * checked, path names are matched to the mailbox's well-known folders; otherwise folders are
 * created under a root built from folderTextBox and the source directory name. Errors for one file
 * are logged or swallowed and the loop goes on; at the end the form is reset, a summary is shown
 * and the migration log opens if it exists.
 */
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WLMConverterWizard
{
  public partial class MainWindow : Form
  {
    /// <summary>
    /// Declared async void, so callers cannot await it or see its exceptions; the outer try/catch
    /// turns any failure that escapes the loop into a message box and a control reset.
    /// </summary>
    private async void UploadToOffice365Async()
    {
      try
      {
        // Builds the non-merge destination root as the text box value plus the last segment of
        // strSourceDirectory. For example, "Migrated" with source "C:\Export\alice" gives
        // "Migrated/alice". When the source has no backslash the name is empty and the result ends
        // in "/".
        string serviceUrl = this.folderTextBox.Text.ToString();
        string userName = string.Empty;
        int dirSlash = this.strSourceDirectory.LastIndexOf('\\');
        if (dirSlash != -1)
          userName = this.strSourceDirectory.Substring(dirSlash + 1);
        serviceUrl = serviceUrl + "/" + userName;
        // outputPath keeps this root so the non-merge branches further down can prefix every
        // created folder with it.
        this.outputPath = serviceUrl;
        // Without admin impersonation there is one mailbox, so the root folder is created once,
        // before the loop, in the mailbox already held in MailboxInfo.
        if (!this.adminAccountCheck.Checked)
        {
          this.selectedFolder = this.Client.CreateFolder(this.MailboxInfo.RootUri, serviceUrl);
        }
        string folderPath = string.Empty;
        string mailboxAddress = string.Empty;
        // sourceRootLength is the cut point used to turn each absolute file path into a path
        // relative to the source directory; it is refreshed whenever strSourceDirectory is
        // recomputed per file.
        int sourceRootLength = this.strSourceDirectory.Length;
        string exportFolder = string.Empty;
        // Counts consecutive files that share the same parent directory; it is passed to
        // ReadFolderStructure as its first argument.
        int folderFileCount = 0;
        // srcMboxFiles and srcFoldersList are read at the same index, so the two lists are
        // expected to be parallel and at least equally long.
        for (int folderCount = 0; folderCount < this.srcMboxFiles.Count; ++folderCount)
        {
          // Admin mode switches the impersonated mailbox per file before any folder work, so every
          // later call on Client and every MailboxInfo URI refers to that account.
          if (this.adminAccountCheck.Checked)
          {
            try
            {
              string currentFolderName = string.Empty;
              // Takes the first directory under the source root as the account name. Example:
              // "C:\Export\alice\Inbox\1.eml" with source "C:\Export" gives "alice". A file lying
              // directly in the source root has no backslash after the cut and keeps its file
              // name.
              string currentFolderPath = this.srcMboxFiles[folderCount].ToString();
              currentFolderPath = currentFolderPath.Substring(this.strSourceDirectory.Length + 1);
              int accountSlash = currentFolderPath.IndexOf('\\');
              if (accountSlash != -1)
                currentFolderPath = currentFolderPath.Substring(0, accountSlash);
              // An empty account segment means the file has no account folder, so it is skipped
              // entirely, with no upload.
              if (currentFolderPath == "")
                continue;
              // Matches the account name case-insensitively against accountNames and takes the
              // entry at the same index in excludedFolders as the SMTP address to impersonate.
              // With no match the address stays empty.
              for (int itemIndex = 0; itemIndex < this.accountNames.Count; ++itemIndex)
              {
                try
                {
                  if (string.Equals(currentFolderPath, this.accountNames[itemIndex], StringComparison.OrdinalIgnoreCase))
                  {
                    currentFolderName = this.excludedFolders[itemIndex];
                    break;
                  }
                }
                catch
                {
                }
              }
              // Accounts mapped to the literal "..." are skipped.
              if (currentFolderName == "...")
                continue;
              try
              {
                try
                {
                  // lastLogLine records the address once impersonation succeeds.
                  this.Client.ImpersonateUser(ItemChoice.SmtpAddress, currentFolderName);
                  this.lastLogLine = currentFolderName;
                }
                catch (Exception firstError)
                {
                  // By operator precedence this reads as UnknownExternalError, or
                  // ErrorNonExistentMailbox together with providerIndex 31; those cases
                  // re-authenticate, all others wait five seconds. Impersonation is then retried
                  // once, and a second failure falls to the catch below, which skips the file.
                  if (firstError.Message.IndexOf("UnknownExternalError", 0) != -1 || firstError.Message.IndexOf("ErrorNonExistentMailbox", 0) != -1 && this.providerIndex == 31)
                    this.Authenticate();
                  else
                    Thread.Sleep(5000);
                  this.Client.ImpersonateUser(ItemChoice.SmtpAddress, currentFolderName);
                  this.lastLogLine = currentFolderName;
                }
                // MailboxInfo is replaced with the impersonated account's folder URIs; every
                // folder lookup for this file, including the well-known folder mapping, reads from
                // it.
                this.MailboxInfo = this.Client.GetMailboxInfo(currentFolderName);
                string impersonatedAddress = currentFolderName;
                // Source and destination are logged only when the mailbox changes from the
                // previous file, so a run of files from one account writes one pair of lines.
                if (impersonatedAddress != mailboxAddress)
                {
                  if (impersonatedAddress.Length > 0)
                  {
                    try
                    {
                      string logLine = "Source: " + currentFolderPath;
                      this.AppendLogLine(logLine);
                      logLine = "Destination: " + impersonatedAddress;
                      this.AppendLogLine(logLine);
                    }
                    catch
                    {
                    }
                  }
                  // folderPath remembers the current account folder name; merge mode later strips
                  // it from the front of the export path, and it is also copied into errorText.
                  folderPath = currentFolderPath;
                  mailboxAddress = impersonatedAddress;
                }
              }
              catch (Exception)
              {
                // Any failure to impersonate or read mailbox info skips this file instead of
                // uploading into the wrong account.
                continue;
              }
              // Points selectedFolder at the impersonated mailbox: its root when merging,
              // otherwise the serviceUrl folder under the root, which is found first and created
              // only if missing so repeated files from one account reuse it.
              IEWSClient secondaryClient = this.Client;
              string destinationPath = this.MailboxInfo.RootUri;
              if (this.mergeFoldersCheck.Checked)
              {
                this.selectedFolder = secondaryClient.GetFolderInfo(destinationPath);
              }
              else
              {
                secondaryClient.FolderExists(destinationPath, serviceUrl, out this.selectedFolder);
                if (this.selectedFolder == null)
                  this.selectedFolder = secondaryClient.CreateFolder(destinationPath, serviceUrl);
              }
            }
            catch
            {
            }
          }
          try
          {
            // isExporting ends the whole loop, not only this file; the summary below then reports
            // "Current Folder".
            if (this.isExporting)
              break;
            try
            {
              // With no rootPath set, the source directory is derived from each file's own path.
              // The search starts at index 3 to pass a drive root such as "C:\". Example:
              // "C:\Mail\Inbox\1.eml" finds the backslash at 7, giving "C:\Mail"; with no further
              // separator the first three characters are used.
              if (this.rootPath.Length == 0)
              {
                int subfolderIndex = this.srcMboxFiles[folderCount].ToString().IndexOf(Path.DirectorySeparatorChar.ToString(), 3);
                if (subfolderIndex != -1)
                {
                  this.strSourceDirectory = this.srcMboxFiles[folderCount].ToString().Substring(0, subfolderIndex);
                  sourceRootLength = this.strSourceDirectory.Length;
                }
                else
                {
                  this.strSourceDirectory = this.srcMboxFiles[folderCount].ToString().Substring(0, 3);
                  sourceRootLength = this.strSourceDirectory.Length;
                }
              }
            }
            catch
            {
            }
            userName = string.Empty;
            dirSlash = this.strSourceDirectory.LastIndexOf('\\');
            if (dirSlash != -1)
              userName = this.strSourceDirectory.Substring(dirSlash + 1);
            // mailboxName starts empty and is set here only when the file lies in a subdirectory
            // of the source root; it is overwritten with the normalised export name further down.
            this.mailboxName = string.Empty;
            // Both branches set errorContext to the file's parent directory, trimmed to its last
            // 40 characters with a "...." prefix when longer. A 55-character path loses its first
            // 15 characters and becomes 44 characters long.
            if (sourceRootLength + 1 < this.srcMboxFiles[folderCount].ToString().Length)
            {
              string rawFolderName = this.srcMboxFiles[folderCount].ToString().Substring(sourceRootLength + 1);
              int lastSeparator = rawFolderName.LastIndexOf(Path.DirectorySeparatorChar.ToString());
              if (lastSeparator != -1)
              {
                rawFolderName = rawFolderName.Substring(0, lastSeparator);
                this.mailboxName = rawFolderName;
                int fileSlash = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
                this.errorContext = this.srcMboxFiles[folderCount].ToString().Substring(0, fileSlash);
                string shortContext = this.errorContext;
                if (shortContext.Length > 40)
                {
                  shortContext = shortContext.Remove(0, shortContext.Length - 40);
                  shortContext = "...." + shortContext;
                }
                this.errorContext = shortContext;
              }
            }
            else
            {
              // The file sits at or just under the source root, so only the parent directory is
              // recorded.
              int fileSlash = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
              this.errorContext = this.srcMboxFiles[folderCount].ToString().Substring(0, fileSlash);
              string shortContext = this.errorContext;
              if (shortContext.Length > 40)
              {
                shortContext = shortContext.Remove(0, shortContext.Length - 40);
                shortContext = "...." + shortContext;
              }
              this.errorContext = shortContext;
            }
            string localPath = string.Empty;
            // Tracks runs of files in one directory: the count goes up while the parent directory
            // repeats (or on the first file) and restarts at 1 when it changes. A path without a
            // backslash falls back to the loop index.
            int folderEnd = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
            if (folderEnd != -1)
            {
              localPath = this.srcMboxFiles[folderCount].ToString().Substring(0, folderEnd);
              if (localPath == exportFolder || exportFolder.Length == 0)
                ++folderFileCount;
              else
                folderFileCount = 1;
              exportFolder = localPath;
            }
            else
              folderFileCount = folderCount;
            string exportName = string.Empty;
            try
            {
              // Joins every directory segment of the relative path, dropping the file name.
              // Example: "Inbox\Work\1.eml" gives "Inbox\Work". The loop runs only if
              // strSourceDirectory contains a backslash, and it reuses dirSlash as its control
              // variable. A failed Substring leaves exportName empty.
              string pathRest = this.srcMboxFiles[folderCount].ToString().Substring(sourceRootLength + 1);
              dirSlash = this.strSourceDirectory.LastIndexOf('\\');
              if (dirSlash != -1)
              {
                while (dirSlash != -1)
                {
                  dirSlash = pathRest.IndexOf('\\');
                  if (dirSlash != -1)
                  {
                    string parentPath = pathRest.Substring(0, dirSlash);
                    if (exportName.Length == 0)
                      exportName += parentPath;
                    else
                      exportName = exportName + "\\" + parentPath;
                    pathRest = pathRest.Remove(0, dirSlash + 1);
                  }
                  else
                    break;
                }
              }
            }
            catch
            {
            }
            bool calendarFolder = false;
            bool contactsFolder = false;
            // Any path segment containing "calendar" or "contacts", in any case, marks the file
            // for the calendar or contacts folder; calendar wins when both appear.
            if (exportName.ToLower().Contains("calendar"))
              calendarFolder = true;
            else if (exportName.ToLower().Contains("contacts"))
              contactsFolder = true;
            // NormalizeFolderName takes exportName by ref, so its result replaces the path before
            // it is stored and matched.
            this.NormalizeFolderName(ref exportName);
            this.mailboxName = exportName;
            // Swaps backslashes for the platform separator, which the folder matching below relies
            // on.
            exportName = exportName.Replace("\\", Path.DirectorySeparatorChar.ToString());
            ExchangeFolderInfo folderInfo = new ExchangeFolderInfo();
            // Copies the current file's export name, account folder and calendar/contacts flags
            // into form fields; they are overwritten for every file.
            this.searchText = exportName;
            this.errorText = folderPath;
            this.isGmailMode = calendarFolder;
            this.isDirty = contactsFolder;
            try
            {
              string sanitizedName = exportName;
              // Merge mode maps paths into the impersonated mailbox's own folder tree instead of
              // the serviceUrl subfolder.
              if (this.mergeFoldersCheck.Checked)
              {
                if (folderPath.Length > 0)
                {
                  // Removes the account folder prefix so the rest is relative to the mailbox.
                  // Example: folderPath "alice" turns "alice\Inbox\Work" into "Inbox\Work".
                  sanitizedName = sanitizedName.Replace(folderPath + Path.DirectorySeparatorChar.ToString(), "");
                  exportName = sanitizedName;
                }
                // These lowercase defaults are matched case-insensitively; when translation is
                // checked, LoadStandardFolderNames may swap in other names through its ref
                // parameters.
                string deletedItemsName = "deleted items";
                string inboxName = "inbox";
                string outboxName = "outbox";
                string draftsName = "drafts";
                string sentName = "sent";
                string calendarName = "calendar";
                string contactsName = "contacts";
                if (this.translateFoldersCheck.Checked)
                  this.LoadStandardFolderNames(ref deletedItemsName, ref inboxName, ref outboxName, ref draftsName, ref sentName, ref calendarName, ref contactsName);
                try
                {
                  string exchangeFolderId = exportName;
                  // First pass: a path ending in a standard folder name goes straight into that
                  // well-known folder. Order matters: "contact calendar" and "all contacts" are
                  // kept out of the calendar and contacts checks, but the calendarFolder and
                  // contactsFolder flags still force those folders through the trailing "|| flag",
                  // which binds last.
                  if (exchangeFolderId.ToLower().EndsWith("notes"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.NotesUri);
                  else if (exchangeFolderId.ToLower().EndsWith("to do"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.TasksUri);
                  else if (exchangeFolderId.ToLower().EndsWith("inbox"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.InboxUri);
                  else if (exchangeFolderId.ToLower().EndsWith("deleted items"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.DeletedItemsUri);
                  else if (exchangeFolderId.ToLower().EndsWith("drafts"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.DraftsUri);
                  else if (exchangeFolderId.ToLower().EndsWith("sent") || exchangeFolderId.ToLower().EndsWith("sent items"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.SentItemsUri);
                  else if (exchangeFolderId.ToLower().EndsWith("outbox"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.OutboxUri);
                  else if (exchangeFolderId.ToLower().EndsWith("journal"))
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.JournalUri);
                  else if (exchangeFolderId.ToLower().EndsWith("calendar") && !exchangeFolderId.ToLower().EndsWith("contact calendar") || calendarFolder)
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.CalendarUri);
                  else if (exchangeFolderId.ToLower().EndsWith("contacts") && !exchangeFolderId.ToLower().EndsWith("all contacts") || contactsFolder)
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.ContactsUri);
                  else if (sanitizedName.IndexOf("Notes", StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    // Second pass, for deeper paths: each branch strips its top folder name
                    // together with one following character, turns separators into "/", then looks
                    // up the subfolder under the matching well-known folder and creates it only if
                    // missing. The first name found wins, so a path holding both "Notes" and
                    // "Tasks" goes under Notes.
                    int retryDelay = sanitizedName.IndexOf("Notes/", StringComparison.OrdinalIgnoreCase);
                    if (retryDelay != -1)
                      sanitizedName = sanitizedName.Remove(retryDelay, 6);
                    sanitizedName = sanitizedName.Replace("Notes/", "");
                    string errorMessage = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.NotesUri, errorMessage, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.NotesUri, errorMessage);
                  }
                  else if (sanitizedName.IndexOf("Tasks", StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    int maxRetries = sanitizedName.IndexOf("Tasks/", StringComparison.OrdinalIgnoreCase);
                    if (maxRetries != -1)
                      sanitizedName = sanitizedName.Remove(maxRetries, 6);
                    sanitizedName = sanitizedName.Replace("Tasks/", "");
                    string serverName = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.TasksUri, serverName, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.TasksUri, serverName);
                  }
                  else if (sanitizedName.IndexOf("Mailbox", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(inboxName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    // Removes "<inbox>" plus its separator, then "Mailbox" plus one character,
                    // then any literal "Inbox". Example: "Mailbox\Projects" drops 8 characters at
                    // 0, leaving "Projects" under InboxUri.
                    int batchSize = sanitizedName.IndexOf(inboxName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (batchSize != -1)
                      sanitizedName = sanitizedName.Remove(batchSize, inboxName.Length + 1);
                    batchSize = sanitizedName.IndexOf("Mailbox", StringComparison.OrdinalIgnoreCase);
                    if (batchSize != -1)
                      sanitizedName = sanitizedName.Remove(batchSize, 8);
                    sanitizedName = sanitizedName.Replace("Inbox", "");
                    string domainName = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.InboxUri, domainName, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.InboxUri, domainName);
                  }
                  else if (sanitizedName.IndexOf("Deleted", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(deletedItemsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    // After the translated-name prefix goes, 14 characters are removed starting at
                    // "Deleted", which covers "Deleted Items" plus one separator; if fewer remain,
                    // Remove throws and the catch below logs and skips the file.
                    int depth = sanitizedName.IndexOf(deletedItemsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (depth != -1)
                      sanitizedName = sanitizedName.Remove(depth, deletedItemsName.Length + 1);
                    depth = sanitizedName.IndexOf("Deleted", StringComparison.OrdinalIgnoreCase);
                    if (depth != -1)
                      sanitizedName = sanitizedName.Remove(depth, 14);
                    sanitizedName = sanitizedName.Replace("Deleted/", "");
                    string storeName = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.DeletedItemsUri, storeName, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.DeletedItemsUri, storeName);
                  }
                  else if (sanitizedName.IndexOf("Draft", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(draftsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    // Removes the translated drafts prefix, then 7 characters from "Draft", which
                    // matches "Drafts" plus a separator.
                    int position = sanitizedName.IndexOf(draftsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (position != -1)
                      sanitizedName = sanitizedName.Remove(position, draftsName.Length + 1);
                    position = sanitizedName.IndexOf("Draft", StringComparison.OrdinalIgnoreCase);
                    if (position != -1)
                      sanitizedName = sanitizedName.Remove(position, 7);
                    sanitizedName = sanitizedName.Replace("Draft/", "");
                    string contentType = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.DraftsUri, contentType, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.DraftsUri, contentType);
                  }
                  else
                  {
                    // The Sent branch strips the sent-name prefix, "Sent Items" plus one character
                    // (11), and also any "Outbox" plus one character before creating under
                    // SentItemsUri.
                    bool isSentFolder = sanitizedName.IndexOf("Sent Items", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(sentName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
                    if (isSentFolder)
                    {
                      int chunkSize = sanitizedName.IndexOf(sentName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (chunkSize != -1)
                        sanitizedName = sanitizedName.Remove(chunkSize, sentName.Length + 1);
                      chunkSize = sanitizedName.IndexOf("Sent Items", StringComparison.OrdinalIgnoreCase);
                      if (chunkSize != -1)
                        sanitizedName = sanitizedName.Remove(chunkSize, 11);
                      chunkSize = sanitizedName.IndexOf("Outbox", StringComparison.OrdinalIgnoreCase);
                      if (chunkSize != -1)
                        sanitizedName = sanitizedName.Remove(chunkSize, 7);
                      sanitizedName = sanitizedName.Replace("Sent/", "");
                      string logMessage = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.SentItemsUri, logMessage, out folderInfo);
                      if (folderInfo == null)
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.SentItemsUri, logMessage);
                    }
                    else if (sanitizedName.IndexOf("Outbox", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      // Removes "Outbox" and the character after it, so "Outbox\Old" becomes "Old"
                      // under OutboxUri.
                      int startIndex = sanitizedName.IndexOf("Outbox", StringComparison.OrdinalIgnoreCase);
                      if (startIndex != -1)
                        sanitizedName = sanitizedName.Remove(startIndex, 7);
                      sanitizedName = sanitizedName.Replace("Outbox/", "");
                      string fileHash = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.OutboxUri, fileHash, out folderInfo);
                      if (folderInfo == null)
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.OutboxUri, fileHash);
                    }
                    else if (sanitizedName.IndexOf("Journal", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      // Removes "Journal" and its following character (8) before creating under
                      // JournalUri.
                      int elapsedMs = sanitizedName.IndexOf("Journal", StringComparison.OrdinalIgnoreCase);
                      if (elapsedMs != -1)
                        sanitizedName = sanitizedName.Remove(elapsedMs, 8);
                      sanitizedName = sanitizedName.Replace("Journal/", "");
                      string tempRoot = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.JournalUri, tempRoot, out folderInfo);
                      if (folderInfo == null)
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.JournalUri, tempRoot);
                    }
                    else if (sanitizedName.IndexOf("Junk E-mail" + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      // The search already includes the separator, so the 12 removed characters
                      // are "Junk E-mail" plus that separator.
                      int errorCode = sanitizedName.IndexOf("Junk E-mail" + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (errorCode != -1)
                        sanitizedName = sanitizedName.Remove(errorCode, 12);
                      sanitizedName = sanitizedName.Replace("Junk/E-mail/", "");
                      string requestXml = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.JunkeMailsUri, requestXml, out folderInfo);
                      if (folderInfo == null)
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.JunkeMailsUri, requestXml);
                    }
                    else if (sanitizedName.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(calendarName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      // Calendar subfolders are created with ExchangeFolderType.Appointment so
                      // they hold calendar items. UseSlashAsFolderSeparator is off only for that
                      // one CreateFolder call and switched back on straight after.
                      int timeoutSeconds = sanitizedName.IndexOf(calendarName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (timeoutSeconds != -1)
                        sanitizedName = sanitizedName.Remove(timeoutSeconds, calendarName.Length + 1);
                      timeoutSeconds = sanitizedName.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase);
                      if (timeoutSeconds != -1)
                        sanitizedName = sanitizedName.Remove(timeoutSeconds, 9);
                      sanitizedName = sanitizedName.Replace("Calendar/", "");
                      string responseText = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.CalendarUri, responseText, out folderInfo);
                      if (folderInfo == null)
                      {
                        this.Client.UseSlashAsFolderSeparator = false;
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.CalendarUri, responseText, ExchangeFolderType.Appointment);
                        this.Client.UseSlashAsFolderSeparator = true;
                      }
                    }
                    else if (sanitizedName.IndexOf("Contacts", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(contactsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      // Contacts subfolders get the same handling, created with
                      // ExchangeFolderType.Contact.
                      int resultCode = sanitizedName.IndexOf(contactsName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (resultCode != -1)
                        sanitizedName = sanitizedName.Remove(resultCode, contactsName.Length + 1);
                      resultCode = sanitizedName.IndexOf("Contacts", StringComparison.OrdinalIgnoreCase);
                      if (resultCode != -1)
                        sanitizedName = sanitizedName.Remove(resultCode, 9);
                      sanitizedName = sanitizedName.Replace("Contacts/", "");
                      string subjectLine = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.ContactsUri, subjectLine, out folderInfo);
                      if (folderInfo == null)
                      {
                        this.Client.UseSlashAsFolderSeparator = false;
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.ContactsUri, subjectLine, ExchangeFolderType.Contact);
                        this.Client.UseSlashAsFolderSeparator = true;
                      }
                    }
                    else
                    {
                      // Any other path becomes a subfolder of the mailbox root; a failure here is
                      // logged with the file path and the file is skipped.
                      string bodyPreview = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      try
                      {
                        this.Client.FolderExists(this.MailboxInfo.RootUri, bodyPreview, out folderInfo);
                        if (folderInfo == null)
                          folderInfo = this.Client.CreateFolder(this.MailboxInfo.RootUri, bodyPreview);
                      }
                      catch (Exception ex)
                      {
                        this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
                        continue;
                      }
                    }
                  }
                }
                catch (Exception ex)
                {
                  // Covers every failure in the merge mapping, including a Remove past the end of
                  // a short name: it logs the file and moves to the next one without uploading it.
                  this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
                  continue;
                }
              }
              else if (calendarFolder)
              {
                // Outside merge mode, calendar and contacts files still go under their well-known
                // folders, but nested under the outputPath prefix, and are found first and created
                // only if missing.
                string slashPath = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string createPath = this.outputPath + "/" + slashPath;
                this.Client.FolderExists(this.MailboxInfo.CalendarUri, createPath, out folderInfo);
                if (folderInfo == null)
                {
                  this.Client.UseSlashAsFolderSeparator = false;
                  folderInfo = this.Client.CreateFolder(this.MailboxInfo.CalendarUri, createPath, ExchangeFolderType.Appointment);
                  this.Client.UseSlashAsFolderSeparator = true;
                }
              }
              else if (contactsFolder)
              {
                string slashPath = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string createPath = this.outputPath + "/" + slashPath;
                this.Client.FolderExists(this.MailboxInfo.ContactsUri, createPath, out folderInfo);
                if (folderInfo == null)
                {
                  this.Client.UseSlashAsFolderSeparator = false;
                  folderInfo = this.Client.CreateFolder(this.MailboxInfo.ContactsUri, createPath, ExchangeFolderType.Contact);
                  this.Client.UseSlashAsFolderSeparator = true;
                }
              }
              else
              {
                // Other non-merge paths are created under the root with the outputPath prefix,
                // without an existence check first.
                string slashPath = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string createPath = this.outputPath + "/" + slashPath;
                folderInfo = this.Client.CreateFolder(this.MailboxInfo.RootUri, createPath);
              }
            }
            catch (Exception ex)
            {
              this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
              continue;
            }
            // Each file is awaited in turn, so uploads run strictly in sequence on the UI thread's
            // context, and the next file's impersonation waits for this one to finish.
            await this.ReadFolderStructure(folderFileCount, 11, null, "", this.srcFoldersList[folderCount].ToString(), "", folderInfo, null, null, null, this.srcMboxFiles[folderCount].ToString());
          }
          catch (Exception ex)
          {
            this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
          }
        }
        // The summary names the scope: "Current Folder" if the loop was stopped by isExporting,
        // otherwise "Root+SubFolder(s)". In merge mode the target text is blank, since nothing was
        // created under a named folder.
        string doneMessage = string.Empty;
        if (this.isExporting)
          doneMessage = "Current Folder";
        else
          doneMessage = "Root+SubFolder(s)";
        string targetFolderText = this.folderTextBox.Text.Trim();
        if (this.mergeFoldersCheck.Checked)
          targetFolderText = string.Empty;
        doneMessage = doneMessage + " : " + targetFolderText;
        try
        {
          string logText = "Mailbox:" + targetFolderText;
          this.AppendLogLine(logText);
          if (this.isExporting)
            this.AppendLogLine("Current Folder");
          else
            this.AppendLogLine("Root+SubFolder(s)");
        }
        catch
        {
        }
        // Controls are reset before the modal messages, so the form is usable again once they are
        // closed.
        this.ResetControls();
        MainWindow.TopMostMessageBox.Show(doneMessage, this.messageBoxCaption);
        // useDefaultSettings adds a second message after the summary.
        if (this.useDefaultSettings)
        {
          doneMessage = "Mailbox Folders Structure Created Successfully." + Environment.NewLine + "Migration Verification in progress.";
          MainWindow.TopMostMessageBox.Show(doneMessage, this.messageBoxCaption);
        }
        // The log is looked for in LogFolder and opened in Notepad only if that file exists.
        string logFilePath = this.LogFolder + "\\MigrationLog.txt";
        if (File.Exists(logFilePath))
          Process.Start("Notepad.exe", logFilePath);
      }
      catch (Exception pendingError)
      {
        // Any exception that escapes the per-file handlers ends the run: its message is shown and
        // the form controls are reset, and the summary and log steps are skipped.
        MessageBox.Show(pendingError.Message);
        this.ResetControls();
      }
    }
  }
}
