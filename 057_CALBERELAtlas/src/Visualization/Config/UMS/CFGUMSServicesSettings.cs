/*
 * Holds a serialized map from string keys to UMSServiceEntry values, empty at construction.
 * ParamServicesList holds the property's name as a string for code that refers to it by name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
    public class CFGUMSServicesSettings : ATVisualParamObject
    {
		public const string ParamServicesList = "ServicesList";

		[DataMember]
		private Dictionary<string, UMSServiceEntry> m_servicesList;



		public CFGUMSServicesSettings() : base()
		{
			m_servicesList = new Dictionary<string, UMSServiceEntry>();
		}



		public Dictionary<string, UMSServiceEntry> ServicesList
		{
			get
			{
				return m_servicesList;
			}
			set
			{
				// The given reference is stored as is, so the map can become null after a set.
				m_servicesList = value;
			}
		}



		public override string ToString()
		{
			return "CFGUMSServicesSettings";
		}
    }
}
