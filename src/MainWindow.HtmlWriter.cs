/*
 * Fills a copied HTML template with one message's data and writes the result back as that
 * message's HTML view. ConvertMessageToHtml takes the same message in two forms and reads
 * different fields from each. Recipients come from the MailMessage, and body, subject and delivery
 * time from the MapiMessage. Attachments come from both and are saved beside the HTML. The
 * template text is edited in memory in a fixed order: attachment block, body, CC, sender, To,
 * subject, dates, importance. Each step finds marker text with IndexOf and splices new text in,
 * and each step has its own empty catch, so a step that fails leaves its template part unchanged
 * while the later steps still run. The template location comes from dataDirectory, and the typed
 * folder in folderTextBox is the base for attachment link paths.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Chilkat;
using System;
using System.Collections.Generic;
using System.IO;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes the HTML view of one message to filepath and saves its attachments under
        /// messageFolder\Attachments. Every failure is swallowed and nothing is returned, so a
        /// caller cannot tell whether the page was completed; only what reached the disk shows it.
        /// </summary>
        private void ConvertMessageToHtml(Aspose.Email.MailMessage mailMessage, Aspose.Email.Mapi.MapiMessage mapiMessage, string filepath, string messageFolder)
        {
            try
            {
                // The template is copied over filepath first, replacing any earlier output, and
                // then read back, so every later edit starts from a fresh template string. If the
                // template is missing, Copy throws, the outer catch ends the call and nothing is
                // written.
                string txtTemplate = dataDirectory + "\\" + "temp" + "\\" + "msgout2htmlTemp.htm";
                System.IO.File.Copy(txtTemplate, filepath, true);
                byte[] bytes = System.IO.File.ReadAllBytes(filepath);
                // Decoded as UTF-8 here and encoded as UTF-8 at the end, so the template needs to
                // be UTF-8 for non-ASCII text to survive the round trip.
                string fileContents = System.Text.Encoding.UTF8.GetString(bytes);
                //--------Attachment HTML Part
                try
                {
                    // Stays empty when neither form of the message has attachments, so nothing is
                    // inserted at the end of this section.
                    string strattachHTML = string.Empty;
                    // Attachment files are saved in this folder, and the link paths built below
                    // are derived from these save paths.
                    string attachmentPath = messageFolder + "\\" + "Attachments";

                    // The folder and the header are created when either collection has
                    // attachments, even if none is later saved, so the header can appear with no
                    // rows under it.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        if (!System.IO.Directory.Exists(attachmentPath))
                            System.IO.Directory.CreateDirectory(attachmentPath);
                        try
                        {
                            // The header opens its own body tag with a white background and a blue
                            // rule. It is closed with </body> once all rows have been added.
                            string strAttach = "<body bgcolor=\"#FFFFFF\"> <p><hr color=\"#3a87ae\" noshade width=\"100%\" size=\"2\"></p>";
                            strattachHTML = strAttach + "<tr></br></tr>";
                        }
                        catch { }
                    }

                    //Body part in MSG  properties
                    MapiAttachmentCollection lstattachments1 = mapiMessage.Attachments;
                    {
                        // Only MAPI attachments whose display name occurs somewhere in the HTML
                        // body get a row here, e.g. an inline image referenced by its name. Other
                        // MAPI attachments are skipped.
                        for (int i = 0; i < lstattachments1.Count; i++)
                        {
                            MapiAttachment item = lstattachments1[i];
                            if (mapiMessage.BodyHtml.Contains(item.DisplayName))
                            {
                                try
                                {
                                    // Stays empty when neither content-id property exists or
                                    // reading it throws. The content-id row is then left out.
                                    string contentId = string.Empty;
                                    try
                                    {
                                        if (item.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) || item.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                        {
                                            // When both tags are present, PR_ATTACH_CONTENT_ID
                                            // wins, and the _W tag is read only as a fallback.
                                            contentId = item.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? item.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : item.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
                                        }
                                    }
                                    catch { }

                                    // The first non-null of LongFileName, DisplayName and FileName
                                    // is used, both for the save path and for the name shown in
                                    // the row.
                                    string attachmentfilename = string.Empty;
                                    if (item.LongFileName != null)
                                        attachmentfilename = item.LongFileName;
                                    else if (item.DisplayName != null)
                                        attachmentfilename = item.DisplayName;
                                    else if (item.FileName != null)
                                        attachmentfilename = item.FileName;

                                    // GetFileName drops any directory part, so dir\pic.png is
                                    // saved as Attachments\pic.png. Two attachments with the same
                                    // file name map to the same path.
                                    string savepath = attachmentPath + "\\" + System.IO.Path.GetFileName(attachmentfilename);
                                    item.Save(savepath);
                                    // Rows are added only if a file exists at the path after
                                    // saving. A failed save gives no row, and the catch below
                                    // moves on to the next attachment.
                                    if (System.IO.File.Exists(savepath))
                                    {
                                        long filesize = new System.IO.FileInfo(savepath).Length;
                                        string attachmentHTML = "<tr>" + "</br>";
                                        string extension = string.Empty;
                                        if (item.Extension != null)
                                        {
                                            extension = item.Extension;
                                        }
                                        else
                                        {
                                            // Without an Extension value, the text after the last
                                            // dot is used: report.final.pdf gives pdf, and a name
                                            // without a dot gives an empty cell.
                                            int idx = attachmentfilename.LastIndexOf(".");
                                            if (idx != -1)
                                            {
                                                extension = attachmentfilename.Substring(idx + 1);
                                            }
                                        }
                                        attachmentHTML = attachmentHTML + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + extension + "</font>" + "</td>" + "</tr>";
                                        // The #,### format groups thousands, so 1234567 becomes
                                        // 1,234,567. A zero-byte file gives an empty string,
                                        // because # prints no digit for zero.
                                        string filesizeString = filesize.ToString("#,###");
                                        attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + filesizeString + "</font>" + "</td>" + "</tr>" + "</br>";
                                        if (contentId.Length > 0)
                                            attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + contentId + "</font>" + "</td>" + "</tr>" + "</br>";

                                        attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + item.MimeTag.ToString() + "</font>" + "</td>" + "</tr>" + "</br>";
                                        attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + attachmentfilename + "</font>" + "</td>" + "</tr>" + "</br>";

                                        string htmlAttachPath = string.Empty;
                                        // Makes the save path relative to the folderTextBox folder
                                        // by cutting that text plus one separator. For example,
                                        // with folder C:\Out (6 chars), the path
                                        // C:\Out\Inbox\Attachments\a.pdf loses 7 chars and leaves
                                        // Inbox\Attachments\a.pdf. This only works when
                                        // messageFolder lies under that folder; a save path
                                        // shorter than the cut makes Remove throw, and the row is
                                        // dropped.
                                        htmlAttachPath = savepath.Remove(0, folderTextBox.Text.Length + 1);
                                        // Backslashes become forward slashes so the href works as
                                        // a relative URL path.
                                        htmlAttachPath = htmlAttachPath.Replace("\\", "/");

                                        attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<a href=\"" + htmlAttachPath + "\"" + ">" + "<font size=\"2\" color=\"#3a87ae\">" + "View Attachment" + "</font>" + "</a>" + "</td>" + "<tr>" + "</br>";
                                        strattachHTML += attachmentHTML;

                                    }
                                }
                                catch { }
                            }
                        }
                    }

                    // Unlike the MAPI loop above, every MailMessage attachment is saved and
                    // listed, with no check against the body text.
                    foreach (var item in mailMessage.Attachments)
                    {
                        try
                        {
                            // The path uses item.Name alone. The extension below also comes from
                            // that name, so photo.jpg gives jpg.
                            string savepath = attachmentPath + "\\" + System.IO.Path.GetFileName(item.Name);
                            item.Save(savepath);
                            if (System.IO.File.Exists(savepath))
                            {
                                long filesize = new System.IO.FileInfo(savepath).Length;
                                string attachmentHTML = "<tr>" + "</br>";

                                string extension = string.Empty;
                                int idx = item.Name.LastIndexOf(".");
                                if (idx != -1)
                                {
                                    extension = item.Name.Substring(idx + 1);
                                }

                                attachmentHTML = attachmentHTML + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + extension + "</font>" + "</td>" + "</tr>";
                                string filesizeString = filesize.ToString("#,###");
                                attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + filesizeString + "</font>" + "</td>" + "</tr>" + "</br>";
                                // This type cell shows the media type of the attachment's content
                                // type, where the MAPI loop shows MimeTag.
                                attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + item.ContentType.MediaType.ToString() + "</font>" + "</td>" + "</tr>" + "</br>";
                                attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<font color=\"#808080\" face=\"Calibri\" size=\"2\">" + item.Name + "</font>" + "</td>" + "</tr>" + "</br>";

                                string htmlAttachPath = string.Empty;
                                // This is the same relative-path step as in the MAPI loop, with
                                // the same need for the save path to start with the folderTextBox
                                // text plus a separator.
                                htmlAttachPath = savepath.Remove(0, folderTextBox.Text.Length + 1);
                                htmlAttachPath = htmlAttachPath.Replace("\\", "/");

                                attachmentHTML = attachmentHTML + "<tr>" + "<td>" + "<a href=\"" + htmlAttachPath + "\"" + ">" + "<font size=\"2\" color=\"#3a87ae\">" + "View Attachment" + "</font>" + "</a>" + "</td>" + "<tr>" + "</br>";
                                strattachHTML += attachmentHTML;
                            }
                        }
                        catch { }
                    }

                    // The finished block, closed with </body>, goes immediately before the
                    // template's first <body>, ahead of the region the body step below replaces.
                    // If the template has no <body>, IndexOf gives -1, Insert throws and the block
                    // is dropped, but the files already saved stay on disk.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        strattachHTML += "</body>";

                        string bodyContent = "<body>";
                        int insertionPointbodyContent = fileContents.IndexOf(bodyContent, 0);
                        fileContents = fileContents.Insert(insertionPointbodyContent, strattachHTML);
                    }
                }
                catch { }

                //Email Body
                try
                {
                    string bodyStart = string.Empty;
                    string bodyEnd = string.Empty;

                    // HTML bodies go between two distinct marker texts in the template. Any other
                    // body type replaces everything from the first <body> through the next
                    // </body>.
                    if (mapiMessage.BodyType == BodyContentType.Html)
                    {
                        bodyStart = "Body part of the message \"Start\"";
                        bodyEnd = "Body part of the message \"End\"";
                    }
                    else
                    {
                        bodyStart = "<body>";
                        bodyEnd = "</body>";
                    }
                    // When the start text is absent, IndexOf returns -1 and the second IndexOf
                    // throws, so the catch leaves the template body as it was.
                    int insertionPointBodyStart = fileContents.IndexOf(bodyStart, 0);
                    int insertionPointBodyEnd = fileContents.IndexOf(bodyEnd, insertionPointBodyStart);
                    insertionPointBodyEnd = insertionPointBodyEnd + bodyEnd.Length;
                    // Removes both markers and everything between them. The markers are written
                    // back around the new body below.
                    fileContents = fileContents.Remove(insertionPointBodyStart, insertionPointBodyEnd - insertionPointBodyStart);

                    string textinsertionbody = string.Empty;

                    string bodypart = string.Empty;
                    if (mapiMessage.BodyType == BodyContentType.Html)
                        bodypart = mapiMessage.BodyHtml;
                    else
                        bodypart = mapiMessage.Body;
                    // These replacements match the exact text only; a grey written as
                    // rgb(222,222,222) without spaces is left unchanged.
                    bodypart = bodypart.Replace("rgb(222, 222, 222)", "rgb(255,255,255)");
                    bodypart = bodypart.Replace("background-color: lightgray", "background-color: transparent");

                    // In the plain case this rebuilds <body>, a double quote, the body text and
                    // </body>, with the body text inserted as it is.
                    textinsertionbody = bodyStart + "\"" + bodypart + bodyEnd;

                    fileContents = fileContents.Insert(insertionPointBodyStart, textinsertionbody);
                }
                catch { }

                //--------cc part

                try
                {
                    string strcc = string.Empty;
                    if (mailMessage.CC.Count > 0)
                        strcc = "";

                    // Each CC entry becomes one table row with a mailto link whose visible text is
                    // the entry's User value.
                    for (int ccIdx = 0; ccIdx < mailMessage.CC.Count; ccIdx++)
                    {
                        string ccName = mailMessage.CC[ccIdx].User;
                        string ccAddress = mailMessage.CC[ccIdx].Address;

                        strcc += "<tr>";
                        strcc += "<td>";
                        strcc += "<a href=" + "\"" + "mailto:" + ccAddress + "\"" + ">" + "<font color=\"#3a87ae\" face=\"Calibri\" size=\"2\">" + ccName + "</font>" + "</a>";
                        strcc += "</td>";
                        strcc += "</tr>";
                    }

                    // The rows go in front of the first <tr></br></tr> found in the contents as
                    // built so far, which includes text added by the earlier steps.
                    if (mailMessage.CC.Count > 0 && strcc.Length > 0)
                    {
                        string subccHTML = "<tr></br></tr>";
                        int insertionPointccHTML = fileContents.IndexOf(subccHTML, 0);
                        fileContents = fileContents.Insert(insertionPointccHTML, strcc);
                    }
                }
                catch { }

                //--------sender part

                try
                {
                    // The start and end markers are the same text, so the second IndexOf finds the
                    // same spot and only the marker itself is removed. The rows are then written
                    // between a fresh copy of the marker and a closing copy without the leading
                    // spaces.
                    string fromStart = "                <!--Sender's Name-->";
                    string fromEnd = "                <!--Sender's Name-->";
                    int insertionFromStart = fileContents.IndexOf(fromStart, 0);
                    int insertionFromEnd = fileContents.IndexOf(fromEnd, insertionFromStart);
                    insertionFromEnd = insertionFromEnd + fromEnd.Length;
                    fileContents = fileContents.Remove(insertionFromStart, insertionFromEnd - insertionFromStart);

                    string fromHTML = "                <!--Sender's Name-->";
                    // With no From entries, only the two marker copies are written back.
                    for (int fromIdx = 0; fromIdx < mailMessage.From.Count; fromIdx++)
                    {
                        string fromName = mailMessage.From[fromIdx].User;
                        string fromAddress = mailMessage.From[fromIdx].Address;

                        fromHTML += "<tr >";
                        fromHTML += "<td>";
                        fromHTML += "<a href=" + "\"" + "mailto:" + fromAddress + "\"" + ">" + "<font color=\"#3a87ae\" face=\"Calibri\" size=\"2\">" + fromName + "</font>" + "</a>";
                        fromHTML += "</td>";
                        fromHTML += "</tr>";
                    }
                    fromHTML += "<!--Sender's Name-->";
                    fileContents = fileContents.Insert(insertionFromStart, fromHTML);
                }
                catch { }

                //--------To part
                try
                {
                    // This is the same single-marker replacement as the sender step, except that
                    // both inserted copies keep the leading spaces.
                    string subStart = "                <!--Receiver's Name-->";
                    string subEnd = "                <!--Receiver's Name-->";
                    int insertionpointStart = fileContents.IndexOf(subStart, 0);
                    int insertionpointEnd = fileContents.IndexOf(subEnd, insertionpointStart);
                    insertionpointEnd = insertionpointEnd + subEnd.Length;
                    fileContents = fileContents.Remove(insertionpointStart, insertionpointEnd - insertionpointStart);

                    string toHTML = "                <!--Receiver's Name-->";
                    for (int toIdx = 0; toIdx < mailMessage.To.Count; toIdx++)
                    {
                        string toName = mailMessage.To[toIdx].User;
                        string toAddress = mailMessage.To[toIdx].Address;

                        toHTML += "<tr >";
                        toHTML += "<td>";
                        toHTML += "<a href=" + "\"" + "mailto:" + toAddress + "\"" + ">" + "<font color=\"#3a87ae\" face=\"Calibri\" size=\"2\">" + toName + "</font>" + "</a>";
                        toHTML += "</td>";
                        toHTML += "</tr>";
                    }

                    toHTML += "                <!--Receiver's Name-->";
                    fileContents = fileContents.Insert(insertionpointStart, toHTML);
                }
                catch { }

                //--------Subject part
                try
                {
                    string subjectStart = "                    <!--Subject-->";
                    string subjectEnd = "                    <!--Subject-->";
                    int insertionStart = fileContents.IndexOf(subjectStart, 0);
                    int insertionEnd = fileContents.IndexOf(subjectEnd, insertionStart);
                    insertionEnd = insertionEnd + subjectEnd.Length;

                    fileContents = fileContents.Remove(insertionStart, insertionEnd - insertionStart);

                    string subjectHTML = string.Empty;

                    // The subject is framed by the marker on both sides, with a quote mark after
                    // the first one. A null subject adds nothing beyond the markers and the quote.
                    subjectHTML = subjectStart + "\"" + mapiMessage.Subject + subjectEnd;

                    fileContents = fileContents.Insert(insertionStart, subjectHTML);

                }
                catch { }

                //--------Date part
                try
                {
                    string dateStart = "                <!--Date-->";
                    string dateEnd = "                <!--Date-->";
                    int insertionStart = fileContents.IndexOf(dateStart, 0);
                    int insertionEnd = fileContents.IndexOf(dateEnd, insertionStart);
                    insertionEnd = insertionEnd + dateEnd.Length;
                    fileContents = fileContents.Remove(insertionStart, insertionEnd - insertionStart);

                    // The date parts are not zero-padded, so hour 9, minute 5 and second 0 give
                    // 9:5:0.
                    string strdatetime = mapiMessage.DeliveryTime.Year.ToString() + "/" + mapiMessage.DeliveryTime.Month.ToString() + "/" + mapiMessage.DeliveryTime.Day.ToString()
                        + " " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string dateHTML = string.Empty;
                    dateHTML = dateStart + "\"" + strdatetime + dateEnd;
                    fileContents = fileContents.Insert(insertionStart, dateHTML);
                }
                catch { }

                //--------sent part
                try
                {
                    string SentStart = "                <!--Sent-Date-->";
                    string SentEnd = "                <!--Sent-Date-->";
                    int insertionSentStart = fileContents.IndexOf(SentStart, 0);
                    int insertionSentEnd = fileContents.IndexOf(SentEnd, insertionSentStart);
                    insertionSentEnd = insertionSentEnd + SentEnd.Length;
                    fileContents = fileContents.Remove(insertionSentStart, insertionSentEnd - insertionSentStart);
                    // The sent time shows the same DeliveryTime value as the Date field; no
                    // separate sent time is read.
                    string sentDateTime = mapiMessage.DeliveryTime.Year.ToString() + "/" + mapiMessage.DeliveryTime.Month.ToString() + "/" + mapiMessage.DeliveryTime.Day.ToString()
                        + " " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string sentDateHTML = string.Empty;
                    sentDateHTML = SentStart + "\"" + sentDateTime + SentEnd;
                    fileContents = fileContents.Insert(insertionSentStart, sentDateHTML);
                }
                catch { }

                //--------received part
                try
                {
                    // This marker has no leading spaces, so it matches the comment wherever it
                    // appears, whatever its indentation.
                    string receivedStart = "<!--ReceivedDate-->";
                    string receivedEnd = "<!--ReceivedDate-->";
                    int insertionReceivedStart = fileContents.IndexOf(receivedStart, 0);
                    int insertionReceivedEnd = fileContents.IndexOf(receivedEnd, insertionReceivedStart);
                    insertionReceivedEnd = insertionReceivedEnd + receivedEnd.Length;
                    fileContents = fileContents.Remove(insertionReceivedStart, insertionReceivedEnd - insertionReceivedStart);
                    // The received time is also taken from DeliveryTime, so all three date fields
                    // on the page show the same time.
                    string receivedDateTime = mapiMessage.DeliveryTime.Year.ToString() + "/" + mapiMessage.DeliveryTime.Month.ToString() + "/" + mapiMessage.DeliveryTime.Day.ToString()
                        + " " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string receivedHTML = string.Empty;
                    receivedHTML = receivedStart + "\"" + receivedDateTime + receivedEnd;
                    fileContents = fileContents.Insert(insertionReceivedStart, receivedHTML);
                }
                catch { }

                //--------Import part
                if (mapiMessage.BodyType == BodyContentType.Html)
                {
                    // Runs only for HTML bodies. The two markers differ, so everything between
                    // them is replaced with the fixed word Normal, whatever importance the message
                    // carries.
                    try
                    {
                        string ImportanceStart = "                <!--ImportanceStart-->";
                        string ImportanceEnd = "                <!--ImportanceEnd-->";
                        int insertionImportanceStart = fileContents.IndexOf(ImportanceStart, 0);
                        int insertionImportanceEnd = fileContents.IndexOf(ImportanceEnd, insertionImportanceStart);
                        insertionImportanceEnd = insertionImportanceEnd + ImportanceEnd.Length;
                        fileContents = fileContents.Remove(insertionImportanceStart, insertionImportanceEnd - insertionImportanceStart);

                        string strImportanceHTML = ImportanceStart + "Normal" + ImportanceEnd;
                        fileContents = fileContents.Insert(insertionImportanceStart, strImportanceHTML);
                    }
                    catch { }
                }

                // Every section edits the same string, so the file is replaced in a single write.
                // A section that threw leaves its template text in place, while the other sections
                // still show their data.
                System.IO.File.WriteAllBytes(filepath, System.Text.Encoding.UTF8.GetBytes(fileContents));
            }
            catch { }
        }
    }
}
