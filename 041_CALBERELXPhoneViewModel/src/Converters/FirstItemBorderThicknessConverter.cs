using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.ViewModel.Converters
{
    using System.Globalization;

    public class FirstItemBorderThicknessConverter : IMultiValueConverter
    {
        #region Miscellaneous Methods

        /// <summary>
        /// Provides the thickness of the border to set for the external view's navigation items.
        /// </summary>
        /// <param name="values">Values: the collection and the item to check</param>
        /// <param name="targetType">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>A thickness with a value only for the top attribute, if it's the first item that is no root
        /// navigation item. This is equivalent to a line at the top.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects exactly two values. Anything else gives no border.
            if (values == null || values.Length != 2)
                return new Thickness(0);

            var item = values[1];
            if (!(values[0] is IEnumerable enumerable) || item == null)
                return new Thickness(0);

            var enumerator = enumerable.GetEnumerator();
            try
            {
                // Skips the leading RootNavigationItem entries and stops on the first non-root
                // item or at the end. For example, with [Root, Root, A, B] it stops on A. Root
                // items after A are not skipped.
                bool hasItem;
                while ((hasItem = enumerator.MoveNext()) && enumerator.Current is RootNavigationItem) 
                { }

                // When every item is a root item, or the collection is empty, no item gets a
                // border. Only the first non-root item gets the one-pixel
                // top line. Items are compared by reference.
                if (hasItem && enumerator.Current == item)
                    return new Thickness(0, 1, 0, 0);

                return new Thickness(0);
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
