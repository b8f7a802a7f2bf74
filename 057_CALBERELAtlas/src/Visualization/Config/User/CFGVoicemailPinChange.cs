/*
 * Carries a voicemail PIN and its confirmation, plus a flag that is on unless a caller turns it
 * off. The values are stored as given; nothing here compares the PIN with its confirmation.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// Summary description for CFGVoicemailPinChange.
	/// </summary>
	[DataContract]
	public class CFGVoicemailPinChange : ATVisualParamObject
	{
		#region <<Constants>>

		/// <summary>
		/// Constant for Pin. 
		/// </summary>
		public const string ParamPin = "m_pin";

		/// <summary>
		/// Constant for PinConfirm. 
		/// </summary>
		public const string ParamPinConfirm = "m_pinConfirm";

		#endregion

		#region <<Constructor>>
		
		public CFGVoicemailPinChange()
		{
			m_updateInDatabase = true;
		}

		/// <summary>
		/// Does not chain to the parameterless constructor, so it sets UpdateInDatabase to true
		/// itself; a change to that default must be made in both.
		/// </summary>
		public CFGVoicemailPinChange(string a_pin, string a_pinConfirm)
		{
			m_updateInDatabase = true;
			m_pin = a_pin;
			m_pinConfirm = a_pinConfirm;
		}

		#endregion

		#region <<Properties>>
		
		public string Pin
		{
			get
			{
				return m_pin;
			}
			set
			{
				m_pin = value;
			}
		}

		public string PinConfirm
		{
			get
			{
				return m_pinConfirm;
			}
			set
			{
				m_pinConfirm = value;
			}
		}

		public bool UpdateInDatabase
		{
			get
			{
				return m_updateInDatabase;
			}
			set
			{
				m_updateInDatabase = value;
			}
		}

		#endregion

		#region <<Fields>>

		/// <summary>
		/// The constants ParamPin and ParamPinConfirm equal these field names.
		/// </summary>
		[DataMember]
		private bool m_updateInDatabase;
		[DataMember]
		private string m_pin;
		[DataMember]
		private string m_pinConfirm;
		
		#endregion

        #region <<Common>>

        public override string ToString()
        {
            return "CFGVoicemailPinChange";
        }

        #endregion
    }
}
