// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served).
// One Outlook runs per machine: every new Application() reaches the same profile (its store, folders and items),
// explorers and inspectors, as COM hands out the running instance. The profile is plain data that a test or
// example fills through the object model itself (Items.Add, Save, Explorers.Add, AddToSelection, ...), or that the
// first start in a process loads from the file OUTLOOK_STANDIN_PROFILE names (format in ProfileFile.cs);
// Application.Reset() starts again from an empty profile. ProgId lets a caller that activates "Outlook.Application"
// late-bound be pointed here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

    [Guid("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {
        _Application Application { get; }
        string Name { get; }
        string Version { get; }
        NameSpace Session { get; }
        Inspectors Inspectors { get; }
        Explorers Explorers { get; }
        LanguageSettings LanguageSettings { get; }
        COMAddIns COMAddIns { get; }
        NameSpace GetNamespace(string Type);
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(object ItemType);
        object CreateItemFromTemplate(string TemplatePath, object InFolder = null);
        void Quit();
    }

    [ProgId("Outlook.Application")]
    public class Application : _Application
    {
        private static NameSpace s_session;
        private static Explorers s_explorers;
        private static Inspectors s_inspectors;
        private static readonly COMAddInList s_comAddIns = new COMAddInList();
        private static ApplicationEvents_11_ItemSendEventHandler s_itemSend;

        /// <summary>Raised by MailItem.Send before the item leaves; Cancel keeps it.</summary>
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend
        {
            add { s_itemSend += value; }
            remove { s_itemSend -= value; }
        }

        /// <summary>The first start in a process loads the profile file that OUTLOOK_STANDIN_PROFILE names (ProfileFile.cs).</summary>
        public Application()
        {
            if (s_session == null)
            {
                Reset();
                ProfileFile.Load(s_session, Environment.GetEnvironmentVariable(ProfileFile.Setting));
            }
        }

        /// <summary>Starts again from an empty profile with no explorer or inspector open.</summary>
        public static void Reset()
        {
            s_session = new NameSpace();
            s_explorers = new Explorers();
            s_inspectors = new Inspectors();
            LanguageId = 1031;
            s_itemSend = null;
        }

        /// <summary>The user-interface language Outlook reports (LanguageSettings); 1031 is German.</summary>
        public static int LanguageId { get; set; }

        _Application _Application.Application => this;
        public string Name => "Outlook";
        public string Version => "16.0.0.0";
        public NameSpace Session => s_session;
        public Inspectors Inspectors => s_inspectors;
        public Explorers Explorers => s_explorers;
        public LanguageSettings LanguageSettings => new LanguageSettings(LanguageId);
        public COMAddIns COMAddIns => s_comAddIns;

        public NameSpace GetNamespace(string Type) => s_session;

        public Explorer ActiveExplorer() => s_explorers.Active;

        public Inspector ActiveInspector() => s_inspectors.Active;

        /// <summary>Creates a new unsaved item; Save puts it into the default folder of its kind.</summary>
        public object CreateItem(object ItemType)
        {
            return StandInItem.Create((OlItemType)Convert.ToInt32(ItemType), null, null);
        }

        /// <summary>
        /// Reads a template. A real .oft needs Outlook's form engine; the stand-in reads the template as text,
        /// one "Key=Value" a line: MessageClass, FormName, Category, CategorySub, Subject, Body, and Action=Prefix
        /// (one line per reply/forward action, in order: reply, reply all, forward).
        /// </summary>
        public object CreateItemFromTemplate(string TemplatePath, object InFolder = null)
        {
            var mail = new MailItem();
            var form = mail.FormDescription;
            int action = 0;
            foreach (string line in File.ReadAllLines(TemplatePath))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "MessageClass": mail.MessageClass = value; form.MessageClass = value; break;
                    case "FormName": form.Name = value; break;
                    case "Category": form.Category = value; break;
                    case "CategorySub": form.CategorySub = value; break;
                    case "Subject": mail.Subject = value; break;
                    case "Body": mail.Body = value; break;
                    case "Action":
                        mail.Actions.Add(new Action { Prefix = value, CopyLike = (OlActionCopyLike)Math.Min(action++, 2), MessageClass = mail.MessageClass });
                        break;
                }
            }
            mail.Parent = InFolder as MAPIFolder;
            return mail;
        }

        public void Quit()
        {
        }

        internal static bool RaiseItemSend(object a_item)
        {
            bool cancel = false;
            s_itemSend?.Invoke(a_item, ref cancel);
            return cancel;
        }
    }

    /// <summary>Outlook's explorer windows; Add opens one on a folder (NewExplorer), the last activated one is active.</summary>
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);

    public class Explorers : StandInCollection<Explorer>
    {
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        internal Explorer Active { get; set; }

        public Explorer Add(object Folder, object DisplayMode = null)
        {
            var explorer = new Explorer((MAPIFolder)Folder);
            List.Add(explorer);
            Active = explorer;
            NewExplorer?.Invoke(explorer);
            return explorer;
        }

        internal void Remove(Explorer a_explorer)
        {
            List.Remove(a_explorer);
            if (Active == a_explorer)
                Active = List.Count > 0 ? List[List.Count - 1] : null;
        }
    }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    /// <summary>Outlook's open item windows; Add (or an item's Display) opens one and raises NewInspector.</summary>
    public class Inspectors : StandInCollection<Inspector>
    {
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal Inspector Active { get; set; }

        public Inspector Add(object Item)
        {
            var item = (StandInItem)Item;
            var inspector = item.GetInspector;
            if (!List.Contains(inspector))
            {
                List.Add(inspector);
                NewInspector?.Invoke(inspector);
            }
            Active = inspector;
            return inspector;
        }

        internal void Remove(Inspector a_inspector)
        {
            List.Remove(a_inspector);
            if (Active == a_inspector)
                Active = List.Count > 0 ? List[List.Count - 1] : null;
        }
    }

    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public class Inspector : InspectorEvents_10_Event
    {
        private InspectorEvents_10_CloseEventHandler m_close;

        internal Inspector(StandInItem a_item)
        {
            CurrentItem = a_item;
            Width = 800;
            Height = 600;
        }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { m_close += value; }
            remove { m_close -= value; }
        }

        public object CurrentItem { get; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Caption => ((StandInItem)CurrentItem).Subject;

        public void Display(object Modal = null)
        {
            new Application().Inspectors.Add(CurrentItem);
        }

        public void Activate()
        {
            new Application().Inspectors.Active = this;
        }

        public void Close(OlInspectorClose SaveMode)
        {
            ((StandInItem)CurrentItem).Close(SaveMode);
        }

        internal void Closed()
        {
            new Application().Inspectors.Remove(this);
            m_close?.Invoke();
        }
    }

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler(object NewFolder, ref bool Cancel);
    public delegate void ExplorerEvents_10_CloseEventHandler();

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public interface _Explorer
    {
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
    }

    /// <summary>An explorer window: the folder it shows, the selected items and which panes are visible.</summary>
    public class Explorer : _Explorer, ExplorerEvents_10_Event
    {
        private ExplorerEvents_10_CloseEventHandler m_close;
        private MAPIFolder m_currentFolder;
        private CalendarView m_calendarView;
        private readonly Dictionary<OlPane, bool> m_panes = new Dictionary<OlPane, bool> { { OlPane.olPreview, true }, { OlPane.olNavigationPane, true } };

        internal Explorer(MAPIFolder a_folder)
        {
            m_currentFolder = a_folder;
            Selection = new Selection();
        }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;

        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close
        {
            add { m_close += value; }
            remove { m_close -= value; }
        }

        public string Caption => m_currentFolder?.Name;
        public Selection Selection { get; }
        /// <summary>The view of the current folder; a calendar folder shows a CalendarView with the selected time range.</summary>
        public object CurrentView => m_currentFolder != null && m_currentFolder.DefaultItemType == OlItemType.olAppointmentItem
            ? m_calendarView ?? (m_calendarView = new CalendarView())
            : new View(OlViewType.olTableView);

        public MAPIFolder CurrentFolder
        {
            get { return m_currentFolder; }
            set
            {
                bool cancel = false;
                BeforeFolderSwitch?.Invoke(value, ref cancel);
                if (cancel)
                    return;
                m_currentFolder = value;
                Selection.List.Clear();
                FolderSwitch?.Invoke();
            }
        }

        public bool IsPaneVisible(OlPane Pane) => m_panes.TryGetValue(Pane, out bool visible) && visible;

        public void ShowPane(object Pane, bool Visible)
        {
            m_panes[(OlPane)Pane] = Visible;
        }

        public void AddToSelection(object Item)
        {
            Selection.List.Add(Item);
            SelectionChange?.Invoke();
        }

        public void RemoveFromSelection(object Item)
        {
            Selection.List.Remove(Item);
            SelectionChange?.Invoke();
        }

        public void ClearSelection()
        {
            Selection.List.Clear();
            SelectionChange?.Invoke();
        }

        public void Activate()
        {
            new Application().Explorers.Active = this;
        }

        public void Close()
        {
            new Application().Explorers.Remove(this);
            m_close?.Invoke();
        }
    }

    public class Selection : StandInCollection<object>
    {
    }

    public class View
    {
        internal View(OlViewType a_type)
        {
            ViewType = a_type;
        }

        public OlViewType ViewType { get; }
    }

    /// <summary>A calendar view; the time range the user selected in it is data.</summary>
    public class CalendarView : View
    {
        internal CalendarView() : base(OlViewType.olCalendarView)
        {
        }

        public DateTime SelectedStartTime { get; set; }
        public DateTime SelectedEndTime { get; set; }
    }
}
