/*
 * A Grid behavior that rearranges the grid each time it gets focus, based on where the
 * ToggleButton stored in its Tag sits. If the toggle's Top is greater than the grid's, the two
 * Path children move to row 1 and turn 180 degrees, and the third child moves to row 0. Otherwise
 * the paths go back to row 0 with no rotation. The second path's first-seen margin is kept so the
 * flipped layout can mirror it and the normal layout can restore it.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
    public sealed class ForwardingComboBoxChildBehavior : Behavior<Grid>
	{
		#region ==== Fields

		/// <summary>
		/// Stays false until a focus event finds a ToggleButton in Tag. While false, flipping also
		/// needs IsTopOriented, and the normal-layout branch does nothing.
		/// </summary>
		bool m_loaded;
		/// <summary>
		/// Captured once and used as the reference for whether the second path's margin is
		/// currently mirrored.
		/// </summary>
		Thickness? m_originalMargin;

		#endregion

		// ===========================================================================
		#region ==== Events

		protected override void OnAttached()
		{
			base.OnAttached();
			var target = AssociatedObject;

			if (target != null)
			{
				// The handler is removed again in OnDetaching so the grid keeps no reference to
				// this behavior.
				target.GotFocus += OnAssociatedObjectGotFocus;
			}
		}

		protected override void OnDetaching()
		{
			var target = AssociatedObject;

			if (target != null)
			{
				target.GotFocus -= OnAssociatedObjectGotFocus;
			}

			base.OnDetaching();
		}

		private void OnAssociatedObjectGotFocus(object a_sender, RoutedEventArgs a_args)
		{
			var target = AssociatedObject;
			var toggle = target?.Tag as ToggleButton;

			if (toggle == null)
			{
				return;
			}

			var p1 = toggle.GetAbsolutePlacement();
			var p2 = target.GetAbsolutePlacement();

			// Expects at least three children, with the first two being Paths. If they are not
			// Paths, no layout change is made, but m_loaded is still set.
			if (target.Children[0] is Path p && target.Children[1] is Path p2child)
			{
				if (!m_originalMargin.HasValue)
				{
					m_originalMargin = p2child.Margin;
				}

				if (p1.Top > p2.Top)
				{
					if (m_loaded)
					{
						target.RowDefinitions[0].Height = GridLength.Auto;
						target.RowDefinitions[1].Height = new GridLength(6);

						Grid.SetRow(target.Children[0], 1);
						Grid.SetRow(target.Children[1], 1);
						Grid.SetRow(target.Children[2], 0);

						// Row 1 was just set to 6, so the paths rotate around the point (0, 3).
						var xy2 = target.RowDefinitions[1].Height.Value / 2;
						p.RenderTransform = new RotateTransform(180, 0, xy2);
						p2child.RenderTransform = new RotateTransform(180, 0, xy2);

						// The margin is mirrored only while it still equals the original, so
						// repeated focus doesn't mirror it twice. For example, (2,4,2,0) becomes
						// (2,-4,2,-0.5).
						if (m_originalMargin.HasValue && m_originalMargin == p2child.Margin)
						{
							p2child.Margin = new Thickness(m_originalMargin.Value.Left, -1 * m_originalMargin.Value.Top, m_originalMargin.Value.Right, -0.5);
						}
					}
					else
					{
						if (IsTopOriented(target))
						{
							target.RowDefinitions[0].Height = GridLength.Auto;
							target.RowDefinitions[1].Height = new GridLength(6);

							Grid.SetRow(target.Children[0], 1);
							Grid.SetRow(target.Children[1], 1);
							Grid.SetRow(target.Children[2], 0);

							var xy = target.RowDefinitions[1].Height.Value / 2;
							p.RenderTransform = new RotateTransform(180, 0, xy);
							p2child.RenderTransform = new RotateTransform(180, 0, xy);

							if (m_originalMargin.HasValue && m_originalMargin == p2child.Margin)
							{
								p2child.Margin = new Thickness(m_originalMargin.Value.Left, -1 * m_originalMargin.Value.Top, m_originalMargin.Value.Right, -0.5);
							}
						}
					}
				}
				else
				{
					if (m_loaded)
					{
						target.RowDefinitions[0].Height = new GridLength(6);
						target.RowDefinitions[1].Height = GridLength.Auto;

						Grid.SetRow(target.Children[0], 0);
						Grid.SetRow(target.Children[1], 0);
						Grid.SetRow(target.Children[2], 1);

						// Angle 0 cancels any earlier flip, and with no rotation the centre point
						// has no effect.
						var xy = target.RowDefinitions[1].Height.Value / 2;
						p.RenderTransform = new RotateTransform(0, 0, xy);
						p2child.RenderTransform = new RotateTransform(0, 0, xy);

						if (m_originalMargin.HasValue && m_originalMargin != p2child.Margin)
						{
							p2child.Margin = m_originalMargin.Value;
						}
					}
				}
			}

			m_loaded = true;
		}

		// ===========================================================================
		
		#region ==== Support Methods

		private static bool IsTopOriented(UIElement a_target)
		{
			// Measuring with unbounded space makes DesiredSize the grid's natural height.
			a_target.Measure(new Size(Double.MaxValue, Double.MaxValue));
			var window = Application.Current.MainWindow;
			var monitor = Monitor.GetMonitorFromWindow(window);

			if (window != null)
			{
				// This is the scaled space left between the window's bottom edge and the monitor's
				// bottom edge. The result is true when the grid is taller than that space.
				var distance = monitor.BoundsAreaScaled.Height - (window.Top + window.ActualHeight);
				return distance < a_target.DesiredSize.Height;
			}

			return false;
		}

		#endregion

		#endregion
	}
}
