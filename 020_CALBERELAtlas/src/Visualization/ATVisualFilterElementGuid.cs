using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
#if !TS_TOOLS
    [DataContractAttribute()]
    public class ATVisualFilterElementGuid : ATVisualFilterElement
    {
        public override string ElementDataType
        {
            get 
            {
                return "guid";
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
                //if the value is null, then set to an empty GUID
                if ((value == null))
                {
                    base.FilterValue = ATGuid.EmptyGuid();
                }
                else if ((value is ATGuid) || ((ATGuid.IsValidGuid(value.ToString()))))
                {
                    if(value is ATGuid)
                    {
                        base.FilterValue = value;
                    }
                    else
                    {
                        base.FilterValue = new ATGuid(value.ToString());
                    }
                }
                else
                {
                    ValidationError = ResX.Ids_Ex_WrongGuidInFilterElement(MemberName);
                    throw new Exception(ResX.Ids_Ex_WrongGuidInFilterElement(MemberName));
                }
            }
        }

        internal ATVisualFilterElementGuid(string a_memberName,
                                           string a_displayName,
                                           List<ATVisualFilterService.Operators> a_compareOperators)
            : base( a_memberName,
                    a_displayName,
                    a_compareOperators )
        {
        }

        public override IATVisualFilterElement Clone()
        {
            return new ATVisualFilterElementGuid(MemberName,
                                                 DisplayName,
                                                 m_validOperators);
        }

        public override bool IsValid()
        {
            return true;
        }
    }
#endif
}
