/*
 * Turns Outlook-style contacts, calendar items and messages into comma-separated rows, decides
 * whether a message passes the filters ticked on the form, appends lines to a log file, and
 * reconnects the Exchange web-service client with a freshly refreshed OAuth token. Each row
 * builder starts from an empty string and reads one field at a time inside its own try block, so a
 * missing sub-object leaves an empty quoted field and later columns keep their positions. The
 * message builder also writes attachments to disk. The filter check reads the form's checkboxes,
 * text boxes and date pickers. The reconnect logs any failure through the log writer before
 * rethrowing it.
 */
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        // A CSV field's text, with each double quote doubled, as a quoted field holds it.
        private static string CsvText(string text)
        {
            // A null input becomes an empty field, and a value such as say "hi" becomes say
            // ""hi"", which the row builders then wrap in one pair of quotes.
            return (text ?? string.Empty).Replace("\"", "\"\"");
        }
        /// <summary>
        /// Builds one contact row with a fixed layout of 78 columns, each ending in a comma, so a
        /// finished row ends with a trailing comma. Quoted columns carry data or fixed text, while
        /// a bare comma is an empty unquoted column. Every column's place is fixed by how many were
        /// written before it, so adding or dropping one anywhere shifts every later column.
        /// </summary>
        private String ContactToCsvLine(MapiContact contact)
        {
            // The row is built here and returned as it stands, even when the build stops partway.
            string ms = "";

            // The per-field guards catch most failures. Anything thrown outside them lands in the
            // empty catch below, and the partial row is returned.
            try
            {
                // c wraps each populated field and cd ends every column.
                char c = '"', cd = ',';
                // CsvText already turns null strings into empty text, so these guards mainly catch
                // a null NameInfo. Its five columns are prefix, given name, middle name, surname
                // and generation.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.NameInfo.DisplayNamePrefix) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.NameInfo.GivenName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.NameInfo.MiddleName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.NameInfo.Surname) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.NameInfo.Generation) + c.ToString() + cd.ToString();
                }
                catch
                {
                    // The catch writes the same five columns as the try, so a contact without
                    // NameInfo still fills columns 1 to 5.
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Company, department and title fill columns 6 to 8. The catch below writes three
                // empty fields for a null ProfessionalInfo.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.ProfessionalInfo.CompanyName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.ProfessionalInfo.DepartmentName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.ProfessionalInfo.Title) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // The work street is column 9. It has a guard of its own, separate from the other
                // work-address parts.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Street) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Two empty columns, 10 and 11, sit between the work street and the work city.
                ms += cd.ToString();
                ms += cd.ToString();
                // Work city, state or province, postal code and country fill columns 12 to 15. A
                // null WorkAddress leaves all four empty.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.City) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // The home street is column 16, followed by two empty columns.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Street) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }

                ms += cd.ToString();
                ms += cd.ToString();
                // Home city, state or province, postal code and country fill columns 19 to 22.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.City) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Eight empty columns, 23 to 30, come before the business fax.
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // The business fax is column 31 and the business phone is column 32. Both share
                // one guard, so a contact whose BusinessFax object is null also gets an empty
                // business-phone column.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(contact.Telephones.BusinessTelephoneNumber) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Five empty columns, 33 to 37.
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // The home phone is column 38, followed by two empty columns.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.Telephones.HomeTelephoneNumber) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }

                ms += cd.ToString();
                ms += cd.ToString();
                // The mobile number is column 41, followed by seven empty columns, 42 to 48.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.Telephones.MobileTelephoneNumber) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // Column 49 is an empty quoted field. Columns 50 and 53 hold the same fixed text
                // from string-table entry 30377, with two empty columns between them and four
                // after them.
                ms = ms + c.ToString() + "" + c.ToString() + cd.ToString();
                ms = ms + c.ToString() + StringTable.Get(30377) + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms = ms + c.ToString() + StringTable.Get(30377) + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // The first e-mail address is column 58.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Column 59 holds fixed text from entry 30390 and column 60 is an empty quoted
                // field. Six empty columns follow.
                ms = ms + c.ToString() + StringTable.Get(30390) + c.ToString() + cd.ToString();
                ms = ms + c.ToString() + "" + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // Column 67 is the gender value rendered by its own ToString. It does not go
                // through CsvText, so whatever that ToString returns is written as is.
                try
                {
                    ms = ms + c.ToString() + contact.PersonalInfo.Gender.ToString() + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Ten empty columns, 68 to 77, come before the notes.
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                // The notes are column 78, the last one. They may span several lines, and doubling
                // their quotes keeps them inside one quoted field.
                try
                {
                    ms = ms + c.ToString() + CsvText(contact.PersonalInfo.Notes) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
            }
            catch
            {

            }
            // On any failure this is a prefix of the full row, not an empty string.
            return ms;
        }
        /// <summary>
        /// Builds a twelve-column row for one calendar item: subject, start, end, all-day flag,
        /// reminder flag, reminder file parameter, two empty columns, billing, first category,
        /// location and mileage. Each column has its own guard, so one failing read leaves only
        /// that column empty.
        /// </summary>
        private String CalendarToCsvLine(MapiCalendar calendar)
        {
            string ms = "";
            try
            {
                // c is the quote character and cd the column separator, as in the contact row.
                char c = '"', cd = ',';
                try
                {
                    ms = ms + c.ToString() + CsvText(calendar.Subject) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The dates are added through default string conversion, so their text follows
                    // the current culture's date format. They are not passed through CsvText.
                    ms = ms + c.ToString() + calendar.StartDate + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + calendar.EndDate + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The boolean is written by its default ToString, not through a lookup like
                    // the reminder column below.
                    ms = ms + c.ToString() + calendar.IsAllDay + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The reminder column holds one of two string-table texts, entry 30406 when a
                    // reminder is set and entry 30411 when not.
                    if (calendar.ReminderSet)
                        ms = ms + c.ToString() + StringTable.Get(30406) + c.ToString() + cd.ToString();
                    else
                        ms = ms + c.ToString() + StringTable.Get(30411) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(calendar.ReminderFileParameter) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                // Columns 7 and 8 are left empty.
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(calendar.Billing) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // Only the first category is kept. A null or empty category list throws here
                    // and yields an empty column.
                    ms = ms + c.ToString() + CsvText(calendar.Categories[0]) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(calendar.Location) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(calendar.Mileage) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
            }
            catch
            {

            }
            // As with contacts, a failure outside the field guards returns the row built so far.
            return ms;
        }
        /// <summary>
        /// Builds an eight-column row for one message: delivery time, subject, body, sender, To,
        /// Cc, attachment names and attachment folder. It also saves each attachment with a usable
        /// name into a subfolder of FolderLocation. Calling it again for another message reuses
        /// that folder and renames clashing files.
        /// </summary>
        private String MessageToCsvLine(MapiMessage mapiMessage, MailMessage msg, String FolderLocation)
        {
            string ms = "";
            try
            {
                char c = '"', cd = ',';
                try
                {
                    // The delivery time is converted by default string conversion, so it follows
                    // the current culture.
                    ms = ms + c.ToString() + mapiMessage.DeliveryTime + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(mapiMessage.Subject) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The body has every occurrence of string-table entry 26036 removed, and is
                    // then cut to its first 32500 characters. A 40000-character body keeps 32500,
                    // and a null body throws into the catch and gives an empty column.
                    String m_body = mapiMessage.Body;
                    m_body = m_body.Replace(StringTable.Get(26036), "");
                    if (m_body.Length > 32500)
                        m_body = m_body.Remove(32500);
                    ms = ms + c.ToString() + CsvText(m_body) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The sender, To and Cc columns get the same treatment: entry 26036 is
                    // removed, then each occurrence of entry 30418 is replaced by entry 26117. A
                    // null value gives an empty column.
                    String m_from = mapiMessage.SenderEmailAddress;
                    m_from = m_from.Replace(StringTable.Get(26036), "");
                    m_from = m_from.Replace(StringTable.Get(30418), StringTable.Get(26117));
                    ms = ms + c.ToString() + CsvText(m_from) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String m_to = mapiMessage.DisplayTo;
                    m_to = m_to.Replace(StringTable.Get(26036), "");
                    m_to = m_to.Replace(StringTable.Get(30418), StringTable.Get(26117));
                    ms = ms + c.ToString() + CsvText(m_to) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String m_cc = mapiMessage.DisplayCc;
                    m_cc = m_cc.Replace(StringTable.Get(26036), "");
                    m_cc = m_cc.Replace(StringTable.Get(30418), StringTable.Get(26117));
                    ms = ms + c.ToString() + CsvText(m_cc) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // Each attachment's name is taken from LongFileName, then DisplayName, then
                    // FileName, in that order of preference. An attachment with all three null is
                    // left out of the list.
                    String attachnames = string.Empty;
                    foreach (MapiAttachment _att in mapiMessage.Attachments)
                    {
                        string _attachName = string.Empty;
                        if (_att.LongFileName != null)
                        {
                            _attachName = _att.LongFileName;
                        }
                        else if (_att.DisplayName != null)
                        {
                            _attachName = _att.DisplayName;
                        }
                        else if (_att.FileName != null)
                        {
                            _attachName = _att.FileName;
                        }

                        if (_attachName.Length > 0)
                        {
                            // Entry 26117 follows every name, including the last, so two
                            // attachments a and b give a, 26117, b, 26117 run together.
                            attachnames += _attachName;
                            attachnames += StringTable.Get(26117);
                        }
                    }

                    ms = ms + c.ToString() + CsvText(attachnames) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    // The second pass over the attachments saves them to disk. It picks each name
                    // with the same LongFileName, DisplayName, FileName order as the name column.
                    String attachpath = string.Empty;
                    foreach (MapiAttachment _att in mapiMessage.Attachments)
                    {
                        string _attachName = string.Empty;
                        if (_att.LongFileName != null)
                        {
                            _attachName = _att.LongFileName;
                        }
                        else if (_att.DisplayName != null)
                        {
                            _attachName = _att.DisplayName;
                        }
                        else if (_att.FileName != null)
                        {
                            _attachName = _att.FileName;
                        }
                        // Each attachment has its own guard, so one failing save skips only that
                        // file and the loop carries on.
                        try
                        {
                            if (_attachName != null)
                            {
                                // The target folder is FolderLocation with entry 30421 appended.
                                // It is created on first use, before the name is checked, so it
                                // can exist even when nothing is saved.
                                String path = FolderLocation + StringTable.Get(30421);
                                if (!Directory.Exists(path))
                                    Directory.CreateDirectory(path);
                                // Path.GetFileName drops any directory part carried in the
                                // attachment's name and keeps only the last segment.
                                string fileName = Path.GetFileName(_attachName);
                                string target = path + StringTable.Get(1144) + fileName;
                                // When a file of that name exists, a counter is added before the
                                // extension until the name is free. For example, report.pdf
                                // becomes report (1).pdf, then report (2).pdf.
                                for (int i = 1; File.Exists(target); i++)
                                    target = path + StringTable.Get(1144) + Path.GetFileNameWithoutExtension(fileName) + " (" + i + ")" + Path.GetExtension(fileName);
                                // root is the folder's full path with exactly one trailing
                                // separator. Ending the prefix with a separator stops a sibling
                                // folder whose name only begins with this folder's name from
                                // passing the StartsWith test.
                                string root = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                // The save happens only when a name remains and the resolved
                                // target lies under the attachment folder.
                                if (fileName.Length > 0 && Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                                {
                                    _att.Save(target);
                                    // The column records the folder, not each file. It stays empty
                                    // when no attachment was saved.
                                    attachpath = path;
                                }
                            }
                        }
                        catch
                        {

                        }
                    }

                    ms = ms + c.ToString() + CsvText(attachpath) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
            }
            catch
            {

            }
            return ms;
        }
        /// <summary>
        /// Appends one line to the log file, whose name is string-table entry 1781 inside
        /// LogFolder. The file is created when absent and opened in append mode otherwise. Any
        /// error is swallowed, so logging never throws into the caller.
        /// </summary>
        private void AppendLogLine(string Data)
        {
            try
            {
                StreamWriter swt;
                FileStream aFile = null;
                FileInfo fi;
                string aFileName = LogFolder + StringTable.Get(1781);
                fi = new FileInfo(aFileName);
                if (!fi.Exists)
                {
                    aFile = fi.Create();
                }
                else
                {
                    aFile = new FileStream(aFileName, FileMode.Append);
                }
                swt = new StreamWriter(aFile);
                swt.WriteLine(Data);
                // Closing the writer flushes the line and also closes the underlying file stream.
                swt.Close();

            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns true when no filter box is ticked. Otherwise it returns true only when every
        /// ticked filter matched, so the filters combine with AND. For example, if the subject and
        /// date filters are ticked and only the subject matches, two are active and one matched, so
        /// the message is rejected. A filter whose check throws still counts as active but not
        /// matched.
        /// </summary>
        private bool MatchesFilters(Aspose.Email.Mapi.MapiMessage mapiMessage, string msgFrom, DateTime dtEmailSendDate)
        {
            string subject = mapiMessage.Subject;

            string FromEmailAddress = string.Empty;
            try
            {
                FromEmailAddress = msgFrom;
            }
            catch
            {

            }
            string ToEmailAddress = string.Empty;
            try
            {
                ToEmailAddress = mapiMessage.DisplayTo;
            }
            catch
            {

            }

            // The given send date is used unless its text equals string-table entry 30446. In that
            // case the date part of the delivery time is used instead.
            DateTime emailMessageDate = dtEmailSendDate;
            if (dtEmailSendDate.ToString() != StringTable.Get(30446))
                emailMessageDate = dtEmailSendDate;
            else
                emailMessageDate = mapiMessage.DeliveryTime.Date;

           // activeFilters counts the ticked filters and matchedFilters counts those that matched.
           // The result comes from comparing the two at the end.
           int activeFilters = 0;
            int matchedFilters = 0;

            try
            {
                if (FilterBySubject.Checked)
                {
                    // The count goes up before any reads, so a null subject throws inside this
                    // guard and leaves the filter active but unmatched.
                    activeFilters++;

                    if (subject.Length > 0)
                    {
                        // The characters listed here are each replaced by an underscore in the
                        // subject before the search. The search key is used as typed.
                        subject = subject.Replace(':', '_');
                        subject = subject.Replace('*', '_');
                        subject = subject.Replace('?', '_');
                        subject = subject.Replace('>', '_');
                        subject = subject.Replace('<', '_');
                        subject = subject.Replace('|', '_');
                        subject = subject.Replace('\"', '_');
                        subject = subject.Replace('\\', '_');
                        subject = subject.Replace('/', '_');
                        subject = subject.Replace('\t', '_');
                        subject = subject.Replace('\n', '_');
                    }

                    string SearchKey = this.SubjectFilterBox.Text;
                    // The match is a case-insensitive substring test. With an empty key or an
                    // empty subject the filter cannot match, so ticking it with an empty box
                    // rejects every message.
                    if (subject.Length > 0 && SearchKey.Length > 0)
                    {
                        if (subject.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            matchedFilters++;
                        }
                    }
                }
            }
            catch
            {

            }

            try
            {
                // The sender filter works like the subject filter. It uses the sender text passed
                // in as msgFrom and the sender box's key.
                if (FilterBySender.Checked)
                {
                    activeFilters++;
                    if (FromEmailAddress.Length > 0)
                    {
                        FromEmailAddress = FromEmailAddress.Replace(':', '_');
                        FromEmailAddress = FromEmailAddress.Replace('*', '_');
                        FromEmailAddress = FromEmailAddress.Replace('?', '_');
                        FromEmailAddress = FromEmailAddress.Replace('>', '_');
                        FromEmailAddress = FromEmailAddress.Replace('<', '_');
                        FromEmailAddress = FromEmailAddress.Replace('|', '_');
                        FromEmailAddress = FromEmailAddress.Replace('\"', '_');
                        FromEmailAddress = FromEmailAddress.Replace('\\', '_');
                        FromEmailAddress = FromEmailAddress.Replace('/', '_');
                        FromEmailAddress = FromEmailAddress.Replace('\t', '_');
                        FromEmailAddress = FromEmailAddress.Replace('\n', '_');
                    }

                    string SearchKey = SenderFilterBox.Text;
                    if (FromEmailAddress.Length > 0 && SearchKey.Length > 0)
                    {
                        if (FromEmailAddress.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            matchedFilters++;
                        }
                    }
                }
            }
            catch
            {

            }
            try
            {
                // The recipient filter works like the subject filter. It searches the display To
                // text with the recipient box's key.
                if (FilterByRecipient.Checked)
                {
                    activeFilters++;
                    if (ToEmailAddress.Length > 0)
                    {
                        ToEmailAddress = ToEmailAddress.Replace(':', '_');
                        ToEmailAddress = ToEmailAddress.Replace('*', '_');
                        ToEmailAddress = ToEmailAddress.Replace('?', '_');
                        ToEmailAddress = ToEmailAddress.Replace('>', '_');
                        ToEmailAddress = ToEmailAddress.Replace('<', '_');
                        ToEmailAddress = ToEmailAddress.Replace('|', '_');
                        ToEmailAddress = ToEmailAddress.Replace('\"', '_');
                        ToEmailAddress = ToEmailAddress.Replace('\\', '_');
                        ToEmailAddress = ToEmailAddress.Replace('/', '_');
                        ToEmailAddress = ToEmailAddress.Replace('\t', '_');
                        ToEmailAddress = ToEmailAddress.Replace('\n', '_');
                    }
                    string SearchKey = this.RecipientFilterBox.Text;
                    if (ToEmailAddress.Length > 0 && SearchKey.Length > 0)
                    {
                        if (ToEmailAddress.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            matchedFilters++;
                        }
                    }

                }
            }
            catch
            {

            }
            try
            {
                // Only calendar days are compared, since each value is rebuilt without its time of
                // day. Both ends are inclusive, so a message sent late on the end day still
                // matches.
                if (FilterByDate.Checked)
                {
                    activeFilters++;

                    DateTime startDate = this.StartDatePicker.Value;

                    DateTime endDate = this.EndDatePicker.Value;

                    DateTime cmp1 = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                    DateTime cmp2 = new DateTime(emailMessageDate.Year, emailMessageDate.Month, emailMessageDate.Day);

                    int result1 = DateTime.Compare(cmp2, cmp1);
                    // A date before the start day fails at once. Otherwise it must also be on or
                    // before the end day.
                    if (!(result1 < 0))
                    {
                        DateTime cmp3 = new DateTime(endDate.Year, endDate.Month, endDate.Day);
                        result1 = DateTime.Compare(cmp2, cmp3);
                        if (result1 <= 0)
                        {
                            matchedFilters++;
                        }
                    }
                }
            }
            catch
            {

            }



            // With no ticked filter every message passes. With some ticked, all of them must have
            // matched.
            if (activeFilters == 0)
                return true;
            else
            {
                if (matchedFilters > 0)
                {
                    if (activeFilters == matchedFilters)
                        return true;

                }
                return false;
            }
        }
        /// <summary>
        /// Replaces the Exchange web-service client with a new one built from a freshly refreshed
        /// OAuth token, then loads the mailbox info for the user named in UserNameBox. Any failure
        /// is logged with that user name and rethrown, so the caller still sees it.
        /// </summary>
        private void Authenticate()
        {
            try
            {
                try
                {
                    // The old client is disposed first, and any error from that step, such as
                    // there being no client yet, is ignored.
                    Client.Dispose();
                }
                catch { }

                // The scopes array holds a single entry, string-table entry 30485.
                string[] scopes = new string[] { StringTable.Get(30485) };

                // The account list is read synchronously by blocking on the task, and the first
                // cached account is used. With no cached account, null is passed on.
                var accounts = AuthApp.GetAccountsAsync().Result;

                // A silent token request with WithForceRefresh(true) asks for a new token instead
                // of a cached one. If no token can be got silently, the call throws and ends in
                // the catch below.
                var result = AuthApp.AcquireTokenSilent(scopes, accounts.FirstOrDefault())
                .WithForceRefresh(true)
                .ExecuteAsync().Result;
                // The client authenticates with only the access token.
                Credential = new Aspose.Email.Clients.OAuthNetworkCredential(result.AccessToken);

                if (Credential != null)
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(ServiceUrl, Credential);
                else
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(ServiceUrl, UserNameBox.Text, PasswordBox.Text);
                // Folder paths used with this client are split on forward slashes.
                Client.UseSlashAsFolderSeparator = true;
                // Loading the mailbox info is the first call made over the new client, so
                // connection or permission errors show up here.
                MailboxInfo = Client.GetMailboxInfo(UserNameBox.Text);

            }
            catch (Exception ex)
            {
                // The message is logged before the rethrow, so the failure is in the log file even
                // if the caller handles the exception.
                AppendLogLine(UserNameBox.Text + " : " + ex.Message);
                throw;
            }
        }
    }
}
