/*
 * Enumerates present HID device interfaces through the SetupAPI and HID calls in NativeMethods and
 * turns each one it can open into an HIDInfoSet. GetInfoSets owns two kinds of native resource it
 * creates. The device information list is destroyed in an outer finally, and each opened device
 * handle is closed in an inner finally after its strings and attributes are read. Two compiled
 * regular expressions parse vendor and product IDs, or a fallback product name, from device path
 * text.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace SimpleHID
{
    public static class HIDManager
    {
        #region Interface: HIDManager
        #region public:

        /// <summary>
        /// Extracts hex VID/PID from a path fragment such as "#vid_1a2b&amp;pid_3c4d", giving
        /// (0x1A2B, 0x3C4D). Any failure returns null instead of throwing, including a value too
        /// large for ushort such as five hex digits.
        /// </summary>
        public static Tuple<ushort, ushort> TryParseVidPid(string a_devicePath)
        {
            if (string.IsNullOrWhiteSpace(a_devicePath))
                return null;
            try
            {
                var match = m_regExParseVidPid.Match(a_devicePath);
                if( match != null && match.Success
                    && ushort.TryParse( match.Groups["Vid"].Value, System.Globalization.NumberStyles.HexNumber, null, out ushort vid)
                    && ushort.TryParse( match.Groups["Pid"].Value, System.Globalization.NumberStyles.HexNumber, null, out ushort pid))
                {
                    return Tuple.Create( vid, pid);
                }
            }
            catch (Exception)
            {
                // do nothing
            }
            return null;
        }

        public static List<HIDInfoSet> GetInfoSets()
        {
            List<HIDInfoSet> retList = new List<HIDInfoSet>();

            Guid guid;
            // Class GUID of HID interfaces, used both to build the device list and to walk it.
            NativeMethods.HidD_GetHidGuid( out guid);

            // get devices
            IntPtr hInfoSet = NativeMethods.SetupDiGetClassDevs( ref guid, null, IntPtr.Zero, 
                                                (uint)(NativeMethods.Digcf.DeviceInterface | NativeMethods.Digcf.Present));
            // The list is not owned yet at this point, so a failure throws directly with the last
            // Win32 error.
            if (hInfoSet == NativeMethods.InvalidHandleValue)                                                
                throw new Win32Exception();

            try
            {
                //prepare interface
                var oInterface = new NativeMethods.DeviceInterfaceData();
                // The interface record's size field is set before enumeration, and the same record
                // is reused for every index.
                oInterface.Size = Marshal.SizeOf(oInterface);

                // get interface
                for (int i = 0; NativeMethods.SetupDiEnumDeviceInterfaces(hInfoSet, IntPtr.Zero, ref guid, (UInt32)i, ref oInterface); i++)
                {
                    // get path to the interface
                    string path = GetDevicePath(hInfoSet, ref oInterface);

                    // try to open the device
                    IntPtr handle = Open(path);
                    // Devices that fail to open are skipped and not listed.
                    if (handle != NativeMethods.InvalidHandleValue
                        && handle != IntPtr.Zero)
                    {
                        try
                        {
                            // retrieve device attributes
                            string manufacturerName = GetManufacturerName(handle);
                            string productName = GetProductName(handle);
                            // The product name falls back to the manufacturer name, then to the
                            // path text after the first '#' up to the next '&'; a path segment
                            // "#abc&def" yields "abc".
                            if (string.IsNullOrEmpty(productName))
                                productName = manufacturerName;
                            if (string.IsNullOrEmpty(productName))	// fallback: try to parse product name from device paths
                            {
                                var matchName = m_regExParseProductName.Match(path);
                                if( matchName != null && matchName.Success)
                                {
                                    var name = matchName.Groups["Name"];
                                    if( name != null)
                                        productName = name.Value;
                                }
                            }

                            string serialNumber = GetSerialNumber(handle);

                            NativeMethods.HIDD_ATTRIBUTES attributes;
                            // A failed attribute read does not stop the listing: the device is
                            // still added with VID, PID and version all zero.
                            try
                            {
                                GetAttr(handle, out attributes);
                            }
                            catch
                            {
                                attributes.ProductID = 0;
                                attributes.VendorID = 0;
                                attributes.VersionNumber = 0;
                            }
                            
                            retList.Add( new HIDInfoSet( manufacturerName, productName, serialNumber, path, attributes.VendorID, attributes.ProductID, attributes.VersionNumber));

                        }
                        finally
                        {
                            NativeMethods.CloseHandle(handle);
                        }
                    }
                }
            }
            finally
            { 
                // destroy device info
                NativeMethods.SetupDiDestroyDeviceInfoList(hInfoSet);
            }

            return retList;
        }

        #endregion
        #region internal_impl:

        // opens device for overlapped io (using CreateFile)
        private static IntPtr Open(string devicePath)
        {
            return NativeMethods.CreateFile(devicePath, (uint)(NativeMethods.Ces.Read | NativeMethods.Ces.Write), 
                                                        (uint)(NativeMethods.Shfc.Read | NativeMethods.Shfc.Write), IntPtr.Zero,
                                                        (uint)NativeMethods.Cd.OpenExisting,
                                                        (uint)NativeMethods.Fafc.Overlapped, IntPtr.Zero);
        }

        // get attributes
        private static void GetAttr(IntPtr handle, out NativeMethods.HIDD_ATTRIBUTES attributes)
        {
            // Size is set to the structure's marshalled size before the call; a false return
            // becomes a Win32Exception carrying the last error.
            attributes = new NativeMethods.HIDD_ATTRIBUTES();
            attributes.Size = Marshal.SizeOf(attributes.GetType());

            //call (returns if the method is successfull to true/false 
            if (!NativeMethods.HidD_GetAttributes( handle, ref attributes))
                throw new Win32Exception();
        }

        // get product name by handle
        internal static string GetProductName(IntPtr handle)
        {
            // A capacity of 128 is passed as the buffer length. A failed query gives an empty
            // string rather than null, which GetInfoSets tests with IsNullOrEmpty.
            StringBuilder buffer = new StringBuilder( 128);
            if (!NativeMethods.HidD_GetProductString(handle, buffer, buffer.Capacity))
                return string.Empty;
            return buffer.ToString();
        }

        // get serial number by handle
        internal static string GetSerialNumber(IntPtr handle)
        {
            // Follows the same 128-capacity pattern as GetProductName; a failure gives an empty
            // string.
            StringBuilder buffer = new StringBuilder(128);
            if (!NativeMethods.HidD_GetSerialNumberString(handle, buffer, buffer.Capacity))
                return string.Empty;
            return buffer.ToString();
        }

        // get manufacturer name by handle
        internal static string GetManufacturerName(IntPtr handle)
        {
            // Follows the same 128-capacity pattern as GetProductName; a failure gives an empty
            // string.
            StringBuilder buffer = new StringBuilder(128);
            if (!NativeMethods.HidD_GetManufacturerString(handle, buffer, buffer.Capacity))
                return string.Empty;
            return buffer.ToString();
        }

        // get device path
        private static string GetDevicePath( IntPtr hInfoSet, ref NativeMethods.DeviceInterfaceData oInterface)
        {
            // get buffer size
            UInt32 bufferSize = 0;
            // The first call only queries the required size into bufferSize, and its return value
            // is not checked.
            NativeMethods.SetupDiGetDeviceInterfaceDetail( hInfoSet, ref oInterface, IntPtr.Zero, 0, ref bufferSize, IntPtr.Zero);

            // create buffer
            var oDetail = new NativeMethods.DeviceInterfaceDetailData();
            // The structure's size field depends on pointer width: 8 in a 64-bit process, 5
            // otherwise.
            oDetail.Size = (IntPtr.Size == 8) ? 8 : 5;

            // get the interface details
            if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, ref oDetail, bufferSize, ref bufferSize, IntPtr.Zero))
                throw new Win32Exception();

            // return device path
            return oDetail.DevicePath;
        }
        #endregion
        #region local:
        /// <summary>
        /// Captures the characters after the first '#' up to the next '&amp;', which is empty when
        /// '&amp;' follows directly.
        /// </summary>
        private static readonly Regex  m_regExParseProductName = new Regex( @"#(?<Name>[^&]*)", RegexOptions.Compiled);
        /// <summary>
        /// Case-sensitive, so only lower-case "#vid_" directly followed by "&amp;pid_" matches. The
        /// PID stops at '&amp;' or '#', while the VID stops only at '&amp;'.
        /// </summary>
        private static readonly Regex  m_regExParseVidPid = new Regex( @"#vid_(?<Vid>[^&]*)&pid_(?<Pid>[^&#]*)", RegexOptions.Compiled);
        #endregion
        #endregion
    }
}
