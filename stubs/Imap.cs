// WORKING REPLACEMENT of the IMAP clients Aspose.Email.Clients.Imap.ImapClient and MailBee.ImapMail.Imap
// (with MailBee.Mime.MailMessage). Only the members the application calls; the IMAP work is done by MailKit.
// Setting: environment variable IMAP_HOST_OVERRIDE="host:port" sends every connect there (plain text, no TLS).
// Server refusals (NO/BAD, bad login) come back as false from the bool members; connection faults throw.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Security;
using MimeKit;
using Kit = MailKit.Net.Imap.ImapClient;

namespace Stubs
{
    internal static class ImapLink
    {
        internal static void Connect(Kit c, string host, int port)
        {
            c.ServerCertificateValidationCallback = (s, cert, chain, errors) => true;
            string o = Environment.GetEnvironmentVariable("IMAP_HOST_OVERRIDE");
            if (string.IsNullOrEmpty(o)) c.Connect(host, port, SecureSocketOptions.Auto);
            else c.Connect(o.Substring(0, o.LastIndexOf(':')), int.Parse(o.Substring(o.LastIndexOf(':') + 1)), SecureSocketOptions.None);
        }

        internal static bool Exists(Kit c, string path)
        {
            try { return c.GetFolder(path).Exists; }
            catch (FolderNotFoundException) { return false; }
        }

        // Creates the folder, and any missing parents, under the personal namespace.
        internal static IMailFolder Create(Kit c, string path)
        {
            IMailFolder root = c.GetFolder(c.PersonalNamespaces[0]);
            int i = path.LastIndexOf(root.DirectorySeparator);
            string up = i < 0 ? null : path.Substring(0, i);
            IMailFolder parent = up == null ? root : Exists(c, up) ? c.GetFolder(up) : Create(c, up);
            return parent.Create(path.Substring(i + 1), true);
        }
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapFolderInfo
    {
        public string Name { get; internal set; }
    }

    // Connects and logs in on first use, as the callers expect; failures throw.
    public class ImapClient : IDisposable
    {
        readonly Kit kit = new Kit();
        readonly string host, user, password;
        readonly int port;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host; this.port = port; user = username; this.password = password;
        }

        public int Timeout { get => kit.Timeout; set => kit.Timeout = value; }

        Kit Session
        {
            get
            {
                if (!kit.IsConnected) Stubs.ImapLink.Connect(kit, host, port);
                if (!kit.IsAuthenticated) kit.Authenticate(user, password);
                return kit;
            }
        }

        public ImapFolderInfo GetFolderInfo(string folderName) => new ImapFolderInfo { Name = Session.GetFolder(folderName).FullName };
        public bool ExistFolder(string folderName) => Stubs.ImapLink.Exists(Session, folderName);
        public void CreateFolder(string folderName) => Stubs.ImapLink.Create(Session, folderName);
        public void DeleteFolder(string folderName) => Session.GetFolder(folderName).Delete();

        public void AppendMessage(string folderName, Aspose.Email.MailMessage message)
        {
            string eml = Path.GetTempFileName();
            try
            {
                message.Save(eml);
                Session.GetFolder(folderName).Append(MimeMessage.Load(eml));
            }
            finally { File.Delete(eml); }
        }

        public void Dispose()
        {
            if (kit.IsConnected) kit.Disconnect(true);
            kit.Dispose();
        }
    }
}

namespace MailBee.Mime
{
    public class MailMessage
    {
        internal MimeMessage Mime;

        public static MailMessage LoadMessage(string emlPath) => new MailMessage { Mime = MimeMessage.Load(emlPath) };
    }
}

namespace MailBee.ImapMail
{
    public class Folder
    {
        public string Name { get; internal set; }
    }

    public class FolderCollection : System.Collections.ObjectModel.Collection<Folder> { }

    // Session log written from the protocol traffic while Enabled.
    public class Logger : IProtocolLogger
    {
        public bool Enabled { get; set; }
        public string Filename { get; set; }
        public long MaxSize { get; set; }
        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

        void Write(string prefix, byte[] buffer, int offset, int count)
        {
            if (!Enabled) return;
            bool full = MaxSize > 0 && File.Exists(Filename) && new FileInfo(Filename).Length >= MaxSize;
            using (var f = new FileStream(Filename, full ? FileMode.Create : FileMode.Append))
            {
                byte[] p = Encoding.ASCII.GetBytes(prefix);
                f.Write(p, 0, p.Length);
                f.Write(buffer, offset, count);
            }
        }

        public void LogConnect(Uri uri) { byte[] b = Encoding.ASCII.GetBytes(uri + "\r\n"); Write("Connected to ", b, 0, b.Length); }
        public void LogClient(byte[] buffer, int offset, int count) => Write("C: ", buffer, offset, count);
        public void LogServer(byte[] buffer, int offset, int count) => Write("S: ", buffer, offset, count);
        public void Dispose() { }
    }

    public class Imap
    {
        readonly Kit kit;

        public Imap() { kit = new Kit(Log); }

        public Logger Log { get; } = new Logger();

        static bool Refused(Action work)
        {
            try { work(); return true; }
            catch (Exception e) when (e is MailKit.Net.Imap.ImapCommandException || e is AuthenticationException || e is FolderNotFoundException) { return false; }
        }

        public bool Connect(string serverName, int port) { Stubs.ImapLink.Connect(kit, serverName, port); return true; }
        public bool Login(string accountName, string password) => Refused(() => kit.Authenticate(accountName, password));
        public bool SelectFolder(string folderName) => Refused(() => kit.GetFolder(folderName).Open(FolderAccess.ReadWrite));
        public bool CreateFolder(string folderName) => Refused(() => Stubs.ImapLink.Create(kit, folderName));
        public bool DeleteFolder(string folderName) => Refused(() => kit.GetFolder(folderName).Delete());
        public bool UploadMessage(MailBee.Mime.MailMessage msg, string folderName) => Refused(() => kit.GetFolder(folderName).Append(msg.Mime));
        public bool Disconnect() { kit.Disconnect(true); return true; }

        // IMAP LIST semantics: pattern may hold * (any) and % (any within one level), below parentFolderName.
        public FolderCollection DownloadFolders(bool subscribedOnly, string parentFolderName, string pattern)
        {
            IMailFolder root = kit.GetFolder(kit.PersonalNamespaces[0]);
            string sep = root.DirectorySeparator.ToString();
            string full = string.IsNullOrEmpty(parentFolderName) ? pattern : parentFolderName + sep + pattern;
            var match = new Regex("^" + Regex.Escape(full).Replace("\\*", ".*").Replace("%", "[^" + Regex.Escape(sep) + "]*") + "$");
            var result = new FolderCollection();
            foreach (IMailFolder f in kit.GetFolders(kit.PersonalNamespaces[0], subscribedOnly).Where(f => match.IsMatch(f.FullName)))
                result.Add(new Folder { Name = f.FullName });
            return result;
        }
    }
}
