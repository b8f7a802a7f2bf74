/*
 * Carries the parameters of a mobile control configuration action: activation and web proxy
 * settings as nested objects, a certificate server version, the PBX Guid as text and a DataSet of
 * users. The constructor gives every member a non-null default except Users, and ToString turns
 * the user rows into a display list.
 */
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGMobileControlConfigurationActionParam : ATVisualParamObject
	{
		public CFGMobileControlConfigurationActionParam()
		{
			ActivationSettings = new CFGMobileControlConfigurationActionParam_ActivationSettings();
			CertServerVersion = string.Empty;
			// The PBX Guid is kept as text, and the default is the string form of the empty Guid
			// rather than null.
			MobilePBXGuid = ATGuid.EmptyGuid().ToString();
			Users = null;
			WebProxySettings = new CFGMobileControlConfigurationActionParam_WebProxySettings();
		}

		[DataMember]
		public CFGMobileControlConfigurationActionParam_ActivationSettings ActivationSettings { get; private set; }

		[DataMember]
		public string CertServerVersion { get; set; }

		[DataMember]
		public string MobilePBXGuid { get; set; }

		[DataMember]
		public DataSet Users { get; set; }

		[DataMember]
		public CFGMobileControlConfigurationActionParam_WebProxySettings WebProxySettings { get; private set; }

		public override string ToString()
		{
			// Joins the UserName values of the first table's rows with ", ", e.g. two rows give
			// "a, b". No DataSet, no table or no rows give an empty string. A DBNull in that
			// column makes the string cast throw.
			if (this.Users != null
				&& this.Users.Tables.Count > 0
				&& this.Users.Tables[0].Rows.Count > 0)
			{
				return string.Join(", ", this.Users?.Tables[0]?.Rows.Cast<DataRow>().Select(r => (string)r["UserName"]));
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
