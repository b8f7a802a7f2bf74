using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to display custom names for regular team panel groups.
    /// </summary>
    public sealed class TeamPanelCustomizedGroupLabelsConverter : IMultiValueConverter
    {
        /// <summary>
        /// Position files live in a per-user "CALBEREL\TeamPanel" folder under the roaming
        /// application data directory, one XML file per group.
        /// </summary>
        private readonly string m_teamPanelItemPositionToFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CALBEREL\\TeamPanel");

        /// <summary>
        /// Read all persisted positions of the given ContactListGroup. 
        /// </summary>
        /// <param name="a_userGuid">User ID.</param>
        /// <param name="a_clsGroup">The ContactListGroup the position data is linked to.</param>
        /// <returns>A collection of the last persisted item positions for the given user and CLS group.</returns>
        private List<TeamPanelItemPositionData> ReadPersistedItemPositionCollection(Guid a_userGuid, Guid a_clsGroup)
        {
            List<TeamPanelItemPositionData> teamPanelItemPositionCollection = null;

            try
            {
                // The file is named after the group id alone, for example "<groupId>.xml" in the
                // TeamPanel folder.
                string filePath = $"{m_teamPanelItemPositionToFilePath}\\{a_clsGroup}{".xml"}";

                if (File.Exists(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<TeamPanelItemPositionData>));

                    using (FileStream fs = new FileStream(filePath, FileMode.Open))
                    {
                        teamPanelItemPositionCollection = (List<TeamPanelItemPositionData>) serializer.Deserialize(fs);
                    }
                }
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.Message, MessengerToken.ErrorMessage);
            }

            return teamPanelItemPositionCollection;
        }

        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="a_values">The array of values that the source bindings in the MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Only the first binding value is read; it must be a CLSGroup, otherwise null is
            // returned.
            if (a_values[0] is CLSGroup clsGroup)
            {
                // Guid.Empty is passed as the user; only entries flagged as labels are kept, and a
                // missing or unreadable file yields null.
                var labels = ReadPersistedItemPositionCollection(Guid.Empty, clsGroup.Id)?.Where(a_x => a_x.IsLabel);

                if (labels == null)
                {
                    return null;
                }

                List<Label> collection = new List<Label>();

                foreach (var label in labels)
                {
                    Label l = new Label();

                    l.Content = label.DisplayName;
                    // The tag packs position, contact id, group id and the animate flag into a
                    // Tuple<Point, string, Guid, bool>; TeamPanelAnimateLabelConverter matches on
                    // exactly this shape, so changing the item order or types here breaks it.
                    l.Tag = Tuple.Create(label.ItemPosition, label.ContactId, clsGroup.Id, label.Animate);

                    collection.Add(l);
                }

                return collection;
            }

            return null;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types that the source should convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new [] { DependencyProperty.UnsetValue};
        }

        #endregion
    }
}
