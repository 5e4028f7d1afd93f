// WORKING REPLACEMENT of the Gmail API client (Google.Apis.Gmail.v1, not served) and the scope list of
// Google.Apis.PeopleService.v1. Instead of calling the Gmail server it keeps the mailbox in a local folder
// (environment variable GMAIL_STORE_DIR, default <temp>/GmailStore): labels in labels.txt (id<TAB>name),
// messages as <store>/<labelId>/<n>.eml (INBOX when a message has no label). The user id is not used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1
{
    /// <summary>
    /// Each request object keeps its arguments and touches the files only in Execute. A new label's
    /// id comes from the count of non-empty lines in labels.txt. A message's id comes from the
    /// count of .eml files in each label folder, so a message with several labels returns the id
    /// from its last folder.
    /// </summary>
    public class GmailService : BaseClientService
    {
        public static class Scope
        {
            public const string GmailReadonly = "https://www.googleapis.com/auth/gmail.readonly";
            public const string GmailLabels = "https://www.googleapis.com/auth/gmail.labels";
            public const string GmailInsert = "https://www.googleapis.com/auth/gmail.insert";
        }

        public GmailService(Initializer initializer) : base(initializer) { Users = new UsersResource(); }

        public UsersResource Users { get; }
        public override string Name => "gmail";
        public override string BaseUri => new Uri(UsersResource.Store + Path.DirectorySeparatorChar).AbsoluteUri;
        public override string BasePath => "";
        public override IList<string> Features => new string[0];
    }

    public class UsersResource
    {
        internal static string Store => Environment.GetEnvironmentVariable("GMAIL_STORE_DIR") ?? Path.Combine(Path.GetTempPath(), "GmailStore");

        public LabelsResource Labels { get; } = new LabelsResource();
        public MessagesResource Messages { get; } = new MessagesResource();

        public class LabelsResource
        {
            static string LabelsFile => Path.Combine(Store, "labels.txt");

            public ListRequest List(string userId) => new ListRequest();
            public CreateRequest Create(Label body, string userId) => new CreateRequest(body);

            public class ListRequest
            {
                public ListLabelsResponse Execute()
                {
                    // Only labels created through this stub are listed, whereas the Gmail API also
                    // returns system labels such as INBOX.
                    var labels = File.Exists(LabelsFile) ? File.ReadAllLines(LabelsFile).Where(l => l.Length > 0)
                        .Select(l => l.Split('\t')).Select(p => new Label { Id = p[0], Name = p[1] }).ToList() : new List<Label>();
                    return new ListLabelsResponse { Labels = labels };
                }
            }

            public class CreateRequest
            {
                readonly Label body;
                internal CreateRequest(Label body) { this.body = body; }

                public Label Execute()
                {
                    Directory.CreateDirectory(Store);
                    int count = File.Exists(LabelsFile) ? File.ReadAllLines(LabelsFile).Count(l => l.Length > 0) : 0;
                    var label = new Label { Id = "Label_" + (count + 1), Name = body.Name };
                    File.AppendAllText(LabelsFile, label.Id + "\t" + label.Name + "\n");
                    return label;
                }
            }
        }

        public class MessagesResource
        {
            public InsertRequest Insert(Message body, string userId) => new InsertRequest(body);

            public class InsertRequest
            {
                readonly Message body;
                internal InsertRequest(Message body) { this.body = body; }

                public Message Execute()
                {
                    string b64 = body.Raw.Replace('-', '+').Replace('_', '/');
                    byte[] mime = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
                    var labelIds = body.LabelIds != null && body.LabelIds.Count > 0 ? body.LabelIds : new List<string> { "INBOX" };
                    string id = null;
                    foreach (string labelId in labelIds)
                    {
                        string dir = Directory.CreateDirectory(Path.Combine(Store, labelId)).FullName;
                        id = (Directory.GetFiles(dir, "*.eml").Length + 1).ToString();
                        File.WriteAllBytes(Path.Combine(dir, id + ".eml"), mime);
                    }
                    return new Message { Id = id, LabelIds = labelIds, Raw = body.Raw };
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    public class Label
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ListLabelsResponse
    {
        public IList<Label> Labels { get; set; }
    }

    public class Message
    {
        public string Id { get; set; }
        public IList<string> LabelIds { get; set; }
        public string Raw { get; set; }
    }
}

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService
    {
        public static class Scope
        {
            public const string Contacts = "https://www.googleapis.com/auth/contacts";
        }
    }
}

namespace Google.Apis.PeopleService.v1.Data
{
    // src only imports this namespace; a type must exist for the namespace to exist.
    public class Person { }
}
