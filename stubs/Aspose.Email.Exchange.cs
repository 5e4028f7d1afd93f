// WORKING REPLACEMENT of the Exchange server as seen through Aspose.Email's EWS client (IEWSClient and its
// mailbox/folder types). Written from the app's callers. No network: the server is a local folder.
// Store: EWS_STORE_DIR (default <temp>/ews-store). The service URL's host picks <store>/<host>; each
// subdirectory of it is a mailbox named by its address; folders are subdirectories; items are <n>.eml.
// Layout: <store>/<host>/<mailbox address>/<folder path>/<n>.eml. Folder URIs are "<mailbox>/<folder path>".
// Folder names are kept with '%', '/' and '\' written as %25, %2F and %5C.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Aspose.Email.PersonalInfo;

namespace Aspose.Email.Clients
{
    /// <summary>An OAuth access token presented as a network credential; the local store checks no token.</summary>
    public class OAuthNetworkCredential : NetworkCredential
    {
        /// <summary>
        /// The token is ignored here. In Aspose.Email this credential carries the token for OAuth
        /// sign-in.
        /// </summary>
        public OAuthNetworkCredential(string accessToken) { }
    }
}

namespace Aspose.Email.PersonalInfo
{
    /// <summary>An entry of the server's mailbox list.</summary>
    public class Contact
    {
        public string DisplayName { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public enum ItemChoice { SmtpAddress }

    public enum ExchangeFolderType { Appointment, Contact }

    /// <summary>A folder of a mailbox, named by its URI.</summary>
    public class ExchangeFolderInfo
    {
        public string Uri { get; internal set; }
    }

    /// <summary>The URIs of a mailbox's root and well-known folders.</summary>
    public class ExchangeMailboxInfo
    {
        internal ExchangeMailboxInfo(string rootUri) { RootUri = rootUri; }

        public string RootUri { get; }
        public string InboxUri => RootUri + "/Inbox";
        public string SentItemsUri => RootUri + "/Sent Items";
        public string DeletedItemsUri => RootUri + "/Deleted Items";
        public string DraftsUri => RootUri + "/Drafts";
        public string OutboxUri => RootUri + "/Outbox";
        public string JunkeMailsUri => RootUri + "/Junk Email";
        public string CalendarUri => RootUri + "/Calendar";
        public string ContactsUri => RootUri + "/Contacts";
        public string TasksUri => RootUri + "/Tasks";
        public string NotesUri => RootUri + "/Notes";
        public string JournalUri => RootUri + "/Journal";

        internal string[] WellKnownUris => new[] { InboxUri, SentItemsUri, DeletedItemsUri, DraftsUri, OutboxUri,
            JunkeMailsUri, CalendarUri, ContactsUri, TasksUri, NotesUri, JournalUri };
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient : IDisposable
    {
        bool UseSlashAsFolderSeparator { get; set; }
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);
        void ImpersonateUser(ItemChoice choice, string address);
        Contact[] GetMailboxes();
        ExchangeFolderInfo GetFolderInfo(string folderUri);
        bool FolderExists(string parentUri, string path, out ExchangeFolderInfo folder);
        ExchangeFolderInfo CreateFolder(string parentUri, string path);
        ExchangeFolderInfo CreateFolder(string parentUri, string path, ExchangeFolderType type);
        void AppendMessage(string folderUri, MailMessage message);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string serviceUrl, string userName, string password)
        {
            return GetEWSClient(serviceUrl, new NetworkCredential(userName, password));
        }

        public static IEWSClient GetEWSClient(string serviceUrl, string userName, string password, string domain)
        {
            return GetEWSClient(serviceUrl, new NetworkCredential(userName, password, domain));
        }

        /// <summary>
        /// No request is sent and the password is never checked, unlike the real client, which
        /// authenticates with the server. Only the user name is used, to pick the mailbox.
        /// </summary>
        public static IEWSClient GetEWSClient(string serviceUrl, ICredentials credentials)
        {
            Uri url = new Uri(serviceUrl);
            string root = Environment.GetEnvironmentVariable("EWS_STORE_DIR");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "ews-store");
            string store = Path.Combine(root, url.Host);
            if (!Directory.Exists(store)) throw new WebException("The remote name could not be resolved: '" + url.Host + "'");
            LocalEWSClient client = new LocalEWSClient(store);
            string userName = credentials.GetCredential(url, "Basic").UserName;
            if (userName.Length > 0) client.Mailbox = client.FindMailbox(userName);
            return client;
        }
    }

