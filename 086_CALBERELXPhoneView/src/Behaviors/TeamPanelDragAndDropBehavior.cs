using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model;
using System.Linq;
using System.Windows.Controls;
using CALBEREL.XPhone.Controls;

namespace CALBEREL.XPhone.View.Behaviors
{
	/// <summary>
	/// Drag and drop contacts from an attached list box to the team panel.
	/// </summary>
	public sealed class TeamPanelDragAndDropBehavior : Behavior<FrameworkElement>
	{
		#region Constants

		/// <summary>
		/// Drag format.
		/// </summary>
		private const string DragFormat = "TeamPanelDropBox";

		#endregion


		#region Members

		/// <summary>
		/// Position of the left mouse button down.
		/// </summary>
		private Point m_startPoint;

		/// <summary>
		/// Flag indicating if the preview mouse left button down event is attached.
		/// </summary>
		private bool m_isPreviewMouseLeftButtonDownAttached;

		/// <summary>
		/// Flag indicating if the mouse move event is attached.
		/// </summary>
		private bool m_isMouseMoveAttached;

		/// <summary>
		/// Flag indicating if the drop event is attached.
		/// </summary>
		private bool m_isDropAttached;

		/// <summary>
		/// Flag indicating if a multi select is in progress.
		/// </summary>
		private bool m_isMultiSelect;

		/// <summary>
		/// Flag indicating if the mouse is moving.
		/// </summary>
		private bool m_isMouseMoving;

		#endregion


		#region Public static methods

		#region Target

		/// <summary>
		/// Target property.
		/// </summary>
		public static readonly DependencyProperty TargetProperty =
			DependencyProperty.RegisterAttached(
				"Target",
				typeof(string),
				typeof(TeamPanelDragAndDropBehavior),
				new PropertyMetadata(OnTargetChanged)
			);

		/// <summary>
		/// Sets the target.
		/// </summary>
		/// <param name="a_element">The element to be modified.</param>
		/// <param name="a_value">New value.</param>
		public static void SetTarget(DependencyObject a_element, string a_value)
		{
			a_element.SetValue(TargetProperty, a_value);
		}

		/// <summary>
		/// Gets the target.
		/// </summary>
		/// <param name="a_element">The element from which to read the value.</param>
		/// <returns>Current value.</returns>
		public static string GetTarget(DependencyObject a_element)
		{
			return (string)a_element.GetValue(TargetProperty);
		}

		/// <summary>
		/// Updates flags if property was changed.
		/// </summary>
		/// <param name="a_d">Object with property.</param>
		/// <param name="a_args">New value.</param>
		private static void OnTargetChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
		{
			var a_dragAndDropBehaviors = a_d as TeamPanelDragAndDropBehavior;
			if (a_dragAndDropBehaviors != null && a_args.NewValue != null)
			{
				// The target string lists the events to hook, separated by '+', '-', ',' or space;
				// unknown names are ignored. Flags are only ever set, never cleared, so removing a
				// name later has no effect.
				foreach (string a_item in a_args.NewValue.ToString().Split('+', '-', ',', ' '))
				{
					switch (a_item)
					{
						case "PreviewMouseLeftButtonDown":
							{
								a_dragAndDropBehaviors.m_isPreviewMouseLeftButtonDownAttached = true;
								break;
							}
						case "MouseMove":
							{
								a_dragAndDropBehaviors.m_isMouseMoveAttached = true;
								break;
							}
						case "Drop":
							{
								a_dragAndDropBehaviors.m_isDropAttached = true;
								break;
							}
						default:
							break;
					}
				}
			}
		}

		#endregion

		#endregion


		#region Protected methods

		/// <summary>
		/// Called when [attached].
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			var a_frameworkElement = this.AssociatedObject;
			if (a_frameworkElement == null)
			{
				return;
			}

			// Flags are read only here, so the Target value must be set before the behavior
			// attaches or the matching handlers are never hooked.
			if (this.m_isPreviewMouseLeftButtonDownAttached)
			{
				a_frameworkElement.PreviewMouseLeftButtonDown += this.OnFrameworkElementPreviewMouseLeftButtonDown;
				a_frameworkElement.PreviewMouseLeftButtonUp += this.OnFrameworkElementPreviewMouseLeftButtonUp;
			}

