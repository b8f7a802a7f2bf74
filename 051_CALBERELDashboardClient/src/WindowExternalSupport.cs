/*
 * Declares the contract a window implements to receive search results, close and size
 * notifications and client messages, plus the routed event data carrying found contacts.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace CALBEREL.Dashboard.Client
{
    public delegate void FoundEventHandler(object sender, FoundEventArgs e);

    public class FoundEventArgs : RoutedEventArgs
    {
        public FoundEventArgs(RoutedEvent routedEvent, List<DashboardContact> contacts) : base(routedEvent)
        {
            Contacts = contacts;
        }

        public List<DashboardContact> Contacts { get; }
    }

    public interface IWindowExternalSupport
    {
        void OnFound(FoundEventArgs a_args);
        void OnNotFound(EventArgs a_args);
        void OnPreventClose(EventArgs a_args);
        void OnSizeChanged(EventArgs a_args);
        /// <summary>
        /// Unlike the other handlers, this returns a string to the caller.
        /// </summary>
        string OnClientMessageReceived(ClientMessageReceivedEventArgs a_args);
    }
}
