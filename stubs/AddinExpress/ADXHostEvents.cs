// Stand-in for Add-in Express (AddinExpress.MSO; not served): the host application's events as the add-in gets
// them. Connected to the host by the module, they pass on the events of the Outlook and Word stand-ins (new
// explorer/inspector windows, selection changes, inspector close, item send, document change).
using System;
using System.ComponentModel;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace AddinExpress.MSO
{
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object a_item)
        {
            Item = a_item;
        }

        public object Item { get; }
        public bool Cancel { get; set; }
    }

    public class ADXOutlookAppEvents : Component, IHostConnected
    {
        public ADXOutlookAppEvents() { }

        public ADXOutlookAppEvents(IContainer container)
        {
            container?.Add(this);
        }

        public event EventHandler Startup;
        public event EventHandler Quit;
        public event ADXOlItemSend_EventHandler ItemSend;
        public event ADXOlExplorer_EventHandler NewExplorer;
        public event ADXOlExplorer_EventHandler ExplorerActivate;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlInspector_EventHandler NewInspector;
        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlInspector_EventHandler InspectorClose;

        void IHostConnected.Connect(ADXAddinModule a_module, object a_host)
        {
            var app = a_host as Outlook.Application;
            if (app == null)
                return;
            app.ItemSend += (object a_item, ref bool a_cancel) =>
            {
                var args = new ADXOlItemSendEventArgs(a_item);
                ItemSend?.Invoke(a_item, args);
                a_cancel = args.Cancel;
            };
            foreach (Outlook.Explorer explorer in app.Explorers)
                Follow(explorer);
            app.Explorers.NewExplorer += a_explorer =>
            {
                Follow(a_explorer);
                NewExplorer?.Invoke(this, a_explorer);
                // ExplorerActivate is raised only here, once for each new explorer. Outlook's
                // Explorer.Activate also fires whenever the user switches back to an open window,
                // and this stub never reports those later activations.
                ExplorerActivate?.Invoke(this, a_explorer);
            };
            app.Inspectors.NewInspector += a_inspector =>
            {
                string folderName = ((a_inspector.CurrentItem as Outlook.StandInItem)?.Parent as Outlook.MAPIFolder)?.Name ?? string.Empty;
                ((Outlook.InspectorEvents_10_Event)a_inspector).Close += () => InspectorClose?.Invoke(this, a_inspector, folderName);
                NewInspector?.Invoke(this, a_inspector, folderName);
                // InspectorActivate likewise comes only once, when the inspector is created, and
                // not when the user later returns to that inspector window.
                InspectorActivate?.Invoke(this, a_inspector, folderName);
            };
        }

        void IHostConnected.Started() => Startup?.Invoke(this, EventArgs.Empty);

        void IHostConnected.Quitting() => Quit?.Invoke(this, EventArgs.Empty);

        private void Follow(Outlook.Explorer a_explorer)
        {
            a_explorer.SelectionChange += () => ExplorerSelectionChange?.Invoke(this, a_explorer);
        }
    }

    public class ADXWordAppEvents : Component, IHostConnected
    {
        public ADXWordAppEvents() { }

        public ADXWordAppEvents(IContainer container)
        {
            container?.Add(this);
        }

        public event EventHandler DocumentChange;
        public event EventHandler Startup;
        public event EventHandler Quit;

        void IHostConnected.Connect(ADXAddinModule a_module, object a_host)
        {
            if (a_host is Word.Application app)
                app.DocumentChange += () => DocumentChange?.Invoke(this, EventArgs.Empty);
        }

        void IHostConnected.Started() => Startup?.Invoke(this, EventArgs.Empty);

        void IHostConnected.Quitting() => Quit?.Invoke(this, EventArgs.Empty);
    }
}
