using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;
using Xunit;
using static GoogleServices.StringTable;

namespace WLMConverterWizard.Tests
{
    /// <summary>The uploads to IMAP accounts (the local Dovecot of .ci/dovecot.sh) and to Gmail (its replacement).</summary>
    public class UploadImapTests
    {
        /// <summary>
        /// Server joins host and port in one string, the form given to IMAP_HOST_OVERRIDE.
        /// </summary>
        const string User = "test@example.com", Password = "secret", Server = "127.0.0.1:10143";

        /// <summary>
        /// Connects without TLS and logs in as the test user. The caller owns the client and
        /// disposes it.
        /// </summary>
        static ImapClient Open()
        {
            var client = new ImapClient();
            client.Connect("127.0.0.1", 10143, SecureSocketOptions.None);
            client.Authenticate(User, Password);
            return client;
        }

        /// <summary>Leaves only INBOX on the server, so that a run's root folder (named after the minute) starts empty.</summary>
        static void EmptyServer()
        {
            // Folders with the longest full names are deleted first, so children go before their
            // parents. INBOX is kept.
            using (ImapClient client = Open())
                foreach (IMailFolder folder in client.GetFolders(client.PersonalNamespaces[0]).Where(f => f.FullName != "INBOX").OrderByDescending(f => f.FullName.Length))
                    folder.Delete();
        }

        /// <summary>
        /// True only when the whole name parses exactly with the format Get(1810).
        /// </summary>
        static bool IsRunStamp(string root) => DateTime.TryParseExact(root, Get(1810), null, System.Globalization.DateTimeStyles.None, out _);

        /// <summary>The subjects of the messages in the server folders under the run's root (the one new top folder, named
        /// after the minute of the run), as a mail client lists them.</summary>
        static string[] SubjectsUnderTheRoot()
        {
            var subjects = new List<string>();
            using (ImapClient client = Open())
            {
                // INBOX is left out so that only folders the run could have made are counted.
                var folders = client.GetFolders(client.PersonalNamespaces[0]).Where(f => f.FullName != "INBOX").ToList();
                // Exactly one top folder, meaning one with no '/' in its name, may exist, and it
                // must be a run stamp; Assert.Single fails on zero or on several.
                Assert.True(IsRunStamp(Assert.Single(folders, f => !f.FullName.Contains("/")).FullName));
                foreach (IMailFolder folder in folders)
                {
                    folder.Open(FolderAccess.ReadOnly);
                    // Fetch(0, -1) reads the envelopes of every message in the folder, so an empty
                    // folder adds nothing.
                    subjects.AddRange(folder.Fetch(0, -1, MessageSummaryItems.Envelope).Select(m => m.Envelope.Subject));
                }
            }
            return subjects.OrderBy(s => s).ToArray();
        }

        /// <summary>Fills the server boxes of step 4 and picks the Gmail API path (gmailApiCheck) or the Chilkat one (alternativeImapCheck).</summary>
        static void Fill(Harness h, string host, string port, string user, string password, bool api, bool chilkat = false) => h.Ui(() =>
        {
            h.Control<TextBox>("hostBox").Text = host;
            h.Control<TextBox>("portBox").Text = port;
            h.Control<TextBox>("UserNameBox").Text = user;
            h.Control<TextBox>("PasswordBox").Text = password;
            h.Control<CheckBox>("gmailApiCheck").Checked = api;
            h.Control<CheckBox>("alternativeImapCheck").Checked = chilkat;
        });

        /// <summary>Runs the upload of a new store with provider and the given server boxes.</summary>
        static void Upload(Harness h, int provider, string host, string port, string user = User, string password = Password, bool api = false, bool chilkat = false) =>
            h.Convert(TestStore.Create(), provider, null, () => Fill(h, host, port, user, password, api, chilkat));

        /// <summary>The form is back in its idle state: Convert, and the server boxes open for typing.</summary>
        static bool IsReset(Harness h) => h.WaitFor(() => h.Ui(() => h.Control<Button>("convertButton").Text == Get(12285) && h.Control<TextBox>("UserNameBox").Enabled), 30);

