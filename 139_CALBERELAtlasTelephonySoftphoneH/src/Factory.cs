namespace CALBEREL.Atlas.Telephony.Softphone
{
    using CALBEREL.Atlas.Telephony.Softphone.HIDExternal;

    public static class Factory
    {
        ///<summary>
        /// Create HID Headset Class
        /// </summary>
        public static object CreateHIDPhone(ushort a_vid, ushort a_pid, string a_devicePath, string a_productName)
        {
            // Any other vendor id yields null; 128 then uses no external phone for the device.
            if (a_vid != 0x047f)
            {
                return null;
            }

            return new HIDPhonePlantronics(a_pid, a_devicePath, a_productName);
        }
    }
}
