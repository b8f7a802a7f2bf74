/*
 * Asks the add-in named 'AddInOutlookUMApp.AddinModule', through MediateBetweenAddIns, for the
 * contacts it resolved for one mail item, then converts them into CTI contacts. The constructor
 * creates the mediator once and forwards its debug and error messages through this class's events,
 * so handlers attached here receive them too.
 */
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddinOutlookApp.CTI.CreateContacts
{
  internal class CreateContactsFromUMAddIn
  {
    public const string LogPrefix = "AddinOutlookApp.CTI.CreateContactsFromUMAddIn";
    readonly MediateBetweenAddIns m_mediate;

    // Actions: Provide log messages. Can be connected with the central log system.
    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    //-------------------------------------------------------------------------
    public CreateContactsFromUMAddIn()
    {
      m_mediate = new MediateBetweenAddIns();
      m_mediate.Out_Log_Debug += x => Out_Log_Debug?.Invoke(x);
      m_mediate.Out_Log_Error += x => Out_Log_Error?.Invoke(x);
    }

    //-------------------------------------------------------------------------
    public void In_Execute(string a_mailItemsEntryId, Action<List<ContactCTI>> out_contacts)
    {
      COMAddIns olAddIns = null;
      try
      {
        // No mail... w/o UM-Addin there are no contacts...
        if (string.IsNullOrEmpty(a_mailItemsEntryId)) return;
        olAddIns = AddinModule.CurrentInstance.OutlookApp.COMAddIns;

        var umResolvedContacts = new List<ResolvedUMContact>();
        bool addInFound = false;
        // The mediator gets the COM add-in list, the add-in and method names and the entry id. Its
        // found callback sets addInFound, and its result callback appends to umResolvedContacts.
        m_mediate.In_Execute<IEnumerable<ResolvedUMContact>>(olAddIns, "AddInOutlookUMApp.AddinModule", "Get_Resolved_ContactData_From_OL_Form",
          new object[] { a_mailItemsEntryId }, found => { addInFound = found; }, umResolvedContacts.AddRange);
        // A missing add-in or an empty result ends here without calling out_contacts.
        if (!addInFound || umResolvedContacts.Count == 0) return;

        var ctiContacts = new List<ContactCTI>();
        // Null entries are skipped. Each remaining entry maps five phone numbers, company, first
        // name and name, and the name becomes the generic caller text when No_Name_Or_Company
        // returns true.
        umResolvedContacts.FindAll(umCnt => umCnt != null).ForEach(umCnt =>
        {
          ctiContacts.Add(new ContactCTI
          {
            CNO1 = umCnt.CNO1_Dienst,
            CNO2 = umCnt.CNO2_Privat,
            CNO3 = umCnt.CNO3_Mobil,
            CNO4 = umCnt.CNO4_Weitere1,
            CNO5 = umCnt.CNO5_Weitere2,
            COMPANY = umCnt.Company,
            FIRSTNAME = umCnt.FirstName,
            NAME = umCnt.No_Name_Or_Company() ? ResX.Rbn_Menu_Dial_MenuItem_Anrufer : umCnt.Name,
          });
        });

        out_contacts(ctiContacts);
      }
      catch (Exception ex)
      {
        Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, ex));
        // Unlike the subject-based path, errors here are logged and then rethrown, and the finally
        // block still releases the add-in collection.
        throw;
      }
      finally
      {
        ReleaseComObjectSafe.Execute(olAddIns);
      }
    }
  }
}
