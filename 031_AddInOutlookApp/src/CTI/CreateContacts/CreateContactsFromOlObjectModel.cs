/*
 * Turns Outlook COM objects into ContactCTI records. In_Execute resolves each address entry to a
 * contact item, an Exchange user or a bare SMTP entry, in that order, and then appends a record
 * for the optional contact item, delivering the whole list through one callback. Values go through
 * the Get_Value_Save helpers, which turn null, missing or error-looking values into empty strings.
 * Fields the object model does not expose are read in one batch through
 * PropertyAccessor.GetProperties. Every COM object obtained here is passed to
 * ReleaseComObjectSafe.Execute in a finally block, and so are the inputs.
 */
using System;
using System.Collections.Generic;
using CALBEREL.AddIn.Common;
using CALBEREL.Component.contracts.ControlCTI;
using Outlook = Microsoft.Office.Interop.Outlook;
using AddinOutlookApp.CTI.Extensions;

namespace AddinOutlookApp.CTI.CreateContacts
{
  internal class CreateContactsFromOlObjectModel
  {
    #region Events
    public event Action<string> Out_Log_Error;
    #endregion

    #region Public methods
    /// <summary>
    /// The callback runs only after every entry has been converted. If any conversion throws, the
    /// callback is never called, and the error is logged and rethrown. A null or empty entry list
    /// still lets the contact item be processed.
    /// </summary>
    public void In_Execute(List<Outlook.AddressEntry> a_addressEntries, Outlook.ContactItem a_olContactItem, Action<List<ContactCTI>> out_contacts)
    {
      List<ContactCTI> contacts;
      try
      {
        contacts = new List<ContactCTI>();

        if (a_addressEntries != null && a_addressEntries.Count>0)
        {
          a_addressEntries.ForEach(delegate(Outlook.AddressEntry olAdrEntry)
          {
            // Null entries in the list are skipped rather than treated as an error.
            if (olAdrEntry == null) return;

            ContactCTI contactCTI = Create_ContactCTI_From_OLAddressEntry(olAdrEntry);
            // A null result means an unresolved entry that is not SMTP, and it adds nothing.
            if (contactCTI == null)                                                   return;

            contacts.Add(contactCTI);
          });
        }
        
        // The contact item's record always comes after all address-entry records.
        if (a_olContactItem != null)
          contacts.Add(Create_ContactCTI_From_OLContact(a_olContactItem));

        out_contacts(contacts);
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke($"CreateContactsFromOlObjectModel.In_Execute - Exception: {ex}");
        throw;
      }
      finally
      {
        // Runs on success and on failure alike, handing the caller's entries and contact item to
        // the release helper.
        ReleaseComObjectSafe.Execute(a_addressEntries, a_olContactItem);
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Resolution order matters: a linked contact item wins over an Exchange user, and only an
    /// entry that is neither falls back to the bare-address path.
    /// </summary>
    private ContactCTI Create_ContactCTI_From_OLAddressEntry(Outlook.AddressEntry a_olAddressEntry)
    {
      Outlook.ContactItem   contact    = null;
      Outlook.ExchangeUser  exchUser   = null;

      try
      {
        //-------------------------
        // Try to get Contact
        //-------------------------
        contact = a_olAddressEntry.GetContact();

        // Returning from inside try still runs the finally block, so the contact is released after
        // it has been converted.
        if (contact != null)
          return Create_ContactCTI_From_OLContact(contact);

        //-------------------------
        // Try to get ExchUser
        //-------------------------
        exchUser = a_olAddressEntry.GetExchangeUser();
        if (exchUser != null)
          return Create_ContactCTI_From_OLExchangeUser(exchUser);

        //-------------------------
        // Create context from unknown address entry
        //-------------------------
        return Create_ContactCTI_From_Unresolved_OLAddressEntry(a_olAddressEntry);
      }
      finally
      {
        // One or both of these may be null. The helper receives whichever were actually obtained.
        ReleaseComObjectSafe.Execute(contact, exchUser);
      }
    }

    /// <summary>
    /// Copies contact item fields into a ContactCTI. The suffix 1 is taken from business fields and
    /// 2 from home fields, and empty or null strings become empty strings.
    /// </summary>
    private ContactCTI Create_ContactCTI_From_OLContact(Outlook.ContactItem a_olContactItem)
    {
      var contactCTI = new ContactCTI();

      contactCTI.ACCOUNT       = Get_Value_Save(a_olContactItem.Account);

      // Any birthday year above 4500 counts as no birthday and gives an empty BIRTHDATE. Otherwise
      // the short date string for the current culture is used.
      contactCTI.BIRTHDATE     = a_olContactItem.Birthday.Year > 4500 ? string.Empty : Get_Value_Save(a_olContactItem.Birthday.ToShortDateString());

      contactCTI.CITY1         = Get_Value_Save(a_olContactItem.BusinessAddressCity);
      contactCTI.CITY2         = Get_Value_Save(a_olContactItem.HomeAddressCity);
      contactCTI.CNO1          = Get_Value_Save(a_olContactItem.BusinessTelephoneNumber);
      contactCTI.CNO2          = Get_Value_Save(a_olContactItem.HomeTelephoneNumber);
      contactCTI.CNO3          = Get_Value_Save(a_olContactItem.MobileTelephoneNumber);
      contactCTI.CNO4          = Get_Value_Save(a_olContactItem.CallbackTelephoneNumber);
      contactCTI.CNO5          = Get_Value_Save(a_olContactItem.CarTelephoneNumber);
      contactCTI.CNO6          = Get_Value_Save(a_olContactItem.AssistantTelephoneNumber);
      contactCTI.CNO7          = Get_Value_Save(a_olContactItem.Business2TelephoneNumber);
      contactCTI.CNO8          = Get_Value_Save(a_olContactItem.CompanyMainTelephoneNumber);
      contactCTI.CNO9          = Get_Value_Save(a_olContactItem.Home2TelephoneNumber);
      contactCTI.CNO11         = Get_Value_Save(a_olContactItem.ISDNNumber);
      contactCTI.CNO12         = Get_Value_Save(a_olContactItem.OtherTelephoneNumber);
      contactCTI.CNO13         = Get_Value_Save(a_olContactItem.PrimaryTelephoneNumber);
      contactCTI.CNO14         = Get_Value_Save(a_olContactItem.RadioTelephoneNumber);
      contactCTI.CNO15         = Get_Value_Save(a_olContactItem.TTYTDDTelephoneNumber);
      contactCTI.CNO16         = Get_Value_Save(a_olContactItem.PagerNumber);
      contactCTI.CNO17         = Get_Value_Save(a_olContactItem.TelexNumber);

      contactCTI.COMPANY       = Get_Value_Save(a_olContactItem.CompanyName);

      contactCTI.COUNTRY1      = Get_Value_Save(a_olContactItem.BusinessAddressCountry);
      contactCTI.COUNTRY2      = Get_Value_Save(a_olContactItem.HomeAddressCountry);

      contactCTI.CUSTOMERNO    = Get_Value_Save(a_olContactItem.CustomerID);

      contactCTI.DEPARTMENT    = Get_Value_Save(a_olContactItem.Department);

      // Keeps an address only when its type is SMTP or blank. For example, an address with type
      // "EX" becomes empty.
      contactCTI.EMAIL1        = Get_EMail_Save(a_olContactItem.Email1Address, a_olContactItem.Email1AddressType);
      contactCTI.EMAIL2        = Get_EMail_Save(a_olContactItem.Email2Address, a_olContactItem.Email2AddressType);
      contactCTI.EMAIL3        = Get_EMail_Save(a_olContactItem.Email3Address, a_olContactItem.Email3AddressType);

      contactCTI.FAX1          = Get_Value_Save(a_olContactItem.BusinessFaxNumber);
      contactCTI.FAX2          = Get_Value_Save(a_olContactItem.HomeFaxNumber);

      contactCTI.FIRSTNAME     = Get_Value_Save(a_olContactItem.FirstName);

      contactCTI.NAME          = Get_Value_Save(a_olContactItem.LastName);

      contactCTI.NOTE          = Get_Value_Save(a_olContactItem.Body);

      contactCTI.POSITION      = Get_Value_Save(a_olContactItem.JobTitle);

      contactCTI.SALUTATION    = Get_Value_Save(a_olContactItem.Title);

      contactCTI.STATE1        = Get_Value_Save(a_olContactItem.BusinessAddressState);
      contactCTI.STATE2        = Get_Value_Save(a_olContactItem.HomeAddressState);

      contactCTI.STREET1       = Get_Value_Save(a_olContactItem.BusinessAddressStreet);
      contactCTI.STREET2       = Get_Value_Save(a_olContactItem.HomeAddressStreet);

      contactCTI.USER1         = Get_Value_Save(a_olContactItem.User1);
      contactCTI.USER2         = Get_Value_Save(a_olContactItem.User2);
      contactCTI.USER3         = Get_Value_Save(a_olContactItem.User3);
      contactCTI.USER4         = Get_Value_Save(a_olContactItem.User4);

      contactCTI.WEB           = Get_Value_Save(a_olContactItem.WebPage);

      contactCTI.ZIP1          = Get_Value_Save(a_olContactItem.BusinessAddressPostalCode);
      contactCTI.ZIP2          = Get_Value_Save(a_olContactItem.HomeAddressPostalCode);

      // HANDLING is changed only for contacts with no name and no company and an SMTP first
      // address; all others keep the default value.
      if (a_olContactItem.IsSmtp())
        contactCTI.HANDLING = ContactCTIHandling.EditSmtp;

      System.Collections.Generic.Dictionary<string, string> properties = Get_Available_Properties(a_olContactItem);
      
      // When a property could not be read, its part stays empty, for example
      // "OUTLOOK;FolderID=;StoreID=".
      contactCTI.DATASOURCE = $"OUTLOOK;FolderID={Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x0E090102")};StoreID={Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x0FFB0102")}";

      // EntryID is taken as it comes, without the empty-string normalisation used for the other
      // fields.
      contactCTI.ID            = a_olContactItem.EntryID;

      return contactCTI;
    }

    /// <summary>
    /// Reads the two binary properties in one GetProperties call and turns each byte array into a
    /// hex string with BinaryToString. A value that is not a byte array leaves its key out. On an
    /// exception it logs and returns whatever was collected so far, possibly an empty dictionary.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> Get_Available_Properties(Outlook.ContactItem a_contactItem)
    {
      Outlook.PropertyAccessor propAccessor = null;
      
      var resDic = new System.Collections.Generic.Dictionary<string, string>();
      
      try
      {
        var mapiPropTags = new System.Collections.Generic.List<string>
        {
          "http://schemas.microsoft.com/mapi/proptag/0x0E090102", // 0x0E090102 --> PR_PARENT_ENTRYID
          "http://schemas.microsoft.com/mapi/proptag/0x0FFB0102"  // 0x0FFB0102 --> PR_STORE_ENTRYID
        };

        propAccessor     = a_contactItem.PropertyAccessor;
        var values       = propAccessor.GetProperties(mapiPropTags.ToArray()) as object[];

        if (values != null)
        {
          var count = values.Length;

          // The count checks guard against a shorter result array, so indexing past its end cannot
          // throw.
          byte[] pr_ENTRYID = (count > 0) ? values[0] as byte[] : null;
          if (pr_ENTRYID != null)
            resDic.Add(mapiPropTags[0], propAccessor.BinaryToString(pr_ENTRYID));

          byte[] pr_STORE_ENTRYID = (count > 1) ? values[1] as byte[] : null;
          if (pr_STORE_ENTRYID != null)
            resDic.Add(mapiPropTags[1], propAccessor.BinaryToString(pr_STORE_ENTRYID));
        }

        return resDic;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke($"CreateContactsFromOlObjectModel.Get_Available_Properties(ContactItem) - Exception: {ex}");
      }
      finally
      {
        ReleaseComObjectSafe.Execute(propAccessor);
      }

      return resDic;
    }

    /// <summary>
    /// Builds a ContactCTI from an Exchange user. The common fields come from typed properties, and
    /// the home address, fax, extra e-mail, salutation and web fields come from the batch of MAPI
    /// properties.
    /// </summary>
    private ContactCTI Create_ContactCTI_From_OLExchangeUser(Outlook.ExchangeUser a_olExchangeUser)
    {
      var contactCTI = new ContactCTI
      {
        ID = Get_Value_Save(a_olExchangeUser.ID),

        // From ExchUser directly

        CITY1        = Get_Value_Save(a_olExchangeUser.City),
        CNO1         = Get_Value_Save(a_olExchangeUser.BusinessTelephoneNumber),
        CNO3         = Get_Value_Save(a_olExchangeUser.MobileTelephoneNumber),
        COMPANY      = Get_Value_Save(a_olExchangeUser.CompanyName),
        DEPARTMENT   = Get_Value_Save(a_olExchangeUser.Department),
        FIRSTNAME    = Get_Value_Save(a_olExchangeUser.FirstName),
        NAME         = Get_Value_Save(a_olExchangeUser.LastName),
        POSITION     = Get_Value_Save(a_olExchangeUser.JobTitle),
        STATE1       = Get_Value_Save(a_olExchangeUser.StateOrProvince),
        STREET1      = Get_Value_Save(a_olExchangeUser.StreetAddress),
        ZIP1         = Get_Value_Save(a_olExchangeUser.PostalCode)
      };
      
      // From Mapi properties

      System.Collections.Generic.Dictionary<string, string> properties = Get_Available_Properties(a_olExchangeUser);
      
      // Each key must match a tag requested in Get_Available_Properties(ExchangeUser). A key that
      // was not read gives an empty string.
      contactCTI.CITY2        = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A59001F");
      contactCTI.CNO2         = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A09001F");
      contactCTI.COUNTRY1     = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A26001F");
      contactCTI.COUNTRY2     = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A5A001F");
      contactCTI.EMAIL1       = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
      contactCTI.EMAIL2       = Get_Value_Save(properties, "urn:schemas:contacts:email2");
      contactCTI.EMAIL3       = Get_Value_Save(properties, "urn:schemas:contacts:email3");
      contactCTI.FAX1         = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A23001F");
      contactCTI.FAX2         = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A24001F");
      contactCTI.SALUTATION   = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A45001F");
      contactCTI.STATE2       = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A5C001F");
      contactCTI.STREET2      = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A5D001F");
      contactCTI.WEB          = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A51001F");
      contactCTI.ZIP2         = Get_Value_Save(properties, "http://schemas.microsoft.com/mapi/proptag/0x3A5B001F");

      // If the global address list cannot be read, this becomes "MAPI2;FolderID=".
      contactCTI.DATASOURCE   = $"MAPI2;FolderID={Get_ExchangeUsers_FolderID()}";

      return contactCTI;
    }

    /// <summary>
    /// Gets the global address list's ID from the add-in's current Outlook session. Any failure is
    /// logged and yields an empty string instead of an exception.
    /// </summary>
    private string Get_ExchangeUsers_FolderID()
    {
      Outlook.NameSpace    ns          = null;
      Outlook.AddressList  gal         = null;
      string               folder_ID   = string.Empty;

      try
      {
        ns          = AddinModule.CurrentInstance.OutlookApp.Session;
        gal         = ns.GetGlobalAddressList();
        folder_ID   = gal.ID; // ID of ContactFolder
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke($"CreateContactsFromOlObjectModel.Get_ExchangeUsers_FolderID - Exception: {ex}");
      }
      finally
      {
        ReleaseComObjectSafe.Execute(ns, gal);
      }

      return folder_ID;
    }

    /// <summary>
    /// Only SMTP-type entries give a record, and that record carries only EMAIL1. Every other entry
    /// type returns null, which In_Execute skips.
    /// </summary>
    private ContactCTI Create_ContactCTI_From_Unresolved_OLAddressEntry(Outlook.AddressEntry a_olAddressEntry)
    {
      if (a_olAddressEntry.AddressEntryUserType != Outlook.OlAddressEntryUserType.olSmtpAddressEntry)
        return null;

      var contactCTI = new ContactCTI {EMAIL1 = a_olAddressEntry.Address};

      if (a_olAddressEntry.IsSmtp())
        contactCTI.HANDLING = ContactCTIHandling.EditSmtp;
      
      return contactCTI;
    }

    /// <summary>
    /// Maps null to an empty string, so ContactCTI fields are never null through this path.
    /// </summary>
    private string Get_Value_Save(string a_value)
    {
      if (! string.IsNullOrEmpty(a_value))
        return a_value;

      return string.Empty;
    }

    /// <summary>
    /// An empty address always gives an empty string. An untyped address is kept. A typed address
    /// survives only when its type is "smtp" in any letter case.
    /// </summary>
    private string Get_EMail_Save(string a_eMail, string a_eMailType)
    {
      if (string.IsNullOrEmpty(a_eMail))
        return string.Empty;

      if (string.IsNullOrEmpty(a_eMailType))
        return a_eMail;

      if ((String.Compare(a_eMailType, "smtp", StringComparison.InvariantCultureIgnoreCase) != 0))
        return string.Empty;
      else
        return a_eMail;
    }

    /// <summary>
    /// Requests all fifteen tags in one GetProperties call and stores each result as text, with
    /// null turned into an empty string. On an exception it logs and returns the entries added
    /// before the failure.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> Get_Available_Properties(Outlook.ExchangeUser a_olExchangeUser)
    {
      Outlook.PropertyAccessor propAccessor = null;

      var resDic = new System.Collections.Generic.Dictionary<string, string>();

      try
      {
        var mapiPropTags = new System.Collections.Generic.List<string>
        {
          "http://schemas.microsoft.com/mapi/proptag/0x3A59001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A09001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A26001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A5A001F",
          "http://schemas.microsoft.com/mapi/proptag/0x39FE001E",
          "urn:schemas:contacts:email2",
          "urn:schemas:contacts:email3",
          "http://schemas.microsoft.com/mapi/proptag/0x3A23001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A24001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A45001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A5C001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A5D001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A51001F",
          "http://schemas.microsoft.com/mapi/proptag/0x3A5B001F",
          "http://schemas.microsoft.com/mapi/proptag/0x0E090102" // 0x0E090102 --> PR_PARENT_ENTRYID
        };

        propAccessor = a_olExchangeUser.PropertyAccessor;
        
        object[] mapiProps    = propAccessor.GetProperties(mapiPropTags.ToArray()) as object[];

        if (mapiProps != null)
        {
          // Results are paired with tags by position. The loop stops at the shorter of the two
          // lengths, so a short result array leaves the remaining tags absent.
          for (int i = 0; (i< mapiPropTags.Count && i < mapiProps.Length); i++)
          {
            var mapiValue = (mapiProps[i] != null) ? mapiProps[i].ToString() : string.Empty;

            // Add throws on a duplicate key. The tags in the list are distinct, so each is added
            // at most once.
            resDic.Add(mapiPropTags[i], mapiValue);
          }
        }

        return resDic;
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke($"CreateContactsFromOlObjectModel.Get_Available_Properties(ExchangeUser) - Exception: {ex}");
      }
      finally
      {
        ReleaseComObjectSafe.Execute(propAccessor);
      }

      return resDic;
    }

    /// <summary>
    /// Returns an empty string for a key that is not present and for a stored value whose text
    /// starts with "-214". Otherwise it returns the stored text unchanged.
    /// </summary>
    private string Get_Value_Save(System.Collections.Generic.Dictionary<string, string> a_mapiProp2Value, string a_mapiProp)
    {
      if (! a_mapiProp2Value.ContainsKey(a_mapiProp))   return string.Empty;

      if (a_mapiProp2Value[a_mapiProp].StartsWith("-214"))
        return string.Empty;

      return a_mapiProp2Value[a_mapiProp];
    }
    #endregion
  }
}
