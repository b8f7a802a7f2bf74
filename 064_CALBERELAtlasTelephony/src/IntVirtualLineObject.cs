/*
 * Represents a virtual telephony line that is stored as a directory object, and decides for each
 * named right whether the current caller may act on the line or see its state. Most AC methods
 * take an a_bThrow flag and route each check through AccessCheckNoThrow or AccessCheckAutoThrow;
 * on failure, ThrowSecurityException either returns quietly or raises an ATTSecurityException. The
 * ACMask methods instead clear the bits of state, mode, flag and feature values that the caller
 * may not see, and most of them let owners through unchanged. Lines whose stored type value is 8
 * go through HasSystemAccess instead of a rights lookup, and conference checks are sent to a
 * remote module service. When a check involves another party, its number is resolved to virtual
 * lines through VirtualLineManager and the check is repeated on each line found.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony
{
    // These ATRight attributes declare the right names that the access-check methods below pass as
    // plain strings, so renaming a right here means renaming it at every call site too. Each right
    // takes its display name and description from resource ids and lists the same two privileges.
    [ATRight("VirtualLine.Owner", DisplNameIds = "TelephonySrvExport:ids_rightVLOwnerName", DescriptionIds = "TelephonySrvExport:ids_rightVLOwnerDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.Monitor", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.DialExternal", DisplNameIds = "TelephonySrvExport:ids_rightVLDialExternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLDialExternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.DialInternal", DisplNameIds = "TelephonySrvExport:ids_rightVLDialInternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLDialInternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.Pickup", DisplNameIds = "TelephonySrvExport:ids_rightVLPickupName", DescriptionIds = "TelephonySrvExport:ids_rightVLPickupDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.Drop", DisplNameIds = "TelephonySrvExport:ids_rightVLDropName", DescriptionIds = "TelephonySrvExport:ids_rightVLDropDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.RedirectExternal", DisplNameIds = "TelephonySrvExport:ids_rightVLRedirectExternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLRedirectExternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.RedirectInternal", DisplNameIds = "TelephonySrvExport:ids_rightVLRedirectInternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLRedirectInternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.Transfer", DisplNameIds = "TelephonySrvExport:ids_rightVLTransferName", DescriptionIds = "TelephonySrvExport:ids_rightVLTransferDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorLineState", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorLineStateName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorLineStateDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorCallState", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorCallStateName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorCallStateDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorNumbers", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorNumbersName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorNumbersDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorNumbersWhileSignalling", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorNumbersWhileSignallingName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorNumbersWhileSignallingDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorNumbersAfterTeamPickup", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorNumbersAfterTeamPickupName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorNumbersAfterTeamPickupDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorForwardingState", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorForwardingStateName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorForwardingStateDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorForwardingNumbers", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorForwardingNumbersName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorForwardingNumbersDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.SetForwardingExternal", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorSetForwardingExternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorSetForwardingExternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.SetForwardingInternal", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorSetForwardingInternalName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorSetForwardingInternalDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.TeamPickup", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorTeamPickupName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorTeamPickupDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATRight("VirtualLine.MonitorPartnerCalls", DisplNameIds = "TelephonySrvExport:ids_rightVLMonitorPartnerCallsName", DescriptionIds = "TelephonySrvExport:ids_rightVLMonitorPartnerCallsDescr", Privileges = new string[] { "XSPrivilegAllAllowed", "VirtualLine.Privileg.AllAllowed" })]
    [ATDirectoryClass("calberelAtlasVirtualLine", GenerateSchema = false)]
    public class IntVirtualLineObject : ATDirectoryClassConfig
    {
        // Persisted line type, kept as a raw uint. VirtualLineType casts it to and from
        // enumVirtualLineType, and the value 8 makes every access check below use HasSystemAccess
        // instead of the normal rights lookup.
        [ATDirectoryClassMember("calberelAtlasVirtualLine_VirtualLineType")]
        uint m_virtualLineType;
        // Rights that a telephony write admin of the line's branch is granted without holding them
        // on the line. HasAdminAccess(string) consults this list, so any right not listed here
        // always needs a real rights check on the parent object.
        static readonly String[] s_adminAllowedAccessRights = new String[] { "VirtualLine.MonitorForwardingNumbers", "VirtualLine.MonitorForwardingState", "VirtualLine.MonitorLineState", "VirtualLine.SetForwardingExternal", "VirtualLine.SetForwardingInternal" };

        // One config manager shared by all instances. Only its DialParamManager is used: for the
        // server-internal number test and for the internal number hash used in the retry lookup.
        private static ATTConfigManager m_cfg = new ATTConfigManager(true);
        // The enumCallInfo bits that ACMaskCallInfos treats as carrying call numbers. They are
        // cleared together when the caller holds none of the three number-monitoring rights.
        private const enumCallInfo m_maskCallInfoNumbers = (enumCallInfo)0x707E0;
        // Cached connection to the module service. Read it only through ACService, which renews it
        // when it is missing or disconnected.
        ATContractWrapper<IATTModuleService> m_acService;
        //------------------------------
        public IntVirtualLineObject()
        {
        }

        // Loads the stored attributes for the given guid through the base Read, so Name, type and
        // parent are filled once construction finishes.
        public IntVirtualLineObject(ATGuid a_guid)
        {
            Read(a_guid);
        }
        //------------------------------
        public ATGuid Guid
        {
            get { return this.ObjectGuid; }
        }

        public ATGuid ParentGuid
        {
            get
            {
                // Lines owned by the system user report their parent directory object, and every
                // other line reports its owning user. This value can therefore differ from
                // GetRoleParentGuid, which always returns the parent object used for rights
                // checks.
                return (this.Owner == ATServices.UserXSSystemGuid) ? this.ParentObjectGuid : this.Owner;
            }
        }

        public ATGuid BranchGuid
        {
            get
            {
                // The branch guid is parsed from the DN on first read and then cached. An empty
                // guid means "not yet computed", so if the DN yields no branch, the parse is
                // repeated on every read.
                if (m_branchGuid.IsEmptyGuid)
                    m_branchGuid = ATBranch.GetBranchGuidFromDN(base.DN);
                return m_branchGuid;
            }
        }
        //------------------------------
        ATGuid m_branchGuid = ATGuid.EmptyGuid();

        //------------------------------
        [ATDirectoryClassMember("calberelAtlasVirtualLine_Name", 256, Index = true)]
        string m_name = "";
        public string Name
        {
            get { return m_name; }
            // A null assignment is stored as an empty string, so Name never returns null and the
            // indexed directory attribute is never null.
            set { m_name = (value != null) ? value : ""; }
        }

        public enumVirtualLineType VirtualLineType
        {
            // The cast performs no range check; any stored uint comes back as an
            // enumVirtualLineType value, even one the enum does not name.
            get { return (enumVirtualLineType)m_virtualLineType; }
            set { m_virtualLineType = (uint)value; }
        }
        //------------------------------
        #region -------------- security --------------
        #region -------------- AC public --------------

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameOwner'
        /// </summary>
        public bool ACOwner(bool a_bThrow)
        {
            // Shape shared by most AC methods: AccessCheckAutoThrow returns a bool when a_bThrow
            // is false, or throws on denial when it is true. The catch hands any exception to
            // ThrowSecurityException, which does nothing without a_bThrow; whenever it does not
            // throw, the method ends at return false.
            try
            {
                return AccessCheckAutoThrow("VirtualLine.Owner", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitor'
        /// </summary>
        public bool ACMonitor(bool a_bThrow)
        {
            try
            {
                // Same shape as ACOwner, for the general Monitor right.
                return AccessCheckAutoThrow("VirtualLine.Monitor", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameDialInternal' or 'RightNameDialExternal'
        /// </summary>
        public bool ACDial(ATTCallNumber a_number, bool a_bThrow)
        {
            try
            {
                // The right depends on the dialled number. Null or empty numbers, internal and
                // tie-line numbers, and numbers the dial parameters call server-internal all need
                // DialInternal. Every other number needs DialExternal, including one whose test
                // threw.
                if (IsServerInternalNumber(a_number))
                    return AccessCheckAutoThrow("VirtualLine.DialInternal", a_bThrow);
                else
                    return AccessCheckAutoThrow("VirtualLine.DialExternal", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameDrop'
        /// </summary>
        public bool ACDrop(bool a_bThrow)
        {
            try
            {
                // Same shape as ACOwner, for the Drop right.
                return AccessCheckAutoThrow("VirtualLine.Drop", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNamePickup'
        /// </summary>
        public bool ACPickup(bool a_bThrow)
        {
            try
            {
                // Same shape as ACOwner, for the Pickup right.
                return AccessCheckAutoThrow("VirtualLine.Pickup", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameTransfer'
        ///  - if a_nMode also user has right 'RightNameRedirect'
        /// </summary>
        public bool ACTransfer(enumTransferModes a_nMode, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, bool a_bThrow)
        {
            try
            {
                // The call state, history and flag parameters are not read; the mode alone picks
                // the right.
                switch (a_nMode)
                {
                    case enumTransferModes.TRANSFER_CONFERENCE_REDIRECT:
                        // Conference redirect is always refused. The NotSupportedException is
                        // caught below; with a_bThrow it becomes a wrapped ATTSecurityException,
                        // and without it the method returns false.
                        throw new NotSupportedException();

                    case enumTransferModes.TRANSFER_REDIRECT:
                        // No target number is given, so the redirect destination is unknown and
                        // both redirect rights are required. The && stops at the first false, and
                        // with a_bThrow the first denial throws.
                        return AccessCheckAutoThrow("VirtualLine.RedirectInternal", a_bThrow)
                            && AccessCheckAutoThrow("VirtualLine.RedirectExternal", a_bThrow);

                    default:
                        // Every other transfer mode needs only the Transfer right.
                        return AccessCheckAutoThrow("VirtualLine.Transfer", a_bThrow);
                }
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameTransfer'<br/>
        ///  - if a_nMode also user has right 'RightNameRedirect'<br/>
        ///  - if a_target also user has right 'RightNameDial'
        /// </summary>
        public bool ACTransfer(enumTransferModes a_nMode, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_target, bool a_bTryFindTargetLine, bool a_bThrow)
        {
            // Collects the reasons from the per-line checks. It stays null unless target lines
            // were searched and a_bThrow is set, and its text is attached to the exception raised
            // at the end.
            StringBuilder strgDiagnostic = null;
            try
            {
                // A redirect may land on one of this server's virtual lines. Each line found for
                // a_target is first checked with the line-object overload, and the first line that
                // passes grants the redirect without the number-based checks below.
                if (a_bTryFindTargetLine && (a_nMode == enumTransferModes.TRANSFER_REDIRECT))
                {
                    // Passing true retries with the server-internal number hash when the plain
                    // hash finds no line.
                    ArrayList as_targetLines = FindVirtualLines(a_target, true);
                    // First pass is silent, with no throwing and no diagnostics, so a passing line
                    // is found at the lowest cost.
                    foreach (IntVirtualLineObject vtarget in as_targetLines)
                        if (ACTransfer(a_nMode, a_nCallState, a_nCallStateHistory, a_nCallFlags, vtarget, false, null))
                            return true;
                    // The list is walked a second time only when a throw will follow, now with a
                    // StringBuilder so that each line records why it was denied. A line that
                    // passes here still returns true.
                    if (a_bThrow)
                    {
                        strgDiagnostic = new StringBuilder();
                        foreach (IntVirtualLineObject vtarget in as_targetLines)
                            if (ACTransfer(a_nMode, a_nCallState, a_nCallStateHistory, a_nCallFlags, vtarget, false, strgDiagnostic))
                                return true;
                        // Summary reason. For example, if two lines were found and both failed, it
                        // reports the target as denied on 2 target lines; if no lines were found,
                        // the count reads 0.
                        strgDiagnostic.AppendLine(String.Format("ACTransfer(TRANSFER_REDIRECT): target {0} was denied on {1} target lines", ATTCallNumber.Trace(a_target), as_targetLines.Count));
                    }
                }
                // Reached when no target line granted the redirect, or when no line search was
                // asked for.
                switch (a_nMode)
                {
                    case enumTransferModes.TRANSFER_CONFERENCE_REDIRECT:
                        throw new NotSupportedException();

                    case enumTransferModes.TRANSFER_REDIRECT:
                        // The redirect right follows the target number. Internal numbers,
                        // including null or empty ones, need RedirectInternal; all others need
                        // RedirectExternal.
                        if (IsServerInternalNumber(a_target))
                            return AccessCheckAutoThrow("VirtualLine.RedirectInternal", a_bThrow);
                        else
                            return AccessCheckAutoThrow("VirtualLine.RedirectExternal", a_bThrow);

                    case enumTransferModes.TRANSFER_CONFERENCE:
                    case enumTransferModes.TRANSFER_ATTENDED:
                    case enumTransferModes.TRANSFER_WITH_CONFERENCE:
                    case enumTransferModes.TRANSFER_NORMAL_DIFFERENT_CALL:
                        // These modes set up a call to the target, so after Transfer the caller
                        // also needs the Dial right that matches the target number.
                        if (AccessCheckAutoThrow("VirtualLine.Transfer", a_bThrow)) // TAPI 2.1
                        {
                            if (IsServerInternalNumber(a_target))
                                return AccessCheckAutoThrow("VirtualLine.DialInternal", a_bThrow);
                            else
                                return AccessCheckAutoThrow("VirtualLine.DialExternal", a_bThrow);
                        }
                        // Transfer was denied without throwing; the break leads to the final
                        // return false.
                        break;

                    default:
                        return AccessCheckAutoThrow("VirtualLine.Transfer", a_bThrow);
                }
            }
            catch (Exception e)
            {
                // Any reasons gathered by the second pass above are attached to the security
                // exception.
                ThrowSecurityException(a_bThrow, e, (strgDiagnostic != null) ? strgDiagnostic.ToString() : null);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameTransfer'<br/>
        ///  - if a_nMode also user has right 'RightNameRedirect'<br/>
        ///  - if a_target also user has right 'RightNameDial'<br/>
        ///  - if a_target is non-null also user has owner or has right 'RightNameTeamPickup'&nbsp;on&nbsp;a_target
        /// </summary>
        public bool ACTransfer(enumTransferModes a_nMode, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, IntVirtualLineObject a_target, bool a_bThrow, StringBuilder a_diagnostic = null)
        {
            try
            {
                switch (a_nMode)
                {
                    case enumTransferModes.TRANSFER_CONFERENCE_REDIRECT:
                        throw new NotSupportedException();

                    case enumTransferModes.TRANSFER_REDIRECT:
                        // A null target skips the target-line checks and goes straight to the
                        // RedirectInternal check below.
                        if (null != a_target)
                        {
                            // The target line is probed with throwing off, so a failed ownership
                            // check never throws here; it only adds a reason line.
                            if (a_target.ACOwner(false))
                            {
                                // A caller who owns the target line and also holds TeamPickup on
                                // this line is granted the redirect at once.
                                if (AccessCheckNoThrow("VirtualLine.TeamPickup"))
                                    return true;
                                // A StringBuilder is created only when a throw may follow. A
                                // builder passed in by the caller is appended to instead, which is
                                // how the number-based overload gathers reasons across several
                                // lines.
                                if ((null == a_diagnostic) && a_bThrow)
                                    a_diagnostic = new StringBuilder();
                                if (null != a_diagnostic)
                                    a_diagnostic.AppendLine(String.Format("ACTransfer(TRANSFER_REDIRECT): VirtualLine({0}) denied right 'RightNameTeamPickup'", a_target.Guid));
                            }
                            else
                            {
                                if ((null == a_diagnostic) && a_bThrow)
                                    a_diagnostic = new StringBuilder();
                                if (null != a_diagnostic)
                                    a_diagnostic.AppendLine(String.Format("ACTransfer(TRANSFER_REDIRECT): VirtualLine({0}) denied right 'RightNameOwner'", a_target.Guid));
                            }
                        }
                        // A redirect not granted above still succeeds when the caller holds
                        // RedirectInternal on this line. RedirectExternal is never consulted in
                        // this overload.
                        return AccessCheckAutoThrow("VirtualLine.RedirectInternal", a_bThrow);

                    case enumTransferModes.TRANSFER_CONFERENCE:
                    case enumTransferModes.TRANSFER_ATTENDED:
                    case enumTransferModes.TRANSFER_WITH_CONFERENCE:
                    case enumTransferModes.TRANSFER_NORMAL_DIFFERENT_CALL:
                        // With a line object as target, dialling the target is checked as
                        // DialInternal after the Transfer right.
                        return AccessCheckAutoThrow("VirtualLine.Transfer", a_bThrow)   // TAPI 2.1
                            && AccessCheckAutoThrow("VirtualLine.DialInternal", a_bThrow);

                    default:
                        return AccessCheckAutoThrow("VirtualLine.Transfer", a_bThrow);
                }
            }
            catch (Exception e)
            {
                // Reasons gathered here, or passed in by the caller, ride along on the raised
                // exception.
                ThrowSecurityException(a_bThrow, e, (a_diagnostic != null) ? a_diagnostic.ToString() : null);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has own line 
        /// </summary>
        public bool ACLinePickupGroup(string a_pickupGroupID, bool a_bThrow)
        {
            // The group id is not read; pickup through a group needs only ownership of this line.
            return ACOwner(a_bThrow);
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has own line 
        ///  - if a_target is non-null also user has owner or has right 'RightNameTeamPickup&nbsp;on&nbsp;a_target
        /// </summary>
        public bool ACLinePickupDirected(ATTCallNumber a_target, bool a_bThrow)
        {
            try
            {
                // Ownership of this line comes first. ACOwner already converts its own failure, so
                // with a_bThrow the exception leaves here.
                if (!ACOwner(a_bThrow))
                    return false;
                // An undirected pickup needs only ownership of this line.
                if (null == a_target)
                    return true;
                // Only internal targets are resolved to lines. An external target, or an internal
                // one that maps to no line (the loop is skipped), is allowed on ownership alone.
                if (IsServerInternalNumber(a_target))
                {
                    ArrayList as_targetLines = FindVirtualLines(a_target, true);
                    int n_targetCounter = 0;
                    foreach (IntVirtualLineObject vtarget in as_targetLines)
                    {
                        // Only the last candidate is checked with a_bThrow, so earlier failures
                        // stay silent. For example, with three lines found, lines one and two are
                        // probed quietly and line three with a_bThrow; if it fails too, false is
                        // returned or its exception propagates.
                        bool b_throwLast = (++n_targetCounter == as_targetLines.Count);
                        if (ACLinePickupDirected(vtarget, b_throwLast && a_bThrow))
                            return true;
                        if (b_throwLast)
                            return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has own line 
        ///  - if a_target is non-null also user has owner or has right 'RightNameTeamPickup' on a_target
        /// </summary>
        public bool ACLinePickupDirected(IntVirtualLineObject a_target, bool a_bThrow)
        {
            // This ownership check runs outside the try; ACOwner handles its own exception
            // conversion.
            if (!ACOwner(a_bThrow))
                return false;
            try
            {
                // Owning the target line grants directed pickup. Otherwise the TeamPickup right is
                // checked on the target line, not on this one.
                if (a_target.ACOwner(false))
                    return true;
                else
                    return a_target.AccessCheckAutoThrow("VirtualLine.TeamPickup", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitorLineState'
        /// </summary>
        public bool ACGetLineState(bool a_bThrow)
        {
            try
            {
                // Same shape as ACOwner, for the line-state monitoring right.
                return AccessCheckAutoThrow("VirtualLine.MonitorLineState", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitorCallState'
        /// </summary>
        public bool ACGetCallState(bool a_bThrow)
        {
            try
            {
                // Same shape as ACOwner, for the call-state monitoring right.
                return AccessCheckAutoThrow("VirtualLine.MonitorCallState", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitorNumbers'<br/>
        ///  - if a_nCallState has flags in mask 0x183 and a_nCallStateHistory has no flag from 0x003c, user has right 'RightNameMonitorNumbersWhileSignalling'
        ///  - if dynamic rights were not disabled, user has right 'RightNameMonitorNumbersAfterTeamPickup' and owns a line from the relation list
        /// </summary>
        public IntCltConnection.ACResult ACGetCallNumber(enumCallNumbers a_nType, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_partner, ATTCallNumber[] a_teamRelations, bool a_bDisableDynamicRights, bool a_bThrow)
        {
            // The number type and call flags are not read. All number types share three stages:
            // the static right, the signalling right for matching call states and history, and the
            // dynamic team-pickup relations. Each stage probes silently so that a later stage can
            // still grant.
            try
            {
                // succeed if caller has static rights
                if (AccessCheckNoThrow("VirtualLine.MonitorNumbers"))
                    return IntCltConnection.ACResult.enumAllowed;
                // succeed if static rights failed but line has incoming call from internal partner
                if (0 != (a_nCallState & (enumCallStates)0x183) &&
                    0 == (a_nCallStateHistory & (enumCallStates)0x3c) &&
                    AccessCheckNoThrow("VirtualLine.MonitorNumbersWhileSignalling"))
                    return IntCltConnection.ACResult.enumAllowed;
                // succeed if static rights failed but caller is team pickup member relative to any line for which
                //  caller has static rights
                if (!a_bDisableDynamicRights &&
                    AccessCheckNoThrow("VirtualLine.MonitorNumbersAfterTeamPickup"))
                {
                    //  build list of all called numbers and partner 
                    ArrayList as_examine = new ArrayList();
                    // The partner number goes onto the list first, then the team relation numbers;
                    // either source may be null and is then skipped.
                    if (a_partner != null)
                        as_examine.Add(a_partner);
                    if (a_teamRelations != null)
                        as_examine.AddRange(a_teamRelations);
                    //  examine all lines hosting any of the numbers on the list above
                    foreach (ATTCallNumber examine in as_examine)
                    {
                        // Each number is resolved to lines with the internal-hash retry. Owning
                        // any one of those lines grants enumAllowedDynamic, which tells the caller
                        // that the grant came from a relation and not from a static right.
                        ArrayList as_target = FindVirtualLines(examine, true);
                        foreach (IntVirtualLineObject vtarget in as_target)
                            if (vtarget.ACOwner(false))
                                return IntCltConnection.ACResult.enumAllowedDynamic;
                    }
                }
                // Every stage failed. MonitorNumbers is checked once more, this time honouring
                // a_bThrow, so a denial raises the usual security exception; without throwing, the
                // result is enumDenied.
                return AccessCheckAutoThrow("VirtualLine.MonitorNumbers", a_bThrow) ? IntCltConnection.ACResult.enumAllowed : IntCltConnection.ACResult.enumDenied;
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return IntCltConnection.ACResult.enumDenied;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitorForwardState'
        /// </summary>
        public bool ACGetFeatureForward(enumFeatures a_nFeature, bool a_bThrow)
        {
            try
            {
                // Only FWD_ALWAYS and FWD_BUSY can be monitored. For any other feature with
                // a_bThrow, the NotSupportedException is caught and wrapped by
                // ThrowSecurityException; without a_bThrow the method just returns false.
                if ((a_nFeature == enumFeatures.FWD_ALWAYS) ||
                    (a_nFeature == enumFeatures.FWD_BUSY))
                {
                    return AccessCheckAutoThrow("VirtualLine.MonitorForwardingState", a_bThrow);
                }
                else
                {
                    if (a_bThrow)
                        throw new NotSupportedException();
                }
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameMonitorForwardNumber'
        /// </summary>
        public bool ACGetFeatureForwardNumber(enumFeatures a_nFeature, bool a_bThrow)
        {
            try
            {
                // Same feature split as ACGetFeatureForward, guarded by the forwarding-number
                // monitoring right.
                if ((a_nFeature == enumFeatures.FWD_ALWAYS) ||
                    (a_nFeature == enumFeatures.FWD_BUSY))
                {
                    return AccessCheckAutoThrow("VirtualLine.MonitorForwardingNumbers", a_bThrow);
                }
                else
                {
                    if (a_bThrow)
                    {
                        throw new NotSupportedException();
                    }
                }
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right 'RightNameForwardInternal' 
        ///  - if feature to setup is FWD_ALWAYS or FWD_BUSY and the target is external, user has right 'RightNameForwardExternal' instead
        /// </summary>
        public bool ACSetFeatureForward(enumFeatures a_nFeature, ATTCallNumber a_target, bool a_bThrow)
        {
            // The target's number decides between the internal and external forwarding rights. A
            // null or empty target counts as internal and so needs SetForwardingInternal. Features
            // other than the two forwarding kinds are refused, as in ACGetFeatureForward.
            try
            {
                // FWD_ALWAYS and FWD_BUSY both distinguish internal and external targets.
                if (a_nFeature == enumFeatures.FWD_ALWAYS)
                    return AccessCheckAutoThrow(IsServerInternalNumber(a_target) ? "VirtualLine.SetForwardingInternal" : "VirtualLine.SetForwardingExternal", a_bThrow);
                else if (a_nFeature == enumFeatures.FWD_BUSY)
                {
                    if (IsServerInternalNumber(a_target))
                        return AccessCheckAutoThrow("VirtualLine.SetForwardingInternal", a_bThrow);
                    else
                        return AccessCheckAutoThrow("VirtualLine.SetForwardingExternal", a_bThrow);
                }
                else
                {
                    if (a_bThrow)
                    {
                        throw new NotSupportedException();
                    }
                }
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// Check access rights for GetCallInfo().
        /// </summary>
        public IntCltConnection.ACResult ACGetCallInfo(enumCallInfo a_nType, enumCallStates a_nCallState, enumCallStates a_nCallStateHistory, enumCallStateFlags a_nCallFlags, ATTCallNumber a_partner, ATTCallNumber[] a_teamRelations, bool a_bDisableDynamicRights, bool a_bThrow)
        {
            // Maps each info kind to a check. The connected id goes through the partner-calls
            // rights, number-bearing ids go to ACGetCallNumber with the matching number type,
            // switch and divert-made info need ownership, and any other kind falls through to the
            // Monitor right. Only the ACGetCallNumber paths can return enumAllowedDynamic.
            switch (a_nType)
            {
                case enumCallInfo.TEL_CONNECTED_ID:
                    // Only the partner number is passed here; team relations and dynamic rights
                    // play no part for the connected id.
                    if (!ACGetCallInfoPartnerCalls(a_partner, a_bThrow))
                        return IntCltConnection.ACResult.enumDenied;
                    else
                        return IntCltConnection.ACResult.enumAllowed;

                case enumCallInfo.TEL_ASSERTED_ID:
                    return ACGetCallNumber(enumCallNumbers.TEL_ASSERTED_NUMBER, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, a_bDisableDynamicRights, a_bThrow);

                case enumCallInfo.TEL_CALLED_ID:
                    return ACGetCallNumber(enumCallNumbers.TEL_CALLED_NUMBER, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, a_bDisableDynamicRights, a_bThrow);

                // The caller id and the original id are both checked as the original number.
                case enumCallInfo.TEL_CALLER_ID:
                case enumCallInfo.TEL_ORIGINAL_ID:
                    return ACGetCallNumber(enumCallNumbers.TEL_ORIGINAL_NUMBER, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, a_bDisableDynamicRights, a_bThrow);

                // The divert-to id and the redirection id are both checked as the redirection
                // number.
                case enumCallInfo.TEL_DIVERT_TO_ID:
                case enumCallInfo.TEL_REDIRECTION_ID:
                    return ACGetCallNumber(enumCallNumbers.TEL_REDIRECTION_NUMBER, a_nCallState, a_nCallStateHistory, a_nCallFlags, a_partner, a_teamRelations, a_bDisableDynamicRights, a_bThrow);

                case enumCallInfo.TEL_DIVERT_MADE_ID:
                case enumCallInfo.TEL_CALL_OPERATION:
                case enumCallInfo.TEL_SWITCH_INFO:
                case enumCallInfo.TEL_SWITCH_FEATURE:
                    if (!ACOwner(a_bThrow))
                        return IntCltConnection.ACResult.enumDenied;
                    else
                        return IntCltConnection.ACResult.enumAllowed;
            }
            // Info kinds not listed in the switch need only the general Monitor right.
            if (!ACMonitor(a_bThrow))
                return IntCltConnection.ACResult.enumDenied;
            else
                return IntCltConnection.ACResult.enumAllowed;
        }

        /// <summary>
        /// Check access rights for SetCallInfo().
        /// </summary>
        public bool ACSetCallInfo(enumCallInfo a_nType, bool a_bThrow)
        {
            // The info type is ignored; setting any call info needs ownership of this line.
            return ACOwner(a_bThrow);
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right to monitor call numbers
        ///  - also user has owner of own line
        ///  - also user has right 'RightNameMonitorPartnerCalls'
        ///  - if a_partner is non-null also user has right 'RightNameMonitorPartnerCalls' on a line of a_partner
        /// </summary>
        public bool ACGetCallInfoPartnerCalls(ATTCallNumber a_partner, bool a_bThrow)
        {
            // The number check runs with idle states, no partner and dynamic rights disabled, so
            // the team-pickup stage cannot grant it here.
            if (ACGetCallNumber(enumCallNumbers.TEL_ASSERTED_NUMBER, enumCallStates.IDLE, enumCallStates.IDLE, 0, null, null, true, a_bThrow) == IntCltConnection.ACResult.enumDenied)
                return false;
            if (!ACOwner(a_bThrow))
                return false;
            // After the number and ownership checks, PartnerCalls is needed on this line as well.
            // With a_bThrow, each of the three checks throws on its own denial.
            if (!AccessCheckAutoThrow("VirtualLine.MonitorPartnerCalls", a_bThrow))
                return false;
            if (a_partner == null)
                return true;
            try
            {
                // The partner's lines must also grant PartnerCalls. As with directed pickup, only
                // the last candidate is checked with a_bThrow, so only the final denial can raise.
                ArrayList as_target = FindVirtualLines(a_partner, true);
                int n_targetCounter = 0;
                foreach (IntVirtualLineObject vtarget in as_target)
                {
                    bool b_throwLast = (++n_targetCounter == as_target.Count);
                    if (ACGetCallInfoPartnerCalls(vtarget, b_throwLast && a_bThrow))
                        return true;
                    if (b_throwLast)
                        return false;
                }
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            // Reached when the partner number maps to no virtual line. With a_bThrow a fresh
            // ATTSecurityException is thrown; otherwise the partner is denied with false.
            ThrowSecurityException(a_bThrow, null);
            return false;
        }

        /// <summary>
        /// CHECKS:<br/>
        ///  - user has right to monitor call numbers<br/>
        ///  - also user has right 'RightNameMonitorPartnerCalls' on a_target
        /// </summary>
        public bool ACGetCallInfoPartnerCalls(IntVirtualLineObject a_target, bool a_bThrow)
        {
            // The static number check is repeated for this line before the target line is
            // examined.
            if (ACGetCallNumber(enumCallNumbers.TEL_ASSERTED_NUMBER, enumCallStates.IDLE, enumCallStates.IDLE, 0, null, null, true, a_bThrow) == IntCltConnection.ACResult.enumDenied)
                return false;
            try
            {
                // PartnerCalls is checked on the target line's rights, not on this line's.
                return a_target.AccessCheckAutoThrow("VirtualLine.MonitorPartnerCalls", a_bThrow);
            }
            catch (Exception e)
            {
                ThrowSecurityException(a_bThrow, e);
            }
            return false;
        }

        /// <summary>
        /// If you have member access, no masking is required.
        /// If you have no admin access, full masking is required.
        /// If you have no privilege to monitor call states, everything get masked.
        /// If you have no teampickup privilege to call target lines, mask all information based on call target
        /// If you have monitor privileges Partner calls and Monitor call numbers as owner,
        ///        you always get numbers, no teampickup relevant since you own the line.
        /// If you don't have monitor privileges you need privileges Team pickup and partner calls
        ///        for certain line-to-line relations (calling-called)
        /// </summary>
        public enumCallInfo ACMaskCallInfos(enumCallInfo a_infos)
        {
            // The connected-id bit is tested before the owner shortcut, so even owners lose it
            // when they lack PartnerCalls.
            if (enumCallInfo.TEL_CONNECTED_ID == (a_infos & enumCallInfo.TEL_CONNECTED_ID))
            {
                if (!AccessCheckNoThrow("VirtualLine.MonitorPartnerCalls"))
                    a_infos &= ~enumCallInfo.TEL_CONNECTED_ID;
            }

            // Owners receive all remaining bits unchanged.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_infos;

            // Without call-state monitoring, a non-owner sees no call info at all.
            if (!AccessCheckNoThrow("VirtualLine.MonitorCallState"))
                return enumCallInfo.TEL_SWITCH_NONE;
            // The number bits survive if any one of the three number rights is held; a caller with
            // none of them loses all of the bits at once.
            if (0 != (a_infos & m_maskCallInfoNumbers))
                if (!AccessCheckNoThrow("VirtualLine.MonitorNumbers")
                    && !AccessCheckNoThrow("VirtualLine.MonitorNumbersWhileSignalling")
                    && !AccessCheckNoThrow("VirtualLine.MonitorNumbersAfterTeamPickup"))
                    a_infos &= ~m_maskCallInfoNumbers;
            // Callers that reach this point failed the owner check above, so connected id and
            // switch info are cleared here.
            if (0 != (a_infos & (enumCallInfo.TEL_CONNECTED_ID | enumCallInfo.TEL_SWITCH_INFO)))
            {
                if (!AccessCheckNoThrow("VirtualLine.Owner"))
                    a_infos &= ~(enumCallInfo.TEL_CONNECTED_ID | enumCallInfo.TEL_SWITCH_INFO);
            }
            return a_infos;
        }

        /// <summary>
        /// To produce transfer modes, management link must have access check rights to: 
        /// monitor call state, (route) transfer, (route) teampickup and (route) redirect.
        /// </summary>
        public enumTransferModes ACMaskTransferModes(enumTransferModes a_modes)
        {
            // An empty mode set is returned as is, without any rights lookup.
            if (0 == a_modes)
                return a_modes;
            // Owners keep every transfer mode, and non-owners without call-state monitoring keep
            // none.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_modes;
            if (!AccessCheckNoThrow("VirtualLine.MonitorCallState"))
                return enumTransferModes.TRANSFER_NONE;
            // The Transfer right guards the fixed group of mode bits in this mask, and the whole
            // group is cleared when Transfer is missing.
            if (0 != (a_modes & (enumTransferModes)0xFBE))
                if (!AccessCheckNoThrow("VirtualLine.Transfer"))
                    a_modes &= ~(enumTransferModes)0xFBE;
            // Redirect stays available if the caller holds either redirect right or TeamPickup.
            if (0 != (a_modes & enumTransferModes.TRANSFER_REDIRECT))
                if (!AccessCheckNoThrow("VirtualLine.RedirectInternal")
                    && !AccessCheckNoThrow("VirtualLine.RedirectExternal")
                    && !AccessCheckNoThrow("VirtualLine.TeamPickup"))
                    a_modes &= ~enumTransferModes.TRANSFER_REDIRECT;
            return a_modes;
        }

        /// <summary>
        /// To produce complete modes, management link must have access check rights to: 
        /// monitor call state and drop.
        /// </summary>
        public enumCompleteModes ACMaskCompleteModes(enumCompleteModes a_modes)
        {
            // An empty set is returned as is. For non-owners, complete modes are all or nothing:
            // they need both MonitorCallState and Drop, or they get COMPLETE_NONE.
            if (0 == a_modes)
                return a_modes;
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_modes;
            if (!AccessCheckNoThrow("VirtualLine.MonitorCallState")
                || !AccessCheckNoThrow("VirtualLine.Drop"))
                return enumCompleteModes.COMPLETE_NONE;
            return a_modes;
        }

        /// <summary>
        /// To produce call flags, management link must have access check rights to: 
        /// monitor call state, drop, (route) pickup, teampickup, (route) redirect and (route) transfer.
        /// </summary>
        public enumCallStateFlags ACMaskCallFlags(enumCallStateFlags a_flags)
        {
            // Unlike the mode masks, there is no shortcut for an empty value here; owners get
            // every flag, and non-owners without call-state monitoring get zero.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_flags;
            if (!AccessCheckNoThrow("VirtualLine.MonitorCallState"))
                return (enumCallStateFlags)0;
            // Each flag group survives only when a right behind the matching action is held. For
            // example, a non-owner with MonitorCallState and Pickup but no Drop who passes
            // DISCONNECTED|OFFERING gets back OFFERING only.
            if (0 != (a_flags & (enumCallStateFlags.FLAG_DISCONNECTED | enumCallStateFlags.FLAG_DROPPED)))
                if (!AccessCheckNoThrow("VirtualLine.Drop"))
                    a_flags &= ~(enumCallStateFlags.FLAG_DISCONNECTED | enumCallStateFlags.FLAG_DROPPED);
            if (0 != (a_flags & enumCallStateFlags.FLAG_DIALING))
                if (!AccessCheckNoThrow("VirtualLine.DialInternal")
                    && !AccessCheckNoThrow("VirtualLine.DialExternal"))
                    a_flags &= ~enumCallStateFlags.FLAG_DIALING;
            if (0 != (a_flags & enumCallStateFlags.FLAG_OFFERING))
                if (!AccessCheckNoThrow("VirtualLine.Pickup"))
                    a_flags &= ~enumCallStateFlags.FLAG_OFFERING;
            // The on-hold-pending-conference flag survives with any of the four rights that allow
            // moving the call on.
            if (0 != (a_flags & enumCallStateFlags.FLAG_ONHOLDPENDCONF))
                if (!AccessCheckNoThrow("VirtualLine.Transfer")
                    && !AccessCheckNoThrow("VirtualLine.RedirectInternal")
                    && !AccessCheckNoThrow("VirtualLine.RedirectExternal")
                    && !AccessCheckNoThrow("VirtualLine.TeamPickup"))
                    a_flags &= ~enumCallStateFlags.FLAG_ONHOLDPENDCONF;
            return a_flags;
        }

        /// <summary>
        /// Monitor of this mask is not associated with any key, but only state only information is currently deemed allowed vor owners only.
        /// </summary>
        public enumCallStateFlags2 ACMaskCallFlags2(enumCallStateFlags2 a_flags)
        {
            // Only owners see these flags; every other caller gets FLAG2_NONE.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_flags;
            return enumCallStateFlags2.FLAG2_NONE;
        }

        /// <summary>
        /// To produce line flags, management link must have access check rights to: 
        /// monitor line state, dial, teampickup, (route) redirect and (route) transfer.
        /// </summary>
        public enumLineStates ACMaskLineFlags(enumLineStates a_flags)
        {
            // Owners get every line flag, and non-owners without line-state monitoring get
            // TEL_STATE_NONE.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_flags;
            if (!AccessCheckNoThrow("VirtualLine.MonitorLineState"))
                return enumLineStates.TEL_STATE_NONE;
            // Blinking and flashing are removed for every non-owner, whatever rights they hold.
            a_flags &= ~(enumLineStates.TEL_STATE_BLINKING | enumLineStates.TEL_STATE_FLASHING);
            // The dialing state needs either dial right. The conferenced state below needs any one
            // of the four transfer or redirect related rights.
            if (0 != (a_flags & enumLineStates.TEL_STATE_DIALING))
                if (!AccessCheckNoThrow("VirtualLine.DialInternal")
                    && !AccessCheckNoThrow("VirtualLine.DialExternal"))
                    a_flags &= ~enumLineStates.TEL_STATE_DIALING;
            if (0 != (a_flags & enumLineStates.TEL_STATE_CONFERENCED))
                if (!AccessCheckNoThrow("VirtualLine.Transfer")
                    && !AccessCheckNoThrow("VirtualLine.RedirectInternal")
                    && !AccessCheckNoThrow("VirtualLine.RedirectExternal")
                    && !AccessCheckNoThrow("VirtualLine.TeamPickup"))
                    a_flags &= ~enumLineStates.TEL_STATE_CONFERENCED;
            return a_flags;
        }

        /// <summary>
        /// To produce line flags, management link must have access check rights to: 
        /// monitor line state.
        /// </summary>
        public enumLinePickupFlags ACMaskLinePickupFlags(enumLinePickupFlags a_flags)
        {
            // Unlike the other masks, ownership alone is not enough: both Owner and
            // MonitorLineState must be held, or no pickup flags are returned.
            if (!AccessCheckNoThrow("VirtualLine.Owner")
                || !AccessCheckNoThrow("VirtualLine.MonitorLineState"))
                return enumLinePickupFlags.TEL_PICKUPFLAG_NONE;
            return a_flags;
        }

        /// <summary>
        /// To produce features, management link must have access check rights to: 
        /// monitor forwarding state.
        /// </summary>
        public enumFeatures ACMaskFeatures(enumFeatures a_features)
        {
            // Owners get every feature unchanged.
            if (AccessCheckNoThrow("VirtualLine.Owner"))
                return a_features;
            // Non-owners always lose the feature bits in this fixed mask before any rights check
            // is made.
            a_features &= ~(enumFeatures)0xF0F00F;
            // The forwarding bits need the forwarding-state right. For example, a non-owner
            // without it who passes FWD_ALWAYS gets that bit cleared.
            if (0 != (a_features & (enumFeatures.FWD_ALWAYS | enumFeatures.FWD_BUSY)))
                if (!AccessCheckNoThrow("VirtualLine.MonitorForwardingState"))
                    a_features &= ~(enumFeatures.FWD_ALWAYS | enumFeatures.FWD_BUSY);
            return a_features;
        }
        #endregion
        #region --------------- AC private ---------------

        // Three-valued answer. Null means the line is not of type 8, so the normal rights checks
        // apply. For type 8 the answer is true for a system token, for a token whose privilege
        // bits include the privilege checked here, or when the IsSystemLineEnabled hook allows it,
        // and false otherwise.
        private bool? HasSystemAccess()
        {
            if (m_virtualLineType == 8)
            {
                ATSecurityAccessToken token = ATAuthenticationServices.SecurityAccessToken;
                if (token.IsSystem
                    || ((null != token.PrivilegeBits) && token.PrivilegeBits.HasPrivilege(new ATPrivilegeBits(3)))
                    || IsSystemLineEnabled())
                    return true;
                return false;
            }
            return null;
        }
        private ATContractWrapper<IATTModuleService> ACService
        {
            get
            {
                // The cached wrapper is reused while it stays connected. Otherwise a new one is
                // created from the server objects and replaces the old one.
                if (null != m_acService && m_acService.IsConnected)
                    return m_acService;
                m_acService = ATContractWrapper<IATTModuleService>.Create(ATObjectFactory.Instance.ServerObjects);
                return m_acService;
            }
        }

        public enumTransferModes ACMaskConferenceCaps(ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_caps)
        {
            // Type-8 lines with system access keep every capability. Lines of type 8 without it,
            // and all other lines, ask the module service to mask the capabilities for the current
            // user in server context.
            bool? b_systemAccess = HasSystemAccess();
            if (b_systemAccess.HasValue && b_systemAccess.Value)
                return a_caps;

            try
            {
                IATTModuleService service = ACService.Interface;
                ATGuid guidUser = ATAuthenticationServices.ClientIdentity.UserGuid;
                return service.ACMaskConferenceCaps(guidUser.Guid, true /* in server context */, a_guidLine, a_guidCall, a_caps);
            }
            catch { }
            // Any failure of the service call, including a connection error, leaves no conference
            // capability at all.
            return enumTransferModes.TRANSFER_NONE;
        }

        public bool ACConference(ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_action, bool a_bThrow)
        {
            // For type-8 lines, the system-access answer is returned directly, even when it is
            // false, and nothing is thrown. Other lines ask the module service.
            bool? b_systemAccess = HasSystemAccess();
            if (b_systemAccess.HasValue)
                return b_systemAccess.Value;

            bool b_success = false;
            try
            {
                IATTModuleService service = ACService.Interface;
                ATGuid guidUser = ATAuthenticationServices.ClientIdentity.UserGuid;
                b_success = service.ACConference(guidUser.Guid, true /* in server context */, a_guidLine, a_guidCall, a_action);
            }
            catch { }

            // A refused call, or one that threw and was swallowed, raises a fresh security
            // exception only when a_bThrow is set.
            if (!b_success)
                ThrowSecurityException(a_bThrow);
            return b_success;
        }

        public void HasAccessEx(string a_right)
        {
            // Throws on denial and returns normally on success. Type-8 lines accept only system
            // access. Other types are checked against GetRoleParentGuid; the debug branch runs the
            // same check but logs a rights denial and other failures at different levels, then
            // rethrows the exception with its stack intact.
            if (m_virtualLineType == 8)
            {
                //	VirtualLineType_System
                if (HasSystemAccess() != true)
                    throw new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj);
            }
            else if (Log.Client.IsDebugEnabled)
            {
                ATGuid guidTarget = GetRoleParentGuid();
                try
                {
                    base.HasAccessEx(a_right, guidTarget, false);
                }
                catch (ATSecurityExceptionRight e)
                {
                    Log.Client.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntVirtualLineObject.AccessCheck", "AccessCheck '{0}' with parent '{1}' denied: {2}", a_right, guidTarget, e);
                    throw;
                }
                catch (Exception e)
                {
                    Log.Client.LOG_DEBUG("CALBEREL.Atlas.Telephony.IntVirtualLineObject.AccessCheck", "AccessCheck '{0}' with parent '{1}' failed: {2}", a_right, guidTarget, e);
                    throw;
                }
            }
            else
                base.HasAccessEx(a_right, GetRoleParentGuid(), false);
        }

        public bool HasAdminAccess(bool a_bThrow = true)
        {
            // The lambda defers reading BranchGuid, and so parsing the DN, to
            // IsTelephonyWriteAdmin, which decides whether the value is needed.
            return HasAdminAccess(() => BranchGuid, a_bThrow);
        }

        public bool HasAdminAccess(Func<ATGuid> a_funcGetBranchGuid, bool a_bThrow = true)
        {
            // Type-8 lines count as administered only with system access. Every other line asks
            // ATTServices whether the caller is a telephony write admin for the line's branch.
            if (m_virtualLineType == 8)
            {
                //	VirtualLineType_System
                if (HasSystemAccess() != true)
                {
                    ThrowSecurityException(a_bThrow);
                    return false;
                }
                return true;
            }

            return ATTServices.IsTelephonyWriteAdmin(a_funcGetBranchGuid, a_bThrow);
        }

        // Checks in this order: system access for type 8, then the admin shortcut for the rights
        // in s_adminAllowedAccessRights, then the base HasAccess on the parent object. Only the
        // two security exception types become false; any other exception still propagates.
        public bool AccessCheckNoThrow(string a_right)
        {
            try
            {
                if (m_virtualLineType == 8)
                {
                    //	VirtualLineType_System
                    if (HasSystemAccess() != true)
                        return false;
                    return true;
                }
                if (HasAdminAccess(a_right)) return true;

                return HasAccess(a_right, GetRoleParentGuid(), false);
            }
            catch (ATSecurityExceptionRight) { }
            catch (ATTSecurityException) { }
            return false;
        }

        // Without throwing this is AccessCheckNoThrow. With throwing, the admin shortcut is tried
        // first, and HasAccessEx then throws on denial, so reaching the final line means the right
        // was granted.
        public bool AccessCheckAutoThrow(string a_right, bool a_bThrow)
        {
            if (!a_bThrow)
                return AccessCheckNoThrow(a_right);

            if (HasAdminAccess(a_right)) return true;

            HasAccessEx(a_right);
            return true;
        }

        private bool HasAdminAccess(string a_right)
        {
            // A null right is never treated as admin-granted.
            if (a_right == null)
                return false;

            // The list test comes first, so the admin lookup runs only for listed rights; Contains
            // uses default string equality. For example, "VirtualLine.Drop" is not listed, so even
            // a branch admin needs the Drop right itself.
            if (s_adminAllowedAccessRights.Contains(a_right) && HasAdminAccess(false))
                return true;

            return false;
        }
        private bool ThrowSecurityException(bool a_throw, Exception a_exception = null, string a_diagnostic = null)
        {
            // Without a_throw the method returns false and leaves the exception untouched.
            // Otherwise a null or non-security exception is wrapped as the inner exception of a
            // new ATTSecurityException, the diagnostic is appended, and it is thrown. An exception
            // that is already an ATTSecurityException only gets the diagnostic appended, and the
            // method returns true.
            if (!a_throw) return false;
            bool success = true;
            if (!(a_exception is ATTSecurityException))
            {
                a_exception = (null == a_exception) ?
                      new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj)
                    : new ATTSecurityException(ResX.Ids_Ex_sec_FailedObj, a_exception);
                success = false;
            }
            ATTException.AppendDiagnosticData(a_exception, a_diagnostic);
            if (!success)
                throw a_exception;
            return success;
        }

        //------------------------------
        public override ATGuid GetRoleParentGuid()
        {
            // Rights for this line are evaluated on its parent directory object, which HasAccessEx
            // and AccessCheckNoThrow pass as the target.
            return this.ParentObjectGuid;
        }
        #endregion
        #region ------------- extension hooks -------------
        //------------------------------
        protected virtual ArrayList FindVirtualLines(string a_hashLineAddress)
        {
            // Virtual so that a subclass can replace the lookup of lines by line-address hash.
            return VirtualLineManager.Instance.FindVirtualLines(a_hashLineAddress);
        }

        protected override bool EnableUserPrivateContainer()
        {
            // Reports to the base directory class that this object type uses the user private
            // container.
            return true;
        }

        protected virtual ArrayList FindVirtualLines(ATTCallNumber a_number, bool a_retryWithInternalCnoHashCollection = false)
        {
            // A null or empty number yields a new empty list, so the callers' loops simply do
            // nothing.
            if (a_number == null || a_number.IsEmpty)
                return new ArrayList();
            // First lookup uses the number's own hash.
            ArrayList as_vline = VirtualLineManager.Instance.FindVirtualLines(a_number.GetCnoHash(null));
            // The retry with the server-internal hash runs only when the first lookup found
            // nothing and the caller asked for it. An exception during the retry is swallowed and
            // the empty first result is returned.
            if ((0 == as_vline.Count) && a_retryWithInternalCnoHashCollection)
                try
                {
                    as_vline = VirtualLineManager.Instance.FindVirtualLines(m_cfg.DialParamManager.GetServerInternalCnoHash(a_number, true));
                }
                catch
                { }
            return as_vline;
        }

        protected virtual bool IsServerInternalNumber(ATTCallNumber a_number)
        {
            try
            {
                // A null or empty number counts as internal, so checks with no target pick the
                // internal variant of a right.
                if (a_number == null || a_number.IsEmpty)
                    return true;
                // The internal and tie-line flags decide before the dial parameters are consulted.
                if (a_number.IsInternal || a_number.IsTieLine)
                    return true;
                return m_cfg.DialParamManager.IsServerInternalNumber(a_number, true);
            }
            catch
            { }
            // An exception while testing makes the number count as external, so the external
            // variant of a right is checked.
            return false;
        }

        protected virtual bool IsSystemLineEnabled()
        {
            // Default hook for HasSystemAccess on type-8 lines; it grants nothing unless a
            // subclass overrides it.
            return false;
        }
        #endregion
        #endregion
    }
}