    /// <summary>An EWS session on a local store folder.</summary>
    internal class LocalEWSClient : IEWSClient
    {
        private readonly string store;

        /// <summary>The signed-in or impersonated mailbox, or null.</summary>
        internal string Mailbox;

        internal LocalEWSClient(string store) { this.store = store; }

        public bool UseSlashAsFolderSeparator { get; set; }

        /// <summary>Finds a mailbox by its whole address or, for a bare user name (domain\user allowed), by its local part.</summary>
        internal string FindMailbox(string user)
        {
            string name = user.Substring(user.LastIndexOf('\\') + 1);
            string box = Directory.GetDirectories(store).Select(Path.GetFileName).FirstOrDefault(b =>
                b.Equals(name, StringComparison.OrdinalIgnoreCase) || b.Split('@')[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            if (box == null) throw new InvalidOperationException("ErrorNonExistentMailbox: the mailbox '" + user + "' does not exist.");
            return box;
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            if (Mailbox == null) throw new InvalidOperationException("ErrorNonExistentMailbox: no mailbox is signed in.");
            return GetMailboxInfo(Mailbox);
        }

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            ExchangeMailboxInfo info = new ExchangeMailboxInfo(FindMailbox(mailboxAddress));
            foreach (string uri in info.WellKnownUris) Directory.CreateDirectory(DirOf(uri));
            return info;
        }

        public void ImpersonateUser(ItemChoice choice, string address)
        {
            Mailbox = FindMailbox(address);
        }

        public Contact[] GetMailboxes()
        {
            return Directory.GetDirectories(store).Select(d => new Contact { DisplayName = Path.GetFileName(d) }).ToArray();
        }

        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            if (!Directory.Exists(DirOf(folderUri))) throw new InvalidOperationException("ErrorFolderNotFound: " + folderUri);
            return new ExchangeFolderInfo { Uri = folderUri };
        }

        public bool FolderExists(string parentUri, string path, out ExchangeFolderInfo folder)
        {
            folder = null;
            string uri = GetFolderInfo(parentUri).Uri;
            foreach (string name in Names(path))
            {
                uri = ChildUri(uri, name);
                if (!Directory.Exists(DirOf(uri))) return false;
            }
            folder = new ExchangeFolderInfo { Uri = uri };
            return true;
        }

        public ExchangeFolderInfo CreateFolder(string parentUri, string path)
        {
            string uri = GetFolderInfo(parentUri).Uri;
            foreach (string name in Names(path)) uri = ChildUri(uri, name);
            if (Directory.Exists(DirOf(uri))) throw new InvalidOperationException("ErrorFolderExists: " + path);
            Directory.CreateDirectory(DirOf(uri));
            return new ExchangeFolderInfo { Uri = uri };
        }

        /// <summary>Creates the folder; the local store keeps no folder class, so the type is not recorded.</summary>
        public ExchangeFolderInfo CreateFolder(string parentUri, string path, ExchangeFolderType type)
        {
            return CreateFolder(parentUri, path);
        }

        /// <summary>Stores the message's MIME as the next numbered .eml of the folder.</summary>
        public void AppendMessage(string folderUri, MailMessage message)
        {
            string dir = DirOf(GetFolderInfo(folderUri).Uri);
            message.Save(Path.Combine(dir, (Directory.GetFiles(dir, "*.eml").Length + 1) + ".eml"));
        }

        /// <summary>
        /// Does nothing here. The Aspose.Email client closes its server connection on Dispose.
        /// </summary>
        public void Dispose() { }

        private string[] Names(string path)
        {
            return UseSlashAsFolderSeparator ? path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries) : new[] { path };
        }

        /// <summary>The URI of a subfolder; an existing folder is matched regardless of case, as Exchange does.</summary>
        private string ChildUri(string parentUri, string name)
        {
            string escaped = name.Replace("%", "%25").Replace("/", "%2F").Replace("\\", "%5C");
            string dir = DirOf(parentUri);
            string existing = Directory.Exists(dir) ? Directory.GetDirectories(dir).Select(Path.GetFileName)
                .FirstOrDefault(d => d.Equals(escaped, StringComparison.OrdinalIgnoreCase)) : null;
            return parentUri + "/" + (existing ?? escaped);
        }

        private string DirOf(string uri)
        {
            return Path.Combine(store, uri.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
