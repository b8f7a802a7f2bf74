/*
 * Picks a notification brush from application resources for a Windows Forms message box icon. The
 * converter parameter chooses the Background or Foreground role. The Hand icon gets the
 * warning-style resources and every other icon gets the info or text ones. A non-icon value or any
 * other parameter yields black.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;

namespace CALBEREL.XPhone.Converters
{
	public sealed class MessageBoxImageToBackgroundBrushConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			string par;

			if (a_value is MessageBoxIcon messageBox)
			{
				par = a_parameter as string;

				if (par != null && par == "Background")
				{
					if (messageBox == MessageBoxIcon.Hand)
					{
						// FindResource throws when the key is missing. The as-cast yields null if
						// the resource is not a Brush.
						return System.Windows.Application.Current.FindResource("MessageAreaBackgroundBrush") as Brush;
					}

					return System.Windows.Application.Current.FindResource("InfoNotificationAreaBackgroundBrush") as Brush;
				}

				par = a_parameter as string;
				if (par != null && par == "Foreground")
				{
					if (messageBox == MessageBoxIcon.Hand)
					{
						return System.Windows.Application.Current.FindResource("WarnNotificationAreaBackgroundBrush") as Brush;
					}

					return System.Windows.Application.Current.FindResource("ContentBlackTextBrush") as Brush;
				}
			}

			return Brushes.Black;
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
