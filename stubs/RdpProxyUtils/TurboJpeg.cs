// Stand-in for RdpProxyUtils (the native JPEG helper of the RDP dispatcher, not served): a thin
// wrapper over the libjpeg-turbo C API (tjInitCompress/tjCompress2/tjFree/tjDestroy). Where no
// turbojpeg library is installed, InitCompressor returns IntPtr.Zero and the caller encodes with .NET.
using System;
using System.Runtime.InteropServices;

namespace RdpProxyUtils
{
    public static class TurboJpeg
    {
        private const string Lib = "turbojpeg";
        private const int TJPF_BGRX = 3;
        private const int TJSAMP_420 = 2;

        [DllImport(Lib)] private static extern IntPtr tjInitCompress();
        [DllImport(Lib)] private static extern int tjDestroy(IntPtr handle);
        [DllImport(Lib)] private static extern void tjFree(IntPtr buffer);
        [DllImport(Lib)] private static extern int tjCompress2(IntPtr handle, IntPtr srcBuf, int width, int pitch, int height, int pixelFormat,
            ref IntPtr jpegBuf, ref ulong jpegSize, int jpegSubsamp, int jpegQual, int flags);

        /// <summary>
        /// Returns a compressor handle, or IntPtr.Zero when libjpeg-turbo is not available.
        /// </summary>
        public static IntPtr InitCompressor()
        {
            try
            {
                return tjInitCompress();
            }
            catch (DllNotFoundException)
            {
                return IntPtr.Zero;
            }
            catch (EntryPointNotFoundException)
            {
                return IntPtr.Zero;
            }
        }

        public static void DestroyCompressor(IntPtr a_handle)
        {
            if (a_handle != IntPtr.Zero)
            {
                tjDestroy(a_handle);
            }
        }

        /// <summary>
        /// Compresses a rectangle of a 32 bit BGRX frame buffer into a JPEG.
        /// </summary>
        public static byte[] Compress(IntPtr a_handle, byte[] a_frame, int a_stride, int a_left, int a_top, int a_width, int a_height, int a_quality)
        {
            var pin = GCHandle.Alloc(a_frame, GCHandleType.Pinned);
            IntPtr jpeg = IntPtr.Zero;
            try
            {
                ulong size = 0;
                IntPtr src = pin.AddrOfPinnedObject() + a_top * a_stride + a_left * 4;
                if (tjCompress2(a_handle, src, a_width, a_stride, a_height, TJPF_BGRX, ref jpeg, ref size, TJSAMP_420, a_quality, 0) != 0)
                {
                    return null;
                }
                var result = new byte[size];
                Marshal.Copy(jpeg, result, 0, (int)size);
                return result;
            }
            finally
            {
                if (jpeg != IntPtr.Zero)
                {
                    tjFree(jpeg);
                }
                pin.Free();
            }
        }
    }
}
