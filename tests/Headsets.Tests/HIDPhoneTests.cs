/*
 * Drives `ATTHIDPhone` against mocked call, phone and line objects and checks what headset button
 * events do to them. Headsets of the Jabra SDK are set up through `ServiceFactory.Devices` and
 * `DeviceService.Current`, and those of the Plantronics interop through `COMSessionManager`. Each
 * test opens the HID phone for a device dictionary built by `Device`, raises button or call-state
 * events, and polls the mocks with `Eventually`, because handling is asynchronous. One test
 * reaches into the IceLink softphone by reflection to check it opens the attached headset and
 * closes it on shutdown. The SDK device lists are static, so the "Headsets" collection runs these
 * tests one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Softphone.IceLinkV3;
using Interop.Plantronics;
using JabraSDK;
using Moq;
using Xunit;

namespace Headsets.Tests
{
    [Collection("Headsets")]
    public class HIDPhoneTests
    {
        /// <summary>
        /// xUnit creates the class anew for each test, so every test starts with fresh mocks.
        /// </summary>
        private readonly Mock<IATTCall> m_call = new Mock<IATTCall>();
        private readonly Mock<IATTPhone> m_phone = new Mock<IATTPhone>();
        private readonly Mock<IATTLine> m_line = new Mock<IATTLine>();

        /// <summary>
        /// The line holds one call in `CS_SIGNALLING`, the only call button actions can reach. The
        /// async members return completed tasks so the awaits inside `ATTHIDPhone` finish.
        /// </summary>
        public HIDPhoneTests()
        {
            m_call.Setup(c => c.Guid).Returns(ATGuid.NewGuid());
            m_call.Setup(c => c.State).Returns(enumCallStates.CS_SIGNALLING);
            m_call.Setup(c => c.PickupAsync()).Returns(Task.FromResult(0));
            m_call.Setup(c => c.DropAsync(It.IsAny<string>())).Returns(Task.FromResult(0));
            m_phone.Setup(p => p.SetFeatureAsync(It.IsAny<enumFeatures>(), It.IsAny<enumFeatureStates>(), It.IsAny<string>())).Returns(Task.FromResult(0));
            m_line.Setup(l => l.CallList).Returns(new[] { m_call.Object });
            m_line.Setup(l => l.Phone).Returns(m_phone.Object);
        }

        /// <summary>
        /// Builds the open parameters: a device path of the form `hid#vid_…&amp;pid_…`, the IDs as
        /// given, and the flags as a decimal string. For example, `Device("0B0E", "2456", 2)` gives
        /// the path `\\?\hid#vid_0B0E&amp;pid_2456#test` with flags "2".
        /// </summary>
        private static Dictionary<string, string> Device(string a_vid, string a_pid, int a_flags = 0) => new Dictionary<string, string>
        {
            { ATTHIDPhoneDefines.DevicePath, $@"\\?\hid#vid_{a_vid}&pid_{a_pid}#test" },
            { ATTHIDPhoneDefines.VendorID, a_vid },
            { ATTHIDPhoneDefines.ProductID, a_pid },
            { ATTHIDPhoneDefines.PhoneFlags, a_flags.ToString() },
        };

        /// <summary>
        /// Retries `a_verify` until it passes. While `i &lt; 50` a failure is caught and followed
        /// by a 100 ms sleep, so the 51st failure, after about 5 seconds, escapes the filter and
        /// fails the test.
        /// </summary>
        private static void Eventually(Action a_verify)
        {
            for (int i = 0; ; i++)
            {
                try { a_verify(); return; }
                catch when (i < 50) { Thread.Sleep(100); }
            }
        }

        [Fact]
        public async Task Jabra_headset_is_driven_by_its_plugin_and_its_buttons_reject_the_call_and_mute()
        {
            // The device list is static, so it is cleared before adding the device with ID 7 that
            // the button events name.
            ServiceFactory.Devices.Clear();
            ServiceFactory.Devices.Add(new JabraSDK.Device { DeviceId = 7, ProductId = 0x2456, IsHookStateSupported = true, IsMicrophoneMuteSupported = true });
            using (var hid = new ATTHIDPhone())
            {
                Assert.True(await hid.OpenAsync(m_line.Object, Device("0B0E", "2456", 2)));
                // a press without a value toggles: the microphone goes to the other state from the phone's current one
                DeviceService.Current.RaiseTranslatedButtonInput(new TranslatedButtonInputEventArgs(7, ButtonId.Mute, null));
                // `GetFeature` is not set up yet, and the first toggle turns the microphone
                // feature ON.
                Eventually(() => m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_ON, null)));
                // The phone now reports ON, so the next toggle must send OFF.
                m_phone.Setup(p => p.GetFeature(enumFeatures.FEATURE_VOL_MIC)).Returns(enumFeatureStates.FEATURESTATE_ON);
                DeviceService.Current.RaiseTranslatedButtonInput(new TranslatedButtonInputEventArgs(7, ButtonId.Mute, null));
                Eventually(() => m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_OFF, null)));
                // Exactly one ON call overall proves the second press did not repeat it.
                m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_ON, null), Times.Once());
                DeviceService.Current.RaiseTranslatedButtonInput(new TranslatedButtonInputEventArgs(7, ButtonId.RejectCall, null));
                // A reject drops the ringing call, passing null as its argument.
                Eventually(() => m_call.Verify(c => c.DropAsync(null)));
                // The ringing call reached the headset as its ringer.
                Assert.True(ServiceFactory.Devices[0].IsRinging);
            }
        }

        [Fact]
        public async Task Jabra_headset_answers_the_ringing_call_with_its_hook_button()
        {
            ServiceFactory.Devices.Clear();
            ServiceFactory.Devices.Add(new JabraSDK.Device { DeviceId = 7, ProductId = 0x2456, IsHookStateSupported = true, IsMicrophoneMuteSupported = true });
            using (var hid = new ATTHIDPhone())
            {
                Assert.True(await hid.OpenAsync(m_line.Object, Device("0B0E", "2456", 2)));
                // An OffHook press with the value true answers the ringing call.
                DeviceService.Current.RaiseTranslatedButtonInput(new TranslatedButtonInputEventArgs(7, ButtonId.OffHook, true));
                Eventually(() => m_call.Verify(c => c.PickupAsync()));
            }
        }

        [Fact]
        public async Task The_softphone_opens_the_attached_headset_it_names_no_device_for_and_closes_it_when_it_shuts_down()
        {
            // The headset is attached: a HID device of the machine and a device of its vendor's SDK.
            var devices = Path.GetTempFileName();
            // Each line is `path|VID|PID|name`; only the second device matches the SDK device
            // added below, and `hid.DevicePath` must be its lowercase path as written here.
            File.WriteAllText(devices, @"\\?\hid#vid_046d&pid_c52b#mouse|046D|C52B|Receiver" + Environment.NewLine + @"\\?\hid#vid_0b0e&pid_2456#headset|0B0E|2456|Headset");
            // The HID enumeration reads its device list from this file; the variable is cleared
            // and the file deleted in `finally`.
            Environment.SetEnvironmentVariable("HID_STANDIN_DEVICES", devices);
            ServiceFactory.Devices.Clear();
            ServiceFactory.Devices.Add(new JabraSDK.Device { DeviceId = 7, ProductId = 0x2456, IsHookStateSupported = true, IsMicrophoneMuteSupported = true });
            var softphone = new Mock<IATTSoftphone>();
            softphone.Setup(s => s.Line).Returns(m_line.Object);
            try
            {
                using (var engine = new SoftphoneIceLink(null, true))
                using (var hid = new ATTHIDPhone())
                {
                    // InitAsync loads the HID phone and OpenAsync keeps the connection; neither runs without core audio.
                    typeof(SoftphoneIceLink).GetField("m_hidPhone", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, hid);
                    // `m_signalling` is private to the base class, so it is looked up on
                    // `ATTSoftphoneBase`; `GetField` on the derived type does not return a base
                    // class's private fields.
                    typeof(ATTSoftphoneBase).GetField("m_signalling", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, softphone.Object);
                    // The parameter type list selects the overload taking a `long`, so the
                    // argument must be the boxed `1L` and not an `int`.
                    var open = typeof(SoftphoneIceLink).GetMethod("OpenHIDPhoneAsync", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(long) }, null);
                    // `Invoke` returns the method's task as an object; it is cast to `Task` and
                    // awaited.
                    await (Task)open.Invoke(engine, new object[] { 1L });

                    Assert.True(hid.IsOpen);
                    Assert.Equal(@"\\?\hid#vid_0b0e&pid_2456#headset", hid.DevicePath);
                    DeviceService.Current.RaiseTranslatedButtonInput(new TranslatedButtonInputEventArgs(7, ButtonId.Mute, null));
                    Eventually(() => m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_ON, null)));

                    // the softphone shuts down: it closes and releases the headset
                    await engine.DeinitAsync();
                    Assert.False(hid.IsOpen);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HID_STANDIN_DEVICES", null);
                File.Delete(devices);
            }
        }

        [Fact]
        public async Task Plantronics_headset_answers_the_signalling_call_once_and_reports_its_mute_state()
        {
            // The active device's product ID matches the "AC27" passed to `Device` below.
            COMSessionManager.ActiveDevice = new COMDevice { ProductId = 0xAC27 };
            using (var hid = new ATTHIDPhone())
            {
                Assert.True(await hid.OpenAsync(m_line.Object, Device("047F", "AC27", 2)));
                var sent = COMSessionManager.LastSession.CallCommand.Sent;
                // Opening with a ringing call first sends `IncomingCall` to the headset.
                Eventually(() => Assert.Equal("IncomingCall", sent[0].Command));
                // the user answers a ringing headset, not one whose plug-in is still recording the call it announced
                Thread.Sleep(200);
                // The accept event names the call object from that first command, tying it to the
                // ringing call.
                COMSessionManager.LastSession.RaiseCallStateChanged(new COMCallEventArgs { call = sent[0].Call, CallState = CallState.CallState_AcceptCall });
                // `Times.Once` checks that the accept is turned into a single pickup.
                Eventually(() => m_call.Verify(c => c.PickupAsync(), Times.Once()));

                // its mute button reports the headset's mute state (absolute): a muted phone stays muted
                m_phone.Setup(p => p.GetFeature(enumFeatures.FEATURE_VOL_MIC)).Returns(enumFeatureStates.FEATURESTATE_ON);
                COMSessionManager.ActiveDevice.Listener.mute = true;
                COMSessionManager.ActiveDevice.Listener.RaiseHeadsetButtonPressed(new COMDeviceListenerEventArgs { DeviceEventType = COMDeviceEventType.DeviceEventType_HeadsetButtonPressed, HeadsetButton = DeviceHeadsetButton.HeadsetButton_Mute });
                Eventually(() => m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_ON, null)));
                // Unlike the toggling press in the Jabra tests, the reported mute state is applied
                // as is, so OFF is never sent.
                m_phone.Verify(p => p.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_OFF, null), Times.Never());
            }
        }

        [Fact]
        public async Task A_vendor_without_plugin_opens_no_external_phone()
        {
            using (var hid = new ATTHIDPhone())
            {
                // OpenAsync reports false for vendor ID "1395", and the phone stays closed.
                Assert.False(await hid.OpenAsync(m_line.Object, Device("1395", "0001", 2)));
                Assert.False(hid.IsOpen);
            }
        }

        [Fact]
        public void Vid_and_pid_are_read_from_the_path_of_a_headset_that_is_not_composite()
        {
            // The hex digits after `vid_` and `pid_` are parsed: 0b0e and 2456 give 0x0B0E and
            // 0x2456. The instance part after the last `#` does not affect the result.
            Assert.Equal(Tuple.Create((ushort)0x0B0E, (ushort)0x2456), SimpleHID.HIDManager.TryParseVidPid(@"\\?\hid#vid_0b0e&pid_2456#7&1a2b3c4d&0&0000"));
        }
    }
}
