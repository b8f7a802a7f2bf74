/*
 * Carries the service control options and a map of service display names, all serialized. The
 * constructor sets auto restart, start and stop to true and the integrated mail server flag to
 * false, and creates an empty map so callers can add to it at once. ToString returns the fixed
 * type name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSServiceDisplayNames : ATVisualParamObject
	{
		[DataMember]
		private bool m_autoRestartServices;

		[DataMember]
		private Dictionary<string, string> m_serviceDisplayNames;

		[DataMember]
		private bool m_start;

		[DataMember]
		private bool m_stop;

		[DataMember]
		private bool m_useIntegratedMailServer;



		public CFGUMSServiceDisplayNames()
			: base()
		{
			m_autoRestartServices = true;
			m_serviceDisplayNames = new Dictionary<string, string>();
			m_start = true;
			m_stop = true;
			m_useIntegratedMailServer = false;
		}



		public bool AutoRestartServices
		{
			get
			{
				return m_autoRestartServices;
			}
			set
			{
				m_autoRestartServices = value;
			}
		}

		public Dictionary<string, string> ServiceDisplayNames
		{
			get
			{
				return m_serviceDisplayNames;
			}
			set
			{
				// The caller's dictionary is stored by reference, so later changes the caller
				// makes to it show up here. Null is stored as given.
				m_serviceDisplayNames = value;
			}
		}

		public bool Start
		{
			get
			{
				return m_start;
			}
			set
			{
				m_start = value;
			}
		}

		public bool Stop
		{
			get
			{
				return m_stop;
			}
			set
			{
				m_stop = value;
			}
		}

		public bool UseIntegratedMailServer
		{
			get
			{
				return m_useIntegratedMailServer;
			}
			set
			{
				m_useIntegratedMailServer = value;
			}
		}



		public override string ToString()
		{
			return "CFGUMSServiceDisplayNames";
		}
	}
}
