/*
 * Routes fax and SMS send requests to a send strategy chosen by a key, and reports each outcome
 * through the Out_SendFaxResult or Out_SendSmsResult event. The constructor wires the strategy-key
 * resolver and the client-settings component to each other and to the logger, then starts loading
 * UM settings. The settings callback stores the settings and the user guid, then sets a reset
 * event. The overloads without explicit settings wait up to 60 seconds on that event, then pass
 * the stored values to the five-argument overloads. Those give Prepare2Send a functionality flag
 * plus callbacks that subscribe to the chosen strategy, run it and unsubscribe from it.
 */
using System;
using System.Threading;
using Unity;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.GetClientSettings.Atlas;
using CALBEREL.GetUMSettings.Atlas;

namespace CALBEREL.XpSendDotNet
{
    public class XpSendDotNet : ISendFax, ISendSms
    {
        #region Private fields, Ctor, Create Instance

        /// <summary>
        /// Static, yet every constructor reassigns it, so all instances log through the logger set
        /// by the most recently constructed one.
        /// </summary>
        public static IATLog _logger;

        /// <summary>
        /// Written only by SettingsCreated on a successful load, and read by the shorter send
        /// overloads once mEvent is set.
        /// </summary>
        private UMSettings _umSettings;
        private ATGuid _userGuid;
        private readonly GetSendStrategy _getSendStrategy;
        private readonly GetSendStrategyKey _getSendStrategyKey;
        private readonly GetClientSettings.Atlas.GetClientSettings _getClientSettings;

        /// <summary>
        /// Set once after a successful settings load. A ManualResetEvent stays signaled, so every
        /// later wait returns at once.
        /// </summary>
        private ManualResetEvent mEvent = new ManualResetEvent(false);
        /// <summary>
        /// Bounds each wait in the shorter send overloads; after it expires, that call gives up.
        /// </summary>
        private static readonly TimeSpan WaitForSignalSettingsTimeout = TimeSpan.FromSeconds(60);

        private IGetUMSettings getUMSettings;

        private const string LogPrefix = "XpSendDotNet.App - ";

        public XpSendDotNet()
        {
            _logger = ATLogFactory.GetOrCreateClientLog("XpSendDotNet", ATLogLevelCategory.Undefined);
            _getSendStrategy = new GetSendStrategy();

            _getSendStrategyKey = new GetSendStrategyKey();
            _getSendStrategyKey.Out_Log_Debug += x => _logger.INFO(x);
            _getSendStrategyKey.Out_Log_Error += x => _logger.ERROR(x);
            _getSendStrategyKey.Out_GetWorkplaceInfos += x => _getClientSettings.In_GetWorkplaceInformations(x);

            _getClientSettings = new GetClientSettings.Atlas.GetClientSettings();
            _getClientSettings.Out_Log_Debug += x => _logger.INFO(x);
            _getClientSettings.Out_Log_Error += x => _logger.ERROR(x);
            // The client language output is received and discarded.
            _getClientSettings.Out_GetClientLanguage += x => { };
            _getClientSettings.Out_GetWorkplaceInformations += x => _getSendStrategyKey.In_GetWorkplaceInfos(x);

            // The event belongs to this instance, so waits in this instance depend only on the
            // settings load started by this instance.
            mEvent = new ManualResetEvent(false);

            getUMSettings = new UMSettingsAtlas();
            // Subscribed before In_LoadFromServer, so a result that is delivered during that call
            // is not missed.
            getUMSettings.Out_UMSettings += SettingsCreated;
            getUMSettings.Out_Log_Debug += x => _logger.INFO(x);
            getUMSettings.Out_Log_Error += x => _logger.ERROR(x);
            getUMSettings.In_LoadFromServer();
        }

        /// <summary>
        /// Receives the outcome of the settings load. On failure nothing is stored and mEvent stays
        /// unset, so the shorter send overloads each wait the full timeout and then return.
        /// </summary>
        private void SettingsCreated(UMSettings settings, bool success)
        {
            try
            {
                if (success)
                {
                    _umSettings = settings;
                    // The user guid is read from UserSettings.UserGuid at the moment the settings
                    // arrive, not from the settings argument.
                    _userGuid = UserSettings.UserGuid;

                    // Inform, thas settings are ready now
                    mEvent.Set();
                }
            }
            catch (Exception ex)
            {
                // If anything above throws before Set, only the message is logged and mEvent stays
                // unset.
                _logger.ERROR(ex.Message);
            }
        }

