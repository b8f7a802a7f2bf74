/*
 * Drives BusylightControlForm the way a later program instance would. Each command line is packed
 * into the form's private MyStruct, wrapped in a COPYDATASTRUCT and handed to the form's protected
 * WndProc through reflection. The light calls this produces are read back from SDK.Told, and only
 * the entries added since the call began are counted, so each assertion sees just its own command.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Busylight;
using XPhoneBusylightCtrl;
using Xunit;

namespace WinFormsTools.Tests
{
    public class BusylightCtrlTests
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT { public IntPtr dwData; public int cbData; public IntPtr lpData; }

        /// <summary>Hands a command line to the first instance's window the way a later instance does (WM_COPYDATA with BusylightControlForm.MyStruct).</summary>
        private static void Forward(BusylightControlForm a_form, string a_cmdLine)
        {
            Type myStructType = typeof(BusylightControlForm).GetNestedType("MyStruct", BindingFlags.NonPublic);
            object myStruct = Activator.CreateInstance(myStructType);
            myStructType.GetField("Message").SetValue(myStruct, a_cmdLine);
            int size = Marshal.SizeOf(myStructType);
            // Both blocks are unmanaged memory that the marshaller does not release, so the
            // finally frees them even when WndProc throws.
            IntPtr data = Marshal.AllocHGlobal(size);
            IntPtr cds = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                // false means no old contents are freed first, since both blocks are freshly
                // allocated.
                Marshal.StructureToPtr(myStruct, data, false);
                // dwData stays zero, and cbData carries MyStruct's marshalled size so the receiver
                // reads exactly one struct from lpData.
                Marshal.StructureToPtr(new COPYDATASTRUCT { cbData = size, lpData = data }, cds, false);
                object[] args = { Message.Create(IntPtr.Zero, 0x004A, IntPtr.Zero, cds) };
                typeof(BusylightControlForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_form, args);
            }
            finally
            {
                Marshal.FreeHGlobal(cds);
                Marshal.FreeHGlobal(data);
            }
        }

        [Fact]
        public void Forwarded_command_lines_reach_the_light_with_colour_flash_sound_and_volume()
        {
            using (var form = new BusylightControlForm(true, "BUSYLIGHT=check;"))
            {
                string Told(string a_cmdLine)
                {
                    // Told keeps growing across calls, so the count before forwarding separates
                    // this command's calls from earlier ones, including any made while the form
                    // was built.
                    int before = SDK.Told.Count;
                    Forward(form, a_cmdLine);
                    return string.Join(" / ", SDK.Told.Skip(before));
                }
                Assert.Equal("Light Red", Told("BUSYLIGHT=red;"));
                Assert.Equal("ColorWithFlash Green Off", Told("BUSYLIGHT=flash_green;VOL=3;"));
                // Given a sound, VOL=4 maps to Max, and with no VOL at all the next line expects
                // Medium.
                Assert.Equal("Alert Red Funky Max", Told("BUSYLIGHT=bl_red;SND=Funky;VOL=4;"));
                Assert.Equal("Alert Yellow Funky Medium", Told("BUSYLIGHT=bl_yellow;SND=Funky;"));
                // VOL=0 turns the sound alert into a Pulse call instead.
                Assert.Equal("Pulse Yellow 10,0,0,0,0,10,10", Told("BUSYLIGHT=bl_yellow;SND=Funky;VOL=0;"));
                // Without a BUSYLIGHT entry, and for check, no light call is expected.
                Assert.Equal("", Told("SND=Funky;VOL=2;"));
                Assert.Equal("", Told("BUSYLIGHT=check;"));
            }
        }
    }
}
