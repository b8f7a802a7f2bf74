/*
 * Filters a sequence of call numbers by the mode named in the converter parameter and returns
 * either the matching numbers or their count. When a mode finds nothing matching, a localized
 * placeholder number is appended first. A blank parameter, an unknown mode name or a value that is
 * not such a sequence comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model.Converter
{
   public sealed class XPCallNumbersFilterConverter : IValueConverter
   {
      public object Convert(object value , Type targetType , object parameter , CultureInfo culture)
      {
         if (value is IEnumerable<XPCallNumber> numbers)
         {
            var mustAdd = parameter as string;

            if (string.IsNullOrWhiteSpace(mustAdd))
            {
               return numbers;
            }

            // The copy is made only when a placeholder must be added, so the caller's collection
            // is never changed. Building it also repoints numbers at the copy, so the filter or
            // count that follows runs over the list that holds the placeholder.
            var lazyList = new System.Lazy<List<XPCallNumber>>(() =>
            {
               var list = new List<XPCallNumber>(numbers);
               numbers = list;
               return list;
            });

            switch (mustAdd)
            {
               case "callable":
                  if (!numbers.Any(p => !p.IsFax && !p.IsVoicemail))
                  {
                     lazyList.Value.Add(new XPCallNumber(ResX.Ids_ContactFinder_NoCallableNumbers , XPCallNumberType.Office , XPCallNumberDisplayFormat.Default , null , null));
                  }

                  // Where returns a deferred query over the copy or the source, so it is evaluated
                  // again each time the target enumerates it.
                  return numbers.Where(p => !p.IsFax && !p.IsVoicemail);

               case "callableAsNumber":
                  if (numbers.Count(p => !p.IsFax && !p.IsVoicemail) == 0)
                  {
                     lazyList.Value.Add(new XPCallNumber(ResX.Ids_ContactFinder_NoCallableNumbers , XPCallNumberType.Office , XPCallNumberDisplayFormat.Default , null , null));
                  }

                  return numbers.Count(p => !p.IsFax && !p.IsVoicemail);

               case "fax":
                  if (!numbers.Any(p => p.IsFax))
                  {
                     lazyList.Value.Add(new XPCallNumber(ResX.Ids_ContactFinder_NoFaxNumbers , XPCallNumberType.Fax , XPCallNumberDisplayFormat.Default , null , null));
                  }

                  return numbers.Where(p => p.IsFax);

               case "faxAsNumber":
                  if (numbers.Count(p => p.IsFax) == 0)
                  {
                     lazyList.Value.Add(new XPCallNumber(ResX.Ids_ContactFinder_NoFaxNumbers , XPCallNumberType.Fax , XPCallNumberDisplayFormat.Default , null , null));
                  }

                  // Counts again after the possible placeholder, as the callable variant does.
                  return numbers.Count(p => p.IsFax);

               // Voicemail gets no placeholder; an empty result stays empty.
               case "voicemail":
                  return numbers.Where(p => p.IsVoicemail);
            }
         }

         return value;
      }

      public object ConvertBack(object value , Type targetType , object parameter , CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }
   }
}
