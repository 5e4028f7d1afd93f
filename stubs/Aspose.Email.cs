// Replaces Aspose.Email for the members src/ calls.
// WORKING REPLACEMENT: Aspose.Email.MailMessage, Aspose.Email.Mapi.MapiMessage / MapiAttachment (MIME parsing and
//   writing handed to MimeKit), Aspose.Email.Storage.Mbox.MboxrdStorageWriter (real mboxrd output), and
//   MapiContact.FromVCard / MapiCalendar.FromVCalendar (own minimal vCard / iCalendar readers of the fields src reads).
// PLAIN STAND-IN (no served package writes Outlook's binary formats):
//   - MapiMessage.Save writes the message's MIME content (an .eml), not an OLE .msg file;
//   - Aspose.Email.Storage.Pst.PersonalStorage writes a ZIP archive, not a PST: one "<folder path>/" entry per
//     folder (mirroring AddSubFolder nesting) and one "<folder path>/<n>.eml" entry per message added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email
{
    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
            From = new MailAddressCollection(mime.From);
            To = new MailAddressCollection(mime.To);
            CC = new MailAddressCollection(mime.Cc);
            Attachments = mime.Attachments.Select(e => new Attachment(e)).ToList();
        }

        public static MailMessage Load(string emlPath) => new MailMessage(MimeMessage.Load(emlPath));
        public void Save(string path) => Mime.WriteTo(MimeSupport.Eml, path);

        public string Subject => Mime.Subject ?? string.Empty;
        public DateTime Date => MimeSupport.Local(Mime.Date);
        public MailAddressCollection From { get; }
        public MailAddressCollection To { get; }
        public MailAddressCollection CC { get; }
        public List<Attachment> Attachments { get; }
    }

    public class MailAddress
    {
        internal MailAddress(MailboxAddress mailbox)
        {
            Address = mailbox.Address;
            DisplayName = mailbox.Name ?? string.Empty;
            User = mailbox.LocalPart;
        }

        public string Address { get; }
        public string DisplayName { get; }
        public string User { get; }
        public override string ToString() => DisplayName.Length == 0 ? Address : DisplayName + " <" + Address + ">";
    }

    public class MailAddressCollection : List<MailAddress>
    {
        internal MailAddressCollection(InternetAddressList list) : base(list.Mailboxes.Select(m => new MailAddress(m))) { }
        public override string ToString() => string.Join(", ", this);
    }

    public class Attachment
    {
        readonly MimeEntity entity;

        internal Attachment(MimeEntity entity)
        {
            this.entity = entity;
            Name = MimeSupport.NameOf(entity);
            ContentType = new System.Net.Mime.ContentType(entity.ContentType.MimeType);
        }

        public string Name { get; }
        public System.Net.Mime.ContentType ContentType { get; }
        public void Save(string path) => MimeSupport.Save(entity, path);
    }

    static class MimeSupport
    {
        internal static readonly FormatOptions Eml = Options(NewLineFormat.Dos), Mbox = Options(NewLineFormat.Unix);

        static FormatOptions Options(NewLineFormat format)
        {
            var options = FormatOptions.Default.Clone();
            options.NewLineFormat = format;
            return options;
        }

        internal static DateTime Local(DateTimeOffset date) => date == DateTimeOffset.MinValue ? DateTime.MinValue : date.LocalDateTime;

        internal static MailboxAddress Sender(MimeMessage mime) => mime.Sender ?? mime.From.Mailboxes.FirstOrDefault();

        internal static string NameOf(MimeEntity entity) =>
            (entity as MimePart)?.FileName ?? entity.ContentDisposition?.FileName ?? entity.ContentType.Name;

        internal static void Save(MimeEntity entity, string path)
        {
            using (var stream = File.Create(path))
            {
                if (entity is MessagePart part) part.Message.WriteTo(Eml, stream);
                else ((MimePart)entity).Content.DecodeTo(stream);
            }
        }

        /// <summary>The plain text of an HTML body, as a MAPI message carries it beside the HTML.</summary>
        internal static string HtmlText(string html)
        {
            string text = Regex.Replace(html, "<(style|script|head)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<(br|/p|/div|/tr|/li|/h[1-6])[^>]*>", "\n", RegexOptions.IgnoreCase);
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        }

        internal static string Display(InternetAddressList list) =>
            string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
    }
}

namespace Aspose.Email.Mapi
{
    public enum BodyContentType { PlainText, Html }

