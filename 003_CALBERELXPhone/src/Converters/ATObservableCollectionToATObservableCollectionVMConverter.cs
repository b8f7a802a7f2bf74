/*
 * Wraps a read-only observable collection of XPTeamItem in the matching view-model collection so
 * that a WPF binding can show it; conversion back is refused.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Model in ViewModel
    /// </summary>
    public sealed class ATObservableCollectionToATObservableCollectionVMConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Modelinstanz</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>ViewModelinstanz</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // Only the generic collection type over XPTeamItem matches here; null or any other
            // collection falls through and is returned as is.
            var teamitemList = a_value as ATReadOnlyObservableCollection<XPTeamItem>;
            if (teamitemList != null)
            {
               // Each call creates a fresh wrapper over the same model list, tied to the
               // SynchronizationContext current on the calling thread, which may be null.
               return new ATReadOnlyObservableCollectionVM<XPTeamItem>(teamitemList, SynchronizationContext.Current);
            }
            return a_value;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
