/*
 * Implements a WPF control that shows the logged-in user's teams and their contacts, with contact
 * search, telephony forwarding and device selection, and error and notification boxes. Its state
 * is exposed mostly as dependency properties, whose change callbacks feed new values into one
 * shared ATPropertyObserver. Later changes are then routed to the handlers registered in the
 * constructor: the teams count, the command manager's execution exception, and the telephony
 * component's forwarding, device and agent provider. Setting Filter queues a search on the UI
 * dispatcher, changing SelectedAdapter stops the running one, and changing Dock sets Orientation
 * and then forces a fresh layout and rebinding once the dispatcher is idle.
 */
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// Represents an items control which displays XPhone Team contacts.
	/// </summary>
	[System.ComponentModel.DescriptionAttribute("TeamPanel control represents an items control which displays XPhone Team contacts.")]
	[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
	public sealed partial class TeamPanel : Control
	{
		#region Constants

		private const string OwnerKey = "Owner";

		#endregion

		#region Fields

		/// <summary>
		/// One observer is shared by every handler registration in the constructor and every source
		/// added by the change callbacks; it is given the SynchronizationContext that is current on
		/// the thread constructing the control.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create( ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true );
		private readonly object m_lockSync = new object();

		private ICommand m_openContactPresenceSetterCommand;
		private ICommand m_openContactContextMenuCommand;
		private ICommand m_openLabelContextMenuCommand;
		private ICommand m_openFreePositioningContextMenuCommand;
		private ICommand m_oneClickCommand;
		private ICommand m_splitterClickCommand;
		private ICommand m_clearSearchCommand;
		private ICommand m_teamsSelectionChangedCommand;
		private ICommand m_teamsSelectionChanged2Command;

		/// <summary>
		/// The contact commands' context menu.
		/// </summary>
		private CommandsContextMenu m_contactCommandsMenu;
		private CommandsContextMenu m_freePositioningCommandsMenu;
		private CommandsContextMenu m_LabelCommandsMenu;
		private bool m_isSplitterActive;

		private ListBox m_teamsListBox;
		private ListBox m_contactsListBox;
		private CommandsMenu m_teamPanelCommandsMenu;
		private CommandsMenu m_teamPanelCommandsMenu2;
		private SearchBox m_searchBox;
		private SearchBox m_searchBox2;
		private ToggleButton m_scrollButton;
		private Popup m_scrollButtonPopup;
		private ListBox m_scrollButtonTeamsList;
		private Grid m_scrollButtonPopupContent;
		/// <summary>
		/// Index kept between selections of the teams list.
		/// </summary>
		private int m_lastSelectedIndex;
		/// <summary>
		/// Starts as true before any team or search has changed it.
		/// </summary>
		private bool m_contactsHasContactList = true;
		private bool m_isContactContextMenuOpen = false;
		private bool m_freePositioningCommandsMenuOpen = false;
		private bool m_isLabelContextMenuOpen = false;

		/// <summary>
		/// The current amount of teams in the teams collection.
		/// </summary>
		private int m_teamsCount = 0;

		/// <summary>
		/// Used to ensure that after the teams collection is created and at least one team exists to select it.
		/// </summary>
		private bool m_isTeamLoaded = false;

		/// <summary>
		/// Search state: the text being searched, whether a search is running, the running search
		/// object and the contacts it searches in.
		/// </summary>
		private string m_activeSearchString;
		private bool m_isSearchInProgress;
		/// <summary>
		/// Declared volatile so that a thread reading the field sees the latest search reference
		/// assigned, not a cached one.
		/// </summary>
		private volatile XPContactSearch m_search;
		private IList< XPContact > m_contactsSearchSource;
		private bool m_isSearchResultsToolbarCreated;
		/// <summary>
		/// Guards the image pre-conversion that OnTeamsChanged requests each time Teams is set.
		/// </summary>
		private bool m_preConvertImagesStarted;

		#endregion

		#region Dependency properties

		/// <summary>
		/// Each element pairs a CLSGroup with the read-only collection of its team items; setting
		/// the property hands the collection to the observer, which watches its Count.
		/// </summary>
		public static readonly DependencyProperty TeamsProperty =
			DependencyProperty.Register(
				"Teams",
				typeof( ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > > ), 
				typeof( TeamPanel ), 
				new PropertyMetadata( null, new PropertyChangedCallback( OnTeamsChanged ) ) );

		/// <summary>
		/// Plain value with no change callback; it only carries the logged-in user for bindings.
		/// </summary>
		public static readonly DependencyProperty LoggedInUserProperty =
			DependencyProperty.Register( 
				"LoggedInUser", 
				typeof( XPContact ), 
				typeof( TeamPanel ),
				new PropertyMetadata( null ) );

		/// <summary>
		/// The manager is added to or removed from the observer in OnCommandManagerChanged, so
		/// exceptions it reports reach the error box.
		/// </summary>
		public static readonly DependencyProperty CommandManagerProperty =
			DependencyProperty.Register(
				"CommandManager",
				typeof( XPCommandManager ),
				typeof( TeamPanel ),
				new PropertyMetadata( null, new PropertyChangedCallback( OnCommandManagerChanged ) ) );

		public static readonly DependencyProperty ComponentPresenceProperty =
			DependencyProperty.Register(
				"ComponentPresence",
				typeof( XPComponentPresence ),
				typeof( TeamPanel ) );

		public static readonly DependencyProperty ComponentContactsProperty =
			DependencyProperty.Register(
				"ComponentContacts",
				typeof( XPComponentContacts ),
				typeof( TeamPanel ) );

		/// <summary>
		/// Setting a non-null telephony component derives ForwardingList, ActiveForwarding,
		/// Devices, ActiveDevice and AgentProvider from it.
		/// </summary>
		public static readonly DependencyProperty ComponentTelephonyProperty =
			DependencyProperty.Register(
				"ComponentTelephony",
				typeof( XPComponentTelephony ),
				typeof( TeamPanel ),
				new PropertyMetadata( OnComponentTelephonyChanged ) );

		public static readonly DependencyProperty IsContextMenuOpenProperty =
			DependencyProperty.Register(
				"IsContextMenuOpen",
				typeof( bool ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty AdaptersProperty =
			DependencyProperty.Register(
				"Adapters",
				typeof( IReadOnlyList< Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > > ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		/// <summary>
		/// Any change of the selected adapter stops the current search through
		/// OnSelectedAdapterChanged.
		/// </summary>
		public static readonly DependencyProperty SelectedAdapterProperty =
			DependencyProperty.Register(
				"SelectedAdapter",
				typeof( Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > ),
				typeof( TeamPanel ),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback( OnSelectedAdapterChanged ) ) );

		/// <summary>
		/// Null, empty and whitespace-only text all count as no filter in OnFilterChanged.
		/// </summary>
		public static readonly DependencyProperty FilterProperty =
			DependencyProperty.Register( 
				"Filter", 
				typeof( string ), 
				typeof( TeamPanel ),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback( OnFilterChanged ) ) );

		/// <summary>
		/// Only this control sets it (the setter is private); OnFilterChanged resets it to null
		/// whenever the filter becomes blank.
		/// </summary>
		public static readonly DependencyProperty SearchResultsProperty =
			DependencyProperty.Register(
				"SearchResults",
				typeof( ReadOnlyObservableCollection< XPTeamItem > ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty IsRenameModeActiveProperty =
			DependencyProperty.Register(
				"IsRenameModeActive",
				typeof( bool ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty IsInteractionInProgressProperty =
			DependencyProperty.Register(
				"IsInteractionInProgress",
				typeof( bool ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty CanOpenDeviceManagerProperty =
			DependencyProperty.Register(
				"CanOpenDeviceManager",
				typeof( bool ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		/// <summary>
		/// The text is pushed into the template's MessageBox part, and a non-empty message also
		/// marks the panel as busy.
		/// </summary>
		public static readonly DependencyProperty ErrorMessageProperty =
			DependencyProperty.Register(
				"ErrorMessage",
				typeof( string ),
				typeof( TeamPanel ),
				new PropertyMetadata( OnErrorMessageChanged ) );

		public static readonly DependencyProperty NotificationMessageProperty =
			DependencyProperty.Register(
				"NotificationMessage",
				typeof( string ),
				typeof( TeamPanel ),
				new PropertyMetadata( OnNotificationMessageChanged ) );

		public static readonly DependencyProperty ForwardingListProperty =
			DependencyProperty.Register(
				"ForwardingList",
				typeof( ATReadOnlyObservableCollectionVM< XPForwarding > ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty ActiveForwardingProperty =
			DependencyProperty.Register(
				"ActiveForwarding",
				typeof( XPForwarding ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty DevicesProperty =
			DependencyProperty.Register(
				"Devices",
				typeof( ATReadOnlyObservableCollectionVM< IXPDevice > ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty ActiveDeviceProperty =
			DependencyProperty.Register(
				"ActiveDevice",
				typeof( IXPDevice ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty TeamDisplayOptionsProperty =
		DependencyProperty.Register(
			"TeamDisplayOptions",
			typeof(CLSDisplayOptions),
			typeof(TeamPanel),
			new PropertyMetadata());

		/// <summary>
		/// The default Top matches the default Orientation of Horizontal, because OnDockChanged
		/// does not run for default values and so cannot align the two at startup.
		/// </summary>
		public static readonly DependencyProperty DockProperty =
			DependencyProperty.Register(
				nameof( Dock ),
				typeof( System.Windows.Controls.Dock ),
				typeof( TeamPanel ),
				new PropertyMetadata( System.Windows.Controls.Dock.Top, OnDockChanged ) );

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(
				nameof( Orientation ),
				typeof( System.Windows.Controls.Orientation ),
				typeof( TeamPanel ),
				new PropertyMetadata( System.Windows.Controls.Orientation.Horizontal ) );

		public static readonly DependencyProperty IsOneColumnProperty =
			DependencyProperty.Register(
			"IsOneColumn",
			typeof( bool ),
			typeof( TeamPanel ),
			new PropertyMetadata( ) );

		/// <summary>
		/// The value itself carries no meaning; OnDockChanged flips it so that bindings depending
		/// on it re-evaluate.
		/// </summary>
		public static readonly DependencyProperty CollectionViewSourceUpdateTriggerProperty =
			DependencyProperty.Register(
				"CollectionViewSourceUpdateTrigger",
				typeof( bool ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		public static readonly DependencyProperty AgentProviderProperty =
			DependencyProperty.Register(
				"AgentProvider",
				typeof( XPAgentProvider ),
				typeof( TeamPanel ),
				new PropertyMetadata( ) );

		#endregion

		#region Constructor

		static TeamPanel()
		{
			// Makes WPF look up the control's template from the theme style keyed by the TeamPanel
			// type, not by the Control base type.
			DefaultStyleKeyProperty.OverrideMetadata( typeof( TeamPanel ), new FrameworkPropertyMetadata( typeof( TeamPanel ) ) );
		}

		/// <summary>
		/// Create a new instance of this type.
		/// </summary>
		public TeamPanel()
		{
			// Every TeamPanel instance registers itself, so a TeamPanelMessage sent through the
			// default messenger reaches HandleMessages of each live panel.
			Messenger.Default.Register< TeamPanelMessage >( this, HandleMessages );

			// The telephony handlers below only fire once OnComponentTelephonyChanged has added a
			// non-null component as an observer source.
			m_observer.RegisterHandler(
				XPComponentTelephony.ActiveForwardingProperty,
				( XPComponentTelephony a_ct, PropertyChangedEventArgs a_args ) => ComponentTelephony_PropertyChanged( a_ct, a_args ) );

			m_observer.RegisterHandler(
				XPComponentTelephony.ActiveDeviceProperty,
				( XPComponentTelephony a_ct, PropertyChangedEventArgs a_args ) => ComponentTelephony_ActiveDeviceId_PropertyChanged( a_ct, a_args ) );

			m_observer.RegisterHandler< XPComponentTelephony >(
				XPComponentTelephony.AgentProviderProperty,
				ComponentTelephony_AgentProviderChanged );

			m_observer.RegisterHandler< CLSGroup >(
				CLSGroup.TeamDisplayOptionsProperty,
				OnTeamContactDisplayOptionsChanged );

			// This handler depends on OnTeamsChanged adding the current Teams collection as a
			// source; it runs whenever the number of teams changes.
			m_observer.RegisterHandler< ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > > >(
				ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > >.CountProperty,
				OnTeamsCountChanged );

			// An exception the command manager reports for a CommandContext execution is shown in
			// the error box. That also sets IsInteractionInProgress through
			// OnErrorMessageChanged.
			m_observer.RegisterHandler(
				XPCommandManager.CommandExecuteExceptionProperty,
				( XPCommandManager c, PropertyChangedEventArgs e ) => CommandManager_PropertyChanged( c, e ) );

			// WPF can raise Loaded more than once for the same control, for example after it is
			// removed and re-added to the tree, so ResetSource can run repeatedly.
			Loaded += ( s, e ) =>
				{
					ResetSource();
				};
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Runs on every new Teams value, including null, because the value is not checked before
		/// use.
		/// </summary>
		private static void OnTeamsChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			var self = a_d as TeamPanel;
			if( self == null ) return;

			var _value = a_args.NewValue as ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > >;
			// AddOrReplaceSource swaps out the previous Teams collection, so the Count handler
			// follows only the current one and does not also follow older collections.
			self.m_observer.AddOrReplaceSource( _value, ATPropertyObserver.SourceReference.Default );

			// Done after the observer is updated, so the tab load and the image pre-conversion
			// both see the collection the observer now watches.
			self.LoadTeamTabIfFirstStart(_value);

			self.PreConvertImages(_value);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets/Sets the logged-in user's team list.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the logged-in user's team list.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > > Teams
		{
			get { return ( ATReadOnlyObservableCollectionVM< Tuple< CLSGroup, ATReadOnlyObservableCollection< XPTeamItem > > > )GetValue( TeamsProperty ); }
			set { SetValue( TeamsProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the logged-in user.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the logged-in user.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public XPContact LoggedInUser
		{
			get { return ( XPContact )GetValue( LoggedInUserProperty ); }
			set { SetValue( LoggedInUserProperty, value ); }
		}

		/// <summary>
		/// Adds a non-null manager as an observer source, or removes the XPCommandManager source
		/// when the value is cleared to null.
		/// </summary>
		private static void OnCommandManagerChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			TeamPanel _this = a_d as TeamPanel;
			if( _this == null ) return;

			XPCommandManager _value = a_args.NewValue as XPCommandManager;
			if( _value != null )
			{
				_this.m_observer.AddSource( _value, ATPropertyObserver.SourceReference.Default );
			}
			else // == null
			{
				_this.m_observer.RemoveSource< XPCommandManager >();
			}
		}

		/// <summary>
		/// Gets/Sets the command manager.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the command manager.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public XPCommandManager CommandManager
		{
			get { return (XPCommandManager)GetValue( CommandManagerProperty ); }
			set { SetValue( CommandManagerProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the presence component.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the presence component.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public XPComponentPresence ComponentPresence
		{
			get { return ( XPComponentPresence )GetValue( ComponentPresenceProperty ); }
			set { SetValue( ComponentPresenceProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the contacts component.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the contacts component.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public XPComponentContacts ComponentContacts
		{
			get { return ( XPComponentContacts )GetValue( ComponentContactsProperty ); }
			set { SetValue( ComponentContactsProperty, value ); }
		}

		/// <summary>
		/// A null component returns at once, leaving ForwardingList, Devices, ActiveDevice,
		/// ActiveForwarding and AgentProvider at their previous values and the observer unchanged.
		/// </summary>
		private static void OnComponentTelephonyChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			TeamPanel _this = a_d as TeamPanel;
			if( _this == null ) return;

			XPComponentTelephony _value = a_args.NewValue as XPComponentTelephony;
			if( _value == null ) return;

			// Wraps the component's forwarding and device lists with the SynchronizationContext
			// current during the callback, which for a dependency property change is the control's
			// own thread.
			_this.ForwardingList = new ATReadOnlyObservableCollectionVM< XPForwarding >(
				_value.Forwarding,
				SynchronizationContext.Current );

			// Inside the callback ComponentTelephony already returns the new value, so it is the
			// same object as _value.
			_this.UpdateActiveForwarding( _this.ComponentTelephony );

			_this.Devices = new ATReadOnlyObservableCollectionVM< IXPDevice >(
				_value.Devices,
				SynchronizationContext.Current );

			_this.UpdateActiveDevice( _this.ComponentTelephony );

			_this.AgentProvider = _this.ComponentTelephony.AgentProvider;

			// The component is added to the observer only after the current forwarding, device and
			// agent provider have been read, so the registered handlers cover every change made
			// from then on.
			_this.m_observer.AddSource( _value, ATPropertyObserver.SourceReference.Default );
		}

		/// <summary>
		/// Gets/Sets the telephony component.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the telephony component.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public XPComponentTelephony ComponentTelephony
		{
			get { return ( XPComponentTelephony )GetValue( ComponentTelephonyProperty ); }
			set { SetValue( ComponentTelephonyProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets wheter ContextMenu is open or not.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets wheter ContextMenu is open or not.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public bool IsContextMenuOpen
		{
			get { return ( bool )GetValue( IsContextMenuOpenProperty ); }
			set { SetValue( IsContextMenuOpenProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the adapters list used by searching operations.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the adapters list used by searching operations.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public IReadOnlyList< Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > > Adapters
		{
			get { return ( IReadOnlyList< Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > > )GetValue( AdaptersProperty ); }
			set { SetValue( AdaptersProperty, value ); }
		}

		#region 'SelectedAdapter' related

		/// <summary>
		/// Any change of the selected adapter, including to null, discards the running search and
		/// the request for it.
		/// </summary>
		private static void OnSelectedAdapterChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			TeamPanel _this = a_d as TeamPanel;
			if( _this == null ) return;

			_this.StopSearch( true, true );
		}

		/// <summary>
		/// Gets/Sets the selected adapter used by searching operations.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the selected adapter used by searching operations.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > SelectedAdapter
		{
			get { return ( Tuple< IVDCAdapter, IReadOnlyList< IVDCAdapter > > )GetValue( SelectedAdapterProperty ); }
			set { SetValue( SelectedAdapterProperty, value ); }
		}

		#endregion

		#region 'Filter' related

		/// <summary>
		/// Decides the search mode from the new filter text. For example, "  " is blank, so
		/// SearchResults is cleared at once and StartSearchAsync(false) is queued, while "ann"
		/// queues StartSearchAsync(true).
		/// </summary>
		private static void OnFilterChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			var self = a_d as TeamPanel;
			if( self == null ) return;


			if( string.IsNullOrWhiteSpace( a_args.NewValue as string ))
			{
				self.SearchResults = null;

				// DispatcherHelper.RunAsync queues the work on the UI dispatcher, so the search
				// starts after this callback returns; it requires DispatcherHelper to have been
				// initialized on the UI thread.
				DispatcherHelper.RunAsync( async () => { await self.StartSearchAsync( false ); } );
			}
			else
			{
				DispatcherHelper.RunAsync( async () => { await self.StartSearchAsync( true ); } );
			}
		}

		/// <summary>
		/// Gets/Sets the search filter text.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the search filter text.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public string Filter
		{
			get { return ( string )GetValue( FilterProperty ); }
			set { SetValue( FilterProperty, value ); }
		}

		#endregion

		#region 'SearchResults' related

		/// <summary>
		/// Gets/Sets the search filter text.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the search filter text.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public ReadOnlyObservableCollection< XPTeamItem > SearchResults
		{
			get { return ( ReadOnlyObservableCollection< XPTeamItem > )GetValue( SearchResultsProperty ); }
			private set { SetValue( SearchResultsProperty, value ); }
		}

		#endregion

		/// <summary>
		/// Gets/Sets wheter a Group gets currently renamed.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets wheter a Group gets currently renamed.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public bool IsRenameModeActive
		{
			get { return ( bool )GetValue( IsRenameModeActiveProperty ); }
			set { SetValue( IsRenameModeActiveProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets whether GUI interaction is currently in progress
		/// </summary>
		/// <remarks>
		/// This 'is busy indicator' is used to make control behavior more intuitive, in different situations: 
		///  - when search is in progress: to prevent showing contact as selected if unintentional user mouse click selected it 
		///  while search results list was changing because of new search result
		///  - when contact is already in selected in other list and user wants select it in this list (this flag prevents possibly unintentional selection)
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets whether GUI interaction is currently in progress")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public bool IsInteractionInProgress
		{
			get { return ( bool )GetValue( IsInteractionInProgressProperty ); }
			set { SetValue( IsInteractionInProgressProperty, value ); }
		}

		/// <summary>
		/// Specifies whether the device manager dialog box can be opened.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Specifies whether the device manager dialog box can be opened.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public bool CanOpenDeviceManager
		{
			get { return ( bool )GetValue( CanOpenDeviceManagerProperty ); }
			set { SetValue( CanOpenDeviceManagerProperty, value ); }
		}

		#region 'ErrorMessage'-related

		/// <summary>
		/// GetTemplateChild returns null until the template is applied; in that case the message is
		/// not shown and IsInteractionInProgress is left unchanged.
		/// </summary>
		private static void OnErrorMessageChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			TeamPanel _this = a_d as TeamPanel;
			if( _this == null ) return;

			var _messageBox = _this.GetTemplateChild( "MessageBox" ) as MessageBox;
			if( _messageBox != null )
			{
				_messageBox.Message = a_args.NewValue as string;
				// Null or empty text clears the busy flag, and any other text sets it, so the
				// panel counts as busy while an error is shown.
				_this.IsInteractionInProgress = string.IsNullOrEmpty( _messageBox.Message ) ? false : true;
			}
		}

		/// <summary>
		/// Gets/Sets the error message text.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the error message text.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public string ErrorMessage
		{
			get { return ( string )GetValue( ErrorMessageProperty ); }
			private set { SetValue( ErrorMessageProperty, value ); }
		}

		#endregion

		/// <summary>
		/// Pushes the text into the template's NotificationBox part; unlike error messages, this
		/// does not touch IsInteractionInProgress.
		/// </summary>
		private static void OnNotificationMessageChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_args )
		{
			TeamPanel _this = a_d as TeamPanel;
			if( _this == null ) return;

			var _messageBox = _this.GetTemplateChild( "NotificationBox" ) as MessageBox;
			if( _messageBox != null )
			{
				_messageBox.Message = a_args.NewValue as string;
			}
		}

		/// <summary>
		/// Gets/Sets the notification message text.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the notification message text.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public string NotificationMessage
		{
			get { return ( string )GetValue( NotificationMessageProperty ); }
			private set { SetValue( NotificationMessageProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the telephony forwarding list.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the telephony forwarding list.")]
		[System.ComponentModel.CategoryAttribute("CALBEREL Additional")]
		public ATReadOnlyObservableCollectionVM<XPForwarding> ForwardingList
		{
			get { return (ATReadOnlyObservableCollectionVM<XPForwarding>)GetValue(ForwardingListProperty); }
			private set { SetValue(ForwardingListProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the active forwarding.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the active forwarding.")]
		[System.ComponentModel.CategoryAttribute("CALBEREL Additional")]
		public XPForwarding ActiveForwarding
		{
			get { return (XPForwarding)GetValue(ActiveForwardingProperty); }
			private set { SetValue(ActiveForwardingProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the telephony devices.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the telephony devices.")]
		[System.ComponentModel.CategoryAttribute("CALBEREL Additional")]
		public ATReadOnlyObservableCollectionVM<IXPDevice> Devices
		{
			get { return (ATReadOnlyObservableCollectionVM<IXPDevice>)GetValue(DevicesProperty); }
			private set { SetValue(DevicesProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the active device.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the active device.")]
		[System.ComponentModel.CategoryAttribute("CALBEREL Additional")]
		public IXPDevice ActiveDevice
		{
			get { return (IXPDevice)GetValue(ActiveDeviceProperty); }
			private set { SetValue(ActiveDeviceProperty, value); }
		}
		/// <summary>
		/// Gets/Sets TeamDisplayOptions.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets TeamDisplayOptions.")]
		[System.ComponentModel.CategoryAttribute("CALBEREL Additional")]
		public CLSDisplayOptions TeamDisplayOptions
		{
			get { return (CLSDisplayOptions)GetValue(TeamDisplayOptionsProperty); }
			set { SetValue(TeamDisplayOptionsProperty, value); }
		}

		/// <summary>
		/// Maps the dock side to an orientation: Top and Bottom give Horizontal, Left and Right
		/// give Vertical. For example, docking at Left sets Orientation to Vertical.
		/// </summary>
		private static void OnDockChanged( DependencyObject a_d, DependencyPropertyChangedEventArgs a_e )
		{
			var teamPanel = a_d as TeamPanel;

			if( teamPanel == null )
			{
				return;
			}

			// NewValue is boxed, so these cases match through constant patterns on the Dock enum
			// values.
			switch( a_e.NewValue )
			{
				case System.Windows.Controls.Dock.Top:
				case System.Windows.Controls.Dock.Bottom:
					teamPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
					break;

				case System.Windows.Controls.Dock.Left:
				case System.Windows.Controls.Dock.Right:
					teamPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
					break;
			}

			// Schedule a layout refresh with fresh values for property depending on
			// the Dock property. We need this since these properties can be bound
			// to different values in different layouts.
			Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.ContextIdle, new Action( () =>
			{
				teamPanel.InvalidateMeasure();
				teamPanel.InvalidateArrange();
				// Flipping the flag changes its value on every Dock change, so anything bound to
				// CollectionViewSourceUpdateTrigger is notified.
				teamPanel.CollectionViewSourceUpdateTrigger = !teamPanel.CollectionViewSourceUpdateTrigger;
			} ) );
		}

		/// <summary>
		/// Gets/Sets the panel's dock position.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the panel's dock position.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public System.Windows.Controls.Dock Dock
		{
			// Each change runs OnDockChanged, which rewrites Orientation and schedules the
			// deferred refresh.
			get { return ( System.Windows.Controls.Dock )GetValue( DockProperty ); }
			set { SetValue( DockProperty, value ); }
		}

		/// <summary>
		/// Gets/Sets the panel's orientation.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("Gets/Sets the panel's orientation.")]
		[System.ComponentModel.CategoryAttribute( "CALBEREL Additional" )]
		public System.Windows.Controls.Orientation Orientation
		{
			// May also be set directly, but OnDockChanged overwrites it on each later Dock change.
			get { return ( System.Windows.Controls.Orientation )GetValue( OrientationProperty ); }
			set { SetValue( OrientationProperty, value ); }
		}

		#endregion
	}
}
