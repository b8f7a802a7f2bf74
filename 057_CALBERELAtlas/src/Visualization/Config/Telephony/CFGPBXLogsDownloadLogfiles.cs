/*
 * Describes a request to download the log files of the PBX in GuidPBX, optionally with
 * configuration and dial parameters, a creation date and a whole-day flag. By default both extras
 * are included and no path, URI or date is set.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGPBXLogsDownloadLogfiles : ATVisualParamObject
	{

		public CFGPBXLogsDownloadLogfiles()
		{
			AddConfig = true;
			AddDialparams = true;
			DataPath = null;
			DataUri = null;
			GuidPBX = ATGuid.Empty;
			CreationDate = null;
			WholeDay = false;
		}

		[DataMember]
		public bool AddConfig { get; set; }

		[DataMember]
		public bool AddDialparams { get; set; }

		[DataMember]
		public string DataPath { get; set; }

		[DataMember]
		public ATDataUri DataUri { get; set; }

		[DataMember]
		public ATGuid GuidPBX { get; set; }

		[DataMember]
		public DateTime? CreationDate { get; set; }

		[DataMember]
		public bool WholeDay { get; set; }

		public override string ToString()
		{
			// Identifies the request only by the text of its PBX Guid.
			return GuidPBX.ToString();
		}
	}
}
