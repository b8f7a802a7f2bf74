/*
 * A WPF ComboBox that lists consolidated telephony devices, reports the chosen one through the
 * MvvmLight Messenger, and adds keyboard and screen-reader handling to its dropdown. A selection
 * change passes through DeviceSelector_SelectionChanged, which ignores repeats by comparing
 * against m_activeDevice and then sends the device with the SetActiveConsolidateDevice token. A
 * click or Enter/Space on a softphone item that has an audio device instead sends an audio-device
 * message and closes the dropdown, without this class setting SelectedItem. While the dropdown is
 * open, key handling searches the template's "Popup" part and its "DeviceOptionsGrid" (buttons in
 * rows 3 and 5, a grid in row 7) to build a focus order, and it leaves keys to the nested
 * ForwardingSelector when focus is inside it. Screen-reader announcements briefly overwrite the
 * control's automation name, and work that needs generated item containers is queued at Background
 * priority.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// Represents the XPhone telephony device selector.
	/// </summary>
	[Description("XPhone telephony devices control."), Category("CALBEREL Additional")]
	public sealed class DeviceSelector : ComboBox
	{
		#region Private Members
		/// <summary>
		/// Both command fields stay null until their property is first read. The property then
		/// creates a RelayCommand and keeps it, so every later read returns that same instance.
		/// </summary>
		private ICommand m_openDeviceManagerCommand;
		private ICommand m_openAudioDeviceManagerCommand;
		/// <summary>
		/// The device last sent through the Messenger. SelectionChanged compares the new selection
		/// with it by reference to drop repeated events. Unloaded clears it, so after a reload the
		/// next selection is sent even if it is the same object.
		/// </summary>
		private ConsolidatedDevice m_activeDevice = null;
		/// <summary>
		/// Read once in the constructor and readonly, so a later change in what AccessibilityHelper
		/// reports reaches only instances created afterwards.
		/// </summary>
		private readonly bool m_enhancedAccessibility;
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets whether enhanced accessibility is activated.
		/// </summary>
		public bool IsEnhancedAccessibility { get { return m_enhancedAccessibility; } }

		#endregion

		#region Static Constructor

		/// <summary>
		/// Intializes the <see cref="DeviceSelector"/> class.
		/// </summary>
		static DeviceSelector()
		{
			// Makes WPF look up a style keyed by DeviceSelector instead of the ComboBox style. The
			// template in that style has to provide the parts found by name below ("Popup",
			// "DeviceOptionsGrid", "BorderAnrufumleitung", "ForwardingSelector"), or those steps
			// find nothing and skip their work.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DeviceSelector), new FrameworkPropertyMetadata(typeof(DeviceSelector)));
		}

		#endregion

		#region Construction

		/// <summary>
		/// Intializes a new instance of the <see cref="DeviceSelector"/> class.
		/// </summary>
		public DeviceSelector()
		{
			m_enhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
			// Handlers are attached once per instance here rather than in Loaded, so a control
			// that is loaded several times does not get them attached several times.
			PreviewKeyDown += OnPreviewKeyDown;
			SelectionChanged += this.DeviceSelector_SelectionChanged;
			Loaded += DeviceSelector_Loaded;
			Unloaded += DeviceSelector_Unloaded;
			DropDownOpened += DeviceSelector_DropDownOpened;
			DropDownClosed += DeviceSelector_DropDownClosed;
			GotFocus += DeviceSelector_GotFocus;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Gets the open device manager command.
		/// </summary>
		public ICommand OpenDeviceManagerCommand
		{
			get { return m_openDeviceManagerCommand ?? (m_openDeviceManagerCommand = new RelayCommand(OpenDeviceManager)); }
		}

		/// <summary>
		/// Gets the open audio device manager command.
		/// </summary>
		public ICommand OpenAudioDeviceManagerCommand
		{
			get { return m_openAudioDeviceManagerCommand ?? (m_openAudioDeviceManagerCommand = new RelayCommand(OpenAudioDeviceManager)); }
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Gets/Sets the forwarding selector's highlight brush.
		/// </summary>
		public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register("HighlightBrush", typeof(System.Windows.Media.Brush), typeof(DeviceSelector), new PropertyMetadata(Brushes.DimGray));

		/// <summary>
		/// Gets/Sets the forwarding selector's highlight brush.
		/// </summary>
		[Description("Gets/Sets the forwarding selector's highlight brush."), Category("CALBEREL Additional")]
		public Brush HighlightBrush
		{
			// None of the dependency properties in this region registers a change callback, so
			// setting one only changes what bindings read. The brushes default to DimGray, Black,
			// Gray and Aqua; the other properties default to null or false.
			get { return (Brush)GetValue(HighlightBrushProperty); }
			set { SetValue(HighlightBrushProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the forwarding selector's items foreground brush.
		/// </summary>
		public static readonly DependencyProperty ItemForegroundProperty = DependencyProperty.Register("ItemForeground", typeof(System.Windows.Media.Brush), typeof(DeviceSelector), new PropertyMetadata(Brushes.Black));

		/// <summary>
		/// Gets/Sets the forwarding selector's items foreground brush.
		/// </summary>
		[Description("Gets/Sets the forwarding selector's items foreground brush."), Category("CALBEREL Additional")]
		public Brush ItemForeground
		{
			get { return (Brush)GetValue(ItemForegroundProperty); }
			set { SetValue(ItemForegroundProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the forwarding selector's items background brush.
		/// </summary>
		public static readonly DependencyProperty ItemBackgroundProperty = DependencyProperty.Register("ItemBackground", typeof(System.Windows.Media.Brush), typeof(DeviceSelector), new PropertyMetadata(Brushes.Gray));

		/// <summary>
		/// Gets/Sets the forwarding selector's items background brush.
		/// </summary>
		[Description("Gets/Sets the forwarding selector's items background brush."), Category("CALBEREL Additional")]
		public Brush ItemBackground
		{
			get { return (Brush)GetValue(ItemBackgroundProperty); }
			set { SetValue(ItemBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the forwarding selector's items highlight brush.
		/// </summary>
		public static readonly DependencyProperty ItemHighlightBrushProperty = DependencyProperty.Register("ItemHighlightBrush", typeof(System.Windows.Media.Brush), typeof(DeviceSelector), new PropertyMetadata(Brushes.Aqua));

		/// <summary>
		/// Gets/Sets the forwarding selector's items highlight brush.
		/// </summary>
		[Description("Gets/Sets the forwarding selector's items highlight brush."), Category("CALBEREL Additional")]
		public Brush ItemHighlightBrush
		{
			get { return (Brush)GetValue(ItemHighlightBrushProperty); }
			set { SetValue(ItemHighlightBrushProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the telephony component.
		/// </summary>
		public static readonly DependencyProperty ComponentTelephonyProperty = DependencyProperty.Register("ComponentTelephony", typeof(XPComponentTelephony), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the telephony component.
		/// </summary>
		[Description("Gets/Sets the telephony component."), Category("CALBEREL Additional")]
		public XPComponentTelephony ComponentTelephony
		{
			get { return (XPComponentTelephony)this.GetValue(ComponentTelephonyProperty); }
			set { this.SetValue(ComponentTelephonyProperty, value); }
		}

		/// <summary>
		/// Specifies whether the device manager dialog box can be opened.
		/// </summary>
		public static readonly DependencyProperty CanOpenDeviceManagerProperty = DependencyProperty.Register("CanOpenDeviceManager", typeof(bool), typeof(DeviceSelector));

		/// <summary>
		/// Specifies whether the device manager dialog box can be opened.
		/// </summary>
		[Description("Specifies whether the device manager dialog box can be opened."), Category("CALBEREL Additional")]
		public bool CanOpenDeviceManager
		{
			get { return (bool)GetValue(CanOpenDeviceManagerProperty); }
			set { SetValue(CanOpenDeviceManagerProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the forwardings.
		/// </summary>
		public static readonly DependencyProperty ForwardingsProperty = DependencyProperty.Register("Forwardings", typeof(ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>>), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the forwardings.
		/// </summary>
		[Description("Gets/Sets the forwardings."), Category("CALBEREL Additional")]
		public ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>> Forwardings
		{
			get { return (ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>>)GetValue(ForwardingsProperty); }
			set { SetValue(ForwardingsProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the ActiveForwarding.
		/// </summary>
		public static readonly DependencyProperty ActiveForwardingProperty = DependencyProperty.Register("ActiveForwarding", typeof(Tuple<XPForwarding, string>), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the ActiveForwarding.
		/// </summary>
		[Description("Gets/Sets the ActiveForwarding."), Category("CALBEREL Additional")]
		public Tuple<XPForwarding, string> ActiveForwarding
		{
			get { return (Tuple<XPForwarding, string>)GetValue(ActiveForwardingProperty); }
			set { SetValue(ActiveForwardingProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the ConsolidatedDeviceCollection.
		/// </summary>
		public static readonly DependencyProperty ConsolidatedDeviceCollectionProperty = DependencyProperty.Register("ConsolidatedDeviceCollection", typeof(ATReadOnlyObservableCollectionVM<ConsolidatedDevice>), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the ConsolidatedDeviceCollection.
		/// </summary>
		[Description("Gets/Sets the ConsolidatedDeviceCollection."), Category("CALBEREL Additional")]
		public ATReadOnlyObservableCollectionVM<ConsolidatedDevice> ConsolidatedDeviceCollection
		{
			get { return (ATReadOnlyObservableCollectionVM<ConsolidatedDevice>)GetValue(ConsolidatedDeviceCollectionProperty); }
			set { SetValue(ConsolidatedDeviceCollectionProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the CanUseForwarding.
		/// </summary>
		public static readonly DependencyProperty CanUseForwardingProperty = DependencyProperty.Register("CanUseForwarding", typeof(bool), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the CanUseForwarding.
		/// </summary>
		[Description("Gets/Sets the CanUseForwarding."), Category("CALBEREL Additional")]
		public bool CanUseForwarding
		{
			get { return (bool)GetValue(CanUseForwardingProperty); }
			set { SetValue(CanUseForwardingProperty, value); }
		}

		/// <summary>
		/// Gets/Sets the SoftphoneParallelRinging.
		/// </summary>
		public static readonly DependencyProperty SoftphoneParallelRingingProperty = DependencyProperty.Register("SoftphoneParallelRinging", typeof(bool), typeof(DeviceSelector));

		/// <summary>
		/// Gets/Sets the SoftphoneParallelRinging.
		/// </summary>
		[Description("Gets/Sets the SoftphoneParallelRinging."), Category("CALBEREL Additional")]
		public bool SoftphoneParallelRinging
		{
			get { return (bool)GetValue(SoftphoneParallelRingingProperty); }
			set { SetValue(SoftphoneParallelRingingProperty, value); }
		}

		#endregion //Dependency Properties

		#region Event Handling

		#region Enhanced Accessibility

		/// <summary>
		/// Runs on every load, not just the first. It refreshes the automation name so that it
		/// matches a selection made while the control was unloaded. It swaps in the enhanced focus
		/// style only when the setting is on and the resource is found.
		/// </summary>
		private void DeviceSelector_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				UpdateAccessibilityProperties();
				if (m_enhancedAccessibility)
				{
					// TryFindResource returns null when the key is not found, and FocusVisualStyle
					// then keeps its current value.
					var enhancedAccessibilityFocusVisual = TryFindResource("EnhancedAccessibilityFocusVisual") as Style;
					if (enhancedAccessibilityFocusVisual != null)
					{
						FocusVisualStyle = enhancedAccessibilityFocusVisual;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, as in the other accessibility handlers, so a failure in
				// accessibility setup does not propagate out of the Loaded event.
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// The control's own handlers stay attached, so a control that is unloaded and then loaded
		/// again, for example by moving it to another tab, still reacts to keys, selection, dropdown
		/// opening or closing, and focus.
		/// </summary>
		private void DeviceSelector_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				m_activeDevice = null;
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		private void DeviceSelector_DropDownOpened(object sender, EventArgs e)
		{
			try
			{
				AnnounceToScreenReader(Resource.ScreenReader_DeviceSelectorOpened);

				if (m_enhancedAccessibility)
				{
					// Queued rather than run now because the popup's item containers may not exist
					// yet when DropDownOpened fires. At Background priority the dispatcher first
					// finishes pending layout and rendering, and containers that are still missing
					// are skipped.
					Dispatcher.BeginInvoke(new Action(() =>
					{
						ApplyEnhancedFocusVisualToItems();
					}), DispatcherPriority.Background);
				}

				// Queued after the focus-style step at the same priority, so the dispatcher runs
				// it second and the item that receives focus already carries the enhanced focus
				// style.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					SetInitialDropdownFocus();
				}), DispatcherPriority.Background);
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Gives the enhanced focus style to each generated item container and to three option
		/// buttons in the popup: the button in grid row 3, the one in row 5, and
		/// "BorderAnrufumleitung" inside the grid in row 7. Each lookup ends the method at the
		/// first missing piece, so items are styled even when the popup or its grid cannot be
		/// found.
		/// </summary>
		private void ApplyEnhancedFocusVisualToItems()
		{
			try
			{
				var enhancedAccessibilityFocusVisual = TryFindResource("EnhancedAccessibilityFocusVisual") as Style;
				if (enhancedAccessibilityFocusVisual == null)
				{
					return;
				}

				for (int i = 0; i < Items.Count; i++)
				{
					var container = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
					if (container != null)
					{
						container.FocusVisualStyle = enhancedAccessibilityFocusVisual;
					}
				}

				var template = Template;
				if (template == null)
				{
					return;
				}

				// FindName looks up the named part in this control's applied template. The buttons
				// are only styled while that popup is open.
				var popup = template.FindName("Popup", this) as Popup;
				if (popup == null || !popup.IsOpen)
				{
					return;
				}

				var deviceOptionsGrid = FindChild<Grid>(popup.Child, "DeviceOptionsGrid");
				if (deviceOptionsGrid == null)
				{
					return;
				}

				// With gridRow set, FindChild returns the first Button in a depth-first walk whose
				// own Grid.Row is 3. A Button with no Grid.Row set counts as row 0 and is passed
				// over.
				var borderWählhilfe = FindChild<Button>(deviceOptionsGrid, gridRow: 3);
				if (borderWählhilfe != null)
				{
					borderWählhilfe.FocusVisualStyle = enhancedAccessibilityFocusVisual;
				}

				var borderCallDivert = FindChild<Button>(deviceOptionsGrid, gridRow: 5);
				if (borderCallDivert != null)
				{
					borderCallDivert.FocusVisualStyle = enhancedAccessibilityFocusVisual;
				}

				// FindChildInGridRow checks only the direct children of DeviceOptionsGrid, unlike
				// FindChild, which descends through the whole visual tree.
				var gridAnrufumleitung = FindChildInGridRow<Grid>(deviceOptionsGrid, 7);
				if (gridAnrufumleitung != null)
				{
					var borderAnrufumleitung = FindChild<Button>(gridAnrufumleitung, "BorderAnrufumleitung");
					if (borderAnrufumleitung != null)
					{
						borderAnrufumleitung.FocusVisualStyle = enhancedAccessibilityFocusVisual;
					}
				}
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Picks the element that gets focus when the dropdown opens. This is the selected item if
		/// its container is visible and focusable and its device passes both visibility flags;
		/// otherwise it is the first item in list order that passes the same test. Example: if
		/// SelectedIndex is 2 and that device's TelephonyDevice.IsVisible is false, the scan starts
		/// at index 0 and focuses the first eligible item.
		/// </summary>
		private void SetInitialDropdownFocus()
		{
			try
			{
				UIElement firstSelectableItem = null;

				if (SelectedIndex >= 0)
				{
					var selectedContainer = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as ComboBoxItem;
					if (selectedContainer != null && selectedContainer.Visibility == Visibility.Visible && selectedContainer.Focusable)
					{
						var consolidatedDevice = Items[SelectedIndex] as ConsolidatedDevice;
						bool isVisible = true;

						// Items that are not ConsolidatedDevice objects skip the device flags and
						// count as visible whenever their container is.
						if (consolidatedDevice != null)
						{
							// The same visibility test is repeated in the fallback loop below and
							// in HandleDropdownNavigation. Keeping all three in step keeps the
							// initially focused item inside the arrow-key focus order.
							if (consolidatedDevice.TelephonyDevice != null && !consolidatedDevice.TelephonyDevice.IsVisible)
								isVisible = false;

							if (!consolidatedDevice.IsVisibleInDeviceSelector)
								isVisible = false;
						}

						if (isVisible)
						{
							firstSelectableItem = selectedContainer;
						}
					}
				}

				if (firstSelectableItem == null)
				{
					for (int i = 0; i < Items.Count; i++)
					{
						var container = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
						if (container != null && container.Visibility == Visibility.Visible && container.Focusable)
						{
							var consolidatedDevice = Items[i] as ConsolidatedDevice;
							bool isVisible = true;

							if (consolidatedDevice != null)
							{
								if (consolidatedDevice.TelephonyDevice != null && !consolidatedDevice.TelephonyDevice.IsVisible)
									isVisible = false;

								if (!consolidatedDevice.IsVisibleInDeviceSelector)
									isVisible = false;
							}

							if (isVisible)
							{
								firstSelectableItem = container;
								break;
							}
						}
					}
				}

				// If no item qualifies, which includes the case where no containers have been
				// generated yet, focus stays where it is and nothing is announced.
				if (firstSelectableItem != null)
				{
					firstSelectableItem.Focus();
					Keyboard.Focus(firstSelectableItem);

					// Announced only when the container has an automation name; an empty or unset
					// name adds no announcement.
					string itemName = AutomationProperties.GetName(firstSelectableItem as DependencyObject);
					if (!string.IsNullOrEmpty(itemName))
					{
						AnnounceToScreenReader(itemName);
					}
				}
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// On close, announces the selected device's display name. If the selection is empty or not
		/// a ConsolidatedDevice, it announces the generic closed message instead.
		/// </summary>
		private void DeviceSelector_DropDownClosed(object sender, EventArgs e)
		{
			try
			{
				var selectedDevice = SelectedItem as ConsolidatedDevice;
				string selectedName = selectedDevice != null
					? string.Format(Resource.ScreenReader_DeviceSelected, selectedDevice.TelephonyDevice.DisplayName)
					: Resource.ScreenReader_DeviceSelectorClosed;

				AnnounceToScreenReader(selectedName);
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Keeps the automation name matching the current selection each time focus arrives.
		/// </summary>
		private void DeviceSelector_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				UpdateAccessibilityProperties();
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Makes a screen reader speak a message. It puts the message in the control's automation
		/// name for a moment, marks the control as an assertive live region and raises
		/// LiveRegionChanged. The saved name is restored on a later Background dispatcher pass.
		/// </summary>
		private void AnnounceToScreenReader(string message)
		{
			try
			{
				// Nothing is changed when no automation client listens for live-region events, so
				// without a screen reader the name is left untouched.
				if (AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged))
				{
					AutomationPeer peer = UIElementAutomationPeer.FromElement(this);
					if (peer != null)
					{
						// The current name is saved before it is replaced; the queued restore puts
						// this value back.
						string originalName = AutomationProperties.GetName(this);
						AutomationProperties.SetName(this, message);
						AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
						peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);

						// The restore waits for the dispatcher's higher-priority work to finish,
						// so the message stays as the name until then. The live setting is set to
						// Off rather than to whatever it was before.
						Dispatcher.BeginInvoke(new Action(() =>
						{
							AutomationProperties.SetName(this, originalName);
							AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Off);
						}), DispatcherPriority.Background);
					}
				}
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Sets the automation name from the current selection. A selected ConsolidatedDevice gives
		/// the formatted text with its display name; otherwise the plain selector label is used.
		/// Called on load, on focus and after each accepted selection change.
		/// </summary>
		private void UpdateAccessibilityProperties()
		{
			try
			{
				var selectedDevice = SelectedItem as ConsolidatedDevice;
				if (selectedDevice != null)
				{
					string accessibleName = string.Format(Resource.ScreenReader_DeviceSelectorWithSelection, selectedDevice.TelephonyDevice.DisplayName);
					AutomationProperties.SetName(this, accessibleName);
				}
				else
				{
					AutomationProperties.SetName(this, Resource.ScreenReader_DeviceSelector);
				}
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// UIElementAutomationPeer.FromElement in AnnounceToScreenReader returns the peer created
		/// here for this control.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new DeviceSelectorAutomationPeer(this);
		}

		#endregion

		#region Events

		private void DeviceSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// The SelectionChanged event might be fired multiple times with the same object. So
				// check whether the item is a valid ConsolidatedDevice and whether the object differs
				// from the one selected before (e.g. if the user reopens the combobox and selects
				// the previous object again).
				var consolidatedDevice = SelectedItem as ConsolidatedDevice;
				if (consolidatedDevice == null)
				{
					return;
				}
				if (ReferenceEquals(m_activeDevice, consolidatedDevice))
				{
					return;
				}

				m_activeDevice = consolidatedDevice;
				UpdateAccessibilityProperties();
				AnnounceToScreenReader(string.Format(Resource.ScreenReader_DeviceChanged, consolidatedDevice.TelephonyDevice.DisplayName));

				// m_activeDevice is set before sending, so a SelectionChanged raised during the
				// send for the same device returns early at the reference check.
				Messenger.Default.Send(m_activeDevice, ApplicationControllerState.SetActiveConsolidateDevice);
			}
			catch (Exception ex)
			{
				// Unlike the accessibility handlers, a failure here is logged and also sent with
				// the ShowError token.
				ex.GetDetailedMessage(Log.Control) ;
				Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
			}
		}
		#endregion //Events
		#endregion //Event Handling

		/// <summary>
		/// Handles mouse button up events for device selection in the dropdown.
		/// </summary>
		/// <param name="e">The mouse button event arguments.</param>
		/// <remarks>
		/// This method processes mouse clicks on dropdown items to handle device selection
		/// and close the dropdown. It ensures proper focus management and event handling.
		/// </remarks>
		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// Base handling runs first; the device check below acts only while the dropdown is
			// open.
			base.OnPreviewMouseLeftButtonUp(e);
			if (IsDropDownOpen)
			{
				var originalSource = e.OriginalSource as DependencyObject;
				if (originalSource == null)
				{
					return;
				}
				// Maps the clicked element, which may be deep inside an item's template, to the
				// ComboBoxItem that contains it. A click outside any item gives null and is left
				// to the ComboBox.
				var item = ItemsControl.ContainerFromElement(e.Source as ComboBox, originalSource) as ComboBoxItem;
				if (item != null)
				{
					var consolidatedDevice = item.Content as ConsolidatedDevice;
					// Only softphone devices that have an audio device are handled here. Any other
					// item falls through to the normal ComboBox click, which selects it and leads
					// to DeviceSelector_SelectionChanged.
					if (consolidatedDevice != null && consolidatedDevice.TelephonyDevice.IsSoftphoneDevice() && consolidatedDevice.AudioDevice != null)
					{
						// A non-header row is sent with SetActiveAudioDeviceForConsolidatedDevice
						// and a header row with
						// SetActiveConsolidatedDeviceWithLastUsedAudioDevice.
						if (!consolidatedDevice.IsHeaderRow)
						{
							Messenger.Default.Send(consolidatedDevice, ApplicationControllerState.SetActiveAudioDeviceForConsolidatedDevice);
						}
						else
						{
							Messenger.Default.Send(consolidatedDevice, ApplicationControllerState.SetActiveConsolidatedDeviceWithLastUsedAudioDevice);
						}

						// Marking the preview event handled stops the item's own click handling.
						// As a result this class leaves SelectedItem unchanged and closes the
						// dropdown itself.
						e.Handled = true;

						IsDropDownOpen = false;
					}
				}

			}
		}

		/// <summary>
		/// Handles keys in this order. With the dropdown open, Enter or Space is left alone while
		/// focus is in the forwarding selector, toggles that selector's popup when
		/// BorderAnrufumleitung has focus, or acts on the focused device item. With the dropdown
		/// closed, Enter opens it. With it open, Down, Up and Tab move focus through
		/// HandleDropdownNavigation. Other keys, and Space while closed, reach the ComboBox
		/// unchanged.
		/// </summary>
		private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_args)
		{
			if (IsDropDownOpen)
			{
				if (a_args.Key == Key.Return || a_args.Key == Key.Space)
				{
					// Returning without setting Handled lets the key go on to the forwarding
					// selector that holds focus.
					if (IsFocusInForwardingSelector())
					{
						return;
					}

					var template = Template;
					if (template != null)
					{
						var popup = template.FindName("Popup", this) as Popup;
						if (popup != null && popup.IsOpen)
						{
							var deviceOptionsGrid = FindChild<Grid>(popup.Child, "DeviceOptionsGrid");
							if (deviceOptionsGrid != null)
							{
								var gridAnrufumleitung = FindChildInGridRow<Grid>(deviceOptionsGrid, 7);
								// Unlike the other lookups of the row-7 grid, this one also
								// requires the name "GridAnrufumleitung"; a grid with another name
								// in that row disables the toggle.
								if (gridAnrufumleitung != null && gridAnrufumleitung.Name == "GridAnrufumleitung")
								{
									var borderAnrufumleitung = FindChild<Button>(gridAnrufumleitung, "BorderAnrufumleitung");
									if (borderAnrufumleitung != null && borderAnrufumleitung.IsFocused)
									{
										var forwardingSelector = FindChild<ForwardingSelector>(gridAnrufumleitung, "ForwardingSelector");
										if (forwardingSelector != null)
										{
											// Enter or Space on BorderAnrufumleitung flips the
											// ForwardingSelector's IsPopupOpen and consumes the
											// key, so the device dropdown stays open.
											forwardingSelector.IsPopupOpen = !forwardingSelector.IsPopupOpen;
											a_args.Handled = true;
											return;
										}
									}
								}
							}
						}
					}

					// Enter or Space on a focused device item sends the same messages as a mouse
					// click. Because the key is marked handled and the ComboBox does not change the
					// selection itself, a device that is not a softphone is selected here, and
					// SelectionChanged updates m_activeDevice and reports it.
					if (Keyboard.FocusedElement is ComboBoxItem item)
					{
						// The focused container's index is found by comparing each generated
						// container with it, because Items[index] is needed to get the device.
						for (int index = 0; index < Items.Count; index++)
						{
							if (ItemContainerGenerator.ContainerFromIndex(index) is ComboBoxItem comboBoxItem && comboBoxItem == item)
							{
								var consolidatedDevice = Items[index] as ConsolidatedDevice;

								if (consolidatedDevice != null)
								{
									if (consolidatedDevice.TelephonyDevice.IsSoftphoneDevice() && consolidatedDevice.AudioDevice != null)
									{
										if (!consolidatedDevice.IsHeaderRow)
										{
											Messenger.Default.Send(consolidatedDevice, ApplicationControllerState.SetActiveAudioDeviceForConsolidatedDevice);
										}
										else
										{
											Messenger.Default.Send(consolidatedDevice, ApplicationControllerState.SetActiveConsolidatedDeviceWithLastUsedAudioDevice);
										}
									}
									else
									{
										SelectedItem = consolidatedDevice;
									}

									a_args.Handled = true;
									IsDropDownOpen = false;
									return;
								}
							}
						}
					}
				}
			}

			// Reached with a closed dropdown only if it was closed on entry, since each branch
			// above that closes it also returns. A single Enter press therefore never closes the
			// dropdown and then reopens it.
			if (!IsDropDownOpen && a_args.Key == Key.Return)
			{
				IsDropDownOpen = !IsDropDownOpen;
				a_args.Handled = true;
			}
			else
			{
				if (IsDropDownOpen)
				{
					// Only the key is compared, not modifiers, so Shift+Tab moves forward just
					// like Tab.
					if (a_args.Key == Key.Down || a_args.Key == Key.Up || a_args.Key == Key.Tab)
					{
						try
						{
							// Arrow and Tab keys inside the forwarding selector are left to it and
							// are not marked handled.
							if (IsFocusInForwardingSelector())
							{
								return;
							}

							HandleDropdownNavigation(a_args.Key);
							// Handled is set even when HandleDropdownNavigation returns early, for
							// example when it finds no focusable element, so these keys do not
							// reach the ComboBox while it is open.
							a_args.Handled = true;
						}
						catch (Exception ex)
						{
							ex.GetDetailedMessage(Log.Control);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports whether keyboard focus is in the ForwardingSelector inside the row-7 grid while
		/// its IsPopupOpen is true. Any one of three checks counts: focus inside the child of its
		/// "forwardingPopup" template part while that popup is open, IsKeyboardFocusWithin on the
		/// selector, or a focused ComboBoxItem that is one of its item containers. Any missing part
		/// or exception yields false, and keys then get this control's own handling.
		/// </summary>
		private bool IsFocusInForwardingSelector()
		{
			try
			{
				var template = Template;
				if (template == null)
				{
					return false;
				}

				var popup = template.FindName("Popup", this) as Popup;
				if (popup == null || !popup.IsOpen)
				{
					return false;
				}

				var deviceOptionsGrid = FindChild<Grid>(popup.Child, "DeviceOptionsGrid");
				if (deviceOptionsGrid == null)
				{
					return false;
				}

				var gridAnrufumleitung = FindChildInGridRow<Grid>(deviceOptionsGrid, 7);
				if (gridAnrufumleitung == null)
				{
					return false;
				}

				var forwardingSelector = FindChild<ForwardingSelector>(gridAnrufumleitung, "ForwardingSelector");
				if (forwardingSelector == null || !forwardingSelector.IsPopupOpen)
				{
					return false;
				}

				var focusedElement = Keyboard.FocusedElement as DependencyObject;
				if (focusedElement == null)
				{
					return false;
				}

				var forwardingSelectorPopup = forwardingSelector.Template?.FindName("forwardingPopup", forwardingSelector) as Popup;
				if (forwardingSelectorPopup != null && forwardingSelectorPopup.IsOpen)
				{
					if (forwardingSelectorPopup.Child != null && IsDescendantOf(focusedElement, forwardingSelectorPopup.Child))
					{
						return true;
					}
				}

				if (forwardingSelector.IsKeyboardFocusWithin)
				{
					return true;
				}

				// Matches the focused ComboBoxItem against the selector's generated containers by
				// reference; an item with no generated container never matches.
				if (focusedElement is ComboBoxItem comboBoxItem)
				{
					for (int i = 0; i < forwardingSelector.Items.Count; i++)
					{
						if (forwardingSelector.ItemContainerGenerator.ContainerFromIndex(i) == comboBoxItem)
						{
							return true;
						}
					}
				}

				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Walks up visual parents from element until it meets parent or reaches the top of the
		/// visual tree, where GetParent returns null. An element counts as its own descendant, and
		/// a null argument gives false.
		/// </summary>
		private bool IsDescendantOf(DependencyObject element, DependencyObject parent)
		{
			if (element == null || parent == null)
			{
				return false;
			}

			if (element == parent)
			{
				return true;
			}

			var current = element;
			while (current != null)
			{
				if (current == parent)
				{
					return true;
				}

				current = VisualTreeHelper.GetParent(current);
			}

			return false;
		}

		/// <summary>
		/// Moves keyboard focus one step through a focus order that is rebuilt on every call. The
		/// order is the eligible device item containers in list order, then the visible focusable
		/// Button in grid row 3, the one in row 5, and BorderAnrufumleitung in the row-7 grid. Down
		/// and Tab go forward and Up goes back, with wrapping at both ends. The newly focused
		/// element is announced by its automation name when it has one.
		/// </summary>
		private void HandleDropdownNavigation(Key key)
		{
			try
			{
				var template = Template;
				if (template == null)
				{
					return;
				}

				var popup = template.FindName("Popup", this) as Popup;
				if (popup == null || !popup.IsOpen)
				{
					return;
				}

				var deviceOptionsGrid = FindChild<Grid>(popup.Child, "DeviceOptionsGrid");
				if (deviceOptionsGrid == null)
				{
					return;
				}

				var focusableElements = new List<UIElement>();

				for (int i = 0; i < Items.Count; i++)
				{
					var container = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
					if (container != null && container.Visibility == Visibility.Visible && container.Focusable)
					{
						var consolidatedDevice = Items[i] as ConsolidatedDevice;
						bool includeItem = true;

						if (consolidatedDevice != null)
						{
							if (consolidatedDevice.TelephonyDevice != null && !consolidatedDevice.TelephonyDevice.IsVisible)
								includeItem = false;

							if (!consolidatedDevice.IsVisibleInDeviceSelector)
								includeItem = false;
						}

						if (includeItem)
						{
							focusableElements.Add(container);
						}
					}
				}

				// Buttons are appended after all items. Arrow keys therefore pass from the last
				// device to the option buttons and wrap from the last button back to the first
				// device.
				var borderWählhilfe = FindChild<Button>(deviceOptionsGrid, gridRow: 3);
				if (borderWählhilfe != null && borderWählhilfe.Visibility == Visibility.Visible && borderWählhilfe.Focusable)
				{
					focusableElements.Add(borderWählhilfe);
				}

				var borderCallDivert = FindChild<Button>(deviceOptionsGrid, gridRow: 5);
				if (borderCallDivert != null && borderCallDivert.Visibility == Visibility.Visible && borderCallDivert.Focusable)
				{
					focusableElements.Add(borderCallDivert);
				}

				var gridAnrufumleitung = FindChildInGridRow<Grid>(deviceOptionsGrid, 7);
				if (gridAnrufumleitung != null && gridAnrufumleitung.Visibility == Visibility.Visible)
				{
					var borderAnrufumleitung = FindChild<Button>(gridAnrufumleitung, "BorderAnrufumleitung");
					if (borderAnrufumleitung != null && borderAnrufumleitung.Visibility == Visibility.Visible && borderAnrufumleitung.Focusable)
					{
						focusableElements.Add(borderAnrufumleitung);
					}
				}

				// With no generated containers and no visible buttons there is nothing to move to,
				// so focus stays put.
				if (focusableElements.Count == 0)
				{
					return;
				}

				// The current position is the first element that is the focused element or has
				// focus within it, so focus on a child of a button still counts as that button.
				int currentIndex = -1;
				var currentFocus = Keyboard.FocusedElement as UIElement;

				for (int i = 0; i < focusableElements.Count; i++)
				{
					if (focusableElements[i] == currentFocus ||
						(focusableElements[i] is FrameworkElement fe && (fe.IsFocused || fe.IsKeyboardFocused || fe.IsKeyboardFocusWithin)))
					{
						currentIndex = i;
						break;
					}
				}

				// With nothing in the list focused, Down and Tab keep -1, so the step below gives
				// index 0, the first element. Up sets 0, so the step below gives -1, which wraps
				// to the last element. Example: with 3 items and 2 buttons, Up from outside the
				// list focuses index 4.
				if (currentIndex == -1 && key == Key.Down)
				{
					currentIndex = -1;
				}
				else if (currentIndex == -1 && key == Key.Up)
				{
					currentIndex = 0;
				}


				// Down on the last element moves focus into the forwarding selector instead of
				// wrapping. This happens only when that element is BorderAnrufumleitung and the
				// selector's IsPopupOpen is true with at least one item. If its first container is
				// missing or not focusable, the normal wrap below runs. Tab never takes this path.
				if (currentIndex == focusableElements.Count - 1 && key == Key.Down)
				{
					// Last element is BorderAnrufumleitung
					var lastElement = focusableElements[currentIndex] as Button;
					if (lastElement != null && lastElement.Name == "BorderAnrufumleitung")
					{
						var gridAnrufumleitungForNav = FindChildInGridRow<Grid>(deviceOptionsGrid, 7);
						if (gridAnrufumleitungForNav != null)
						{
							var forwardingSelector = FindChild<ForwardingSelector>(gridAnrufumleitungForNav, "ForwardingSelector");
							if (forwardingSelector != null && forwardingSelector.IsPopupOpen && forwardingSelector.Items.Count > 0)

							{
								forwardingSelector.IsDropDownOpen = true;
								var firstItem = forwardingSelector.ItemContainerGenerator.ContainerFromIndex(0) as ComboBoxItem;
								if (firstItem != null && firstItem.Focusable)
								{
									firstItem.Focus();
									Keyboard.Focus(firstItem);
									return;
								}
							}
						}
					}
				}

				int nextIndex;
				// Wrap example: with 5 elements and focus at index 4, Down or Tab gives 5, which
				// resets to 0. With focus at 0, Up gives -1, which becomes 4.
				if (key == Key.Down || key == Key.Tab)
				{
					nextIndex = currentIndex + 1;
					if (nextIndex >= focusableElements.Count)
					{
						nextIndex = 0;
					}
				}
				else
				{
					nextIndex = currentIndex - 1;
					if (nextIndex < 0)
					{
						nextIndex = focusableElements.Count - 1;
					}
				}

				var elementToFocus = focusableElements[nextIndex];
				if (elementToFocus != null)
				{
					elementToFocus.Focus();
					Keyboard.Focus(elementToFocus);

					string elementName = AutomationProperties.GetName(elementToFocus as DependencyObject);
					if (!string.IsNullOrEmpty(elementName))
					{
						AnnounceToScreenReader(elementName);
					}
				}
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
			}
		}

		/// <summary>
		/// Returns the first direct child of grid, in Children order, whose Grid.Row equals row and
		/// whose type is T. Children of other types in that row are skipped, and a child with no
		/// Grid.Row set counts as row 0. Only one level is searched, so an element nested inside a
		/// row's panel is not found.
		/// </summary>
		private T FindChildInGridRow<T>(Grid grid, int row) where T : DependencyObject
		{
			if (grid == null)
			{
				return null;
			}

			for (int i = 0; i < grid.Children.Count; i++)
			{
				var child = grid.Children[i];
				if (Grid.GetRow(child) == row)
				{
					if (child is T result)
					{
						return result;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Depth-first search of the visual tree under parent that checks each child before its
		/// descendants. It returns the first T that matches childName and gridRow, each only when
		/// given. The row is read from the matched element itself, so that element must carry its
		/// own Grid.Row. A mismatch does not stop the search from descending into that element.
		/// </summary>
		private T FindChild<T>(DependencyObject parent, string childName = null, int? gridRow = null) where T : DependencyObject
		{
			if (parent == null)
			{
				return null;
			}

			// Only visual children are searched, so content whose template has not been applied
			// yet is not found and the result is null.
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				if (child is T result)
				{
					// A null or empty childName matches any element. For a named search, an
					// element that is not a FrameworkElement yields a null name and never matches.
					bool nameMatches = string.IsNullOrEmpty(childName) ||
						(child as FrameworkElement)?.Name == childName;
					bool rowMatches = !gridRow.HasValue ||
						Grid.GetRow(child as UIElement) == gridRow.Value;

					if (nameMatches && rowMatches)
					{
						return result;
					}
				}

				var subChild = FindChild<T>(child, childName, gridRow);
				if (subChild != null)
				{
					return subChild;
				}
			}

			return null;
		}

		private void OpenDeviceManager()
		{
			try
			{
				// Sends true with the OpenDeviceManager token and opens nothing itself. Any
				// exception during the send is logged and its message sent with the ShowError
				// token.
				Messenger.Default.Send(true, ApplicationControllerState.OpenDeviceManager);
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
				Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
			}
		}

		private void OpenAudioDeviceManager()
		{
			try
			{
				// Same pattern as OpenDeviceManager, using the OpenAudioDeviceManager token.
				Messenger.Default.Send(true, ApplicationControllerState.OpenAudioDeviceManager);
			}
			catch (Exception ex)
			{
				ex.GetDetailedMessage(Log.Control);
				Messenger.Default.Send(ex.Message, MessengerToken.ShowError);
			}
		}


	}
}
