/*
 * Extends the state description with a line state from PBXLineState, exposed both as the enum and
 * as its number, with values from Error = 1 to Disabled = 11. Clone builds a copy through the
 * private constructor and sets both fields directly.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGTelLineStateInfo : CFGTelStateInfo
	{
		#region private members data

		[DataMember]
		private PBXLineState m_state;

		#endregion

		#region public members

		public PBXLineState State { get { return m_state; } }

		/// <summary>
		/// The cast gives the declared number, e.g. Open gives 5 and Disabled_PBX gives 10.
		/// </summary>
		public int StateID { get { return (int)m_state; } }

		[DataContract]
		public enum PBXLineState
		{
			[EnumMember]
			Error = 1,
			[EnumMember]
			ErrorOutOfService = 2,
			[EnumMember]
			OutOfService = 3,
			[EnumMember]
			OpenWithRestrictions = 4,
			[EnumMember]
			Open = 5,
			[EnumMember]
			OpenPending = 6,
			[EnumMember]
			ClosedDynamic = 7,
			[EnumMember]
			Closed = 8,
			[EnumMember]
			Unknown = 9,
			[EnumMember]
			Disabled_PBX = 10,
			[EnumMember]
			Disabled = 11
		}

		/// <summary>
		/// Returns object, so callers must cast the result back; ExtensionData is not copied.
		/// </summary>
		public object Clone()
		{
			CFGTelLineStateInfo newObj = new CFGTelLineStateInfo();
			newObj.m_state = this.State;
			newObj.m_stateDescription = this.StateDescription;
			return newObj;
		}

		#endregion

		#region public methods
		private CFGTelLineStateInfo()
			: base()
		{

		}

		public CFGTelLineStateInfo(PBXLineState a_state, string a_description)
			: base(a_description)
		{
			m_state = a_state;
		}
		#endregion
	}
}
