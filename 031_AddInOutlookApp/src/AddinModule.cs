/*
 * Defines the Outlook add-in module on top of Add-in Express: it holds the designer-built ribbon
 * tabs, groups, menus, buttons and forms manager, the references to the CTI, sync, conference and
 * UM modules, and the state that coordinates them. A separate lock object, flags for
 * initialization and disposal progress, and a pending connection state sit beside the module
 * references. Four custom window message numbers are declared alongside. The constructor only
 * prepares visual styles, builds the designer components, sets the add-in's display name and
 * creates the image list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.EBCPatterns;
using CALBEREL.XPhone.Model;
using AddInOutlookApp.Common;
using AddInOutlookApp.UM;
using AddinOutlookApp.CTI;

namespace AddinOutlookApp
{
	[Guid("21925E76-C8A6-447F-B68F-33B247CDF103")]
	[ProgId("AddinOutlookApp.AddinModule")]
	public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
	{
		internal GetDependency m_getDependency;
		#region Buiding of menu items inside the ribbon
		#region Menu item with search button
		/// <summary>
		/// Builder fields for the dial menu entries, one per entry kind: search button, separator,
		/// no-data placeholder, name, and phone-number list.
		/// </summary>
		internal CTI.MenueItemBuilder.BuildMenueItemWithSearchButton _build_MenueItem_With_SearchBtn;
		#endregion
		#region Menu item seperator
		internal CTI.MenueItemBuilder.BuildMenueSeperator _build_Menue_Seperator;
		#endregion
		#region No data exist
		internal CTI.MenueItemBuilder.BuildMenueItemNoData _build_MenueItem_NoData;
		#endregion
		#region User name exist
		internal CTI.MenueItemBuilder.BuildMenueItemWithName _build_MenueItem_With_Name;
		#endregion
		#region Phone numbers
		internal CTI.MenueItemBuilder.BuildMenueItemsWithPhoneNumbers _build_MenueItems_With_PhoneNumbers;
		#endregion
		#endregion
		#region Constant
		/// <summary>
		/// Readonly and created in the constructor, so the reference is set once per module
		/// instance and never replaced.
		/// </summary>
		private readonly ImageList m_imageList;
		private Microsoft.Office.Interop.Outlook.Items m_olCalendarItems;
		private Asyncronize m_asyncStartXPhone;
		private ModifyRibbonXml m_modifyRibbonXml;
		private CTI.CTIModule m_ctiModule;
		private Sync.SyncModule m_syncModule;
		private Conference.ConferenceModule m_conferenceModule;
		private UMModule m_umModule;
		private ATClientResourceLanguageSingle m_resourceLanguageInspector;
		// Contains current User UMSettings
		private UMSettings m_umSettings;
		/// <summary>
		/// The lock covers only reading and replacing the reference, not changes made inside the
		/// returned UMSettings object. Callers that read twice may see two different instances if
		/// the private setter runs in between.
		/// </summary>
		internal UMSettings UserUMSettings
		{
			get
			{
				lock (m_syncUmSettings)
				{
					return m_umSettings;
				}
			}
			private set
			{
				lock (m_syncUmSettings)
				{
					m_umSettings = value;
				}
			}
		}
		/// <summary>
		/// Field initializers run before the constructor body, so this lock exists before any code
		/// can reach UserUMSettings.
		/// </summary>
		private readonly object m_syncUmSettings = new object();
		/// <summary>
		/// Like the other lock objects below, this is readonly and created once per instance, so
		/// every lock on it targets the same object for the module's lifetime.
		/// </summary>
		private readonly object m_syncModuleSync = new object();
		private readonly object m_ctiModuleSync = new object();
		private readonly object m_conferenceModuleSync = new object();
		private readonly object m_umModuleSync = new object();
		private readonly List<object> m_explorers2Add2Wrapper = new List<object>();
		private bool _explorerActivated;
		/// <summary>
		/// Both start as empty strings rather than null, so string methods called on them before a
		/// value is stored do not throw.
		/// </summary>
		private string m_xPhoneUserGuid = string.Empty;
		private string m_xPhoneServerAddress = string.Empty;
		public const string LogPrefix = "AddinOutlookApp.AddInModule";
		private bool m_isSyncModuleInitialized;
		private bool m_isCtiModuleInitialized;
		private bool m_isConferenceModuleInitialized;
		private bool m_isUmModuleInitialized;
		private bool m_isModulesInitialized;
		internal UMModule UmModule => m_umModule;
		private bool m_isModulesInitializationInProgress;
		private bool m_isModulesDisposeInProgress;
		private bool m_isHandlingConnectionState;
		/// <summary>
		/// Nullable, so it has three states: null means no state is stored, while true or false
		/// holds a stored connection state.
		/// </summary>
		private bool? m_pendingConnectionState;
		/// <summary>
		/// Initial and maximum count are both 1, so at most one holder at a time; it can be awaited
		/// with WaitAsync, unlike a lock statement. A Release call without a matching wait pushes
		/// the count past 1 and throws SemaphoreFullException.
		/// </summary>
		private readonly SemaphoreSlim m_xphoneModelSync = new SemaphoreSlim(1, 1);
		internal CTI.CTIModule CTIModule => m_ctiModule;
		internal Conference.ConferenceModule ConferenceModule => m_conferenceModule;
		/// <summary>
		/// Two-level lookup: the outer key is a string, the inner key a ControlOlContext. Each leaf
		/// is a list, so one pair of keys can map to several ribbon controls.
		/// </summary>
		internal Dictionary<string, Dictionary<ControlOlContext, List<ADXRibbonCustomControl>>> _controlIDs_2_ctrls;

		private ExplorerWrappers m_explorerWrappers;

		private bool m_isHandledOnStartup;

		private AUPClient m_aupClient;

		private bool m_isSupportedOutlookVersion;

		private bool m_isSupportWin10ManifestFound;

		private XPhoneClient m_xphoneModel;
		/// <summary>
		/// Lock object paired by name with m_currentSettingsToSucceeded below, which stores a
		/// UMSettings together with a flag as one tuple.
		/// </summary>
		private readonly object m_currentSettingsToSucceededSync = new object();
		/// <summary>
		/// A CancellationTokenSource is single-use: once cancelled it cannot be reset, so further
		/// cancellable work needs a new instance.
		/// </summary>
		private CancellationTokenSource m_xphoneModelCancellationTokenSource;
		private Tuple<UMSettings, bool> m_currentSettingsToSucceeded;

		/// <summary>
		/// 1024 (0x0400) is the Windows WM_USER base, the start of the range for private window
		/// messages, which runs up to 0x7FFF (32767).
		/// </summary>
		public const int WM_USER = 1024;
		/// <summary>
		/// These four values are consecutive, 3035 to 3038, and lie above WM_USER inside the
		/// private range; for example 3035 is WM_USER + 2011. They cannot collide with
		/// system-defined messages below 1024.
		/// </summary>
		public const int WM_CONNECTION_CHANGED_TO_CONNECTED = 3035;
		public const int WM_CONNECTION_CHANGED_TO_NOTCONNECTED = 3036;
		public const int WM_INITIALIZE_MODULES = 3037;
		public const int WM_UPDATE_SETTINGS = 3038;
		#endregion Constant

		#region Designer controls
		private ADXRibbonButton adxRbnBtn_exp_contact_fax;
		private ADXRibbonButton adxRbnBtn_exp_contact_sms;
		private ADXRibbonButton adxRbnBtn_exp_calendar_fax;
		private ADXRibbonButton adxRbnBtn_exp_calendar_sms;
		private ADXRibbonButton adxRbnBtn_exp_mail_fax;
		private ADXRibbonButton adxRbnBtn_exp_mail_sms;
		private ADXRibbonButton adxRbnBtn_exp_task_fax;
		private ADXRibbonButton adxRbnBtn_exp_task_sms;
		private ADXRibbonButton adxRbnBtn_exp_note_fax;
		private ADXRibbonButton adxRbnBtn_exp_note_sms;
		private ADXOlFormsManager adxOlFormsManager;
		internal ADXOlFormsCollectionItem adxOlFrmColItem_fax;
		internal ADXOlFormsCollectionItem adxOlFrmColItem_voice;
		internal ContextMenuStrip contextMenu2SelectContactSource;
		private ADXRibbonButton adxRbnBtn_exp_journal_fax;
		private ADXRibbonButton adxRbnBtn_exp_journal_sms;
		private ADXRibbonMenu adxRbnMenu_exp_dial_calendar_selectedAppointment;
		private ADXRibbonTab adxRbnTab_exp_calendar_selectedRecurrenceAppointment;
		private ADXRibbonGroup adxRbnGrp_exp_calendar_selectedRecurrenceAppointment;
		private ADXRibbonMenu adxRbnMenu_exp_dial_calendar_selectedRecurrenceAppointment;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_calendar_selectedRecurrenceAppointment;
		private ADXRibbonButton adxRbnBtn_insp_appointment_ConferenceOptions;
		private ADXRibbonButton adxRbnBtn_exp_mail_conference;
		private ADXRibbonButton adxRbnBtn_exp_contact_conference;
		private ADXRibbonButton adxRbnBtn_exp_journal_conference;
		private ADXRibbonButton adxRbnBtn_exp_task_conference;
		private ADXRibbonButton adxRbnBtn_exp_note_conference;
		private ADXRibbonContextMenu adxRbnContextMenu_exp_newItemsList;
		private ADXRibbonButton adxRbnBtn_exp_newItemsList_conference;
		private ADXRibbonButton adxRbnBtn_exp_newItemsList_fax;
		private ADXRibbonButton adxRbnBtn_exp_newItemsList_sms;
		private ADXRibbonMenuSeparator adxRbnContextMenu_exp_newItemsList_Separator;
		private ADXRibbonContextMenu adxRibbonContextMenu_exp_ContactItem;
		private ADXRibbonMenu adxRibbonMenu_exp_ContactItem_Create;
		private ADXRibbonButton adxRbnBtn_ContactItem_ContextMenuCreate_conference;
		private ADXRibbonButton adxRbnBtn_ContactItem_ContextMenuCreate_Fax;
		private ADXRibbonButton adxRbnBtn_ContactItem_ContextMenuCreate_Sms;
		private ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
		private ADXRibbonTab adxRbnTab_exp_mail;
		private ADXRibbonGroup adxRbnGrp_exp_mail;
		private ADXRibbonMenu adxRbnMenu_exp_dial_mail;
		private ADXOutlookAppEvents adxOutlookEvents;
		private ADXRibbonTab adxRbnTab_exp_calendar;
		private ADXRibbonGroup adxRbnGrp_exp_calendar;
		private ADXRibbonMenu adxRbnMenu_exp_dial_calendar;
		private ADXRibbonTab adxRbnTab_exp_contact;
		private ADXRibbonGroup adxRbnGrp_exp_contact;
		private ADXRibbonMenu adxRbnMenu_exp_dial_contact;
		private ADXRibbonTab adxRbnTab_exp_journal;
		private ADXRibbonGroup adxRbnGrp_exp_journal;
		private ADXRibbonMenu adxRbnMenu_exp_dial_journal;
		private ADXRibbonTab adxRbnTab_exp_task;
		private ADXRibbonGroup adxRbnGrp_exp_task;
		private ADXRibbonMenu adxRbnMenu_exp_dial_task;
		private ADXRibbonTab adxRbnTab_exp_note;
		private ADXRibbonGroup adxRbnGrp_exp_note;
		private ADXRibbonMenu adxRbnMenu_exp_dial_note;
		private ADXRibbonTab adxRbnTab_insp_mail_compose;
		private ADXRibbonGroup adxRbnGrp_insp_compose;
		private ADXRibbonMenu adxRbnMenu_insp_dial_compose;
		private ADXRibbonTab adxRbnTab_insp_task;
		private ADXRibbonGroup adxRbnGrp_insp_task;
		private ADXRibbonMenu adxRbnMenu_insp_dial_task;
		private ADXRibbonTab adxRbnTab_insp_journal;
		private ADXRibbonGroup adxRbnGrp_insp_journal;
		private ADXRibbonMenu adxRbnMenu_insp_dial_journal;
		private ADXRibbonTab adxRbnTab_insp_mail_read;
		private ADXRibbonGroup adxRbnGrp_insp_read;
		private ADXRibbonMenu adxRbnMenu_insp_dial_read;
		private ADXRibbonTab adxRbnTab_insp_contact;
		private ADXRibbonGroup adxRbnGrp_insp_contact;
		private ADXRibbonMenu adxRbnMenu_insp_dial_contact;
		private ADXRibbonTab adxRbnTab_insp_appointment;
		private ADXRibbonGroup adxRbnGrp_insp_appointment;
		private ADXRibbonMenu adxRbnMenu_insp_dial_appointment;
		private ADXRibbonTab adxRbnTab_insp_meeting_read;
		private ADXRibbonGroup adxRbnGrp_insp_meeting_read;
		private ADXRibbonMenu adxRbnMenu_insp_dial_meeting_read;
		private ADXRibbonTab adxRbnTab_insp_meeting_send;
		private ADXRibbonGroup adxRbnGrp_insp_meeting_send;
		private ADXRibbonMenu adxRbnMenu_insp_dial_meeting_send;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_mail;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_calendar;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_contact;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_journal;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_task;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_note;
		private ADXRibbonButton adxRbnBtn_insp_appointment_newConference;
		private ADXRibbonButton adxRbnBtn_exp_calendar_newConference;
		private ADXRibbonTab adxRbnTab_exp_calendar_selectedAppointment;
		private ADXRibbonGroup adxRbnGrp_exp_calendar_selectedAppointment;
		private ADXRibbonDialogBoxLauncher adxRbnDbl_exp_calendar_selectedAppointment;
		private IContainer components;
		#endregion Designer controls

		#region Outlook ItemEvents

		/// <summary>
		/// Stays null until a handler subscribes, so code raising it must check for null first, for
		/// example with ?.Invoke.
		/// </summary>
		public event Action<object, ADXOlItemSendEventArgs> Out_ItemSend;
		#endregion Outlook ItemEvents

		public AddinModule()
		{
			// Must run before any Windows Forms control is created, so it comes before
			// InitializeComponent, which creates the designer controls such as the context menu
			// strip.
			Application.EnableVisualStyles();
			// Creates and wires every designer field declared in the Designer controls region;
			// until this call they are all null.
			InitializeComponent();
			// The display name is the localized Rbn_Grp resource string followed by a suffix. If
			// that resource were "Phone", the name would be "Phone Outlook Integration".
			base.AddinName = AddInOutlookApp.ResX.Rbn_Grp + " Outlook Integration";
			m_imageList = new ImageList();
			// Explicitly false, which matches the default value of a bool field.
			_explorerActivated = false;
		}
	}
}
