/*
 * While the mouse is over the attached element, the Button in the rightmost column of the same row
 * of its parent Grid gets full opacity; on leave, that button's local opacity is cleared so its
 * styled or inherited value applies again. Both mouse events go through SetOpacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors;

public class LastColumnElementOpacityBehavior : Behavior<FrameworkElement>
{
	protected override void OnAttached()
	{
		base.OnAttached();

		AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
		AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
	}


	protected override void OnDetaching()
	{
		if (AssociatedObject != null)
		{
			AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
			AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
		}

		base.OnDetaching();
	}


	#region Event Handlers

	/// <summary>
	/// The sender must be a UIElement whose direct visual parent is a Grid; otherwise nothing
	/// changes.
	/// </summary>
	private void SetOpacity(object a_sender, bool a_opaque)
	{
		UIElement senderElement = (UIElement) a_sender;
		int senderRow = Grid.GetRow(senderElement);
		int senderRightMostColumn;

		var senderParentGrid = VisualTreeHelper.GetParent(senderElement) as Grid;

		if (senderParentGrid == null)
			return;

		// With 4 column definitions the target column is 3; with none, Count - 1 is -1 and no
		// button matches.
		senderRightMostColumn = senderParentGrid.ColumnDefinitions.Count - 1;

		for (var i = 0; i < VisualTreeHelper.GetChildrenCount(senderParentGrid); i++)
		{
			if (VisualTreeHelper.GetChild(senderParentGrid, i) is Button button)
			{
				if (Grid.GetColumn(button).Equals(senderRightMostColumn))
				{
					if (Grid.GetRow(button).Equals(senderRow))
					{
						if (a_opaque)
						{
							button.SetValue(UIElement.OpacityProperty, DependencyProperty.UnsetValue);    // Revert to default value
							// Only the first matching button is changed.
							return;
						}
						else
						{
							button.SetValue(UIElement.OpacityProperty, 1.0);
							return;
						}
					}
				}
			}
		}
	}

	private void AssociatedObject_MouseEnter(object a_sender, MouseEventArgs a_e)
	{
		// Passing false sets the button's opacity to 1.0.
		SetOpacity(a_sender, false);
	}

	private void AssociatedObject_MouseLeave(object a_sender, MouseEventArgs a_e)
	{
		SetOpacity(a_sender, true);
	}

	#endregion
}
