using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// The class <c>XExpander</c> represents an extended <c>Expander</c> with additional properties like <c>Icon</c> or <c>CornerRadius</c>.
	/// </summary>
	[Description("The class XExpander represents an extended Expander with additional properties like Icon or CornerRadius.")]
	[Category("CALBEREL Additional")]
	[StyleTypedProperty(Property = "ExpanderToggleButtonStyle", StyleTargetType = typeof(ToggleButton))]
	public sealed class XExpander : Expander
	{
		public static readonly DependencyProperty CornerRadiusProperty;
		public static readonly DependencyProperty HighlightCornerRadiusProperty;
		public static readonly DependencyProperty HighlightBorderThicknessProperty;
		public static readonly DependencyProperty HighlightBorderBrushProperty;
		public static readonly DependencyProperty FocusColorProperty;
		public static readonly DependencyProperty IconProperty;
		public static readonly DependencyProperty ExpanderToggleButtonStyleProperty;
		public static readonly DependencyProperty HeaderMarginProperty;
		
		// Enhanced Screenreader Mode tracking
		private bool m_enhancedAccessibility = false;
		private DependencyPropertyDescriptor m_headerPropertyDescriptor;

		/// <summary>
		/// Initialize the expander.
		/// </summary>
		
		static XExpander()
		{
			CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XExpander), (PropertyMetadata)new PropertyMetadata((object)new CornerRadius(0.0)));
			HighlightCornerRadiusProperty = DependencyProperty.Register("HighlightCornerRadius", typeof(CornerRadius), typeof(XExpander), (PropertyMetadata)new PropertyMetadata((object)new CornerRadius(0.0)));
			HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness", typeof(Thickness), typeof(XExpander), (PropertyMetadata)new PropertyMetadata((object)new Thickness(0.0)));
			HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush", typeof(Brush), typeof(XExpander), (PropertyMetadata)null);
			FocusColorProperty = DependencyProperty.Register("FocusColor", typeof(Brush), typeof(XExpander), (PropertyMetadata)null);
			IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(XExpander), (PropertyMetadata)null);
			
			ExpanderToggleButtonStyleProperty = DependencyProperty.Register("ExpanderToggleButtonStyle", typeof(Style), typeof(XExpander), (PropertyMetadata)new FrameworkPropertyMetadata((object)null));
			
			HeaderMarginProperty = DependencyProperty.Register(
				"HeaderMargin", 
				typeof(Thickness), 
				typeof(XExpander), 
				new FrameworkPropertyMetadata(new Thickness(10, 0, 0, 0)));

			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(XExpander), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(XExpander)));
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		public XExpander()
		{
			// The accessibility mode is read once per instance. A change made after construction
			// does not affect existing expanders.
			m_enhancedAccessibility = CALBEREL.XPhone.Classes.AccessibilityHelper.IsEnhancedAccessibilityActivated();
			
			Loaded += new RoutedEventHandler(XExpander_Loaded);
			Unloaded += new RoutedEventHandler(XExpander_Unloaded);
			Expanded += new RoutedEventHandler(XExpander_Expanded);
			Collapsed += new RoutedEventHandler(XExpander_Collapsed);
			KeyDown += new KeyEventHandler(XExpander_KeyDown);
			PreviewKeyUp += new KeyEventHandler(XExpander_PreviewKeyUp);
			GotFocus += new RoutedEventHandler(XExpander_GotFocus);
			LostFocus += new RoutedEventHandler(XExpander_LostFocus);
			
			// A DependencyPropertyDescriptor subscription holds a strong reference to this
			// control. It is released in the Unloaded handler.
			m_headerPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(HeaderProperty, typeof(XExpander));
			m_headerPropertyDescriptor?.AddValueChanged(this, OnHeaderChanged);
		}

		/// <summary>
		/// Releases the header descriptor subscription on unload. It is subscribed again in the
		/// Loaded handler, so a control that is unloaded and loaded again keeps tracking header
		/// changes. The control's own event handlers stay attached.
		/// </summary>
		private void XExpander_Unloaded(object sender, RoutedEventArgs e)
		{
			if (m_headerPropertyDescriptor != null)
			{
				m_headerPropertyDescriptor.RemoveValueChanged(this, OnHeaderChanged);
				m_headerPropertyDescriptor = null;
			}
		}

		private void XExpander_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// Update accessibility properties via helpers only
				SetStaticAccessibilityProperties();
				SetupToggleButtonAccessibility();
			}
			catch (Exception ex)
			{
			}
		}

		private void XExpander_LostFocus(object sender, RoutedEventArgs e)
		{
		}


		private void XExpander_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				Key key = ((e.Key == Key.System) ? e.SystemKey : e.Key);
				// Shift+F10 and F4 are checked on key up, as well as on key down for F4.
				// e.SystemKey is used when e.Key is System, for the case where the key is reported
				// as a system key.
				if (key == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
				{
					if (TryOpenActionsControlMenu())
					{
						e.Handled = true;
						return;
					}
				}
				// F4 is also handled in KeyDown, so one press can try to open the menu twice: once
				// on key down and once on key up.
				if (key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
				{
					if (TryOpenActionsControlMenu())
					{
						e.Handled = true;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void OnHeaderChanged(object sender, EventArgs e)
		{
			try
			{
				// Update accessibility properties via helpers only
				SetStaticAccessibilityProperties();
				
				// Update automation peer
				if (UIElementAutomationPeer.FromElement(this) is XExpanderAutomationPeer peer)
				{
					peer.NotifyHeaderChanged();
				}
			}
			catch (Exception ex)
			{
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the CornerRadius.
		/// </summary>
		[Description("Gets or sets the CornerRadius.")]
		[Category("CALBEREL Additional")]
		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius)GetValue(CornerRadiusProperty);
			}
			set
			{
				SetValue(CornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the HightligtCornerRadius.
		/// </summary>
		[Description("Gets or sets the HightligtCornerRadius.")]
		[Category("CALBEREL Additional")]
		public CornerRadius HighlightCornerRadius
		{
			get
			{
				return (CornerRadius)GetValue(HighlightCornerRadiusProperty);
			}
			set
			{
				SetValue(HighlightCornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the HighlightBorderThickness.
		/// </summary>
		[Description(" Gets or sets the HighlightBorderThickness.")]
		[Category("CALBEREL Additional")]
		public Thickness HighlightBorderThickness
		{
			get
			{
				return (Thickness)GetValue(HighlightBorderThicknessProperty);
			}
			set
			{
				SetValue(HighlightBorderThicknessProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the HighlightBorderBrushProperty.
		/// </summary>
		[Description("Gets or sets the HighlightBorderBrushProperty.")]
		[Category("CALBEREL Additional")]
		public Brush HighlightBorderBrush
		{
			get
			{
				return (Brush)GetValue(HighlightBorderBrushProperty);
			}
			set
			{
				SetValue(HighlightBorderBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the color of the focus border.
		/// </summary>
		[Description("Gets or sets the color of the focus border.")]
		[Category("CALBEREL Additional")]
		public Brush FocusColor
		{
			get
			{
				return (Brush)GetValue(FocusColorProperty);
			}
			set
			{
				SetValue(FocusColorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the IconProperty.
		/// </summary>
		[Description("Gets or sets the IconProperty.")]
		[Category("CALBEREL Additional")]
		public object Icon
		{
			get
			{
				return GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the a style for the expander toggle button.
		/// </summary>
		[Description("Gets or sets the a style for the expander toggle button.")]
		[Category("CALBEREL Additional")]
		public Style ExpanderToggleButtonStyle
		{
			get
			{
				return (Style)GetValue(ExpanderToggleButtonStyleProperty);
			}
			set
			{
				SetValue(ExpanderToggleButtonStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a header margin.
		/// </summary>
		[Description("Gets or sets a header margin.")]
		[Category("CALBEREL Additional")]
		public Thickness HeaderMargin
		{
			get
			{
				return (Thickness)GetValue(HeaderMarginProperty);
			}
			set
			{
				SetValue(HeaderMarginProperty, value);
			}
		}

		#endregion

		private void XExpander_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (m_headerPropertyDescriptor == null)
				{
					m_headerPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(HeaderProperty, typeof(XExpander));
					m_headerPropertyDescriptor?.AddValueChanged(this, OnHeaderChanged);
				}
				
				// Calculate initial header text for all accessibility modes
				UpdateAccessibilityProperties();
				
				// Setup ToggleButton accessibility after template is applied
				SetupToggleButtonAccessibility();
				
				// Special enhanced accessibility mode
				SetStaticAccessibilityProperties();
				if (m_enhancedAccessibility)
				{
					if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
					{
						FocusVisualStyle = style;
					}
				}
				ApplyAccessibilityFocusBorders(this);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Setup accessibility for the internal ToggleButton template
		/// </summary>
		private void SetupToggleButtonAccessibility()
		{
			try
			{
				// Force template to apply so we can find the ToggleButton
				ApplyTemplate();
				
				// Only an XToggleButton named "ExpanderButton" in the template is given these
				// properties. Any other button type is skipped.
				if (GetTemplateChild("ExpanderButton") is XToggleButton toggleButton)
				{
					// Ensure template is applied
					toggleButton.ApplyTemplate();
					
					// Get the header text for the ToggleButton
					string headerText = GetHeaderText();
					
					string expandedState = IsExpanded ? 
						Resource.ScreenReader_XExpanderExpanded_Short : 
						Resource.ScreenReader_XExpanderCollapsed_Short;
					
					// Set accessibility for the ToggleButton
					AutomationProperties.SetName(toggleButton, headerText);
					AutomationProperties.SetHelpText(toggleButton, string.Format(Resource.ScreenReader_XExpanderHelp, headerText, expandedState));
					AutomationProperties.SetItemType(toggleButton, "GroupHeaderButton");
					AutomationProperties.SetLiveSetting(toggleButton, AutomationLiveSetting.Polite);
					
					// Try to find and set accessibility for internal ContentPresenter if available
					if (toggleButton.Template?.FindName("ContentPresenter", toggleButton) is FrameworkElement contentPresenter)
					{
						AutomationProperties.SetName(contentPresenter, headerText);
					}
					else
					{
						// Alternative: find any ContentPresenter in the template
						var contentPresenterChild = FindVisualChild<ContentPresenter>(toggleButton);
						if (contentPresenterChild != null)
						{
							AutomationProperties.SetName(contentPresenterChild, headerText);
						}
					}
					
					// Force update of ToggleButton's automation properties
					var toggleButtonPeer = UIElementAutomationPeer.CreatePeerForElement(toggleButton);
					if (toggleButtonPeer != null)
					{
						// Trigger property changed to refresh ToggleButton's name
						toggleButtonPeer.RaisePropertyChangedEvent(AutomationElementIdentifiers.NameProperty, string.Empty, headerText);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Depth-first search that returns the first match, checking each child before that child's
		/// descendants. It returns null when nothing matches.
		/// </summary>
		private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				
				if (child is T)
				{
					return (T)child;
				}
				
				T childOfChild = FindVisualChild<T>(child);
				if (childOfChild != null)
				{
					return childOfChild;
				}
			}
			return null;
		}

		/// <summary>
		/// Turns a group key into a spoken name. The order is: a federation request group, then a
		/// Features value read by reflection, then DisplayName, then Name, then a non-default
		/// ToString. It returns null when nothing fits or a lookup throws, and callers then try
		/// their next source.
		/// </summary>
		private static string GetLocalizedGroupName(object groupObject)
		{
			if (groupObject == null)
			{
				return null;
			}
			
			try
			{
				// Federation request groups map to their localized names
				if (groupObject is CALBEREL.XPhone.Model.XPFederationGroup xpGroup)
				{
					// Every federation group value other than UnProcessed is announced as
					// Processed.
					if (xpGroup == CALBEREL.XPhone.Model.XPFederationGroup.Unprocessed)
					{
						return CALBEREL.XPhone.Properties.Resource.FederationContactRequestsGroup_UnProcessed;
					}
					else
					{
						return CALBEREL.XPhone.Properties.Resource.FederationContactRequestsGroup_Processed;
					}
				}
				
				// For other types, use reflection
				Type groupType = groupObject.GetType();
				
				// Try to find a Features property (for other types)
				PropertyInfo featuresProperty = groupType.GetProperty("Features");
				if (featuresProperty != null)
				{
					var features = featuresProperty.GetValue(groupObject);
					if (features != null)
					{
						string featuresStr = features.ToString();
						
						// Features is compared as text. Any value containing "Favourite", with
						// British spelling, maps to Favorites. This check runs before the
						// "Default" check, so a value containing both words counts as Favorites.
						if (featuresStr == "IsFavourites" || featuresStr.Contains("Favourite"))
						{
							return CALBEREL.XPhone.Properties.Resource.Principal_Favorites;
						}
						
						if (featuresStr == "IsDefault" || featuresStr.Contains("Default"))
						{
							return CALBEREL.XPhone.Properties.Resource.Principal_OtherContacts;
						}
					}
				}
				
				// Fallback: try DisplayName or Name
				PropertyInfo displayNameProperty = groupType.GetProperty("DisplayName");
				if (displayNameProperty != null)
				{
					string displayName = displayNameProperty.GetValue(groupObject) as string;
					if (!string.IsNullOrWhiteSpace(displayName))
					{
						return displayName;
					}
				}
				
				PropertyInfo nameProperty = groupType.GetProperty("Name");
				if (nameProperty != null)
				{
					string name = nameProperty.GetValue(groupObject) as string;
					if (!string.IsNullOrWhiteSpace(name))
					{
						return name;
					}
				}
				
				// Last resort: try ToString() but avoid default object ToString
				string toStringResult = groupObject.ToString();
				// Same check as in GetHeaderText: a ToString equal to the type's full name is the
				// inherited default and is not used as a name.
				if (!string.IsNullOrWhiteSpace(toStringResult) && toStringResult != groupType.FullName)
				{
					return toStringResult;
				}
			}
			catch
			{
				// Ignore exceptions
			}
			
			// No valid group information found
			return null;
		}

		private void XExpander_Expanded(object sender, RoutedEventArgs e)
		{
			try
			{
				SetStaticAccessibilityProperties();
			}
			catch (Exception ex)
			{
			}
		}

		private void XExpander_Collapsed(object sender, RoutedEventArgs e)
		{
			try
			{
				SetStaticAccessibilityProperties();
			}
			catch (Exception ex)
			{
			}
		}

		private void XExpander_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Handle navigation keys
				switch (e.Key)
				{
					case Key.Return:
					case Key.Space:
						// Toggle expander when Enter or Space is pressed
						if (IsKeyboardFocused)
						{
							IsExpanded = !IsExpanded;
							e.Handled = true;
						}
						break;
						
					case Key.F4:
						// F4 opens actions menu
						if (Keyboard.Modifiers == ModifierKeys.None)
						{
							e.Handled = true;
							TryOpenActionsControlMenu();
						}
						break;
						
					// Left collapses an expanded section. When the section is already collapsed,
					// Left moves to the action menu instead. Right works the same way in the
					// opposite direction. Both keys act only when pressed on the expander itself or its
					// header button, and are then marked handled.
					case Key.Left:
						if (e.OriginalSource != this && e.OriginalSource != GetTemplateChild("ExpanderButton"))
						{
							break;
						}
						if (IsExpanded)
						{
							// Collapse
							IsExpanded = false;
							e.Handled = true;
						}
						else
						{
							// Already collapsed, focus CommandsMenu
							e.Handled = true;
							TryFocusActionsControl();
						}
						break;
						
					case Key.Right:
						if (e.OriginalSource != this && e.OriginalSource != GetTemplateChild("ExpanderButton"))
						{
							break;
						}
						if (!IsExpanded)
						{
							// Expand
							IsExpanded = true;
							e.Handled = true;
						}
						else
						{
							// Already expanded, focus CommandsMenu
							e.Handled = true;
							TryFocusActionsControl();
						}
						break;
				}
			}
			catch (Exception ex)
			{
			}
		}
		
		private bool TryFocusActionsControl()
		{
			try
			{
				// Find CommandsMenu in this expander
				var commandsMenu = FindVisualChild<CommandsMenu>(this);
				if (commandsMenu == null) return false;
				
				// Force visibility if collapsed
				if (commandsMenu.Visibility != Visibility.Visible)
				{
					commandsMenu.Visibility = Visibility.Visible;
					commandsMenu.UpdateLayout();
				}
				
				// Check if it has items
				if (commandsMenu.HasItems)
				{
					return FocusFirstMenuItem(commandsMenu);
				}
				else
				{
					// Wait for items to load
					Dispatcher.BeginInvoke(new Action(() =>
					{
						try
						{
							if (commandsMenu.HasItems)
							{
								FocusFirstMenuItem(commandsMenu);
							}
						}
						catch {}
					}), System.Windows.Threading.DispatcherPriority.Background);
					return true;
				}
			}
			catch (Exception ex)
			{
			}
			return false;
		}

		private bool FocusFirstMenuItem(CommandsMenu commandsMenu)
		{
			try
			{
				commandsMenu.ApplyTemplate();
				commandsMenu.UpdateLayout();
				
				// Save ExpanderButton reference for restore
				var expanderButton = GetTemplateChild("ExpanderButton") as UIElement;
				
				// Make CommandsMenu an isolated FocusScope to force focus inside it
				FocusManager.SetIsFocusScope(commandsMenu, true);
				
				// Wait for items to render before focusing
				Dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						// Disable ExpanderButton focus before focusing child
						if (expanderButton != null)
						{
							// The expander button is made unfocusable for a moment so focus does
							// not jump back to it. Every branch below, including the catch, has to
							// set it back to focusable; otherwise the header can no longer be
							// reached with the keyboard.
							expanderButton.SetCurrentValue(UIElement.FocusableProperty, false);
						}
						
						// Find all visible and enabled MenuItems
						var menuItems = FindVisualChildren<MenuItem>(commandsMenu)
							.Where(m => m.IsVisible && m.IsEnabled)
							.ToList();

						if (menuItems.Count > 0)
						{
							var firstItem = menuItems[0];
							// Find ButtonBase inside for better focus
							var button = FindVisualChild<ButtonBase>(firstItem);
							if (button != null)
							{
								// Enable focus
								button.SetCurrentValue(UIElement.FocusableProperty, true);
								
								// Apply enhanced focus border if in enhanced accessibility mode
								if (m_enhancedAccessibility)
								{
									if (button is FrameworkElement f)
									{
										if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
										{
											f.FocusVisualStyle = style;
										}
									}
								}
								
								// Focus the first button
								Keyboard.Focus(button);
								
								// Re-enable ExpanderButton focus after focusing child
								Dispatcher.BeginInvoke(new Action(() =>
								{
									if (expanderButton != null)
									{
										expanderButton.SetCurrentValue(UIElement.FocusableProperty, true);
									}
								}), System.Windows.Threading.DispatcherPriority.Background);
							}
							else
							{
								// Fallback: focus MenuItem itself
								firstItem.SetCurrentValue(UIElement.FocusableProperty, true);
								
								// Apply enhanced focus border if in enhanced accessibility mode
								if (m_enhancedAccessibility)
								{
									if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
									{
										firstItem.FocusVisualStyle = style;
									}
								}
								
								Keyboard.Focus(firstItem);
								
								// Re-enable ExpanderButton focus after focusing child
								Dispatcher.BeginInvoke(new Action(() =>
								{
									if (expanderButton != null)
									{
										expanderButton.SetCurrentValue(UIElement.FocusableProperty, true);
									}
								}), System.Windows.Threading.DispatcherPriority.Background);
							}
						}
						else
						{
							// No menu items found, re-enable ExpanderButton immediately
							if (expanderButton != null)
							{
								expanderButton.SetCurrentValue(UIElement.FocusableProperty, true);
							}
						}
					}
					catch (Exception ex)
					{
						// Always re-enable ExpanderButton even if exception occurs
						if (expanderButton != null)
						{
							expanderButton.SetCurrentValue(UIElement.FocusableProperty, true);
						}
					}
				}), System.Windows.Threading.DispatcherPriority.Loaded);
				
				return true;
			}
			catch (Exception ex)
			{
			}
			return false;
		}

		/// <summary>
		/// Lazy depth-first search. The tree is walked only while the result is enumerated, so
		/// callers use ToList to take a snapshot before changing focus.
		/// </summary>
		private IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null) yield break;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (child is T t)
				{
					yield return t;
				}

				foreach (T childOfChild in FindVisualChildren<T>(child))
				{
					yield return childOfChild;
				}
			}
		}

		/// <summary>
		/// Returns false when this expander has no CommandsMenu or the menu has no items. Only then
		/// do the key handlers leave the key unhandled.
		/// </summary>
		private bool TryOpenActionsControlMenu()
		{
			try
			{
				// Find CommandsMenu in this expander
				var commandsMenu = FindVisualChild<CommandsMenu>(this);
				if (commandsMenu == null) return false;

				// Force visibility if collapsed
				if (commandsMenu.Visibility != Visibility.Visible)
				{
					commandsMenu.Visibility = Visibility.Visible;
					commandsMenu.UpdateLayout();
				}

				// Check if it has items
				if (commandsMenu.HasItems)
				{
					return ProcessActionsControlMenu(commandsMenu);
				}
			}
			catch (Exception ex)
			{
			}
			return false;
		}

		/// <summary>
		/// Opens the first menu item that has a submenu, either through its ToggleButton or by
		/// setting IsSubmenuOpen. It returns true once an item is handled, even though opening and
		/// focusing happen later on the dispatcher.
		/// </summary>
		private bool ProcessActionsControlMenu(CommandsMenu commandsMenu)
		{
			try
			{
				commandsMenu.ApplyTemplate();
				commandsMenu.UpdateLayout();
				var menuItems = FindVisualChildren<MenuItem>(commandsMenu).Where((MenuItem m) => m.IsVisible && m.IsEnabled).ToList();
				foreach (MenuItem item in menuItems)
				{
					bool hasSubMenu = item.HasItems;
					var dataContext = item.DataContext;
					if (dataContext != null)
					{
						Type dcType = dataContext.GetType();
						var isDropDownProp = dcType.GetProperty("IsDropDown");
						// The view model is read by reflection, so a renamed IsDropDown or
						// CommandToolbar property quietly stops items from being treated as
						// dropdowns. A missing or null value counts as false.
						if (isDropDownProp != null && (isDropDownProp.GetValue(dataContext) as bool?).GetValueOrDefault())
						{
							hasSubMenu = true;
						}
						var commandToolbarProp = dcType.GetProperty("CommandToolbar");
						if (commandToolbarProp != null && commandToolbarProp.GetValue(dataContext) != null)
						{
							hasSubMenu = true;
						}
					}
					if (!hasSubMenu)
					{
						continue;
					}
					ToggleButton toggleButton = FindVisualChild<ToggleButton>(item);
					if (toggleButton != null)
					{
						toggleButton.SetCurrentValue(UIElement.FocusableProperty, true);
						item.SetCurrentValue(UIElement.FocusableProperty, true);
						
						// Apply enhanced focus border if in enhanced accessibility mode
						if (m_enhancedAccessibility)
						{
							if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
							{
								toggleButton.FocusVisualStyle = style;
							}
						}
						
						toggleButton.Focus();
						if (dataContext != null)
						{
							Type dcType2 = dataContext.GetType();
							PropertyInfo toolbarProp = dcType2.GetProperty("CommandToolbar");
							if (toolbarProp != null)
							{
								object toolbar = toolbarProp.GetValue(dataContext);
								if (toolbar != null)
								{
									PropertyInfo collProp = toolbar.GetType().GetProperty("Collection");
									// Execute is invoked only when the toolbar's Collection
									// property exists and is empty or not an ICollection, which
									// lets the command fill the dropdown before it opens. It is
									// called with a single null argument. When the Collection
									// property does not exist, Execute is not called.
									if (collProp != null && (!(collProp.GetValue(toolbar) is ICollection coll) || coll.Count == 0))
									{
										MethodInfo executeMethod = dcType2.GetMethod("Execute");
										executeMethod?.Invoke(dataContext, new object[1]);
									}
								}
							}
						}
						// Checking the toggle is queued at Background priority so it runs after
						// the focus change and any Execute call have been processed.
						Dispatcher.BeginInvoke(new Action(delegate
						{
							toggleButton.IsChecked = true;
						}), System.Windows.Threading.DispatcherPriority.Background);
					}
					else
					{
						ButtonBase button = FindVisualChild<ButtonBase>(item);
						if (button != null)
						{
							button.SetCurrentValue(UIElement.FocusableProperty, true);
							
							// Apply enhanced focus border if in enhanced accessibility mode
							if (m_enhancedAccessibility)
							{
								if (button is FrameworkElement f)
								{
									if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
									{
										f.FocusVisualStyle = style;
									}
								}
							}
							
							button.Focus();
						}
						else
						{
							item.SetCurrentValue(UIElement.FocusableProperty, true);
							
							// Apply enhanced focus border if in enhanced accessibility mode
							if (m_enhancedAccessibility)
							{
								if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style style)
								{
									item.FocusVisualStyle = style;
								}
							}
							
							item.Focus();
						}
						item.IsSubmenuOpen = true;
					}
					// Only the first visible, enabled item that has a submenu is acted on. When
					// none has one, the code falls back to focusing the first item.
					return true;
				}
				return FocusFirstMenuItem(commandsMenu);
			}
			catch (Exception ex)
			{
			}
			return false;
		}


		#region Get Header Text

		/// <summary>
		/// Get header text from various sources
		/// </summary>
		internal string GetHeaderText()
		{
			try
			{
				// Ensure template is applied
				ApplyTemplate();
				
				// Try to get from Group data first (most specific)
				if (DataContext is CollectionViewGroup group && group.Items.Count > 0)
				{
					var firstItem = group.Items[0];
					var item1Property = firstItem?.GetType().GetProperty("Item1");
					if (item1Property != null)
					{
						var groupValue = item1Property.GetValue(firstItem);
						string groupNameStr = GetLocalizedGroupName(groupValue);
						if (!string.IsNullOrWhiteSpace(groupNameStr))
						{
							return groupNameStr;
						}
					}
				}
				
				// Try to extract text directly from the ExpanderButton content
				if (GetTemplateChild("ExpanderButton") is FrameworkElement expanderButton)
				{
					expanderButton.ApplyTemplate();
					var buttonShadowText = FindVisualChild<ShadowText>(expanderButton);
					if (buttonShadowText != null && !string.IsNullOrWhiteSpace(buttonShadowText.Text))
					{
						return buttonShadowText.Text;
					}
					
					var buttonTextBlock = FindVisualChild<TextBlock>(expanderButton);
					if (buttonTextBlock != null && !string.IsNullOrWhiteSpace(buttonTextBlock.Text))
					{
						return buttonTextBlock.Text;
					}
				}
				
				// Check Tag property
				if (Tag != null)
				{
					string tagName = GetLocalizedGroupName(Tag);
					if (!string.IsNullOrWhiteSpace(tagName))
					{
						return tagName;
					}
				}

				// Check Header property - simple string
				if (Header is string headerStr && !string.IsNullOrWhiteSpace(headerStr))
				{
					return headerStr;
				}
				
				// Check Header property - TextBlock
				if (Header is TextBlock textBlock && !string.IsNullOrWhiteSpace(textBlock.Text))
				{
					return textBlock.Text;
				}
				
				// Check Header property - ShadowText
				if (Header is ShadowText shadowText && !string.IsNullOrWhiteSpace(shadowText.Text))
				{
					return shadowText.Text;
				}
				
				// Check Header property - ContentPresenter
				if (Header is ContentPresenter contentPresenter && contentPresenter.Content != null)
				{
					if (contentPresenter.Content is string contentStr)
					{
						return contentStr;
					}
					if (contentPresenter.Content is TextBlock contentTextBlock)
					{
						return contentTextBlock.Text;
					}
				}

				// Try to extract from Grid header
				if (Header is Grid grid)
				{
					foreach (var child in grid.Children)
					{
						if (child is ShadowText shadowText2 && !string.IsNullOrWhiteSpace(shadowText2.Text))
						{
							return shadowText2.Text;
						}
						if (child is TextBlock textBlock2 && !string.IsNullOrWhiteSpace(textBlock2.Text))
						{
							return textBlock2.Text;
						}
						if (child is Label labelChild)
						{
							var labelText = labelChild.Content as string;
							if (labelText != null)
							{
								return labelText;
							}
						}
					}
				}

				// Try to extract from Panel header
				if (Header is Panel panel)
				{
					foreach (UIElement child in panel.Children)
					{
						if (child is ShadowText shadowText3 && !string.IsNullOrWhiteSpace(shadowText3.Text))
						{
							return shadowText3.Text;
						}
						if (child is TextBlock textBlock3 && !string.IsNullOrWhiteSpace(textBlock3.Text))
						{
							return textBlock3.Text;
						}
					}
				}

				// Last resort: use AutomationProperties name or FrameworkElement name
				if (Header is FrameworkElement frameworkElementHeader)
				{
					string autoName = AutomationProperties.GetName(frameworkElementHeader);
					if (!string.IsNullOrWhiteSpace(autoName))
					{
						return autoName;
					}
					if (!string.IsNullOrWhiteSpace(frameworkElementHeader.Name))
					{
						return frameworkElementHeader.Name;
					}
				}

				// Try ToString() on the header but avoid default object ToString
				if (Header != null)
				{
					string headerToString = Header.ToString();
					// A ToString that returns the full type name is the inherited default, so it
					// carries no header text and is skipped.
					if (!string.IsNullOrWhiteSpace(headerToString) && headerToString != Header.GetType().FullName)
					{
						return headerToString;
					}
				}

				// Every source gave nothing usable, so the localized default header is returned.
				// The same default is returned when any lookup throws, so this method never
				// returns null.
				return Resource.ScreenReader_XExpanderDefaultHeader;
			}
			catch (Exception ex)
			{
				return Resource.ScreenReader_XExpanderDefaultHeader;
			}
		}

		#endregion

		#region Update Accessibility Properties

		/// <summary>
		/// Sets the plain header as the name and puts the state into the help text. It runs on load
		/// and on every render size change, so it also runs during resizing. Each call raises a
		/// name change and an expand/collapse change on the peer, and each call also walks the
		/// template through GetHeaderText.
		/// </summary>
		private void UpdateAccessibilityProperties()
		{
			try
			{
				// Get the real header text
				string headerText = GetHeaderText();
				
				// Set the AutomationProperties with proper header
				AutomationProperties.SetName(this, headerText);
				AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Polite);
				
				// Add more context for screen readers with proper expanded state
				string expandedState = IsExpanded ? 
					Resource.ScreenReader_XExpanderExpanded_Short : 
					Resource.ScreenReader_XExpanderCollapsed_Short;
				
				AutomationProperties.SetHelpText(this, string.Format(Resource.ScreenReader_XExpanderHelp, headerText, expandedState));
				
				// Re-setup ToggleButton accessibility with updated header info
				SetupToggleButtonAccessibility();
				
				// Trigger property changed events for screen readers
				if (UIElementAutomationPeer.FromElement(this) is XExpanderAutomationPeer peer)
				{
					peer.NotifyExpandCollapseStateChanged();
					peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.NameProperty, string.Empty, headerText);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Runs on load, focus, expand, collapse and header change. It forces Focusable and
		/// IsTabStop to true on each call, so any value set in XAML or a style is replaced. When
		/// the header text is empty, name, help text and tooltip are left as they were.
		/// </summary>
		private void SetStaticAccessibilityProperties()
		{
			try
			{
				// Get the real header text  
				string headerText = GetHeaderText();
				
				// Force accessibility properties for keyboard navigation
				Focusable = true;
				IsTabStop = true;
				
				// Set comprehensive accessibility info
				if (!string.IsNullOrEmpty(headerText))
				{
					string stateText = IsExpanded ? 
						Resource.ScreenReader_XExpanderExpanded_Short : 
						Resource.ScreenReader_XExpanderCollapsed_Short;
					// The announced name is header, the literal word "Expander", then the short
					// state, e.g. "Favorites Expander expanded". This overwrites the name set by
					// UpdateAccessibilityProperties whenever both run, and it runs on every focus,
					// expand and collapse.
					string name = $"{headerText} Expander {stateText}";
					
					AutomationProperties.SetName(this, name);
					AutomationProperties.SetItemType(this, "ExpandCollapseItem");
					AutomationProperties.SetHelpText(this, Resource.ScreenReader_XExpanderKeyboardHint);
					
					// Set tooltip as backup
					ToolTip = headerText;
					// The header text is stored as the accelerator key as well as the name, so
					// screen readers that read accelerator keys will speak the header a second
					// time.
					SetValue(AutomationProperties.AcceleratorKeyProperty, headerText);
				}
			}
			catch (Exception ex)
			{
			}
		}

		#endregion

		#region Automation Peer

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new XExpanderAutomationPeer(this);
		}

		/// <summary>
		/// Layout is the only point where a header built from the template becomes readable, so
		/// accessibility data is recalculated on every resize. Anything added to
		/// UpdateAccessibilityProperties runs once per size change.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			
			try
			{
				// Header may change later; refresh accessibility properties after layout
				UpdateAccessibilityProperties();
			}
			catch (Exception ex)
			{
			}
		}

		#endregion
		
		/// <summary>
		/// Apply enhanced accessibility focus borders recursively to all focusable child elements
		/// </summary>
		private void ApplyAccessibilityFocusBorders(DependencyObject parent)
		{
			try
			{
				// Do nothing when enhanced accessibility is disabled → WPF default behavior
				if (!m_enhancedAccessibility)
				{
					return;
				}

				// Retrieve the enhanced accessibility focus visual resource
				if (!(FindResource("EnhancedAccessibilityFocusVisual") is Style accessibilityFocusVisual))
				{
					// Resource not found → abort to avoid unintended changes
					return;
				}

				int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

				for (int i = 0; i < childrenCount; i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(parent, i);

					if (child is FrameworkElement element && element.Focusable)
					{
						_ = element.FocusVisualStyle;

						if (m_enhancedAccessibility)
						{
							element.FocusVisualStyle = accessibilityFocusVisual;
						}
					}

					// Traverse through the visual tree recursively
					ApplyAccessibilityFocusBorders(child);
				}
			}
			catch (Exception ex)
			{
				// Swallow exception silently to prevent UI crash while traversing the visual tree
			}
		}
	}
}
