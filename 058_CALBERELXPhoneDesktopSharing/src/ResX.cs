/*
 * Exposes the desktop-sharing module's localized texts as static members, nearly all of them in
 * pairs: one returns a resolved string and its Obj twin returns an ATResourceString. Every string
 * member hands the literal module name "XPhoneDesktopSharing" and a key equal to its own name to
 * ATResourceServices. Plain texts go through GetString, and the five templates that take one
 * argument go through Format. Every Obj member instead constructs a new ATResourceString from the
 * same module name and key, plus the argument array where there is one. The class has no fields,
 * so calls share no state and members can be read in any order.
 */
namespace CALBEREL.XPhone.DesktopSharing {
    /// <summary>
    /// The class declares only static members, so callers use it without creating an instance. Keys
    /// are string literals, so renaming a member here leaves the key it looks up unchanged. A key
    /// edited here must still match an entry stored under the XPhoneDesktopSharing module.
    /// </summary>
    internal sealed class ResX {
        
        /// <summary>
        /// GetString is called again on every read and nothing is cached in this class, so each
        /// access returns whatever ATResourceServices yields at that moment.
        /// </summary>
        public static string Ids_WdsSharer_StartPresentationCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_StartPresentationCmdText");
            }
        }
        
        /// <summary>
        /// Each read runs `new`, so two reads give two distinct ATResourceString objects that carry
        /// the same module name and key. The key is the string property's name without the Obj
        /// suffix, a pattern every Obj member here follows.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_StartPresentationCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_StartPresentationCmdText");
            }
        }
        
        /// <summary>
        /// This uses its own key, separate from the command text above, so both the Cmd and the
        /// Tooltip entry must exist for the pair to resolve.
        /// </summary>
        public static string Ids_WdsSharer_StartPresentationTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_StartPresentationTooltipText");
            }
        }
        
        /// <summary>
        /// This is the Obj twin of the tooltip text. It passes the identical key literal, so
        /// editing one of the two literals without the other would make them resolve different
        /// entries.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_StartPresentationTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_StartPresentationTooltipText");
            }
        }
        
        /// <summary>
        /// This is a separate key from the plain start tooltip. Choosing between the two texts is
        /// left to the caller, because nothing here checks any condition.
        /// </summary>
        public static string Ids_WdsSharer_CantStartPresentationWithBlockedPersonTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_CantStartPresentationWithBlockedPersonTooltipText");
            }
        }
        
        /// <summary>
        /// This constructs an ATResourceString for the blocked-person tooltip key and passes no
        /// argument array, unlike the five templated members further down.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_CantStartPresentationWithBlockedPersonTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_CantStartPresentationWithBlockedPersonTooltipText");
            }
        }
        
        /// <summary>
        /// The stop command text is looked up under its own key. Start and stop share no key, so
        /// each needs its own resource entry.
        /// </summary>
        public static string Ids_WdsSharer_StopPresentationCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_StopPresentationCmdText");
            }
        }
        
        /// <summary>
        /// This builds the object form of the stop command text on every read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_StopPresentationCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_StopPresentationCmdText");
            }
        }
        
        /// <summary>
        /// The stop tooltip comes from GetString, read fresh on each access like every plain
        /// property here.
        /// </summary>
        public static string Ids_WdsSharer_StopPresentationTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_StopPresentationTooltipText");
            }
        }
        
        /// <summary>
        /// This is the object twin of the stop tooltip, with the same module name and key literal.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_StopPresentationTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_StopPresentationTooltipText");
            }
        }
        
        /// <summary>
        /// The viewer-side texts use the Ids_WdsViewer_ prefix instead of Ids_WdsSharer_. The
        /// prefix is part of the key string itself, not something added by this class.
        /// </summary>
        public static string Ids_WdsViewer_OpenCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_OpenCmdText");
            }
        }
        
        /// <summary>
        /// Each read returns a new ATResourceString for the viewer open command key.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_OpenCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_OpenCmdText");
            }
        }
        
        /// <summary>
        /// This reads the viewer open tooltip through GetString with the module name repeated as a
        /// literal. Moving these texts to another module would mean changing this literal in every
        /// member.
        /// </summary>
        public static string Ids_WdsViewer_OpenTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_OpenTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_OpenTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_OpenTooltipText");
            }
        }
        
        /// <summary>
        /// The viewer close command text follows the same Cmd/Tooltip key pairing as the open
        /// command above.
        /// </summary>
        public static string Ids_WdsViewer_CloseCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_CloseCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_CloseCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_CloseCmdText");
            }
        }
        
        /// <summary>
        /// The close tooltip key is looked up independently of the close command key.
        /// </summary>
        public static string Ids_WdsViewer_CloseTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_CloseTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_CloseTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_CloseTooltipText");
            }
        }
        
        /// <summary>
        /// Format receives the module name, the key and an array whose only element is arg0. If
        /// arg0 is the int 7, the array holds the boxed 7. If arg0 is null, the array is still one
        /// element long and holds null, so Format always gets exactly one argument slot.
        /// </summary>
        public static string Ids_Wds_PresentationOpenedByMember(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneDesktopSharing", "Ids_Wds_PresentationOpenedByMember", new object[] { arg0 });
        }
        
        /// <summary>
        /// The Obj form stores the same one-element array in the ATResourceString rather than a
        /// formatted string, so the value of arg0 is taken at construction time.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_PresentationOpenedByMemberObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_PresentationOpenedByMember", new object[] { arg0 });
        }
        
        /// <summary>
        /// This matches the opened-by-member template in shape: one argument, wrapped in a fresh
        /// single-element array on every call.
        /// </summary>
        public static string Ids_Wds_PresentationClosedByMember(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneDesktopSharing", "Ids_Wds_PresentationClosedByMember", new object[] { arg0 });
        }
        
        /// <summary>
        /// A new array and a new ATResourceString are allocated on each call, so objects built with
        /// different arguments stay independent of each other.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_PresentationClosedByMemberObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_PresentationClosedByMember", new object[] { arg0 });
        }
        
        /// <summary>
        /// This plain text takes no argument. Its key uses the shorter Ids_Wds_ prefix, which is
        /// shared by both sharer and viewer status texts.
        /// </summary>
        public static string Ids_Wds_ViewerIsConnected {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerIsConnected");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerIsConnectedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerIsConnected");
            }
        }
        
        /// <summary>
        /// This key is looked up with GetString and receives no arguments, so any text stored for
        /// it is returned without formatting by this class.
        /// </summary>
        public static string Ids_Wds_ViewerDisconnectingWait {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerDisconnectingWait");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerDisconnectingWaitObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerDisconnectingWait");
            }
        }
        
        /// <summary>
        /// Ids_Wds_ViewerConnectingWait and Ids_Wds_ViewerConnecting below are distinct keys.
        /// Swapping the two members would silently show the other entry.
        /// </summary>
        public static string Ids_Wds_ViewerConnectingWait {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerConnectingWait");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerConnectingWaitObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerConnectingWait");
            }
        }
        
        /// <summary>
        /// This is the plain connecting text, with a key separate from the wait variant above.
        /// </summary>
        public static string Ids_Wds_ViewerConnecting {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerConnecting");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerConnectingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerConnecting");
            }
        }
        
        /// <summary>
        /// The cannot-connect text is read through GetString on each access.
        /// </summary>
        public static string Ids_Wds_ViewerCannotConnect {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerCannotConnect");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerCannotConnectObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerCannotConnect");
            }
        }
        
        /// <summary>
        /// This is the sharer-already-active text, a plain lookup with no argument.
        /// </summary>
        public static string Ids_Wds_SharerAlreadyActive {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerAlreadyActive");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerAlreadyActiveObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerAlreadyActive");
            }
        }
        
        /// <summary>
        /// This is the sharer-cannot-open text. Like every member here, it only resolves a text and
        /// does not inspect the sharer's state.
        /// </summary>
        public static string Ids_Wds_SharerCannotOpen {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotOpen");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerCannotOpenObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotOpen");
            }
        }
        
        /// <summary>
        /// This returns the text for the change-direction key. Any question-and-answer handling is
        /// up to the caller, since this member only returns a string.
        /// </summary>
        public static string Ids_Wds_AskForChangeDirection {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_AskForChangeDirection");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_AskForChangeDirectionObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_AskForChangeDirection");
            }
        }
        
        /// <summary>
        /// The opening-wait and closing-wait texts below are separate keys under the same module.
        /// </summary>
        public static string Ids_Wds_SharerOpeningWait {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerOpeningWait");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerOpeningWaitObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerOpeningWait");
            }
        }
        
        /// <summary>
        /// This is the closing-wait text, read fresh on every access.
        /// </summary>
        public static string Ids_Wds_SharerClosingWait {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerClosingWait");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerClosingWaitObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerClosingWait");
            }
        }
        
        /// <summary>
        /// Ids_Wds_NoLicense takes no argument. It is distinct from the templated
        /// Ids_Wds_MemberHasNoLicence family further down, whose key is spelled differently.
        /// </summary>
        public static string Ids_Wds_NoLicense {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_NoLicense");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_NoLicenseObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_NoLicense");
            }
        }
        
        /// <summary>
        /// The control-level texts come in four keys: View and Interact, each with a Cmd and a
        /// Tooltip entry.
        /// </summary>
        public static string Ids_WdsSharer_SetCtrlLevelViewCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelViewCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_SetCtrlLevelViewCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelViewCmdText");
            }
        }
        
        /// <summary>
        /// This is the tooltip for the View control level, paired with the command text above.
        /// </summary>
        public static string Ids_WdsSharer_SetCtrlLevelViewTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelViewTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_SetCtrlLevelViewTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelViewTooltipText");
            }
        }
        
        /// <summary>
        /// This is the Interact command text, the counterpart of the View command under its own
        /// key.
        /// </summary>
        public static string Ids_WdsSharer_SetCtrlLevelInteractCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelInteractCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_SetCtrlLevelInteractCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelInteractCmdText");
            }
        }
        
        /// <summary>
        /// This is the Interact tooltip, which completes the four control-level keys.
        /// </summary>
        public static string Ids_WdsSharer_SetCtrlLevelInteractTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelInteractTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_SetCtrlLevelInteractTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_SetCtrlLevelInteractTooltipText");
            }
        }
        
        /// <summary>
        /// This is a plain error text for the control-level keys above, with no argument passed.
        /// </summary>
        public static string Ids_Wds_CannotSetCtrlLevel {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_CannotSetCtrlLevel");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_CannotSetCtrlLevelObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_CannotSetCtrlLevel");
            }
        }
        
        /// <summary>
        /// The smart-sizing texts split On and Off into separate keys, each with a Cmd and a
        /// Tooltip entry, four keys in all.
        /// </summary>
        public static string Ids_WdsViewer_SmartSizingOnCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOnCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_SmartSizingOnCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOnCmdText");
            }
        }
        
        /// <summary>
        /// This is the tooltip for the smart-sizing On command.
        /// </summary>
        public static string Ids_WdsViewer_SmartSizingOnTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOnTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_SmartSizingOnTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOnTooltipText");
            }
        }
        
        /// <summary>
        /// This is the Off command text. Neither the On nor the Off member is chosen here; the
        /// caller picks one.
        /// </summary>
        public static string Ids_WdsViewer_SmartSizingOffCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOffCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_SmartSizingOffCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOffCmdText");
            }
        }
        
        /// <summary>
        /// This is the Off tooltip, read through GetString on every access.
        /// </summary>
        public static string Ids_WdsViewer_SmartSizingOffTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOffTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_SmartSizingOffTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_SmartSizingOffTooltipText");
            }
        }
        
        /// <summary>
        /// This is a plain error text for the smart-sizing keys.
        /// </summary>
        public static string Ids_Wds_CannotSetSmartSizing {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_CannotSetSmartSizing");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_CannotSetSmartSizingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_CannotSetSmartSizing");
            }
        }
        
        /// <summary>
        /// This is the hide-area command text for the viewer.
        /// </summary>
        public static string Ids_WdsViewer_HideAreaCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_HideAreaCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_HideAreaCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_HideAreaCmdText");
            }
        }
        
        /// <summary>
        /// This is the hide-area tooltip, a separate key from the command text.
        /// </summary>
        public static string Ids_WdsViewer_HideAreaTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsViewer_HideAreaTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsViewer_HideAreaTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsViewer_HideAreaTooltipText");
            }
        }
        
        /// <summary>
        /// This is a plain error text for the hide-area key.
        /// </summary>
        public static string Ids_Wds_CannotHideArea {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_CannotHideArea");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_CannotHideAreaObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_CannotHideArea");
            }
        }
        
        /// <summary>
        /// This is a one-argument template. If arg0 is "Anna", Format is called with new object[] {
        /// "Anna" }. What the stored text does with that element depends on the resource, not on
        /// this class.
        /// </summary>
        public static string Ids_Wds_MemberHasNoLicence(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneDesktopSharing", "Ids_Wds_MemberHasNoLicence", new object[] { arg0 });
        }
        
        /// <summary>
        /// The Obj form keeps the argument array inside the ATResourceString it creates.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberHasNoLicenceObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberHasNoLicence", new object[] { arg0 });
        }
        
        /// <summary>
        /// This is a separate no-argument key with the _Unknown suffix. It is not a fallback chosen
        /// by this class, because nothing here tests arg0.
        /// </summary>
        public static string Ids_Wds_MemberHasNoLicence_Unknown {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_MemberHasNoLicence_Unknown");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberHasNoLicence_UnknownObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberHasNoLicence_Unknown");
            }
        }
        
        /// <summary>
        /// This is another one-argument template, wrapped in a single-element array like the
        /// others.
        /// </summary>
        public static string Ids_Wds_MemberNotAvailable(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneDesktopSharing", "Ids_Wds_MemberNotAvailable", new object[] { arg0 });
        }
        
        /// <summary>
        /// This is the object twin of the member-not-available template. It allocates a new array
        /// on each call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberNotAvailableObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberNotAvailable", new object[] { arg0 });
        }
        
        /// <summary>
        /// This is the _Unknown variant of the member-not-available key, read with GetString and no
        /// arguments.
        /// </summary>
        public static string Ids_Wds_MemberNotAvailable_Unknown {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_MemberNotAvailable_Unknown");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberNotAvailable_UnknownObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberNotAvailable_Unknown");
            }
        }
        
        /// <summary>
        /// This is a plain text for the send-invitation key, with no argument.
        /// </summary>
        public static string Ids_Wds_SharerCannotSendInvitation {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotSendInvitation");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerCannotSendInvitationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotSendInvitation");
            }
        }
        
        /// <summary>
        /// This is the last of the five templated members. It has the same single-argument shape,
        /// with a null arg0 giving a one-element array holding null.
        /// </summary>
        public static string Ids_Wds_MemberNotPossible(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneDesktopSharing", "Ids_Wds_MemberNotPossible", new object[] { arg0 });
        }
        
        /// <summary>
        /// This builds an ATResourceString for the member-not-possible key with the argument array
        /// attached.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberNotPossibleObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberNotPossible", new object[] { arg0 });
        }
        
        /// <summary>
        /// This is the no-argument _Unknown counterpart of the member-not-possible template.
        /// </summary>
        public static string Ids_Wds_MemberNotPossible_Unknown {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_MemberNotPossible_Unknown");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_MemberNotPossible_UnknownObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_MemberNotPossible_Unknown");
            }
        }
        
        /// <summary>
        /// The pause and resume error texts are separate plain keys.
        /// </summary>
        public static string Ids_Wds_SharerCannotPause {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotPause");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerCannotPauseObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotPause");
            }
        }
        
        /// <summary>
        /// This is the resume error text, read fresh on each access.
        /// </summary>
        public static string Ids_Wds_SharerCannotResume {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotResume");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_SharerCannotResumeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_SharerCannotResume");
            }
        }
        
        /// <summary>
        /// ViewerCtrlLevelInteract and ViewerCtrlLevelNone below are distinct from the
        /// Ids_WdsSharer_SetCtrlLevel command keys, even though both sets relate to control levels.
        /// </summary>
        public static string Ids_Wds_ViewerCtrlLevelInteract {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerCtrlLevelInteract");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerCtrlLevelInteractObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerCtrlLevelInteract");
            }
        }
        
        /// <summary>
        /// This is the None control-level text for the viewer, a plain lookup.
        /// </summary>
        public static string Ids_Wds_ViewerCtrlLevelNone {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ViewerCtrlLevelNone");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ViewerCtrlLevelNoneObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ViewerCtrlLevelNone");
            }
        }
        
        /// <summary>
        /// Four resolution keys follow: single and all-displays, each with a short form and a
        /// Message form.
        /// </summary>
        public static string Ids_WdsSharer_DisplayResolutionTooHigh {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayResolutionTooHigh");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_DisplayResolutionTooHighObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayResolutionTooHigh");
            }
        }
        
        /// <summary>
        /// This is the all-resolutions variant of the short text, under its own key.
        /// </summary>
        public static string Ids_WdsSharer_DisplayAllResolutionsTooHigh {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayAllResolutionsTooHigh");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_DisplayAllResolutionsTooHighObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayAllResolutionsTooHigh");
            }
        }
        
        /// <summary>
        /// The Message suffix marks a separate key from the short DisplayResolutionTooHigh text
        /// above, so changing one entry does not affect the other.
        /// </summary>
        public static string Ids_WdsSharer_DisplayResolutionTooHighMessage {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayResolutionTooHighMessage");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_DisplayResolutionTooHighMessageObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayResolutionTooHighMessage");
            }
        }
        
        /// <summary>
        /// This is the Message form of the all-resolutions key.
        /// </summary>
        public static string Ids_WdsSharer_DisplayAllResolutionsTooHighMessage {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayAllResolutionsTooHighMessage");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_DisplayAllResolutionsTooHighMessageObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_DisplayAllResolutionsTooHighMessage");
            }
        }
        
        /// <summary>
        /// The reconnect prompt and its Yes and No texts are three separate keys that share the
        /// ReconnectWebMeeting stem.
        /// </summary>
        public static string Ids_Wds_AskForReconnectWebMeeting {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_AskForReconnectWebMeeting");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_AskForReconnectWebMeetingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_AskForReconnectWebMeeting");
            }
        }
        
        /// <summary>
        /// This is the Yes text, resolved independently of the prompt.
        /// </summary>
        public static string Ids_Wds_ReconnectWebMeetingYes {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ReconnectWebMeetingYes");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ReconnectWebMeetingYesObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ReconnectWebMeetingYes");
            }
        }
        
        /// <summary>
        /// This is the No text, the third of the reconnect keys.
        /// </summary>
        public static string Ids_Wds_ReconnectWebMeetingNo {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_Wds_ReconnectWebMeetingNo");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Wds_ReconnectWebMeetingNoObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_Wds_ReconnectWebMeetingNo");
            }
        }
        
        /// <summary>
        /// This is the critical-error text for the sharer, read through GetString on each access.
        /// </summary>
        public static string Ids_WdsSharer_CriticalError {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneDesktopSharing", "Ids_WdsSharer_CriticalError");
            }
        }
        
        /// <summary>
        /// This is the object form of the critical-error text, built new on every read like every
        /// other Obj member.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WdsSharer_CriticalErrorObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneDesktopSharing", "Ids_WdsSharer_CriticalError");
            }
        }
    }
}
