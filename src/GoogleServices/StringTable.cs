/*
 * Keeps the program's texts in one static lookup from integer id to string: window titles,
 * messages, log lines, file and path fragments, server names, date patterns, standard folder names
 * in several languages and an RTF help text. The table is built once, when the class is first
 * touched, and is only read afterwards. Callers fetch a text by passing its id to Get or
 * GetString, which do the same lookup. Neither offers a default, so every id a caller uses must
 * exist in the table.
 */
using System.Collections.Generic;

namespace GoogleServices
{
    // The program's texts by id (the id is the text's offset in the original string blob).
    public static class StringTable
    {
        /// <summary>
        /// Ids are sparse and follow no order in the initializer (the French contacts entry, 10896,
        /// sits among ids above 26000), so an entry is found only by its exact key. The collection
        /// initializer calls Add for each pair, so entering an id twice throws an ArgumentException
        /// while the class initializes, and from then on every call into StringTable fails with a
        /// TypeInitializationException. One text may appear under several ids, for example
        /// "Convert" under 792 and 12285 and " (" under 1139 and 16343, so editing one entry leaves
        /// its twins unchanged. Path fragments such as the log file name keep their leading
        /// backslash inside the text.
        /// </summary>
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            // Registry key (stored XOR 10: "WLMWiz82"), its values and modes; window titles
            { 1, "]FG]cp28" }, { 18, "DataPath" }, { 35, "LogPath" }, { 50, "LicenseNumber" }, { 77, "Mode" },
            { 86, "P" }, { 89, "B" }, { 92, "T" }, { 95, "Windows Live Mail (WLM) Converter Wizard v8.2" },
            { 186, "WLM Converter Wizard 8.2 - Trial Version (please register)" },
            { 303, "WLM Converter Wizard 8.2 - Technician Edition" },
            { 445, "WLM Converter Wizard 8.2 - Business Edition" },
            { 575, "WLM Converter Wizard 8.2 - Personal Edition - licensed for a single user and PC" },
            // Wizard page, buttons and NavigateNext's messages, log header
            { 734, " WLM Conversion " }, { 792, "Convert" }, { 807, "WLM Conversion" }, { 836, "&Convert" },
            { 853, "Continue" }, { 870, "Please select your Windows Live Mail store folder." },
            { 971, "Please tick at least one folder to convert." }, { 1139, " (" }, { 1144, @"\" }, { 1147, "Stop" },
            { 1156, "Do you want to stop converting?" }, { 1219, "No folders selected to convert." },
            { 1282, "WLM_Mail" }, { 1299, "Please enter the subject filter text." },
            { 1374, "Please enter the sender to filter." }, { 1443, "Please enter a recipient filter." },
            { 1508, "Please enter the retry time-out (in seconds)." },
            { 1599, "Please enter the file extensions to convert." },
            { 1688, "Please enter the custom name for output files." }, { 1781, @"\Migration.log" },
            { 1810, "yyyy-MM-dd_HH-mm" }, { 1843, "Conversion started: " },
            { 1884, "============================================================" },
            // Provider log lines (providerIndex 0..37)
            { 2042, "Output type : PST" }, { 2077, "Output type : MSG" }, { 2112, "Output type : EML" },
            { 2147, "Output type : EMLX" }, { 2184, "Output type : TXT" }, { 2219, "Output type : MBOX" },
            { 2256, "Output type : HTML" }, { 2293, "Output type : MHT" }, { 2328, "Output type : PDF" },
            { 2363, "Output type : RTF" }, { 2398, "Output type : DOC" }, { 2433, "Output type : Windows Live Mail" },
            { 2496, "Output type : CSV" }, { 2531, "Output type : vCard" }, { 2570, "Output type : ICS" },
            { 2605, "Output type : Gmail" }, { 2644, "Output type : Yahoo" }, { 2683, "Output type : TIFF" },
            { 2720, "Output type : PNG" }, { 2755, "Output type : GIF" }, { 2790, "Output type : JPEG" },
            { 2827, "Output type : BMP" }, { 2862, "Output type : RGE" }, { 2897, "Output type : Lotus Notes" },
            { 2948, "Output type : Zimbra" }, { 2989, "Output type : Maildir" },
            { 3032, "Output type : Thunderbird" }, { 3083, "Output type : Thunderbird Local Mail Folder" },
            { 3170, "Output type : Apple Mail MBOX" }, { 3229, "Output type : Apple Mail EMLX Files" },
            { 3300, "Output type : Outlook.com" }, { 3351, "Output type : Office 365" },
            { 3400, "Output type : Exchange Server" }, { 3459, "Output type : Hosted Exchange Server" },
            { 3532, "Output type : G Suite" }, { 3575, "Output type : GoDaddyEU" },
            { 3622, "Output type : Amazon WorkMail" }, { 3681, "Output type : IMAP" },
            // Output names, copy-destination markers, date formats
            { 3718, "_" }, { 3721, "Multiple" }, { 3738, "yyyy-MM-dd" }, { 3759, ".tgz" }, { 3768, @"\Zimbra" },
            { 3783, "WLM_Mail_" }, { 3802, ".sbd" }, { 3811, "Single" },
            { 3824, "Please choose the destination for the converted messages with the Browse button next to the "
                + "output box, then press Convert again." },
            { 4154, "https://www.example.com/wlm-converter-wizard/index.html" }, { 4265, "..." },
            // Step 4 labels, save-dialog filters, Thunderbird profile paths
            { 4870, "Note: most mail servers only accept this upload when IMAP access is enabled in the account "
                + "settings, and many need an app password when two-step sign-in is on." },
            { 5191, "Enter the user name and password of the account that receives the converted messages. The "
                + "wizard signs in over a secure IMAP connection (SSL, port 993), creates a folder named with "
                + "the date and time, and uploads the selected Windows Live Mail folders into that folder." },
            { 5729, "Create a separate PST file for each Windows Live Mail account (saved into the chosen folder)" },
            { 5914, "Administrator mode: sign in with an Exchange account that holds the ApplicationImpersonation "
                + "role (or full access rights) on the target mailboxes. After Continue, the wizard lists every "
                + "mailbox on the server and one row for each Windows Live Mail account found in the selected "
                + "folders. Click the last cell of a row and choose the mailbox that must receive that "
                + "account's messages. (Clear) empties a chosen cell. Rows left at ... are not uploaded. Press "
                + "Convert to upload each account into its own mailbox. Without administrator mode, all "
                + "selected folders are uploaded into the mailbox of the account you sign in with. Tick the "
                + "option below to merge the messages into the matching standard folders (Inbox, Sent Items, "
                + "Drafts, ...) of each mailbox." },
            { 7409, "Outlook.com e-mail address (for example name@outlook.com):" },
            { 7526, "Password:" }, { 11872, "-" }, { 12285, "Convert" },
            { 12834, "https://www.example.com/wlm-converter-wizard/buy.html" },
            { 13846, "Outlook Data File (*.pst)|*.pst" }, { 14228, "mailto:wlmsupport@example.com" },
            { 14287, ".pst" }, { 14296, "Gmail address / user ID:" },
            { 14345, "Gmail: turn on IMAP and sign in with an app password." },
            { 14452, "If two-step verification is turned on for this account, sign in with an app password instead "
                + "of the usual password; press Help to see how to create one. The selected folders are "
                + "uploaded into a new folder named with the date and time." },
            { 14922, "Yahoo: generate an app password and sign in using it." }, { 15029, "Yahoo! e-mail address:" },
            { 15074, "Mailbox Mapping" }, { 15105, "Select target mailboxes:" }, { 15154, "Office 365 login name:" },
            { 15199, "Admin mode: map each WLM account to an Office 365 mailbox." },
            { 15333, @"Domain\user login:" }, { 15370, @"Exchange (domain\user):" },
            { 15417, "G Suite: your administrator must allow IMAP for users." },
            { 15526, "G Suite e-mail (username):" }, { 15579, "GoDaddy mailbox login:" },
            { 15624, "WorkMail login ID:" }, { 15661, "IMAP user name/login:" }, { 15704, "Exchange host" },
            { 15731, "Incoming server" }, { 15762, "NSF files|*.nsf" }, { 15793, ".nsf" },
            { 15802, @"\Thunderbird\Profiles" },
            { 15845, "Thunderbird is not installed: its profile folder was not found." },
            { 15985, @"\Thunderbird\profiles.ini" }, { 16036, "Default=Profiles/" }, { 16071, ".default" },
            { 16088, @"\Mail\Local Folders" },
            { 16127, "No Thunderbird profile with a Local Folders mailbox was found on this computer." },
            { 16295, @"\TBP" }, { 16304, "Merge into one file" }, { 16343, " (" },
            { 16348, @")\Library\Mail\V2\Mailboxes\WindowsLiveMail.mbox" }, { 16445, ")" },
            // Mailbox mapping, Exchange and IMAP sign-in
            { 20425, "(Clear)" },
            { 20440, "Please enter the Exchange server, user name and password." },
            { 20578, "https://" }, { 20595, "/EWS/Exchange.asmx" }, { 20632, "/" },
            { 20635, "Cannot connect to the Exchange server. Check your entries." },
            { 20752, "An error occurred. Please try again." },
            { 20825, "Please enter your Gmail user name and password." },
            { 20920, "Please enter your Yahoo user name and password." },
            { 21015, "Please enter your G Suite user name and password." },
            { 21114, "Please enter your GoDaddyEU user name and password." },
            { 21217, "Please enter your Amazon WorkMail user name and password." },
            { 21332, "Please enter your IMAP login name and password." }, { 21427, "(no unlock code configured)" },
            { 21482, "The IMAP upload component is not available." }, { 21569, "@gmail.com" },
            { 21590, "imap.gmail.com" }, { 21619, "@yahoo.com" }, { 21640, "imap.mail.yahoo.com" },
            { 21679, "imap.europe.secureserver.net" }, { 21736, "imap.mail.us-east-1.awsapps.com" },
            { 21799, "Please enter an IMAP server." }, { 21856, "Please enter the port, e.g. 993." },
            { 21921, "imap.mail.us-west-2.awsapps.com" }, { 21984, "imap.mail.eu-west-1.awsapps.com" },
            { 22047, "Gmail did not accept the sign-in. Check the address and password, make sure IMAP is on in "
                + "your Gmail settings (Forwarding and POP/IMAP), and if two-step verification is on, use an "
                + "app password. Press Help for the steps." },
            { 22487, "Yahoo Mail did not accept the sign-in. Yahoo only allows mail programs to connect with an "
                + "app password: open the Yahoo account security page, generate an app password for the program "
                + "and enter it here instead of your password. Press Help for the steps." },
            { 22993, "The server did not accept your sign-in. Check the server, port, user name and password, and "
                + "make sure IMAP access is enabled for this account." },
            { 23279, "Inbox" }, { 23290, "INBOX." }, { 23303, "mail.europe.secureserver.net" },
            { 23360, "Please enter the G Suite e-mail address (name@domain.com)." },
            { 23477, @"\Gmail.Apis.TokenStore" },
            // File-name date parts, CSV field cleanup
            { 23533, "dd-MM-yyyy_HH-mm" }, { 23566, "00" }, { 23571, "_" },
            { 26036, "<!--converted by WLM Converter Wizard-->" }, { 26117, "; " },
            // Standard folder names in the 8 languages of folderLanguageCombo (its index is folderLanguageIndex): deleted items, inbox, outbox, drafts, sent items, calendar, contacts, tasks, notes
            // Dutch
            { 26497, "Verwijderde items" }, { 26532, "Postvak IN" }, { 26553, "Postvak UIT" }, { 26576, "Concepten" },
            { 26595, "Verzonden items" }, { 26626, "Agenda" }, { 26639, "Contactpersonen" }, { 27588, "Taken" },
            { 27610, "Notities" },
            // French
            { 26670, "Éléments supprimés" }, { 26707, "Boîte de réception" }, { 26744, "Boîte d'envoi" },
            { 26771, "Brouillons" }, { 27647, "Éléments envoyés" }, { 26792, "Calendrier" }, { 10896, "Contacts" },
            { 27680, "Tâches" }, { 27693, "Notes" },
            // German
            { 26813, "Gelöschte Objekte" }, { 27704, "Gelöschte Elemente" }, { 26848, "Posteingang" },
            { 26871, "Postausgang" }, { 26894, "Entwürfe" }, { 27741, "Gesendete Elemente" }, { 26911, "Kalender" },
            { 26928, "Kontakte" }, { 27778, "Aufgaben" }, { 27795, "Notizen" },
            // Spanish
            { 26945, "Elementos eliminados" }, { 26986, "Bandeja de entrada" }, { 27023, "Bandeja de salida" },
            { 27058, "Borrador" }, { 27810, "Elementos enviados" }, { 27075, "Calendario" }, { 27096, "Contactos" },
            { 27847, "Tareas" }, { 27860, "Notas" },
            // Swedish (calendar 26911)
            { 27115, "Papperskorg" }, { 27138, "Inkorg" }, { 27151, "Utkorg" }, { 27164, "Utkast" },
            { 27871, "Skickat" }, { 27177, "Kontakter" }, { 27886, "Uppgifter" }, { 27905, "Anteckningar" },
            // Norwegian (calendar 26911, contacts 27177)
            { 27196, "Slettede elementer" }, { 27233, "Innboks" }, { 27248, "Utboks" }, { 27261, "Kladd" },
            { 27930, "Sendte elementer" }, { 27963, "Oppgaver" }, { 27980, "Notater" },
            // Italian (calendar 27075)
            { 27272, "Cestino" }, { 27287, "Posta in arrivo" }, { 27318, "Posta in uscita" }, { 27349, "Bozze" },
            { 27995, "Posta inviata" }, { 27360, "Contatti" }, { 28022, "Attività" }, { 28039, "Note" },
            // Finnish
            { 27377, "Poistetut" }, { 27396, "Saapuneet" }, { 27415, "Lähtevät" }, { 27432, "Luonnokset" },
            { 28048, "Lähetetyt" }, { 27453, "Kalenteri" }, { 27472, "Yhteystiedot" }, { 28067, "Tehtävät" },
            { 28084, "Muistiinpanot" },
            // English, compared in lower case
            { 27497, "deleted items" }, { 23522, "inbox" }, { 27524, "outbox" }, { 27537, "drafts" },
            { 27550, "sent items" }, { 27638, "sent" }, { 27571, "calendar" }, { 4272, "contacts" },
            { 27599, "tasks" }, { 27627, "notes" },
            // CSV fields, attachments folder, Office 365 scope
            { 30377, "Normal" }, { 30390, "SMTP" }, { 30399, "N/A" }, { 30406, "On" }, { 30411, "Off" },
            { 30418, "," }, { 30421, @"\Attachments" }, { 30446, "01/01/0001 00:00:00" },
            { 30485, "https://outlook.office.com/EWS.AccessAsUser.All" },
            // Exchange standard folder paths
            { 30580, "journal" }, { 30595, @"\calendar" }, { 30614, @"\contacts" }, { 30633, @"notes\" },
            { 30646, @"Notes\" }, { 30659, @"tasks\" }, { 30672, @"Tasks\" }, { 30685, @"inbox\" },
            { 30698, @"Inbox\" }, { 30711, @"deleted items\" }, { 30740, @"Deleted Items\" }, { 30769, @"drafts\" },
            { 30784, @"Drafts\" }, { 30799, @"sent items\" }, { 30822, @"sent\" }, { 30833, @"Sent Items\" },
            { 30856, @"outbox\" }, { 30871, @"Outbox\" }, { 30886, @"journal\" }, { 30903, @"Journal\" },
            { 30920, @"junk e-mail\" }, { 30945, @"Junk Email\" }, { 30968, @"calendar\" }, { 30987, @"Calendar\" },
            { 31006, @"contacts\" }, { 31025, @"Contacts\" },
            // Windows Live Mail store scan
            { 31508, "*.*" }, { 31515, @"\Backup\" }, { 31532, "*.oeaccount" }, { 31555, "<SMTP_Email_Address type" },
            { 31604, "</SMTP_Email_Address>" }, { 31647, "<SMTP_Email_Address type=\"SZ\">" }, { 31708, ".eml" },
            { 31717, ".emlx" }, { 31728, "nws" }, { 31735, "*.eml*" }, { 31748, "kontakter" },
            { 31767, "contactos sugeridos" }, { 31806, "libreta de contactos" }, { 31847, "contactos" },
            { 31866, "adressbok" }, { 31885, "kontakte" }, { 31902, "calendario" }, { 31923, "calendrier" },
            { 31944, "(" },
            // Mapping message, help links, EWS URL, log text (RTF)
            { 31947, "Please map at least one Windows Live Mail account to a mailbox: click the last cell of its "
                + "row and choose the target mailbox from the menu." },
            { 32241, "https://help.yahoo.com/kb/account/SLN15241.html?locale=en_US" },
            { 32362, "https://support.google.com/accounts/answer/185833" },
            { 32461, "https://www.example.com/wlm-converter-wizard/help.html" },
            { 32643, "https://outlook.office365.com/EWS/Exchange.asmx" },
            { 32738, @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss "
                + @"Arial;}}{\colortbl;\red0\green0\blue128;}\f0\fs18\cf1\b WLM Converter Wizard\b0\cf0\par\par "
                + @"Step 1: press Next to begin.\par Step 2: choose the Windows Live Mail store folder (or "
                + @"single .eml files).\par Step 3: tick the accounts and folders that you want to convert.\par "
                + @"Step 4: choose the output type and the destination, then press Convert.\par\par The progress "
                + "of every conversion is written to this log and to the file Migration.log in the log folder. "
                + "Press Stop at any time to end a running conversion; the messages converted so far are "
                + @"kept.\par Uploads to Gmail, Yahoo, G Suite, Office 365, Exchange and other IMAP servers need "
                + "the account's user name and password (or an app password where the provider asks for "
                + @"one).\par Filters by date, subject, sender and recipient, and file naming, are on the "
                + @"Advanced page.\par }" },
            // Entourage (RGE) package parts
            { 34468, @"\Archive.txt" }, { 34493, @"\Contents" }, { 34512, @"\Info.plist" }, { 34535, @"\PkgInfo" },
            { 34552, @"\._" },
            // PST folders and end-of-job messages
            { 39764, "Mail" }, { 39773, "cur" }, { 39780, "new" }, { 39787, "tmp" }, { 39794, "IPF.Appointment" },
            { 39825, "IPF.Contact" }, { 39848, "Conversion stopped." },
            { 39887, "Conversion completed successfully!" }, { 39956, " (*.pst)" },
            { 39973, "\n\nConverted items were saved to:\n" }, { 40040, "Destination path : " },
            { 40079, "*** Conversion stopped. ***" }, { 40134, "*** Conversion completed successfully. ***" },
            { 40219, "This trial version of WLM Converter Wizard is for evaluation only. Please buy a license to "
                + "use the program without any trial limitations." },
            { 40495, "explorer.exe" },
            // Office 365 sign-in and EWS endpoints
            { 45076, "Please enter the username." }, { 45129, "Please enter your login and password." },
            { 45204, "http://localhost:80" }, { 45243, "common" },
            { 45256, "https://outlook.office.de/EWS/Exchange.asmx" },
            { 45343, "https://outlook.office.com/EWS/Exchange.asmx" },
            { 45432, "https://outlook-dod.office365.us/EWS/Exchange.asmx" },
            { 45533, "https://outlook.office365.us/EWS/Exchange.asmx" },
            { 45626, "https://outlook.live.com/EWS/Exchange.asmx" },
            { 45711, "Could not connect to Office 365. Please check the user name and password." },
        };

        /// <summary>
        /// Looks the id up directly in Texts with no fallback. Get(792) returns "Convert", and the
        /// same id gives the same text on every call, while an id with no entry, such as 793,
        /// throws KeyNotFoundException.
        /// </summary>
        public static string Get(int id) { return Texts[id]; }
        /// <summary>
        /// Does exactly what Get does against the same table, so Get(x) and GetString(x) return the
        /// same string for any id in the table, and both throw for an id that is not in it.
        /// </summary>
        public static string GetString(int id) { return Texts[id]; }
    }
}
