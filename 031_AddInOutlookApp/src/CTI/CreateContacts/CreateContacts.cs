/*
 * Builds the ContactCTI list for one request by running three producers in a fixed order: the
 * Outlook object model (address entries plus an optional contact item), then
 * CreateContactsFromUMAddIn keyed by the mail item's entry id, then CreateContactsFromSubject
 * keyed by the request source. Each producer hands back its results through a callback that
 * appends to one shared list, so the list order follows the call order.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts.ControlCTI;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.CTI.CreateContacts
{
  internal class CreateContacts
  {
    #region Events
    public event Action<string> Out_Log_Error;

    public event Action<string> Out_Log_Debug;
    #endregion

    #region Ctors and Dtor
    public CreateContacts()
    {
      m_create_From_UMAddIn           = new CreateContactsFromUMAddIn();
      // Events are forwarded through a null-conditional invoke, so a child can log even when
      // nothing is subscribed here.
      m_create_From_UMAddIn.Out_Log_Debug += delegate(string x) { Out_Log_Debug?.Invoke(x); };
      m_create_From_UMAddIn.Out_Log_Error += delegate(string x) { Out_Log_Error?.Invoke(x); };

      m_create_From_Subject           = new CreateContactsFromSubject();
      m_create_From_Subject.Out_Log_Error += delegate(string x) { Out_Log_Error?.Invoke(x); };

      m_create_From_OlObjectModel = new CreateContactsFromOlObjectModel();
    }
    #endregion

    #region Public methods
    public List<ContactCTI> Execute(GetAddressEntriesRequestSource a_requestSource, List<Outlook.AddressEntry> a_addressEntries, Outlook.ContactItem a_olContactItem, string a_mailItemsEntryId)
    {
      var contacts = new List<ContactCTI>();

      try
      {
        // The method groups AddRange and Add act as the output callbacks, so each producer appends
        // directly to the shared list.
        m_create_From_OlObjectModel.In_Execute(a_addressEntries, a_olContactItem, contacts.AddRange);
        m_create_From_UMAddIn          .In_Execute(a_mailItemsEntryId, contacts.AddRange);
        m_create_From_Subject          .In_Execute(a_requestSource, contacts.Add);
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke($"CreateContacts.Execute - Exception: {ex}");
        // Rethrows after logging, so the caller never gets a partial list; the contacts collected
        // before the failure are dropped.
        throw;
      }

      return contacts;
    }
    #endregion

    #region data members
    private readonly CreateContactsFromOlObjectModel m_create_From_OlObjectModel;
    private readonly CreateContactsFromUMAddIn       m_create_From_UMAddIn;
    private readonly CreateContactsFromSubject       m_create_From_Subject;
    #endregion
  }
}
