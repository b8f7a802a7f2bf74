// Stand-in for Add-in Express (AddinExpress.OL; Outlook form regions, not served). The forms manager keeps its
// form items as data; connected to the Outlook stand-in it shows a region for every new inspector whose item's
// message class is one of an enabled item's InspectorMessageClasses: it creates the form (FormClassName, from the
// module's assembly), sets InspectorObj and raises ADXBeforeFormShow and ADXAfterFormShow. Regions for explorers
// are shown the same way for the selected item on a selection change.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.OL
{
    public delegate void ADXEnterEventHandler(object sender, ADXEnterEventArgs e);
    public delegate void ADXLeaveEventHandler(object sender, ADXLeaveEventArgs e);
    public delegate void ADXOlKeyFilterEventHandler(object sender, ADXOlKeyFilterEventArgs e);

    [Flags]
    public enum ADXOlExplorerItemTypes { olMailItem = 1, olPostItem = 64 }

    public enum ADXOlExplorerLayout { Unknown = 0, ReadingPane = 3 }

    public enum ADXOlInspectorLayout { Unknown = 0, InspectorRegion = 1, CompleteReplacement = 5 }

    public enum ADXOlCachingStrategy { None = 0, OneInstanceForAllFolders = 1 }

    public enum ADXOlKeyFilterAction { Standard = 0, Send = 1 }

    public class ADXEnterEventArgs : EventArgs
    {
    }

    public class ADXLeaveEventArgs : EventArgs
    {
    }

    public class ADXOlKeyFilterEventArgs : EventArgs
    {
        public ADXOlKeyFilterEventArgs(Keys a_key)
        {
            Key = a_key;
        }

        public Keys Key { get; }
        public ADXOlKeyFilterAction Action { get; set; }
    }

    /// <summary>A form region; its host window is the inspector or explorer it was shown in.</summary>
    public class ADXOlForm : Form
    {
        public delegate void BeforeFormShow_EventHandler();
        public delegate void AfterFormShow_EventHandler();

        public class ADXFolderSwitchEventArgs : EventArgs
        {
        }

        public class ADXSplitterMoveEventArgs : EventArgs
        {
            public ADXSplitterMoveEventArgs(int a_height)
            {
                NewRegionSize = new System.Drawing.Size(0, a_height);
            }

            /// <summary>Size the form region would get; Cancel keeps the old one.</summary>
            public System.Drawing.Size NewRegionSize { get; }
            public bool Cancel { get; set; }
        }

        public event BeforeFormShow_EventHandler ADXBeforeFormShow;
        public event AfterFormShow_EventHandler ADXAfterFormShow;
        public event ADXOlKeyFilterEventHandler ADXKeyFilter;
        public event ADXEnterEventHandler ADXEnter;
        public event ADXLeaveEventHandler ADXLeave;
        public event EventHandler<ADXFolderSwitchEventArgs> ADXFolderSwitch;
        public event EventHandler<ADXSplitterMoveEventArgs> ADXSplitterMove;

        public object InspectorObj { get; internal set; }
        public object ExplorerObj { get; internal set; }
        public object OutlookAppObj { get; internal set; }
        public ADXOlFormsCollectionItem Item { get; internal set; }

        internal void RaiseShow()
        {
            ADXBeforeFormShow?.Invoke();
            // This stub only sets Visible on the region. Add-in Express embeds the form into the
            // Outlook inspector or explorer window.
            Visible = true;
            ADXAfterFormShow?.Invoke();
        }

        /// <summary>The user types a key in the region.</summary>
        public ADXOlKeyFilterAction RaiseKeyFilter(Keys a_key)
        {
            var args = new ADXOlKeyFilterEventArgs(a_key);
            ADXKeyFilter?.Invoke(this, args);
            return args.Action;
        }

        /// <summary>The region gets or loses the focus.</summary>
        public void RaiseEnter() => ADXEnter?.Invoke(this, new ADXEnterEventArgs());

        public void RaiseLeave() => ADXLeave?.Invoke(this, new ADXLeaveEventArgs());

        public void RaiseFolderSwitch() => ADXFolderSwitch?.Invoke(this, new ADXFolderSwitchEventArgs());

        public void RaiseSplitterMove(int a_height) => ADXSplitterMove?.Invoke(this, new ADXSplitterMoveEventArgs(a_height));
    }

    public class ADXOlFormsCollectionItem : Component
    {
        public ADXOlFormsCollectionItem() { }

        public ADXOlFormsCollectionItem(IContainer container)
        {
            container?.Add(this);
        }

        public string FormClassName { get; set; }
        public bool Enabled { get; set; } = true;
        public bool UseOfficeThemeForBackground { get; set; }
        public ADXOlCachingStrategy Cached { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public List<string> InspectorMessageClasses { get; } = new List<string>();
        public List<string> ExplorerMessageClasses { get; } = new List<string>();
        /// <summary>The forms shown for this item, one per window.</summary>
        public List<ADXOlForm> FormInstances { get; } = new List<ADXOlForm>();
    }

    public class ADXOlFormsManager : Component, IHostConnected
    {
        public delegate void OnComponentInitialize_EventHandler();

        private ADXAddinModule m_owner;

        public ADXOlFormsManager() { }

        public ADXOlFormsManager(IContainer container)
        {
            container?.Add(this);
        }

        public event OnComponentInitialize_EventHandler OnInitialize;

        public List<ADXOlFormsCollectionItem> Items { get; } = new List<ADXOlFormsCollectionItem>();

        public void SetOwner(ADXAddinModule a_owner)
        {
            m_owner = a_owner;
        }

        void IHostConnected.Connect(ADXAddinModule a_module, object a_host)
        {
            m_owner = m_owner ?? a_module;
            OnInitialize?.Invoke();
            var app = a_host as Outlook.Application;
            if (app == null)
                return;
            // This stub shows regions only for inspectors. ExplorerLayout, ExplorerMessageClasses
            // and ExplorerItemTypes never lead to an explorer region, and InspectorLayout and
            // Cached are ignored. Add-in Express uses these settings to decide where a region
            // appears and whether its form is reused.
            app.Inspectors.NewInspector += a_inspector =>
            {
                string messageClass = (a_inspector.CurrentItem as Outlook.StandInItem)?.MessageClass;
                foreach (var item in Items.Where(x => x.Enabled && x.InspectorMessageClasses.Any(c => string.Equals(c, messageClass, StringComparison.OrdinalIgnoreCase))))
                {
                    var form = Create(item, app);
                    form.InspectorObj = a_inspector;
                    ((Outlook.InspectorEvents_10_Event)a_inspector).Close += () => { item.FormInstances.Remove(form); form.Dispose(); };
                    form.RaiseShow();
                }
            };
        }

        void IHostConnected.Started() { }

        void IHostConnected.Quitting() { }

        private ADXOlForm Create(ADXOlFormsCollectionItem a_item, Outlook.Application a_app)
        {
            var type = m_owner.GetType().Assembly.GetType(a_item.FormClassName, true);
            var form = (ADXOlForm)Activator.CreateInstance(type);
            form.Item = a_item;
            form.OutlookAppObj = a_app;
            a_item.FormInstances.Add(form);
            return form;
        }
    }
}