    public class MapiMessage
    {
        internal readonly MimeMessage Mime;

        MapiMessage(MimeMessage mime)
        {
            Mime = mime;
            foreach (var entity in mime.BodyParts)
                if (entity is MessagePart || entity is MimePart part && (part.IsAttachment || part.FileName != null || !(part is TextPart)))
                    Attachments.Add(new MapiAttachment(entity));
        }

        public static MapiMessage FromMailMessage(MailMessage message) => new MapiMessage(message.Mime);
        public void Save(string path) => Mime.WriteTo(MimeSupport.Eml, path);

        public string Subject => Mime.Subject ?? string.Empty;
        public string Body => Mime.TextBody ?? (Mime.HtmlBody == null ? null : MimeSupport.HtmlText(Mime.HtmlBody));
        public string BodyHtml => Mime.HtmlBody ?? string.Empty;
        public BodyContentType BodyType => Mime.HtmlBody != null ? BodyContentType.Html : BodyContentType.PlainText;
        public string DisplayTo => MimeSupport.Display(Mime.To);
        public string DisplayCc => MimeSupport.Display(Mime.Cc);
        public string SenderEmailAddress => MimeSupport.Sender(Mime)?.Address;
        public DateTime DeliveryTime => MimeSupport.Local(Mime.Date);
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();
    }

    public class MapiAttachmentCollection : List<MapiAttachment> { }

    public class MapiAttachment
    {
        readonly MimeEntity entity;

        internal MapiAttachment(MimeEntity entity)
        {
            this.entity = entity;
            string name = MimeSupport.NameOf(entity);
            LongFileName = FileName = name;
            DisplayName = name ?? (entity as MessagePart)?.Message?.Subject;
            int dot = name?.LastIndexOf('.') ?? -1;
            Extension = dot < 0 ? null : name.Substring(dot);
            MimeTag = entity.ContentType.MimeType;
            // Only the content ID is put into Properties, and only under the
            // PR_ATTACH_CONTENT_ID_W tag. A lookup under PR_ATTACH_CONTENT_ID therefore finds
            // nothing here, and an attachment without a content ID has an empty dictionary. In
            // Aspose.Email an attachment's Properties also carries many other MAPI properties.
            if (entity.ContentId != null)
                Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W] = new MapiProperty(entity.ContentId);
        }