        #endregion

        #region ISendFax

        public void In_SendSilent(FaxItem a_item, bool a_createSentItem)
        {
            // After a timeout the call returns without sending and without raising
            // Out_SendFaxResult, so subscribers receive no result for this request.
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            // string.Empty is passed as the strategy key, and Try_Execute in Prepare2Send resolves
            // it from there.
            In_SendSilent(a_item, a_createSentItem, string.Empty, _umSettings, _userGuid);
        }

        /// <summary>
        /// Same wait as the overload above, but the caller's strategy key is passed through
        /// unchanged.
        /// </summary>
        public void In_SendSilent(FaxItem a_item, bool a_createSentItem, string a_sendUMStrategyKey)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendSilent(a_item, a_createSentItem, a_sendUMStrategyKey, _umSettings, _userGuid);
        }

        /// <summary>
        /// Does not wait on mEvent and uses the settings and guid supplied by the caller, so it can
        /// run before the settings load has finished.
        /// </summary>
        public void In_SendSilent(FaxItem a_item, bool a_createSentItem, string a_sendUMStrategyKey, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} In_SendSilent FAX called createSentItem: '{a_createSentItem}' sendUMStrategyKey: '{a_sendUMStrategyKey}' umSettings: '{a_UmSettings}' userGuid: '{a_userGuid}");
            _logger.INFO("############################################################################################################################################");

            _logger.INFO(a_item.ToString());

