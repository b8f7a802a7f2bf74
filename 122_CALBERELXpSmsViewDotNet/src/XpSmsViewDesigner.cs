using System.Collections;
using System.Windows.Forms.Design;

namespace CALBEREL.XpSmsViewDotNet
{
	internal sealed class XpSmsViewDesigner : ControlDesigner
	{
		#region Methods

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// Hides inherited properties from the Properties window at design time only.
			properties.Remove("AllowDrop");
			properties.Remove("BackgroundImage");
			properties.Remove("BackgroundImageLayout");
			properties.Remove("Font");
			properties.Remove("RightToLeft");
		}
		#endregion
	}
}
