/*
 * Implements a send strategy that hands fax and SMS items to two facades, choosing silent or
 * interactive mode per call and forwarding each facade's result to the matching Out_Send…Result
 * event. The constructor routes the log events of both facades and of two shared helpers into this
 * class's own log events. Try_Init creates two settings atlases whose Out_UMSettings callbacks
 * both store into _umSettings, then asks the fax atlas to load from the server. The two-argument
 * send overloads pass that cached value on, while the four-argument overloads pass the caller's
 * settings instead. CleanUp detaches the settings callbacks and drops both atlases.
 */
using System;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.GetClientSettings.Atlas;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Facades;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SentItem;
using Microsoft.Win32;
using Unity;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    /// <summary>
    /// One instance serves the fax and the SMS strategy interfaces at once, sharing one cached
    /// settings value and one pair of log events.
    /// </summary>
    public class SendStrategyDirectRespectivelyMapi : ISendUMStrategy, ISendFaxStrategy, ISendSmsStrategy
    {
        /// <summary>
        /// Both atlases are created in Try_Init and set back to null in CleanUp, so they are null
        /// before the first Try_Init.
        /// </summary>
        private UMSettingsAtlas _getUmSettings4Fax;
        private UMSettingsAtlas _getUmSettings4Sms;
        /// <summary>
        /// Holds the last settings delivered by either atlas and stays null until a callback
        /// arrives; the two-argument send overloads pass it to the facades as it stands.
        /// </summary>
        private UMSettings      _umSettings;
        private readonly FacadeSendFax _facadeSendFax;
        private readonly FacadeSendSms _facadeSendSms;

        private const string LogPrefix = "SendStrategyDirectRespectivelyMapi - ";

        public SendStrategyDirectRespectivelyMapi()
        {
            _facadeSendFax                  = new FacadeSendFax();
            _facadeSendSms                  = new FacadeSendSms();

            // Facade messages go through the Fire_ helpers, which raise this class's events only
            // when someone has subscribed.
            _facadeSendFax.Out_Log_Debug+=Fire_Out_Log_Debug;
            _facadeSendFax.Out_Log_Error+=Fire_Out_Log_Error;
            _facadeSendSms.Out_Log_Debug+=Fire_Out_Log_Debug;
            _facadeSendSms.Out_Log_Error+=Fire_Out_Log_Error;

            // OutlookBitness and RedemptionProgIDs are referenced by type name, so these handlers
            // attach to events on the types themselves rather than to an object owned by this
            // instance.
            OutlookBitness.Out_Log_Debug+=Fire_Out_Log_Debug;
            OutlookBitness.Out_Log_Error+=Fire_Out_Log_Error;


            RedemptionProgIDs.Out_Log_Debug+=Fire_Out_Log_Debug;
        }

        /// <summary>
        /// Checks for a subscriber first, so a facade message that arrives before anyone subscribes
        /// is dropped instead of throwing.
        /// </summary>
        private void Fire_Out_Log_Debug(string a_msg)
        {
            if (Out_Log_Debug!=null)
                Out_Log_Debug(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            if (Out_Log_Error!=null)
                Out_Log_Error(a_msg);
        }

        #region Implementation of ISendStrategy

        public string Key
        {
            // Fixed identifier for this strategy, the same for every instance.
            get { return "DirectRemoting_respectively_Mapi"; }
        }

        public event Action<String> Out_Log_Error;
        public event Action<String> Out_Log_Debug;

        /// <summary>
        /// The flags are combined with a bitwise OR, so sending faxes and sending SMS are both
        /// reported as supported.
        /// </summary>
        public SupportedUMFunctionality UMFunctionality { get; }= SupportedUMFunctionality.SendFax 
                                                                | SupportedUMFunctionality.SendSms;

        /// <summary>
        /// Returns true as soon as the load request has been issued without an exception; any
        /// exception while creating, wiring or loading is logged with the method name and gives
        /// false.
        /// </summary>
        public bool Try_Init()
        {
            try
            {
                Out_Log_Debug(String.Format("{0}Try_Init called, start to load UMSettings", LogPrefix));
                _getUmSettings4Fax = new UMSettingsAtlas();
                _getUmSettings4Sms = new UMSettingsAtlas();

                _getUmSettings4Fax.Out_Log_Debug += x => Out_Log_Debug(x);
                _getUmSettings4Fax.Out_Log_Error += x => Out_Log_Error(x);
                _getUmSettings4Fax.Out_UMSettings += In_UmSettings;
                _getUmSettings4Sms.Out_Log_Debug += x => Out_Log_Debug(x);
                _getUmSettings4Sms.Out_Log_Error += x => Out_Log_Error(x);
                // Both atlases report into In_UmSettings, so whichever callback comes last decides
                // _umSettings; of the two, only the fax atlas is asked to load below.
                _getUmSettings4Sms.Out_UMSettings += In_UmSettings;
                // Load Settings prior to send
                _getUmSettings4Fax.In_LoadFromServer();

                Out_Log_Debug(String.Format("{0}Try_Init finished successfully. UMSettings load.", LogPrefix));
                return true;
            }
            catch (Exception ex)
            {
                Out_Log_Error(String.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
            }

            return false;
        }

        /// <summary>
        /// Stores whatever instance arrives without looking at the success flag, so each callback
        /// replaces the value left by the previous one.
        /// </summary>
        private void In_UmSettings(UMSettings settings, bool success)
        {
            _umSettings = settings;
        }

        /// <summary>
        /// Unsubscribes In_UmSettings before nulling each atlas, so later callbacks from them no
        /// longer reach _umSettings; the null checks let this run before Try_Init or twice.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                Out_Log_Debug(String.Format("{0}CleanUp called", LogPrefix));
                if (_getUmSettings4Sms != null)
                    _getUmSettings4Sms.Out_UMSettings -= In_UmSettings;

                if (_getUmSettings4Fax != null)
                    _getUmSettings4Fax.Out_UMSettings -= In_UmSettings;
                _getUmSettings4Fax = null;
                _getUmSettings4Sms = null;
            }
            catch (Exception ex)
            {
                Out_Log_Error(String.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        #endregion

        #region Implementation of ISendFaxStrategy

        /// <summary>
        /// Uses the settings cached via Try_Init; the result lambda reads Out_SendFaxResult only
        /// when the facade reports, so handlers added after this call still receive the result.
        /// </summary>
        public void In_SendSilent(FaxItem a_item, bool a_createSentItem)
        {
            Out_Log_Debug(String.Format("{0}Fax In_SendSilent called", LogPrefix));
            _facadeSendFax.Execute(a_item, a_createSentItem, SendModes.Silent, _umSettings, x => Out_SendFaxResult(x));
        }

        /// <summary>
        /// Passes the caller's settings instead of the cached ones; a_userGuid is not forwarded to
        /// the facade.
        /// </summary>
        public void In_SendSilent(FaxItem a_item, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            Out_Log_Debug(String.Format("{0}Fax In_SendSilent called", LogPrefix));
            _facadeSendFax.Execute(a_item, a_createSentItem, SendModes.Silent, a_UmSettings, x => Out_SendFaxResult(x));
        }

        /// <summary>
        /// Same as the cached-settings silent overload except for SendModes.Interactive.
        /// </summary>
        public void In_SendInteractive(FaxItem a_item, bool a_createSentItem)
        {
            Out_Log_Debug(String.Format("{0}Fax In_SendInteractive called", LogPrefix));
            _facadeSendFax.Execute(a_item, a_createSentItem, SendModes.Interactive, _umSettings, x => Out_SendFaxResult(x));
        }

        public void In_SendInteractive(FaxItem a_item, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            Out_Log_Debug(String.Format("{0}Fax In_SendInteractive called", LogPrefix));
            _facadeSendFax.Execute(a_item, a_createSentItem, SendModes.Interactive, a_UmSettings, x => Out_SendFaxResult(x));
        }

        public event Action<SendResult> Out_SendFaxResult;

        /// <summary>
        /// SMS counterpart of the fax overloads; results go to Out_SendSmsResult instead.
        /// </summary>
        public void In_SendSilent(SmsItem a_items, bool a_createSentItem)
        {
            Out_Log_Debug(String.Format("{0}Sms In_SendSilent called", LogPrefix));
            _facadeSendSms.Execute(a_items, a_createSentItem, SendModes.Silent, _umSettings, x => Out_SendSmsResult(x));
        }

        /// <summary>
        /// As with fax, a_userGuid is accepted but not passed on.
        /// </summary>
        public void In_SendSilent(SmsItem a_items, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            Out_Log_Debug(String.Format("{0}Sms In_SendSilent called", LogPrefix));
            _facadeSendSms.Execute(a_items,a_createSentItem, SendModes.Silent, a_UmSettings, x => Out_SendSmsResult(x));
        }

        public void In_SendInteractive(SmsItem a_item, bool a_createSentItem)
        {
            Out_Log_Debug(String.Format("{0}Sms In_SendInteractive called", LogPrefix));
            _facadeSendSms.Execute(a_item, a_createSentItem, SendModes.Interactive, _umSettings, x => Out_SendSmsResult(x));
        }

        public void In_SendInteractive(SmsItem a_item, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            Out_Log_Debug(String.Format("{0}Sms In_SendInteractive called", LogPrefix));
            _facadeSendSms.Execute(a_item, a_createSentItem, SendModes.Interactive, a_UmSettings, x => Out_SendSmsResult(x));
        }

        public event Action<SendResult> Out_SendSmsResult;

        #endregion
    }
}
