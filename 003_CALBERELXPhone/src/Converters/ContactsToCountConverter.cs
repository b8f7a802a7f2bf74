/*
 * Multi-binding converter that produces the count text for a grouped contact list header. When the
 * second value is a CollectionViewGroup, its item count is returned as an invariant-culture
 * string. Otherwise the first value's ToString result is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ContactsToCountConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // values[1] is indexed without a length check, so the binding must supply at least two
            // values.
            var values = a_values.ToArray();
            var collectionViewGroup = values[1] as CollectionViewGroup;
            if (collectionViewGroup != null)
            {
                // check if contact element equals null
                if (collectionViewGroup.Items.Count == 1)
                {
                    // A group whose single item is a (CLSGroup, XPContact) tuple with a null
                    // contact shows "0" rather than "1".
                    var tuple = collectionViewGroup.Items[0] as Tuple<CLSGroup, XPContact>;
                    if (tuple != null)
                    {
                        var contact = tuple.Item2;
                        if(contact == null)
                            return 0.ToString(CultureInfo.InvariantCulture);
                    }
                }
                return collectionViewGroup.ItemCount.ToString(CultureInfo.InvariantCulture);
            }
            return values[0].ToString();
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            throw new NotSupportedException();
        }
    }
}
