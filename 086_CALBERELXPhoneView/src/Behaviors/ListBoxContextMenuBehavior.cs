/*
 * Opens a journal context menu for a ListBox on right mouse button release at the pointer, or on
 * the Apps key or Shift+F10 below the list box. The selected item's type picks which
 * JournalDataToolbarHelper method builds the menu: call and meeting entries come first and return
 * at once, appointments and reminders need a single selection, and a multi-selection is handled
 * only if it starts with a reminder.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors;

public class ListBoxContextMenuBehavior : Behavior<ListBox>
{
	/// <summary>
	/// One helper per behavior instance, used for every menu this list box opens.
	/// </summary>
	private readonly JournalDataToolbarHelper m_journalDataToolbarHelper = new();

	protected override void OnAttached()
	{
		base.OnAttached();

		if (AssociatedObject == null)
		{
			return;
		}
		AssociatedObject.PreviewKeyDown += OnAssociatedObjectPreviewKeyDown;
		AssociatedObject.PreviewMouseRightButtonUp += OnAssociatedObjectPreviewMouseRightButtonUp;
	}

	protected override void OnDetaching()
	{
		if (AssociatedObject != null)
		{
			AssociatedObject.PreviewKeyDown -= OnAssociatedObjectPreviewKeyDown;
			AssociatedObject.PreviewMouseRightButtonUp -= OnAssociatedObjectPreviewMouseRightButtonUp;
		}

		base.OnDetaching();
	}

	private void OnAssociatedObjectPreviewKeyDown(object? a_sender, KeyEventArgs a_args)
	{
		// WPF reports F10 and Alt combinations as Key.System with the real key in SystemKey.
		// Below, && binds tighter than ||, so the test means Apps alone, or F10 with Shift held.
		var key = a_args.Key == Key.System ? a_args.SystemKey : a_args.Key;

		// Open context menu by "context menu" key, or key+shift combination.
		// Keyboard.IsKeyDown() doesn't solve our problem -> there are too many
		// keyboard layouts, trying to find the real keys is like shooting in the dark.
		if (key == Key.Apps || key == Key.F10 &&
			(Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
		{
			OpenContextMenu(PlacementMode.Bottom);
			a_args.Handled = true;
		}
	}

	private void OnAssociatedObjectPreviewMouseRightButtonUp(object? a_sender, MouseButtonEventArgs a_args)
	{
		OpenContextMenu(PlacementMode.MousePoint);
		// Marking the preview event handled keeps later handlers of this and the bubbling event
		// from acting on the same click.
		a_args.Handled = true;
	}

	private void OpenContextMenu(PlacementMode a_placementMode)
	{
		if (AssociatedObject.SelectedItem is XPJournalEntry callEntry)
		{
			m_journalDataToolbarHelper.OpenJournalContextMenu((AssociatedObject, callEntry, a_placementMode));
			return;
		}

		// Meeting Entry.
		if (AssociatedObject.SelectedItem is Tuple<XPMeetingGroup, XPMeetingEntry> meetingEntry)
		{
			m_journalDataToolbarHelper.OpenMeetingContextMenu((AssociatedObject, meetingEntry, a_placementMode));
			return;
		}

		// Single selection.
		if (AssociatedObject.SelectedItems.Count == 1)
		{
			// Appointment entry.
			if (AssociatedObject.SelectedItem is Tuple<XPAppointmentGroup, XPAppointmentEntry> appointmentEntry)
			{
				// The appointment and reminder checks are independent and fall through to the
				// multi-selection test, which cannot match with one selected item.
				m_journalDataToolbarHelper.OpenAppointmentContextMenu((AssociatedObject, appointmentEntry, a_placementMode));
			}

			// Reminder entry.
			if (AssociatedObject.SelectedItem is Tuple<XPReminderGroup, XPReminderEntry> reminderEntry)
			{
				m_journalDataToolbarHelper.OpenReminderContextMenu((AssociatedObject, reminderEntry, a_placementMode));
			}
		}

		// Multi selection.
		if (AssociatedObject.SelectedItems.Count > 1 &&
			AssociatedObject.SelectedItems.Cast<object>().First() is Tuple<XPReminderGroup, XPReminderEntry>)
		{
			// The first selected item decides the case, and every selected item is then cast to
			// the reminder tuple type before the list is passed on.
			m_journalDataToolbarHelper.OpenAppointmentsContextMenuMulti((AssociatedObject,
				AssociatedObject.SelectedItems.Cast<Tuple<XPReminderGroup, XPReminderEntry>>().ToList(), a_placementMode));
		}
	}
}
