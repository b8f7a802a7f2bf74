#pragma warning disable 1591

using System.Runtime.InteropServices;

namespace CALBEREL.XPhone.Controls.WebCam;

// ReSharper disable All
/// <summary>
/// Specify a bitmap and includes information about the bitmap's dimensions and colors.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 2), ComVisible(false)]
internal struct BitmapInfoHeader
{
    /// <summary>
    /// Pack = 2 with this field order gives the native 40-byte BITMAPINFOHEADER layout, and Size
    /// holds that byte count.
    /// </summary>
    public int Size;
    public int Width;
    public int Height;
    public short Planes;
    public short BitCount;
    public int Compression;
    public int ImageSize;
    public int XPelsPerMeter;
    public int YPelsPerMeter;
    public int ColorsUsed;
    public int ColorsImportant;
}

// ReSharper restore All