        public string LongFileName { get; }
        public string DisplayName { get; }
        public string FileName { get; }
        public string Extension { get; }
        public string MimeTag { get; }
        public Dictionary<long, MapiProperty> Properties { get; } = new Dictionary<long, MapiProperty>();
        public void Save(string path) => MimeSupport.Save(entity, path);
    }

    public class MapiProperty
    {
        readonly string value;
        internal MapiProperty(string value) { this.value = value; }
        public string GetString() => value;
    }

    public static class MapiPropertyTag
    {
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
    }

    public enum ContactGender { Unspecified, Female, Male }

    public class ContactName
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
        public string Nickname { get; set; }
    }

    public class ContactPersonal
    {
        public ContactGender Gender { get; set; }
        public string Notes { get; set; }
    }

    public class ContactProfessional
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
    }

    public class ContactTelephones
    {
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
    }

    public class ContactEmail { public string EmailAddress { get; set; } }
    public class ContactFax { public string FaxNumber { get; set; } }

    public class ContactElectronicAddresses
    {
        public ContactEmail DefaultEmailAddress { get; } = new ContactEmail();
        public ContactEmail Email1 { get; } = new ContactEmail();
        public ContactEmail Email2 { get; } = new ContactEmail();
        public ContactEmail Email3 { get; } = new ContactEmail();
        public ContactFax BusinessFax { get; } = new ContactFax();
        public ContactFax HomeFax { get; } = new ContactFax();
    }

    public class ContactAddress
    {
        public string Address { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class ContactPhysicalAddresses
    {
        public ContactAddress HomeAddress { get; } = new ContactAddress();
        public ContactAddress WorkAddress { get; } = new ContactAddress();
    }

    public class MapiContact
    {
        public ContactName NameInfo { get; } = new ContactName();
        public ContactPersonal PersonalInfo { get; } = new ContactPersonal();
        public ContactProfessional ProfessionalInfo { get; } = new ContactProfessional();
        public ContactTelephones Telephones { get; } = new ContactTelephones();
        public ContactElectronicAddresses ElectronicAddresses { get; } = new ContactElectronicAddresses();
        public ContactPhysicalAddresses PhysicalAddresses { get; } = new ContactPhysicalAddresses();

        // Reads the first vCard (2.1, 3.0 or 4.0) of the file.
        public static MapiContact FromVCard(string vcfPath)
        {
            var contact = new MapiContact();
            var name = contact.NameInfo;
            var phones = contact.Telephones;
            var electronic = contact.ElectronicAddresses;
            var emails = new List<string>();
            string preferred = null;
            foreach (var (property, parameters, value) in ContentLines.Read(vcfPath))
            {
                if (property == "END") break;
                string[] parts = ContentLines.Split(value, ';');
                string text = ContentLines.Text(value);
                switch (property)
                {
                    case "FN": name.DisplayName = text; break;
                    case "N":
                        name.Surname = At(parts, 0);
                        name.GivenName = At(parts, 1);
                        name.MiddleName = At(parts, 2);
                        name.DisplayNamePrefix = At(parts, 3);
                        name.Generation = At(parts, 4);
                        break;
                    case "NICKNAME": name.Nickname = text; break;
                    case "ORG":
                        contact.ProfessionalInfo.CompanyName = At(parts, 0);
                        contact.ProfessionalInfo.DepartmentName = At(parts, 1);
                        break;
                    case "TITLE": contact.ProfessionalInfo.Title = text; break;
                    case "NOTE": contact.PersonalInfo.Notes = text; break;
                    case "GENDER":
                    case "X-GENDER":
                        string gender = text.Trim().ToUpperInvariant();
                        contact.PersonalInfo.Gender = gender.StartsWith("F") ? ContactGender.Female
                            : gender.StartsWith("M") ? ContactGender.Male : ContactGender.Unspecified;
                        break;
                    case "EMAIL":
                        emails.Add(text);
                        if (ContentLines.Has(parameters, "PREF")) preferred = preferred ?? text;
                        break;
                    case "TEL":
                        if (ContentLines.Has(parameters, "FAX"))
                        {
                            var fax = ContentLines.Has(parameters, "HOME") ? electronic.HomeFax : electronic.BusinessFax;
                            fax.FaxNumber = fax.FaxNumber ?? text;
                        }
                        else if (ContentLines.Has(parameters, "CELL")) phones.MobileTelephoneNumber = phones.MobileTelephoneNumber ?? text;
                        else if (ContentLines.Has(parameters, "PAGER")) phones.PagerTelephoneNumber = phones.PagerTelephoneNumber ?? text;
                        else if (ContentLines.Has(parameters, "WORK")) phones.BusinessTelephoneNumber = phones.BusinessTelephoneNumber ?? text;
                        else if (ContentLines.Has(parameters, "HOME")) phones.HomeTelephoneNumber = phones.HomeTelephoneNumber ?? text;
                        else phones.OtherTelephoneNumber = phones.OtherTelephoneNumber ?? text;
                        break;
                    case "ADR":
                        var address = ContentLines.Has(parameters, "WORK") ? contact.PhysicalAddresses.WorkAddress : contact.PhysicalAddresses.HomeAddress;
                        address.Street = At(parts, 2);
                        address.City = At(parts, 3);
                        address.StateOrProvince = At(parts, 4);
                        address.PostalCode = At(parts, 5);
                        address.Country = At(parts, 6);
                        string place = string.Join(" ", new[] { address.City, address.StateOrProvince, address.PostalCode }.Where(s => s.Length > 0));
                        address.Address = string.Join("\r\n", new[] { address.Street, place, address.Country }.Where(s => s.Length > 0));
                        break;
                }
            }
            electronic.Email1.EmailAddress = emails.ElementAtOrDefault(0);
            electronic.Email2.EmailAddress = emails.ElementAtOrDefault(1);
            electronic.Email3.EmailAddress = emails.ElementAtOrDefault(2);
            electronic.DefaultEmailAddress.EmailAddress = preferred ?? emails.ElementAtOrDefault(0);
            return contact;
        }

        static string At(string[] parts, int index) => index < parts.Length ? parts[index] : string.Empty;
    }

    public class MapiCalendar
    {
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAllDay { get; set; }
        public bool ReminderSet { get; set; }
        public string ReminderFileParameter { get; set; }
        public string[] Categories { get; set; }
        public string Billing { get; set; }   // no iCalendar counterpart: never read from the file
        public string Mileage { get; set; }   // no iCalendar counterpart: never read from the file

        // Reads the first VEVENT of an iCalendar file (its VALARM sets the reminder).
        public static MapiCalendar FromVCalendar(string icsPath)
        {
            var calendar = new MapiCalendar();
            bool inEvent = false, inAlarm = false, hasEnd = false;
            foreach (var (property, parameters, value) in ContentLines.Read(icsPath))
            {
                string text = ContentLines.Text(value);
                string component = value.Trim().ToUpperInvariant();
                if (property == "BEGIN" && component == "VEVENT") inEvent = true;
                else if (property == "BEGIN" && component == "VALARM" && inEvent) inAlarm = calendar.ReminderSet = true;
                else if (property == "END" && component == "VALARM") inAlarm = false;
                else if (property == "END" && component == "VEVENT") break;
                else if (inAlarm && property == "ATTACH") calendar.ReminderFileParameter = text;
                else if (inEvent && !inAlarm)
                    switch (property)
                    {
                        case "SUMMARY": calendar.Subject = text; break;
                        case "LOCATION": calendar.Location = text; break;
                        case "CATEGORIES": calendar.Categories = (calendar.Categories ?? new string[0]).Concat(ContentLines.Split(value, ',')).ToArray(); break;
                        case "DTSTART":
                            calendar.IsAllDay = value.Trim().Length == 8;
                            calendar.StartDate = ParseDate(value);
                            if (!hasEnd) calendar.EndDate = calendar.StartDate;
                            break;
                        case "DTEND": calendar.EndDate = ParseDate(value); hasEnd = true; break;
                    }
            }
            return calendar;
        }

        static DateTime ParseDate(string value)
        {
            value = value.Trim();
            if (value.Length == 8) return DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
            var date = DateTime.ParseExact(value.TrimEnd('Z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            return value.EndsWith("Z") ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime() : date;
        }
    }

    // vCard / iCalendar content lines: unfolding, "NAME;PARAMS:VALUE" splitting, vCard 2.1 quoted-printable, escapes.
    static class ContentLines
    {
        internal static IEnumerable<(string Property, string Parameters, string Value)> Read(string path)
        {
            var lines = new List<string>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string last = lines.Count > 0 ? lines[lines.Count - 1] : null;
                if (last != null && (raw.StartsWith(" ") || raw.StartsWith("\t"))) lines[lines.Count - 1] = last + raw.Substring(1);
                else if (last != null && last.EndsWith("=") && last.IndexOf("QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase) >= 0)
                    lines[lines.Count - 1] = last.Substring(0, last.Length - 1) + raw;
                else lines.Add(raw);
            }
            foreach (string line in lines)
            {
                int colon = -1;
                bool quoted = false;
                for (int i = 0; i < line.Length && colon < 0; i++)
                    if (line[i] == '"') quoted = !quoted;
                    else if (line[i] == ':' && !quoted) colon = i;
                if (colon < 0) continue;
                string head = line.Substring(0, colon).ToUpperInvariant(), value = line.Substring(colon + 1);
                int semicolon = head.IndexOf(';');
                string property = semicolon < 0 ? head : head.Substring(0, semicolon);
                string parameters = semicolon < 0 ? string.Empty : head.Substring(semicolon);
                property = property.Substring(property.IndexOf('.') + 1);
                if (Has(parameters, "QUOTED-PRINTABLE"))
                {
                    var decoder = new MimeKit.Encodings.QuotedPrintableDecoder();
                    byte[] input = Encoding.ASCII.GetBytes(value), output = new byte[decoder.EstimateOutputLength(input.Length)];
                    int length = decoder.Decode(input, 0, input.Length, output);
                    string charset = parameters.Split(';').FirstOrDefault(p => p.StartsWith("CHARSET="))?.Substring(8).Trim('"');
                    value = Encoding.GetEncoding(charset ?? "utf-8").GetString(output, 0, length);
                }
                yield return (property, parameters, value);
            }
        }

        internal static bool Has(string parameters, string token) => parameters.Split(';', ',', '=', '"').Contains(token);

        // Splits a value at its unescaped separators and unescapes the parts.
        internal static string[] Split(string value, char separator)
        {
            var parts = new List<string>();
            var part = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    c = value[++i];
                    part.Append(c == 'n' || c == 'N' ? '\n' : c);
                }
                else if (c == separator)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else part.Append(c);
            }
            parts.Add(part.ToString());
            return parts.ToArray();
        }

        internal static string Text(string value) => Split(value, '\0')[0];
    }
}

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageWriter : IDisposable
    {
        readonly FileStream stream;

        public MboxrdStorageWriter(string fileName, bool append)
        {
            stream = new FileStream(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        // "From <sender> <asctime>" separator, then the message with every line matching ^>*From  quoted by one more '>'.
        public void WriteMessage(MailMessage message)
        {
            var mime = message.Mime;
            string sender = MimeSupport.Sender(mime)?.Address;
            DateTime date = mime.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : mime.Date.UtcDateTime;
            string separator = string.Format(CultureInfo.InvariantCulture, "From {0} {1:ddd MMM} {2,2} {1:HH:mm:ss yyyy}\n",
                string.IsNullOrEmpty(sender) ? "MAILER-DAEMON" : sender, date, date.Day);
            byte[] head = Encoding.ASCII.GetBytes(separator);
            stream.Write(head, 0, head.Length);
            var buffer = new MemoryStream();
            mime.WriteTo(MimeSupport.Mbox, buffer);
            byte[] data = buffer.ToArray();
            for (int start = 0, end; start < data.Length; start = end)
            {
                end = Array.IndexOf(data, (byte)'\n', start);
                end = end < 0 ? data.Length : end + 1;
                int text = start;
                while (text < end && data[text] == '>') text++;
                if (end - text >= 5 && Encoding.ASCII.GetString(data, text, 5) == "From ") stream.WriteByte((byte)'>');
                stream.Write(data, start, end - start);
            }
            if (data.Length > 0 && data[data.Length - 1] != '\n') stream.WriteByte((byte)'\n');
            stream.WriteByte((byte)'\n');
        }

        public void Dispose() => stream.Dispose();
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    /// <summary>
    /// Only Inbox exists in this stub. Aspose.Email's StandardIpmFolder also names the other
    /// standard folders, such as sent items, deleted items, contacts and calendar.
    /// </summary>
    public enum StandardIpmFolder { Inbox }

    public class PersonalStorage : IDisposable
    {
        internal readonly ZipArchive Zip;
        readonly Dictionary<StandardIpmFolder, FolderInfo> predefined = new Dictionary<StandardIpmFolder, FolderInfo>();

        PersonalStorage(string path)
        {
            Zip = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create);
            RootFolder = new FolderInfo(this, null, string.Empty);
            Store = new MessageStore(RootFolder);
        }

        /// <summary>
        /// The version argument is ignored in this stub, unlike Aspose.Email, whose Create writes
        /// the store in the requested PST format version.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version) => new PersonalStorage(path);

        public FolderInfo RootFolder { get; }
        public MessageStore Store { get; }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            if (predefined.ContainsKey(folder)) throw new InvalidOperationException("The " + folder + " folder already exists.");
            return predefined[folder] = RootFolder.AddSubFolder(name);
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder) => predefined.TryGetValue(folder, out var info) ? info : null;

        public void Dispose() => Zip.Dispose();
    }

    /// <summary>
    /// Changing the display name here only relabels the root FolderInfo in memory and writes
    /// nothing to the archive. In Aspose.Email the display name is stored in the PST itself.
    /// </summary>
    public class MessageStore
    {
        readonly FolderInfo root;
        internal MessageStore(FolderInfo root) { this.root = root; }

        // The store's display name is its root folder's name (the root has no path of its own in the archive).
        public void ChangeDisplayName(string name) => root.Name = name;
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        readonly string path;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        int messages;
        internal string Name;

        internal FolderInfo(PersonalStorage storage, string name, string path)
        {
            this.storage = storage;
            this.path = path;
            Name = name;
        }

        public FolderInfo AddSubFolder(string name) => AddSubFolder(name, null);

        // The container class has no place in the ZIP stand-in.
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            var folder = new FolderInfo(storage, name, path + name + "/");
            storage.Zip.CreateEntry(folder.path);
            subFolders.Add(folder);
            return folder;
        }

        public FolderInfo GetSubFolder(string name) => subFolders.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        public void AddMessage(MapiMessage message)
        {
            using (var stream = storage.Zip.CreateEntry(path + ++messages + ".eml").Open())
                message.Mime.WriteTo(MimeSupport.Eml, stream);
        }
    }
}
