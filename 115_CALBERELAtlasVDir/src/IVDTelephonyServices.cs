namespace CALBEREL.Atlas.VDir
{
    using System;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Config;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using CALBEREL.Atlas.VDir.Mapping;
    using CALBEREL.Atlas.VDir.Security;
    using CALBEREL.Atlas.VDir.Adapter;
    using System.DirectoryServices.Protocols;

    /// <summary>
    /// An interface encapuslating services provided by telephony for vdir.
    /// </summary>
    internal interface IVDTelephonyServices
    {
        /// <summary>
        /// Converts a phone number to another phone number in the specified format and dial param guid.
        /// </summary>
        /// <param name="a_format">Format of the phone number.</param>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2Any(VDPhoneNumberFormat a_format, ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Formats a phone number so it can be used for search in the database, i.e. compared with values in the table.
        /// Depending on the number and the DialParam, the number is formatted in INTERNATIONAL, NATIONAL or SHORTEST format.
        /// </summary>
        /// <param name="a_dialParamGuid">DialParam to use.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Formatted phone number.</returns>
        string FormatForPhonenumberSearch(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Converts a phone number to internationalflat format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2InternationalFlat(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Converts a phone number to international format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2International(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Converts a phone number to national format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <param name="a_internationalNumbersAsInternationalFlat">If set to <see langword="true"/>, all international phone numbers are converted to internationalFlat, all other numbers are converted to national format.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2National(ATGuid a_dialParamGuid, string a_number, bool a_internationalNumbersAsInternationalFlat);

        /// <summary>
        /// Converts a phone number to shortest format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <param name="a_internationalNumbersAsInternationalFlat">If set to <see langword="true"/>, all international phone numbers are converted to internationalFlat, all other numbers are converted to national format.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2Shortest(ATGuid a_dialParamGuid, string a_number, bool a_internationalNumbersAsInternationalFlat);

        /// <summary>
        /// Converts a phone number to its hashcode representation of shortest format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2Hashcode(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Converts a phone number to its reverted hashcode representation of shortest format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2HashcodeReverted(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Converts a phone number to a dialable format using the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <param name="a_number">Phone number to convert.</param>
        /// <returns>Converted phone number.</returns>
        string Cno2Dialable(ATGuid a_dialParamGuid, string a_number);

        /// <summary>
        /// Gets a dial param object for the specified dial param guid.
        /// </summary>
        /// <param name="a_dialParamGuid">Dial param guid.</param>
        /// <returns>Returns the specified dial param object.</returns>
        ATTDialParamObjectSerial GetDialParam(ATGuid a_dialParamGuid);

        /// <summary>
        /// Gets a dial param guid for the specified user object.
        /// </summary>
        /// <param name="a_userGuid">User Guid.</param>
        /// <returns>Returns the dial param guid to use for the specified user.</returns>
        ATGuid GetDialParamGuidByUser(ATGuid a_userGuid);

        /// <summary>
        /// Gets a default dial param guid.
        /// </summary>
        /// <returns>Returns the default dial param guid.</returns>
        ATGuid GetDefaultDialParamGuid();
    }
}
