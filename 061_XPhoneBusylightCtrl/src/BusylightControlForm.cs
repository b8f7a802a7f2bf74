/*
 * Runs the Busylight controller as a hidden window and passes command strings between program
 * instances. Each instance sends its command line to the window titled as the first instance,
 * using WM_COPYDATA with a fixed-size MyStruct, and WndProc in the receiving window parses the
 * text and drives the SDK. A later instance exits once it has sent, so only the first instance
 * keeps the lamp state. A quit command goes to every other window with either title before the
 * sender exits. The combo boxes give a manual path: picking a pattern applies it with the chosen
 * sound and volume.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Busylight;
using XPhoneBusylightCtrl.Properties;
using System.Xml.Serialization;
using System.Drawing;

namespace XPhoneBusylightCtrl
{
    public partial class BusylightControlForm : Form
    {
        private bool _bIsFirstInstance;
        private string _cmdLine=string.Empty;
        /// <summary>
        /// Used by Pulse for "bl_red"/"bl_yellow" only when the volume is Off; with any other
        /// volume those commands call Alert instead.
        /// </summary>
        private PulseSequence _psYellow = new PulseSequence { Color = BusylightColor.Yellow, Step1 =10, Step2 = 0, Step3 = 0, Step4 = 0, Step5 = 0, Step6 = 10, Step7 = 10 };
        private PulseSequence _psRed = new PulseSequence { Color = BusylightColor.Red, Step1 = 10, Step2 = 0, Step3 = 0, Step4 = 0, Step5 = 0, Step6 = 10, Step7 = 10 };
        /// <summary>
        /// Created on first use in BusylightUpdatePresence and kept for later calls.
        /// </summary>
        private Busylight.SDK _busylight;
        /// <summary>
        /// These titles are how instances find each other through FindWindow/FindWindowEx, so
        /// changing either string breaks messaging between instances.
        /// </summary>
        public const string _FirstInstanceWindowName = "XPhoneBusylight Control";
        public const string _OtherInstancesWindowName = "XPhoneBusylight Control (2)";
        internal const int WM_COPYDATA = 0x004A;

        public BusylightControlForm(bool bIsFirstInstance,string cmdLine)
        {
            ShowInTaskbar = false;

            //Create a window and set its owner. This will not really show the owning window
            Form hiddenparent = new Form();
            hiddenparent.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            hiddenparent.ShowInTaskbar = false;
            Owner = hiddenparent;

            _cmdLine = cmdLine;
            _bIsFirstInstance = bIsFirstInstance;
            InitializeComponent();
            if(_bIsFirstInstance)
            {
                // Set after InitializeComponent, because the designer code sets Text to "Form1"
                // and would overwrite this.
                this.Text = _FirstInstanceWindowName;
            }
            else
            {
                this.Text = _OtherInstancesWindowName;
            }
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = false;
            Hide();
        }
        private void BusylightControlForm_Load(object sender, EventArgs e)
        {
            // The quit check looks for the substring anywhere in the line, so "BUSYLIGHT=quit;"
            // built from the arguments also matches.
            if (_cmdLine.Contains("BUSYLIGHT=quit"))
            {
                // we want to quit the others and ourselfs
                SendToAllOthers(0, _cmdLine);
                Application.Exit();
                return;
            }
            else
            {
                // For the first instance, this window already carries the first-instance title, so
                // the lookup can return this window itself and the command is applied by this
                // window's own WndProc. If no window has that title, nothing is sent.
                SendMessage(0, _cmdLine);
                if (!_bIsFirstInstance)
                {
                    Application.Exit();
                    return;
                }
            }
            // These defaults match the UI to the WndProc defaults only loosely: index 2 of cbVol
            // is "2", which maps to Medium.
            cbSound.SelectedIndex = 0;
            cbSound.Select();
            cbVol.SelectedIndex = 2;
            cbVol.Select();
            cbPatterns.SelectedIndex = 0;
            cbPatterns.Select();
        } // BusylightControlForm_Load
        private void BusylightControlForm_CbPatternChanged(object sender, EventArgs e)
        {
            // "check" runs first so the device list text is filled in and the window is restored
            // to Normal before the chosen pattern is applied.
            if (cbPatterns.SelectedItem.ToString() != "unchanged")
            {
                BusylightUpdatePresence("check");
                BusylightSoundClip soundClip = GetSound(cbSound.SelectedItem.ToString());
                BusylightVolume volume = GetVolume(cbVol.SelectedItem.ToString());
                BusylightUpdatePresence(cbPatterns.SelectedItem.ToString(), soundClip, volume);
            }
        } // BusylightControlForm_CbPatternChanged

        /// <summary>
        /// The layout is a 4-byte int followed by 256 UTF-16 characters inline. The receiver
        /// compares cbData with this size, so both sides must use the same definition. Text longer
        /// than the fixed buffer is cut by the marshaller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct MyStruct
        {
            public int Number;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Message;
        }
        /// <summary>
        /// dwData is never set by the sender and is not read by the receiver.
        /// </summary>
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        [System.Security.SuppressUnmanagedCodeSecurity]
        internal class NativeMethod
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern nint SendMessage(nint hWnd, int Msg, nint wParam, ref COPYDATASTRUCT lParam);
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern nint FindWindow(string lpClassName, string lpWindowName);
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern nint FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string lclassName, string windowTitle);
        }

        protected override void WndProc(ref Message m)
        {
            /*** RECEIVE ***/
            if (m.Msg == WM_COPYDATA)
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                // Payloads of any other size are ignored and passed straight to base.WndProc.
                if (cds.cbData == Marshal.SizeOf(typeof(MyStruct)))
                {
                    MyStruct MyStruct = (MyStruct)Marshal.PtrToStructure(cds.lpData, typeof(MyStruct));
                    var message = MyStruct.Message;

                    if (message.Contains("BUSYLIGHT=quit"))
                    {
                        Application.Exit();
                    }
                    else
                    {
                        BusylightSoundClip soundClip = BusylightSoundClip.Quiet;
                        BusylightVolume volume = BusylightVolume.Off;
                        String busylight = string.Empty;

                        // Example: "BUSYLIGHT=bl_red;SND=Funky;" gives SND=Funky, so the volume
                        // becomes Medium, and the lamp gets Alert(Red, Funky, Medium). Without SND
                        // or VOL the volume stays Off, so bl_red runs Pulse with _psRed.
                        Dictionary<string, string> cmds = Split(';', message);
                        if (cmds.ContainsKey("SND"))
                        {
                            soundClip = GetSound(cmds["SND"]);
                            volume = BusylightVolume.Medium;// Max/Low will override sound file volume settings
                        }

                        // VOL is checked after SND so that an explicit volume replaces the Medium
                        // set by SND.
                        if (cmds.ContainsKey("VOL"))
                        {
                            volume = GetVolume(cmds["VOL"]);// Max/Low will override sound file volume settings
                        }

                        // Only a BUSYLIGHT key changes the lamp; SND or VOL alone has no effect.
                        if (cmds.ContainsKey("BUSYLIGHT"))
                        {
                            busylight = cmds["BUSYLIGHT"];
                            BusylightUpdatePresence(busylight,soundClip, volume);
                        }
                    }

                }
            }
            // Always called, so the default handling still runs for WM_COPYDATA and for every
            // other message.
            base.WndProc(ref m);
        }
        private void SendMessage(int nNumber,string text)
        {
            nint hTargetWnd = NativeMethod.FindWindow(null, _FirstInstanceWindowName);
            if (hTargetWnd == IntPtr.Zero) return;

            SendMessageHwnd(hTargetWnd, nNumber, text);
        }
        private void SendToAllOthers(int nNumber, string text)
        {
            List<nint> hwnds = new List<nint>();
            nint hTargetWnd = IntPtr.Zero;
            // FindWindowEx with a zero parent walks top-level windows with this title, starting
            // after the previous match, and returns zero when none remain. This window is skipped
            // so it does not message itself.
            do
            {
                hTargetWnd = NativeMethod.FindWindowEx(IntPtr.Zero, hTargetWnd, null,
                                    _FirstInstanceWindowName);
                if (hTargetWnd != IntPtr.Zero && hTargetWnd != this.Handle)
                {
                    hwnds.Add(hTargetWnd);
                }
            } while (hTargetWnd != IntPtr.Zero);
            hTargetWnd = IntPtr.Zero;
            do
            {
                hTargetWnd = NativeMethod.FindWindowEx(IntPtr.Zero, hTargetWnd, null,
                                    _OtherInstancesWindowName);
                if (hTargetWnd != IntPtr.Zero && hTargetWnd != this.Handle)
                {
                    hwnds.Add(hTargetWnd);
                }
            } while (hTargetWnd != IntPtr.Zero);

            // Handles are collected before any send, so windows that close while handling the quit
            // message do not disturb the enumeration.
            foreach (var hwnd in hwnds)
            {
                SendMessageHwnd(hwnd, nNumber, text);
            }
        }
        private void SendMessageHwnd(nint hTargetWnd, int nNumber, string text)
        {
            MyStruct MyStruct;
            // Number is always 0 in the calls shown, and WndProc never reads it; only Message
            // carries the command.
            MyStruct.Number = nNumber;
            MyStruct.Message = text;

            int sizeOfMyStruct = Marshal.SizeOf(MyStruct);
            IntPtr pMyStruct = Marshal.AllocHGlobal(sizeOfMyStruct);

            try
            {
                Marshal.StructureToPtr(MyStruct, pMyStruct, true);

                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                cds.cbData = sizeOfMyStruct;
                cds.lpData = pMyStruct;

                // SendMessage blocks until the target has handled WM_COPYDATA. That is why the
                // buffer can be freed in the finally block right after the call.
                NativeMethod.SendMessage(hTargetWnd,
                                    WM_COPYDATA, this.Handle, ref cds);

                int nLE = Marshal.GetLastWin32Error();
            }
            finally
            {
                Marshal.FreeHGlobal(pMyStruct);
            }
        } 
        /// <summary>
        /// Splits "K=V" pairs on sep. Segments without '=' (for example the empty one after a
        /// trailing ';') are skipped. For "A=b=c" only "b" is kept as the value. A repeated key
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string,string> Split(char sep,string input)
        {
            var data = new Dictionary<string,string>();
            var args = input.Split(sep);
            foreach(var i in args)
            {
                string[] x = i.Split('=');
                if (x.Length > 1)
                    data.Add(x[0], x[1]);
            }
            return data;

        }

        private void BusylightUpdatePresence(String a_cmd,BusylightSoundClip a_sound = BusylightSoundClip.Quiet,BusylightVolume a_volume = BusylightVolume.Off)
        {
            try
            {
                // Empty or null commands do nothing and skip SDK creation.
                if (string.IsNullOrEmpty(a_cmd))
                {
                    return;
                }

                if (_busylight == null)  
                    _busylight = new Busylight.SDK();


                var devices =_busylight.GetAttachedBusylightDeviceList();
                // The device list is written only while the text box is empty, so it reflects the
                // devices attached at the first call and is not refreshed later.
                if (string.IsNullOrEmpty(txtBLVersion.Text))
                {
                    string deviceListText = string.Format("{0} BusylightDevice(s):\r\n", devices.Length);
                    foreach(var dev in devices)
                    {
                        deviceListText += dev.ProductID + "  " + dev.USBID + " " + dev.FirmwareRelease;
                    }
                    txtBLVersion.Text = deviceListText;
                }
                // Names not listed here, including "unchanged", reach default and leave the lamp
                // as it is.
                switch (a_cmd)
                {
                    case "check":
                        // Restores the form from its initial Minimized state.
                        WindowState = FormWindowState.Normal;
                        break;
                    case "off":
                        _busylight.Light(BusylightColor.Off);
                        break;
                    case "red":
                        _busylight.Light(BusylightColor.Red);
                        break;
                    case "green":
                        _busylight.Light(BusylightColor.Green);
                        break;
                    case "yellow":
                        _busylight.Light(BusylightColor.Yellow);
                        break;
                    case "blue":
                        _busylight.Light(BusylightColor.Blue);
                        break;
                    case "bl_red":
                        if(a_volume != BusylightVolume.Off)
                            _busylight.Alert(BusylightColor.Red, a_sound, a_volume);
                        else
                            _busylight.Pulse(this._psRed);
                        break;
                    case "bl_yellow":
                        if(a_volume != BusylightVolume.Off)
                            _busylight.Alert(BusylightColor.Yellow, a_sound, a_volume);
                        else
                            _busylight.Pulse(this._psYellow);
                        break;
                    case "flash_green":
                        _busylight.ColorWithFlash(BusylightColor.Green, BusylightColor.Off);
                        break;
                    case "flash_yellow":
                        _busylight.ColorWithFlash(BusylightColor.Yellow, BusylightColor.Off);
                        break;
                    case "flash_blue":
                        _busylight.ColorWithFlash(BusylightColor.Blue, BusylightColor.Off);
                        break;
                    default:
                        break;

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message,"XPhone Busylight Control");
            }
        } // BusylightUpdatePresence
        private BusylightSoundClip GetSound(string a_cmd)
        {
            // Empty or unknown names both fall back to Quiet.
            if (a_cmd.Length > 0)
            {
                switch (a_cmd)
                {
                    case "FairyTale":
                        return BusylightSoundClip.FairyTale;
                    case "Funky":
                        return BusylightSoundClip.Funky;
                    case "IM1":
                        return BusylightSoundClip.IM1;
                    case "IM2":
                        return BusylightSoundClip.IM2;
                    case "KuandoTrain":
                        return BusylightSoundClip.KuandoTrain;
                    case "OpenOffice":
                        return BusylightSoundClip.OpenOffice;
                    case "Quiet":
                        return BusylightSoundClip.Quiet;
                    case "TelephoneNordic":
                        return BusylightSoundClip.TelephoneNordic;
                    case "TelephoneOriginal":
                        return BusylightSoundClip.TelephoneOriginal;
                    case "TelephonePickMeUp":
                        return BusylightSoundClip.TelephonePickMeUp;
                }
            }
            return BusylightSoundClip.Quiet;
        }
        private BusylightVolume GetVolume(string a_cmd)
        {
            // An empty string maps to Off, but an unknown non-empty value such as "7" falls to
            // default and maps to Medium.
            if (a_cmd.Length > 0)
            {
                switch (a_cmd)
                {
                    case "0":
                        return BusylightVolume.Off;
                    case "1":
                        return BusylightVolume.Low;
                    case "2":
                        return BusylightVolume.Medium;
                    case "3":
                        return BusylightVolume.High;
                    case "4":
                        return BusylightVolume.Max;
                    default:
                        return BusylightVolume.Medium;
                }
            }
            return BusylightVolume.Off;
        }
    } // class BusylightControlForm
}
