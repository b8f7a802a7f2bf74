/*
 * Declares an IDispatch-only callback interface whose methods receive search results as VT_UI1
 * SAFEARRAYs; calls go through IDispatch, so handlers are matched by DispId, not by member order.
 */
using System;
using System.Runtime.InteropServices; 

namespace VDirClientAdapterMAPIProcessLib
{
    [ComImport]
    [Guid("A18BA478-9C85-4B50-8111-4AE663634CED")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IMAPIMailboxEvents
    {
        /// <summary>
        /// pResult is passed by reference in both directions, so a value the handler writes goes
        /// back to the caller.
        /// </summary>
        [DispId(11)]
        void OnSearchEntries([MarshalAs(UnmanagedType.SafeArray,
                                  SafeArraySubType = VarEnum.VT_UI1)][In] byte[] pMsgSearchResult, [In, Out] ref int pResult);
        [DispId(12)]
        void OnSearchIndex([MarshalAs(UnmanagedType.SafeArray,
                                  SafeArraySubType = VarEnum.VT_UI1)][In] byte[] pMsgSearchResultSet, [In, Out] ref int pResult);
    }
}
