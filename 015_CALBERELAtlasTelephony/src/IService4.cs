/*
 * Exposes a COM telephony service to .NET, so managed code can call the server's line, forwarding,
 * call-history, agent-dialog and phone-setup operations through a wrapper the runtime generates.
 * Each method is bound two ways. Its place in the declaration fixes its vtable slot, and its
 * DispId is what late-bound callers use. Strings cross as BSTRs, phone-command objects as IUnknown
 * pointers, and the trailing Options arguments as VARIANTs. If the server returns a failing
 * HRESULT, the caller gets an exception, not a return code.
 */
namespace CALBEREL.Atlas.Telephony {
  using System;
  using System.Runtime.InteropServices;

  /// CALBEREL.Atlas.Telephony.IService4
  /// Guid: B458FF07-EBCF-4FA0-8254-8B7BA298AE42
  [TypeLibType(((short)(4160)))]
  [Guid("B458FF07-EBCF-4FA0-8254-8B7BA298AE42")]
  [ComImport()]
  public interface IService4 : IService3 {
    /// <summary>
    /// Declaration order is vtable order. With no InterfaceType attribute the interface is treated
    /// as dual, so these slots follow the IDispatch methods. Moving, inserting or removing a line
    /// here shifts every later call onto the wrong server function.
    /// </summary>
    [DispId(1)]
    new void SecureLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] bool bEnableHistory, [In()] int hwndParent, out bool pbSecure, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// SecureLine takes a command object plus a numeric LineID, but this variant names the line
    /// with a string. The out bool is marshaled as a COM VARIANT_BOOL that the server fills.
    /// </summary>
    [DispId(2)]
    new void SecureTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineName, [In()] bool bEnableHistory, [In()] int hwndParent, out bool pbSecure, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// The marshaler copies the returned BSTR into a managed string and frees the native buffer, so
    /// the caller holds only the managed result.
    /// </summary>
    [DispId(3)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string Fwd2Text([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID);
    
    /// <summary>
    /// Options is marked Optional with no default, so a C# caller may leave it out. The compiler
    /// then passes Type.Missing, which reaches the server as a VARIANT flagged as a missing
    /// parameter.
    /// </summary>
    [DispId(4)]
    new void FwdDlg([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] int hwndParent, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(5)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string CallHistory2Text([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineAddress, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineNumber, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PartnerNumber, [In()] int CallStateHistory, [In()] int CallFlagsHistory, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectingNumber, [In()] int RedirectingReason, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string RedirectionNumber, [In()] int RedirectionReason);
    
    [DispId(6)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string CallHistory2Text2([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hCall);

    /// <summary>
    /// pbstrLineName is in/out. The caller's string goes in as the starting value, and whatever
    /// BSTR the server leaves there replaces the managed variable after the call.
    /// </summary>
    [DispId(7)]
    new void FindTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LineAddress, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(8)]
    new void SelectLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    [DispId(9)]
    new void SelectTapiLine([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int hwndParent, [In(), Out(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string pbstrLineName, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);

    /// <summary>
    /// outFmt crosses as the underlying integer of enumForwardTextFormat, so the enum's member
    /// values must match the numbers the server expects.
    /// </summary>
    [DispId(10)]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    new string Fwd2Text2([In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pPhoneCmd, [In()] int LineID, [In()] enumForwardTextFormat outFmt, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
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
    
    /// <summary>
    /// Success and ErrorMessage are out-only. The server fills them, and the BSTR it leaves in
    /// ErrorMessage comes back as a managed string.
    /// </summary>
    [DispId(15)]
    new void SnomTest(out bool Success, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string ErrorMessage, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    
    /// <summary>
    /// NewSettings and CurrentSettings travel as VARIANTs. CurrentSettings arrives as whatever
    /// managed type the marshaler maps the server's VARIANT to, so check its type before casting.
    /// </summary>
    [DispId(16)]
    new void SnomProvisioning([In()] bool Enable, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object NewSettings, [In(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UserPwd, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object CurrentSettings, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string ErrorMessage, [In(), Optional(), MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
  }
}
