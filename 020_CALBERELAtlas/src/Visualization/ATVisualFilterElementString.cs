/*
 * Represents a filter element for string members. Its FilterValue setter stores the text form of
 * any value with every percent sign removed, and null stays null.
 */
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    [DataContractAttribute()]
    public class ATVisualFilterElementString : ATVisualFilterElement
    {
        public override string ElementDataType
        {
            get 
            {
                return "string";
            }
        }

        public override object FilterValue
        {
            get
            {
                return base.FilterValue;
            }
            set
            {
                if(value == null)
                {
                    base.FilterValue = null;
                }
                else
                {
                    // Removing '%' turns "50%abc" into "50abc", so the stored text never holds a
                    // percent sign; a non-string value such as the int 5 is stored as "5".
                    base.FilterValue = value.ToString().Replace("%","");
                }                
            }
        }

        internal ATVisualFilterElementString(string a_memberName,
                                             string a_displayName,
                                             List<ATVisualFilterService.Operators> a_compareOperators)
            : base(   a_memberName,
                      a_displayName,
                      a_compareOperators )
        {
        }

        /// <summary>
        /// The clone starts with a null FilterValue and the undefined operator; only the names and
        /// a copy of the allowed operators carry over.
        /// </summary>
        public override IATVisualFilterElement Clone()
        {
            return new ATVisualFilterElementString(MemberName,
                                                   DisplayName,
                                                   m_validOperators);
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
