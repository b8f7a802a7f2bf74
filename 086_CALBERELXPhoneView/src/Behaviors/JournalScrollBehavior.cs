/*
 * Shows the start date of the journal entry at the top of an XListBox in a text block while the
 * user scrolls vertically, and hides it three seconds after the last scroll, on a filter-tab
 * switch, or for entries with no start time. Loaded finds the template's ScrollViewer and the
 * indicator, and wires scroll handling only if both exist; Unloaded unhooks the scroll and timer
 * handlers and clears both references. A flag set on a tab switch makes the scroll handler skip
 * exactly one event. Selection changes drop added entries that are not selectable and, if that
 * empties the selection, select the second-to-last item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
    internal sealed class JournalScrollBehavior : Behavior<Controls.XListBox>
    {
        /// <summary>
        /// Hooks the list box events here; OnDetaching removes the same three handlers.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            AssociatedObject.SelectionChanged += ListBoxOnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded -= AssociatedObject_Loaded;
                AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
                AssociatedObject.SelectionChanged -= ListBoxOnSelectionChanged;
            }

            base.OnDetaching();
        }

        #region Event Handlers

        private void AssociatedObject_Loaded(object a_sender, RoutedEventArgs a_e)
        {
            // The ScrollViewer is searched in the control template, which is applied by the time
            // Loaded fires; the indicator is looked up by name from the list box.
            m_scrollViewer = AssociatedObject.Template.FindName("ScrollViewer", AssociatedObject) as ScrollViewer;
            m_scrollingDateIndicator = AssociatedObject.FindName("ScrollingDateIndicator") as TextBlock;

            if (m_scrollViewer != null && m_scrollingDateIndicator != null)
            {
                // scroll update date below scroll bar
                m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

                // workaround to avoid showing date below scrollbar after tab switch
                AssociatedObject.FindVisualAncestor<CtrlJournal>().TabControlFilterSelection.SelectionChanged += (a_s, a_e2) =>
                {
                    // Switching the filter tab scrolls the list, so the next ScrollChanged is
                    // marked to be skipped instead of flashing a date.
                    m_ignoreNextScroll = true;
                    HideScrollingDateIndicator();
                };
            }

            // The timer is configured here but only started by a scroll; Tick is added on each
            // Loaded and removed on each Unloaded, so repeated load cycles keep one subscription.
            m_timer.Interval = TimeSpan.FromSeconds(3);
            m_timer.Tick += Timer_Tick;
        }

        private void AssociatedObject_Unloaded(object a_sender, RoutedEventArgs a_e)
        {
            if (m_scrollViewer != null)
            {
                m_scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
            m_timer.Tick -= Timer_Tick;
            m_scrollViewer = null;
            m_scrollingDateIndicator = null;
        }

        private void Timer_Tick(object a_sender, EventArgs a_e)
        {
            HideScrollingDateIndicator();
        }

        private void HideScrollingDateIndicator()
        {
            if (m_scrollingDateIndicator != null)
            {
                m_scrollingDateIndicator.Text = "";
                m_scrollingDateIndicator.Visibility = Visibility.Collapsed;
            }
        }

        private void ScrollViewer_ScrollChanged(Object a_sender, ScrollChangedEventArgs a_e)
        {
            try
            {
                // The flag is consumed by the first ScrollChanged event, whatever kind of change
                // it reports.
                if (m_ignoreNextScroll)
                {
                    m_ignoreNextScroll = false;
                    return;
                }

                // Show date below scroll bar.
                if (m_scrollingDateIndicator == null
                    || Math.Abs(a_e.VerticalChange) < double.Epsilon)
                {
                    return;
                }

                // The panel's VerticalOffset is cast to an item index below, which fits item-based
                // scrolling where the offset counts items: an offset of 12.0 reads Items[12].
                VirtualizingStackPanel? virtualizingPanel = AssociatedObject.FindVisualChild<VirtualizingStackPanel>();
                if (AssociatedObject.Items.Count <= 0
                    || (virtualizingPanel == null))
                {
                    return;
                }

                // An item that is not a journal entry leaves the indicator as it is.
                if (AssociatedObject.Items[(int)virtualizingPanel.VerticalOffset] is not Model.XPJournalEntry entry)
                    return;

                // Missed and cancelled calls have the date 1.1.0001
                if (entry.BaseEntry.TimeStarted == DateTime.MinValue)
                {
                    HideScrollingDateIndicator();
                    return;
                }

                // The start time is converted to the model's local time zone before it is
                // formatted as a long date.
                var dateString = XPDateTimeToDisplayStringConverter.GetLongDateString(
                    XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(entry.BaseEntry.TimeStarted,
                        MasterViewModel.Instance.Model.LocalTimeZone),
                    false, true);

                m_scrollingDateIndicator.Text = dateString;
                m_scrollingDateIndicator.Visibility = Visibility.Visible;
                // Stop then Start restarts the three-second countdown, so the date stays while
                // scrolling continues and disappears three seconds after the last vertical
                // movement.
                m_timer.Stop();
                m_timer.Start();
            }
            catch (Exception e)
            {
                // Any exception, such as an offset past the end of Items, is logged and not
                // rethrown from the event handler.
                Log.Write.ERROR(e, null, ATLogLevel.Error);
            }
        }

        /// <summary>
        /// Keeps non-selectable journal entries out of the selection; the foreach casts every added
        /// item to XPJournalEntry.
        /// </summary>
        private void ListBoxOnSelectionChanged(object a_sender, SelectionChangedEventArgs a_args)
        {
            if (a_args.AddedItems is not null)
            {
                var changeNecessary = false;

                foreach (Model.XPJournalEntry item in a_args.AddedItems)
                {
                    if (!item.IsSelectable)
                    {
                        AssociatedObject.SelectedItems.Remove(item);
                        changeNecessary = true;
                        a_args.Handled = true;
                    }
                }

                // The fallback runs only if at least one entry was removed and nothing remains
                // selected.
                if (!changeNecessary
                    || AssociatedObject.SelectedItems.Count != 0)
                    return;

                try
                {
                    // With fewer than two items there is no second-to-last index.
                    if (AssociatedObject.Items.Count < 2)
                        return;

                    // With 10 items this selects index 8, the item before the last.
                    var previousItemIndex = AssociatedObject.Items.Count - 2;
                    var previousItem = AssociatedObject.Items[previousItemIndex];

                    AssociatedObject.SelectedItems.Add(previousItem);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// One timer per behavior; a DispatcherTimer ticks on the UI thread, so Timer_Tick can
        /// change the text block directly.
        /// </summary>
        private readonly DispatcherTimer m_timer = new DispatcherTimer();

        /// <summary>
        /// Both references are set only between Loaded and Unloaded; the handlers check them for
        /// null.
        /// </summary>
        private ScrollViewer? m_scrollViewer;
        private TextBlock? m_scrollingDateIndicator;
        private bool m_ignoreNextScroll;

        #endregion
    }
}
