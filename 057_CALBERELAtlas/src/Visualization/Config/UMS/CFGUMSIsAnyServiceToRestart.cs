/*
 * Carries one serialized flag saying whether any service is to be restarted; ToString returns the
 * fixed type name.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract(Namespace = ATConstants.TargetNameSpaceConfig)]
    public class CFGUMSIsAnyServiceToRestart : ATVisualParamObject
    {
		[DataMember]
		private bool isAnyServiceToRestart;



		public CFGUMSIsAnyServiceToRestart()
			: base()
		{
			// Defaults to true, so a new instance reports a pending restart until a caller sets it
			// to false.
			IsAnyServiceToRestart = true;
		}



		public bool IsAnyServiceToRestart
		{
			get
			{
				return isAnyServiceToRestart;
			}
			set
			{
				isAnyServiceToRestart = value;
			}
		}



		public override string ToString()
		{
			return "CFGUMSIsAnyServiceToRestart";
		}
    }
}
