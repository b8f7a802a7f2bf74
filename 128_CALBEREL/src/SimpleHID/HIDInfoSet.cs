/*
 * Holds an immutable description of one HID device interface. It stores the names, serial number,
 * device path, vendor and product IDs and version, all set once by the internal constructor.
 */
#region Using Directives

using System;

#endregion

namespace SimpleHID
{
    public class HIDInfoSet
    {
        #region interface: HIDInfoSet
        #region public:

        public string ProductName { get; private set; }

        public string ManufacturerName { get; private set; }

        public string SerialNumber { get; private set; }

        public string DevicePath { get; private set; }
        
        public ushort Vid { get; private set; }
        
        public ushort Pid { get; private set; }
        
        public ushort Version { get; private set; }
        #endregion

        #region internal:
        /// <summary>
        /// Argument order differs from property order: manufacturer comes first, then product and
        /// serial number.
        /// </summary>
        internal HIDInfoSet( string manufacturerName, string productName, string serialNumber, string devicePath, ushort vid, ushort pid, ushort version)
        {
            ProductName = productName;
            SerialNumber = serialNumber;
            DevicePath = devicePath;
            Vid = vid;
            Pid = pid;
            Version = version;
            ManufacturerName = manufacturerName;
        }
        #endregion

        #region public:
        public override string ToString()
        {
            // Serial number and version are left out. IDs print as four hex digits, so Vid 0x1A2B
            // shows as VID=0x1A2B and Vid 0x12 as 0x0012.
            return string.Format("HIDInfo: manufacturer={0}, product={1}, VID=0x{2:X4}, PID=0x{3:X4}, devicePath={4}", 
                ManufacturerName, ProductName, Vid, Pid, DevicePath);
        }
        #endregion
        #endregion
    }

}
