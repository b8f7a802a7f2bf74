using System;
using System.ServiceModel;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.User;

#region using Directives


#endregion

namespace CALBEREL.Atlas.ContactList
{
    // NOTE: RS values must not be changed in this enum because it is used to sort the items within the contact list and also to store the user display name settings !!!
    public enum CLSContactDisplayNameType
    {
        /// <summary>
        /// Stored in user settings and used for sorting, so existing numeric values must stay
        /// fixed. New members go at the end.
        /// </summary>
        DefaultDisplayName = 0,
        FirstNameLongLastNameLong,
        FirstNameLongLastnameShort,
        LastNameLongFirstNameShort,
        LastNameLongFirstNameLong,
        LastNameShortFirstNameLong,
        FirstName,
        LastName,
        /// <summary>
        /// Last name and first name both short (named by other client versions); added at the end.
        /// </summary>
        LastNameShortFirstNameShort,
    }

    public enum CLSContactInfoTextType
    {
        TeamDisplayNumber,
        Department,
        Position,
        City,
        Company,
        /// <summary>
        /// The mobile number (PhoneMobil in other client versions); added at the end.
        /// </summary>
        MobileNumber,
        /// <summary>
        /// No info text chosen (hide info; named by other client versions); added at the end. It
        /// shows like TeamDisplayNumber.
        /// </summary>
        None,
    }

    // NOTE: RS values must not be changed in this enum because it is used to store the sort order settings !!!
    public enum CLSContactSortOrder
    {
        /// <summary>
        /// Values are persisted as sort order settings. Reordering members changes what saved
        /// settings mean.
        /// </summary>
        ByName,
        ByNumber,
        ByDepartment,
        ByPosition,
        ByCity,
        ByCompany,
        NoneOrCustom,
        /// <summary>
        /// Orders other client versions name, added at the end: by mobile number
        /// (WorkplaceMobilephone) and by presence, then name (sort_by_presence_or_name_ascending
        /// and _descending; this enum keeps no direction).
        /// </summary>
        ByMobileNumber,
        ByPresence,
    }

    // Use as bit flag !!
    // NOTE: RS values must not be changed in this enum because it is used to store the sort order settings !!!
    [Flags]
    public enum CLSDisplayOptions
    {
        /// <summary>
        /// This is a bit flag. Combine values with OR, and test them with HasFlag or a mask.
        /// Default has no bits set.
        /// </summary>
        Default = 0,
        OneLine = 1,
        /// <summary>
        /// The team is shown at the normal (bigger) width whatever side the panel is docked to
        /// (named by other client versions); the next free bit.
        /// </summary>
        Bigger = 2,
    }
}
