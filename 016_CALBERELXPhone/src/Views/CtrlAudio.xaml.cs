/*
 * Code-behind for an audio settings view. The constructor initializes its CtrlAudioViewModel,
 * passing the view itself to the view model's Initialize. Two internal methods re-apply the
 * selections of the speaker, microphone and ringtone combo boxes after the device lists change,
 * choosing among the stored devices in a fixed order of fallbacks. Initialization is skipped in
 * the designer, when Tag holds a ConfigurationOption without the Audio flag, or when DataContext
 * is not a CtrlAudioViewModel. Any exception is logged and sent through the messenger with the
 * ShowError token and the Configuration source.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlAudio.xaml
    /// </summary>
    internal partial class CtrlAudio : UserControl
    {

        public CtrlAudio()
        {
            InitializeComponent();
            // Runs right after InitializeComponent, so Tag and DataContext are the values set in
            // XAML; because the method is async void, the constructor continues at its first
            // await, before the view model has finished initializing.
            InitializeViewModel();
        }

        /// <summary>
        /// Being async void, nothing can await this method or see its exceptions, so the try/catch
        /// below is the only place a failure of Initialize is handled.
        /// </summary>
        private async void InitializeViewModel()
        {
            if (ViewModelBase.IsInDesignModeStatic) return;
            if (Tag is ConfigurationOption option && !option.HasFlag(ConfigurationOption.Audio)) return;
            if (!(DataContext is CtrlAudioViewModel ctrlAudioViewModel)) return;
           
            try
            {   
                await ctrlAudioViewModel.Initialize(this);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = nameof(MessengerToken.Configuration) }, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Select the specified audio device after changing the device list
        /// </summary>
        internal void SelectComboBoxItemsAfterDeviceListChanged()
        {
            try
            {
                if (!(DataContext is CtrlAudioViewModel ctrlAudioViewModel)) return;
                // In custom mode each role has its own combo box; the speaker and ringtone boxes
                // both get SelectedCustomRenderDevice and the microphone box gets
                // SelectedCustomCaptureDevice.
                if (ctrlAudioViewModel.SoftphoneConfig.ShowCustomDeviceConfig)
                {
                    //Select custom device
                    CustomSpeakerNameCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedCustomRenderDevice;
                    CustomMicrophoneCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedCustomCaptureDevice;
                    CustomRingtoneCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedCustomRenderDevice;
                }
                else
                {
                    // In synced mode one device serves all three roles; if the stored
                    // SelectedDevice is no longer in Devices, all three boxes take whatever
                    // DeviceSelectionCombo currently shows instead.
                    if (ctrlAudioViewModel.SoftphoneConfig.Devices.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedDevice))
                    {
                        //Select synced device 
                        speakerNameCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedDevice;
                        microphoneCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedDevice;
                        ringtoneCb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedDevice;
                    }
                    else
                    {
                        speakerNameCb.SelectedItem = DeviceSelectionCombo.SelectedItem;
                        microphoneCb.SelectedItem = DeviceSelectionCombo.SelectedItem;
                        ringtoneCb.SelectedItem = DeviceSelectionCombo.SelectedItem;
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = nameof(MessengerToken.Configuration) }, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Select the specified ring device after changing the device list
        /// </summary>
        internal void SelectRingDeviceComboBoxItemsAfterRingDeviceListChanged()
        {
            try
            {
                if (DataContext is CtrlAudioViewModel ctrlAudioViewModel)
                {
                    // The stored ring device is kept only if both the ring box and
                    // DeviceSelectionCombo list it. Otherwise the fallbacks are tried in order:
                    // the custom render device in custom mode, or SelectedDevice in synced mode,
                    // each only if both boxes list it; then the ring device if IsRenderActive; and
                    // last the SelectedRingDeviceOff entry.
                    if (secondringtonecb.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedRingDevice) && DeviceSelectionCombo.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedRingDevice))
                    {
                        secondringtonecb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedRingDevice;
                    }
                    else
                    {
                        if (ctrlAudioViewModel.SoftphoneConfig.ShowCustomDeviceConfig && secondringtonecb.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedCustomRenderDevice) && DeviceSelectionCombo.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedCustomRenderDevice))
                        {
                            secondringtonecb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedCustomRenderDevice;
                        }
                        else if (!ctrlAudioViewModel.SoftphoneConfig.ShowCustomDeviceConfig && secondringtonecb.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedDevice) && DeviceSelectionCombo.Items.Contains(ctrlAudioViewModel.SoftphoneConfig.SelectedDevice))
                        {
                            secondringtonecb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedDevice;
                        }
                        else if (ctrlAudioViewModel.SoftphoneConfig.SelectedRingDevice.IsRenderActive)
                        {
                            secondringtonecb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedRingDevice;
                        }
                        else
                        {
                            secondringtonecb.SelectedItem = ctrlAudioViewModel.SoftphoneConfig.SelectedRingDeviceOff;
                        }
                    }
                }
                // Looks up the selection again by DisplayName, so the entry in Items with the same
                // name becomes the selected object, and its position is recorded in index.
                var index = 0;
                foreach (ATTAudioDeviceInfo deviceOption in secondringtonecb.Items)
                {
                    var selectedItem = (ATTAudioDeviceInfo)secondringtonecb.SelectedItem;
                    if (deviceOption.DisplayName.Equals(selectedItem.DisplayName))
                    {
                        secondringtonecb.SelectedItem = deviceOption;
                        break;
                    }
                    index++;
                }
                // index counts the entries passed before the first name match. For example, a
                // match in the third entry leaves index at 2.
                secondringtonecb.SelectedIndex = index;
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = nameof(MessengerToken.Configuration) }, MessengerToken.ShowError);
            }
        }
    }
}
