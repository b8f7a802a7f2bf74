/*
 * Drives keyboard focus and screen-reader announcements for the appointments view. The constructor
 * and every Loaded attach the event handlers, and Unloaded detaches them. Plain Tab moves focus in
 * a fixed chain: from the filter tab control to the pin button, from the pin button to the search
 * box's "EditArea" text box (or to the list when that is missing), and from that text box into the
 * first visible XListBox. An announcement works by briefly swapping the control's automation name
 * and raising LiveRegionChanged. Exceptions in handlers are logged through
 * MasterViewModel.Instance.Logger and never rethrown.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views;

public partial class CtrlAppointments : UserControl, IComponentConnector
{
	/// <summary>
	/// Loaded is attached only here and Unloaded never removes it, so after an unload and reload
	/// the Loaded handler can attach everything again.
	/// </summary>
	public CtrlAppointments()
	{
		InitializeComponent();
		base.Loaded += CtrlAppointments_Loaded;
		base.Unloaded += CtrlAppointments_Unloaded;
		base.IsVisibleChanged += CtrlAppointments_IsVisibleChanged;
		base.PreviewKeyDown += CtrlAppointments_PreviewKeyDown;
		if (TabControlFilterSelection != null)
		{
			TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
			TabControlFilterSelection.PreviewKeyDown += TabControl_PreviewKeyDown;
			// The async delegate returns at its await, so nothing blocks. It runs at Background
			// priority and waits a further 300 ms before selecting tab 0. If that changes the
			// selection, TabControl_SelectionChanged announces the first tab.
			Dispatcher.BeginInvoke(new Action(async delegate
			{
				await System.Threading.Tasks.Task.Delay(300);
				TabControlFilterSelection.SelectedIndex = 0;
			}), DispatcherPriority.Background);
		}
		if (PinButton != null)
		{
			PinButton.PreviewKeyDown += PinButton_PreviewKeyDown;
		}
		// FindName returns null when no element has that name, and the "as" cast yields null when
		// the element is not a SearchBox. Either way the search-box wiring is skipped.
		SearchBox searchBox = FindName("SearchBox") as SearchBox;
		if (searchBox != null)
		{
			// The EditArea key handler is attached in SearchBox_Loaded, not here, because that
			// text box exists only after the SearchBox template has been applied.
			searchBox.Loaded += SearchBox_Loaded;
			searchBox.DropDownOpened += SearchBox_DropDownOpened;
			searchBox.DropDownClosed += SearchBox_DropDownClosed;
		}
	}

	/// <summary>
	/// Detaches every handler attached in the constructor and in SearchBox_Loaded. The Loaded
	/// handler is kept so that a later Loaded attaches them again.
	/// </summary>
	private void CtrlAppointments_Unloaded(object sender, RoutedEventArgs e)
	{
		base.Unloaded -= CtrlAppointments_Unloaded;
		base.IsVisibleChanged -= CtrlAppointments_IsVisibleChanged;
		base.PreviewKeyDown -= CtrlAppointments_PreviewKeyDown;
		if (TabControlFilterSelection != null)
		{
			TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
			TabControlFilterSelection.PreviewKeyDown -= TabControl_PreviewKeyDown;
		}
		if (PinButton != null)
		{
			PinButton.PreviewKeyDown -= PinButton_PreviewKeyDown;
		}
		SearchBox searchBox = FindName("SearchBox") as SearchBox;
		if (searchBox != null)
		{
			searchBox.Loaded -= SearchBox_Loaded;
			searchBox.DropDownOpened -= SearchBox_DropDownOpened;
			searchBox.DropDownClosed -= SearchBox_DropDownClosed;
			// ApplyTemplate makes sure the template children exist, so the EditArea text box can
			// be found and its handler removed.
			searchBox.ApplyTemplate();
			TextBox textBox = FindVisualChild<TextBox>(searchBox, "EditArea");
			if (textBox != null)
			{
				textBox.PreviewKeyDown -= EditArea_PreviewKeyDown;
			}
		}
	}

	/// <summary>
	/// Removing the handler before adding it keeps a single subscription when Loaded fires again
	/// after a reload.
	/// </summary>
	private void SearchBox_Loaded(object sender, RoutedEventArgs e)
	{
		try
		{
			if (sender is not SearchBox searchBox)
			{
				return;
			}
			searchBox.ApplyTemplate();
			TextBox textBox = FindVisualChild<TextBox>(searchBox, "EditArea");
			if (textBox != null)
			{
				textBox.PreviewKeyDown -= EditArea_PreviewKeyDown;
				textBox.PreviewKeyDown += EditArea_PreviewKeyDown;
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Only Tab with no modifiers is intercepted, so Shift+Tab keeps normal backward navigation.
	/// Setting Handled stops WPF's own focus traversal.
	/// </summary>
	private void EditArea_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
			if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
			{
				MoveFocusToAppointmentsList();
				e.Handled = true;
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Plain Tab on the pin button goes to the search text box when the search box is visible and
	/// its template has an EditArea. Otherwise it goes to the list. Handled is set in both
	/// branches, so when no list is found focus stays on the pin button.
	/// </summary>
	private void PinButton_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
			if (e.Key != Key.Tab || Keyboard.Modifiers != ModifierKeys.None)
			{
				return;
			}
			SearchBox searchBox = FindName("SearchBox") as SearchBox;
			if (searchBox?.IsVisible == true)
			{
				searchBox.ApplyTemplate();
				TextBox textBox = FindVisualChild<TextBox>(searchBox, "EditArea");
				if (textBox != null)
				{
					textBox.Focus();
					e.Handled = true;
					return;
				}
			}
			MoveFocusToAppointmentsList();
			e.Handled = true;
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Depth-first, pre-order search of the visual tree under parent. The parent itself is never
	/// tested, and the first match in child order wins. For example, with SearchBox &gt; Border
	/// &gt; Grid &gt; TextBox "EditArea", it recurses through Border and Grid and returns the
	/// TextBox. Elements whose template is not applied are not in the visual tree, which is why
	/// callers call ApplyTemplate first.
	/// </summary>
	private T FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
	{
		if (parent == null)
		{
			return null;
		}
		int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
		for (int i = 0; i < childrenCount; i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(parent, i);
			if (child is T val && val.Name == name)
			{
				return val;
			}
			T descendant = FindVisualChild<T>(child, name);
			if (descendant != null)
			{
				return descendant;
			}
		}
		return null;
	}

	private void SearchBox_DropDownOpened(object sender, EventArgs e)
	{
		try
		{
			if (sender is SearchBox searchBox)
			{
				// An empty drop-down gets no focus handling.
				if (searchBox.Items.Count <= 0)
				{
					return;
				}

				// Runs at Background priority so the drop-down can open and lay out first. The
				// checks are repeated inside because the drop-down may have closed, or its items
				// been cleared, before this runs.
				Dispatcher.BeginInvoke(new Action(delegate
				{
					try
					{
						if (!searchBox.IsDropDownOpen || searchBox.Items.Count == 0)
						{
							return;
						}

						// UpdateLayout lets the item containers be generated.
						// ContainerFromIndex(0) still returns null when no container exists for
						// the first item, and then focus moves to the first focusable element
						// inside the search box.
						searchBox.UpdateLayout();
						// Suche nach dem ersten containerRealisierten Item
						if (searchBox.ItemContainerGenerator.ContainerFromIndex(0) is FrameworkElement firstItem)
						{
							firstItem.Focus();
							Keyboard.Focus(firstItem);
						}
						else
						{
							var tr = new TraversalRequest(FocusNavigationDirection.First);
							searchBox.MoveFocus(tr);
						}
					}
					catch (Exception ex)
					{
						MasterViewModel.Instance.Logger.ERROR(ex);
					}
				}), DispatcherPriority.Background);
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// When the drop-down closes, focus returns to the search text box so typing can continue.
	/// Keyboard.Focus sets keyboard focus directly, in addition to Focus().
	/// </summary>
	private void SearchBox_DropDownClosed(object sender, EventArgs e)
	{
		try
		{
			if (sender is SearchBox searchBox)
			{
				searchBox.ApplyTemplate();
				TextBox textBox = FindVisualChild<TextBox>(searchBox, "EditArea");
				if (textBox != null)
				{
					textBox.Focus();
					Keyboard.Focus(textBox);
				}
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// PreviewKeyDown tunnels from the root down, so this handler runs before the PreviewKeyDown
	/// handlers on the tab control, pin button and edit area for the same key press. It only acts
	/// when focus is on or inside the tab control, and then it sends Tab to the pin button if that
	/// button is visible. Otherwise normal Tab handling proceeds.
	/// </summary>
	private void CtrlAppointments_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
			if (e.Key != Key.Tab || Keyboard.Modifiers != ModifierKeys.None)
			{
				return;
			}
			DependencyObject dependencyObject = Keyboard.FocusedElement as DependencyObject;
			if (dependencyObject == null)
			{
				return;
			}
			// The ancestor check matters because focus is usually on a tab item inside the tab
			// control, not on the tab control itself.
			if (dependencyObject == TabControlFilterSelection || IsDescendantOf(dependencyObject, TabControlFilterSelection))
			{
				if (PinButton?.IsVisible == true)
				{
					PinButton.Focus();
					e.Handled = true;
				}
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Walks up the visual parent chain from child. It returns true if child is parent or any of
	/// its ancestors is parent, and false on a null argument or on reaching the root.
	/// </summary>
	private bool IsDescendantOf(DependencyObject child, DependencyObject parent)
	{
		if (child == null || parent == null)
		{
			return false;
		}
		if (child == parent)
		{
			return true;
		}
		DependencyObject parent2 = VisualTreeHelper.GetParent(child);
		while (parent2 != null)
		{
			if (parent2 == parent)
			{
				return true;
			}
			parent2 = VisualTreeHelper.GetParent(parent2);
		}
		return false;
	}

	/// <summary>
	/// Each handler is removed before it is added, so the first Loaded after the constructor still
	/// leaves exactly one subscription per event. Unloaded is attached again because
	/// CtrlAppointments_Unloaded removes itself.
	/// </summary>
	private void AttachHandlers()
	{
		base.Unloaded -= CtrlAppointments_Unloaded;
		base.Unloaded += CtrlAppointments_Unloaded;
		base.IsVisibleChanged -= CtrlAppointments_IsVisibleChanged;
		base.IsVisibleChanged += CtrlAppointments_IsVisibleChanged;
		base.PreviewKeyDown -= CtrlAppointments_PreviewKeyDown;
		base.PreviewKeyDown += CtrlAppointments_PreviewKeyDown;
		if (TabControlFilterSelection != null)
		{
			TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
			TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
			TabControlFilterSelection.PreviewKeyDown -= TabControl_PreviewKeyDown;
			TabControlFilterSelection.PreviewKeyDown += TabControl_PreviewKeyDown;
		}
		if (PinButton != null)
		{
			PinButton.PreviewKeyDown -= PinButton_PreviewKeyDown;
			PinButton.PreviewKeyDown += PinButton_PreviewKeyDown;
		}
		SearchBox searchBox = FindName("SearchBox") as SearchBox;
		if (searchBox != null)
		{
			searchBox.Loaded -= SearchBox_Loaded;
			searchBox.Loaded += SearchBox_Loaded;
			searchBox.DropDownOpened -= SearchBox_DropDownOpened;
			searchBox.DropDownOpened += SearchBox_DropDownOpened;
			searchBox.DropDownClosed -= SearchBox_DropDownClosed;
			searchBox.DropDownClosed += SearchBox_DropDownClosed;
			// Applying the template here lets the EditArea handler be attached even when the
			// SearchBox's own Loaded fired earlier or was missed.
			searchBox.ApplyTemplate();
			TextBox textBox = FindVisualChild<TextBox>(searchBox, "EditArea");
			if (textBox != null)
			{
				textBox.PreviewKeyDown -= EditArea_PreviewKeyDown;
				textBox.PreviewKeyDown += EditArea_PreviewKeyDown;
			}
		}
	}

	private void CtrlAppointments_Loaded(object sender, RoutedEventArgs e)
	{
		try
		{
			AttachHandlers();
			AnnounceToScreenReader(Resource.ScreenReader_AppointmentsViewLoaded);
			// Focus goes to the tab control only while it is visible, which starts the Tab chain
			// there.
			if (TabControlFilterSelection?.IsVisible ?? false)
			{
				TabControlFilterSelection.Focus();
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	private void CtrlAppointments_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		try
		{
			// Only the change to visible is announced; hiding the view does nothing.
			if ((bool)e.NewValue)
			{
				AnnounceToScreenReader(Resource.ScreenReader_AppointmentsViewActive);
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// This does nothing unless some automation client listens for LiveRegionChanged. The control's
	/// AutomationProperties.Name is set to the message and the event is raised. The fixed control
	/// name is restored on a later Background dispatcher pass, after the event has been raised.
	/// </summary>
	private void AnnounceToScreenReader(string message)
	{
		try
		{
			if (AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged))
			{
				AutomationPeer automationPeer = UIElementAutomationPeer.FromElement(this);
				if (automationPeer != null)
				{
					AutomationProperties.SetName(this, message);
					automationPeer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
					Dispatcher.BeginInvoke(new Action(delegate
					{
						AutomationProperties.SetName(this, Resource.ScreenReader_AppointmentsControl);
					}), DispatcherPriority.Background);
				}
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// UIElementAutomationPeer.FromElement in AnnounceToScreenReader returns the peer created here.
	/// </summary>
	protected override AutomationPeer OnCreateAutomationPeer()
	{
		return new CtrlAppointmentsAutomationPeer(this);
	}

	/// <summary>
	/// Space or Enter on the tab control moves into the list whatever the modifiers. Other keys,
	/// such as arrows, still switch tabs normally.
	/// </summary>
	private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		try
		{
			if (e.Key == Key.Space || e.Key == Key.Return)
			{
				MoveFocusToAppointmentsList();
				e.Handled = true;
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// If no visible list is found, nothing happens and nothing is announced. For a list with 5
	/// items and SelectedIndex -1, index 0 is selected and scrolled into view; an empty list only
	/// receives focus.
	/// </summary>
	private void MoveFocusToAppointmentsList()
	{
		try
		{
			XListBox xListBox = FindActiveAppointmentsListBox(this);
			if (xListBox != null)
			{
				xListBox.Focus();
				if (xListBox.SelectedIndex < 0 && xListBox.Items.Count > 0)
				{
					xListBox.SelectedIndex = 0;
				}
				if (xListBox.SelectedItem != null)
				{
					xListBox.ScrollIntoView(xListBox.SelectedItem);
				}
				AnnounceToScreenReader(Resource.ScreenReader_AppointmentsListFocused);
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Depth-first search in visual child order for the first visible XListBox that is not named
	/// "TabControlFilterSelection". An exception at one level is logged and returns null, and the
	/// search then continues with the caller's next sibling.
	/// </summary>
	private XListBox FindActiveAppointmentsListBox(DependencyObject parent)
	{
		try
		{
			if (parent == null)
			{
				return null;
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (child is XListBox { Name: not "TabControlFilterSelection", IsVisible: not false } xListBox && xListBox.Items.Count >= 0)
				{
					return xListBox;
				}
				XListBox xListBox2 = FindActiveAppointmentsListBox(child);
				if (xListBox2 != null)
				{
					return xListBox2;
				}
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
		return null;
	}

	private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		try
		{
			if (sender is ExtendedTabControl extendedTabControl && extendedTabControl.SelectedItem != null)
			{
				object selectedItem = extendedTabControl.SelectedItem;
				_ = selectedItem.ToString();
				if (selectedItem is FrameworkElement frameworkElement && !string.IsNullOrEmpty(frameworkElement.Name))
				{
					_ = frameworkElement.Name;
				}
				// The announcement depends only on the selected index, not on the selected item.
				string tabAnnouncementText = GetTabAnnouncementText(extendedTabControl.SelectedIndex);
				if (!string.IsNullOrEmpty(tabAnnouncementText))
				{
					AnnounceToScreenReader(tabAnnouncementText);
				}
			}
		}
		catch (Exception ex)
		{
			MasterViewModel.Instance.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Indexes 0, 1 and 2 map to the appointments, reminders and meetings texts. Any other index,
	/// including -1, gets the generic text, for example index 3 gives ScreenReader_TabSelected. If
	/// the resource lookup throws, the English literal is returned instead.
	/// </summary>
	private string GetTabAnnouncementText(int selectedIndex)
	{
		try
		{
			return selectedIndex switch
			{
				0 => Resource.ScreenReader_AppointmentsTabSelected, 
				1 => Resource.ScreenReader_RemindersTabSelected, 
				2 => Resource.ScreenReader_MeetingsTabSelected, 
				_ => Resource.ScreenReader_TabSelected, 
			};
		}
		catch
		{
			return "Tab selected";
		}
	}
}
