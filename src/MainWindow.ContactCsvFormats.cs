/*
 * Turns one Aspose MapiContact into a single CSV row in one of four fixed column layouts, chosen
 * by an integer format code from 1 to 4. Each layout is built by appending fields left to right
 * onto one string. A field is a quote, the contact value passed through CsvText, a closing quote
 * and a comma, so every row ends with a comma. Property reads are grouped in try blocks whose
 * catch writes empty quoted fields, and an outer catch returns whatever was built. Layouts differ
 * in which contact properties they read, their order, and runs of bare commas that hold empty
 * columns.
 */
namespace WLMConverterWizard {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text;
    using Google.Apis.Gmail.v1;
    using Google.Apis.Gmail.v1.Data;
    using Google.Apis.Util.Store;
    using Google.Apis.Auth.OAuth2;
    using Google.Apis.Services;
    using Google.Apis.PeopleService.v1;
    using Google.Apis.PeopleService.v1.Data;
    using iTextSharp.text.pdf;
    using System.Security.Cryptography;
    using MailBee.Mime;
    /// <summary>
    /// Converter interface.
    /// </summary>
    public partial class MainWindow : System.Windows.Forms.Form {
        /// <summary>
        /// Builds the row by plain string concatenation and writes no header. A format value other
        /// than 1, 2, 3 or 4 matches no branch and returns string.Empty, so format 0 or 5 gives an
        /// empty string rather than a row of empty columns. Only position gives a column its
        /// meaning. Adding, removing or reordering an append in a branch shifts every later column
        /// of that layout.
        /// </summary>
        private string FormatContactRow(Aspose.Email.Mapi.MapiContact contact, int format) {
            // Starts empty and grows one field at a time. It is also the return value, so if an
            // exception reaches the outer catch, whatever was appended by then is returned as is.
            string line = string.Empty;
            // The outer catch swallows any exception not handled by an inner try, such as one from
            // the GoogleServices.StringTable lookups in format 1, which sit outside any inner try.
            // The method then returns the partial row instead of throwing.
            try {
                // The quote and comma characters are turned into strings with ToString at each
                // append. A field written as quote, value, quote, comma takes exactly one comma,
                // and so does a bare comma, so counting commas counts columns.
                char quote = '"';
                char comma = ',';
                // Format 4 writes 54 comma-terminated columns. Trace: 4 name fields, then 13
                // single fields up to Email3 make 17. Two empty columns make 19, title and company
                // make 21, and five work plus five home address parts make 31. Two quoted empties
                // make 33, and 21 bare commas make 54.
                if (format == 4) {
                    // Name parts are read in the order given, middle name, surname, nickname. If
                    // any read throws, for example because NameInfo is null and a member access on
                    // it raises a NullReferenceException, the catch runs.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.GivenName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.MiddleName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Surname) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Nickname) + quote.ToString() + comma.ToString());
                    } catch {
                        // The catch writes as many empty quoted fields as the try appends, four
                        // here. A read that fails on the first property therefore still leaves
                        // every later column in its place.
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Email1 is the first address column. The EmailAddress read goes through
                    // Email1, so a contact whose Email1 is null lands in the catch and gets an
                    // empty quoted column.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // This try and the next two append only constant empty quoted fields, keeping
                    // three columns that take no contact value in this layout.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Phone columns follow in the order home, business, business fax, mobile,
                    // other. The business fax number comes from ElectronicAddresses, not
                    // Telephones.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.HomeTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.BusinessTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.MobileTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.OtherTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Another constant empty column sits between the other phone number and the
                    // default email address.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // DefaultEmailAddress, Email2 and Email3 follow in that order. Each has its
                    // own try, so a missing one empties only its own column.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.DefaultEmailAddress.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email2.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email3.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Two empty columns with no source property separate the email block from
                    // title and company.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Title is written before CompanyName in this layout. Format 3 and format 1
                    // put company first.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.Title) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.CompanyName) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Work address reads the Address property, followed by city, state or
                    // province, postal code and country. Format 3 and format 1 read Street
                    // instead, and format 3 also puts postal code before state.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Address) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        // Five empties match the five address parts of the try block above.
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Home address follows the work address, with the same five parts in the same
                    // order.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Address) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Two quoted empty fields, then bare commas, close the row. A bare comma gives
                    // an empty unquoted column rather than an empty quoted one.
                    line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    // These 21 commas each close one empty column, bringing this layout to 54.
                    // Changing their count changes the row width.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                } else if (format == 3) {
                    // Unlike format 4, surname comes before middle name here, and DisplayName is
                    // read between middle name and nickname.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.GivenName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Surname) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.MiddleName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.DisplayName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Nickname) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Home address comes right after Email1 and reads Street. The order is street,
                    // city, postal code, state or province, country.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Street) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.HomeTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // This layout reads HomeFax here. The other layouts read only BusinessFax.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.HomeFax.FaxNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.MobileTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Constant empty column between mobile and the work address block.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Work address uses the same street, city, postal code, state, country order
                    // as the home block.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Street) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Constant empty column between the work address and the business phone.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.BusinessTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // The pager number is read only in this layout.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.PagerTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Each layout orders these three professional fields differently. Here it is
                    // company, title, department.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.CompanyName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.Title) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.DepartmentName) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // A bare comma leaves one empty column before the notes.
                    line = (line + comma.ToString());
                    // Notes is the last column and, like every field, ends with a comma, so the
                    // row text ends in a comma.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PersonalInfo.Notes) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                } else if (format == 2) {
                    // Format 2 writes 33 columns. First name, surname, display name and nickname
                    // make 4, and two emails make 6. An empty column makes 7, business and home
                    // phone make 9, business fax makes 10, and another empty column makes 11.
                    // Mobile makes 12, and five home plus five work address parts make 22. Title,
                    // department and company make 25, seven bare commas make 32, and notes make
                    // 33.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.GivenName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Surname) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.DisplayName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Nickname) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Email1 and Email2 each sit in their own try, so one missing address empties
                    // only its own column.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch { 
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email2.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Constant empty column between the two emails and the phone pair.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Business phone comes before home phone, and both share one try.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.BusinessTelephoneNumber) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.Telephones.HomeTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Constant empty column between business fax and mobile.
                    try {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.MobileTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Home address comes before work address in this layout, the reverse of format
                    // 4. Both read the Address property and use city, state, postal code, country
                    // order.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Address) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Address) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Order here is title, department, company.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.Title) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.DepartmentName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.CompanyName) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Seven bare commas leave seven empty unquoted columns before notes, taking
                    // the count from 25 to 32.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Notes is column 33 and ends the row with a comma.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PersonalInfo.Notes) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }
                   
                } else if (format == 1) {
                    // Format 1 writes 78 columns, mixing quoted fields with long runs of bare
                    // commas. Width trace: five name parts, three professional fields, work
                    // street, 2 bare and 4 work parts make 15. Home street, 2 bare and 4 home
                    // parts make 22. 8 bare plus fax and business phone make 32. 5 bare, home
                    // phone, 2 bare and mobile make 41. 7 bare and a quoted empty make 49. Email1
                    // is column 58, gender 67 and notes 78.
                    try {
                        // This is the only layout that reads DisplayNamePrefix and Generation,
                        // which open and close the five name parts.
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.DisplayNamePrefix) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.GivenName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.MiddleName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Surname) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.NameInfo.Generation) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Order here is company, department, title.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.CompanyName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.DepartmentName) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.ProfessionalInfo.Title) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Work street is read on its own so that two bare empty columns can follow it
                    // before the city. A throw here empties only the street column.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Street) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Two empty columns between work street and work city.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Work city, state or province, postal code and country are read as one group.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Home address repeats the work pattern: street alone, two bare empty columns,
                    // then city, state, postal code and country.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Street) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    try {
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.City) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Eight empty columns between the home address and the business fax, bringing
                    // the count from 22 to 30.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Business fax is column 31 and business phone column 32. Each has its own
                    // try.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.BusinessTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Five empty columns, then home phone at column 38.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.HomeTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Two empty columns, then mobile at column 41.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    try {
                        line = (line + quote.ToString() + CsvText(contact.Telephones.MobileTelephoneNumber) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Seven bare commas take the count to 48. The quoted empty field after them is
                    // column 49.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    // Writes a quoted field with nothing inside, which looks the same in the
                    // output as the empty fields the catch branches write.
                    line = (line + quote.ToString() + string.Empty + quote.ToString() + comma.ToString());

                    // Columns 50 and 53 hold the same fixed text from GoogleServices.StringTable,
                    // looked up by id and written without CsvText. These lookups sit outside any
                    // inner try, so if one throws, the outer catch returns the row cut off at this
                    // point.
                    line = (line + quote.ToString() + GoogleServices.StringTable.GetString(30377) + quote.ToString() + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + quote.ToString() + GoogleServices.StringTable.GetString(30377) + quote.ToString() + comma.ToString());
                    // Four empty columns, then Email1 as column 58.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Email1 is the only email address this layout reads.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + quote.ToString() + comma.ToString());
                    } catch { 
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Column 59 is another StringTable text, looked up by a different id, and
                    // column 60 is a quoted empty field.
                    line = (line + quote.ToString() + GoogleServices.StringTable.GetString(30390) + quote.ToString() + comma.ToString());
                    line = (line + quote.ToString() + string.Empty + quote.ToString() + comma.ToString());
                    // Six empty columns before the gender column.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Gender is concatenated directly instead of going through CsvText. The text
                    // written between the quotes is whatever its string conversion gives.
                    try {
                        line = (line + quote.ToString() + contact.PersonalInfo.Gender + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }

                    // Ten empty columns take the count to 77.
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());
                    line = (line + comma.ToString());

                    // Notes is the last column, 78, and like every other field ends with a comma.
                    try {
                        line = (line + quote.ToString() + CsvText(contact.PersonalInfo.Notes) + quote.ToString() + comma.ToString());
                    } catch {
                        line = (line + quote.ToString() + quote.ToString() + comma.ToString());
                    }
                }
            } catch {}

            // Returns the row with no line terminator. For an unmatched format, or an exception
            // before the first append, this is the empty string.
            return line;
        }
    }
}
