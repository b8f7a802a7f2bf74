using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.User
{
	/// <summary>
	/// Summary description for CFGUserExtendedDatas.
	/// </summary>
	[DataContract]
	public class CFGUserExtendedDatas : IExtensibleDataObject
	{
		#region <<Constructor>>

		/// <summary>
		/// Carries the call numbers and their sources plus the interlock and licence state used by
		/// ObjectTypeSort.
		/// </summary>
		public CFGUserExtendedDatas
			(string callNumber, string faxNumber, string cfgUserFaxNumber, 
			string cfgUserFaxCallingNumberSource, string cfgUserVoiceMailCallNumber,
			string cfgUserVoiceMailCallNumberSource, bool interlock, string licenseProblems)
		{
			CallNumber = callNumber;
			// The fax number is stored both as FaxNumber and CfgUserFaxNumber, from separate
			// parameters.
			CfgUserFaxNumber = cfgUserFaxNumber;
			CfgUserFaxCallingNumberSource = cfgUserFaxCallingNumberSource;
			CfgUserVoiceMailCallNumber = cfgUserVoiceMailCallNumber;
			CfgUserVoiceMailCallNumberSource = cfgUserVoiceMailCallNumberSource;
			FaxNumber = faxNumber;
			Interlock = interlock;
            LicenseProblems = licenseProblems;
		}

		#endregion

		#region <<Properties>>
	
		/// <summary>
		/// Gets or sets the CfgUserCallNumber .
		/// </summary>
		/// <value>The CfgUserCallNumber (voice number).</value>
		[DataMember]
		public string CallNumber { get; private set; }

		/// <summary>
		/// Gets or sets the CfgUserFaxCallingNumberSource.
		/// </summary>
		/// <value>The CfgUserFaxCallingNumberSource.</value>
		[DataMember]
		public string CfgUserFaxCallingNumberSource { get; private set; }

		/// <summary>
		/// Gets or sets the CfgUserFaxNumber.
		/// </summary>
		/// <value>The CfgUserFaxNumber</value>
		[DataMember]
		public string CfgUserFaxNumber { get; private set; }
	
		/// <summary>
		/// Gets or sets the CfgUserVoiceMailCallNumber.
		/// </summary>
		/// <value>The CfgUserVoiceMailCallNumber</value>
		[DataMember]
		public string CfgUserVoiceMailCallNumber { get; private set; }

		/// <summary>
		/// Gets or sets the CfgUserVoiceMailCallNumberSource. 
		/// </summary>
		/// <value>The CfgUserVoiceMailCallNumberSource.</value>
		[DataMember]
		public string CfgUserVoiceMailCallNumberSource { get; private set; }
	
		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		#endregion

		/// <summary>
		/// Gets or sets the FaxNumber. 
		/// </summary>
		/// <value>The FaxNumber.</value>
		[DataMember]
		public string FaxNumber { get; private set; }

		/// <summary>
		/// Gets or sets the Interlock.
		/// </summary>
		/// <value>The Interlock. </value>
		[DataMember]
		public bool Interlock  { get; private set; }

		/// <summary>
		/// Gets or sets the Problems.
		/// </summary>
		/// <value>Licence Problems.</value>
		[DataMember]
		public string LicenseProblems { get; private set; }

		/// <summary>
		/// Gets the ObjectTypeSort value, for interlocked objects
		/// </summary>
		public int ObjectTypeSort 
		{
			// Interlock takes priority over licence problems; a user with both gets 1, not 2.
			get 
			{
				if (Interlock) 
				{
					return 1;
				} 
				else if (!string.IsNullOrWhiteSpace(LicenseProblems)) 
				{
					return 2;
				}
				else 
				{
					return 0;
				}
			}
		}

		#endregion
	}
}
