/*
 * Adds keyboard and focus handling for a drop-down to a FrameworkElement. OnTargetChanged parses
 * the Target string into flags, and OnAttached and OnDetaching read those flags to choose which
 * events to subscribe, so Target has to be set before the behavior is attached. Escape and Return
 * close the element, and Down focuses the first item of the Menu inside the drop-down Popup's
 * Grid. Losing focus to anything but a MenuItem also closes it.
 */
using CALBEREL.XPhone.Extensions;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Behaviors
{
	public sealed class PopupBehavior : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Read through GetDropDown(this), so it must be set on the behavior instance, not on the
		/// associated element.
		/// </summary>
		public static readonly DependencyProperty DropDownProperty = DependencyProperty.RegisterAttached(
			"DropDown",
			typeof(Popup),
			typeof(PopupBehavior),
			new PropertyMetadata()
		);

		public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached(
			"Target",
			typeof(string),
			typeof(PopupBehavior),
			new PropertyMetadata(OnTargetChanged)
		);

		/// <summary>
		/// Set only by OnTargetChanged and never cleared; read at attach and detach time.
		/// </summary>
		private bool m_isPreviewKeyDownAttached;
		private bool m_lostFocusAttached;

		protected override void OnAttached()
		{
			base.OnAttached();

			// Changing Target after this point sets the flags but adds no handlers.
			if (m_isPreviewKeyDownAttached == true)
			{
				AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
			}

			if (m_lostFocusAttached == true)
			{
				AssociatedObject.LostFocus += OnLostFocus;
			}
		}

		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
			{
				if (m_isPreviewKeyDownAttached == true)
				{
					AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
				}

				if (m_lostFocusAttached == true)
				{
					AssociatedObject.LostFocus -= OnLostFocus;
				}
			}
			
			base.OnDetaching();
		}

		private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_args)
		{
			switch (a_args.Key)
			{
				case Key.Escape:
					ClosePopup();
					break;

				case Key.Return:
					ClosePopup();
					break;

				case Key.Down:
					SelectPopup();
					break;
			}

			// These three keys are marked handled even when the close or focus step finds nothing
			// to act on.
			a_args.Handled = a_args.Key == Key.Escape || a_args.Key == Key.Return || a_args.Key == Key.Down;
		}

		private void OnLostFocus(object a_sender, RoutedEventArgs a_args)
		{
			ToggleButton toggleButton = AssociatedObject as ToggleButton;
			if (toggleButton == null)
			{
				return;
			}

			Popup popup = GetDropDown(this);
			if (popup == null || popup.IsOpen == false)
			{
				return;
			}

			Grid grid = popup.Child as Grid;
			if (grid == null)
			{
				return;
			}

			Menu menu = grid.FindVisualChild<Menu>();
			if (menu == null)
			{
				return;
			}
			
			Window window = toggleButton.FindVisualAncestor<Window>();
			IInputElement focusedElement = FocusManager.GetFocusedElement(window);
			if (focusedElement == null)
			{
				ClosePopup();
				return;
			}
			
			// When focus moves into a MenuItem, the popup stays open so keyboard navigation in the
			// menu can go on.
			if (focusedElement is MenuItem == false)
			{
				ClosePopup();
			}
		}

		private void ClosePopup()
		{
			FrameworkElement target = AssociatedObject;
			if (target != null)
			{
				// Deferred to ContextIdle so the change runs after the current key or focus event
				// has finished.
				Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
				{
					// The associated element itself is closed: a Popup has IsOpen cleared and a
					// ToggleButton is unchecked, while other element types are left untouched.
					Popup popup = target as Popup;
					if (popup != null)
					{
						popup.IsOpen = false;

						if (popup.IsOpen == true)
						{
							Keyboard.ClearFocus();
						}
					}
					else
					{
						ToggleButton toggleButton = target as ToggleButton;
						if (toggleButton != null)
						{
							if (toggleButton.IsChecked == true)
							{
								toggleButton.IsChecked = false;
							}							
						}						
					}
				}));
			}
		}

		private void SelectPopup()
		{
			if (AssociatedObject is ToggleButton == false)
			{
				return;
			}

			Popup popup = GetDropDown(this);
			Grid grid = popup?.Child as Grid;
			if (grid == null)
			{
				return;
			}
			
			Menu menu = grid.FindVisualChild<Menu>();
			// Container 0 is the first menu item; it is null if that container has not been
			// generated, and then nothing gets focus.
			DependencyObject container = menu?.ItemContainerGenerator.ContainerFromIndex(index: 0);
			MenuItem menuItem = container as MenuItem;

			if (menuItem != null)
			{
				Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
				{
					menuItem.Focus();
					Keyboard.Focus(menuItem);
				}));
			}
		}

		public static void SetDropDown(DependencyObject a_element, Popup a_value)
		{
			a_element.SetValue(DropDownProperty, a_value);
		}

		public static Popup GetDropDown(DependencyObject a_element)
		{
			return (Popup) a_element.GetValue(DropDownProperty);
		}

		public static void SetTarget(DependencyObject a_element, string a_value)
		{
			a_element.SetValue(TargetProperty, a_value);
		}

		public static string GetTarget(DependencyObject a_element)
		{
			return (string) a_element.GetValue(TargetProperty);
		}
		
		private static void OnTargetChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
		{
			// This only acts when Target is set on a PopupBehavior; for example
			// "PreviewKeyDown+LostFocus" splits into two tokens and sets both flags, while empty
			// or unknown tokens are ignored.
			PopupBehavior behavior = a_d as PopupBehavior;
			if (behavior == null || a_args.NewValue == null)
			{
				return;
			}

			string[] splittedValues = a_args.NewValue.ToString().Split('+', '-', ',', ' ');

			foreach (string value in splittedValues)
			{
				switch (value)
				{
					case "PreviewKeyDown":
						behavior.m_isPreviewKeyDownAttached = true;
						break;

					case "LostFocus":
						behavior.m_lostFocusAttached = true;
						break;
				}
			}
		}
	}
}
