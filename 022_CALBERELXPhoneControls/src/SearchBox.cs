/*
 * A WPF ComboBox-based search box that adds styling dependency properties and keeps SelectedText
 * in step with the selected item, optionally through a converter. Each time the control loads, it
 * attaches handlers to named template parts. Typing in the edit area or clicking the cancel button
 * closes the drop-down, and the edit area's context menu open and close are reported through
 * PropertyChanged. When the list opens, keyboard focus moves into it, and when the list closes,
 * focus returns to the edit area, with screen-reader announcements written to a live-region
 * TextBlock. A custom automation peer supplies fallback names and lists the edit area first, and
 * SelectableTextBlock is a focusable TextBlock with an attached editor whose selection is handed
 * to a clipboard behavior on key presses.
 */
using CALBEREL.XPhone.Behaviors;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CommandBinding = System.Windows.Input.CommandBinding;
using ToolTip = System.Windows.Controls.ToolTip;

namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// XPhone Connect search box control.
	/// </summary>
	[Category( "CALBEREL Additional" )]
	[Description( "XPhone Connect search box control." )]
	public sealed class SearchBox : ComboBox, ICommandManager
	{
		#region Attached properties

		/// <summary>
		/// Identifies the <see cref="SearchBox.FocusColor"/> attached proeprty.
		/// </summary>
		public static readonly DependencyProperty FocusColorProperty =
			DependencyProperty.Register
				( "FocusColor",
				  typeof(Brush),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.Icon"/> attached proeprty.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register
				( "Icon",
				  typeof(object),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.IconDefault"/> attached proeprty.
		/// </summary>
		public static readonly DependencyProperty IconDefaultProperty =
			DependencyProperty.Register
				( "IconDefault",
				  typeof(object),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.SearchString"/> attached property.
		/// </summary>
		public static readonly DependencyProperty SearchStringProperty =
			DependencyProperty.Register
				( "SearchString",
				  typeof(string),
				  typeof(SearchBox),
				  new PropertyMetadata(null));
		
		/// <summary>
		/// Identifies the <see cref="SearchBox.CancelCommand"/> attached property.
		/// </summary>
		public static readonly DependencyProperty CancelCommandProperty =
			DependencyProperty.Register
				( "CancelCommand",
				  typeof(ICommand),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.SelectedText"/> attached property.
		/// Gets or sets the selected item text
		/// </summary>
		public static readonly DependencyProperty SelectedTextProperty =
			DependencyProperty.Register
				( "SelectedText",
				  typeof(string),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.SelectedTextConverter"/> attached property.
		/// Gets or sets the selected item text converter
		/// </summary>
		public static readonly DependencyProperty SelectedTextConverterProperty =
			DependencyProperty.Register
				( "SelectedTextConverter",
				  typeof(IValueConverter),
				  typeof(SearchBox),
				  new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="SearchBox.IgnoreSeparators"/> attached property.
		/// </summary>
		public static readonly DependencyProperty IgnoreSeparatorsProperty =
			DependencyProperty.Register
				( "IgnoreSeparators",
				  typeof(bool),
				  typeof(SearchBox),
				  new PropertyMetadata(true));	

		/// <summary>
		/// Identifies the <see cref="SearchBox.ContextMenuIsOpen"/> attached property.
		/// </summary>
		public static readonly DependencyProperty ContextMenuIsOpenProperty =
			DependencyProperty.Register
				( "ContextMenuIsOpen",
				  typeof(bool),
				  typeof(SearchBox),
				  new PropertyMetadata(false));

		/// <summary>
		/// Identifies the <see cref="SearchBox.IsDropDownButtonEnabled"/> attached property.
		/// </summary>
		public static readonly DependencyProperty IsDropDownButtonEnabledProperty =
			DependencyProperty.Register
				( "IsDropDownButtonEnabled",
				  typeof(bool),
				  typeof(SearchBox),
				  new PropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="SearchBox.CornerRadius"/> attached property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(
				"CornerRadius",
				typeof( CornerRadius ),
				typeof( SearchBox ));
		#endregion

		#region ctor

		static SearchBox()
		{
			// Makes the control look up the default style keyed by the SearchBox type instead of
			// the ComboBox one, so the template parts fetched by name ("EditArea", "CancelButton",
			// "ToggleBtn", "ScreenReaderAnnouncement") come from that style.
			DefaultStyleKeyProperty.OverrideMetadata
				( typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)) );
		}

		#endregion

		#region public

		/// <summary>
		/// Gets or sets the color of the focus border.
		/// </summary>
		[Description( "Gets or sets the color of the focus border." )]
		[Category( "CALBEREL Additional" )]
		public Brush FocusColor
		{
			get
			{
				return (Brush)GetValue( SearchBox.FocusColorProperty );
			}
			set
			{
				SetValue( SearchBox.FocusColorProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the icon to be dispalyed on the control's left side.
		/// </summary>
		[Description( "Gets or sets the icon to be dispalyed on the control's left side." )]
		[Category( "CALBEREL Additional" )]
		public object Icon
		{
			get
			{
				return GetValue( SearchBox.IconProperty );
			}
			set
			{
				SetValue( SearchBox.IconProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the default icon to be dispalyed on the control's left side.
		/// </summary>
		[Description( "Gets or sets the default icon to be dispalyed on the control's left side." )]
		[Category( "CALBEREL Additional" )]
		public object IconDefault
		{
			get
			{
				return GetValue( SearchBox.IconDefaultProperty );
			}
			set
			{
				SetValue( SearchBox.IconDefaultProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the text to be searched for.
		/// </summary>
		[Description( "Gets or sets the text to be searched for." )]
		[Category( "CALBEREL Additional" )]
		public string SearchString
		{
			get
			{
				return (string)GetValue( SearchBox.SearchStringProperty );
			}
			set
			{
				SetValue( SearchBox.SearchStringProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the cancelation command.
		/// </summary>
		[Description( "Gets or sets the cancelation command." )]
		[Category( "CALBEREL Additional" )]
		public ICommand CancelCommand
		{
			get
			{
				return (ICommand)GetValue( SearchBox.CancelCommandProperty );
			}
			set
			{
				SetValue( SearchBox.CancelCommandProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the selected item text
		/// </summary>
		[Description( "Gets or sets the selected item text." )]
		[Category( "CALBEREL Additional" )]
		public string SelectedText
		{
			get
			{
				return (string)GetValue( SelectedTextProperty );
			}
			// Only OnSelectionChanged writes this value, so outside code can read or bind to it
			// but cannot set it.
			private set
			{
				SetValue( SelectedTextProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the selected item text converter
		/// </summary>
		[Description( "Gets or sets the selected item text converter." )]
		[Category( "CALBEREL Additional" )]
		public IValueConverter SelectedTextConverter
		{
			get
			{
				return (IValueConverter)GetValue( SelectedTextConverterProperty );
			}
			set
			{
				SetValue( SelectedTextConverterProperty, value );
			}
		}

		/// <summary>
		/// Specifies whether separators will be ignored.
		/// </summary>
		[Description( "Specifies whether separators will be ignored." )]
		[Category( "CALBEREL Additional" )]
		public bool IgnoreSeparators
		{
			get
			{
				return (bool)GetValue( SearchBox.IgnoreSeparatorsProperty );
			}
			set
			{
				SetValue( SearchBox.IgnoreSeparatorsProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the wheter contextmenu is open or not.
		/// </summary>
		[Description( "Gets or sets the wheter contextmenu is open or not." )]
		[Category( "CALBEREL Additional" )]
		public bool ContextMenuIsOpen
		{
			get
			{
				return (bool)GetValue( SearchBox.ContextMenuIsOpenProperty );
			}
			set
			{
				SetValue( SearchBox.ContextMenuIsOpenProperty, value );
			}
		}

		#region IModelObserver Members

		/// <exclude></exclude>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region ICommandManager Members

		/// <exclude></exclude>
		public XPCommandManager CommandManager { get; set; }

		#endregion

		public bool IsDropDownButtonEnabled
		{
			get
			{
				return (bool)GetValue( SearchBox.IsDropDownButtonEnabledProperty );
			}
			set
			{
				SetValue( SearchBox.IsDropDownButtonEnabledProperty, value );
			}
		}

		/// <summary>
		/// Registered without metadata, so its default value is a CornerRadius with all four
		/// corners at zero.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue( CornerRadiusProperty ); }
			set { SetValue( CornerRadiusProperty, value ); }
		}

		#endregion

		#region protected

		/// <summary>
		/// Returns SearchBoxAutomationPeer, so UI Automation gets the fixed class name, the
		/// fallback name and help text, and the edit area as first child.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new SearchBoxAutomationPeer(this);
		}

		/// <exclude></exclude>
		public override void OnApplyTemplate()
		{
			// Loaded and Unloaded are attached at most once. They stay attached across unload and
			// load, so the template part handlers are attached again on each load.
			if(!m_isLoadedEventSubscribed)
			{
				this.Loaded += SearchBox_Loaded;
				this.Unloaded += SearchBox_Unloaded;
				this.m_isLoadedEventSubscribed = true;
			}
			// The base call runs before the accessibility setup, and the setup runs on every
			// template application, so replacement parts get their screen-reader texts too.
			base.OnApplyTemplate();
			
			this.SetupAccessibilityProperties();
		}

		/// <summary>
		/// Gives the edit area, cancel button and toggle button localized screen-reader names and
		/// help texts; a part that is missing or has another type is skipped without error.
		/// </summary>
		private void SetupAccessibilityProperties()
		{
			var editBox = this.GetTemplateChild("EditArea") as TextBox;
			if(editBox != null)
			{
				AutomationProperties.SetName(editBox, Resource.ScreenReader_SearchBoxEditArea);
				AutomationProperties.SetHelpText(editBox, Resource.ScreenReader_SearchBoxEditAreaHelp);
			}

			var cancelButton = this.GetTemplateChild("CancelButton") as Button;
			if(cancelButton != null)
			{
				AutomationProperties.SetName(cancelButton, Resource.ScreenReader_SearchBoxClearButton);
				AutomationProperties.SetHelpText(cancelButton, Resource.ScreenReader_SearchBoxClearButtonHelp);
			}

			var toggleBtn = this.GetTemplateChild("ToggleBtn") as ToggleButton;
			if(toggleBtn != null)
			{
				AutomationProperties.SetName(toggleBtn, Resource.ScreenReader_SearchBoxDropdownButton);
				AutomationProperties.SetHelpText(toggleBtn, Resource.ScreenReader_SearchBoxDropdownButtonHelp);
			}
		}

		/// <exclude></exclude>
		protected override void OnSelectionChanged(SelectionChangedEventArgs a_args)
		{
			// Only the first added item counts; a change that only removes items, such as clearing
			// the selection, leaves SelectedText at its previous value.
			if (a_args.AddedItems != null && a_args.AddedItems.Count > 0)
			{
				// The converter gets null for target type, parameter and culture. For example,
				// with no converter, an item whose ToString() gives "Smith" sets SelectedText to
				// "Smith"; if a converter returns null, SelectedText is left unchanged.
				object displayText = (SelectedTextConverter != null) ? SelectedTextConverter.Convert(a_args.AddedItems[0], null, null, null) : a_args.AddedItems[0];
				if(displayText != null)
				{
					SelectedText = displayText.ToString();
				}
			}

			// The base call comes last, so SelectionChanged listeners already see the updated
			// SelectedText.
			base.OnSelectionChanged(a_args);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs a_args)
		{
			// Escape closes an open list before the base handler runs; wasDropDownOpen is then
			// false, so Escape is never treated as a navigation key.
			if(a_args.Key == Key.Escape && this.IsDropDownOpen)
			{
				this.IsDropDownOpen = false;
			}

			bool wasDropDownOpen = this.IsDropDownOpen;
			// The open state is captured before base handling, which may open or close the list.
			// Only Up, Down, Home and End pressed while the list is open count as navigation.
			bool isNavigationKey = wasDropDownOpen && (a_args.Key == Key.Up || a_args.Key == Key.Down || 
													   a_args.Key == Key.Home || a_args.Key == Key.End);

			base.OnPreviewKeyDown(a_args);

			if(isNavigationKey)
			{
				// Deferred at Input priority so the base ComboBox has moved its highlight before
				// keyboard focus follows it.
				this.Dispatcher.BeginInvoke(new Action(() => 
				{
					FocusHighlightedItem();
				}), DispatcherPriority.Input);
			}
		}

		private void FocusHighlightedItem()
		{
			try
			{
				// Checked again because the list may have closed or emptied between the key press
				// and this dispatcher callback.
				if(!this.IsDropDownOpen || this.Items.Count == 0)
				{
					return;
				}

				for(int i = 0; i < this.Items.Count; i++)
				{
					// ContainerFromIndex returns null for items without a generated container, and
					// those are skipped; if no generated container is highlighted, focus does not
					// move.
					var item = this.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
					if(item != null && item.IsHighlighted)
					{
						item.Focus();
						Keyboard.Focus(item);
						break;
					}
				}
			}
			catch
			{
			}
		}

		/// <exclude></exclude>
		protected override void OnDropDownOpened( EventArgs e )
		{
			base.OnDropDownOpened( e );
			
			// The resource string is formatted with the item count as its only argument and is
			// announced on every open, even when the list is empty.
			AnnounceToScreenReader(string.Format(Resource.ScreenReader_SearchBoxDropdownOpened, this.Items.Count));
			
			if(this.Items.Count > 0)
			{
				// If containers already exist, the first item gets focus at once. Otherwise the
				// handler waits for the generator, and the flag keeps repeated opens from
				// attaching the handler twice.
				if(this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
				{
					this.FocusFirstDropDownItem();
				}
				else
				{
					if(!this.m_isStatusChangedSubscribed)
					{
						this.ItemContainerGenerator.StatusChanged += this.OnItemContainerGeneratorStatusChanged;
						this.m_isStatusChangedSubscribed = true;
					}
				}
			}
		}

		private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
		{
			if(this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
			{
				// The handler detaches itself once containers are generated, so it runs once per
				// wait; other generator statuses keep it attached.
				this.ItemContainerGenerator.StatusChanged -= this.OnItemContainerGeneratorStatusChanged;
				this.m_isStatusChangedSubscribed = false;
				this.FocusFirstDropDownItem();
			}
		}

		private void FocusFirstDropDownItem()
		{
			// Background priority runs after pending layout and input work, when the popup's item
			// containers are more likely to exist.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					if(!this.IsDropDownOpen || this.Items.Count == 0)
					{
						return;
					}
					
					// Forces a layout pass so that the container for index 0 can be returned.
					this.UpdateLayout();
					
					var firstItem = this.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
					if(firstItem != null)
					{
						firstItem.Focus();
						Keyboard.Focus(firstItem);
						
						return;
					}
					
					// Used when the first item has no container: focus moves to the first
					// focusable element inside the control.
					var request = new TraversalRequest(FocusNavigationDirection.First);
					this.MoveFocus(request);
				}
				catch
				{
				}
			}), DispatcherPriority.Background);
		}

		/// <exclude></exclude>
		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed( e );
			
			AnnounceToScreenReader(Resource.ScreenReader_SearchBoxDropdownClosed);
			
			// Focus returns to the edit area in a later dispatcher turn, after the base close
			// handling has finished; a template without "EditArea" leaves focus alone.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					var editBox = this.GetTemplateChild("EditArea") as TextBox;
					if(editBox != null)
					{
						editBox.Focus();
						Keyboard.Focus(editBox);
					}
				}
				catch
				{
				}
			}), DispatcherPriority.Input);
		}

		/// <summary>
		/// Null or empty messages and templates without a "ScreenReaderAnnouncement" TextBlock
		/// produce no announcement. The text is cleared first and set in a later turn, so
		/// announcing the same message twice (two opens with 5 items each) still changes Text
		/// before LiveRegionChanged is raised.
		/// </summary>
		private void AnnounceToScreenReader(string message)
		{
			if(string.IsNullOrEmpty(message))
			{
				return;
			}
			
			try
			{
				var liveRegion = this.GetTemplateChild("ScreenReaderAnnouncement") as TextBlock;
				if(liveRegion != null)
				{
					liveRegion.Text = string.Empty;
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						try
						{
							liveRegion.Text = message;
							// Reuses the element's existing peer, or creates one if none exists
							// yet; without a peer, no event can be raised.
							AutomationPeer peer = UIElementAutomationPeer.FromElement(liveRegion) ?? UIElementAutomationPeer.CreatePeerForElement(liveRegion);
							if (peer == null)
							{
								return;
							}
							peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
						}
						catch
						{
						}
					}), DispatcherPriority.Background);
				}
			}
			catch
			{
			}
		}
		#endregion

		#region private

		#region Loading/Unloading

		/// <summary>
		/// SearchBox_Unloaded detaches exactly the handlers attached here. Because Loaded itself is
		/// attached only once, each load and unload pair leaves at most one handler of each kind on
		/// the parts.
		/// </summary>
		private void SearchBox_Loaded( object a_sender, RoutedEventArgs a_args )
		{
			var editBox = this.GetTemplateChild( "EditArea" ) as TextBox;
			if ( editBox != null )
			{
				editBox.ContextMenuOpening += this.EditBox_ContextMenuOpening;
				editBox.TextChanged += EditBox_TextChanged;
				editBox.GotKeyboardFocus += EditBox_GotKeyboardFocus;
				
				// Creates the edit area's peer up front, so the FromElement lookup in
				// EditBox_GotKeyboardFocus finds it.
				UIElementAutomationPeer.CreatePeerForElement(editBox);
			}

			var cancelButton = this.GetTemplateChild( "CancelButton" ) as Button;
			if ( cancelButton != null )
			{
				cancelButton.Click += this.CancelButton_Click;
			}
			
			UIElementAutomationPeer.CreatePeerForElement(this);
		}

		private void EditBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var editBox = sender as TextBox;
			// The event is raised only when focus arrives from another element. It is deferred at
			// Background priority so the focus change has fully settled first.
			if (editBox != null && e.OldFocus != editBox)
			{
				this.Dispatcher.BeginInvoke(new Action(() => 
				{
					try
					{
						var peer = UIElementAutomationPeer.FromElement(editBox);
						if(peer != null)
						{
							peer.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
						}
					}
					catch
					{
					}
				}), DispatcherPriority.Background);
			}
		}

		private void SearchBox_Unloaded( object a_sender, RoutedEventArgs a_args )
		{
			var editBox = this.GetTemplateChild( "EditArea" ) as TextBox;
			if ( editBox != null )
			{
				editBox.ContextMenuOpening -= this.EditBox_ContextMenuOpening;
				editBox.TextChanged -= EditBox_TextChanged;
				editBox.GotKeyboardFocus -= EditBox_GotKeyboardFocus;
			}

			var cancelButton = this.GetTemplateChild( "CancelButton" ) as Button;
			if ( cancelButton != null )
			{
				cancelButton.Click -= this.CancelButton_Click;
			}

			// Drops a pending wait for container generation and resets the flag, so the next
			// drop-down open can subscribe again.
			if(this.m_isStatusChangedSubscribed)
			{
				this.ItemContainerGenerator.StatusChanged -= this.OnItemContainerGeneratorStatusChanged;
				this.m_isStatusChangedSubscribed = false;
			}
			
			// Releases the tracked context menu so its visibility handler does not outlive the
			// load.
			if(this.m_trackedContextMenu != null)
			{
				this.m_trackedContextMenu.IsVisibleChanged -= this.ContextMenu_IsVisibleChanged;
				this.m_trackedContextMenu = null;
			}

			// Loaded, Unloaded and CommandManager are kept so that a later load works as before.
		}

		#endregion

		#region Event handling

		/// <summary>
		/// The cancel button only closes an open drop-down here; CancelCommand is not invoked in
		/// this class.
		/// </summary>
		private void CancelButton_Click( object a_sender, RoutedEventArgs a_args )
		{
			if ( this.IsDropDownOpen )
			{
				this.IsDropDownOpen = false;
			}
		}

		/// <summary>
		/// Any text change in the edit area closes an open drop-down.
		/// </summary>
		private void EditBox_TextChanged( object a_sender, TextChangedEventArgs a_args )
		{
			if ( this.IsDropDownOpen )
			{
				this.IsDropDownOpen = false;
			}
		}
		
		/// <summary>
		/// Holds the one context menu whose IsVisibleChanged is subscribed, so the handler can be
		/// detached when the menu is replaced, hidden or unloaded.
		/// </summary>
		private ContextMenu m_trackedContextMenu = null;

		private void EditBox_ContextMenuOpening( object a_sender, ContextMenuEventArgs a_args )
		{
			TextBox searchBox = a_sender as TextBox;
			if ( searchBox == null )
			{
				return;
			}
			
			// "EditAreaContextMenuOpen" is not a property of this class; observers treat it as an
			// event name, paired with "EditAreaContextMenuClosed".
			this.NotifyPropertyChanged( "EditAreaContextMenuOpen" );
			ControlHelper.CreateCommandsContextMenu( searchBox, this.CommandManager );
			
			if ( searchBox.ContextMenu != null )
			{
				// Any previously tracked menu is detached before the current one is attached. This
				// keeps one subscription whether ControlHelper assigns a new menu or reuses the
				// same instance.
				if ( this.m_trackedContextMenu != null )
				{
					this.m_trackedContextMenu.IsVisibleChanged -= ContextMenu_IsVisibleChanged;
				}
				
				this.m_trackedContextMenu = searchBox.ContextMenu;
				this.m_trackedContextMenu.IsVisibleChanged += ContextMenu_IsVisibleChanged;
			}
		}
		
		private void ContextMenu_IsVisibleChanged( object a_sender, DependencyPropertyChangedEventArgs a_args )
		{
			var contextMenu = a_sender as ContextMenu;
			
			// When the menu is hosted in a Popup, that popup's animation is turned off on every
			// visibility change.
			Popup popup = contextMenu?.Parent as Popup;
			if ( popup != null )
			{
				popup.PopupAnimation = PopupAnimation.None;
			}
			
			// Becoming visible only adjusts the popup. On hiding, the handler detaches, clears the
			// tracking field only if this is the tracked menu, and reports the close.
			if ( (bool)a_args.NewValue == false )
			{
				if ( contextMenu != null )
				{
					contextMenu.IsVisibleChanged -= ContextMenu_IsVisibleChanged;
					if ( contextMenu == this.m_trackedContextMenu )
					{
						this.m_trackedContextMenu = null;
					}
				}

				this.NotifyPropertyChanged( "EditAreaContextMenuClosed" );
			}
		}

		private void NotifyPropertyChanged( string a_propertyName )
		{
			if ( this.PropertyChanged != null )
			{
				this.PropertyChanged( this, new PropertyChangedEventArgs( a_propertyName ) );
			}
		}
		#endregion

		#endregion

		#region Members
		/// <summary>
		/// Ensures Loaded and Unloaded are attached only once, even if the template is applied
		/// several times.
		/// </summary>
		private bool m_isLoadedEventSubscribed = false;
		/// <summary>
		/// True while OnItemContainerGeneratorStatusChanged is attached to the generator; it is set
		/// in OnDropDownOpened and cleared by the handler or on unload.
		/// </summary>
		private bool m_isStatusChangedSubscribed = false;
		#endregion
	}
	
	/// <summary>
	/// Automation peer that reports the SearchBox as a keyboard-focusable ComboBox, with localized
	/// fallbacks for its name and help text.
	/// </summary>
	public class SearchBoxAutomationPeer : ComboBoxAutomationPeer
	{
		public SearchBoxAutomationPeer(SearchBox owner) : base(owner)
		{
		}
		
		private SearchBox SearchBoxOwner => (SearchBox)this.Owner;
		
		protected override string GetClassNameCore()
		{
			return "SearchBox";
		}
		
		/// <summary>
		/// A name set on the control, such as through AutomationProperties, takes precedence; the
		/// resource text is used only when the base returns null or empty.
		/// </summary>
		protected override string GetNameCore()
		{
			var name = base.GetNameCore();
			if (string.IsNullOrEmpty(name))
			{
				name = Resource.ScreenReader_SearchBox;
			}
			return name;
		}
		
		protected override string GetHelpTextCore()
		{
			var helpText = base.GetHelpTextCore();
			if (string.IsNullOrEmpty(helpText))
			{
				helpText = Resource.ScreenReader_SearchBoxHelp;
			}
			return helpText;
		}
		
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.ComboBox;
		}
		
		protected override bool IsKeyboardFocusableCore()
		{
			return true;
		}
		
		/// <summary>
		/// Starts from the base children, or an empty list if there are none, and puts the edit
		/// area's peer first unless it is already present. Without an applied template or an
		/// "EditArea" TextBox, the base children are returned unchanged.
		/// </summary>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			var children = base.GetChildrenCore() ?? new List<AutomationPeer>();
			
			TextBox editBox = SearchBoxOwner.Template?.FindName("EditArea", SearchBoxOwner) as TextBox;
			if (editBox != null)
			{
				var editAreaPeer = UIElementAutomationPeer.FromElement(editBox) ?? 
								   UIElementAutomationPeer.CreatePeerForElement(editBox);
				if (editAreaPeer != null && !children.Contains(editAreaPeer))
				{
					children.Insert(0, editAreaPeer);
				}
			}
			
			return children;
		}
	}

	/// <exclude></exclude>
	public class SelectableTextBlock : TextBlock
	{
		#region ctor

		/// <summary>
		/// Makes the text block focusable, registers TextEditorWrapper command handlers for this
		/// type and removes the dashed focus visual.
		/// </summary>
		static SelectableTextBlock()
		{
			FocusableProperty.OverrideMetadata( typeof(SelectableTextBlock), new FrameworkPropertyMetadata( true ) );
			TextEditorWrapper.RegisterCommandHandlers( typeof(SelectableTextBlock), false, true, true );

			FocusVisualStyleProperty.OverrideMetadata( typeof(SelectableTextBlock), new FrameworkPropertyMetadata( null ) );
		}

		public SelectableTextBlock()
		{
			// The editor attached to this instance supplies the selection that OnPreviewKeyDown
			// reads.
			m_editor = TextEditorWrapper.CreateFor( this );

			// The instance has no context menu, and OnContextMenuOpening is overridden with an
			// empty body.
			this.ContextMenu = null;
			this.Unloaded += OnUnloaded;
		}

		private void OnUnloaded( object sender, RoutedEventArgs e )
		{
		}

		#endregion

		#region protected

		protected override void OnContextMenuOpening( ContextMenuEventArgs a_e )
		{
		}

		protected override void OnPreviewKeyDown( KeyEventArgs a_e )
		{
			// On every key press, the current selection and the key event go to
			// RichTextBoxClipboardBehavior before base handling; if there is no editor or no
			// selection, that step is skipped.
			System.Windows.Documents.TextSelection selection = m_editor?.GetSelection();
			if ( selection != null )
			{
				RichTextBoxClipboardBehavior.CopySelectionToClipBoard( selection, true, a_e );
			}

			base.OnPreviewKeyDown( a_e );
		}

		#endregion

		#region private

		private TextEditorWrapper m_editor;

		#endregion
	}
}
