using System;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   Flags for XPhone components.
	/// </summary>
	[Flags]
	public enum XPComponentFlags
	{
		/// <summary>
		///   Component feature behavior is turned off.
		/// </summary>
		Empty = 0,

		/// <summary>
		///   The flag indicates whether the local storage can be used for all data within the component.
		/// </summary>
		UseLocalStorage = 0x1,

		/// <summary>
		///   The flag indicates whether the human device is used as the Away indicator for employee presence state.
		/// </summary>
		EnableAwayTrigger_HumanDevice = 0x2,

		/// <summary>
		///   The flag indicates whether the terminal lock is used as the Away indicator for employee presence state.
		/// </summary>
		EnableAwayTrigger_TerminalLock = 0x4,

		/// <summary>
		///   The flag indicates whether the user environment will be provided within the component.
		/// </summary>
		EnableUserEnvironment = 0x8,

		/// <summary>
		///   Flag indicates whether the local storage and online search for contacts is provided within the component.
		/// </summary>
		EnableLocalSearch = 0x10,

		/// <summary>
		///   Flag indicates whether the employee presence is provided within the component.
		/// </summary>
		EnablePresence = 0x20,

		/// <summary>
		///   Flag indicates whether the desktop sharing is provided within the component.
		/// </summary>
		EnableDesktopSharing = 0x40,
		/// <summary>
		/// The value is a single bit, 0x80. It is part of Default_Commander and is not in
		/// Default_Web or Default_Config, so only the commander combination enables it.
		/// </summary>
		EnableFTMforCOM = 0x80,

		/// <summary>
		///   Flag indicates whether the contact optional left and use contact optional monitor at the COM side.
		/// </summary>
		EnableContactOptionalMonitor = 0x100,

		/// <summary>
		///   Flag indicates whether the contact presence will be auto signed on when the contact is available.
		/// </summary>
		EnablePresenceAutoSignedOn = 0x200,

		/// <summary>
		///   Flag indicates whether the default TeleLead functionality of loading information about references of the selected contact is provided within the component.
		/// </summary>
		DefaultContactAutoLoadReferences = 0x400,

		/// <summary>
		///   The flag indicates that information about telephone presence state will support search of reachable persons within the apllication layer.
		/// </summary>
		EnablePresenceInJournal = 0x800,

		/// <summary>
		///   The flag for ChatManager to determine whether it needs to update the message to the WebService, in terms of its read status.
		///   Will query the message from local storage, find out its new status(read or not), if not match, 
		///   will call ChatCore.SetMessageStatus to update it.
		/// </summary>
		EnableChatMessageStatusNoticedUpdate = 0x1000,

		/// <summary>
		///   Flag indicates whether local call lists should be synchronized with main line.
		/// </summary>
		EnableMainLineSync = 0x2000,

		/// <summary>
		///   Flag indicates whether the default journal list will load more entry of call after the first initial loading.
		/// </summary>
		EnableJournalLoadMoreEntry = 0x4000,

		/// <summary>
		///   Flag indicates whether the default command with parameter execution will be call with await, and the command will be continued with thread pool.
		/// </summary>
		DefaultCommandExecuteWithAwaitAndContinueWithThreadPool = 0x8000,

		/// <summary>
		///   Flag indicates whether the default contact list will be disabled.
		/// </summary>
		DisableContactList = 0x10000,

		/// <summary>
		///   Flag indicates whether the team panel contact list will be enabled.
		/// </summary>
		EnableTeamPanelList = 0x20000,

		/// <summary>
		///   Flag indicates whether the default search contact list will be enabled. 
		/// </summary>
		EnableJournalSearch = 0x40000,

		/// <summary>
		///   Flag indicates whether the attachment will be auto created when login, in order to be ready for incoming calls.
		/// </summary>
		EnableAttachmentAutoCreate = 0x80000,

		/// <summary>
		///   The flag indicates whether attachment is auto released when logout.
		/// </summary>
		DisableAttachmentAutoRelease = 0x100000,

		/// <summary>
		///	  Flags indicates whether the reminderlist will be disabled.
		/// </summary>
		DisableReminderList = 0x200000,

		/// <summary>
		///   Flags indicates whether the appointmentlist will be disabled.
		/// </summary>
		DisableAppointmentList = 0x400000,
		/// <summary>
		///   Flag asked for by the settings model of the Outlook add-in: component errors are to be reported. No component reads it.
		/// </summary>
		NotifyErrors = 0x800000,
		/// <summary>
		///   Flag asked for by the settings model of the Outlook add-in: dropped calls are allowed. No component reads it.
		/// </summary>
		AllowDroppedCalls = 0x1000000,
		/// <summary>
		///   Flag asked for by the settings model of the Outlook synchronization: the Outlook integration is configured. No component reads it.
		/// </summary>
		OutlookIntegration = 0x2000000,
		/// <summary>
		///   Flag asked for by the settings model of the Outlook synchronization: only the basic configuration is used. No component reads it.
		/// </summary>
		BasicConfiguration = 0x4000000,
		/// <summary>
		///   Flag asked for by the settings model of the Outlook synchronization: the components outside the Outlook integration are off. No component reads it.
		/// </summary>
		DisableNonOutlookComponents = 0x8000000,

		/// <summary>
		///   Flag combination for the default settings of the commander.
		/// </summary>
		Default_Commander = UseLocalStorage | EnableAwayTrigger_HumanDevice | EnableAwayTrigger_TerminalLock | EnableUserEnvironment | EnableLocalSearch | EnablePresence |
							EnableDesktopSharing | EnableFTMforCOM | EnableContactOptionalMonitor |
							EnablePresenceAutoSignedOn | DefaultContactAutoLoadReferences |
							EnableChatMessageStatusNoticedUpdate | EnableMainLineSync | EnableJournalLoadMoreEntry | EnableTeamPanelList | EnableJournalSearch | DisableAttachmentAutoRelease,

		/// <summary>
		///   Flag combination for the default settings of the widget.
		/// </summary>
		Default_Web = EnablePresence | EnablePresenceInJournal | EnableChatMessageStatusNoticedUpdate | DefaultCommandExecuteWithAwaitAndContinueWithThreadPool,
		/// <summary>
		/// This combination has the value 0x9, built from UseLocalStorage (0x1) and
		/// EnableUserEnvironment (0x8). For comparison, Default_Commander adds up to 0x1677FF and
		/// Default_Web to 0x9820. Values like these are kept across a single int, so any new flag
		/// needs an unused power of two. Reusing a bit would silently change every combination that
		/// contains it. Test these values with HasFlag or with a bitwise AND, since a combined
		/// default never equals one single flag.
		/// </summary>
		Default_Config = UseLocalStorage | EnableUserEnvironment,
	}
}
