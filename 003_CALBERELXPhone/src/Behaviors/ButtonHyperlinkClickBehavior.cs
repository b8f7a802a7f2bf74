/*
 * Subscribes to a Button's Click on attach and unsubscribes on detach; each click reads the
 * button's Tag, turns it into an address string and starts it with Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.Behaviors
{
	/// <summary>
	/// Öffnet die im Tag des Buttons angegebene Webadresse
	/// </summary>
	public sealed class ButtonHyperlinkClickBehavior : Behavior<Button>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Click += AssociatedObjectOnClick;
		}

		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
			{
				AssociatedObject.Click -= AssociatedObjectOnClick;
			}

			base.OnDetaching();
		}

		private void AssociatedObjectOnClick(object a_sender, RoutedEventArgs a_args)
		{
			string url = GetUri();

			// A null Tag or a Tag of any other type gives an empty string, so the click stays
			// unhandled for other handlers.
			if (string.IsNullOrEmpty(url) == false)
			{
				// Wir starten den systemweiten Browser.
				Process.Start(url);
				a_args.Handled = true;
			}
		}

		/// <summary>
		/// A Uri Tag gives its AbsoluteUri; a string Tag is returned as is.
		/// </summary>
		private string GetUri()
		{
			object tag = AssociatedObject.Tag;
			if (tag != null)
			{
				Uri uri = tag as Uri;
				if (uri != null)
				{
					return uri.AbsoluteUri;
				}

				string str = tag as string;
				if (str != null)
				{
					return str;
				}
			}

			return string.Empty;
		}
	}
}
