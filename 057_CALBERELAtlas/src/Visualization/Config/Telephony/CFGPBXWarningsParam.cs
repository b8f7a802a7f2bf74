/*
 * Carries three flags telling whether fixnet, FreeSwitch or mobile warnings exist, all false by
 * default; ToString returns a fixed type name and no state.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGPBXWarningsParam : ATVisualParamObject
	{
		public CFGPBXWarningsParam()
		{
			FixnetWarningsExist = false;
			FreeSwitchWarningsExist = false;
			MobileWarningsExist = false;
		}

		[DataMember]
		public bool FixnetWarningsExist { get; set; }

		[DataMember]
		public bool FreeSwitchWarningsExist { get; set; }

		[DataMember]
		public bool MobileWarningsExist { get; set; }

		public override string ToString()
		{
			return "CFGPBXWarningsParam";
		}
	}
}