            // Prepare2Send runs the three lambdas in order. The first subscribes the result
            // forwarder before the send. The second performs the send. The third removes the
            // forwarder and the log handlers after CleanUp. Fire_Out_SendFaxResult reports
            // failures found before any strategy runs.
            Prepare2Send(SupportedUMFunctionality.SendFax, a_sendUMStrategyKey, Fire_Out_SendFaxResult,
                strategyBeforeInit => ((ISendFaxStrategy)strategyBeforeInit).Out_SendFaxResult += XpSendDotNet_Out_SendFaxResult,
                strategy => ((ISendFaxStrategy)strategy).In_SendSilent(a_item, a_createSentItem, a_UmSettings, a_userGuid),
                strategy =>
                {
                    ((ISendFaxStrategy)strategy).Out_SendFaxResult -= XpSendDotNet_Out_SendFaxResult;
                    // Removes the log handlers that Prepare2Send attached after validating the
                    // strategy.
                    strategy.Out_Log_Debug -= Fire_Out_Log_Debug;
                    strategy.Out_Log_Error -= Fire_Out_Log_Error;
                });
        }

        public void In_SendInteractive(FaxItem a_item, bool a_createSentItem)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendInteractive(a_item, a_createSentItem, string.Empty, _umSettings, _userGuid);
        }

        public void In_SendInteractive(FaxItem a_item, bool a_createSentItem, string a_sendUMStrategyKey)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendInteractive(a_item, a_createSentItem, a_sendUMStrategyKey, _umSettings, _userGuid);
        }

        /// <summary>
        /// Same flow as the silent fax send, except the strategy's interactive send is invoked. The
        /// settings and guid are not written to the log.
        /// </summary>
        public void In_SendInteractive(FaxItem a_item, bool a_createSentItem, string a_sendUMStrategyKey, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} In_SendInteractive FAX called createSentItem: '{a_createSentItem}' sendUMStrategyKey: '{a_sendUMStrategyKey}'");
            _logger.INFO("############################################################################################################################################");

            _logger.INFO(a_item.ToString());

            Prepare2Send(SupportedUMFunctionality.SendFax, a_sendUMStrategyKey, Fire_Out_SendFaxResult,
                strategyBeforeInit => ((ISendFaxStrategy)strategyBeforeInit).Out_SendFaxResult += XpSendDotNet_Out_SendFaxResult,
                strategy => ((ISendFaxStrategy)strategy).In_SendInteractive(a_item, a_createSentItem, a_UmSettings, a_userGuid),
                strategy =>
                {
                    ((ISendFaxStrategy)strategy).Out_SendFaxResult -= XpSendDotNet_Out_SendFaxResult;
                    strategy.Out_Log_Debug -= Fire_Out_Log_Debug;
                    strategy.Out_Log_Error -= Fire_Out_Log_Error;
                });
        }

        /// <summary>
        /// A named method, so the identical delegate can be added in the before-init step and
        /// removed in the finished step.
        /// </summary>
        private void XpSendDotNet_Out_SendFaxResult(SendResult obj)
        {
            Fire_Out_SendFaxResult(obj);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            _logger.INFO(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            _logger.ERROR(a_msg);
        }

        public event Action<SendResult> Out_SendFaxResult;

        /// <summary>
        /// The event is raised first and the result is logged afterwards. With no subscribers the
        /// result is only logged. Prepare2Send also calls this directly for its own failure
        /// results.
        /// </summary>
        private void Fire_Out_SendFaxResult(SendResult a_sendResult)
        {
            if (Out_SendFaxResult != null) Out_SendFaxResult(a_sendResult);

            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} SendFaxResult Success: '{a_sendResult.Success}' ErrMsg: {a_sendResult.ErrorMsg}");
            _logger.INFO("############################################################################################################################################");
        }

        #endregion

        #region ISendSms

        /// <summary>
        /// The SMS members mirror the fax ones: the same timeout handling and the same delegation
        /// to Prepare2Send, with the SMS strategy interface and event.
        /// </summary>
        public void In_SendSilent(SmsItem a_item, bool a_createSentItem)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendSilent(a_item, a_createSentItem, string.Empty, _umSettings, _userGuid);
        }

        public void In_SendSilent(SmsItem a_item, bool a_createSentItem, string a_sendUMStrategyKey)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendSilent(a_item, a_createSentItem, a_sendUMStrategyKey, _umSettings, _userGuid);
        }

        public void In_SendSilent(SmsItem a_item, bool a_createSentItem, string a_sendUMStrategyKey, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} In_SendSilent SMS called createSentItem: '{a_createSentItem}' sendUMStrategyKey: '{a_sendUMStrategyKey}' umSettings: '{a_UmSettings}' userGuid: '{a_userGuid}");
            _logger.INFO("############################################################################################################################################");

            _logger.INFO(a_item.ToString());

            // The callbacks are the same as in the fax path, but cast to ISendSmsStrategy and
            // wired to the SMS result event.
            Prepare2Send(SupportedUMFunctionality.SendSms, a_sendUMStrategyKey, Fire_Out_SendSmsResult,
                strategy_BeforeInit => ((ISendSmsStrategy)strategy_BeforeInit).Out_SendSmsResult += XpSendDotNet_Out_SendSmsResult,
                strategy_Excecute => ((ISendSmsStrategy)strategy_Excecute).In_SendSilent(a_item, a_createSentItem, a_UmSettings, a_userGuid),
                strategy_Finished =>
                {
                    ((ISendSmsStrategy)strategy_Finished).Out_SendSmsResult -= XpSendDotNet_Out_SendSmsResult;
                    strategy_Finished.Out_Log_Debug -= Fire_Out_Log_Debug;
                    strategy_Finished.Out_Log_Error -= Fire_Out_Log_Error;
                });
        }

        /// <summary>
        /// A named method for the same reason as the fax forwarder: the delegate must match on
        /// removal.
        /// </summary>
        private void XpSendDotNet_Out_SendSmsResult(SendResult obj)
        {
            Fire_Out_SendSmsResult(obj);
        }

        public void In_SendInteractive(SmsItem a_item, bool a_createSentItem)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendInteractive(a_item, a_createSentItem, string.Empty, _umSettings, _userGuid);
        }

        public void In_SendInteractive(SmsItem a_item, bool a_createSentItem, string a_sendUMStrategyKey)
        {
            if (mEvent.WaitOne(WaitForSignalSettingsTimeout) == false)
            {
                _logger.WARNING("Waiting for UMSettings timed out");
                return;
            }
            In_SendInteractive(a_item, a_createSentItem, a_sendUMStrategyKey, _umSettings, _userGuid);
        }

        /// <summary>
        /// Interactive SMS send. The settings and guid are not written to the log.
        /// </summary>
        public void In_SendInteractive(SmsItem a_item, bool a_createSentItem, string a_sendUMStrategyKey, UMSettings a_UmSettings, ATGuid a_userGuid)
        {
            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} In_SendInteractive SMS called createSentItem: '{a_createSentItem}' sendUMStrategyKey: '{a_sendUMStrategyKey}'");
            _logger.INFO("############################################################################################################################################");

            _logger.INFO(a_item.ToString());

            Prepare2Send(SupportedUMFunctionality.SendSms, a_sendUMStrategyKey, Fire_Out_SendSmsResult,
                strategy_BeforeInit => ((ISendSmsStrategy)strategy_BeforeInit).Out_SendSmsResult += XpSendDotNet_Out_SendSmsResult,
                strategy_Execute => ((ISendSmsStrategy)strategy_Execute).In_SendInteractive(a_item, a_createSentItem, a_UmSettings, a_userGuid),
                strategy_Finished =>
                {
                    ((ISendSmsStrategy)strategy_Finished).Out_SendSmsResult -= XpSendDotNet_Out_SendSmsResult;
                    strategy_Finished.Out_Log_Debug -= Fire_Out_Log_Debug;
                    strategy_Finished.Out_Log_Error -= Fire_Out_Log_Error;
                });
        }

        public event Action<SendResult> Out_SendSmsResult;
        /// <summary>
        /// Raises the SMS result event, then logs the result; Prepare2Send also uses it as the
        /// failure callback for SMS.
        /// </summary>
        private void Fire_Out_SendSmsResult(SendResult a_sendResult)
        {
            if (Out_SendSmsResult != null) Out_SendSmsResult(a_sendResult);

            _logger.INFO("############################################################################################################################################");
            _logger.INFO($"{LogPrefix} SendSmsResult Success: '{a_sendResult.Success}' ErrMsg: {a_sendResult.ErrorMsg}");
            _logger.INFO("############################################################################################################################################");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Resolves the strategy key, looks up the strategy, checks that it supports the requested
        /// functionality, then runs the caller's callbacks around the send. Each of the three
        /// checks that fails calls out_failed with a SendResult whose flag is false and returns
        /// before any strategy is subscribed to.
        /// </summary>
        private void Prepare2Send(SupportedUMFunctionality a_requestedUMFunctionility, string a_sendUMStrategyKey, Action<SendResult> out_failed, Action<ISendUMStrategy> out_beforeInit, Action<ISendUMStrategy> out_executeStrategy, Action<ISendUMStrategy> out_finished)
        {
            var key = string.Empty;
            ISendUMStrategy umStrategy = null;

            // The resolved key arrives through the callback. The requested key may be empty, so
            // the key used below can differ from a_sendUMStrategyKey.
            if (_getSendStrategyKey.Try_Execute(a_sendUMStrategyKey, a_requestedUMFunctionility, strategyKey => key = strategyKey) == false)
            {
                _logger.ERROR($"{LogPrefix} Prepare2Send - StrategyKey '{a_sendUMStrategyKey}' is invalid");
                out_failed(new SendResult(false, "Invalid SendStrategyKey"));
                return;
            }

            // The strategy is handed back through the callback; if none is registered for the key,
            // umStrategy stays null.
            _getSendStrategy.Execute(key, x => umStrategy = x);

            // The message shows the requested key, not the resolved one.
            if (umStrategy == null)
            {
                _logger.INFO($"{LogPrefix} Strategy not implemented for key: '{a_sendUMStrategyKey}'");
                out_failed(new SendResult(false, $"Strategy not implemented for key: '{a_sendUMStrategyKey}'"));
                return;
            }

            // Every requested flag bit must be set in the strategy's flags. For example, a
            // strategy that supports SendFax | SendSms passes a SendSms request, because the AND
            // yields SendSms. A strategy that supports only SendFax gives an AND that differs from
            // SendSms, so the request is rejected.
            if ((umStrategy.UMFunctionality & a_requestedUMFunctionility) != a_requestedUMFunctionility)
            {
                _logger.ERROR($"{LogPrefix} Prepare2Send - umStrategy '{umStrategy.Key}' does not support the UMFunctionality '{a_requestedUMFunctionility}'; Supported is: '{umStrategy.UMFunctionality}'");
                out_failed(new SendResult(false, $"Strategy does not support sending '{a_requestedUMFunctionility}'"));
                return;
            }

            // Attached only after validation, so the failure paths above leave no handlers to
            // remove.
            umStrategy.Out_Log_Debug += Fire_Out_Log_Debug;
            umStrategy.Out_Log_Error += Fire_Out_Log_Error;

            _logger.INFO($"{LogPrefix} Prepare2Send - valid Strategy found '{umStrategy.Key}'");

            // The result handler is subscribed before execution, so a result the strategy raises
            // during the send reaches subscribers.
            out_beforeInit(umStrategy);
            out_executeStrategy(umStrategy);
            // CleanUp runs while the log and result handlers are still attached, so anything the
            // strategy reports during cleanup is still forwarded. out_finished then detaches the
            // handlers, and results raised after that are not forwarded.
            umStrategy.CleanUp();
            out_finished(umStrategy);
        }

        #endregion
    }
}
