/*
 * Holds the contact values that the menu builders pass between them. ContactDataItem pairs a
 * ContactDataTypes tag with its string value, and later receives the Id of the ribbon button made
 * for it. ContactDataItems groups those items with the owning menu's Id and the source ContactCTI.
 */
using CALBEREL.Component.contracts.ControlCTI;
using System.Collections.Generic;
using System.Linq;

namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    internal class ContactDataItem
    {
        #region Public Constructors

        public ContactDataItem(ContactDataTypes a_type, string a_value)
        {
            ContactDataType = a_type;
            Value = a_value;
            // Starts empty; BuildMenueItemsWithPhoneNumbers writes the button Id here once it
            // creates a button for this item.
            AdxRbnBtnId = string.Empty;
        }

        #endregion

        #region Public Properties

        public ContactDataTypes ContactDataType { get; private set; }

        public string Value { get; private set; }

        public string AdxRbnBtnId { get; set; }

        #endregion
    }

    internal class ContactDataItems
    {
        #region Public Properties

        public List<ContactDataItem> Items { get; private set; }

        public string ID { get; private set; }

        public ContactCTI ContactCti { get; private set; }

        #endregion

        #region Public Constructors

        public ContactDataItems(List<ContactDataItem> a_items, string a_id, ContactCTI a_contactCti)
        {
            Items = a_items;
            ID = a_id;
            ContactCti = a_contactCti;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Counts items that are not eMail and have a non-empty value, and reports whether that
        /// count is zero. For example, a list where only the eMail value is filled gives true, and
        /// one filled CNO3 value gives false.
        /// </summary>
        public bool Has_No_PhoneNumbers()
        {
            int i = Items
                .Count(nmb => nmb.ContactDataType != ContactDataTypes.eMail && !string.IsNullOrEmpty(nmb.Value));
            return i == 0;
        }

        #endregion
    }
}
