/*
 * Holds one serialized flag, true on construction, saying whether services restart automatically.
 * AddChangeListener hands the base class a listener named after this class that watches that flag.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace=ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSAutoRestartServices : ATVisualParamObject
	{
		[DataMember]
		private bool autoRestart;



		public CFGUMSAutoRestartServices()
			: base()
		{
			AutoRestart = true;
		}



		public bool AutoRestart
		{
			get
			{
				return autoRestart;
			}
			set
			{
				autoRestart = value;
			}
		}



	    public void AddChangeListener()
	    {
			// The property is named as the string "AutoRestart", so renaming the property means
			// changing this string too.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSAutoRestartServices", new string[] { "AutoRestart" }));
	    }

		public override string ToString()
		{
			return ResX.Ids_Settings_UMSAutoRestartServices;
		}
	}
}
