using System.Collections.Generic;
using System.Globalization;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Converter;


namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Provides a wrapper object for a <see cref="IVDCAdapter"/> instance and its related
    /// <see cref="IVDCAdapter"/> objects.
    /// </summary>
    public class VdcAdapterWrapper : System.Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>
    {
        /// <summary>
        /// The converter produces the display text for Item1 only; the related adapters in Item2 do
        /// not affect ToString.
        /// </summary>
        private readonly XPAdapterToDisplayStringConverter m_converter = new XPAdapterToDisplayStringConverter();


        /// <summary>
        /// Creates a new <see cref="VdcAdapterWrapper"/> object.
        /// </summary>
        /// <param name="a_item1">Object that this instance wraps.</param>
        /// <param name="a_item2">
        /// List of <see cref="IVDCAdapter"/> objects related to <paramref name="a_item1"/>.
        /// </param>
        public VdcAdapterWrapper(IVDCAdapter a_item1, IReadOnlyList<IVDCAdapter> a_item2) : base(a_item1, a_item2)
        {
        }

        /// <summary>
        /// Creates a new <see cref="VdcAdapterWrapper"/> object.
        /// </summary>
        /// <param name="a_tuple">Object that provide the <see cref="VdcAdapterWrapper"/> data.</param>
        public VdcAdapterWrapper(System.Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>> a_tuple)
          : this(a_tuple.Item1, a_tuple.Item2)
        {
        }
        #region //--- IFormattable ---

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current
        /// <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current
        /// <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // The current UI culture is used so the text follows the client's display language.
            object value = m_converter.Convert(Item1, typeof(string), null, CultureInfo.CurrentUICulture);
            
            if (value != null)
            {
                return value.ToString();
            }

            // When the converter returns null, the Tuple text of both items is used as the
            // fallback.
            return base.ToString();
        }

        #endregion
    }
}
