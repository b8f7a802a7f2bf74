using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
	/// <summary>
	/// Search box behavior.
	/// </summary>
	public sealed class SearchTextBoxBehavior : Behavior<Controls.SearchBox>
	{
		/// <summary>
		/// Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <remarks>
		/// Override this to hook up functionality to the AssociatedObject.
		/// </remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.PreviewKeyDown += this.AssociatedObject_PreviewKeyDown;
		}

		/// <summary>
		/// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
		/// </summary>
		/// <remarks>
		/// Override this to unhook functionality from the AssociatedObject.
		/// </remarks>
		protected override void OnDetaching()
		{
			if (this.AssociatedObject != null)
			{
				this.AssociatedObject.PreviewKeyDown -= this.AssociatedObject_PreviewKeyDown;
			}

			base.OnDetaching();
		}

		/// <summary>
		/// Jumps to the <see cref="ListBoxItem"/> the item is selected
		/// </summary>
		/// <param name="a_sender">The sender.</param>
		/// <param name="a_e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void AssociatedObject_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
		{
			// The Tag holds the result list box; without a Tag or for keys other than Down the key
			// passes through unchanged.
			if ((this.AssociatedObject as FrameworkElement)?.Tag == null || a_e.Key != Key.Down)
			{
				return;
			}

			// An open drop-down keeps Down for its own navigation.
			if (((ComboBox)this.AssociatedObject).IsDropDownOpen)
			{
				return;
			}

			if (((FrameworkElement)this.AssociatedObject).Tag is ListBox a_listBox)
			{
				a_listBox.SelectedIndex = 0;
				// The container can be null when the item has not been generated, e.g. under
				// virtualization; focus then stays in the box.
				if (a_listBox.ItemContainerGenerator.ContainerFromItem(a_listBox.SelectedItem) is ListBoxItem a_lbi)
				{
					// The first item may be hidden by a filter or collapsed template, so the first
					// visible container gets selection and focus instead.
					if (a_lbi.IsVisible)
					{
						a_lbi.Focus();
					}
					else
					{
						//search for the first listboxitem which is visible and select it
						for (int i = 0; i < a_listBox.Items.Count; i++)
						{
							if (a_listBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem a_listBoxItem && a_listBoxItem.IsVisible)
							{
								a_listBox.SelectedIndex = i;
								a_listBoxItem.Focus();
								break;
							}
						}
					}
				}
			}

			// Down is marked handled whenever a Tag is set, even if no item could be focused.
			a_e.Handled = true;
		}
	}
}
