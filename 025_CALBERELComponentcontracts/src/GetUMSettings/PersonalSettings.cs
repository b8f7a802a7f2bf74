/*
 * Holds the user's personal profile as strings. It covers the name parts, language, postal
 * address, company data, phone and fax numbers, e-mail, an XMPP address and four user-defined
 * fields. The constructor sets every one of them to empty, and ToString joins them into one
 * labeled line for logging.
 */
namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class PersonalSettings
    {
        public string Language { get; set; }
        public string FullName { get; set; }
        public string City { get; set; }
        public string Company { get; set; }
        public string Country { get; set; }
        public string Department { get; set; }
        public string EMail { get; set; }
        public string FaxNumber { get; set; }
        public string FirstName { get; set; }
        public string HomeNumber { get; set; }
        public string HomeOfficeNumber { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string Position { get; set; }
        public string PostalCode { get; set; }
        public string RoomNumber { get; set; }
        public string Salutation { get; set; }
        public string Street { get; set; }
        public string Title { get; set; }
        public string UserDefined1 { get; set; }
        public string UserDefined2 { get; set; }
        public string UserDefined3 { get; set; }
        public string UserDefined4 { get; set; }
        public string XmppAddress { get; set; }

        /// <summary>
        /// With every field empty instead of null, consumers can call string members such as Length
        /// or Trim on a fresh instance without a null check; values that callers set later can
        /// still be null.
        /// </summary>
        public PersonalSettings()
        {
            Language = string.Empty;
            FullName = string.Empty;
            City = string.Empty;
            Company = string.Empty;
            Country = string.Empty;
            Department = string.Empty;
            EMail = string.Empty;
            FaxNumber = string.Empty;
            FirstName = string.Empty;
            HomeNumber = string.Empty;
            HomeOfficeNumber = string.Empty;
            LastName = string.Empty;
            MobileNumber = string.Empty;
            PhoneNumber = string.Empty;
            Position = string.Empty;
            PostalCode = string.Empty;
            RoomNumber = string.Empty;
            Salutation = string.Empty;
            Street = string.Empty;
            Title = string.Empty;
            UserDefined1 = string.Empty;
            UserDefined2 = string.Empty;
            UserDefined3 = string.Empty;
            UserDefined4 = string.Empty;
            XmppAddress = string.Empty;
        }

        public override string ToString()
        {
            // The labeled literals are joined with + into one format string whose placeholders run
            // from {0} to {23}. They must match the argument list position by position: for
            // example, FirstName is argument 8 and prints as FirstName: '{8}'. Inserting a
            // property in the middle means renumbering every later placeholder and moving its
            // argument to match.
            return string.Format("Language: '{0}' " +
                "FullName: '{1}' " +
                "City: '{2}' " +
                "Company: '{3}' " +
                "Country: '{4}' " +
                "Department: '{5}' " +
                "EMail: '{6}' " +
                "FaxNumber: '{7}' " +
                "FirstName: '{8}' " +
                "HomeNumber: '{9}' " +
                "LastName: '{10}' " +
                "MobileNumber: '{11}' " +
                "PhoneNumber: '{12}' " +
                "Position: '{13}' " +
                "PostalCode: '{14}' " +
                "RoomNumber: '{15}' " +
                "Salutation: '{16}' " +
                "Street: '{17}' " +
                "Title: '{18}' " +
                "UserDefined1: '{19}' " +
                "UserDefined2: '{20}' " +
                "UserDefined3: '{21}' " +
                "UserDefined4: '{22}' " +
                "XmppAddress: '{23}",
                 Language, FullName, City, Company, Country, Department, EMail, FaxNumber, FirstName, HomeNumber, LastName, MobileNumber, PhoneNumber, Position, PostalCode, RoomNumber, Salutation, Street, Title, UserDefined1, UserDefined2, UserDefined3, UserDefined4, XmppAddress
                 );
        }
    }
}
