/*
 * Carries service log data as a serialized byte array, which is null after construction; ToString
 * returns the fixed type name.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSDownloadServiceLogfiles : ATVisualParamObject
	{
		[DataMember]
		private byte[] serviceLogsData;



		public CFGUMSDownloadServiceLogfiles()
			: base()
		{
			// Data stays null until a caller sets it, so readers must allow for null.
			ServiceLogsData = null;
		}



		public byte[] ServiceLogsData
		{
			get
			{
				return serviceLogsData;
			}
			set
			{
				serviceLogsData = value;
			}
		}



		public override string ToString()
		{
			return "CFGUMSDownloadServiceLogfiles";
		}
	}
}
