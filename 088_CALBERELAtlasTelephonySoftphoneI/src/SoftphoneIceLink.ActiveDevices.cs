using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
#if IceLinkSDP51
using VALMEBEX.IceLink.AudioProcessing;
#endif // IceLinkSDP51
#pragma warning disable RS1035

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    #region Using Directives

    using Microsoft.Win32;
    using System.Security.Principal;

    #endregion

    /// <summary>
    /// Helper class to create and handle a call using Ice 2 SDK
    /// </summary>
    public sealed partial class SoftphoneIceLink : ATTSoftphoneBase<FMCall>, IATTSoftphoneClient
    {
        #region Constructor / Destructor

        #endregion

        #region Methods

        #region Private Methods

        private async Task DisposeLocalMediaAsync()
        {
            await StopLocalMediaAsync(true, null).ContinueWithThreadPool(false);

            if (m_hidPhone != null)
            {
                if (m_hidPhone is IATTHIDPhone2 phone2)
                {
                    phone2.CommandTrace -= OnHIDPhoneCommandTrace;
                }
                
                m_hidPhone.Close();
                m_hidPhone = null;
            }

            if (m_deviceService != null)
            {
                try
                {
                    m_deviceService.UnregisterEndpointNotificationCallback(m_deviceServiceCallback);
                }
                catch
                {
                    //Ignore it is already terminated 
                }
                m_deviceService = null;
            }
        }

        private Task RefreshActiveCaptureDeviceAsync()
        {
            // Runs on m_deviceUpdateQueue, so capture and render refreshes run one after the other.
            return m_deviceUpdateQueue.EnqueueFunc(RefreshActiveCaptureDeviceQueuedAsync);
        }

        private async Task RefreshActiveCaptureDeviceQueuedAsync()
        {
            bool deviceChanged = await Task.Run(() =>
            {
                try
                {
                    bool removeConfig = false;
                    IReadOnlyList<ATTAudioDeviceConfig> activeProductConfigs = SelectedAudioDeviceConfig;

                    if (activeProductConfigs.Count == 0)
                    {
                        activeProductConfigs = ATTAudioDeviceConfig.CreateTemporaryListFromDeviceNames(AudioDevices, SelectedAudioCaptureDevice, SelectedAudioRenderDevice);
                        removeConfig = true;
                    }

                    /* Get active device config from both globalConfig and telephoneConfig lists */
                    Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, Tuple<ATTAudioDeviceInfo, ATTAudioDeviceInfo>> config = ATTAudioDeviceConfig.FindFirstWithExistingDevices(activeProductConfigs, AudioDeviceConfig, AudioDevices, true);

                    IReadOnlyList<MMDevice> deviceList = NAHelpers.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                    MMDevice selectedDevice = null;

                    /* Search for device object based on name or ID. If ID is not found, try to find it based on the display name... */
                    if (deviceList != null && config != null)
                    {
                        selectedDevice = deviceList.FirstOrDefault((d) => String.Equals(NAHelpers.GetDeviceID(d), config.Item3.Item1.CaptureID));

                        if (selectedDevice == null)
                        {
                            selectedDevice = deviceList.FirstOrDefault((d) => String.Equals(NAHelpers.GetDeviceName(d), config.Item3.Item1.CaptureName));
                        }
                    }

                    SetUsedAudioDeviceConfig(config, removeConfig);

                    MMDevice activeDevice = m_activeCaptureDeviceObject;

                    if (selectedDevice == null)
                    {
                        if (activeDevice == null)
                            return false;
                    }
                    else if (activeDevice != null && NAHelpers.DeviceEquals(activeDevice, selectedDevice))
                        return false;

                    /* Initialize the friendly names of the selected audio end points so it's available for logging... */
                    try
                    {
                        NAHelpers.GetDeviceFriendlyName(selectedDevice);
                    }
                    catch
                    {

                    }

                    m_activeCaptureDeviceObject = selectedDevice;
                    return true;
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                }
                return false;
            }).ContinueWithThreadPool(false);

            if (!deviceChanged)
                return;

            foreach (var activeSource in GetActiveAudioSources())
            {
                try
                {
                    await activeSource.ChangeDevice().ContinueWithThreadPool(false);
                }
                catch (Exception exc)
                {
                    Log.ERROR(exc);
                }
            }
            await OpenHIDPhoneAsync().ContinueWithThreadPool(false);
            UpdateActiveServerConnection();
        }

        /// <summary>
        /// Determines and refreshes the active render device.
        /// This method attempts to resolve the preferred audio device
        /// based on configuration and current system availability.
        /// </summary>
        /// <param name="a_deviceChanged">true: resolve the device from the configuration again</param>
        /// <returns>
        /// A task that completes once all active audio sinks and sources have been updated.
        /// </returns>
        /// <remarks>
        /// The method evaluates configured audio device lists, considering both
        /// temporary and session-restored configurations. It matches configured
        /// device identifiers, then display names, against the available audio end points.
        /// If no configured device is found, the previously active device is kept.
        /// </remarks>
        private Task RefreshActiveRenderDeviceAsync(bool a_deviceChanged)
        {
            return m_deviceUpdateQueue.EnqueueFunc(() => RefreshActiveRenderDeviceQueuedAsync(a_deviceChanged));
        }

        private async Task RefreshActiveRenderDeviceQueuedAsync(bool a_deviceChanged)
        {
            /* Bit 0 (1): device changed, Bit 1 (2): audio ducking changed, Bit 2 (4): communications properties changed */
            int retVal = await Task.Run(() =>
            {
                try
                {
                    Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, Tuple<ATTAudioDeviceInfo, ATTAudioDeviceInfo>> config = null;
                    bool removeConfig = false;
                    MMDevice device = null;
                    MMDevice defaultRenderDevice = null;
                    Tuple<MMDevice, MMDevice, bool, bool> activeDevice = m_activeRenderDeviceObject;
                    bool enableAudioDucking = false;
                    bool lineActive = false;
                    int changes;

                    if (a_deviceChanged || activeDevice == null)
                    {
                        IReadOnlyList<ATTAudioDeviceConfig> activeProductConfigs = SelectedAudioDeviceConfig;

                        if (activeProductConfigs.Count == 0)
                        {
                            activeProductConfigs = ATTAudioDeviceConfig.CreateTemporaryListFromDeviceNames(AudioDevices, SelectedAudioCaptureDevice, SelectedAudioRenderDevice);
                            removeConfig = true;
                        }

                        /* Get active device config from both globalConfig and telephoneConfig lists */
                        config = ATTAudioDeviceConfig.FindFirstWithExistingDevices(activeProductConfigs, AudioDeviceConfig, AudioDevices, true);

                        IReadOnlyList<MMDevice> deviceList = NAHelpers.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);

                        /* Search for device object based on name or ID. If ID is not found, try to find it based on the display name... */
                        if (deviceList != null && config != null)
                        {
                            device = deviceList.FirstOrDefault((d) => String.Equals(NAHelpers.GetDeviceID(d), config.Item3.Item2.RenderID));

                            if (device == null)
                            {
                                device = deviceList.FirstOrDefault((d) => String.Equals(NAHelpers.GetDeviceName(d), config.Item3.Item2.RenderName));
                            }
                            bool defaultAudioDucking = EnableAudioDucking && ConfigInternal.EnableAudioDuckingInternal;
                            enableAudioDucking = IsPropertyServerConfig(EnableAudioDuckingProperty) ? defaultAudioDucking : (config.Item2.EnableAudioDucking ?? defaultAudioDucking);
                        }

                        if (device != null)
                        {
                            defaultRenderDevice = NAHelpers.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications);

                            if (defaultRenderDevice != null && !NAHelpers.DeviceEquals(defaultRenderDevice, device))
                            {
                                defaultRenderDevice = null;
                            }
                        }
                    }
                    else
                    {
                        enableAudioDucking = activeDevice.Item3;
                    }

                    if (enableAudioDucking)
                    {
                        IATTSoftphone connection = Connection;

                        if (connection != null)
                        {
                            lineActive = connection.Line.State == enumLineStates.LS_CONNECTED ||
                                         (connection.Line.State == enumLineStates.LS_ONHOOK && (connection.Line.Flags & enumLineStates.LSA_OUTOFSERVICE) == 0);
                        }
                    }

                    if (config != null)
                    {
                        SetUsedAudioDeviceConfig(config, removeConfig);
                    }

                    if (device == null)
                    {
                        if (activeDevice == null)
                            return 0;

                        device = activeDevice.Item1;
                        defaultRenderDevice = NAHelpers.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications);

                        if (defaultRenderDevice != null && !NAHelpers.DeviceEquals(defaultRenderDevice, device))
                        {
                            defaultRenderDevice = null;
                        }
                    }

                    /* Set active device... */
                    changes = 1 | 2 | 4;

                    if (activeDevice != null)
                    {
                        changes = 0;

                        if (!NAHelpers.DeviceEquals(activeDevice.Item1, device))
                            changes += 1;

                        if (activeDevice.Item3 != enableAudioDucking)
                            changes += 2;

                        if (activeDevice.Item4 != lineActive || !NAHelpers.DeviceEquals(activeDevice.Item2, defaultRenderDevice))
                            changes += 4;
                    }

                    if (changes != 0)
                    {
                        /* Initialize the friendly names of the active audio end points so it's available for logging... */
                        try
                        {
                            NAHelpers.GetDeviceFriendlyName(device);
                            NAHelpers.GetDeviceFriendlyName(defaultRenderDevice);
                        }
                        catch
                        {

                        }

                        m_activeRenderDeviceObject = Tuple.Create<MMDevice, MMDevice, bool, bool>(device, defaultRenderDevice, enableAudioDucking, lineActive);
                    }
                    return changes;
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                }
                return 0;
            }).ContinueWithThreadPool(false);

            /* Change the device for all active audio sinks... */
            if ((retVal & (1 | 4)) == 0)
                return;

            // device changed: the server connection is opened or closed to match it
            if ((retVal & 1) != 0)
                UpdateActiveServerConnection();

            foreach (var activeSink in GetActiveAudioSinks((retVal & 1) != 0))
            {
                try
                {
                    await activeSink.ChangeDevice().ContinueWithThreadPool(false);
                }
                catch (Exception exc)
                {
                    Log.ERROR(exc);
                }
            }

            foreach (var activeSource in GetActiveAudioSources())
            {
                try
                {
                    await activeSource.ChangeSinkDevice().ContinueWithThreadPool(false);
                }
                catch (Exception exc)
                {
                    Log.ERROR(exc);
                }
            }
        }

        /// <summary> Establish a connection with the server </summary>
        public override async Task OpenAsync(IATTSoftphone a_connection)
        {
            await base.OpenAsync(a_connection).ConfigureAwait(false);

            /* Apply server configuration if connected to a server... */
            if (IsActiveServerConnectionEnabled)
            {
                SetServerConfiguration(ServerConfig);

                /* Update the internal configuration... */
                ConfigInternal.Update(ServerConfig, Log);
            }

            if (EnableVideo)
            {
                // We need to restart sliders
                if (m_webcamSource != null)
                    m_webcamSource.ResetForSliders = true;
            }
        }

        private async Task RefreshRinging()
        {
            RefreshRingTone();
            if (!m_activeRingingCalls.IsEmpty)
            {
                (IATTCall, ATTSoftphoneCallBase.CallState) ringingState = GetRingingCall();

                if (ringingState.Item1 != null && ringingState.Item2 == ATTSoftphoneCallBase.CallState.Ringing && (ConfigInternal.TestFlags & TestFlags.AutoAnswer) != 0)
                {
                    async Task AutoAnswerAsync()
                    {
                        try
                        {
                            Log.TRACE("TEST (TestFlags=0x4): AutoAnswer of call pending", a_type: ATLogEventType.Auto);
                            await Task.Delay(200).ContinueWithThreadPool(false);
                            await ringingState.Item1.PickupAsync().ContinueWithThreadPool(false);
                        }
                        catch (Exception exc)
                        {
                            Log.TRACE($"TEST (TestFlags=0x4): AutoAnswer of call failed: {exc}", a_type: ATLogEventType.Auto);
                        }
                    }
                    await AutoAnswerAsync().ContinueWithThreadPool(false);
                }
            }
        }

        #endregion

        #region Constructor

        #endregion

        #region Destructor

        #endregion

        #region Public Methods

        #endregion

        #endregion
    }
}
#pragma warning restore RS1035
