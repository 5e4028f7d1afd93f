using System;
using System.IO;
using System.Linq;
using System.Text;

namespace WLMConverterWizard.Tests
{
    /// <summary>A Windows Live Mail store made for a test: two accounts, each with an account file and three folders.</summary>
    public static class TestStore
    {
        /// <summary>
        /// Accounts[i] is the address written into AccountFolders[i]'s account file; both arrays
        /// must keep the same length and order.
        /// </summary>
        public static readonly string[] Accounts = { "alice@example.com", "bob@example.org" };
        /// <summary>The account folders; Windows Live Mail names some like "Hotmail (bob)".</summary>
        public static readonly string[] AccountFolders = { "Account1", "Hotmail (bob)" };

        public static string NewFolder(string name)
        {
            // Eight hex digits of a new GUID keep the folders of different tests and runs apart.
            string path = Path.Combine(Path.GetTempPath(), "wlm-" + name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Creates the store; returns its path. Inbox holds a plain and an HTML message with an attachment.</summary>
        public static string Create()
        {
            string root = NewFolder("store");
            for (int a = 0; a < Accounts.Length; a++)
            {
                string account = Path.Combine(root, AccountFolders[a]);
                Directory.CreateDirectory(account);
                // The GUID is upper-cased inside braces; the address in SMTP_Email_Address is what
                // the tree shows for the account.
                File.WriteAllText(Path.Combine(account, "account{" + Guid.NewGuid().ToString().ToUpper() + "}.oeaccount"),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<MessageAccount>\r\n\t<SMTP_Email_Address type=\"SZ\">" + Accounts[a] + "</SMTP_Email_Address>\r\n</MessageAccount>\r\n");
                // Every subject ends in the account index, so tests pick one account's mail by its
                // last digit.
                Write(account, "Inbox", "plain.eml", Message(Accounts[a], "Plain hello " + a, "text/plain", "Plain body " + a, null));
                Write(account, "Inbox", "html.eml", Message(Accounts[a], "Html report " + a, "text/html", "<p>Html <b>body</b> " + a + "</p>", "notes.txt"));
                Write(account, "Sent Items", "sent.eml", Message(Accounts[a], "Sent note " + a, "text/plain", "Sent body " + a, null));
                Write(account, "Deleted Items", "old.eml", Message(Accounts[a], "Old news " + a, "text/plain", "Old body " + a, null));
            }
            return root;
        }

        /// <summary>The subjects of all messages of the store: 4 per account.</summary>
        public static readonly string[] Subjects = Enumerable.Range(0, 2)
            .SelectMany(a => new[] { "Plain hello " + a, "Html report " + a, "Sent note " + a, "Old news " + a }).OrderBy(s => s).ToArray();

        static void Write(string account, string folder, string file, string text)
        {
            Directory.CreateDirectory(Path.Combine(account, folder));
            File.WriteAllText(Path.Combine(account, folder, file), text);
        }

        public static string Message(string to, string subject, string type, string body, string attachment)
        {
            var mime = new StringBuilder();
            mime.Append("From: Carol Sender <carol@example.net>\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n");
            // A fresh Message-ID for each message, so the same text written twice still gives two
            // distinct messages.
            mime.Append("Date: Mon, 02 Mar 2020 10:15:00 +0000\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.net>\r\nMIME-Version: 1.0\r\n");
            // Without an attachment the message is single-part; otherwise multipart/mixed with
            // boundary "b1", the body first and the attachment second.
            if (attachment == null)
                return mime.Append("Content-Type: " + type + "; charset=utf-8\r\n\r\n" + body + "\r\n").ToString();
            mime.Append("Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: " + type + "; charset=utf-8\r\n\r\n" + body + "\r\n");
            mime.Append("--b1\r\nContent-Type: text/plain; name=\"" + attachment + "\"\r\nContent-Disposition: attachment; filename=\"" + attachment + "\"\r\n");
            mime.Append("Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes("attached text")) + "\r\n--b1--\r\n");
            return mime.ToString();
        }

        /// <summary>The path as the program holds it: with Windows separators, as the folder dialog hands it on.</summary>
        public static string Windows(string path) => path.Replace('/', '\\');

        /// <summary>The subjects of the messages in an mbox file, as an mbox reader (MimeKit's parser) reads them.</summary>
        public static string[] MboxSubjects(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                var parser = new MimeKit.MimeParser(stream, MimeKit.MimeFormat.Mbox);
                var subjects = new System.Collections.Generic.List<string>();
                while (!parser.IsEndOfStream) subjects.Add(parser.ParseMessage().Subject);
                return subjects.ToArray();
            }
        }

        public static string[] FilesUnder(string folder, string pattern) =>
            Directory.Exists(folder) ? Directory.GetFiles(folder, pattern, SearchOption.AllDirectories).OrderBy(f => f).ToArray() : new string[0];
    }
}
