/*
 * Creates a HID phone object for a device, or returns null when its vendor ID is not the one
 * supported value.
 */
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
            object hidPhone = null;

            // Callers must check the result for null before using it.
            if (a_vid != 0x0b0e)
            {
                return null;
            }

            hidPhone = new HIDPhoneJabra(a_pid, a_devicePath, a_productName);

            return hidPhone;
        }
    }
}