        /// <summary>
        /// Provider 37 must use the typed host and port, so the override is cleared for the run and
        /// restored in finally even when the upload throws.
        /// </summary>
        [Fact]
        public void Provider37PutsEveryTickedMessageIntoServerFoldersUnderTheRunsRoot()
        {
            EmptyServer();
            string overrideHost = Environment.GetEnvironmentVariable("IMAP_HOST_OVERRIDE");
            Environment.SetEnvironmentVariable("IMAP_HOST_OVERRIDE", null);
            try
            {
                using (var h = new Harness())
                    Upload(h, 37, "127.0.0.1", "10143");
            }
            finally { Environment.SetEnvironmentVariable("IMAP_HOST_OVERRIDE", overrideHost); }
            Assert.Equal(TestStore.Subjects, SubjectsUnderTheRoot());
        }

        [Fact]
        public void Provider15UploadsThroughTheHostOverride()
        {
            EmptyServer();
            // With the override set, provider 15 reaches the local server while its host and port
            // boxes stay empty.
            Environment.SetEnvironmentVariable("IMAP_HOST_OVERRIDE", Server);
            using (var h = new Harness())
                Upload(h, 15, "", "");
            Assert.Equal(TestStore.Subjects, SubjectsUnderTheRoot());
        }

        [Fact]
        public void Provider15OnTheGmailApiPathPutsTheMessagesIntoLabels()
        {
            // Points the Gmail replacement at a fresh folder. A token file for User is then
            // written into the token store under the app's base folder, with a long lifetime and
            // an issue time of now, so the sign-in finds a valid token.
            string store = TestStore.NewFolder("gmail");
            Environment.SetEnvironmentVariable("GMAIL_STORE_DIR", store);
            string tokens = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gmail.Apis.TokenStore");
            Directory.CreateDirectory(tokens);
            File.WriteAllText(Path.Combine(tokens, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-" + User),
                "{\"access_token\":\"local\",\"token_type\":\"Bearer\",\"expires_in\":315360000,\"refresh_token\":\"local\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}");
            using (var h = new Harness())
                Upload(h, 15, "", "", api: true);
            // Each line of labels.txt holds a folder under the store and a label path, separated
            // by a tab. Every label path must contain a '/', and the part before the first one
            // must be the same run stamp for all labels.
            var labels = File.ReadAllLines(Path.Combine(store, "labels.txt")).Select(l => l.Split('\t')).ToList();
            Assert.True(IsRunStamp(Assert.Single(labels.Select(l => l[1].Substring(0, l[1].IndexOf('/'))).Distinct())));
            // The .eml files under each label's folder must together carry all eight subjects, and
            // a folder listed under two labels would count twice.
            Assert.Equal(TestStore.Subjects, labels.SelectMany(l => TestStore.FilesUnder(Path.Combine(store, l[0]), "*.eml")).Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s));
        }

        /// <summary>
        /// Each row leaves out a field that its provider needs or, in the last row, gives the local
        /// server a wrong password. The message only has to appear among those shown, not last, and
        /// the form must return to idle within the wait of 30.
        /// </summary>
        [Theory]
        [InlineData(15, "", "", "", Password, 20825)]
        [InlineData(16, "", "", User, "", 20920)]
        [InlineData(34, "", "", "", "", 21015)]
        [InlineData(35, "", "", User, "", 21114)]
        [InlineData(36, "", "", "", Password, 21217)]
        [InlineData(37, "127.0.0.1", "10143", User, "", 21332)]
        [InlineData(37, "", "10143", User, Password, 21799)]
        [InlineData(37, "127.0.0.1", "", User, Password, 21856)]
        [InlineData(37, "127.0.0.1", "10143", User, "wrong", 22993)]
        public void EmptyFieldsAndARefusedLoginShowTheirMessageAndResetTheForm(int provider, string host, string port, string user, string password, int message)
        {
            using (var h = new Harness())
            {
                Upload(h, provider, host, port, user, password);
                Assert.Contains(Get(message), h.Messages);
                Assert.True(IsReset(h));
            }
        }

        /// <summary>
        /// Even with a valid login, the path chosen by alternativeImapCheck ends with Get(21482),
        /// and the form is reset afterwards.
        /// </summary>
        [Fact]
        public void TheChilkatPathEndsWithItsRefusedUnlockMessage()
        {
            using (var h = new Harness())
            {
                Upload(h, 37, "127.0.0.1", "10143", chilkat: true);
                Assert.Contains(Get(21482), h.Messages);
                Assert.True(IsReset(h));
            }
        }
    }
}
