/*
 * Adapts an ITelephonyClient so that selected call, transfer, feature, agent and conference
 * operations go through the wrapped client's InvokeMethod instead of its matching direct member.
 * Each of these calls carries the same fixed set of property name/value pairs, chosen once at
 * construction. A forwarding member passes the stored names and values, the simple member name
 * produced by nameof, and its own arguments in declaration order, and returns the integer that
 * InvokeMethod returns. Every member with out parameters except GetError throws
 * NotImplementedException, as do the connection, line setup, AuxSrv, softphone and FMC members, so
 * only the forwarded operations work through an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;
using JetBrains.Annotations;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Holds no state besides the wrapped client and the two property arrays. All three are
    /// readonly and set once in a constructor, so every forwarded call made through one instance
    /// sends exactly the same properties.
    /// </summary>
    public class ITelephonyClientAutoInvoke :
        ITelephonyClient
    {
        /// <summary>
        /// Receives every forwarded or passed-through call; both constructors reject null, so
        /// members use it without further checks.
        /// </summary>
        private readonly ITelephonyClient Target;
        /// <summary>
        /// Property names sent ahead of each forwarded call. This is null when a null dictionary or
        /// a blank name was given, and that null is handed to InvokeMethod as is, not replaced by
        /// an empty array.
        /// </summary>
        private readonly string[] m_propertyNames;
        /// <summary>
        /// Paired with m_propertyNames by index, so entry i here is the value of name i. Both
        /// constructors set the two arrays together, so this is null exactly when the names array
        /// is null.
        /// </summary>
        private readonly string[] m_propertyValues;
        /// <summary>
        /// Builds the wrapper from any number of properties. A null dictionary means no properties,
        /// while an empty one yields two zero-length arrays, so the two cases reach InvokeMethod
        /// differently: null versus empty.
        /// </summary>
        public ITelephonyClientAutoInvoke(ITelephonyClient a_target, IReadOnlyDictionary<string, string> a_properties)
        {
            // Checked before anything is stored, so no instance can exist without a client; a null
            // dictionary, by contrast, is accepted.
            if (a_target == null)
                throw new ArgumentNullException(nameof(a_target));

            Target = a_target;

            if (a_properties != null)
            {
                // Keys and Values are copied into separate arrays in the order each collection
                // enumerates, and the pairing by index depends on those two orders matching. For a
                // dictionary holding A=1 and B=2 the result is names [A, B] and values [1, 2].
                m_propertyNames = a_properties.Keys.ToArray();
                // ToArray creates new arrays, so changes the caller later makes to the dictionary
                // do not reach calls made through this wrapper.
                m_propertyValues = a_properties.Values.ToArray();
            }
        }
        /// <summary>
        /// Shorthand for exactly one property. A name that is null, empty or only whitespace leaves
        /// both arrays null, so calls then carry no properties and a_propertyValue is dropped.
        /// </summary>
        public ITelephonyClientAutoInvoke(ITelephonyClient a_target, string a_propertyName, string a_propertyValue)
        {
            if (a_target == null)
                throw new ArgumentNullException(nameof(a_target));

            Target = a_target;

            // Only the name is tested; a null a_propertyValue is still stored, giving names [name]
            // and values [null].
            if (!string.IsNullOrWhiteSpace(a_propertyName))
            {
                m_propertyNames = new string[] { a_propertyName };
                m_propertyValues = new string[] { a_propertyValue };
            }
        }
        /// <summary>
        /// Calls the wrapped client's GetError directly, so the error code and description come
        /// back from it unchanged and the stored properties play no part.
        /// </summary>
        public bool GetError(int a_nID, out int a_nTelErrorCode, out string a_sDescription)
        {
            return Target.GetError(a_nID, out a_nTelErrorCode, out a_sDescription);
        }
        /// <summary>
        /// Throws NotImplementedException, like every member here whose body is a single throw;
        /// callers must not route licensing through this wrapper.
        /// </summary>
        public int SetLicenseKey(string a_sKey, string a_sInterface, bool a_bInternal)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Connection members, from here through Disconnect, all throw. The wrapper never connects
        /// or disconnects the wrapped client, so any connection state belongs to that client alone.
        /// </summary>
        public int GetConnectInfo(bool a_bEnableException, out string a_guidConnection, out string[] a_arrEventIPAddress, out int[] a_arrEventPort, out int a_secondsKeepAlive, out int a_secondsAutoReconnect)
        {
            throw new NotImplementedException();
        }
        public int GetDialParams(bool a_bEnableException, out string[] a_arrGuid, out int[] a_arrModifyTime, out string[] a_arrName, out string[] a_arrPBXAddress)
        {
            throw new NotImplementedException();
        }
        public int GetDialParam(string a_guid, bool a_bEnableException, out int a_tModifyTime, out string a_sStream)
        {
            throw new NotImplementedException();
        }
        public int GetDialParamEx(string a_guid, bool a_bEnableException, int a_tCurrentModifyTime, string a_sOptions, out int a_tModifyTime, out string a_sStream)
        {
            throw new NotImplementedException();
        }
        public int InitConnect(string[] a_arrPropName, string[] a_arrPropValue)
        {
            throw new NotImplementedException();
        }
        public int ConnectClt(bool a_bEnableException, int a_millisecondsEventCollectTime)
        {
            throw new NotImplementedException();
        }
        public int ConnectSrv(bool a_bEnableException, int a_millisecondsEventCollectTime)
        {
            throw new NotImplementedException();
        }
        public int Disconnect()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Line enumeration and lookup members, down to GetVirtualLineActiveClients, return data
        /// through out parameters and all throw. Line and call GUIDs passed to the forwarded
        /// members therefore have to be obtained somewhere other than this wrapper.
        /// </summary>
        public int GetVirtualLines(out string[] a_arrGuid, out string[] a_arrName, out int[] a_arrType, out int[] a_arrFlags, out string[] a_arrGuidParent, out int[] a_arrChildIndex)
        {
            throw new NotImplementedException();
        }
        public int GetVirtualLineInfo(string a_guidVirtualLine, out string a_sName, out int a_nType, out int a_nFlags, out string a_guidParent, out int a_nChildIndex)
        {
            throw new NotImplementedException();
        }
        public int GetVirtualLineInfoN(string[] a_arrGuidVirtualLine, out string[] a_arrName, out int[] a_arrType, out int[] a_arrFlags, out string[] a_arrGuidParent, out int[] a_arrChildIndex)
        {
            throw new NotImplementedException();
        }
        public int GetPBXLines(string a_guidVirtualLine, out string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider)
        {
            throw new NotImplementedException();
        }
        public int GetPBXLinesN(string[] a_arrGuidVirtualLine, out int[] a_arrCountLines, out string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider)
        {
            throw new NotImplementedException();
        }
        public int GetActiveLines(string a_guidVirtualLine, out string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider)
        {
            throw new NotImplementedException();
        }
        public int GetPrimaryLine(string a_guidVirtualLine, out string a_guidLine, out string a_sLineName, out string a_sLineAddress, out string a_sProvider)
        {
            throw new NotImplementedException();
        }
        public int GetVirtualLineActiveClients(string a_guidVirtualLine, out string[] a_arrGuidClient, out string[] a_arrGuidUser, out string[] a_arrComputer, out bool[] a_arrOwner, out int[] a_arrClientConnectTime)
        {
            throw new NotImplementedException();
        }
        public int SetVirtualLineName(string a_guidVirtualLine, string a_newName)
        {
            // nameof yields only the bare member name, here "SetVirtualLineName", with no type
            // qualification. Renaming the interface member therefore also changes the string sent
            // to InvokeMethod.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.SetVirtualLineName),
                a_guidVirtualLine,
                a_newName);
        }
        /// <summary>
        /// Line initialisation, opening, updating, closing and capability queries, through
        /// GetLineCapsN, all throw; forwarding starts with the call operations below.
        /// </summary>
        public int InitVirtualLine(string a_guidVirtualLine, bool a_bOwner, bool a_bPrimaryLineOnly, int a_nConfigChangeMode, string a_guidPBXLine, string a_sAddressPBXLine, out string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider)
        {
            throw new NotImplementedException();
        }
        public int InitVirtualLineN(string[] a_arrGuidVirtualLine, bool[] a_arrOwner, bool[] a_arrPrimaryLineOnly, out int[] a_arrCountLines, out string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider, out int[] a_arrErrorID)
        {
            throw new NotImplementedException();
        }
        public int DeinitVirtualLine(string a_guidVirtualLine)
        {
            throw new NotImplementedException();
        }
        public int DeinitVirtualLineN(string[] a_arrGuidVirtualLine)
        {
            throw new NotImplementedException();
        }
        public int GetPBXLineInfo(string a_guidLine, out string a_sLineName, out string a_sLineAddress, out string a_sProvider, out string a_guidDialParam, out int a_tDialParamModifyTime)
        {
            throw new NotImplementedException();
        }
        public int GetPBXLineInfoN(string[] a_arrGuidLine, out string[] a_arrLineName, out string[] a_arrLineAddress, out string[] a_arrProvider, out string[] a_arrGuidDialParam, out int[] a_arrDialParamModifyTime)
        {
            throw new NotImplementedException();
        }
        public int OpenLine(string a_guidVirtualLine, string a_guidLine, int a_nEventFilter, int a_nLineChangeFilter, int a_nPhoneChangeFilter, int a_nFeatureFilter, int a_nAgentChangeFilter, int a_nCallChangeFilter, int a_nCallInfoFilter, int a_nCallNumberFilter, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int OpenLineN(string[] a_arrGuidVirtualLine, string[] a_arrGuidLine, int[] a_arrEventFilter, int[] a_arrLineChangeFilter, int[] a_arrPhoneChangeFilter, int[] a_arrFeatureFilter, int[] a_arrAgentChangeFilter, int[] a_arrCallChangeFilter, int[] a_arrCallInfoFilter, int[] a_arrCallNumberFilter, string[] a_arrAsyncData, out int[] a_arrErrorID)
        {
            throw new NotImplementedException();
        }
        public int CloseLine(string a_guidVirtualLine, string a_guidLine)
        {
            throw new NotImplementedException();
        }
        public int CloseLineN(string[] a_arrGuidVirtualLine, string[] a_arrGuidLine)
        {
            throw new NotImplementedException();
        }
        public int UpdateLine(string a_guidVirtualLine, string a_guidLine, int a_nEventFilter, int a_nLineChangeFilter, int a_nPhoneChangeFilter, int a_nFeatureFilter, int a_nAgentChangeFilter, int a_nCallChangeFilter, int a_nCallInfoFilter, int a_nCallNumberFilter, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int UpdateLineN(string[] a_arrGuidVirtualLine, string[] a_arrGuidLine, int[] a_arrEventFilter, int[] a_arrLineChangeFilter, int[] a_arrPhoneChangeFilter, int[] a_arrFeatureFilter, int[] a_arrAgentChangeFilter, int[] a_arrCallChangeFilter, int[] a_arrCallInfoFilter, int[] a_arrCallNumberFilter, string[] a_arrAsyncData, out int[] a_arrErrorID)
        {
            throw new NotImplementedException();
        }
        public int GetLineCaps(string a_guidVirtualLine, string a_guidLine, out string a_sStringStream)
        {
            throw new NotImplementedException();
        }
        public int GetLineCapsN(string[] a_arrGuidVirtualLine, string[] a_arrGuidLine, out string[] a_arrStringStream)
        {
            throw new NotImplementedException();
        }
        public int MakeCall(string a_guidVirtualLine, string a_guidLine, string a_guidNewCall, string a_sNumber, bool a_bIncognito, string a_sUserUserInfo, string a_sCallData, string a_sAsyncData)
        {
            // No parameter names are sent, only values, so the receiver can identify each argument
            // only by its position: a_guidVirtualLine first, the boolean a_bIncognito fifth,
            // a_sAsyncData eighth and last.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.MakeCall),
                a_guidVirtualLine,
                a_guidLine,
                a_guidNewCall,
                a_sNumber,
                a_bIncognito,
                a_sUserUserInfo,
                a_sCallData,
                a_sAsyncData);
        }
        public int MakePredictiveCall(string a_guidVirtualLine, string a_guidLine, string a_guidNewCall, string a_sNumberA, string a_sNumberB, bool a_bIncognito, string a_sUserUserInfo, string a_sCallData, string a_sAsyncData)
        {
            // Same shape as MakeCall, but with two numbers: a_sNumberA and a_sNumberB take the
            // fourth and fifth slots, which moves a_bIncognito to sixth of nine.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.MakePredictiveCall),
                a_guidVirtualLine,
                a_guidLine,
                a_guidNewCall,
                a_sNumberA,
                a_sNumberB,
                a_bIncognito,
                a_sUserUserInfo,
                a_sCallData,
                a_sAsyncData);
        }
        public int MakeAssistedCall(string a_guidVirtualLine, string a_guidLine, string a_guidNewCall, string a_sNumberA, string a_sNumberB, string a_sNumberCLIP, int a_nAssistedDialFlags, int a_secondsAssistedDialTimeout, string a_sUserUserInfo, string a_sCallData, string a_sAsyncData)
        {
            // Eleven arguments follow the name. The integers a_nAssistedDialFlags and
            // a_secondsAssistedDialTimeout sit seventh and eighth, between a_sNumberCLIP and
            // a_sUserUserInfo.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.MakeAssistedCall),
                a_guidVirtualLine,
                a_guidLine,
                a_guidNewCall,
                a_sNumberA,
                a_sNumberB,
                a_sNumberCLIP,
                a_nAssistedDialFlags,
                a_secondsAssistedDialTimeout,
                a_sUserUserInfo,
                a_sCallData,
                a_sAsyncData);
        }
        public int SetCallInfo(string a_guidVirtualLine, string a_guidLine, string a_guidCall, int a_nType, string a_sValue, string a_sAsyncData)
        {
            // a_nType and a_sValue pass through unchecked; interpreting the type code is left
            // entirely to the receiver of InvokeMethod.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.SetCallInfo),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_nType,
                a_sValue,
                a_sAsyncData);
        }
        public int Dial(string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_sNumber, string a_sAsyncData)
        {
            // Five arguments: the three GUIDs, then the digits in a_sNumber, then a_sAsyncData.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.Dial),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_sNumber,
                a_sAsyncData);
        }
        public int Drop(string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_sUserUserInfo, string a_sAsyncData)
        {
            // Drop sends no options string, while ClearCall below sends the same first four values
            // plus a_sOptions. The two differ in argument count as well as in method name.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.Drop),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_sUserUserInfo,
                a_sAsyncData);
        }
        public int Pickup(string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_sAsyncData)
        {
            // With four arguments this is the shortest forwarded list; it has no options or
            // user-to-user info.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.Pickup),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_sAsyncData);
        }
        public int Complete(string a_guidVirtualLine, string a_guidLine, string a_guidCall, int a_nMode, string a_sUserUserInfo, string a_sOptions, string a_sAsyncData)
        {
            // a_nMode and a_sOptions are forwarded without validation, so an unknown mode is only
            // ever rejected, if at all, by the wrapped client.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues, nameof(ITelephonyClient.Complete),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_nMode,
                a_sUserUserInfo,
                a_sOptions,
                a_sAsyncData);
        }
        public int SetFeature(string a_guidVirtualLine, string a_guidLine, int a_nFeature, int a_nState, string a_sData, string a_sAsyncData)
        {
            // Unlike the call operations, no call GUID is sent. The six arguments are the two line
            // GUIDs, then a_nFeature, a_nState, a_sData and a_sAsyncData.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.SetFeature),
                a_guidVirtualLine,
                a_guidLine,
                a_nFeature,
                a_nState,
                a_sData,
                a_sAsyncData);
        }
        public int Transfer(string a_guidVirtualLine, string a_guidLine, string a_guidCall, int a_nMode, string a_sOptions, string a_sAsyncData)
        {
            // Transfer carries only an existing call plus mode and options; no target is sent,
            // unlike the three variants that follow.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.Transfer),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_nMode,
                a_sOptions,
                a_sAsyncData);
        }
        public int TransferToCall(string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_guidNewCall, string a_guidNewConfCall, int a_nMode, string a_guidCallTarget, string a_sCallData, string a_sOptions, string a_sAsyncData)
        {
            // Ten arguments follow the name. a_guidNewCall and a_guidNewConfCall come before
            // a_nMode, and a_guidCallTarget comes right after it.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.TransferToCall),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_guidNewCall,
                a_guidNewConfCall,
                a_nMode,
                a_guidCallTarget,
                a_sCallData,
                a_sOptions,
                a_sAsyncData);
        }
        public int TransferToNumber(string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_guidNewCall, string a_guidNewConfCall, int a_nMode, string a_sNumberTarget, bool a_bIncognito, string a_sUserUserInfo, string a_sCallData, string a_sOptions, string a_sAsyncData)
        {
            // Twelve arguments, the largest forwarded set in this class. a_nMode is sixth,
            // a_sNumberTarget seventh and the boolean a_bIncognito eighth.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.TransferToNumber),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_guidNewCall,
                a_guidNewConfCall,
                a_nMode,
                a_sNumberTarget,
                a_bIncognito,
                a_sUserUserInfo,
                a_sCallData,
                a_sOptions,
                a_sAsyncData);
        }
        public int TransferToTarget(string a_guidVirtualLine, string a_guidLine, string a_guidCall, int a_nMode, string a_sTarget, string a_sOptions, string a_sAsyncData)
        {
            // The target travels as one free-form string, a_sTarget, in fifth place after a_nMode,
            // instead of as a call GUID or number.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.TransferToTarget),
                a_guidVirtualLine,
                a_guidLine,
                a_guidCall,
                a_nMode,
                a_sTarget,
                a_sOptions,
                a_sAsyncData);
        }
        public int LinePickup(string a_guidVirtualLine, string a_guidLine, string a_guidNewCall, int a_nFlags, string a_sTarget, string a_sUserUserInfo, string a_sCallData, string a_sAsyncData)
        {
            // The third slot holds a_guidNewCall instead of an existing call GUID; the integer
            // a_nFlags follows it, then a_sTarget.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.LinePickup),
                a_guidVirtualLine,
                a_guidLine,
                a_guidNewCall,
                a_nFlags,
                a_sTarget,
                a_sUserUserInfo,
                a_sCallData,
                a_sAsyncData);
        }
        ////////// Über AuxSrv-Dienst //////////////
        public int AuxSrvUpdateEventsServer(int[] a_arrEventIds, int a_nFlags)
        {
            // The three AuxSrv event members all throw; this wrapper neither subscribes to nor
            // fires events.
            throw new NotImplementedException();
        }
        public int AuxSrvUpdateEventsClient(int[] a_arrEventIds, string[] a_arrKeys, int a_nFlags)
        {
            throw new NotImplementedException();
        }
        public int AuxSrvFireEvents(int[] a_arrEventIds, string[] a_arrKeys, enumAuxSrvFlags[] a_arrFlags, string[] a_arrData)
        {
            throw new NotImplementedException();
        }
        ////////// Agenten ////////////
        public int AgentLogin(
             string a_guidVirtualLine
            , string a_guidLine
            , string a_sAgentID
            , string a_sAgentPIN
            , string a_sOptions
            , string a_sAsyncData)
        {
            // a_sAgentPIN travels in the argument list like any other string, fourth of six,
            // together with the stored properties.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.AgentLogin), a_guidVirtualLine, a_guidLine, a_sAgentID, a_sAgentPIN, a_sOptions, a_sAsyncData);
        }
        public int AgentLogoff(
            string a_guidVirtualLine
            , string a_guidLine
            , string a_sAgentID
            , string a_sOptions
            , string a_sAsyncData)
        {
            // Same layout as AgentLogin without the PIN, so a_sOptions moves up to fourth of five.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.AgentLogoff), a_guidVirtualLine, a_guidLine, a_sAgentID, a_sOptions, a_sAsyncData);
        }
        public int SetAgentState(
            string a_guidVirtualLine
            , string a_guidLine
            , string a_sAgentID
            , int a_nNewState
            , string a_sOptions
            , string a_sAsyncData)
        {
            // The new state goes as an int in fourth position, right after a_sAgentID.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.SetAgentState), a_guidVirtualLine, a_guidLine, a_sAgentID, a_nNewState, a_sOptions, a_sAsyncData);
        }
        /// <summary>
        /// Throws; like every member with out parameters other than GetError, it has no path
        /// through InvokeMethod here.
        /// </summary>
        public int SetUserMainLine(string a_guidVirtualLine, string a_sOptions, out string a_guidVirtualMainLine)
        {
            throw new NotImplementedException();
        }
        public int GenerateDigits(
              string a_guidVirtualLine
            , string a_guidLine
            , string a_guidCall
            , string a_sNumber
            , string a_sOptions
            , string a_sAsyncData)
        {
            // a_sNumber carries the digits to generate; it sits fourth, after the call GUID.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.GenerateDigits), a_guidVirtualLine, a_guidLine, a_guidCall, a_sNumber, a_sOptions, a_sAsyncData);
        }
        public int ClearCall(
            string a_guidVirtualLine
            , string a_guidLine
            , string a_guidCall
            , string a_sUserUserInfo
            , string a_sOptions
            , string a_sAsyncData)
        {
            // The same first four values as Drop, plus a_sOptions before a_sAsyncData, for six
            // arguments in total.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.ClearCall), a_guidVirtualLine, a_guidLine, a_guidCall, a_sUserUserInfo, a_sOptions, a_sAsyncData);
        }
        public int SetupConference(
            string a_guidVirtualLine
            , string a_guidLine
            , ATTSetupConference a_data
            , string a_sOptions
            , string a_sAsyncData)
        {
            // The ATTSetupConference value is passed whole as the third argument rather than split
            // into fields, so the receiver must know how to read that type.
            return Target.InvokeMethod(m_propertyNames, m_propertyValues,
                nameof(ITelephonyClient.SetupConference), a_guidVirtualLine, a_guidLine, a_data, a_sOptions, a_sAsyncData);
        }
        public int InvokeMethod(
            [CanBeNull, ItemNotNull] string[] a_arrPropName,
            [CanBeNull, ItemNotNull] string[] a_arrPropValue,
            [NotNull] string a_method,
            [CanBeNull] object[] a_arguments)
        {
            // Passes the caller's own property arrays straight through and ignores m_propertyNames
            // and m_propertyValues. A direct call here does not get the properties given at
            // construction; to send both sets, the caller must merge them first.
            return Target.InvokeMethod(a_arrPropName, a_arrPropValue, a_method, a_arguments);
        }
        //////// Softphone ////////
        public int OpenSoftphone(string a_guidVirtualLine, string a_guidLine, string a_softphoneClass, string a_softphoneConfig, string a_sOptions, string a_sAsyncData)
        {
            // All softphone members throw, including the X variants below that take a phone GUID.
            throw new NotImplementedException();
        }
        public int SetSoftphoneConfig(string a_guidVirtualLine, string a_guidLine, string a_softphoneClass, string a_softphoneConfig, string a_sOptions, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int CloseSoftphone(string a_guidVirtualLine, string a_guidLine, string a_sOptions)
        {
            throw new NotImplementedException();
        }
        public int GetSoftphoneData(string a_guidVirtualLine, string a_guidLine, string a_dataClass, long a_dataId, out ATTSoftphoneData a_data)
        {
            throw new NotImplementedException();
        }
        public int SetSoftphoneData(string a_guidVirtualLine, string a_guidLine, ATTSoftphoneData a_data, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        ////////// FMC ////////////
        public int GetFmcDevice(string a_guidVirtualLine, out Tuple<ATTFmcDeviceTypes, bool> a_activeDevice)
        {
            // Both GetFmcDevice overloads, both SetFmcDevice overloads and the device list and
            // config event members throw; FMC is not available through this wrapper.
            throw new NotImplementedException();
        }
        public int GetFmcDevice(string a_guidVirtualLine, out ATTFmcDeviceSelection a_activeDevice)
        {
            throw new NotImplementedException();
        }
        public int SetFmcDevice(string a_guidVirtualLine, ATTFmcDeviceTypes a_fmcDevice, bool? a_followMe, string a_sSetUserMainLine, string a_sOptions, out Tuple<ATTFmcDeviceTypes, bool> a_activeDevice, out ATGuid? a_guidVirtualMainLine, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int SetFmcDevice(string a_guidVirtualLine, ATTFmcDeviceSelection a_fmcDevice, string a_sSetUserMainLine, string a_sOptions, out ATTFmcDeviceSelection a_activeDevice, out ATGuid? a_guidVirtualMainLine, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int GetFmcDeviceList(string a_guidVirtualLine, out ATTFmcDeviceList a_fmcDeviceList)
        {
            throw new NotImplementedException();
        }
        public int SetFmcDeviceList(string a_guidVirtualLine, ATTFmcDeviceList a_fmcDeviceList, string a_sOptions, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int EnableFmcConfigEvents(ATTFmcConfigEvents a_eventFilter, string a_sOptions)
        {
            throw new NotImplementedException();
        }
        ////////// FMC SIP softphone ////////////
        public int GetSipSoftphoneData(string a_guidVirtualLine, out ATTFmcSipSoftphoneData a_data)
        {
            // The SIP softphone data members throw as well, so their out values are never
            // assigned.
            throw new NotImplementedException();
        }
        public int SetSipSoftphoneData(string a_guidVirtualLine, ATTFmcSipSoftphoneData a_data, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int EnableFmcSipSoftphoneConfigEvents(ATTFmcSipSoftphoneDataEvents a_eventFilter, string a_sOptions)
        {
            throw new NotImplementedException();
        }
        public int OpenSoftphoneX(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_softphoneClass, string a_softphoneConfig, string a_sOptions, string a_sAsyncData)
        {
            // The phone-scoped X variants throw like their plain counterparts, whatever
            // a_guidPhone holds.
            throw new NotImplementedException();
        }
        public int SetSoftphoneConfigX(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_softphoneClass, string a_softphoneConfig, string a_sOptions, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int CloseSoftphoneX(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_sOptions)
        {
            throw new NotImplementedException();
        }
        public int GetSoftphoneDataX(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_dataClass, long a_dataId, string a_sOptions, out ATTSoftphoneData a_data)
        {
            throw new NotImplementedException();
        }
        public int SetSoftphoneDataX(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, ATTSoftphoneData a_data, string a_sOptions, string a_sAsyncData)
        {
            throw new NotImplementedException();
        }
        public int GetSoftphoneStunTurn(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_sOptions, out ATUri[] a_stunTurnUris)
        {
            throw new NotImplementedException();
        }
        public int GetSoftphoneDiagnostics(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_guidCall, string a_sOptions, out (DateTime timeStamp, string json)[] a_diagnostics)
        {
            // The out array of timestamp and JSON pairs is never assigned, because the throw comes
            // first.
            throw new NotImplementedException();
        }
        public int SoftphoneKeepAlive(ATGuid a_guidPhone, string a_guidVirtualLine, string a_guidLine, string a_sOptions)
        {
            // The keep-alive also throws, so no softphone member of the interface works through
            // this wrapper.
            throw new NotImplementedException();
        }
    }
}
