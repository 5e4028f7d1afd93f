using Aspose.Email;
using Aspose.Email.Mapi;
using System;
using System.Windows.Forms;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        private string BuildFileName(MapiMessage objMsg, MailMessage objMssg, int counter)
        {
            string outputFileName = string.Empty;
            string subject = string.Empty, sender = string.Empty;
            string dateday = string.Empty, datemonth = string.Empty, dateyear = string.Empty, datehr = string.Empty, datemin = string.Empty, datesec = string.Empty;
            string reciver = string.Empty;
            try
            {
                if (objMssg.Subject.ToString().Length > 0)
                {
                    subject = objMssg.Subject.ToString();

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
                if (objMssg.From.ToString().Length > 0)
                {
                    sender = objMssg.From.ToString();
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
                reciver = objMssg.To[0].Address;

                if (reciver.Length == 0)
                    reciver = objMssg.To[0].DisplayName;
                reciver = reciver.Trim();
                reciver = reciver.Replace(':', '_');
                reciver = reciver.Replace('*', '_');
                reciver = reciver.Replace('?', '_');
                reciver = reciver.Replace('>', '_');
                reciver = reciver.Replace('<', '_');
                reciver = reciver.Replace('|', '_');
                reciver = reciver.Replace('"', '_');
                reciver = reciver.Replace('\\', '_');
                reciver = reciver.Replace('/', '_');
                reciver = reciver.Replace('\t', '_');
                reciver = reciver.Replace('\n', '_');
            }
            catch
            {
            }

            int t;
            try
            {
                t = objMsg.DeliveryTime.Day;
                dateday = t.ToString("00");
                t = objMsg.DeliveryTime.Month;
                datemonth = t.ToString("00");
                t = objMsg.DeliveryTime.Year;
                dateyear = t.ToString();
                t = objMsg.DeliveryTime.Hour;
                datehr = t.ToString("00");
                t = objMsg.DeliveryTime.Minute;
                datemin = t.ToString("00");
                t = objMsg.DeliveryTime.Second;
                datesec = t.ToString("00");
            }
            catch
            {
                t = objMssg.Date.Day;
                dateday = t.ToString("00");
                t = objMssg.Date.Month;
                datemonth = t.ToString("00");
                t = objMssg.Date.Year;
                dateyear = t.ToString();
                t = objMssg.Date.Hour;
                datehr = t.ToString("00");
                t = objMssg.Date.Minute;
                datemin = t.ToString("00");
                t = objMssg.Date.Second;
                datesec = t.ToString("00");
            }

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
                outputFileName = dateyear + "-" + datemonth + "-" + dateday + " " + datehr + " " + datemin + " " + datesec + " " + sender + " " + subject;
            }
            else if (fileNamingIndex == 5)
            {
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
                outputFileName = reciver + " " + subject + " " + dateday + "-" + datemonth + "-" + dateyear;
            }
            else if (fileNamingIndex == 10)
            {   /*NumberOnly*/
                outputFileName = counter.ToString();
            }
            return outputFileName;
        }
    }
}
