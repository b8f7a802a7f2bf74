/*
 * Settable holder for the hwnd pointer, contacts, client culture and an optional Tag. One
 * constructor stores a given contact list as is; the other wraps a single contact in a new
 * one-element list.
 */
using System.Globalization;

namespace CALBEREL.DashboardLibrary;

public class DashboardContext : IDashboardContext
{
    public System.IntPtr hwnd { get; set; }
    public System.Collections.Generic.List<IDashboardContact> Contacts { get; set; }
    public System.Globalization.CultureInfo ClientCulture { get; set; }
    public object Tag { get; set; }

    public DashboardContext(System.IntPtr hwnd, System.Collections.Generic.List<IDashboardContact> contacts, System.Globalization.CultureInfo clientCulture, object tag = null)
    {
        this.hwnd = hwnd; 
        // Stores the caller's list by reference, so later changes the caller makes to that list
        // show up here.
        this.Contacts = contacts;
        this.ClientCulture = clientCulture;
        this.Tag = tag;
    }

    public DashboardContext(System.IntPtr hwnd, IDashboardContact contact, System.Globalization.CultureInfo clientCulture, object tag = null)
    {
        this.hwnd = hwnd; 
        this.Contacts = new System.Collections.Generic.List<IDashboardContact> { contact };
        this.ClientCulture = clientCulture;
        this.Tag = tag;
    }
}
