/*
 * Extends the telephony service by one call-history formatting operation, CallHistory2Text4. It
 * takes the same nine call details as CallHistory2Text plus an optional Options VARIANT. The
 * sixteen members inherited through IService4 are restated first, with the same signatures and
 * DispIds 1 to 16, so the vtable this wrapper expects matches the server's layout for this
 * interface. The new slot comes only after them. Calls made through an IService5 reference bind to
 * these declarations, not to the ones in IService4.
 */
namespace CALBEREL.Atlas.Telephony {
  using System;
  using System.Runtime.InteropServices;

  /// CALBEREL.Atlas.Telephony.IService5
  /// Guid: 0E73462D-BD79-4A66-970A-AA1707F8483D
  [TypeLibType(((short)(4160)))]
  [Guid("0E73462D-BD79-4A66-970A-AA1707F8483D")]
  [ComImport()]
  public interface IService5 : IService4 {
    /// <summary>
    /// This block must repeat IService4's members in exactly the same order and with the same
    /// signatures. A .NET COM import interface does not take its base's slots into its own layout,
    /// so any drift here misroutes calls on IService5 even when IService4 is correct.
    /// </summary>
    [DispId(1)]
    new void SecureLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] bool bEnableHistory, [In()] int hwndParent, out bool pbSecure, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(2)]
    new void SecureTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineName, [In()] bool bEnableHistory, [In()] int hwndParent, out bool pbSecure, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(3)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string Fwd2Text([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID);
    
    [DispId(4)]
    new void FwdDlg([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] int hwndParent, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// This older form has no Options slot. Its integer histories and reasons are passed unchanged,
    /// so their meaning is defined by the server.
    /// </summary>
    [DispId(5)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string CallHistory2Text([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineAddress, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineNumber, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PartnerNumber, [In()] int CallStateHistory, [In()] int CallFlagsHistory, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectingNumber, [In()] int RedirectingReason, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectionNumber, [In()] int RedirectionReason);
    
    [DispId(6)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string CallHistory2Text2([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hCall);
    
    [DispId(7)]
    new void FindTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineAddress, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// SelectLine and SelectTapiLine share one signature and differ only in slot and DispId.
    /// Swapping their order would silently call the other operation, with no error.
    /// </summary>
    [DispId(8)]
    new void SelectLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(9)]
    new void SelectTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(10)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string Fwd2Text2([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] enumForwardTextFormat outFmt, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// CallHistory2Text3 identifies the call by handle and adds a format enum. CallHistory2Text and
    /// CallHistory2Text4 instead take the call's details as separate arguments.
    /// </summary>
    [DispId(11)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string CallHistory2Text3([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hCall, [In()] enumCallHistoryTextFormat outFmt, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(12)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string Agent2Text([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(13)]
    new void AgentDlg([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] int hwndParent, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(14)]
    new void SnomInit([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string IP, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string User, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Pwd, [In()] bool Secure, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(15)]
    new void SnomTest(out bool Success, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string ErrorMessage, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// Enable, NewSettings and UserPwd are inputs. CurrentSettings and ErrorMessage are outputs
    /// that the server allocates and the marshaler converts to managed values.
    /// </summary>
    [DispId(16)]
    new void SnomProvisioning([In()] bool Enable, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object NewSettings, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UserPwd, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object CurrentSettings, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string ErrorMessage, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);

    /// <summary>
    /// This member has no new keyword because it has no counterpart above. It sits last, so its
    /// slot comes after the sixteen restated ones. Its DispId, 18, comes from the server's
    /// numbering rather than from its position, and late-bound callers must use it.
    /// </summary>
    [DispId(18)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string CallHistory2Text4([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineAddress, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineNumber, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PartnerNumber, [In()] int CallStateHistory, [In()] int CallFlagsHistory, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectingNumber, [In()] int RedirectingReason, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectionNumber, [In()] int RedirectionReason, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
  }
}
