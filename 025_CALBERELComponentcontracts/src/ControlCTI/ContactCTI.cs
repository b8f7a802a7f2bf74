/*
 * Defines the client state bits returned by IControlCTI.GetClientState, the handling modes a
 * contact carries, and ContactCTI, the flat contact record passed to IControlCTI.In_ShowContacts.
 * ClientStateFlags is a bit set: three stage bits combine into EverythingIsOkay, while the later
 * bits stand beside them. ContactCTI starts every string property empty and HANDLING at
 * CreateXMLToShow.
 */
using System;

using CALBEREL.Atlas;

namespace CALBEREL.Component.contracts.ControlCTI
{
    /// <summary>
    /// With [Flags], values combine by bitwise OR and ToString lists the set names, so 1 | 4 prints
    /// "ConnectedToServer, TelephonyIsConnected".
    /// </summary>
    [Flags]
    public enum ClientStateFlags
    {
        /// <summary>
        /// Zero means no bit is set; test for it with ==, because Enum.HasFlag with a zero value
        /// returns true for every state.
        /// </summary>
        UnknownOrNotConnected = 0,
        ConnectedToServer = 1 << 0,
        ModelIsStarted = 1 << 1,
        TelephonyIsConnected = 1 << 2,
        /// <summary>
        /// EverythingIsOkay is 7; test (state &amp; EverythingIsOkay) == EverythingIsOkay, because
        /// a state such as 7 | PhoneActive = 23 has all three stages yet is not equal to 7.
        /// </summary>
        EverythingIsOkay = ConnectedToServer | ModelIsStarted | TelephonyIsConnected, /* 0000 0000 0111 */
        /// <summary>
        /// Named by other client versions: the client is not logged in, a phone is active, a call
        /// goes out. They are no stages, so EverythingIsOkay leaves them out.
        /// </summary>
        NotLoggedIn = 1 << 3,
        /// <summary>
        /// PhoneActive is 16 and IsCallOut 32; a further bit has to take the next unused power of
        /// two, 64, so it overlaps none of the others.
        /// </summary>
        PhoneActive = 1 << 4,
        IsCallOut = 1 << 5,
    }

    /// <summary>
    /// A plain enum, not flags, so a contact carries exactly one mode; its zero value, and so
    /// default(ContactCTIHandling), is CreateXMLToSearch.
    /// </summary>
    public enum ContactCTIHandling
    {
        CreateXMLToSearch,
        CreateXMLToShow,
        EditSmtp,
        PhoneBook
    }
}

namespace CALBEREL.Component.contracts.ControlCTI
{
    public class ContactCTI
    {
        public string  NAME { get; set; }
        /// <summary>
        /// Fields come in numbered groups: STREET, ZIP, CITY, STATE and COUNTRY with suffixes 1 and
        /// 2, seventeen CNO slots, two FAX and three EMAIL; each is a separate string with no
        /// shared logic.
        /// </summary>
        public string  FIRSTNAME                { get; set; }       
        public string  SALUTATION               { get; set; }       
        public string  POSITION                 { get; set; }       
        /// <summary>
        /// BIRTHDATE is a string like every other field here; nothing in this class parses or
        /// checks its format.
        /// </summary>
        public string  BIRTHDATE                { get; set; }       
        public string  COMPANY                  { get; set; }       
        public string  DEPARTMENT               { get; set; }       
        public string  CUSTOMERNO               { get; set; }       
        public string  STREET1                  { get; set; }       
        public string  ZIP1                     { get; set; }       
        public string  CITY1                    { get; set; }        
        public string  STATE1                   { get; set; }      
        public string  COUNTRY1                 { get; set; }        
        public string  STREET2                  { get; set; }         
        public string  ZIP2                     { get; set; }        
        public string  CITY2                    { get; set; }
        public string  STATE2                   { get; set; }
        public string  COUNTRY2                 { get; set; }
        public string  CNO1                     { get; set; }
        public string  CNO2                     { get; set; }
        public string  CNO3                     { get; set; }
        public string  CNO4                     { get; set; }
        public string  CNO5                     { get; set; }
        public string  CNO6                     { get; set; }
        public string  CNO7                     { get; set; }
        public string  CNO8                     { get; set; }
        public string  CNO9                     { get; set; }
        public string  CNO10                    { get; set; }
        public string  CNO11                    { get; set; }
        public string  CNO12                    { get; set; }
        public string  CNO13                    { get; set; }
        public string  CNO14                    { get; set; }
        public string  CNO15                    { get; set; }
        public string  CNO16                    { get; set; }
        public string  CNO17                    { get; set; }
        public string  FAX1                     { get; set; }
        public string  FAX2                     { get; set; }
        public string  EMAIL1                   { get; set; }
        public string  EMAIL2                   { get; set; }
        public string  EMAIL3                   { get; set; }
        public string  WEB                      { get; set; }
        public string  PRIVATE                  { get; set; }
        public string  USER1                    { get; set; }
        public string  USER2                    { get; set; }
        public string  USER3                    { get; set; }
        public string  USER4                    { get; set; }
        public string  NOTE                     { get; set; }
        public string  ACCOUNT                  { get; set; }
        public string  CATEGORY                 { get; set; }
        public string  ID                       { get; set; }     
        public string  DATASOURCE               { get; set; }
        public ContactCTIHandling HANDLING      { get; set; }

