// Stand-in for Add-in Express (AddinExpress.MSO; the framework through which Outlook and Word load the add-ins,
// not served). The host's part is plain calls: OnConnection (the host creates the module and hands it the host
// application), OnStartupComplete, OnBeginShutdown, OnDisconnection; the ribbon's are the ribbon controls'
// RaiseOnClick / RaiseOnCreate and the module's RaiseRibbonLoad. The module connects its components (Outlook and
// Word event sources, the Outlook forms manager) to the host application, so the add-in's own logic runs on the
// host stand-ins' data.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXSendMessage_EventHandler(object sender, ADXSendMessageEventArgs e);
    public delegate void ADXRibbonBeforeCreate_EventHandler(object sender, string ribbonId);
    public delegate void ADXRibbonBeforeLoad_EventHandler(object sender, ADXRibbonBeforeLoadEventArgs e);
    public delegate void ADXRibbonLoaded_EventHandler(object sender, IRibbonUI ribbon);

    [Flags]
    public enum ADXOfficeHostApp { ohaExcel = 1, ohaWord = 2, ohaOutlook = 4, ohaPowerPoint = 8 }

    public class ADXSendMessageEventArgs : EventArgs
    {
        public ADXSendMessageEventArgs(int a_message, IntPtr a_wParam = default, IntPtr a_lParam = default)
        {
            Message = a_message;
            WParam = a_wParam;
            LParam = a_lParam;
        }

        public int Message { get; }
        public IntPtr WParam { get; }
        public IntPtr LParam { get; }
    }

    public class ADXRibbonBeforeLoadEventArgs : EventArgs
    {
        public ADXRibbonBeforeLoadEventArgs(string a_ribbonId, string a_xml)
        {
            RibbonID = a_ribbonId;
            Xml = a_xml;
        }

        public string RibbonID { get; }
        /// <summary>The ribbon XML the host is about to load; a handler may change it.</summary>
        public string Xml { get; set; }
    }

    /// <summary>The ribbon as the add-in sees it after loading: invalidation requests are counted.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public class ADXAddinModule : Component
    {
        private static readonly List<Type> s_registered = new List<Type>();

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>The types registered as add-ins (ADXRegister, as the installer does through regasm).</summary>
        public static IReadOnlyList<Type> RegisteredTypes => s_registered;

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;
        public event ADXEvents_EventHandler AddinFinalize;
        public event ADXSendMessage_EventHandler OnSendMessage;
        public event ADXRibbonBeforeCreate_EventHandler OnRibbonBeforeCreate;
        public event ADXRibbonBeforeLoad_EventHandler OnRibbonBeforeLoad;
        public event ADXRibbonLoaded_EventHandler OnRibbonLoaded;

        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        /// <summary>The host application object handed to OnConnection.</summary>
        public object HostApplication { get; private set; }
        public AppDomain ADXAppDomain => AppDomain.CurrentDomain;

        public virtual IContainer GetContainer() => null;

        /// <summary>Removes the add-in's controls from the host's command bars (there are none in the stand-in).</summary>
        public virtual void UninstallControls()
        {
        }

        public static void ADXRegister(Type t)
        {
            if (!s_registered.Contains(t))
                s_registered.Add(t);
        }

        public static void ADXUnregister(Type t)
        {
            s_registered.Remove(t);
        }

        /// <summary>Posts a message to the add-in's own window; it arrives through OnSendMessage.</summary>
        public void SendMessage(int Msg)
        {
            OnSendMessage?.Invoke(this, new ADXSendMessageEventArgs(Msg));
        }

        public void SendMessage(int Msg, IntPtr wParam, IntPtr lParam)
        {
            OnSendMessage?.Invoke(this, new ADXSendMessageEventArgs(Msg, wParam, lParam));
        }

        /// <summary>The host loads the add-in: connects the components to it and raises AddinInitialize.</summary>
        public void OnConnection(object Application, int ConnectMode, object AddInInst, ref Array custom)
        {
            CurrentInstance = this;
            HostApplication = Application;
            AddinInitialize?.Invoke(this, EventArgs.Empty);
            foreach (var component in Components<IHostConnected>())
                component.Connect(this, Application);
        }

        /// <summary>The host has finished starting: AddinStartupComplete, then the host's own Startup events.</summary>
        public void OnStartupComplete(ref Array custom)
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
            foreach (var component in Components<IHostConnected>())
                component.Started();
        }

        /// <summary>The host loads a ribbon: OnRibbonBeforeCreate, OnRibbonBeforeLoad with the XML, OnRibbonLoaded.</summary>
        public string RaiseRibbonLoad(string a_ribbonId, string a_xml, IRibbonUI a_ribbon)
        {
            OnRibbonBeforeCreate?.Invoke(this, a_ribbonId);
            var args = new ADXRibbonBeforeLoadEventArgs(a_ribbonId, a_xml);
            OnRibbonBeforeLoad?.Invoke(this, args);
            OnRibbonLoaded?.Invoke(this, a_ribbon);
            return args.Xml;
        }

        public void OnBeginShutdown(ref Array custom)
        {
            foreach (var component in Components<IHostConnected>())
                component.Quitting();
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
        }

        public void OnDisconnection(int RemoveMode, ref Array custom)
        {
            AddinFinalize?.Invoke(this, EventArgs.Empty);
            HostApplication = null;
        }

        internal IEnumerable<T> Components<T>()
        {
            var container = GetContainer();
            return container == null ? Enumerable.Empty<T>() : container.Components.OfType<T>().ToList();
        }
    }

    /// <summary>A component that follows the host the module is connected to.</summary>
    internal interface IHostConnected
    {
        void Connect(ADXAddinModule a_module, object a_host);
        void Started();
        void Quitting();
    }
}
