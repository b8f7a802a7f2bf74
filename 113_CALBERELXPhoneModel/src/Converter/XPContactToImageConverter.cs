/*
 * Produces a WPF image for a contact or for raw picture bytes. For an XPContact the decoded image
 * is stored once in the contact's extensions and reused on later calls, while other contact types
 * and byte arrays are decoded again on every call. Decoding goes through ToBitmapImage, and a
 * missing picture or a failed decode ends in DependencyProperty.UnsetValue, so the binding falls
 * back to its own default. The typed Convert overloads wrap the binding entry point for use from
 * code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model.Converter
{
   public class XPContactToImageConverter : IValueConverter
   {
      public static readonly XPContactToImageConverter Instance = new XPContactToImageConverter();

      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         // Only image or object targets are served; any other target type gets UnsetValue.
         if (targetType != typeof(ImageSource) && targetType != typeof(object))
         {
            return DependencyProperty.UnsetValue;
         }

         byte[] pictureData = null;

         if (value is XPContact)
         {
            var xpContact = (XPContact) value;

            // get the attached image cache -> avoid time-consuming access to the DataProvider
            var imageCache = xpContact.Extensions.Find<XPContactImageCache>();

            if (imageCache == null)
            {
               // get picture from server/contact and save it as cache
               pictureData = ((XPContact) value).Picture;

               imageCache = new XPContactImageCache(ToBitmapImage(pictureData));

               // The cache is attached even when decoding gave null, so Picture is not read again
               // for this contact and later calls keep returning UnsetValue.
               xpContact.Extensions.Add(imageCache);
            }

            if (imageCache.Image == null)
            {
               return DependencyProperty.UnsetValue;
            }

            return (ImageSource) imageCache.Image;
         }

         if (value is VDCContact)
         {
            pictureData = ((VDCContact) value).Picture.GetValueOrDefault();
         }
         else if (value is byte[])
         {
            pictureData = (byte[]) value;
         }

         var rv = ToBitmapImage(pictureData);

         return rv == null ? DependencyProperty.UnsetValue : (ImageSource) rv;
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }

      public ImageSource Convert(XPContact a_contact)
      {
         return this.Convert(a_contact , typeof(ImageSource) , null , null) as ImageSource;
      }

      public ImageSource Convert(VDCContact a_contact)
      {
         return this.Convert(a_contact , typeof(ImageSource) , null , null) as ImageSource;
      }

      public ImageSource Convert(byte[] a_bytearray)
      {
         return this.Convert(a_bytearray , typeof(ImageSource) , null , null) as ImageSource;
      }

      /// <summary>
      /// Returns null for null input, and also when any step inside the try throws; the exception
      /// is logged.
      /// </summary>
      public static BitmapImage ToBitmapImage(byte[] a_bytearray, bool a_freezeImage=true)
      {
         if (a_bytearray == null)
         {
            return null;
         }

         try
         {
            using (var stream = new MemoryStream(a_bytearray))
            {
               var bitmapImage = new BitmapImage();

               bitmapImage.BeginInit();
               bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // don't hold streamsource forever
               bitmapImage.StreamSource = stream;
               bitmapImage.EndInit();

               if (a_freezeImage)
               {
                  // A frozen image is read-only and can be used from threads other than the one
                  // that created it, which matters because cached images are handed out again on
                  // later calls.
                  bitmapImage.Freeze();
               }

               return bitmapImage;
            }
         }
         catch (Exception ex)
         {
            XPLog.Contacts.ERROR(ex);
         }

         return null;
      }
   }
}
