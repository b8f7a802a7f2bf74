/*
 * Shows an element's own text or content as its tooltip only when the element is laid out no wider
 * than its unconstrained measured width, and clears the tooltip otherwise. Attaching evaluates
 * once, then re-evaluates on every size change and, for a TextBlock only, on every change of its
 * Text property. Detaching removes both subscriptions. The handlers are static and take the
 * element from the event sender, so the behavior holds no state of its own.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior that adds a tooltip automatically if the (text) control has insufficient width to display a text.
    /// </summary>
    public sealed class AutoToolTipBehavior : Behavior<FrameworkElement>
    {
        //#########################################################################
        protected override void OnAttached()
        {
            base.OnAttached();

            FrameworkElement element = AssociatedObject;
            // Without an associated element there is nothing to measure or subscribe to, so no
            // handler is registered.
            if (element == null)
            {
                return;
            }

            // Evaluate once right away so the tooltip is correct before the first resize or text
            // change.
            ComputeAutoTooltip(element);
            element.SizeChanged += new SizeChangedEventHandler(OnAssociatedObjectSizeChanged);
            TextBlock tb = element as TextBlock;
            if (tb != null)
            {
                // A TextBlock's Text can change without any size change, so the property is
                // observed separately through its descriptor.
                DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock))
                    .AddValueChanged(tb, new EventHandler(OnTextChanged));
            }
        }

        //#########################################################################
        protected override void OnDetaching()
        {
            FrameworkElement element = AssociatedObject;
            if (element != null)
            {
                element.SizeChanged -= new SizeChangedEventHandler(OnAssociatedObjectSizeChanged);
                TextBlock tb = element as TextBlock;
                if (tb != null)
                {
                    // The new delegate wraps the same static method, so it compares equal to the
                    // one added in OnAttached and removes that subscription.
                    DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock))
                        .RemoveValueChanged(tb, new EventHandler(OnTextChanged));
                }
            }

            base.OnDetaching();
        }

        //#########################################################################
        private static void OnAssociatedObjectSizeChanged(object a_sender, SizeChangedEventArgs a_args)
        {
            ComputeAutoTooltip(a_sender as FrameworkElement);
        }

        //#########################################################################
        private static void OnTextChanged(object a_sender, EventArgs a_eventArgs)
        {
            ComputeAutoTooltip(a_sender as FrameworkElement);
        }

        /// <summary>
        /// Computes the tooltip if the control has insufficient width to display the text.
        /// </summary>
        private static void ComputeAutoTooltip(UIElement a_element)
        {
            if (a_element == null)
            {
                return;
            }

            // Measuring with infinite space makes DesiredSize the natural, unclipped size of the
            // content, independent of the width the layout actually granted.
            a_element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            if (a_element is TextBlock textBlock)
            {
                // Example with zero margins: ActualWidth 100 and DesiredSize 140 give -40, which
                // is at most 0.1, so the text becomes the tooltip. ActualWidth 200 and DesiredSize
                // 120 give 80, so the tooltip is cleared to null. Empty text also yields null, so
                // no blank tooltip appears.
                ToolTipService.SetToolTip(textBlock, textBlock.ActualWidth - textBlock.DesiredSize.Width - textBlock.Margin.Left - textBlock.Margin.Right <= 0.1
                    ? (string.IsNullOrEmpty(textBlock.Text) ? null : textBlock.Text)
                    : null);
            }
            else if (a_element is TextBox textBox)
            {
                ToolTipService.SetToolTip(textBox, textBox.ActualWidth - textBox.DesiredSize.Width - textBox.Margin.Left - textBox.Margin.Right <= 0.1
                    ? (string.IsNullOrEmpty(textBox.Text) ? null : textBox.Text)
                    : null);
            }
            else if (a_element is ContentControl contentCtrl)
            {
                // Here the Content object itself becomes the tooltip, without an emptiness check.
                ToolTipService.SetToolTip(contentCtrl, contentCtrl.ActualWidth - contentCtrl.DesiredSize.Width - contentCtrl.Margin.Left - contentCtrl.Margin.Right <= 0.1 ? contentCtrl.Content : null);
            }
        }
    }
}
