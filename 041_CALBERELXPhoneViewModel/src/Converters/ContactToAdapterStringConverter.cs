using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Converters
{
    public class ContactToAdapterStringConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Provides the caption for the contact: the text of the first URL command, else the name of the
        /// contact's original adapter, else the name of its adapter.
        /// </summary>
        /// <param name="a_value">An XPContact object</param>
        /// <param name="a_targetType">Unused</param>
        /// <param name="a_parameter">Unused</param>
        /// <param name="a_culture">Unused</param>
        /// <returns>The caption to get displayed.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var contInfo = a_value as XPContact;
            if (contInfo == null)
                return null;

            string dataStore = null;

            // The toolbar is disposed after the first command text is read.
            var helper = MasterViewModel.Instance.Model.Main.CommandManager
                ?.CreateCommandToolbar<XPContact>(XPCommandToolbarId.URLToolbar);
            try
            {
                // Commands have to be loaded before Collection is read, or the first entry would
                // be missing.
                helper?.GetCommands(contInfo, true);
                var firstOrDefault = helper?.Collection.FirstOrDefault();
                if (!string.IsNullOrEmpty(firstOrDefault?.CommandText?.ToString()))
                    dataStore = firstOrDefault.CommandText.ToString();
            }
            finally
            {
                helper?.SmartDispose();
            }

            if (!string.IsNullOrEmpty(dataStore))
                return dataStore;

            var baseAdapter = contInfo.BaseContact?.OriginalAdapterRef;
            // Unknown and Temporary adapters are not real data stores, so their names are skipped.
            // A null baseAdapter passes both checks, but its name is then null, so the fallback
            // still applies.
            if (baseAdapter?.Id != Atlas.VDir.Contacts.VDCAdapter.Unknown.Id && baseAdapter?.Id != Atlas.VDir.Contacts.VDCAdapter.Temporary.Id)
                dataStore = baseAdapter?.Name;

            // The final fallback is the current adapter's name and may be null.
            return !string.IsNullOrEmpty(dataStore)
                ? dataStore
                : contInfo.BaseContact?.AdapterRef?.Name;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) => DependencyProperty.UnsetValue;

        #endregion
    }
}
