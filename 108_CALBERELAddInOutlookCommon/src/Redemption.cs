/*
 * Wraps the Redemption COM library in static helpers that call its objects by late binding. Every
 * Try_ method calls one member by name through Type.InvokeMember. It hands any value it gets to an
 * Action callback and returns a bool for success. Exceptions go to an out_Exception callback and
 * are never rethrown. The class keeps no state of its own: callers create the COM objects with the
 * Create helpers or Try_RDOSession_Create, pass them back in as plain object arguments, and chain
 * calls by feeding one helper's output into the next. For example, a MAPI table goes through
 * Try_MAPITable_Create, then Try_MAPITable_SetItem, then Try_MAPITable_GetTableFilter and
 * Try_MAPITable_TableFilter_SetKind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CALBEREL.AddIn.Outlook.Common
{
  /// <summary>
  /// Groups the Redemption helpers and the constants and enums they pass to COM. Inside each
  /// helper, a value reaches its callback only on the path where the helper also reports success,
  /// except in the few helpers that report success with no value.
  /// </summary>
  public static class Redemption
  {
    /// <summary>
    /// Flag bits for the a_flags argument of Try_MAPIUtils_GetItemFromIDEx.
    /// </summary>
    public static class MAPIUtils_GetItemFromIDEx_Flags
    {
      /// <summary>
      /// Bit 0x01; each constant here is a separate bit, so they can be combined with |, e.g.
      /// MODIFY | BEST_ACCESS gives 0x11.
      /// </summary>
      public const int MODIFY = 0x00000001;

      /// <summary>
      /// Bit 0x10, which does not overlap MODIFY.
      /// </summary>
      public const int BEST_ACCESS = 0x00000010;
    }

    /// <summary>
    /// Creates the COM object registered under RedemptionProgIDs.MAPITable and passes it to
    /// out_rdmpMapiTable.
    /// </summary>
    public static bool Try_MAPITable_Create(Action<object> out_rdmpMapiTable, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // Type.GetTypeFromProgID returns null for an unregistered ProgID, and
        // Activator.CreateInstance then throws on the null type, so a missing registration ends up
        // in out_Exception.
        object tmpRdmpMapiTable = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPITable));
        // Success is set before the callback runs, so if out_rdmpMapiTable itself throws, the
        // exception goes to out_Exception but the method still returns true.
        tmpSuccess = true;
        out_rdmpMapiTable(tmpRdmpMapiTable);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_val to the table's Item property, which the later table helpers then operate on.
    /// </summary>
    public static bool Try_MAPITable_SetItem(object a_rdmpMapiTable, object a_val, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // For COM objects GetType() gives the runtime wrapper type, and InvokeMember with
        // SetProperty dispatches the "Item" assignment by name at run time, so a misspelled or
        // missing member fails only here, as an exception.
        a_rdmpMapiTable.GetType().InvokeMember(
          "Item",
          BindingFlags.SetProperty,
          null,
          a_rdmpMapiTable,
          new object[] { a_val });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the table's "filter" property and hands it to out_filter; a null filter returns false
    /// without calling out_Exeption.
    /// </summary>
    public static bool Try_MAPITable_GetTableFilter(object a_rdmpMapiTable, Action<object> out_filter, Action<System.Exception> out_Exeption)
    {
      try
      {
        object tmpRdmpTableFilter = a_rdmpMapiTable.GetType().InvokeMember(
          "filter",
          BindingFlags.GetProperty,
          null,
          a_rdmpMapiTable,
          new object[] { });
        // The success return sits after the callback inside the try, so an exception thrown by
        // out_filter makes this method return false.
        if (tmpRdmpTableFilter != null)
        {
          out_filter(tmpRdmpTableFilter);
          return true;
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exeption(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Calls Clear on a filter object obtained from Try_MAPITable_GetTableFilter; it returns true
    /// as soon as the call completes.
    /// </summary>
    public static bool Try_MAPITable_TableFilter_Clear(object a_rdmpTableFilter, Action<System.Exception> out_Exception)
    {
      try
      {
        a_rdmpTableFilter.GetType().InvokeMember(
          "Clear",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpTableFilter,
          new object[] { });
        return true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Calls SetKind on the filter with a RestrictionKind value and returns the restriction object
    /// that SetKind produces; its properties can then be set through
    /// Try_RestrictionProperty_Set_Property.
    /// </summary>
    public static bool Try_MAPITable_TableFilter_SetKind(
      object a_rdmpTableFilter,
      RestrictionKind a_kind,
      Action<object> out_restriction,
      Action<System.Exception> out_Exception)
    {
      try
      {
        // The enum value is boxed into the argument array; its numeric value, for example 4 for
        // Res_Property, is what identifies the kind.
        object tmpRdmpRestriction = a_rdmpTableFilter.GetType().InvokeMember(
          "SetKind",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpTableFilter,
          new object[] { a_kind });
        // A null restriction counts as failure without an exception, so callers cannot tell it
        // apart from an error except that out_Exception is not called.
        if (tmpRdmpRestriction != null)
        {
          out_restriction(tmpRdmpRestriction);
          return true;
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Calls FindFirst on the filter with the search direction flag and reports the boolean result
    /// through out_val; the method's own return value only says whether the call and the conversion
    /// worked.
    /// </summary>
    public static bool Try_MAPITable_TableFilter_FindFirst(
      object a_rdmpTableFilter,
      bool a_forward,
      Action<bool> out_val,
      Action<System.Exception> out_Exception)
    {
      try
      {
        object tmpSuccess = a_rdmpTableFilter.GetType().InvokeMember(
          "FindFirst",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpTableFilter,
          new object[] { a_forward });
        // The COM result is turned into text and parsed. "True" or "False" parse in any letter
        // case; a null result or any other text throws, and the exception is reported, so the
        // method returns false and out_val is not called.
        out_val(bool.Parse(tmpSuccess.ToString()));
        return true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Restriction kinds passed to Try_MAPITable_TableFilter_SetKind; the values run without gaps
    /// from 0 to 10.
    /// </summary>
    public enum RestrictionKind
    {
      Res_And = 0x00000000,
      Res_Or = 0x00000001,
      Res_Not = 0x00000002,
      Res_Content = 0x00000003,
      Res_Property = 0x00000004,
      Res_CompareProps = 0x00000005,
      Res_Bitmask = 0x00000006,
      Res_Size = 0x00000007,
      Res_Exist = 0x00000008,
      Res_Subrestriction = 0x00000009,
      Res_Comment = 0x0000000A
    }

    /// <summary>
    /// Comparison operators for restrictions; the values 0 to 6 run in sequence and the last member
    /// jumps to 0x64, which is 100.
    /// </summary>
    public enum PropsRelop
    {
      Relop_Lt = 0X00000000,
      Relop_Le = 0x00000001,
      Relop_Gt = 0x00000002,
      Relop_Ge = 0x00000003,
      Relop_Eq = 0x00000004,
      Relop_Ne = 0x00000005,
      Relop_Re = 0x00000006,
      Relop_Member_Of_Dl = 0x00000064
    }

    /// <summary>
    /// Sort direction for Try_MAPITable_Sort, which turns it into a boolean before the COM call.
    /// </summary>
    public enum Sort
    {
      Ascending = 0x00000000,
      Descending = 0x00000001
    }

    /// <summary>
    /// Sorts the table by one property tag in the direction a_sort gives.
    /// </summary>
    public static bool Try_MAPITable_Sort(
    object a_rdmpMapiTable,
    int a_property,
    Sort a_sort,
    Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // The second argument is a bool, not the enum: Descending (1) becomes true and Ascending
        // (0) becomes false, because (uint)a_sort != 0 is true only for a nonzero value.
        a_rdmpMapiTable.GetType().InvokeMember(
          "Sort",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpMapiTable,
          new object[] { a_property, (uint)a_sort != 0 });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Sets the table's Columns property to the given property tags.
    /// </summary>
    public static bool Try_MAPITable_SetColumns(
      object a_rdmpMapiTable,
      IEnumerable<int> a_columns,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // ToArray materialises the sequence into an int[] before the call, so a lazy IEnumerable
        // is evaluated exactly once here; if it throws while enumerating, that exception goes to
        // out_Exception too.
        a_rdmpMapiTable.GetType().InvokeMember(
          "Columns",
          BindingFlags.SetProperty,
          null,
          a_rdmpMapiTable,
          new object[] { a_columns.ToArray() });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls GoToFirst on the table; this takes no arguments and returns nothing here, so success
    /// means only that the call did not throw.
    /// </summary>
    public static bool Try_MAPITable_GoToFirst(
      object a_rdmpMapiTable,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMapiTable.GetType().InvokeMember(
          "GoToFirst",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpMapiTable,
          new object[] { });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the current row with GetRow and hands it over as an object array.
    /// </summary>
    public static bool Try_MAPITable_GetRow(
      object a_rdmpMapiTable,
      Action<object[]> out_row,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // The as-cast yields null when GetRow returns anything other than object[], including
        // null, and that null is still passed to out_row with a true result.
        object[] tmpRowArray = a_rdmpMapiTable.GetType().InvokeMember(
          "GetRow",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpMapiTable,
          new object[] { }) as object[];
        tmpSuccess = true;
        out_row(tmpRowArray);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads RowCount and reports it as an int.
    /// </summary>
    public static bool Try_MAPITable_GetRowCount(
      object a_rdmpMapiTable,
      Action<int> out_count,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRowCount = a_rdmpMapiTable.GetType().InvokeMember(
          "RowCount",
          BindingFlags.GetProperty,
          null,
          a_rdmpMapiTable,
          new object[] { });
        // A null RowCount is turned into a new exception passed to out_Exception, so callers see
        // an error in this case, unlike most other null results in this class.
        if (tmpRowCount == null)
        {
          out_Exception(new System.Exception("Redemption.TryMAPITabel_GetRowCount a_mapiTable.RowCount returns null"));
          return false;
        }
        int tmpCount = 0;
        // The assignment inside the condition makes the return value track the parse: text such as
        // "12" gives true and out_count(12), while text that is not an int returns false with
        // neither callback called.
        if ((tmpSuccess = int.TryParse(tmpRowCount.ToString(), out tmpCount)))
        {
          out_count(tmpCount);
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Member names accepted by Try_RestrictionProperty_Set_Property for a property restriction
    /// object.
    /// </summary>
    public static class RestrictionProperty_Member
    {
      public const string ulPropTag = "ulPropTag";
      public const string relop = "relop";
      public const string lpProp = "lpProp";
    }

    /// <summary>
    /// Sets one named property (a_member, usually a RestrictionProperty_Member constant) on a
    /// restriction object to a_val.
    /// </summary>
    public static bool Try_RestrictionProperty_Set_Property<T>(
      object a_rdmpRestrictionProperty,
      string a_member,
      T a_val,
      Action<System.Exception> out_Exception)
    {
      try
      {
        // The generic value is boxed into the argument array, so T only affects what COM receives
        // through its runtime type; a null reference value is passed as null.
        a_rdmpRestrictionProperty.GetType().InvokeMember(
          a_member,
          BindingFlags.SetProperty,
          null,
          a_rdmpRestrictionProperty,
          new object[] { a_val });
        return true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Creates the COM object registered under RedemptionProgIDs.SafeMailItem; as with the other
    /// Create helpers, an exception from the callback is reported but the return stays true.
    /// </summary>
    public static bool Try_SafeMailItem_Create(Action<object> out_rdmpSafeMailItem, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpSafeMailItem = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.SafeMailItem));
        tmpSuccess = true;
        out_rdmpSafeMailItem(tmpRdmpSafeMailItem);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_item to the SafeMailItem's Item property; the other SafeMailItem helpers are meant
    /// to be given the wrapper after this assignment.
    /// </summary>
    public static bool Try_SafeMailItem_SetItem(
      object a_rdmpSafeMailItem,
      object a_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Item",
          BindingFlags.SetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_item });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the Recipients collection, which Try_SafeRecipients_Count and Try_SafeRecipients_Item
    /// then work on.
    /// </summary>
    public static bool Try_SafeMailItem_GetRecipients(
      object a_rdmpSafeMailItem,
      Action<object> a_recipients,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRecipients = a_rdmpSafeMailItem.GetType().InvokeMember(
          "Recipients",
          BindingFlags.GetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { });

        // A null collection returns false without calling either callback.
        if (tmpRecipients != null)
        {
          a_recipients(tmpRecipients);
          tmpSuccess = true;
        }

      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes Item as a method with a string index and passes back the item it returns.
    /// </summary>
    public static bool Try_SafeMailItems_GetMessageItem(
      object a_rdmpSafeMailItem,
      string a_index,
      Action<object> out_rdmpMsgItem,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // Item is called with InvokeMethod here, while other helpers set it with SetProperty; the
        // two use different binding flags on the same member name.
        object tmpRdmpMsgItem = a_rdmpSafeMailItem.GetType().InvokeMember(
          "Item",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_index });
        // Returning from inside the try skips the callbacks, so a null item gives false with no
        // exception reported.
        if (tmpRdmpMsgItem == null)
          return false;
        out_rdmpMsgItem(tmpRdmpMsgItem);
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes Add with a type string and passes back the newly created item; a null result returns
    /// false without calling out_Exception.
    /// </summary>
    public static bool Try_SafeMailItems_Add(
      object a_rdmpSafeMailItem,
      string a_type,
      Action<object> out_createdMsgItem,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpMsgItem = a_rdmpSafeMailItem.GetType().InvokeMember(
          "Add",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_type });
        if (tmpMsgItem == null)
          return false;
        out_createdMsgItem(tmpMsgItem);
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Writes null into the Fields entry selected by the fixed tag 276824067.
    /// </summary>
    public static bool Try_SafeMailItem_SetField_PR_ICON_INDEX(
      object a_rdmpSafeMailItem,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // When InvokeMember sets an indexed property, the last argument is the value and the ones
        // before it are the index, so this sets Fields[276824067] = null.
        a_rdmpSafeMailItem.GetType().InvokeMember(
        "Fields",
        BindingFlags.SetProperty,
        null,
        a_rdmpSafeMailItem,
        new object[] { 276824067, null });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Sets Fields[a_mapiProp] to a_val on a SafeMailItem, using the same index-then-value argument
    /// order.
    /// </summary>
    public static bool Try_SafeMailItem_SetFields(
      object a_rdmpSafeMailItem,
      int a_mapiProp,
      object a_val,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // a_mapiProp is the index and a_val, the last element, is the value assigned.
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Fields",
          BindingFlags.SetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_mapiProp, a_val });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Fields[a_mapiProp] and returns its text form; a null field returns false with no
    /// exception reported.
    /// </summary>
    public static bool Try_SafeMailItem_GetFields(
      object a_rdmpSafeMailItem,
      int a_mapiProp,
      Action<string> out_val,
      Action<System.Exception> out_Exception)
    {
      try
      {
        // For a GetProperty call the argument array holds only the index, here the property tag.
        object tmpFields = a_rdmpSafeMailItem.GetType().InvokeMember(
          "Fields",
          BindingFlags.GetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_mapiProp });
        if (tmpFields != null)
        {
          out_val(tmpFields.ToString());
          return true;
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return false;
    }

    /// <summary>
    /// Calls Save on the SafeMailItem; true means only that the call did not throw.
    /// </summary>
    public static bool Try_SafeMailItem_Save(object a_rdmpSafeMailItem, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Save",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls SaveAs with a path and a format argument; a_type is passed through unchanged as an
    /// object.
    /// </summary>
    public static bool Try_SafeMailItem_SaveAs(
      object a_rdmpSafeMailItem,
      string a_path,
      object a_type,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "SaveAs",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_path, a_type });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls Import with a file path.
    /// </summary>
    public static bool Try_SafeMailItem_Import(
     object a_rdmpSafeMailItem,
     string a_path,
     Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Import",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_path });
        tmpSuccess = true;
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_body to the SafeMailItem's Body property.
    /// </summary>
    public static bool Try_SafeMailItem_SetBody(
      object a_rdmpSafeMailItem,
      string a_body,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Body",
          BindingFlags.SetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_body });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Body and passes its text form to out_Body.
    /// </summary>
    public static bool Try_SafeMailItem_GetBody(
      object a_rdmpSafeMailItem,
      Action<string> out_Body,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // ToString is called on the result directly, so a null Body throws inside the try and is
        // reported through out_Exception, and the method returns false.
        out_Body(a_rdmpSafeMailItem.GetType().InvokeMember(
          "Body",
          BindingFlags.GetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { }).ToString());
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls Send on the SafeMailItem.
    /// </summary>
    public static bool Try_SafeMailItem_Send(
      object a_rdmpSafeMailItem,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // The null-conditional call skips InvokeMember when a_rdmpSafeMailItem is null, and the
        // method then still returns true with nothing sent and no exception reported.
        a_rdmpSafeMailItem?.GetType().InvokeMember(
          "Send",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeMailItem,
          new object[] { });
        tmpSuccess = true;
      }
      catch (System.Exception send_error)
      {
        out_Exception(send_error);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Count from a recipients collection and reports it as an int.
    /// </summary>
    public static bool Try_SafeRecipients_Count(
      object a_rdmpSafeRecipients,
      Action<int> out_Count,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpCount = a_rdmpSafeRecipients.GetType().InvokeMember(
          "Count",
          BindingFlags.GetProperty,
          null,
          a_rdmpSafeRecipients,
          new object[] { });
        if (tmpCount != null)
        {
          tmpSuccess = true;
          // Success is set before the parse, so if the Count text is not an int, int.Parse throws,
          // out_Exception is called, and the method still returns true.
          out_Count(int.Parse(tmpCount.ToString()));
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes Item with an integer index on a recipients collection; a null recipient returns
    /// false without calling out_Exception.
    /// </summary>
    public static bool Try_SafeRecipients_Item(
      object a_rdmpSafeRecipients,
      int a_index,
      Action<object> out_SafeRecipient,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpItem = a_rdmpSafeRecipients.GetType().InvokeMember(
          "Item",
          BindingFlags.InvokeMethod,
          null,
          a_rdmpSafeRecipients,
          new object[] { a_index });
        if (tmpItem != null)
        {
          tmpSuccess = true;
          out_SafeRecipient(tmpItem);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Creates the COM object registered under RedemptionProgIDs.MAPIUtils with no session
    /// attached.
    /// </summary>
    public static bool Try_MAPIUtils_Create(Action<object> out_rdmpUtils, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpUtis = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPIUtils));
        tmpSuccess = true;
        out_rdmpUtils(tmpRdmpUtis);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Creates a MAPIUtils object and attaches a_olNameSpace_MapiObject through its MAPIOBJECT
    /// property before handing it out.
    /// </summary>
    public static bool Try_MAPIUtils_Create(object a_olNameSpace_MapiObject, Action<object> out_rdmpUtils, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpUtis = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPIUtils));
        // The property is set before success is marked, so if the assignment throws, the new
        // object is never passed to out_rdmpUtils.
        tmpRdmpUtis.GetType().InvokeMember(
            "MAPIOBJECT",
            BindingFlags.SetProperty,
            null,
            tmpRdmpUtis,
            new object[] { a_olNameSpace_MapiObject });
        tmpSuccess = true;
        out_rdmpUtils(tmpRdmpUtis);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads CurrentProfileName and reports its text.
    /// </summary>
    public static bool Try_MAPIUtils_GetCurrentProfileName(object a_rdmpUtils, Action<string> out_profile, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpProfile = a_rdmpUtils.GetType().InvokeMember(
          "CurrentProfileName",
          BindingFlags.GetProperty,
          null,
          a_rdmpUtils,
          new object[] { });

        // Success tracks the null check alone; the callback runs only for a non-null profile, and
        // a throwing callback is reported while the return stays true.
        tmpSuccess = tmpProfile != null;
        if (tmpProfile != null)
        {
          out_profile(tmpProfile.ToString());
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Looks up an item by entry ID alone by calling the store-aware overload with an empty store
    /// ID.
    /// </summary>
    public static bool Try_MAPIUtils_GetItemFromID(
      object a_rdmpUtils,
      string a_entryID,
      Action<object> out_item,
      Action<System.Exception> out_Exception)
    {
      // Passing "" makes IsNullOrEmpty true in the overload, so only the one-argument form of
      // GetItemFromID is invoked.
      return Try_MAPIUtils_GetItemFromID(a_rdmpUtils, a_entryID, "", out_item, out_Exception);
    }

    /// <summary>
    /// Reads the session's Categories collection and calls Remove on it with the category name.
    /// </summary>
    public static bool Try_MAPIUtils_RemoveCategory(object a_rdoSession, string a_categoryToRemove, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      object tmpCategories = null;
      try
      {
        tmpCategories = a_rdoSession.GetType().InvokeMember(
            "Categories",
            BindingFlags.GetProperty,
            null,
            a_rdoSession,
            new object[] { });
        // No null check is made on tmpCategories, so a null collection throws a
        // NullReferenceException here, which is caught and reported like any COM error.
        tmpCategories.GetType().InvokeMember(
                "Remove",
                BindingFlags.InvokeMethod,
                null,
                tmpCategories,
                new object[] { a_categoryToRemove });
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Collects the Name of each category in the session into a List&lt;string&gt; and passes that
    /// list, typed as object, to out_item.
    /// </summary>
    public static bool Try_MAPIUtils_GetCategoryNames(object a_rdoSession, Action<object> out_item, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      object tmpCategories = null;
      object tmpCategoriesCount = null;
      List<string> tmpReturnList = new List<string>();
      try
      {
        tmpCategories = a_rdoSession.GetType().InvokeMember(
            "Categories",
            BindingFlags.GetProperty,
            null,
            a_rdoSession,
            new object[] { });
        tmpCategoriesCount = tmpCategories.GetType().InvokeMember(
                "Count",
                BindingFlags.GetProperty,
                null,
                tmpCategories,
                new object[] { });
        // Indexing starts at 1 and includes Count. The (int) cast unboxes, so it succeeds only
        // when Count comes back as a boxed int; any other type throws and ends the whole method.
        for (int i = 1; i <= (int)tmpCategoriesCount; i++)
        {
          // Each category is read in its own try, and failures are ignored, so the list can be
          // shorter than Count while the method still returns true.
          try
          {
            object oCategory = tmpCategories.GetType().InvokeMember(
                                        "Item",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        tmpCategories,
                                        new object[] { i });
            object tmpName = oCategory.GetType().InvokeMember(
                                      "Name",
                                      BindingFlags.GetProperty,
                                      null,
                                      oCategory,
                                      new object[] { });
            tmpReturnList.Add(tmpName.ToString());
          }
          catch (Exception)
          {
          }
        }
        // The list reaches out_item even if it is empty, for example when Count is 0.
        tmpSuccess = true;
        out_item(tmpReturnList);
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;            
    }

    /// <summary>
    /// Removes every category from the session by index, ignoring individual failures.
    /// </summary>
    public static bool Try_MAPIUtils_RemoveAllCategories(object a_rdoSession, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      object tmpCategories = null;
      object tmpCategoriesCount = null;
      List<string> tmpReturnList = new List<string>();
      try
      {
        tmpCategories = a_rdoSession.GetType().InvokeMember(
            "Categories",
            BindingFlags.GetProperty,
            null,
            a_rdoSession,
            new object[] { });
        tmpCategoriesCount = tmpCategories.GetType().InvokeMember(
                "Count",
                BindingFlags.GetProperty,
                null,
                tmpCategories,
                new object[] { });
        // The loop below runs from Count down to 1, so each Remove uses an index that removals
        // made earlier in the loop cannot have shifted; with Count 3 it removes 3, then 2, then 1.
        if (tmpReturnList.Count == 0)
          for (int i = (int)tmpCategoriesCount; i >= 1; i--)
          {
            // A failed removal is ignored and the loop moves on, so success here means only that
            // the collection and its Count could be read.
            try
            {
              tmpCategories.GetType().InvokeMember(
                    "Remove",
                    BindingFlags.InvokeMethod,
                    null,
                    tmpCategories,
                    new object[] { i });
            }
            catch (Exception)
            {
            }
          }
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }
    /// <summary>
    /// Adds a category with a name and a color to the session's Categories collection.
    /// </summary>
    public static bool Try_MAPIUtils_AddCategory(object a_rdoSession, string a_catName, object a_color, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      object tmpCategories = null;
      try
      {
        tmpCategories = a_rdoSession.GetType().InvokeMember(
            "Categories",
            BindingFlags.GetProperty,
            null,
            a_rdoSession,
            new object[] { });

        // System.Type.Missing fills the third argument as not supplied, so COM treats that
        // optional parameter as omitted.
        tmpCategories.GetType().InvokeMember(
                "Add",
                BindingFlags.InvokeMethod,
                null,
                tmpCategories,
                new object[] { a_catName, a_color, System.Type.Missing });
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Looks up an item through MAPIUtils.GetItemFromID, passing the store ID only when one is
    /// given.
    /// </summary>
    public static bool Try_MAPIUtils_GetItemFromID(
      object a_rdmpUtils,
      string a_entryID,
      string a_parentStoreID,
      Action<object> out_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpMsgItem = null;
        // A null or empty a_parentStoreID selects the one-argument call; any other value is passed
        // as the second argument.
        if (!string.IsNullOrEmpty(a_parentStoreID))
        {
          tmpRdmpMsgItem = a_rdmpUtils.GetType().InvokeMember(
                                       "GetItemFromID",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       a_rdmpUtils,
                                       new object[] { a_entryID, a_parentStoreID });
        }
        else
        {
          tmpRdmpMsgItem = a_rdmpUtils.GetType().InvokeMember(
                                      "GetItemFromID",
                                      BindingFlags.InvokeMethod,
                                      null,
                                      a_rdmpUtils,
                                      new object[] { a_entryID });
        }
        // A null item returns false without calling out_Exception.
        if (tmpRdmpMsgItem == null)
          return false;
        tmpSuccess = true;
        out_item(tmpRdmpMsgItem);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes GetIDsFromNames on MAPIUtils with the object, GUID string and ID string, and passes
    /// the result through without a null check or conversion.
    /// </summary>
    public static bool Try_MAPIUtils_GetIDsFromNames(
      object a_rdmpUtils,
      object a_mapiProp,
      string a_guid,
      string a_id,
      Action<object> out_propTag,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpPropTag = a_rdmpUtils.GetType().InvokeMember(
                                        "GetIDsFromNames",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        a_rdmpUtils,
                                        new object[] { a_mapiProp, a_guid, a_id });
        out_propTag(tmpPropTag);
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes GetItemFromIDEx with the entry ID, store ID and a flag combination from
    /// MAPIUtils_GetItemFromIDEx_Flags.
    /// </summary>
    public static bool Try_MAPIUtils_GetItemFromIDEx(
      object a_rdmpUtils,
      string a_entryID,
      string a_storeID,
      int a_flags,
      Action<object> out_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpItem = a_rdmpUtils.GetType().InvokeMember(
                                     "GetItemFromIDEx",
                                     BindingFlags.InvokeMethod,
                                     null,
                                     a_rdmpUtils,
                                     new object[] { a_entryID, a_storeID, a_flags });
        if (tmpItem != null)
        {
          out_item(tmpItem);
          tmpSuccess = true;
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Converts a value with HrArrayToString and always delivers a string.
    /// </summary>
    public static bool Try_MAPIUtils_HrArrayToString(
   object a_rdmpUtils,
   object a_val,
   Action<string> out_string,
   Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object hrArrayString = a_rdmpUtils.GetType().InvokeMember(
                                    "HrArrayToString",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    a_rdmpUtils,
                                    new object[] { a_val });
        // A null result is reported as string.Empty with success, so an empty string cannot be
        // told apart from a null result.
        if (hrArrayString == null)
        {
          out_string(string.Empty);
        }
        else
        {
          out_string(hrArrayString.ToString());
        }
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Fields[a_propTag] from a message item and hands over the raw value;
    /// Try_MessageItem_GetSMTPHeader relies on this helper.
    /// </summary>
    public static bool Try_MessageItem_GetFields(
      object a_rdmpMsgItem,
      int a_propTag,
      Action<object> out_fields,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFields = a_rdmpMsgItem.GetType().InvokeMember(
                                        "Fields",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { a_propTag }); //mapi-code
        // Returning from inside the try means a null field gives false with no exception reported,
        // and the caller's callback is not called.
        if (tmpFields == null)
          return false;
        out_fields(tmpFields);
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Sets Fields[a_propTag] = a_val on a message item; the index comes first and the value last.
    /// </summary>
    public static bool Try_MessageItem_SetFields(
      object a_rdmpMsgItem,
      int a_propTag,
      object a_val,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMsgItem.GetType().InvokeMember(
            "Fields",
            BindingFlags.SetProperty,
            null,
            a_rdmpMsgItem,
            new object[] { a_propTag, a_val });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls Save on a message item.
    /// </summary>
    public static bool Try_MessageItem_Save(
      object a_rdmpMsgItem,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMsgItem.GetType().InvokeMember(
            "Save",
            BindingFlags.InvokeMethod,
            null,
            a_rdmpMsgItem,
            new object[] { });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads MessageClass and reports its text; null gives false without an exception.
    /// </summary>
    public static bool Try_MessageItem_GetMessageClass(
      object a_rdmpMsgItem,
      Action<string> out_messageClass,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpMsgClass = a_rdmpMsgItem.GetType().InvokeMember(
                                        "MessageClass",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { });
        if (tmpMsgClass == null)
          return false;
        out_messageClass(tmpMsgClass.ToString());
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_msgClass to the item's MessageClass property.
    /// </summary>
    public static bool Try_MessageItem_SetMessageClass(
      object a_rdmpMsgItem,
      string a_msgClass,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMsgItem.GetType().InvokeMember(
                                        "MessageClass",
                                        BindingFlags.SetProperty,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { a_msgClass });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_item to the Item property of the object passed in, in the same way as
    /// Try_SafeMailItem_SetItem.
    /// </summary>
    public static bool Try_MessageItem_SetItem(
      object a_rdmpSafeMailItem,
      object a_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpSafeMailItem.GetType().InvokeMember(
          "Item",
          BindingFlags.SetProperty,
          null,
          a_rdmpSafeMailItem,
          new object[] { a_item });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_subject to the item's Subject property.
    /// </summary>
    public static bool Try_MessageItem_SetSubject(
      object a_rdmpMsgItem,
      string a_subject,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMsgItem.GetType().InvokeMember(
                                    "Subject",
                                    BindingFlags.SetProperty,
                                    null,
                                    a_rdmpMsgItem,
                                    new object[] { a_subject });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Subject and reports its text; null gives false without an exception.
    /// </summary>
    public static bool Try_MessageItem_GetSubject(
      object a_rdmpMsgItem,
      Action<string> out_Subject,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpSubject = a_rdmpMsgItem.GetType().InvokeMember(
                                        "Subject",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { });
        if (tmpSubject == null)
          return false;
        out_Subject(tmpSubject.ToString());
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_body to the item's Body property.
    /// </summary>
    public static bool Try_MessageItem_SetBody(
      object a_rdmpMsgItem,
      string a_body,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMsgItem.GetType().InvokeMember(
                                    "Body",
                                    BindingFlags.SetProperty,
                                    null,
                                    a_rdmpMsgItem,
                                    new object[] { a_body });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Body and reports its text; unlike Try_SafeMailItem_GetBody, a null Body returns false
    /// quietly instead of being reported as an exception.
    /// </summary>
    public static bool Try_MessageItem_GetBody(
      object a_rdmpMsgItem,
      Action<string> out_Body,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpBody = a_rdmpMsgItem.GetType().InvokeMember(
                                        "Body",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { });
        if (tmpBody == null)
          return false;
        out_Body(tmpBody.ToString());
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Resolves a named property to an int property tag by invoking GetIDsFromNames on the item
    /// with a GUID string and an ID string.
    /// </summary>
    public static bool Try_MessageItem_GetIDsFromNames(
      object a_rdmpMsgItem,
      string a_guid,
      string a_Id,
      Action<int> out_ids,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        // With a null a_rdmpMsgItem the null-conditional call yields null, so the method returns
        // false with no exception reported.
        object tmpPropTag = a_rdmpMsgItem?.GetType().InvokeMember(
                                        "GetIDsFromNames",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        a_rdmpMsgItem,
                                        new object[] { a_guid, a_Id });
        if (tmpPropTag == null)
          return false;
        int tmpPropTagInt = 0;
        // The result must parse as an int from its text, e.g. "12345"; other text returns false
        // with neither callback called.
        if (!int.TryParse(tmpPropTag.ToString(), out tmpPropTagInt))
          return false;
        out_ids(tmpPropTagInt);
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the Sent property and reports it as a bool.
    /// </summary>
    public static bool Try_MessageItem_GetSent(
      object a_rdmpMsgItem,
      Action<bool> out_isSent,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpSent = a_rdmpMsgItem.GetType().InvokeMember(
                                             "Sent",
                                             BindingFlags.GetProperty,
                                             null,
                                             a_rdmpMsgItem,
                                             new object[] { });
        if (tmpSent == null)
          return false;
        bool tmpSentBool = false;
        // bool.TryParse accepts "True" or "False" in any letter case; other text returns false
        // without calling out_Exception.
        if (!bool.TryParse(tmpSent.ToString(), out tmpSentBool))
          return false;
        out_isSent(tmpSentBool);
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the Item property of a message item and passes it on when it is not null.
    /// </summary>
    public static bool Try_MessageItem_GetItem(object a_rdmpMsgItem, Action<object> out_Item, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpItem = a_rdmpMsgItem.GetType().InvokeMember(
          "Item",
          BindingFlags.GetProperty,
          null,
          a_rdmpMsgItem,
          new object[] { });
        if (tmpItem != null)
        {
          tmpSuccess = true;
          out_Item(tmpItem);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads EntryID and reports its text; a null entry ID returns false without an exception.
    /// </summary>
    public static bool Try_MessageItem_GetEntryID(
      object a_rdmpMsgItem,
      Action<string> out_EntryID,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpEntryId = a_rdmpMsgItem.GetType().InvokeMember(
                                          "EntryID",
                                          BindingFlags.GetProperty,
                                          null,
                                          a_rdmpMsgItem,
                                          new object[] { });
        if (tmpEntryId == null)
          return false;
        out_EntryID(tmpEntryId.ToString());
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Gets the text that follows a_headerName in the item's header block, up to the next CRLF.
    /// </summary>
    public static bool Try_MessageItem_GetSMTPHeader(
      object a_rdmpMsgItem,
      string a_headerName,
      Action<string> out_header,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      string headers = string.Empty;
      try
      {
        // The header block is read through Try_MessageItem_GetFields with the fixed tag
        // 0x007D001E; if that read fails, its exception has already gone to out_Exception, and
        // this method returns false.
        if (!Try_MessageItem_GetFields(a_rdmpMsgItem, 0x007D001E,
          (x) =>
          {
            headers = x.ToString();
          },
          (ex) =>
          {
            out_Exception(ex);
          }))
          return false;

        // A name that does not appear returns false without calling out_Exception; the check is
        // case-sensitive.
        if (!headers.Contains(a_headerName))
          return false;

        // The first match anywhere in the text is used, not only at the start of a line.
        int nameStart = headers.IndexOf(a_headerName);
        nameStart += a_headerName.Length;
        // If no CRLF follows, IndexOf returns -1, the length becomes negative, Substring throws,
        // and the exception goes to out_Exception.
        int nameEnd = headers.IndexOf("\r\n", nameStart);
        // The result keeps whatever follows the name. With headers "Subject: Hi\r\nX: y\r\n" and
        // a_headerName "Subject:", nameStart = 0 + 8 = 8 and nameEnd = 11, so the header is " Hi"
        // with its leading space.
        string header = headers.Substring(nameStart, nameEnd - nameStart);
        out_header(header);
        tmpSuccess = true;
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    
    /// <summary>
    /// Reads the item's MAPIOBJECT property and passes it on even when it is null.
    /// </summary>
    public static bool Try_MessageItem_GetMAPIObject(
      object a_rdmpMsgItem,
      Action<object> out_mapiObject,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpMapiObject = null;
        tmpMapiObject = a_rdmpMsgItem.GetType().InvokeMember(
          "MAPIOBJECT",
          BindingFlags.GetProperty,
          null,
          a_rdmpMsgItem,
          new object[] { });
        out_mapiObject(tmpMapiObject);
        tmpSuccess = true;
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    /// <summary>
    /// Creates the COM object registered under RedemptionProgIDs.MAPIFolder; an exception from the
    /// callback is reported while the return stays true.
    /// </summary>
    public static bool Try_MAPIFolder_Create(
      Action<object> out_rdmpMapiFolder,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpMapiTable = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPIFolder));
        tmpSuccess = true;
        out_rdmpMapiFolder(tmpRdmpMapiTable);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Assigns a_item to the folder wrapper's Item property.
    /// </summary>
    public static bool Try_MAPIFolder_SetItem(
      object a_rdmpMapiFolder,
      object a_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdmpMapiFolder.GetType().InvokeMember(
                                                 "Item",
                                                 BindingFlags.SetProperty,
                                                 null,
                                                 a_rdmpMapiFolder,
                                                 new object[] { a_item });
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Fields[a_propTag] from the folder wrapper.
    /// </summary>
    public static bool Try_MAPIFolder_GetFieldsValue(
      object a_rdmpMapiFolder,
      int a_propTag,
      Action<object> out_value,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpValue = a_rdmpMapiFolder.GetType().InvokeMember(
                                                    "Fields",
                                                    BindingFlags.GetProperty,
                                                    null,
                                                    a_rdmpMapiFolder,
                                                    new object[] { a_propTag }); //mapi-code
        // No null check is made, so a null value reaches out_value with a true result.
        out_value(tmpValue);
        tmpSuccess = true;
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the folder wrapper's HiddenItems collection; null returns false without an exception.
    /// </summary>
    public static bool Try_MAPIFolder_GetHiddenItems(
      object a_rdmpMapiFolder,
      Action<object> out_hiddenItems,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpHiddenItems = a_rdmpMapiFolder.GetType().InvokeMember(
                                                                  "HiddenItems",
                                                                  BindingFlags.GetProperty,
                                                                  null,
                                                                  a_rdmpMapiFolder,
                                                                  new object[] { });
        if (tmpHiddenItems != null)
        {
          out_hiddenItems(tmpHiddenItems);
          tmpSuccess = true;
        }
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Creates the COM object registered under RedemptionProgIDs.RDOSession; the other RDO helpers
    /// take the session after Try_RDOSession_Logon.
    /// </summary>
    public static bool Try_RDOSession_Create(Action<object> out_session, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpSession = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.RDOSession));
        tmpSuccess = true;
        out_session(tmpSession);
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Calls Logon with a profile name; true means only that the call did not throw.
    /// </summary>
    public static bool Try_RDOSession_Logon(object a_rdoSession, string a_profile, Action<System.Exception> out_Exception)
    {
      try
      {
        a_rdoSession.GetType().InvokeMember(
                                  "Logon",
                                  BindingFlags.InvokeMethod,
                                  null,
                                  a_rdoSession,
                                  new object[] { a_profile });
        return true;
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return false;
    }

    /// <summary>
    /// Calls Logoff on the session.
    /// </summary>
    public static bool Try_RDOSession_Logoff(object a_rdoSession, Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdoSession.GetType().InvokeMember(
                                 "Logoff",
                                 BindingFlags.InvokeMethod,
                                 null,
                                 a_rdoSession,
                                 new object[] { });
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Folder identifiers for Try_RDOSession_GetDefaultFolder; the values are not contiguous, and
    /// olPublicFoldersFavorites at 9029 stands apart from the rest.
    /// </summary>
    public enum RDOFolders
    {
      olFolderCalendar = 9,
      olFolderConflicts = 19,
      olFolderContacts = 10,
      olFolderDeletedItems = 3,
      olFolderDrafts = 16,
      olFolderInbox = 6,
      olFolderJournal = 11,
      olFolderJunk = 23,
      olFolderLocalFailures = 21,
      olFolderManagedEmail = 29,
      olFolderNotes = 12,
      olFolderOutbox = 4,
      olFolderRssSubscriptions = 25,
      olFolderSentMail = 5,
      olFolderServerFailures = 22,
      olFolderSuggestedContacts = 30,
      olFolderSyncIssues = 20,
      olFolderTasks = 13,
      olFolderToDo = 28,
      olPublicFoldersAllPublicFolders = 18,
      olPublicFoldersFavorites = 9029
    }

    /// <summary>
    /// Invokes GetDefaultFolder with an RDOFolders value and passes back a non-null folder.
    /// </summary>
    public static bool Try_RDOSession_GetDefaultFolder(
      object a_rdoSession,
      RDOFolders a_rdoFolder,
      Action<object> out_folder,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFolder = a_rdoSession.GetType().InvokeMember(
                                        "GetDefaultFolder",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        a_rdoSession,
                                        new object[] { a_rdoFolder });
        if (tmpFolder != null)
        {
          tmpSuccess = true;
          out_folder(tmpFolder);
        }
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }
    /// <summary>
    /// Reads the folder's Store property; the store feeds Try_RDOStore_GetRootFolder,
    /// Try_RDOFolder_GetStoreKind and Try_RDOFolder_GetStoreOwner.
    /// </summary>
    public static bool Try_RDOFolder_GetStore(
      object a_rdoFolder,
      Action<object> out_store,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpStore = a_rdoFolder.GetType().InvokeMember(
                                               "Store",
                                               BindingFlags.GetProperty,
                                               null,
                                               a_rdoFolder,
                                               new object[] { });
        if (tmpStore != null)
        {
          tmpSuccess = true;
          out_store(tmpStore);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Despite taking a session, this invokes GetStoreFromID on a_rdoSession with a store ID string
    /// and passes back the store.
    /// </summary>
    public static bool Try_RDOFolder_GetStoreFromID(
      object a_rdoSession,
      string a_storeID,
      Action<object> out_store,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpStore = a_rdoSession.GetType().InvokeMember(
                            "GetStoreFromID",
                            BindingFlags.InvokeMethod,
                            null,
                            a_rdoSession,
                            new object[] { a_storeID });
        if (tmpStore != null)
        {
          tmpSuccess = true;
          out_store(tmpStore);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads StoreKind from a store and hands over the raw value; out_store receives the kind, not
    /// a store.
    /// </summary>
    public static bool Try_RDOFolder_GetStoreKind(
      object a_rdoStore,
      Action<object> out_store,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpStore = a_rdoStore.GetType().InvokeMember(
                                                          "StoreKind",
                                                          BindingFlags.GetProperty,
                                                          null,
                                                          a_rdoStore,
                                                          new object[] { });
        if (tmpStore != null)
        {
          tmpSuccess = true;
          out_store(tmpStore);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    /// <summary>
    /// Reads Owner from a store; the owner feeds Try_RDOFolder_GetStoreOwnerSmtpAddress.
    /// </summary>
    public static bool Try_RDOFolder_GetStoreOwner(
      object a_rdoStore,
      Action<object> out_store,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpStore = a_rdoStore.GetType().InvokeMember(
                                                    "Owner",
                                                    BindingFlags.GetProperty,
                                                    null,
                                                    a_rdoStore,
                                                    new object[] { });
        if (tmpStore != null)
        {
          tmpSuccess = true;
          out_store(tmpStore);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads SMTPAddress from a store owner and hands over the raw value without converting it to
    /// string.
    /// </summary>
    public static bool Try_RDOFolder_GetStoreOwnerSmtpAddress(
      object a_rdoStoreOwner,
      Action<object> out_store,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpStore = a_rdoStoreOwner.GetType().InvokeMember(
                                                    "SMTPAddress",
                                                    BindingFlags.GetProperty,
                                                    null,
                                                    a_rdoStoreOwner,
                                                    new object[] { });
        if (tmpStore != null)
        {
          tmpSuccess = true;
          out_store(tmpStore);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads RootFolder from a store; a null folder returns false without an exception.
    /// </summary>
    public static bool Try_RDOStore_GetRootFolder(
      object a_rdoStore,
      Action<object> out_folder,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFolder = a_rdoStore.GetType().InvokeMember(
                                       "RootFolder",
                                       BindingFlags.GetProperty,
                                       null,
                                       a_rdoStore,
                                       new object[] { });
        if (tmpFolder != null)
        {
          tmpSuccess = true;
          out_folder(tmpFolder);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads the Folders collection of a folder.
    /// </summary>
    public static bool Try_RDOFolder_GetFolders(
      object a_rdoFolder,
      Action<object> out_folders,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFolders = a_rdoFolder.GetType().InvokeMember(
                                          "Folders",
                                          BindingFlags.GetProperty,
                                          null,
                                          a_rdoFolder,
                                          new object[] { });
        if (tmpFolders != null)
        {
          tmpSuccess = true;
          out_folders(tmpFolders);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads a folder's Name and reports its text; null gives false without an exception.
    /// </summary>
    public static bool Try_RDOFolder_GetName(
      object a_rdoFolder,
      Action<string> out_name,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFolders = a_rdoFolder.GetType().InvokeMember(
                                          "Name",
                                          BindingFlags.GetProperty,
                                          null,
                                          a_rdoFolder,
                                          new object[] { });
        if (tmpFolders != null)
        {
          tmpSuccess = true;
          out_name(tmpFolders.ToString());
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    /// <summary>
    /// Reads FolderKind and reports it as text, i.e. whatever ToString gives for the returned
    /// value.
    /// </summary>
    public static bool Try_RDOFolder_GetFolderKind(
      object a_rdoFolder,
      Action<string> out_kind,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpFolderKind = a_rdoFolder.GetType().InvokeMember(
                                          "FolderKind",
                                          BindingFlags.GetProperty,
                                          null,
                                          a_rdoFolder,
                                          new object[] { });
        if (tmpFolderKind != null)
        {
          tmpSuccess = true;
          out_kind(tmpFolderKind.ToString());
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads HiddenItems from an RDO folder; the collection feeds the Try_RDOItems_ helpers.
    /// </summary>
    public static bool Try_RDOFolder_GetHiddenItems(
      object a_rdoFolder,
      Action<object> out_items,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpItems = a_rdoFolder.GetType().InvokeMember(
                                      "HiddenItems",
                                      BindingFlags.GetProperty,
                                      null,
                                      a_rdoFolder,
                                      new object[] { });
        if (tmpItems != null)
        {
          tmpSuccess = true;
          out_items(tmpItems);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads Count from an items collection.
    /// </summary>
    public static bool Try_RDOItems_GetCount(
      object a_rdoItems,
      Action<int> out_count,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpCount = a_rdoItems.GetType().InvokeMember(
                                           "Count",
                                           BindingFlags.GetProperty,
                                           null,
                                           a_rdoItems,
                                           new object[] { });
        // Success is set before the null check, so a null Count returns true without calling
        // out_count, and a non-numeric Count makes int.Parse throw; that is reported while the
        // result stays true.
        tmpSuccess = true;
        if (tmpCount != null)
        {
          out_count(int.Parse(tmpCount.ToString()));
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    
    /// <summary>
    /// Sets the columns of an items collection's MAPI table to the given property names, then
    /// releases that table.
    /// </summary>
    public static bool Try_RDOItems_SetMapiTableColumns(
    object a_rdoItems,
    List<string> a_propertiesToReturn,
    Action<System.Exception> out_Exception)
    {
      object tmpMapiTable = null;
      bool tmpSuccess = false;
      try
      {
        // The table is fetched fresh here and never handed out, so the column setting is made on
        // an object that this method owns for the length of the call.
        tmpMapiTable = a_rdoItems.GetType().InvokeMember(
                                   "MAPITable",
                                   BindingFlags.GetProperty,
                                   null,
                                   a_rdoItems,
                                   new object[] { });
        // All property names are passed together as one array argument, built with
        // Cast<object>().ToArray().
        tmpMapiTable.GetType().InvokeMember(
                          "Columns",
                          BindingFlags.SetProperty,
                          null,
                          tmpMapiTable,
                          new object[] { a_propertiesToReturn.Cast<object>().ToArray() });
        tmpSuccess = true;
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      finally
      {
        // ReleaseComObject drops this wrapper's reference in the finally block whether the Columns
        // assignment worked or not; if fetching the table failed, the variable is still null and
        // nothing is released.
        if (tmpMapiTable != null)
        {
          Marshal.ReleaseComObject(tmpMapiTable);
        }
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Invokes Item with an integer index on an items collection.
    /// </summary>
    public static bool Try_RDOItems_GetItem(
      object a_rdoItems,
      int a_index,
      Action<object> out_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpItem = a_rdoItems.GetType().InvokeMember(
                                    "Item",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    a_rdoItems,
                                    new object[] { a_index });
        // Success is set before the null check, so a null item returns true without calling
        // out_item, and callers must not rely on the callback having run.
        tmpSuccess = true;
        if (tmpItem != null)
        {
          out_item(tmpItem);
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }
    
    /// <summary>
    /// Calls Remove with an integer index on an items collection.
    /// </summary>
    public static bool Try_RDOItems_Remove(
      object a_rdoItems,
      int a_index,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        a_rdoItems.GetType().InvokeMember(
                          "Remove",
                          BindingFlags.InvokeMethod,
                          null,
                          a_rdoItems,
                          new object[] { a_index });
        tmpSuccess = true;
      }
      catch (System.Exception tmpEx)
      {
        out_Exception(tmpEx);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Property tags for Try_RDOMail_GetField; the single member is passed to Fields as its enum
    /// value.
    /// </summary>
    public enum RDOMail_Fields
    {
      MessageDecription = 0x6800001E
    };

    /// <summary>
    /// Reads Fields[a_fieldId] from a mail item and reports its text.
    /// </summary>
    public static bool Try_RDOMail_GetField(
      object a_rdoMail,
      RDOMail_Fields a_fieldId,
      Action<string> out_val,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpField = a_rdoMail.GetType().InvokeMember(
                                        "Fields",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdoMail,
                                        new object[] { a_fieldId });
        // As in Try_RDOItems_GetItem, a null field still returns true with out_val not called.
        tmpSuccess = true;
        if (tmpField != null)
        {
          out_val(tmpField.ToString());
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Reads MessageClass from a mail item; a null value returns true without calling out_val,
    /// unlike Try_MessageItem_GetMessageClass.
    /// </summary>
    public static bool Try_RDOMail_GetMessageClass(
      object a_rdoMail,
      Action<string> out_val,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpMsgClass = a_rdoMail.GetType().InvokeMember(
                                        "MessageClass",
                                        BindingFlags.GetProperty,
                                        null,
                                        a_rdoMail,
                                        new object[] { });
        tmpSuccess = true;
        if (tmpMsgClass != null)
        {
          out_val(tmpMsgClass.ToString());
        }
      }
      catch (System.Exception ex)
      {
        out_Exception(ex);
      }
      return tmpSuccess;
    }

    /// <summary>
    /// Looks up a message through the session's GetMessageFromID, with the same store-ID branching
    /// as Try_MAPIUtils_GetItemFromID.
    /// </summary>
    public static bool Try_RDOSession_GetMessageFromID(
      object a_rdoSession,
      string a_entryID,
      string a_parentStoreID,
      Action<object> out_item,
      Action<System.Exception> out_Exception)
    {
      bool tmpSuccess = false;
      try
      {
        object tmpRdmpMsgItem = null;
        // A null or empty a_parentStoreID selects the one-argument form; otherwise the store ID is
        // passed as the second argument.
        if (!string.IsNullOrEmpty(a_parentStoreID))
        {
          tmpRdmpMsgItem = a_rdoSession.GetType().InvokeMember(
                                       "GetMessageFromID",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       a_rdoSession,
                                       new object[] { a_entryID, a_parentStoreID });
        }
        else
        {
          tmpRdmpMsgItem = a_rdoSession.GetType().InvokeMember(
                                      "GetMessageFromID",
                                      BindingFlags.InvokeMethod,
                                      null,
                                      a_rdoSession,
                                      new object[] { a_entryID });
        }
        if (tmpRdmpMsgItem == null)
          return false;
        tmpSuccess = true;
        out_item(tmpRdmpMsgItem);
      }
      catch (System.Exception tmpException)
      {
        out_Exception(tmpException);
      }
      return tmpSuccess;
    }
  }
}