        /// <summary>
        /// Sets all 51 string properties to an empty string, so a contact handed to In_ShowContacts
        /// has no null field unless a caller puts one there.
        /// </summary>
        public ContactCTI()
        {
            ACCOUNT       = string.Empty ;
            BIRTHDATE     = string.Empty ;
            CATEGORY      = string.Empty ;
            COMPANY       = string.Empty ;
            DEPARTMENT    = string.Empty ;
            CUSTOMERNO    = string.Empty ;
            FIRSTNAME     = string.Empty ;
            NAME          = string.Empty ;
            SALUTATION    = string.Empty ;
            STREET1       = string.Empty ;
            ZIP1          = string.Empty ;
            CITY1         = string.Empty ;
            STATE1        = string.Empty ;
            COUNTRY1      = string.Empty ;
            STREET2       = string.Empty ;
            ZIP2          = string.Empty ;
            CITY2         = string.Empty ;
            STATE2        = string.Empty ;
            COUNTRY2      = string.Empty ;
            CNO1          = string.Empty ;
            CNO2          = string.Empty ;
            CNO3          = string.Empty ;
            CNO4          = string.Empty ;
            CNO5          = string.Empty ;
            CNO6          = string.Empty ;
            CNO7          = string.Empty ;
            CNO8          = string.Empty ;
            CNO9          = string.Empty ;
            CNO10         = string.Empty ;
            CNO11         = string.Empty ;
            CNO12         = string.Empty ;
            CNO13         = string.Empty ;
            CNO14         = string.Empty ;
            CNO15         = string.Empty ;
            CNO16         = string.Empty ;
            CNO17         = string.Empty ;
            FAX1          = string.Empty ;
            FAX2          = string.Empty ;
            EMAIL1        = string.Empty ;
            EMAIL2        = string.Empty ;
            EMAIL3        = string.Empty ;
            WEB           = string.Empty ;
            PRIVATE       = string.Empty ;
            USER1         = string.Empty ;
            USER2         = string.Empty ;
            USER3         = string.Empty ;
            USER4         = string.Empty ;
            NOTE          = string.Empty ;
            ACCOUNT       = string.Empty ;
            CATEGORY      = string.Empty ;
            ID            = string.Empty ;
            DATASOURCE    = string.Empty ;
            POSITION      = string.Empty ;
            // Chosen here instead of the enum's zero value, so new ContactCTI() carries
            // CreateXMLToShow while default(ContactCTIHandling) is CreateXMLToSearch; set HANDLING
            // explicitly when another mode is wanted.
            HANDLING = ContactCTIHandling.CreateXMLToShow;
        }
   }
}
