/*
 * Represents a filter element for integer members whose FilterValue setter stores either an int or
 * null, and rejects any value that does not parse.
 */
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    [DataContractAttribute()]
    public class ATVisualFilterElementInteger : ATVisualFilterElement
    {

        public override string ElementDataType
        {
            get 
            {
                return "integer";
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
                // Null and boxed ints are stored as they are, without any parsing.
                if ((value == null) || (value is int))
                {
                    base.FilterValue = value;
                }
                else
                {
                    int convertValue = 0;
                    // Other values go through their string form, so the string "42" or the long 42
                    // becomes the int 42, while "4.2" or 5000000000 fails to parse.
                    if (int.TryParse(Convert.ToString(value), out convertValue))
                    {
                        base.FilterValue = convertValue;
                    }
                    else
                    {
                        // The message is stored in ValidationError before the throw, so the
                        // element keeps the reason even if the caller catches the exception; the
                        // previous FilterValue stays as it was.
                        ValidationError = ResX.Ids_Ex_WrongIntegerInFilterElement(MemberName);
                        throw new Exception(ResX.Ids_Ex_WrongIntegerInFilterElement(MemberName));
                    }
                }
            }
        }

        internal ATVisualFilterElementInteger(string a_memberName,
                                              string a_displayName,
                                              List<ATVisualFilterService.Operators> a_compareOperators)
            : base(   a_memberName,
                      a_displayName,
                      a_compareOperators )
        {
        }

        public override IATVisualFilterElement Clone()
        {
            return new ATVisualFilterElementInteger(MemberName,
                                                    DisplayName,
                                                    m_validOperators);
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
