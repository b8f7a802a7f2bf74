/*
 * Contract that DashboardContext implements: hwnd pointer, contact list, client culture and an
 * untyped Tag, all settable.
 */
using System.Globalization;

namespace CALBEREL.DashboardLibrary;

public interface IDashboardContext
{
    System.IntPtr hwnd { get; set; }
    System.Collections.Generic.List<IDashboardContact> Contacts { get; set; }
    System.Globalization.CultureInfo ClientCulture { get; set; }
    object Tag { get; set; }
}
