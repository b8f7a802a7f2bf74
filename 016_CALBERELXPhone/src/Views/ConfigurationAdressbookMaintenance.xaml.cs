using CALBEREL.XPhone.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.Views
{
	/// <summary>
	/// Interaction logic for ConfigurationAdressbookMaintenance.xaml
	/// </summary>
	public partial class ConfigurationAdressbookMaintenance : XWindow
	{
		#region Init

		/// <summary>
		/// Holds visible buttons and then the caption, rebuilt on each load and dropped on unload;
		/// the Tab handler does not read it.
		/// </summary>
		private List<UIElement> m_tabOrder;
		#endregion
		#region Constructor

		public ConfigurationAdressbookMaintenance()
		{
			this.InitializeComponent();
			this.Loaded += OnLoaded;
			this.Unloaded += OnUnloaded;

			// Event subscriptions
			this.PreviewKeyDown += OnPreviewKeyDown;
		}
		#endregion
		#region Private Functions

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Build tab order and set focus to first element
			BuildTabOrder();
			// Runs after BuildTabOrder so the first focus lands inside the dialog as soon as it
			// appears.
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}

		/// <summary>
		/// Handles the Unloaded event of the screen
		/// </summary>
		/// <param name="sender">Object that triggered the event.</param>
		/// <param name="e">Event arguments.</param>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Event unregistration
			this.Loaded -= OnLoaded;
			this.Unloaded -= OnUnloaded;
			this.PreviewKeyDown -= OnPreviewKeyDown;
			// Set to null so an unloaded window keeps no references to its buttons or caption.
			m_tabOrder = null;
		}

		/// <summary>
		/// Build the tab order: content controls (in visual order) -> visible buttons -> Window caption
		/// </summary>
		private void BuildTabOrder()
		{
			m_tabOrder = new List<UIElement>();
			
			// 1. Content is handled dynamically (finds first/last focusable element automatically)
			
			// 2. Window buttons (after content)
			var buttonPanel = this.FindName("ButtonPanel") as Panel;
			if (buttonPanel != null)
			{
				foreach (var child in buttonPanel.Children)
				{
					if (child is UIElement uiElement && uiElement.Visibility == Visibility.Visible)
					{
						m_tabOrder.Add(uiElement);
					}
				}
			}
			
			// 3. Window Caption (at end for Tab, but also as fallback target)
			if (WindowCaption != null)
			{
				m_tabOrder.Add(WindowCaption);
			}
		}

		/// <summary>
		/// Handles PreviewKeyDown to implement Tab navigation cycle: ...content -> Cancel -> Btn1 -> Btn2 -> WindowCaption -> content -> ...
		/// Shift+Tab reverses the direction
		/// </summary>
		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Handle Escape key to close the dialog, regardless of the focused element
			if (e.Key == Key.Escape)
			{
				// Checked before Tab so Escape closes the dialog whichever element has focus, and
				// the key is not passed on.
				this.Close();
				e.Handled = true;
				return;
			}
			
			if (e.Key == Key.Tab)
			{
				var focusedElement = Keyboard.FocusedElement as DependencyObject;
				// With no keyboard focus there is nothing to navigate from, so default Tab
				// handling applies.
				if (focusedElement == null) return;

				// Check if Shift is pressed (backward navigation)
				bool isShiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

				// Forward: If we're at the last content element, move to first visible button
				// Backward: If we're at the first visible button (Cancel), move to last content element
				if (!isShiftPressed && this.IsLastElementInVisibleContent(focusedElement))
				{
					// Try to move to first visible button
					if (MoveFocusToFirstVisibleButton())
					{
						// Marking the key handled keeps WPF from moving focus a second time on the
						// same Tab press.
						e.Handled = true;
						return;
					}
				}
				else if (isShiftPressed && this.IsFirstVisibleButton(focusedElement))
				{
					// Move to last content element
					if (MoveFocusToLastContentElement())
					{
						e.Handled = true;
						return;
					}
				}

				// Forward: If WindowCaption is focused, move to first element in visible content control
				if (!isShiftPressed && this.IsWindowCaptionFocused(focusedElement))
				{
					// The caption is the last Tab stop, so forward Tab wraps to the first
					// focusable element of the window.
					this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
					e.Handled = true;
					return;
				}

				// Backward: If we're at the first element in visible content control, move to WindowCaption
				if (isShiftPressed && this.IsFirstElementInVisibleContent(focusedElement))
				{
					// If the caption cannot take focus, the key falls through to default Shift+Tab
					// handling.
					if (WindowCaption != null && WindowCaption.Focusable)
					{
						WindowCaption.Focus();
						e.Handled = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Checks if the element is the last focusable element in the currently visible content control
		/// </summary>
		private bool IsLastElementInVisibleContent(DependencyObject element)
		{
			// Only the first visible step counts, so if two steps are visible at once the later
			// ones are ignored.
			var visibleContent = GetVisibleContentControl();
			if (visibleContent == null) return false;

			// If element is within a TreeView, consider it as last
			// This handles the case where TreeView items are navigated with Down arrow
			if (IsWithinTreeView(element))
			{
				// Any focus inside a tree counts as the end of the content, so Tab leaves the tree
				// for Cancel and arrow keys move between items.
				return true;
			}

			// Find the last focusable element in the visible content
			var lastElement = GetLastFocusableElement(visibleContent);
			// A step with no focusable element leaves Tab to default handling.
			if (lastElement == null) return false;

			// Check if element is the last focusable element or a descendant of it
			return lastElement == element || IsDescendantOf(element, lastElement);
		}

		/// <summary>
		/// Checks if the element is within a TreeView control
		/// </summary>
		private bool IsWithinTreeView(DependencyObject element)
		{
			var current = element;
			while (current != null)
			{
				// Walks visual parents up to the root, so a tree anywhere above the element
				// counts, even outside the current step.
				if (current is TreeView || current is TreeViewItem)
				{
					return true;
				}
				current = VisualTreeHelper.GetParent(current);
			}
			return false;
		}

		/// <summary>
		/// Checks if the element is the first focusable element in the currently visible content control
		/// </summary>
		private bool IsFirstElementInVisibleContent(DependencyObject element)
		{
			var visibleContent = GetVisibleContentControl();
			if (visibleContent == null) return false;

			// Find the first focusable element in the visible content
			var firstElement = GetFirstFocusableElement(visibleContent);
			if (firstElement == null) return false;

			// Check if element is the first focusable element or a descendant of it
			return firstElement == element || IsDescendantOf(element, firstElement);
		}

		/// <summary>
		/// Gets the currently visible content control in order: CtrlSelectProfile -> CtrlSelectMAPIFolder -> CtrlGeneralSettings
		/// </summary>
		private UIElement GetVisibleContentControl()
		{
			// Order matters when more than one step is visible: profile first, then MAPI folder,
			// then general settings.
			if (CtrlSelectProfile != null && CtrlSelectProfile.Visibility == Visibility.Visible)
				return CtrlSelectProfile;
			if (CtrlSelectMAPIFolder != null && CtrlSelectMAPIFolder.Visibility == Visibility.Visible)
				return CtrlSelectMAPIFolder;
			if (CtrlGeneralSettings != null && CtrlGeneralSettings.Visibility == Visibility.Visible)
				return CtrlGeneralSettings;
			return null;
		}

		/// <summary>
		/// Gets the first focusable element in the visual tree (depth-first, top to bottom).
		/// Only checks UIElement objects that are focusable and visible.
		/// </summary>
		private UIElement GetFirstFocusableElement(DependencyObject parent)
		{
			// Returns the element itself if it is focusable, without looking further down, so a
			// focusable container wins over its children.
			if (parent == null) return null;

			// Check if this element is focusable and visible
			if (parent is UIElement uiElement && uiElement.Focusable && uiElement.IsVisible)
			{
				return uiElement;
			}

			// Recursively search children
			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				var result = GetFirstFocusableElement(child);
				if (result != null)
					return result;
			}

			return null;
		}

		/// <summary>
		/// Gets the last focusable element in the visual tree (depth-first, bottom to top).
		/// Only checks UIElement objects that are focusable and visible.
		/// </summary>
		private UIElement GetLastFocusableElement(DependencyObject parent)
		{
			if (parent == null) return null;

			// Later children overwrite earlier finds, so the result is the last focusable element
			// in depth-first order.
			UIElement lastFound = null;

			// Check if this element is focusable and visible
			if (parent is UIElement uiElement && uiElement.Focusable && uiElement.IsVisible)
			{
				lastFound = uiElement;
			}

			// Recursively search children (overwrite lastFound if we find a later one)
			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				var result = GetLastFocusableElement(child);
				if (result != null)
					lastFound = result;
			}

			return lastFound;
		}

		/// <summary>
		/// Checks if element is a descendant of ancestor
		/// </summary>
		private bool IsDescendantOf(DependencyObject element, DependencyObject ancestor)
		{
			DependencyObject current = element;
			while (current != null)
			{
				if (current == ancestor)
					return true;
				current = VisualTreeHelper.GetParent(current);
			}
			return false;
		}

		/// <summary>
		/// Checks if the element is the first visible button (CancelButton)
		/// </summary>
		private bool IsFirstVisibleButton(DependencyObject element)
		{
			// Cancel is always treated as the first button, whichever buttons are actually
			// visible.
			return element == CancelButton || IsDescendantOf(element, CancelButton);
		}

		/// <summary>
		/// Checks if WindowCaption is focused
		/// </summary>
		private bool IsWindowCaptionFocused(DependencyObject element)
		{
			// Matches focus on any part inside the caption as well as on the caption itself.
			return element == WindowCaption || IsDescendantOf(element, WindowCaption);
		}

		/// <summary>
		/// Moves focus to the first visible button (CancelButton)
		/// </summary>
		private bool MoveFocusToFirstVisibleButton()
		{
			// Returns false if Cancel is hidden or disabled, so Tab falls back to default handling
			// instead of being swallowed.
			if (CancelButton != null && CancelButton.Visibility == Visibility.Visible && CancelButton.IsEnabled)
			{
				CancelButton.Focus();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves focus to the last element in the currently visible content control
		/// </summary>
		private bool MoveFocusToLastContentElement()
		{
			var visibleContent = GetVisibleContentControl();
			if (visibleContent == null) return false;

			// For CtrlSelectMAPIFolder, if there's a selected item in the TreeView, focus that item
			// Otherwise, find the TreeView and focus it
			if (visibleContent == CtrlSelectMAPIFolder)
			{
				var treeView = FindTreeView(visibleContent);
				if (treeView != null)
				{
					// If there's a selected item, focus that item
					if (treeView.SelectedItem != null)
					{
						// ContainerFromItem returns null for nested or not yet generated items, so
						// the code then focuses the tree itself.
						var selectedContainer = treeView.ItemContainerGenerator.ContainerFromItem(treeView.SelectedItem) as TreeViewItem;
						if (selectedContainer != null)
						{
							selectedContainer.Focus();
							return true;
						}
					}
					
					// Otherwise, focus the TreeView itself
					treeView.Focus();
					return true;
				}
			}

			// For other content, find the last focusable element
			var lastElement = GetLastFocusableElement(visibleContent);
			if (lastElement != null)
			{
				lastElement.Focus();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Finds the first TreeView in the visual tree
		/// </summary>
		private TreeView FindTreeView(DependencyObject parent)
		{
			if (parent == null) return null;

			if (parent is TreeView treeView)
			{
				return treeView;
			}

			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				var result = FindTreeView(child);
				if (result != null)
					return result;
			}

			return null;
		}

		#endregion
	}
}
