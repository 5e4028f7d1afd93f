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
    private async void UploadToOffice365Async()
    {
      try
      {
        string serviceUrl = this.folderTextBox.Text.ToString();
        string userName = string.Empty;
        int pageSize = this.strSourceDirectory.LastIndexOf('\\');
        if (pageSize != -1)
          userName = this.strSourceDirectory.Substring(pageSize + 1);
        serviceUrl = serviceUrl + "/" + userName;
        this.outputPath = serviceUrl;
        if (!this.createIndexCheck.Checked)
        {
          IEWSClient ewsClient = this.Client;
          string fileNamePrefix = this.MailboxInfo.RootUri;
          this.selectedFolder = ewsClient.CreateFolder(fileNamePrefix, serviceUrl);
        }
        string folderPath = string.Empty;
        string mailboxAddress = string.Empty;
        int maxItems = this.strSourceDirectory.Length;
        string exportFolder = string.Empty;
        int retryCount = 0;
        for (int folderCount = 0; folderCount < this.srcMboxFiles.Count; ++folderCount)
        {
          if (this.createIndexCheck.Checked)
          {
            try
            {
              string currentFolderName = string.Empty;
              string currentFolderPath = this.srcMboxFiles[folderCount].ToString();
              currentFolderPath = currentFolderPath.Substring(this.strSourceDirectory.Length + 1);
              int itemCount = currentFolderPath.IndexOf('\\');
              if (itemCount != -1)
                currentFolderPath = currentFolderPath.Substring(0, itemCount);
              if (currentFolderPath == "")
                continue;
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
              if (currentFolderName == "...")
                continue;
              try
              {
                try
                {
                  this.Client.ImpersonateUser(ItemChoice.SmtpAddress, currentFolderName);
                  this.lastLogLine = currentFolderName;
                }
                catch (Exception firstError)
                {
                  if (firstError.Message.IndexOf("UnknownExternalError", 0) != -1 || firstError.Message.IndexOf("ErrorNonExistentMailbox", 0) != -1 && this.providerIndex == 31)
                    this.Authenticate();
                  else
                    Thread.Sleep(5000);
                  this.Client.ImpersonateUser(ItemChoice.SmtpAddress, currentFolderName);
                  this.lastLogLine = currentFolderName;
                }
                ExchangeMailboxInfo mailboxInfo = this.Client.GetMailboxInfo(currentFolderName);
                this.MailboxInfo = mailboxInfo;
                string messageSubject = currentFolderName;
                if (messageSubject != mailboxAddress)
                {
                  if (messageSubject.Length > 0)
                  {
                    try
                    {
                      string logLine = "Source: " + currentFolderPath;
                      this.AppendLogLine(logLine);
                      logLine = "Destination: " + messageSubject;
                      this.AppendLogLine(logLine);
                    }
                    catch
                    {
                    }
                  }
                  folderPath = currentFolderPath;
                  mailboxAddress = messageSubject;
                }
              }
              catch (Exception)
              {
                continue;
              }
              IEWSClient secondaryClient = this.Client;
              string destinationPath = this.MailboxInfo.RootUri;
              if (this.skipDuplicatesCheck.Checked)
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
            if (this.isExporting)
              break;
            try
            {
              if (this.rootPath.Length == 0)
              {
                int subfolderIndex = this.srcMboxFiles[folderCount].ToString().IndexOf(Path.DirectorySeparatorChar.ToString(), 3);
                if (subfolderIndex != -1)
                {
                  string folderDisplayName = this.srcMboxFiles[folderCount].ToString().Substring(0, subfolderIndex);
                  this.strSourceDirectory = folderDisplayName;
                  maxItems = this.strSourceDirectory.Length;
                }
                else
                {
                  this.strSourceDirectory = this.srcMboxFiles[folderCount].ToString().Substring(0, 3);
                  maxItems = this.strSourceDirectory.Length;
                }
              }
            }
            catch
            {
            }
            userName = string.Empty;
            pageSize = this.strSourceDirectory.LastIndexOf('\\');
            if (pageSize != -1)
              userName = this.strSourceDirectory.Substring(pageSize + 1);
            this.mailboxName = string.Empty;
            if (maxItems + 1 < this.srcMboxFiles[folderCount].ToString().Length)
            {
              string rawFolderName = this.srcMboxFiles[folderCount].ToString().Substring(maxItems + 1);
              int messageCount = rawFolderName.LastIndexOf(Path.DirectorySeparatorChar.ToString());
              if (messageCount != -1)
              {
                rawFolderName = rawFolderName.Substring(0, messageCount);
                this.mailboxName = rawFolderName;
                int processedCount = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
                this.errorContext = this.srcMboxFiles[folderCount].ToString().Substring(0, processedCount);
                string fileExtension = this.errorContext;
                if (fileExtension.Length > 40)
                {
                  fileExtension = fileExtension.Remove(0, fileExtension.Length - 40);
                  fileExtension = "...." + fileExtension;
                }
                this.errorContext = fileExtension;
              }
            }
            else
            {
              int sequenceNumber = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
              this.errorContext = this.srcMboxFiles[folderCount].ToString().Substring(0, sequenceNumber);
              string mimeFileName = this.errorContext;
              if (mimeFileName.Length > 40)
              {
                mimeFileName = mimeFileName.Remove(0, mimeFileName.Length - 40);
                mimeFileName = "...." + mimeFileName;
              }
              this.errorContext = mimeFileName;
            }
            string localPath = string.Empty;
            int totalCount = this.srcMboxFiles[folderCount].ToString().LastIndexOf('\\');
            if (totalCount != -1)
            {
              localPath = this.srcMboxFiles[folderCount].ToString().Substring(0, totalCount);
              if (localPath == exportFolder || exportFolder.Length == 0)
                ++retryCount;
              else
                retryCount = 1;
              exportFolder = localPath;
            }
            else
              retryCount = folderCount;
            string exportName = string.Empty;
            try
            {
              string outputFileName = this.srcMboxFiles[folderCount].ToString().Substring(maxItems + 1);
              pageSize = this.strSourceDirectory.LastIndexOf('\\');
              if (pageSize != -1)
              {
                while (pageSize != -1)
                {
                  pageSize = outputFileName.IndexOf('\\');
                  if (pageSize != -1)
                  {
                    string parentPath = outputFileName.Substring(0, pageSize);
                    if (exportName.Length == 0)
                      exportName += parentPath;
                    else
                      exportName = exportName + "\\" + parentPath;
                    outputFileName = outputFileName.Remove(0, pageSize + 1);
                  }
                  else
                    break;
                }
              }
            }
            catch
            {
            }
            bool hasErrors = false;
            bool skipExisting = false;
            if (exportName.ToLower().Contains("calendar"))
              hasErrors = true;
            else if (exportName.ToLower().Contains("contacts"))
              skipExisting = true;
            this.NormalizeMessage(ref exportName);
            this.mailboxName = exportName;
            exportName = exportName.Replace("\\", Path.DirectorySeparatorChar.ToString());
            ExchangeFolderInfo folderInfo = new ExchangeFolderInfo();
            this.searchText = exportName;
            this.errorText = folderPath;
            this.isGmailMode = hasErrors;
            this.isDirty = skipExisting;
            try
            {
              string sanitizedName = exportName;
              if (this.skipDuplicatesCheck.Checked)
              {
                if (folderPath.Length > 0)
                {
                  sanitizedName = sanitizedName.Replace(folderPath + Path.DirectorySeparatorChar.ToString(), "");
                  exportName = sanitizedName;
                }
                string safeFileName = "deleted items";
                string emlPath = "inbox";
                string hashValue = "outbox";
                string displayLabel = "drafts";
                string archivePath = "sent";
                string relativePath = "calendar";
                string destinationFolder = "contacts";
                if (this.keepHeadersCheck.Checked)
                  this.LoadStepTexts(ref safeFileName, ref emlPath, ref hashValue, ref displayLabel, ref archivePath, ref relativePath, ref destinationFolder);
                try
                {
                  string exchangeFolderId = exportName;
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
                  else if (exchangeFolderId.ToLower().EndsWith("calendar") && !exchangeFolderId.ToLower().EndsWith("contact calendar") || hasErrors)
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.CalendarUri);
                  else if (exchangeFolderId.ToLower().EndsWith("contacts") && !exchangeFolderId.ToLower().EndsWith("all contacts") || skipExisting)
                    folderInfo = this.Client.GetFolderInfo(this.MailboxInfo.ContactsUri);
                  else if (sanitizedName.IndexOf("Notes", StringComparison.OrdinalIgnoreCase) != -1)
                  {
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
                  else if (sanitizedName.IndexOf("Mailbox", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(emlPath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    int batchSize = sanitizedName.IndexOf(emlPath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (batchSize != -1)
                      sanitizedName = sanitizedName.Remove(batchSize, emlPath.Length + 1);
                    batchSize = sanitizedName.IndexOf("Mailbox", StringComparison.OrdinalIgnoreCase);
                    if (batchSize != -1)
                      sanitizedName = sanitizedName.Remove(batchSize, 8);
                    sanitizedName = sanitizedName.Replace("Inbox", "");
                    string domainName = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.InboxUri, domainName, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.InboxUri, domainName);
                  }
                  else if (sanitizedName.IndexOf("Deleted", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(safeFileName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    int depth = sanitizedName.IndexOf(safeFileName + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (depth != -1)
                      sanitizedName = sanitizedName.Remove(depth, safeFileName.Length + 1);
                    depth = sanitizedName.IndexOf("Deleted", StringComparison.OrdinalIgnoreCase);
                    if (depth != -1)
                      sanitizedName = sanitizedName.Remove(depth, 14);
                    sanitizedName = sanitizedName.Replace("Deleted/", "");
                    string storeName = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                    this.Client.FolderExists(this.MailboxInfo.DeletedItemsUri, storeName, out folderInfo);
                    if (folderInfo == null)
                      folderInfo = this.Client.CreateFolder(this.MailboxInfo.DeletedItemsUri, storeName);
                  }
                  else if (sanitizedName.IndexOf("Draft", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(displayLabel + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                  {
                    int position = sanitizedName.IndexOf(displayLabel + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (position != -1)
                      sanitizedName = sanitizedName.Remove(position, displayLabel.Length + 1);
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
                    bool isSentFolder = sanitizedName.IndexOf("Sent Items", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(archivePath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
                    if (isSentFolder)
                    {
                      int chunkSize = sanitizedName.IndexOf(archivePath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (chunkSize != -1)
                        sanitizedName = sanitizedName.Remove(chunkSize, archivePath.Length + 1);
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
                      int errorCode = sanitizedName.IndexOf("Junk E-mail" + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (errorCode != -1)
                        sanitizedName = sanitizedName.Remove(errorCode, 12);
                      sanitizedName = sanitizedName.Replace("Junk/E-mail/", "");
                      string requestXml = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.JunkeMailsUri, requestXml, out folderInfo);
                      if (folderInfo == null)
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.JunkeMailsUri, requestXml);
                    }
                    else if (sanitizedName.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(relativePath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      int timeoutSeconds = sanitizedName.IndexOf(relativePath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (timeoutSeconds != -1)
                        sanitizedName = sanitizedName.Remove(timeoutSeconds, relativePath.Length + 1);
                      timeoutSeconds = sanitizedName.IndexOf("Calendar", StringComparison.OrdinalIgnoreCase);
                      if (timeoutSeconds != -1)
                        sanitizedName = sanitizedName.Remove(timeoutSeconds, 9);
                      sanitizedName = sanitizedName.Replace("Calendar/", "");
                      string responseText = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                      this.Client.FolderExists(this.MailboxInfo.CalendarUri, responseText, out folderInfo);
                      if (folderInfo == null)
                      {
                        this.Client.UseSlashAsFolderSeparator = false;
                        folderInfo = this.Client.CreateFolder(this.MailboxInfo.CalendarUri, responseText, ExchangeFolderType.Calendar);
                        this.Client.UseSlashAsFolderSeparator = true;
                      }
                    }
                    else if (sanitizedName.IndexOf("Contacts", StringComparison.OrdinalIgnoreCase) != -1 || sanitizedName.IndexOf(destinationFolder + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
                    {
                      int resultCode = sanitizedName.IndexOf(destinationFolder + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase);
                      if (resultCode != -1)
                        sanitizedName = sanitizedName.Remove(resultCode, destinationFolder.Length + 1);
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
                  this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
                  continue;
                }
              }
              else if (hasErrors)
              {
                string senderAddress = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string recipientAddress = this.outputPath + "/" + senderAddress;
                this.Client.FolderExists(this.MailboxInfo.CalendarUri, recipientAddress, out folderInfo);
                if (folderInfo == null)
                {
                  this.Client.UseSlashAsFolderSeparator = false;
                  folderInfo = this.Client.CreateFolder(this.MailboxInfo.CalendarUri, recipientAddress, ExchangeFolderType.Calendar);
                  this.Client.UseSlashAsFolderSeparator = true;
                }
              }
              else if (skipExisting)
              {
                string dateText = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string attachmentName = this.outputPath + "/" + dateText;
                this.Client.FolderExists(this.MailboxInfo.ContactsUri, attachmentName, out folderInfo);
                if (folderInfo == null)
                {
                  this.Client.UseSlashAsFolderSeparator = false;
                  folderInfo = this.Client.CreateFolder(this.MailboxInfo.ContactsUri, attachmentName, ExchangeFolderType.Contact);
                  this.Client.UseSlashAsFolderSeparator = true;
                }
              }
              else
              {
                string threadId = sanitizedName.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                string messageId = this.outputPath + "/" + threadId;
                folderInfo = this.Client.CreateFolder(this.MailboxInfo.RootUri, messageId);
              }
            }
            catch (Exception ex)
            {
              this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
              continue;
            }
            await this.ReadFolderStructure(retryCount, 11, null, "", this.srcFoldersList[folderCount].ToString(), "", folderInfo, null, null, null, this.srcMboxFiles[folderCount].ToString());
          }
          catch (Exception ex)
          {
            this.AppendLogLine(this.srcMboxFiles[folderCount].ToString() + " : " + ex.Message);
          }
        }
        string itemId = string.Empty;
        if (this.isExporting)
          itemId = "Current Folder";
        else
          itemId = "Root+SubFolder(s)";
        string changeKey = this.folderTextBox.Text.Trim();
        if (this.skipDuplicatesCheck.Checked)
          changeKey = string.Empty;
        itemId = itemId + " : " + changeKey;
        try
        {
          string internalName = "Mailbox:" + changeKey;
          this.AppendLogLine(internalName);
          if (this.isExporting)
            this.AppendLogLine("Current Folder");
          else
            this.AppendLogLine("Root+SubFolder(s)");
        }
        catch
        {
        }
        this.ResetControls();
        MainWindow.TopMostMessageBox.Show(itemId, this.messageBoxCaption);
        if (this.useDefaultSettings)
        {
          itemId = "Mailbox Folders Structure Created Successfully." + Environment.NewLine + "Migration Verification in progress.";
          MainWindow.TopMostMessageBox.Show(itemId, this.messageBoxCaption);
        }
        string logFilePath = this.LogFolder + "\\MigrationLog.txt";
        if (File.Exists(logFilePath))
          Process.Start("Notepad.exe", logFilePath);
      }
      catch (Exception pendingError)
      {
        MessageBox.Show(pendingError.Message);
        this.ResetControls();
      }
    }
  }
}
