/*
 * Packs two to twelve multi-binding values, in order, into one System.Tuple of objects; other
 * counts are rejected, and nothing is converted back.
 */
using System;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert n-Objects in Tuple<object, object, ..., object>
    /// </summary>
    public sealed class ObjectsToTupleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Konvertiert Werte.
        /// </summary>
        /// <param name="a_values">Werte.</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Tuple.</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // Fewer than two values, or a null array, yield UnsetValue instead of a tuple.
            if (a_values == null || a_values.Length < 2)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The array length alone picks the tuple arity; element types are not checked, and
            // null entries are kept.
            switch (a_values.Length)
            {
                // Two to seven values map one to one onto Item1 to Item7.
                case 2:
                    return Tuple.Create(a_values[0], a_values[1]);
                case 3:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2]);
                case 4:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3]);
                case 5:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4]);
                case 6:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5]);
                case 7:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6]);
                // With eight values, Tuple.Create puts the last one into Rest as a one-item tuple,
                // so a_values[7] is read as Rest.Item1.
                case 8:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6], a_values[7]);
                // For nine to twelve values the inner tuple is passed as the eighth argument and
                // is therefore wrapped once more: with nine values, a_values[7] is at
                // Rest.Item1.Item1 and a_values[8] at Rest.Item1.Item2.
                case 9:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6], Tuple.Create(a_values[7], a_values[8]));
                case 10:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6], Tuple.Create(a_values[7], a_values[8], a_values[9]));
                case 11:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6], Tuple.Create(a_values[7], a_values[8], a_values[9], a_values[10]));
                case 12:
                    return Tuple.Create(a_values[0], a_values[1], a_values[2], a_values[3], a_values[4], a_values[5], a_values[6], Tuple.Create(a_values[7], a_values[8], a_values[9], a_values[10], a_values[11]));
                default:
                    // Thirteen or more values raise ArgumentOutOfRangeException instead of
                    // returning a value.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Nicht unterstützt.
        /// </summary>
        /// <param name="a_value"></param>
        /// <param name="a_targetTypes"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>null.</returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // A tuple is never split back into separate values.
            return null;
        }
    }
}