			if (this.m_isMouseMoveAttached)
			{
				a_frameworkElement.MouseMove += this.OnFrameworkElementMouseMove;
			}

			if (this.m_isDropAttached)
			{
				a_frameworkElement.Drop += this.OnFrameworkElementDrop;
			}
		}

		/// <summary>
		/// Called when [detaching].
		/// </summary>
		protected override void OnDetaching()
		{
			var a_frameworkElement = this.AssociatedObject;
			if (a_frameworkElement != null)
			{
				if (this.m_isPreviewMouseLeftButtonDownAttached)
				{
					a_frameworkElement.PreviewMouseLeftButtonDown -= this.OnFrameworkElementPreviewMouseLeftButtonDown;
					a_frameworkElement.PreviewMouseLeftButtonUp -= this.OnFrameworkElementPreviewMouseLeftButtonUp;
				}

				if (this.m_isMouseMoveAttached)
				{
					a_frameworkElement.MouseMove -= this.OnFrameworkElementMouseMove;
				}

				if (this.m_isDropAttached)
				{
					a_frameworkElement.Drop -= this.OnFrameworkElementDrop;
				}
			}

			base.OnDetaching();
		}

		#endregion


		#region Private methods

		/// <summary>
		/// When the preview mouse left button is down get the mouse position.
		/// </summary>
		/// <param name="a_sender">Send object.</param>
		/// <param name="a_args">Event Arguments.</param>
		private void OnFrameworkElementPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_args)
		{
			this.m_startPoint = a_args.GetPosition(null);
			this.m_isMultiSelect = Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift;
			this.m_isMouseMoving = false;

			ListBox a_listbox = this.AssociatedObject as ListBox;
			// With several items selected and no Ctrl or Shift, a click on an already selected
			// item is swallowed so the selection survives for a drag of all of them.
			if ((a_listbox != null) && (a_listbox.SelectedItems.Count > 1) && !this.m_isMultiSelect)
			{
				FrameworkElement original = a_args.OriginalSource as FrameworkElement;
				ListBoxItem a_listBoxItem = original?.FindVisualAncestor<ListBoxItem>();
				if ((a_listBoxItem != null) && a_listBoxItem.IsSelected)
				{
					bool handled = true;
					FrameworkElement orgSrc = (FrameworkElement)a_args.OriginalSource;

					// do not prevent menuitems seletion from being clicked
					if (orgSrc?.FindVisualAncestor<MenuItem>() != null)
					{
						handled = false;
					}

					a_args.Handled = handled;
				}
			}
		}

		/// <summary>
		/// When the preview mouse left button is released and the mouse was not moved annd a multi seletion exists, clear the selection an select only the item under the mouse.
		/// </summary>
		/// <param name="a_sender">Send object.</param>
		/// <param name="a_args">Event Arguments.</param>
		private void OnFrameworkElementPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_args)
		{
			// The multi-select flag is rechecked on release, so letting go of Ctrl or Shift before
			// the button counts as a plain click.
			if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
			{
				this.m_isMultiSelect = false;
			}

			// A click without movement on a selected item of a multi selection collapses the
			// selection to that one item, undoing what the swallowed button-down kept.
			if (!this.m_isMouseMoving && !this.m_isMultiSelect)
			{
				ListBox a_listbox = this.AssociatedObject as ListBox;
				if ((a_listbox != null) && (a_listbox.SelectedItems.Count > 1))
				{
					FrameworkElement original = a_args.OriginalSource as FrameworkElement;
					if (original != null)
					{
						ListBoxItem a_listBoxItem = original.FindVisualAncestor<ListBoxItem>();
						if ((a_listBoxItem != null) && a_listBoxItem.IsSelected)
						{
							a_listbox.SelectedIndex = -1;
							a_listBoxItem.IsSelected = true;
						}
					}
				}
			}

			this.m_isMouseMoving = false;
		}

		/// <summary>
		/// When the mouse is moved and a drag operation stated, add all selected contacts to the drag data.
		/// </summary>
		/// <param name="a_sender">Send object.</param>
		/// <param name="a_args">Event Arguments.</param>
		private void OnFrameworkElementMouseMove(object a_sender, MouseEventArgs a_args)
		{
			// Any move marks the gesture as moving, even without a pressed button, so the next
			// button-up never collapses the selection.
			this.m_isMouseMoving = true;
			if (a_args.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}

			// Do not invoke this behaviour when a thumb is dragged.
			if (Mouse.DirectlyOver is System.Windows.Controls.Primitives.Thumb)
			{
				return;
			}

			ListBox a_listbox = this.AssociatedObject as ListBox;
			if ((a_listbox == null) || (a_listbox.SelectedItems.Count <= 0))
			{
				return;
			}

			Vector a_diff = this.m_startPoint - a_args.GetPosition(null);
			// A drag starts only past the system drag distance, e.g. with a 4 pixel minimum a 3
			// pixel jitter still counts as a click.
			if ((Math.Abs(a_diff.X) > SystemParameters.MinimumHorizontalDragDistance) ||
				(Math.Abs(a_diff.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				try
				{
					var a_items = new List<XPContact>(a_listbox.SelectedItems.Count);
					// Selected items are expected to be group-contact pairs; the cast throws for
					// any other item type and the catch below then logs it.
					a_items.AddRange(a_listbox.SelectedItems.Cast<Tuple<Atlas.ContactList.CLSGroup, XPContact>>().Select(item => item.Item2));

					DataObject a_data = new DataObject(DragFormat, a_items);
					// DoDragDrop blocks until the drop is done, so the selection is cleared only
					// after the drop target has handled the data.
					DragDrop.DoDragDrop((DependencyObject)a_args.OriginalSource, a_data, DragDropEffects.Copy);
				}
				catch (Exception a_ex)
				{
					a_ex.GetDetailedMessage(Log.Write, nameof(OnFrameworkElementMouseMove));
				}

				a_listbox.SelectedItem = null;
			}
		}

		/// <summary>
		/// When a contact is drop at the team panel list boxes, add the contact to the selected team.
		/// </summary>
		/// <param name="a_sender">Send object.</param>
		/// <param name="a_args">Event Arguments.</param>
		private async void OnFrameworkElementDrop(object a_sender, DragEventArgs a_args)
		{
			if (a_args.Data.GetDataPresent(DragFormat))
			{
				List<XPContact> a_data = a_args.Data.GetData(DragFormat) as List<XPContact>;
				if (a_data != null)
				{
					var a_teamPanel = this.AssociatedObject as TeamPanel;
					if (a_teamPanel?.SelectedTeamItem != null)
					{
						try
						{
							// Contacts cannot be added to a server group; the user gets a message
							// box and nothing is added.
							if (a_teamPanel.SelectedTeamItem.Item1.IsServerGroup())
							{
								Messenger.Default.Send(Properties.Resource.Principal_ServerGroupInvalidOperation, MessengerToken.ShowError);
								return;
							}
							// This handler is async void, so the catch here is the only place an
							// exception from adding contacts can be caught.
							await AddContacts(a_teamPanel.ComponentContacts, a_teamPanel.SelectedTeamItem, a_data);
						}
						catch (Exception a_ex)
						{
							a_ex.GetDetailedMessage(Log.Write, nameof(OnFrameworkElementDrop));
						}
					}
				}
			}
		}

		/// <summary>
		/// Fire the request to add the contacts to the selected team.
		/// </summary>
		/// <param name="a_componentContacts">XPContacts component. Could be <c>null</c>.</param>
		/// <param name="a_selectedItem">Team Name to add the contacts to. Could be <c>null</c>.</param>
		/// <param name="a_contacts">Collection of contacts which should be added.</param>
		/// <returns></returns>
		private static System.Threading.Tasks.Task AddContacts(XPComponentContacts a_componentContacts, Tuple<Atlas.ContactList.CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>> a_selectedItem, List<XPContact> a_contacts)
		{
			// A missing component or team yields a completed task, so the drop silently adds
			// nothing.
			if (a_componentContacts == null || a_selectedItem?.Item1 == null)
			{
				return System.Threading.Tasks.Task.FromResult(0);
			}

			return a_componentContacts.ContactList.AddContactsAsync(a_contacts, a_selectedItem.Item1.Id);
		}

		#endregion

	}
}
