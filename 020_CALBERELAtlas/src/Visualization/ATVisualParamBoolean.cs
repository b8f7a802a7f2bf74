/*
 * Wraps one boolean as a data-contract visual parameter; the value is set only by the constructor
 * and printed by ToString.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
	[DataContract]
	public class ATVisualParamBoolean : ATVisualParamObject
	{
        public ATVisualParamBoolean(bool value)
        {
            Value = value;
        }

        [DataMember]
        public bool Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
