/*
 * Collects constants for the LDAP endpoint: a bit-coded set of UI restrictions, the interface kind
 * (plain or secure LDAP), and per-client tables of LDAP attribute name strings. The restriction
 * enum is a Flags mask in which each member below Restricted owns one bit, so restrictions combine
 * with bitwise OR and are tested with AND. The attribute classes are nested static holders of
 * const strings with no shared state and no call order. A consumer picks the class that matches
 * the directory client and reads attribute names from it.
 */
using System;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
    /// <summary>
    /// LDAP Action Constant
    /// Bit Coded
    /// </summary>
    [Flags]
    public enum LdapActionAllowedUIType
    {
        /// <summary>
        /// Zero means no bit is set, so no restriction applies. Because the value is zero,
        /// value.HasFlag(AllowEverything) is true for every value, so test for it with equality
        /// (value == AllowEverything).
        /// </summary>
        AllowEverything             = 0,
        /// <summary>
        /// Each Not* member takes one bit, doubling from 0x1 up to 0x4000, fifteen bits in all. For
        /// example, NotEditMapping | NotEditPortNumber is 0x101, and (mask &amp; NotEditPortNumber)
        /// != 0 detects the second restriction.
        /// </summary>
        NotEditMapping              = 0x00000001,
        NotEditIPBinding            = 0x00000002,
        NotEditAuthentification     = 0x00000004,
        /// <summary>
        /// The four NotAuth* bits (0x8 through 0x40) each block one authentication mode on their
        /// own. Their values differ from the SupportedAuthTypes constants (1, 2, 4, 8), so one
        /// cannot be cast directly into the other.
        /// </summary>
        NotAuthAnonymous            = 0x00000008,
        NotAuthSimple               = 0x00000010,
        NotAuthXPhone               = 0x00000020,
        NotAuthGSSPNGO              = 0x00000040,
        /// <summary>
        /// The Show and Edit bits are independent: NotShowAuthentification can be set without
        /// NotEditAuthentification, and the enum does not make one imply the other.
        /// </summary>
        NotShowAuthentification     = 0x00000080,
        NotEditPortNumber           = 0x00000100,
        NotShowDialParameter        = 0x00000200,
        NotEditDialParameter        = 0x00000400,
        NotShowPhoneNumberParameter = 0x00000800,
        NotEditPhoneNumberParameter = 0x00001000,
        NotShowSizeLimit            = 0x00002000,
        NotShowSearchConfig         = 0x00004000,
        /// <summary>
        /// 0x7FFF is the OR of all fifteen Not* bits from 0x1 to 0x4000, since 0x4000 * 2 - 1 =
        /// 0x7FFF, so assigning Restricted sets every restriction at once.
        /// </summary>
        Restricted                  = 0x00007FFF,    //All except ShowAlternativeIdentity, because it is not adequate for restriction
        /// <summary>
        /// 0x8000 is the first bit above Restricted, so Restricted | ShowAlternativeIdentity gives
        /// 0xFFFF, and clearing the restrictions with value &amp; ~Restricted keeps this bit.
        /// </summary>
        ShowAlternativeIdentity     = 0x00008000,    //not adequate for restriction
    }

    /// <summary>
    /// None is the first member, so it has value 0 and is what an uninitialised field of this type
    /// holds; Ldap and Ldaps follow implicitly as 1 and 2. Reordering the members would change
    /// these numbers for any value stored as an integer.
    /// </summary>
    [Serializable]
    public enum LdapInterfaceType
    {
        None,
        Ldap,
        Ldaps
    }

    /// <summary>
    /// Special Constants for LDAP Server
    /// </summary>
    public static class LdapSpecializedDefines
    {
        // Attribut Names for OpenStageServer
        public static class OpenStageAttribute
        {
            /// <summary>
            /// All members here are const, so their values are copied into calling code at compile
            /// time; after a string changes, callers in other assemblies must be rebuilt to see it.
            /// For this client each value equals its member name.
            /// </summary>
            public const string LastName = "LastName";
            public const string FirstName = "FirstName";
            public const string Business1 = "Business1";
            public const string Business2 = "Business2";
            public const string Mobile = "Mobile";
            public const string Private = "Private";
            public const string Company = "Company";
            public const string Address1 = "Address1";
            public const string Address2 = "Address2";
            public const string JobFunction = "JobFunction";
            public const string Email = "Email";
        }

        // Attribut Names for (HiPath3000) HiPath license server (Server V7)
        public static class HiPath3000Attribute
        {
            /// <summary>
            /// The member Name maps to the standard cn attribute, so code that asks this class for
            /// a name reads cn.
            /// </summary>
            public const string Name = "cn";
            public const string TelephoneNumber = "telephoneNumber";
        }

        // Attribut Names for Apple iMac
        public static class MacOSXAttribute
        {
            /// <summary>
            /// Member names repeat their values exactly and give the short LDAP attribute names
            /// this client uses. In the standard schema, l, st and c mean locality, state or
            /// province, and country.
            /// </summary>
            public const string sn                          = "sn";
            public const string cn                          = "cn";
            public const string mail                        = "mail";
            public const string telephoneNumber             = "telephoneNumber";
            public const string facsimileTelephoneNumber    = "facsimileTelephoneNumber";
            public const string o                           = "o";
            public const string title                       = "title";
            public const string ou                          = "ou";
            public const string street                      = "street";
            public const string l                           = "l";
            public const string st                          = "st";
            public const string postalCode                  = "postalCode";
            public const string c                           = "c";
            public const string mobile                      = "mobile";
            public const string co                          = "co";
            public const string pager                       = "pager";
            public const string destinationIndicator        = "destinationIndicator";
        }

        // Attribut Names for Apple iPhone
        public static class IPhoneAttribute
        {
            /// <summary>
            /// Overlaps heavily with MacOSXAttribute but is a separate set: givenName, homePhone
            /// and homePostalAddress appear here, while cn, ou, st and co do not.
            /// </summary>
            public const string sn = "sn";
            public const string givenName = "givenName";
            public const string title = "title";
            public const string mail = "mail";
            public const string o = "o";
            public const string facsimileTelephoneNumber = "facsimileTelephoneNumber";
            public const string telephoneNumber = "telephoneNumber";
            public const string mobile = "mobile";
            public const string pager = "pager";
            public const string street = "street";
            public const string postalCode = "postalCode";
            public const string l = "l";
            public const string homePhone = "homePhone";
            public const string c = "c";
            public const string homePostalAddress = "homePostalAddress";
        }

        // Attribut Names for Lotus Notes (Domino) (Version R5 and above)
        public static class NotesAttribute
        {
            /// <summary>
            /// Most values are lower case. LDAP attribute descriptions are case-insensitive, so
            /// telephonenumber here and telephoneNumber elsewhere name the same attribute on a
            /// conforming server, and code that compares names itself should ignore case.
            /// </summary>
            public const string cn                      = "cn";
            public const string rfc822mailbox           = "rfc822mailbox";
            public const string mail                    = "mail";
            public const string o                       = "o";
            public const string companyname             = "companyname";
            public const string ou                      = "ou";
            public const string department              = "department";
            public const string secretary               = "secretary";
            /// <summary>
            /// The class keeps both forms of several pairs, such as mobile and
            /// mobiletelephonenumber, sn and surname, and pager and pagertelephonenumber, each as
            /// its own constant. In the standard schema, rfc822mailbox is another name for mail.
            /// </summary>
            public const string mobile                  = "mobile";
            public const string mobiletelephonenumber   = "mobiletelephonenumber";
            public const string certificate             = "certificate";
            public const string children                = "children";
            public const string city                    = "city";
            public const string description             = "description";
            public const string country                 = "country";
            public const string homecountry             = "homecountry";
            public const string givenname               = "givenname";
            public const string fullname                = "fullname";
            public const string altfullname             = "altfullname";
            public const string homefax                 = "homefax";
            public const string title                   = "title";
            public const string surname                 = "surname";
            public const string sn                      = "sn";
            public const string localityname            = "localityname";
            public const string location                = "location";
            public const string maildomain              = "maildomain";
            public const string mailsystem              = "mailsystem";
            public const string manager                 = "manager";
            public const string middleinitial           = "middleinitial";
            public const string l                       = "l";
            public const string c                       = "c";
            public const string facsimiletelephonenumber= "facsimiletelephonenumber";
            public const string physicaldeliveryoffice  = "physicaldeliveryoffice";
            public const string telephonenumber         = "telephonenumber";
            public const string st                      = "st";
            public const string street                  = "street";
            public const string postalcode              = "postalcode";
            public const string homephone               = "homephone";
            public const string pagertelephonenumber    = "pagertelephonenumber";
            public const string pager                   = "pager";
            public const string publickey               = "publickey";
            public const string shortname               = "shortname";
            public const string spouse                  = "spouse";
            public const string state                   = "state";
            public const string streetaddress           = "streetaddress";
            public const string homestreetaddress       = "homestreetaddress";
            public const string generationqualifier     = "generationqualifier";
            public const string personaltitle           = "personaltitle";
            public const string usercertificate         = "usercertificate";
            /// <summary>
            /// The ;binary suffix is the LDAP attribute option that requests the certificate in
            /// binary transfer form. It is part of the name string, so splitting on ';' would leave
            /// usercertificate.
            /// </summary>
            public const string usercertificatebinary   = "usercertificate;binary";
            public const string url                     = "url";
            public const string homezip                 = "homezip";
            public const string officestreetaddress     = "officestreetaddress";
            public const string homecity                = "homecity";
            public const string homestate               = "homestate";
            /// <summary>
            /// objectclass is the standard attribute that lists an entry's classes, which a filter
            /// such as (objectclass=person) tests.
            /// </summary>
            public const string objectclass             = "objectclass";
            public const string listName                = "listName";
            public const string listDescription         = "listDescription";
            public const string member                  = "member";
            public const string listOwner               = "listOwner";
            public const string dominoLocalAdmin        = "dominoLocalAdmin";
            public const string uid                     = "uid";
        }

        // Attribut Names for Mozilla Thunderbird Client (LdapExport)
        public static class ThunderbirdAttribute
        {
            public const string mobile                  = "mobile";
            public const string o                       = "o";
            /// <summary>
            /// custom1 to custom4 and the mozilla-prefixed names are client-specific attributes
            /// rather than standard schema names, so a directory that does not define them has no
            /// values to return for them.
            /// </summary>
            public const string custom1                 = "custom1";
            public const string custom2                 = "custom2";
            public const string custom3                 = "custom3";
            public const string custom4                 = "custom4";
            public const string ou                      = "ou";
            public const string cn                      = "cn";
            public const string facsimiletelephonenumber= "facsimiletelephonenumber";
            public const string givenName               = "givenName";
            public const string mozillaHomeStreet       = "mozillaHomeStreet";
            public const string mozillaHomeStreet2      = "mozillaHomeStreet2";
            public const string mozillaHomeLocalityName = "mozillaHomeLocalityName";
            public const string mozillaHomeCountryName  = "mozillaHomeCountryName";
            public const string homePhone               = "homePhone";
            public const string mozillaHomeState        = "mozillaHomeState";
            public const string mozillaHomePostalCode   = "mozillaHomePostalCode";
            public const string title                   = "title";
            public const string sn                      = "sn";
            public const string mozillaNickname         = "mozillaNickname";
            public const string description             = "description";
            public const string pager                   = "pager";
            public const string mail                    = "mail";
            public const string mozillaSecondEmail      = "mozillaSecondEmail";
            public const string mozillaWorkUrl          = "mozillaWorkUrl";
            public const string mozillaHomeUrl          = "mozillaHomeUrl";
            public const string street                  = "street";
            public const string mozillaWorkStreet2      = "mozillaWorkStreet2";
            public const string l                       = "l";
            public const string c                       = "c";
            public const string telephoneNumber         = "telephoneNumber";
            public const string st                      = "st";
            public const string postalCode              = "postalCode";
            public const string nsAIMid                 = "nsAIMid";
        }

        // Attribut Names for Enterprise Outlook (R5 and above)
        public static class OutlookAttribute
        {
            /// <summary>
            /// Member names here differ from their values, so always use the value: Surname reads
            /// sn, Street reads streetAddress, Country reads co, Department reads ou, OfficeName
            /// reads physicalDeliveryOfficeName and Mail2 reads otherMailbox.
            /// </summary>
            public const string givenName                   = "givenName";
            public const string Surname                     = "sn";
            public const string Initials                    = "initials";
            public const string Street                      = "streetAddress";
            public const string l                           = "l";
            public const string PostalCode                  = "postalCode";
            public const string Country                     = "co";
            public const string State                       = "st";
            public const string Mail                        = "mail";
            public const string Title                       = "title";
            public const string Company                     = "company";
            public const string Department                  = "ou";
            public const string OfficeName                  = "physicalDeliveryOfficeName";
            public const string Mail2                       = "otherMailbox";
            public const string FacsimileTelephoneNumber    = "facsimileTelephoneNumber";
            public const string HomePhone                   = "homephone";
            public const string Pager                       = "pager";
            public const string Mobile                      = "mobile";
            public const string TelephoneNumber             = "telephoneNumber";
            /// <summary>
            /// TelephoneNumber2 and TelephoneAssistent are hyphenated strings. notice maps to info,
            /// displayName to lower-case displayname, and Assistent to secretary.
            /// </summary>
            public const string TelephoneNumber2            = "Telephone-Office2";
            public const string notice                      = "info";
            public const string displayName                 = "displayname";
            public const string Assistent                   = "secretary";
            public const string TelephoneAssistent          = "Telephone-Assistant";
        }

        // Attribute Names for Open Scape 4000 Assistant
        public static class OpenScapeAttribute
        {
            /// <summary>
            /// As in OutlookAttribute, names differ from values. State and Country use the long
            /// schema names stateOrProvinceName and countryName rather than the st and c used by
            /// other classes, and PhoneNumberCompany reads telephoneNumberCompanyMain.
            /// </summary>
            public const string Title                       = "title";
            public const string GivenName                   = "givenName";
            public const string Surname                     = "sn";
            public const string TelephoneNumber             = "telephoneNumber";
            public const string OtherTelephone              = "otherTelephone";
            public const string HomePhone                   = "homePhone";
            public const string Mobile                      = "mobile";
            public const string Company                     = "company";
            public const string PhoneNumberCompany          = "telephoneNumberCompanyMain";
            public const string PostalAddress               = "postalAddress";
            public const string State                       = "stateOrProvinceName";
            public const string Country                     = "countryName";
            public const string PostalCode                  = "postalCode";
            public const string EMail                       = "mail";
            public const string Pager                       = "pager";
            public const string FacsimileTelephoneNumber    = "facsimileTelephoneNumber";
        }
    }
}
