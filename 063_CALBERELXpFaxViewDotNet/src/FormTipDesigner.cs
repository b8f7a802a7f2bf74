/*
 * Hides several form-window properties from the Windows Forms designer's property grid by deleting
 * their entries after the base designer has filled in the property list.
 */
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CALBEREL.XpFaxViewDotNet
{
  internal sealed class FormTipDesigner : ControlDesigner
  {
    protected override void PreFilterProperties(IDictionary properties)
    {
      base.PreFilterProperties(properties);
      // Removing a name that is not in the dictionary leaves it unchanged and throws nothing.
      properties.Remove("BackgroundColor");
      properties.Remove("DoubleBuffered");
      properties.Remove("FormBorderStyle");
      properties.Remove("Opacity");
      properties.Remove("ShowInTaskbar");
      properties.Remove("TransparencyKey");
    }
  }
}
