/*
 * Opens an Outlook contact in its own inspector window, using the contact identifiers carried in a
 * dashboard action string. Execute parses the string into an entry id and an optional store id,
 * creates an Outlook.Application COM object, and passes its MAPI namespace to a chain of lookups.
 * The lookups try the entry id alone, then the entry id with the given store id, then the store
 * ids of the public folders root and the default contacts folder, and stop at the first hit. COM
 * objects obtained along the way are released in finally blocks, and failures after parsing are
 * logged, not thrown.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.Threading;
using CALBEREL.Atlas;


using Microsoft.Office.Interop.Outlook;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Dashboard.Actions.Outlook
{
  using static CALBEREL.Dashboard.Log;
  public class ActionExecutorShowContact : IDashboardActionExecutor
  {    
    public string ApplicationID
    {
      get
      {
        // This value is also passed to ActionString.Parse in Execute.
        return "MSOUTLOOK";
      }
    }

    public string ActionID
    {
      get
      {
        return "OpenContact";
      }
    }


    public void Execute(string actionString)
    {
      // The data argument is never read by the two-argument overload, so passing an empty string
      // changes nothing.
      this.Execute(actionString, string.Empty);
    }

    public void Execute(string actionString, string data)
    {
      // Declares DbNativeId at position 1 as required and DbParentId at position 2 as optional,
      // with "_" as the separator, so the entry id comes first and the store id second.
      ATOperationResult<ActionString> parseActionStringResult = ActionString.Parse(actionString,
                                                                                    new List<DbAttributeInfo>
                                                                                    {
                                                                                      new DbAttributeInfo(DbAttribute.DbNativeId, 1, true),
                                                                                      new DbAttributeInfo(DbAttribute.DbParentId, 2, false)
                                                                                    },
                                                                                    "_",
                                                                                    this.ApplicationID);

      // A parse failure is both logged and thrown, whereas every later failure in this method is
      // only logged.
      if (parseActionStringResult.Failed)
      {
        Common.ERROR(parseActionStringResult.GetConcatenatedMessages(), (IEnumerable<object>) null);
        throw new ArgumentException(parseActionStringResult.GetConcatenatedMessages());
      }

      // These are declared before the try so the finally block can hand all four to
      // ComServices.ReleaseComObject, including any still null because an earlier step failed.
      dynamic oOutlook = null;
      dynamic oMAPI = null;
      dynamic oContact = null;
      dynamic oContactInspector = null;

      try
      {
        #region Open dynamically selected class objects

        oOutlook = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));

        oMAPI = oOutlook.GetNamespace("MAPI");

        var entryId = parseActionStringResult.Data.DbNativeId;
        // The store id is optional in the parse rules, so it may be absent here.
        var storeId = parseActionStringResult.Data.DbParentId;

        #endregion

        // When no lookup succeeds, nothing is shown and nothing is logged.
        if (TryGetContactItem(oMAPI, entryId, storeId, out oContact))
        {
          oContactInspector = oContact.GetInspector;
          // Display(false) opens the window non-modally, and Activate then brings it to the front.
          oContactInspector.Display(false);
          oContactInspector.Activate();
        }
        else
        {
          // Contact was not found
        };
      }
      catch (System.Exception ex)
      {
        // The exception is swallowed after logging, so the caller cannot tell that the contact was
        // not opened.
        Common.ERROR(ex, (IEnumerable<object>) null);
      }
      finally
      {
        // Objects are released innermost first: the inspector, then the contact, the namespace and
        // the application.
        ComServices.ReleaseComObject(oContactInspector, oContact, oMAPI, oOutlook);
      }
    }


    private bool TryGetContactItem(dynamic oNameSpace, string entryId, string storeId, out dynamic oContactItem)
    {
      #region 1st try: Access using only the entry id

      try
      {
        // Type.Missing leaves out the store id argument. The ContactItem cast turns an item of
        // another type into null, so the code falls through to the next attempt.
        oContactItem = oNameSpace.GetItemFromID(entryId, Type.Missing) as ContactItem;

        if (oContactItem != null)
        {
          return true;
        }
      }
      catch { }

      #endregion

      #region 2nd try: Access using the entry id and the store id

      try
      {
        oContactItem = oNameSpace.GetItemFromID(entryId, storeId) as ContactItem;

        if (oContactItem != null)
        {
          return true;
        }
      }
      catch { }

      #endregion

      #region 3rd try: Access by manually iterating the folders of the outlook namespace

      // This last tier ignores the store id from the action string and uses store ids of default
      // folders instead.
      if (TryGetContactItemAdvanced(oNameSpace, entryId, out oContactItem))
      {
        return true;
      }

      #endregion

      return false;
    }



    private static bool TryGetContactItemAdvanced(dynamic a_mapiNamespace, string a_originalEntryId, out dynamic a_contactItem)
    {
      #region 3rd try: Access by manually iterating the outlook named folders

      // Public folders are tried before the local contacts folder, and the first hit wins.
      if (TryGetContactItemByFolder(OlDefaultFolders.olPublicFoldersAllPublicFolders, a_mapiNamespace, a_originalEntryId, out a_contactItem))
      {
        return true;
      }

      // Contacts directory
      if (TryGetContactItemByFolder(OlDefaultFolders.olFolderContacts, a_mapiNamespace, a_originalEntryId, out a_contactItem))
      {
        return true;
      }

      #endregion

      a_contactItem = null;

      return false;
    }



    /// <summary>
    /// Method to get a contact by its entry id and the store id of the given default folder.
    /// </summary>
    /// <param name="a_defaultFolder">The default folder whose store is used for the lookup.</param>
    /// <param name="a_mapiNamespace">The outlookns object which instantiate the call, needed to call outlook object methods.</param>
    /// <param name="a_entryId">The unique entry id (inside store) of the original contact.</param>
    /// <param name="a_contactItem">The result contact which matched the given conditions.</param>
    /// <returns>True if a contact has been found, false if not.</returns>
    private static bool TryGetContactItemByFolder(OlDefaultFolders a_defaultFolder, dynamic a_mapiNamespace, string a_entryId, out dynamic a_contactItem)
    {
      dynamic folder = null;
      a_contactItem = null;
      Boolean result = false;

      try
      {
        #region Try to get the folder

        // If the default folder cannot be reached, the outer catch makes the method return false.
        folder = a_mapiNamespace.GetDefaultFolder(a_defaultFolder);

        if (folder != null)
        {

          var storeId = folder.StoreID; // storeId of default folder is the same like the requested contact

          try
          {
            // Try to get contact by entry id and store id
            a_contactItem = a_mapiNamespace.GetItemFromID(a_entryId, storeId);
          }
          catch
          {
            // No exception handling
            a_contactItem = null;
          }

          if (a_contactItem != null)
          {
            result = true;
          }
        }

        #endregion
      }
      catch
      {
        // No exception handling needed
      }

      finally
      {
        // Memory Management
        ComServices.ReleaseComObject(folder);
      }

      return result;
    }

    /// <summary>
    /// This three-argument overload always throws, so callers must use one of the Execute overloads
    /// without a timeout.
    /// </summary>
    public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds) => throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
  }
}
