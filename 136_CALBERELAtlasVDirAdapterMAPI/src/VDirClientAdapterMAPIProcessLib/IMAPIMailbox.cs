/*
 * Declares the managed view of a COM mailbox object, bound by its interface GUID, through which
 * callers pass byte-array requests and get byte-array replies, plus a few calls that take or
 * return an Int32. The interop marshaler converts each byte[] to and from a SAFEARRAY of VT_UI1,
 * so the byte layouts are set by the COM side, not here. No InterfaceType is given, so the default
 * dual layout applies. Member order therefore fixes the vtable slots and each DispId fixes the
 * late-bound dispatch number, so neither can change without matching the COM component.
 */
using System;
using System.Runtime.InteropServices; 

namespace VDirClientAdapterMAPIProcessLib
{
    [ComImport]
    [Guid("512C57B8-A590-47E9-86BE-4CCF029386AC")]
    public interface IMAPIMailbox
    {
		/// <summary>
		/// Only the [In] direction is marshaled, so changes the COM side makes to the array are not
		/// copied back.
		/// </summary>
		[DispId(11)]
		void SetConfiguration ([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] 
													  byte[] pMsgAdapterConfig);
		[DispId(12)]
		void Startup (System.Int32 StartupMode);
		[DispId(13)]
		void Close ();
		[DispId(15)]
		System.Int32 AddAdapterTask ([In]System.Int32 TaskType);
		/// <summary>
		/// The request goes in, and the COM side allocates the result SAFEARRAY, which the
		/// marshaler turns into a new managed byte[] for the out parameter.
		/// </summary>
		[DispId(21)]
		void SearchEntry (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgSearchConfig,
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  out byte[] ppMsgSearchResult);
		/// <summary>
		/// Returns nothing here; the events interface has OnSearchEntries and OnSearchIndex
		/// callbacks that take result byte arrays.
		/// </summary>
		[DispId(22)]
		void SearchEntriesAsync (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgSearchConfig);
        [DispId(26)]
        void SearchIndexAsync(
                        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
                                                      [In] byte[] pMsgSearchConfig);
        /// <summary>
        /// The [return:] attribute converts the returned VT_UI1 SAFEARRAY into a byte[]; this call
        /// and the four folder calls after it share that shape, with DispIds 31 to 35.
        /// </summary>
        [DispId(31)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetFolders (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgFolders);
		[DispId(32)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetSubFolders (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgFolders);
		[DispId(33)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetParentFolders (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgFolders);
		[DispId(34)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetDefaultFolders (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgFolders);
		[DispId(35)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetMailboxFolders (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgFolders);
		[DispId(41)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetSampleColumns (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgSearchConfig);
		[DispId(42)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetSampleRecords (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgSearchConfig);
		/// <summary>
		/// Pairs an Int32 message type with a byte payload and hands the reply back through the out
		/// array, like SearchEntry.
		/// </summary>
		[DispId(61)]
		void ExecuteTask ([In]System.Int32 MsgType,
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsg,
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  out byte[] ppMsgResult);
		[DispId(62)]
		[return: MarshalAs (UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)] 
		byte[] GetWBLinks (
						[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
													  [In] byte[] pMsgMessage);
	}
}
