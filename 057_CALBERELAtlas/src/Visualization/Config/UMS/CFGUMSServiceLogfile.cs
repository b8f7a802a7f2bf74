/*
 * Carries one service's log text with its id and a maximum length, all serialized. The id and log
 * setters trim their input and turn null into an empty string, and ToString shows the id.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSServiceLogfile : ATVisualParamObject
	{
		[DataMember]
		private string serviceId;

		[DataMember]
		private string serviceLog;



		public CFGUMSServiceLogfile()
			: base()
		{
			// These values go through the setters, so the id and log start as empty strings rather
			// than null.
			MaxLength = 0;
			ServiceId = null;
			ServiceLog = null;
		}



		[DataMember]
		public int MaxLength
		{
			get;
			set;
		}

		public string ServiceId
		{
			get
			{
				return serviceId;
			}
			set
			{
				if (value == null)
					serviceId = "";
				else
					serviceId = value.Trim();
			}
		}

		public string ServiceLog
		{
			get
			{
				return serviceLog;
			}
			set
			{
				// Trim also strips leading and trailing line breaks from the log text.
				if (value == null)
					serviceLog = "";
				else
					serviceLog = value.Trim();
			}
		}



		public override string ToString()
		{
			return ServiceId;
		}
	}
}
