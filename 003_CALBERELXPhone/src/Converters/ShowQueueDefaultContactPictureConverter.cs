/*
 * Returns true when the value is a contact with call-center queue info and no picture of its own.
 * A missing CallCenterInfo, or any non-contact value, gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ShowQueueDefaultContactPictureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            XPContact contact = value as XPContact;
            if(contact != null)
            {
                if(contact.CallCenterInfo?.Queue != null && contact.Picture == null)
                {
                    return true;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back throws.
            throw new InvalidOperationException("ShowQueueDefaultContactPictureConverter can only be used OneWay.");
        }
    }
}
