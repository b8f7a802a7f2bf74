/*
 * Represents a filter element for date-time members. It keeps the base FilterValue handling, so a
 * value is stored exactly as given, and it reports its own type tag.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    [DataContractAttribute()]
    public class ATVisualFilterElementDateTime : ATVisualFilterElement
    {
        public override string ElementDataType
        {
            get 
            {
                return "datetime";
            }
        }

        internal ATVisualFilterElementDateTime(string a_memberName,
                                               string a_displayName,
                                               List<ATVisualFilterService.Operators> a_compareOperators)
            : base(   a_memberName,
                      a_displayName,
                      a_compareOperators )
        {
        }

        /// <summary>
        /// Copies the name, the display name and the allowed operators into a fresh list; the
        /// chosen operator, filter value and concat operator go back to their constructor defaults.
        /// </summary>
        public override IATVisualFilterElement Clone()
        {
            return new ATVisualFilterElementDateTime(MemberName,
                                                     DisplayName,
                                                     m_validOperators);
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
