using System.ComponentModel;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The client's check box, styled by the theme like the other X controls.
    /// </summary>
    [Description("The class XCheckBox represents the client's CheckBox.")]
    [Category("CALBEREL Additional")]
    public class XCheckBox : CheckBox
    {
    }
}
