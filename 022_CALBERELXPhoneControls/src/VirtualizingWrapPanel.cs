/*
 * Gives every child of a wrap panel the same size through one dependency property: setting
 * ChildSize copies its width and height into ItemWidth and ItemHeight, and AffectsMeasure triggers
 * a new layout pass. SetVerticalOffset scrolls the ScrollViewer that FindVisualAncestor returns,
 * and does nothing when none is found.
 */
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Wrap panel of the team panel's contact list: every child gets ChildSize; the list scrolls through the
    /// scroll viewer around the panel.
    /// </summary>
    public class VirtualizingWrapPanel : WrapPanel
    {
        public static readonly DependencyProperty ChildSizeProperty = DependencyProperty.Register("ChildSize", typeof(Size), typeof(VirtualizingWrapPanel),
            new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, OnChildSizeChanged));

        public Size ChildSize
        {
            get { return (Size)GetValue(ChildSizeProperty); }
            set { SetValue(ChildSizeProperty, value); }
        }

        private static void OnChildSizeChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
        {
            var panel = (VirtualizingWrapPanel)a_d;
            var size = (Size)a_args.NewValue;
            // An empty Size sets both item dimensions to NaN, so WrapPanel sizes each child by its
            // own desired size again.
            panel.ItemWidth = size.IsEmpty ? double.NaN : size.Width;
            panel.ItemHeight = size.IsEmpty ? double.NaN : size.Height;
        }

        public void SetVerticalOffset(double a_offset)
        {
            this.FindVisualAncestor<ScrollViewer>()?.ScrollToVerticalOffset(a_offset);
        }
    }
}
