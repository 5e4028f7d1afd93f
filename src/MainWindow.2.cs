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
            return (text ?? string.Empty).Replace("\"", "\"\"");
        }
        private String ContactToCsvLine(MapiContact cont)
        {
            string ms = "";
            String ErrMsg = StringTable.Get(30399);

            try
            {
                char c = '"', cd = ',';
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.NameInfo.DisplayNamePrefix) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.NameInfo.GivenName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.NameInfo.MiddleName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.NameInfo.Surname) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.NameInfo.Generation) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.ProfessionalInfo.CompanyName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.ProfessionalInfo.DepartmentName) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.ProfessionalInfo.Title) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.WorkAddress.Street) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.WorkAddress.City) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.WorkAddress.StateOrProvince) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.WorkAddress.PostalCode) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.WorkAddress.Country) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.HomeAddress.Street) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }

                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.HomeAddress.City) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.HomeAddress.StateOrProvince) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.HomeAddress.PostalCode) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.PhysicalAddresses.HomeAddress.Country) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.ElectronicAddresses.BusinessFax.FaxNumber) + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + CsvText(cont.Telephones.BusinessTelephoneNumber) + c.ToString() + cd.ToString();
                }

                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.Telephones.HomeTelephoneNumber) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }

                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.Telephones.MobileTelephoneNumber) + c.ToString() + cd.ToString();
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
                ms = ms + c.ToString() + "" + c.ToString() + cd.ToString();
                ms = ms + c.ToString() + StringTable.Get(30377) + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms = ms + c.ToString() + StringTable.Get(30377) + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.ElectronicAddresses.Email1.EmailAddress) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms = ms + c.ToString() + StringTable.Get(30390) + c.ToString() + cd.ToString();
                ms = ms + c.ToString() + "" + c.ToString() + cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + cont.PersonalInfo.Gender.ToString() + c.ToString() + cd.ToString();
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
                ms += cd.ToString();
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.PersonalInfo.Notes) + c.ToString() + cd.ToString();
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
        private String CalendarToCsvLine(MapiCalendar cont)
        {
            string ms = "";
            String ErrMsg = StringTable.Get(30399);
            try
            {
                char c = '"', cd = ',';
                try
                {
                    ms = ms + c.ToString() + CsvText(cont.Subject) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    DateTime strStartDate = Convert.ToDateTime(cont.StartDate);
                    ms = ms + c.ToString() + strStartDate + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    DateTime strEndDate = Convert.ToDateTime(cont.EndDate);
                    ms = ms + c.ToString() + strEndDate + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    Boolean strIsAllDay = cont.IsAllDay;
                    ms = ms + c.ToString() + strIsAllDay + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    Boolean strremset = cont.ReminderSet;
                    if (strremset)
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
                    String strremtime = cont.ReminderFileParameter;
                    ms = ms + c.ToString() + CsvText(strremtime) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                ms += cd.ToString();
                ms += cd.ToString();
                try
                {
                    String strbill = cont.Billing;
                    ms = ms + c.ToString() + CsvText(strbill) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String[] lstCat = cont.Categories;
                    ms = ms + c.ToString() + CsvText(lstCat[0]) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String strLocation = cont.Location;
                    ms = ms + c.ToString() + CsvText(strLocation) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String strMile = cont.Mileage;
                    ms = ms + c.ToString() + CsvText(strMile) + c.ToString() + cd.ToString();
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
        private String MessageToCsvLine(MapiMessage prop, MailMessage msg, String FolderLocation)
        {
            string ms = "";
            String ErrMsg = StringTable.Get(30399);
            try
            {
                char c = '"', cd = ',';
                try
                {
                    DateTime m_Received = prop.DeliveryTime;
                    ms = ms + c.ToString() + m_Received + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    ms = ms + c.ToString() + CsvText(prop.Subject) + c.ToString() + cd.ToString();
                }
                catch
                {
                    ms = ms + c.ToString() + c.ToString() + cd.ToString();
                }
                try
                {
                    String m_body = prop.Body;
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
                    String m_from = prop.SenderEmailAddress;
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
                    String m_to = prop.DisplayTo;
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
                    String m_cc = prop.DisplayCc;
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
                    String attachnames = string.Empty;
                    foreach (MapiAttachment _att in prop.Attachments)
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
                    String attachpath = string.Empty;
                    foreach (MapiAttachment _att in prop.Attachments)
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
                        try
                        {
                            if (_attachName != null)
                            {
                                String path = FolderLocation + StringTable.Get(30421);
                                if (!Directory.Exists(path))
                                    Directory.CreateDirectory(path);
                                string fileName = Path.GetFileName(_attachName);
                                string target = path + StringTable.Get(1144) + fileName;
                                for (int i = 1; File.Exists(target); i++)
                                    target = path + StringTable.Get(1144) + Path.GetFileNameWithoutExtension(fileName) + " (" + i + ")" + Path.GetExtension(fileName);
                                string root = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                if (fileName.Length > 0 && Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                                {
                                    _att.Save(target);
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
                swt.Close();

            }
            catch
            {
            }
        }
        private bool MatchesFilters(Aspose.Email.Mapi.MapiMessage prop, string msgFrom, DateTime dtEmailSendDate)
        {
            MapiMessage ms = prop;
            string subject = ms.Subject;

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
                ToEmailAddress = ms.DisplayTo;
            }
            catch
            {

            }

            DateTime emailMessageDate = dtEmailSendDate;
            if (dtEmailSendDate.ToString() != StringTable.Get(30446))
                emailMessageDate = dtEmailSendDate;
            else
                emailMessageDate = ms.DeliveryTime.Date;

           int Counter = 0;
            int ConsumeFilter = 0;

            try
            {
                if (FilterBySubject.Checked)
                {
                    Counter++;

                    if (subject.Length > 0)
                    {
                        string Fldsub = subject.Trim();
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

                    string SearchKey = this.SubjectFilterBox.Text.ToString();
                    if (subject.Length > 0 && SearchKey.Length > 0)
                    {
                        if (subject.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            ConsumeFilter++;
                        }
                    }
                }
            }
            catch
            {

            }

            try
            {
                if (FilterByFolder.Checked)
                {
                    Counter++;
                    if (FromEmailAddress.Length > 0)
                    {
                        FromEmailAddress.Trim();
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

                    string SearchKey = FolderFilterBox.Text.ToString();
                    if (FromEmailAddress.Length > 0 && SearchKey.Length > 0)
                    {
                        if (FromEmailAddress.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            ConsumeFilter++;
                        }
                    }
                }
            }
            catch
            {

            }
            try
            {
                if (FilterByRecipient.Checked)
                {
                    Counter++;
                    if (ToEmailAddress.Length > 0)
                    {
                        String str = ToEmailAddress.Trim();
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
                    string SearchKey = this.RecipientFilterBox.Text.ToString();
                    if (ToEmailAddress.Length > 0 && SearchKey.Length > 0)
                    {
                        if (ToEmailAddress.ToLower().IndexOf(SearchKey.ToLower(), 0) != -1)
                        {
                            ConsumeFilter++;
                        }
                    }

                }
            }
            catch
            {

            }
            try
            {
                if (FilterByDate.Checked)
                {
                    Counter++;

                    DateTime dtTest = this.StartDatePicker.Value;

                    DateTime date = this.EndDatePicker.Value;

                    DateTime cmp1 = new DateTime(dtTest.Year, dtTest.Month, dtTest.Day);
                    DateTime cmp2 = new DateTime(emailMessageDate.Year, emailMessageDate.Month, emailMessageDate.Day);

                    int result1 = DateTime.Compare(cmp2, cmp1);
                    if (!(result1 < 0))
                    {
                        DateTime cmp3 = new DateTime(date.Year, date.Month, date.Day);
                        result1 = DateTime.Compare(cmp2, cmp3);
                        if (result1 <= 0)
                        {
                            ConsumeFilter++;
                        }
                    }
                }
            }
            catch
            {

            }



            if (Counter == 0)
                return true;
            else
            {
                if (ConsumeFilter > 0)
                {
                    if (Counter == ConsumeFilter)
                        return true;

                }
                return false;
            }
        }
        private void Authenticate()
        {
            try
            {
                try
                {
                    Client.Dispose();
                }
                catch { }

                string[] scopes = new string[] { StringTable.Get(30485) };

                var accounts = AuthApp.GetAccountsAsync().Result;

                var result = AuthApp.AcquireTokenSilent(scopes, accounts.FirstOrDefault())
                .WithForceRefresh(true)
                .ExecuteAsync().Result;
                String Token = result.AccessToken;
                Credential = new Aspose.Email.Clients.OAuthNetworkCredential(Token);

                if (Credential != null)
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(ServiceUrl, Credential);
                else
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(ServiceUrl, UserNameBox.Text, PasswordBox.Text);
                Client.UseSlashAsFolderSeparator = true;
                MailboxInfo = Client.GetMailboxInfo(UserNameBox.Text);

            }
            catch (Exception ex)
            {
                AppendLogLine(UserNameBox.Text + " : " + ex.Message);
                throw;
            }
        }
    }
}
