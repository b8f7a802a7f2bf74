/*
 * Turns a contact-directory adapter into its display name. The adapter can come alone or as the
 * first item of a tuple with an adapter list. When no usable name is found, the converter
 * parameter is returned as the fallback text, and conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPAdapterToDisplayStringConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         var name = (string) null;
         var adapter = value as IVDCAdapter;

         if (adapter != null)
         {
            // The Unknown and Temporary adapters are matched by Id and give no name, so the
            // caller's fallback parameter appears instead.
            name = adapter.Id == VDCAdapter.Unknown.Id || adapter.Id == VDCAdapter.Temporary.Id ? null : adapter.Name;

            // Only the direct adapter path renames the journal adapter; the tuple path keeps the
            // raw name.
            if (!string.IsNullOrEmpty(name) && name.Equals("JournalAdapter"))
            {
               name = "Journal Cache";
            }
         }
         else
         {
            var tuple = value as Tuple<IVDCAdapter , IReadOnlyList<IVDCAdapter>>;

            if (tuple != null)
            {
               adapter = tuple.Item1;

               if (adapter != null)
               {
                  name = adapter.Id == VDCAdapter.Unknown.Id || adapter.Id == VDCAdapter.Temporary.Id ? null : adapter.Name;
               }
            }
         }

         return string.IsNullOrEmpty(name) ? parameter : name;
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }
   }
}
