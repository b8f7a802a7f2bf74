/*
 * Keeps the second column of the contact details grid view stretched to fill the list view's
 * remaining width. The width is recalculated when the control is initialized and whenever the list
 * view changes size.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using CALBEREL.XPhone.View.Views;

namespace CALBEREL.XPhone.View.Behaviors
{
    public sealed class ContactDetailsBehavior : Behavior<ContactDetails>
    {
        #region Methods

        /// <exclude />
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Initialized += ContactDetailsBehavior_Initialized;
            AssociatedObject.DetailsListView.SizeChanged += DetailsListView_SizeChanged;
        }

        /// <exclude />
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Initialized -= ContactDetailsBehavior_Initialized;
                AssociatedObject.DetailsListView.SizeChanged -= DetailsListView_SizeChanged;
            }

            base.OnDetaching();
        }

        private void ContactDetailsBehavior_Initialized(object a_sender, EventArgs a_e)
        {
            ResizeListBox();
        }

        private void DetailsListView_SizeChanged(object a_sender, SizeChangedEventArgs a_e)
        {
            ResizeListBox();
        }

        private void ResizeListBox()
        {
            // Any exception during the calculation is swallowed, and the column widths stay as
            // they were.
            try
            {
                var gridView = AssociatedObject.DetailsListView.View as GridView;
                if (gridView == null)
                {
                    return;
                }

                // A view with zero or one column has no second column to stretch.
                if (gridView.Columns.Count <= 1)
                {
                    return;
                }

                var scrollbarWidth = GetScrollBarWidth();
                var width1 = gridView.Columns[0].Width;
                // For example, an ActualWidth of 300, a vertical scroll bar 17 wide and a first
                // column of 100 give the second column 183. A result of zero or less leaves the
                // column untouched.
                var width2 = AssociatedObject.DetailsListView.ActualWidth - scrollbarWidth - width1;

                if ((gridView.Columns.Count > 1) && (width2 > 0))
                {
                    gridView.Columns[1].Width = width2;
                }
            }
            catch (Exception) 
            {/* VOID */}
        }

        private double GetScrollBarWidth()
        {
            var scrollBar = AssociatedObject.DetailsListView.Template.FindName("PART_VerticalScrollBar", AssociatedObject.DetailsListView) as ScrollBar;
            if (scrollBar == null)
            {
                // 20 is used when the template has no PART_VerticalScrollBar. A collapsed bar has
                // an ActualWidth of 0, so the columns then get the full width.
                return 20;
            }

            return scrollBar.ActualWidth;
        }

        #endregion
    }
}
