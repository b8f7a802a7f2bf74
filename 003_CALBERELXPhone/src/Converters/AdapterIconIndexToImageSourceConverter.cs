using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts an <see cref="int"/> value into the proper image source <see cref="BitmapImage"/> value.
    /// </summary>
    public class AdapterIconIndexToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Lookup order: the bound index, then the parameter parsed as an int, then index 0 for a
        /// bound value of -1. Anything else yields UnsetValue.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is int)
            {
                var iconIndexNr = (int)a_value;
                var image = CreateBitmapImageFromIconIndex(iconIndexNr);
                if (image != null)
                {
                    return image;
                }
            }

            // The parameter acts as a fallback index when the bound value is not an int or has no
            // icon.
            if (a_parameter != null && int.TryParse(a_parameter.ToString(), out int iconIndexNr2))
            {
                var image = CreateBitmapImageFromIconIndex(iconIndexNr2);
                if (image != null)
                {
                    return image;
                }
            }

            // If no index is passed, but a IconIndex of -1 is transferred, the icon.ndx (Default Icon) is used.
            if (a_value is int iconIndex)
            {
                // Because -1 is not a dictionary key, it only gets here and is shown with icon 0.
                if (iconIndex == (-1))
                {
                    var image = CreateBitmapImageFromIconIndex(0);
                    if (image != null)
                    {
                        return image;
                    }
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Converting back doesn't make sense.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Creates a <see cref="BitmapImage"/> from the specified icon <paramref name="a_iconIndex"/>.
        /// </summary>
        /// <param name="a_iconIndex">The icon index/number of the icon (see IconProvider).</param>
        /// <returns>The created image from the source or null if the source or icon index was invalid.</returns>
        private static BitmapImage CreateBitmapImageFromIconIndex(int a_iconIndex)
        {
            // An empty source means the index has no entry.
            var source = GetSourceString(a_iconIndex);
            if (!string.IsNullOrEmpty(source))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // A relative pack-style path resolves into the resources assembly named in the
                // dictionary entry.
                image.UriSource = new Uri(source, UriKind.Relative);
                image.EndInit();
                return image;
            }
            return null;
        }

        /// <summary>
        /// Gets the source string representing the icon from the icon <paramref name="a_iconIndexNr"/>.
        /// If anything is invalid <c>""</c> is returned.
        /// </summary>
        /// <param name="a_iconIndexNr">The icon index/number of the icon (see IconProvider).</param>
        /// <returns>The proper source or an empty <see langword="string"/> if anything is wrong.</returns>
        private static string GetSourceString(int a_iconIndexNr)
        {
            // Unknown indices produce an empty string, never an exception.
            if (!s_dictionary.TryGetValue(a_iconIndexNr, out var source))
            {
                return string.Empty;
            }

            return source;
        }

        #region Dictionary

        /// <summary>
        /// The dictionary of all icons, they should have and be named like the IconProvider.
        /// </summary>
        private static readonly Dictionary<int, string> s_dictionary = new Dictionary<int, string>
        {
        { 0, "/CALBEREL.XPhone.Resources;component/Assets/0_DbGeneric.png" },
        { 1, "/CALBEREL.XPhone.Resources;component/Assets/1_DbOutlook.png" },
        { 2, "/CALBEREL.XPhone.Resources;component/Assets/2_DbNotes.png" },
        { 3, "/CALBEREL.XPhone.Resources;component/Assets/3_DbSql.png" },
        { 4, "/CALBEREL.XPhone.Resources;component/Assets/4_DbTobit.png" },
        { 5, "/CALBEREL.XPhone.Resources;component/Assets/5_DbWeb.png" },
        { 6, "/CALBEREL.XPhone.Resources;component/Assets/6_DbCD.png" },
        { 7, "/CALBEREL.XPhone.Resources;component/Assets/7_DbDatev.png" },
        { 8, "/CALBEREL.XPhone.Resources;component/Assets/8_DbDeTe.png" },
        { 9, "/CALBEREL.XPhone.Resources;component/Assets/9_DbCrm.png" },
        { 10, "/CALBEREL.XPhone.Resources;component/Assets/10_DbSwissEtv.png" },
        { 11, "/CALBEREL.XPhone.Resources;component/Assets/11_DbGoogle.png" },
        { 12, "/CALBEREL.XPhone.Resources;component/Assets/12_DbCompany.png" },
        { 13, "/CALBEREL.XPhone.Resources;component/Assets/13_DbPers.png" },
        { 14, "/CALBEREL.XPhone.Resources;component/Assets/14_DbSalesforce.png" },
        { 15, "/CALBEREL.XPhone.Resources;component/Assets/15_DbZam.png" },
        { 16, "/CALBEREL.XPhone.Resources;component/Assets/9_DbCrm.png" },
        { 17, "/CALBEREL.XPhone.Resources;component/Assets/17_DbSharedfolder.png" },
        { 100, "/CALBEREL.XPhone.Resources;component/Assets/100_DbContactlist.png" },
    };
        #endregion
    }
}
