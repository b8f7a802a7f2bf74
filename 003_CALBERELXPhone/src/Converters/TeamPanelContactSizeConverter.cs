namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.Atlas.Model;
    using CALBEREL.XPhone.Model;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using GalaSoft.MvvmLight.Messaging;
    using Atlas.ContactList;
    using ViewControllerMessages;
    using Classes;

    /// <summary>
    /// Represents TeamPanelContactSizeConverter
    /// </summary>
    public class TeamPanelContactSizeConverter : IMultiValueConverter
    {
        /// <summary>
        /// The normal height
        /// </summary>
        public const int DefaultNormalHeight = 40;

        /// <summary>
        /// The small height
        /// </summary>
        public const int DefaultSmallHeight = 23;

        /// <summary>
        /// The normal width
        /// </summary>
        public const int DefaultNormalWidth = 200;

        /// <summary>
        /// The small width
        /// </summary>
        public const int DefaultSmallWidth = 180;

        /// <summary>
        /// The default width raster
        /// </summary>
        public const int DefaultWidthRaster = 25;

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="a_values">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Expects the team tuple, the panel's dock and, optionally, the size mode string at
            // index 3.
            if (a_values == null || a_values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            var team = a_values[0] as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
            if (team == null)
            {
                // A non-team value yields null, unlike the unset value returned when bindings are
                // missing.
                return null;
            }

            var contactsDock = Dock.Left;
            // An unset dock binding keeps the default of Dock.Left.
            if (a_values[1] != DependencyProperty.UnsetValue)
            {
                contactsDock = (Dock)a_values[1];
            }

            var height = GetHeight(team, a_parameter as TeamPanelContactDataTemplateSelector);
            var width = GetWidth(team, contactsDock);

            var hasCustomPositioning = false;
            XPhoneClient model = null;
            // The model is fetched synchronously through the messenger callback; if no recipient
            // answers, model stays null and the next line throws.
            Messenger.Default.Send(GetModelCallbackMessage.GetModel(a_res => model = a_res));

            var contactsComponent = model.GetComponent<XPComponentContacts>();
            if (contactsComponent != null && contactsComponent.TeamList.GetIsCustomizedTeamPositioning(team.Item1))
            {
                hasCustomPositioning = true;
            }

            // With custom positioning, a fourth value of "Height" or "Width" returns that single
            // dimension; otherwise a Size with both is returned.
            if (hasCustomPositioning && a_values.Length >= 4 && a_values[3].Equals("Height"))
            {
                return height;
            }

            if (hasCustomPositioning && a_values.Length >= 4 && a_values[3].Equals("Width"))
            {
                return width;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetTypes">The types to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { System.Windows.DependencyProperty.UnsetValue };
        }

        /// <summary>
        /// A team shown Bigger always gets the normal width of 200; otherwise a panel docked left
        /// or right gets 200 and one docked top or bottom gets 180.
        /// </summary>
        private static double GetWidth(Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> a_value, Dock a_dock)
        {
            if (a_value != null && a_value.Item1.TeamDisplayOptions == CLSDisplayOptions.Bigger)
            {
                return DefaultNormalWidth;
            }

            switch (a_dock)
            {
                case Dock.Left:
                case Dock.Right:
                    return DefaultNormalWidth;
                default:
                    return DefaultSmallWidth;
            }
        }

        /// <summary>
        /// Heights from the template selector, when given, take precedence over the fixed 23 and
        /// 40; a team shown Smaller uses the small size.
        /// </summary>
        private static double GetHeight(Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> a_value, TeamPanelContactDataTemplateSelector a_templateSelector)
        {
            if (a_templateSelector != null)
            {
                if (a_value != null && a_value.Item1.TeamDisplayOptions == CLSDisplayOptions.OneLine)
                {
                    return a_templateSelector.GetMeasureSizeOfSmallContactItemDataTemplate().Height;
                }

                return a_templateSelector.GetMeasureSizeOfNormalContactItemDataTemplate().Height;
            }

            if (a_value != null && a_value.Item1.TeamDisplayOptions == CLSDisplayOptions.OneLine)
            {
                return DefaultSmallHeight;
            }

            return DefaultNormalHeight;
        }
    }
}
