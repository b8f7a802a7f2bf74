#pragma warning disable 1591
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Controls.WebCam;

/// <summary>
/// Shows the live picture of the first video input device (DirectShow: capture source -> sample
/// grabber (RGB24) -> null renderer). IsOn starts and stops the device.
/// </summary>
public class CameraPlayer : Image, ISampleGrabberCB
{
    /// <summary>
    /// DirectShow class ids. Instances are created through Type.GetTypeFromCLSID and Activator.
    /// </summary>
    private static readonly Guid CLSID_SystemDeviceEnum = new Guid("62BE5D10-60EB-11D0-BD3B-00A0C911CE86");
    private static readonly Guid CLSID_FilterGraph = new Guid("E436EBB3-524F-11CE-9F53-0020AF0BA770");
    private static readonly Guid CLSID_SampleGrabber = new Guid("C1F400A0-3F08-11D3-9F0B-006008039E37");
    private static readonly Guid CLSID_NullRenderer = new Guid("C1F400A4-3F08-11D3-9F0B-006008039E37");
    private static readonly Guid CLSID_VideoInputDeviceCategory = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    /// <summary>
    /// Media type and format ids; RGB24 is what the grabber is asked to deliver.
    /// </summary>
    private static readonly Guid MEDIATYPE_Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
    private static readonly Guid MEDIASUBTYPE_RGB24 = new Guid("E436EB7D-524F-11CE-9F53-0020AF0BA770");
    private static readonly Guid FORMAT_VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");

    public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
        nameof(IsOn), typeof(bool), typeof(CameraPlayer), new PropertyMetadata(false, (d, e) =>
        {
            var player = (CameraPlayer)d;
            if ((bool)e.NewValue)
                player.StartDevice();
            else
                player.StopDevice();
        }));

    private IGraphBuilder m_graph;
    private WriteableBitmap m_bitmap;
    private int m_width;
    private int m_height;

    public CameraPlayer()
    {
        // Fills the control and crops instead of leaving bars.
        Stretch = Stretch.UniformToFill;
    }

    public bool IsOn
    {
        get { return (bool)GetValue(IsOnProperty); }
        set { SetValue(IsOnProperty, value); }
    }

    /// <summary>
    /// Builds and runs the capture graph; without a device the player stays empty.
    /// </summary>
    public void StartDevice()
    {
        // Already running, so a second start does nothing.
        if (m_graph != null)
            return;
        try
        {
            var devEnum = (ICreateDevEnum)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_SystemDeviceEnum));
            Guid category = CLSID_VideoInputDeviceCategory;
            // A non-zero result (S_FALSE for an empty category) or no enumerator means there is no
            // camera.
            if (devEnum.CreateClassEnumerator(ref category, out IEnumMoniker monikers, 0) != 0 || monikers == null)
                return;
            var moniker = new IMoniker[1];
            // Only the first device is used; Next returns non-zero when there is none.
            if (monikers.Next(1, moniker, IntPtr.Zero) != 0)
                return;
            Guid iidBaseFilter = typeof(IBaseFilter).GUID;
            moniker[0].BindToObject(null, null, ref iidBaseFilter, out object source);

            m_graph = (IGraphBuilder)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_FilterGraph));
            var grabberFilter = (IBaseFilter)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_SampleGrabber));
            var renderer = (IBaseFilter)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_NullRenderer));
            var grabber = (ISampleGrabber)grabberFilter;
            // Only type, subtype and format are fixed. Size and rate come from the device when the
            // pins connect.
            var mediaType = new AMMediaType { majorType = MEDIATYPE_Video, subType = MEDIASUBTYPE_RGB24, formatType = FORMAT_VideoInfo };
            Marshal.ThrowExceptionForHR(grabber.SetMediaType(mediaType));

            Marshal.ThrowExceptionForHR(m_graph.AddFilter((IBaseFilter)source, "Source"));
            Marshal.ThrowExceptionForHR(m_graph.AddFilter(grabberFilter, "Grabber"));
            Marshal.ThrowExceptionForHR(m_graph.AddFilter(renderer, "Renderer"));
            // Pin order: capture source 0 = capture output; grabber 0 = input, 1 = output; renderer 0 = input.
            Marshal.ThrowExceptionForHR(m_graph.Connect(GetPin((IBaseFilter)source, 0), GetPin(grabberFilter, 0)));
            Marshal.ThrowExceptionForHR(m_graph.Connect(GetPin(grabberFilter, 1), GetPin(renderer, 0)));

            // The negotiated format holds the real frame size.
            Marshal.ThrowExceptionForHR(grabber.GetConnectedMediaType(mediaType));
            var header = (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));
            // The caller owns formatPtr, so it is freed right after the header is copied.
            Marshal.FreeCoTaskMem(mediaType.formatPtr);
            m_width = header.BmiHeader.Width;
            // A negative height marks a top-down bitmap; only the magnitude sizes the
            // WriteableBitmap.
            m_height = Math.Abs(header.BmiHeader.Height);
            // DirectShow RGB24 stores each pixel as blue, green, red, which matches Bgr24.
            m_bitmap = new WriteableBitmap(m_width, m_height, 96, 96, PixelFormats.Bgr24, null);
            Source = m_bitmap;

            grabber.SetBufferSamples(false);
            grabber.SetOneShot(false);
            // 1 selects BufferCB; 0 would call SampleCB.
            grabber.SetCallback(this, 1);
            Marshal.ThrowExceptionForHR(((IMediaControl)m_graph).Run());
        }
        catch (Exception ex)
        {
            Log.Control.ERROR(ex);
            // Tears down a half-built graph. If m_graph was never set, StopDevice returns at once.
            StopDevice();
        }
    }

    /// <summary>
    /// Stops and releases the capture graph.
    /// </summary>
    public void StopDevice()
    {
        var graph = m_graph;
        // Cleared before stopping, so a second call returns early and queued frame writes skip the
        // bitmap.
        m_graph = null;
        if (graph == null)
            return;
        try
        {
            ((IMediaControl)graph).Stop();
        }
        catch (Exception ex)
        {
            Log.Control.ERROR(ex);
        }
        Marshal.ReleaseComObject(graph);
    }

    private static IPin GetPin(IBaseFilter a_filter, int a_index)
    {
        Marshal.ThrowExceptionForHR(a_filter.EnumPins(out IEnumPins pins));
        var pin = new IPin[1];
        // A non-zero result from Skip or Next means the filter has no pin at a_index.
        if (pins.Skip(a_index) != 0 || pins.Next(1, pin, out _) != 0)
            throw new InvalidOperationException("pin " + a_index + " not found");
        return pin[0];
    }

    /// <summary>
    /// Not called, because SetCallback chose BufferCB.
    /// </summary>
    int ISampleGrabberCB.SampleCB(double a_sampleTime, IntPtr a_sample) => 0;

    int ISampleGrabberCB.BufferCB(double a_sampleTime, IntPtr a_buffer, int a_bufferLength)
    {
        // RGB24 frames come bottom-up: copy the rows in reverse order.
        int stride = m_width * 3;
        // A buffer that is too short drops the frame. At 640×480 a frame needs 1920 × 480 =
        // 921,600 bytes.
        if (a_bufferLength < stride * m_height)
            return 0;
        // A new array per frame, because the UI thread reads it later, when the next frame may
        // already have arrived.
        var pixels = new byte[stride * m_height];
        for (int row = 0; row < m_height; row++)
            Marshal.Copy(a_buffer + (m_height - 1 - row) * stride, pixels, row * stride, stride);
        // BufferCB runs on a streaming thread, but the bitmap may only be written on its
        // dispatcher.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Frames queued before StopDevice are dropped.
            if (m_graph != null)
                m_bitmap.WritePixels(new Int32Rect(0, 0, m_width, m_height), pixels, stride, 0);
        }));
        return 0;
    }
}

