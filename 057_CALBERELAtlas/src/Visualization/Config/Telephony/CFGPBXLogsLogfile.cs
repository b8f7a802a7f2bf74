/*
 * Holds one PBX log file: the PBX Guid, the log text, its path and a maximum length. The Log and
 * Path setters turn null into an empty string and trim whitespace, so after construction both are
 * empty rather than null.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGPBXLogsLogfile : ATVisualParamObject
	{
		#region private members data
		/// <summary>
		/// Serialized through the fields, so deserialized values bypass the trimming in the
		/// setters.
		/// </summary>
		[DataMember]
		private string path;
		[DataMember]
		private string log;
		#endregion

		public CFGPBXLogsLogfile()
		{
			GuidPBX = ATGuid.Empty;
			Log = null;
			MaxLength = 0;
			Path = null;
		}

		[DataMember]
		public ATGuid GuidPBX { get; set; }

		public string Log
		{
			get
			{
				return log;
			}
			set
			{
				log = (value ?? string.Empty).Trim();
			}
		}

		[DataMember]
		public int MaxLength { get; set; }

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = (value ?? string.Empty).Trim();
			}
		}

		public override string ToString()
		{
			return GuidPBX.ToString();
		}
	}
}
