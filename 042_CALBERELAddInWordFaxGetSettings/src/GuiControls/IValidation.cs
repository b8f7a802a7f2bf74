using System;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    /// <summary>
    /// A part of the settings dialog whose input can be invalid; ValidationChanged asks the dialog to check again.
    /// </summary>
    public interface IValidation
    {
        bool IsValid(out string a_errorMessage);

        event EventHandler ValidationChanged;
    }
}