/// <summary>
/// The methods must stay in vtable order, including inherited ones. Moving one makes calls land in
/// a different slot.
/// </summary>
[ComImport, Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IBaseFilter
{
    [PreserveSig] int GetClassID(out Guid classID);
    [PreserveSig] int Stop();
    [PreserveSig] int Pause();
    [PreserveSig] int Run(long start);
    [PreserveSig] int GetState(int milliSecsTimeout, out int filterState);
    [PreserveSig] int SetSyncSource(IntPtr clock);
    [PreserveSig] int GetSyncSource(out IntPtr clock);
    [PreserveSig] int EnumPins(out IEnumPins enumPins);
}

/// <summary>
/// The inherited IFilterGraph methods come before Connect, the first method of IGraphBuilder
/// itself.
/// </summary>
[ComImport, Guid("56A868A9-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IGraphBuilder
{
    [PreserveSig] int AddFilter([In] IBaseFilter filter, [In, MarshalAs(UnmanagedType.LPWStr)] string name);
    [PreserveSig] int RemoveFilter([In] IBaseFilter filter);
    [PreserveSig] int EnumFilters(out IntPtr enumFilters);
    [PreserveSig] int FindFilterByName([In, MarshalAs(UnmanagedType.LPWStr)] string name, out IBaseFilter filter);
    [PreserveSig] int ConnectDirect([In] IPin pinOut, [In] IPin pinIn, [In] AMMediaType mediaType);
    [PreserveSig] int Reconnect([In] IPin pin);
    [PreserveSig] int Disconnect([In] IPin pin);
    [PreserveSig] int SetDefaultSyncSource();
    [PreserveSig] int Connect([In] IPin pinOut, [In] IPin pinIn);
}

[ComImport, Guid("6B652FFF-11FE-4FCE-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ISampleGrabber
{
    [PreserveSig] int SetOneShot([In, MarshalAs(UnmanagedType.Bool)] bool oneShot);
    [PreserveSig] int SetMediaType([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);
    [PreserveSig] int GetConnectedMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);
    [PreserveSig] int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool bufferThem);
    [PreserveSig] int GetCurrentBuffer(ref int bufferSize, IntPtr buffer);
    [PreserveSig] int GetCurrentSample(out IntPtr sample);
    /// <summary>
    /// whichMethodToCallback: 0 calls SampleCB and 1 calls BufferCB.
    /// </summary>
    [PreserveSig] int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
}

[ComImport, Guid("0579154A-2B53-4994-B0D0-E773148EFF85"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ISampleGrabberCB
{
    [PreserveSig] int SampleCB(double sampleTime, IntPtr sample);
    [PreserveSig] int BufferCB(double sampleTime, IntPtr buffer, int bufferLength);
}

/// <summary>
/// A class, so LPStruct marshals it by reference and GetConnectedMediaType can fill it in. Field
/// order mirrors AM_MEDIA_TYPE.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal class AMMediaType
{
    public Guid majorType;
    public Guid subType;
    [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
    [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
    public int sampleSize;
    public Guid formatType;
    public IntPtr unkPtr;
    public int formatSize;
    public IntPtr formatPtr;
}

[StructLayout(LayoutKind.Sequential)]
internal struct VideoInfoHeader
{
    /// <summary>
    /// Each 16-byte RECT is held as two longs, so BmiHeader lands at its native offset.
    /// </summary>
    public long SrcRect1;
    public long SrcRect2;
    public long TargetRect1;
    public long TargetRect2;
    public int BitRate;
    public int BitErrorRate;
    public long AvgTimePerFrame;
    public BitmapInfoHeader BmiHeader;
}
