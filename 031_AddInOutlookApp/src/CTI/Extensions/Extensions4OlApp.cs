/*
 * Finds the item the user is working with. For the Explorer source it takes the first item of the
 * active explorer's selection; for any other source it takes the active inspector's current item.
 * It returns false with a null item when no window or selection exists, or when any exception
 * occurs. The explorer, selection and inspector are passed to the release helper, and the returned
 * item is not among them.
 */
using CALBEREL.AddIn.Common;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.CTI.Extensions
{
  internal static class Extensions4OlApp
  {
    public static bool Try_Get_Selected_Item(this Outlook._Application a_olApplication, GetAddressEntriesRequestSource a_requestSource, out object a_item)
    {
      a_item = null;
      bool sel_Item_Found = false;

      Outlook.Explorer  explorer  = null;
      Outlook.Selection selection = null;
      Outlook.Inspector inspector = null;

      try
      {
        if (a_requestSource == GetAddressEntriesRequestSource.Explorer)
        {
          explorer = a_olApplication.ActiveExplorer();
          if (explorer == null) return sel_Item_Found;

          selection = explorer.Selection;
          if (selection == null) return sel_Item_Found;

          if (selection.Count == 0) return sel_Item_Found;

          // Outlook collections are 1-based, so index 1 is the first selected item.
          a_item           = selection[1];
          sel_Item_Found = true;

          return sel_Item_Found;
        }

        inspector = a_olApplication.ActiveInspector();
        if (inspector == null) return sel_Item_Found;

        a_item           = inspector.CurrentItem;
        sel_Item_Found = true;

        return sel_Item_Found;
      }
      catch
      {
        sel_Item_Found = false;
        a_item           = null;
        return sel_Item_Found;
      }
      finally
      {
        ReleaseComObjectSafe.Execute(explorer, selection, inspector);
      }
    }
  }
}
