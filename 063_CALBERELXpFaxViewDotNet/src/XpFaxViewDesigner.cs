/*
 * A control designer that removes ten inherited properties from the design-time property list
 * after the base class has filtered it.
 */
using System.Collections;
using System.CodeDom;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

using Vintasoft.Imaging;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.Annotation.UI;

namespace CALBEREL.XpFaxViewDotNet
{
	internal sealed class XpFaxViewDesigner : ControlDesigner
	{
		#region Methods

		protected override void PreFilterProperties(IDictionary properties)
		{
			// The base filtering runs first, so the removals below act on its finished list.
			base.PreFilterProperties(properties);

			properties.Remove("AllowDrop");
			properties.Remove("ApplicationSettings");
			properties.Remove("BackgroundImage");
			properties.Remove("BackgroundImageLayout");
			properties.Remove("CausesValidation");
			properties.Remove("DataBindings");
			properties.Remove("Enabled");
			properties.Remove("Font");
			properties.Remove("Locked");
			properties.Remove("RightToLeft");
		}
		#endregion
	}
}
