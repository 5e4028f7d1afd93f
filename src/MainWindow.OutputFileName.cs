/*
 * Builds an output file name for one converted email from its subject, sender, first recipient and
 * delivery date, laid out according to the naming option held in fileNamingIndex. Each text part
 * is trimmed, and characters that Windows forbids in file names are replaced by underscores. If
 * reading a part throws, that part is left empty instead of the whole call failing. The date comes
 * from the MAPI delivery time, or from the mail message's Date if the MAPI read throws. The
 * returned name has no folder and no extension.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using System;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Returns an empty string when fileNamingIndex is outside 0 to 10; counter is read only by
        /// option 10.
        /// </summary>
        private string BuildFileName(MapiMessage mapiMessage, MailMessage mailMessage, int counter)
        {
            string outputFileName = string.Empty;
            string subject = string.Empty, sender = string.Empty;
            string dateday = string.Empty, datemonth = string.Empty, dateyear = string.Empty, datehr = string.Empty, datemin = string.Empty, datesec = string.Empty;
            string receiver = string.Empty;
            try
            {
                // A null Subject makes Length throw, and the empty catch leaves subject empty. For
                // example, "Re: Q1/Q2?" becomes "Re_ Q1_Q2_".
                if (mailMessage.Subject.Length > 0)
                {
                    subject = mailMessage.Subject;

                    // Trimming runs before the replacements, so leading or trailing whitespace
                    // such as a final newline is dropped, while tabs and line breaks inside the
                    // text become underscores.
                    subject = subject.Trim();
                    subject = subject.Replace(':', '_');
                    subject = subject.Replace('*', '_');
                    subject = subject.Replace('?', '_');
                    subject = subject.Replace('>', '_');
                    subject = subject.Replace('<', '_');
                    subject = subject.Replace('|', '_');
                    subject = subject.Replace('"', '_');
                    subject = subject.Replace('\\', '_');
                    subject = subject.Replace('/', '_');
                    subject = subject.Replace('\t', '_');
                    subject = subject.Replace('\n', '_');
                    subject = subject.Replace('\r', '_');
                }
            }
            catch
            {
            }
            try
            {
                // A null From throws here, which leaves sender empty; the text used is whatever
                // From.ToString() returns, which may include a display name.
                if (mailMessage.From.ToString().Length > 0)
                {
                    sender = mailMessage.From.ToString();
                    sender = sender.Trim();
                    sender = sender.Replace(':', '_');
                    sender = sender.Replace('*', '_');
                    sender = sender.Replace('?', '_');
                    sender = sender.Replace('>', '_');
                    sender = sender.Replace('<', '_');
                    sender = sender.Replace('|', '_');
                    sender = sender.Replace('"', '_');
                    sender = sender.Replace('\\', '_');
                    sender = sender.Replace('/', '_');
                    sender = sender.Replace('\t', '_');
                    sender = sender.Replace('\n', '_');
                }
            }
            catch
            {
            }

            try
            {
                // Only the first recipient is used; an empty or null To list throws and leaves
                // receiver empty. The display name is used only when the address is an empty
                // string.
                receiver = mailMessage.To[0].Address;

                if (receiver.Length == 0)
                    receiver = mailMessage.To[0].DisplayName;
                receiver = receiver.Trim();
                receiver = receiver.Replace(':', '_');
                receiver = receiver.Replace('*', '_');
                receiver = receiver.Replace('?', '_');
                receiver = receiver.Replace('>', '_');
                receiver = receiver.Replace('<', '_');
                receiver = receiver.Replace('|', '_');
                receiver = receiver.Replace('"', '_');
                receiver = receiver.Replace('\\', '_');
                receiver = receiver.Replace('/', '_');
                receiver = receiver.Replace('\t', '_');
                receiver = receiver.Replace('\n', '_');
            }
            catch
            {
            }

            int t;
            // Day, month, hour, minute and second are padded to two digits, and the year is not
            // padded. For example, 5 March 2021 09:07:03 gives "05", "03", "2021", "09", "07",
            // "03".
            try
            {
                t = mapiMessage.DeliveryTime.Day;
                dateday = t.ToString("00");
                t = mapiMessage.DeliveryTime.Month;
                datemonth = t.ToString("00");
                t = mapiMessage.DeliveryTime.Year;
                dateyear = t.ToString();
                t = mapiMessage.DeliveryTime.Hour;
                datehr = t.ToString("00");
                t = mapiMessage.DeliveryTime.Minute;
                datemin = t.ToString("00");
                t = mapiMessage.DeliveryTime.Second;
                datesec = t.ToString("00");
            }
            catch
            {
                // This fallback has no try of its own, so an exception thrown while reading
                // mailMessage.Date escapes the method.
                t = mailMessage.Date.Day;
                dateday = t.ToString("00");
                t = mailMessage.Date.Month;
                datemonth = t.ToString("00");
                t = mailMessage.Date.Year;
                dateyear = t.ToString();
                t = mailMessage.Date.Hour;
                datehr = t.ToString("00");
                t = mailMessage.Date.Minute;
                datemin = t.ToString("00");
                t = mailMessage.Date.Second;
                datesec = t.ToString("00");
            }

            // Option 0 with subject "Report" dated 5 March 2021 gives "Report 05-03-2021". An
            // empty part keeps its separating space, so an empty subject gives " 05-03-2021".
            if (fileNamingIndex == 0)
            {  /*Subject*/
                outputFileName = subject + " " + dateday + "-" + datemonth + "-" + dateyear;
            }
            else if (fileNamingIndex == 1)
            {   /*senderName*/
                outputFileName = sender + " " + subject + " " + dateyear + "-" + datemonth + "-" + dateday;
            }
            else if (fileNamingIndex == 2)
            {   /*senderName*/
                outputFileName = sender + " " + subject + " " + dateday + "-" + datemonth + "-" + dateyear;
            }
            else if (fileNamingIndex == 3)
            {   /*senderName*/
                outputFileName = dateday + "-" + datemonth + "-" + dateyear + " " + sender + " " + subject;
            }
            else if (fileNamingIndex == 4)
            {   /*senderName*/
                // The time parts are separated by spaces here rather than colons, which cannot
                // appear in file names; for example "2021-03-05 09 07 03 sender subject".
                outputFileName = dateyear + "-" + datemonth + "-" + dateday + " " + datehr + " " + datemin + " " + datesec + " " + sender + " " + subject;
            }
            else if (fileNamingIndex == 5)
            {
                // Hour and minute are joined without a separator, giving "2021-03-05-0907", so two
                // messages delivered in the same minute get the same name.
                outputFileName = dateyear + "-" + datemonth + "-" + dateday + "-" + datehr + datemin;
            }
            else if (fileNamingIndex == 6)
            {   /*senderName*/
                outputFileName = sender + " " + dateyear + "-" + datemonth + "-" + dateday + "-" + datehr + datemin;
            }
            else if (fileNamingIndex == 7)
            {   /*senderName*/
                outputFileName = datemonth + "-" + dateday + "-" + dateyear + " " + subject + " " + sender;
            }
            else if (fileNamingIndex == 8)
            {   /*senderName*/
                outputFileName = dateyear + "-" + datemonth + "-" + dateday + " " + sender + " " + subject;
            }
            else if (fileNamingIndex == 9)
            {   /*RecieverMail_SbujectName*/
                outputFileName = receiver + " " + subject + " " + dateday + "-" + datemonth + "-" + dateyear;
            }
            else if (fileNamingIndex == 10)
            {   /*NumberOnly*/
                // The name is only the number, for example "42" for counter 42.
                outputFileName = counter.ToString();
            }
            // Names from the other options are not made unique here, so messages with matching
            // parts return identical strings.
            return outputFileName;
        }
    }
}
