#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Guid = System.Guid;
using COMTypes = System.Runtime.InteropServices.ComTypes;

namespace CALBEREL.XPhone.Controls.WebCam;

// ReSharper disable All
/// <summary>Interface ICreateDevEnum</summary>
[ComImport,
Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"),
InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ICreateDevEnum
{
    /// <summary>
    /// Creates the class enumerator.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="enumMoniker">The enum moniker.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>System.Int32.</returns>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int CreateClassEnumerator([In] ref Guid type, out COMTypes.IEnumMoniker enumMoniker, [In] int flags);
}

/// <summary>
/// Interface IEnumPins
/// </summary>
[ComImport,
Guid("56A86892-0AD4-11CE-B03A-0020AF0BA770"),
InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEnumPins
{
    /// <summary>
    /// Retrieves the specified number of pins in the enumeration sequence. If there are insufficient pins, it
    /// retrieves as many as possible. The pins are returned in an array provided by the caller.
    /// </summary>
    /// <param name="cPins">Number of pins to retrieve.</param>
    /// <param name="pins">Array of IPin interface pointers. The caller must pass an array of size cPins.</param>
    /// <param name="pinsFetched">Receives the number of pins lastly retrieved in <paramref name="pins">the array</paramref> </param>
    /// <returns></returns>
    [PreserveSig]
    int Next([In] int cPins, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IPin[] pins, out int pinsFetched);

    /// <summary>
    /// Skip over one or more entries in the enumeration sequence.
    /// </summary>
    /// <param name="cPins">Number of entries to skip.</param>
    /// <returns></returns>
    [PreserveSig]
    int Skip([In] int cPins);

    /// <summary>
    /// Reset the enumeration sequence to the beginning.
    /// </summary>
    /// <returns></returns>
    [PreserveSig]
    int Reset();

    /// <summary>
    /// Create a new enumerator with the same state as the current enumeration.
    /// </summary>
    /// <param name="enumPins">Receives a new enumerator.</param>
    /// <returns></returns>
    [PreserveSig]
    int Clone(out IEnumPins enumPins);
}

/// <summary>
/// Interface IMediaControl
/// </summary>
[ComImport,
InterfaceType(ComInterfaceType.InterfaceIsDual),
Guid("56A868B1-0AD4-11CE-B03A-0020AF0BA770")]
internal interface IMediaControl
{
    /// <summary>
    /// Runs this instance.
    /// </summary>
    /// <returns>System.Int32.</returns>
    [PreserveSig]
    int Run();

    /// <summary>
    /// Pauses this instance.
    /// </summary>
    /// <returns>System.Int32.</returns>
    [PreserveSig]
    int Pause();

    /// <summary>
    /// Stops this instance.
    /// </summary>
    /// <returns>System.Int32.</returns>
    [PreserveSig]
    int Stop();

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <param name="timeout">The timeout.</param>
    /// <param name="filterState">State of the filter.</param>
    /// <returns>System.Int32.</returns>
    [PreserveSig]
    int GetState(int timeout, out int filterState);

    /// <summary>
    /// Renders the file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns></returns>
    [PreserveSig]
    int RenderFile(string fileName);

    /// <summary>
    /// Adds the source filter.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="filterInfo">The filter information.</param>
    /// <returns></returns>
    [PreserveSig]
    int AddSourceFilter([In] string fileName, [MarshalAs(UnmanagedType.IDispatch)] out object filterInfo);

    /// <summary>
    /// Gets the filter collection.
    /// </summary>
    /// <param name="collection">The collection.</param>
    /// <returns></returns>
    [PreserveSig]
    int get_FilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object collection);

    /// <summary>
    /// Gets the registered filter collection.
    /// </summary>
    /// <param name="collection">The collection.</param>
    /// <returns></returns>
    [PreserveSig]
    int get_RegFilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object collection);

    /// <summary>
    /// Stops the when ready.
    /// </summary>
    /// <returns>System.Int32.</returns>
    [PreserveSig]
    int StopWhenReady();
}

// ReSharper restore All

/// <summary>
/// Interface IPin (a pin of a DirectShow filter; only handed through by IEnumPins here)
/// </summary>
[ComImport,
Guid("56A86891-0AD4-11CE-B03A-0020AF0BA770"),
InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IPin
{
}
