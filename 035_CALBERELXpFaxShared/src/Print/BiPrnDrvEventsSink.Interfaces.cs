using System;
using System.Runtime.InteropServices;
using CALBEREL.XpFaxShared.COM;

namespace CALBEREL.XpFaxShared.Print
{
/// <summary>
/// This interface defines an implementation on the .NET side of the 
/// IBiPrnDrvEventsSink interface
/// </summary>
public interface IBiPrnDrvEventsCallback
{
    /// <summary>
    /// Is Aborted event handler
    /// </summary>
    void BiPrnDrvAbort();

    /// <summary>
    /// Is EndDoc event handler
    /// </summary>
    /// <param name="GroupFileName"></param>
    void BiPrnDrvEndDoc(string GroupFileName);

    /// <summary>
    /// Is EndPage event handler
    /// </summary>
    /// <param name="ImageFileName"></param>
    void BiPrnDrvEndPage(string ImageFileName);

    /// <summary>
    /// Is StardDoc event handler
    /// </summary>
    /// <param name="GroupFileName"></param>
    void BiPrnDrvStarDoc(string GroupFileName);

    /// <summary>
    /// Is StartPage event handler
    /// </summary>
    /// <param name="PageNumber"></param>
    void BiPrnDrvStartPage(int PageNumber);
}


/// <summary>
/// This interface defines an implementation on the COM side of the print driver
/// </summary>
[ComImport]
[Guid("68E14ECB-14D9-4C9D-9470-C05348FED4CC")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FDispatchable)]
public interface IBiPrnDrvEventsSink
{
    /// <summary>
    /// Abort the current printing operation
    /// </summary>
    [DispId(4)]
    void Abort();

    /// <summary>
    /// Invoked after a document has been printed
    /// </summary>
    /// <param name="GroupFileName">full path name of the MMR file
    /// 	(1 file per print job)</param>
    [DispId(3)]
    void EndDoc([MarshalAs(UnmanagedType.BStr)] string GroupFileName);

    /// <summary>
    /// Invoked after a page has been printed
    /// </summary>
    /// <param name="ImageFileName">full path name of the bitmap (BMP) file of the page </param>
    [DispId(2)]
    void EndPage([MarshalAs(UnmanagedType.BStr)] string ImageFileName);

    /// <summary>
    /// Invoked before starting to print the first page
    /// </summary>
    /// <param name="GroupFileName">full path name of the resulting MMR file</param>
    [DispId(1)]
    void StarDoc([MarshalAs(UnmanagedType.BStr)] string GroupFileName);

    /// <summary>
    /// Invoked before starting to render a page
    /// </summary>
    /// <param name="PageNumber">the number of the page being rendered</param>
    [DispId(5)]
    void StartPage(int PageNumber);
}

} // end of namespace CALBEREL.XpFaxShared.Print
