// Stand-in for the Busylight SDK (device library, not served): no USB device is driven. Every command the
// program gives the light is recorded in Told and appended as a line to %TEMP%\Busylight.StandIn.log,
// so that a test or a person can see what the device was told.
using System;
using System.Collections.Generic;
using System.IO;

namespace Busylight
{
    public enum BusylightColor { Off, Red, Green, Yellow, Blue }

    public enum BusylightSoundClip { Quiet, FairyTale, Funky, IM1, IM2, KuandoTrain, OpenOffice, TelephoneNordic, TelephoneOriginal, TelephonePickMeUp }

    public enum BusylightVolume { Off, Low, Medium, High, Max }

    public class PulseSequence
    {
        public BusylightColor Color { get; set; }
        public int Step1 { get; set; }
        public int Step2 { get; set; }
        public int Step3 { get; set; }
        public int Step4 { get; set; }
        public int Step5 { get; set; }
        public int Step6 { get; set; }
        public int Step7 { get; set; }
    }

    public class BusylightDevice
    {
        public string ProductID { get; set; }
        public string USBID { get; set; }
        public string FirmwareRelease { get; set; }
    }

    public class SDK
    {
        /// <summary>What the device was told, oldest first.</summary>
        public static readonly List<string> Told = new List<string>();

        public static string LogPath => Path.Combine(Path.GetTempPath(), "Busylight.StandIn.log");

        /// <summary>No device is attached to the stand-in.</summary>
        public BusylightDevice[] GetAttachedBusylightDeviceList() => new BusylightDevice[0];

        public void Light(BusylightColor a_color) => Tell($"Light {a_color}");

        public void Alert(BusylightColor a_color, BusylightSoundClip a_sound, BusylightVolume a_volume) => Tell($"Alert {a_color} {a_sound} {a_volume}");

        public void Pulse(PulseSequence a_sequence) => Tell($"Pulse {a_sequence.Color} {a_sequence.Step1},{a_sequence.Step2},{a_sequence.Step3},{a_sequence.Step4},{a_sequence.Step5},{a_sequence.Step6},{a_sequence.Step7}");

        public void ColorWithFlash(BusylightColor a_color, BusylightColor a_flashColor) => Tell($"ColorWithFlash {a_color} {a_flashColor}");

        private static void Tell(string a_command)
        {
            lock (Told)
            {
                Told.Add(a_command);
                File.AppendAllText(LogPath, DateTime.Now.ToString("s") + " " + a_command + Environment.NewLine);
            }
        }
    }
}
