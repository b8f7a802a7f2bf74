/*
 * Tells the handler to carry out a paste into the given text box from its context menu. The
 * control property has a public setter, so it can be replaced after construction.
 */
using System.Windows.Controls.Primitives;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class TextBoxContextMenuExecutePasteMessage : ViewControllerMessage
    {
        public TextBoxBase Control { get; set; }

        public TextBoxContextMenuExecutePasteMessage(TextBoxBase a_control) : base(ViewControllerMessageState.TextBoxContextMenuExecutePaste)
        {
            Control = a_control;
        }
    }
}
