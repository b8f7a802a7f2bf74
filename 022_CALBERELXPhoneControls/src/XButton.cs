using System.ComponentModel;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The client's button, styled by the theme like the other X controls.
    /// </summary>
    [Description("The class XButton represents the client's Button.")]
    [Category("CALBEREL Additional")]
    public class XButton : Button
    {
        /// <summary>
        /// The result a message dialog returns when this button closes it.
        /// </summary>
        public System.Windows.MessageBoxResult MessageBoxResult { get; set; }
    }
}
