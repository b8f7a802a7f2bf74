/*
 * Extends the state description with a PBX state, exposed both as the enum and as its number.
 * Clone copies the state and the description into a new instance made by the private constructor.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGTelPBXStateInfo : CFGTelStateInfo
	{

		#region private members data
		[DataMember]
		private PBXState m_state;
		#endregion

		#region public members

		public PBXState State
		{
			get
			{
				return m_state;
			}
		}

		public int StateID
		{
			get
			{
				return (int)m_state;
			}
		}

		/// <summary>
		/// Declaration order differs from the numbers, which run from Stopped_Error = 1 to Loading
		/// = 8. StateID follows the numbers, e.g. Unknown gives 4 and Started gives 5.
		/// </summary>
		[DataContract]
		public enum PBXState
		{
			[EnumMember]
			Unknown = 4,
			[EnumMember]
			Disabled = 3,
			[EnumMember]
			Started = 5,
			[EnumMember]
			Started_WithLineErrors = 6,
			[EnumMember]
			Started_WithWarnings = 7,
			[EnumMember]
			Stopped = 2,
			[EnumMember]
			Stopped_Error = 1,
			[EnumMember]
			Loading = 8
		}

		public object Clone()
		{
			CFGTelPBXStateInfo newObj = new CFGTelPBXStateInfo();
			newObj.m_state = this.State;
			newObj.m_stateDescription = this.m_stateDescription;
			return newObj;
		}

		#endregion

		#region public methods
		private CFGTelPBXStateInfo()
			: base()
		{

		}

		public CFGTelPBXStateInfo(PBXState a_state, string a_description)
			: base(a_description)
		{
			m_state = a_state;
		}
		#endregion


	}
}
