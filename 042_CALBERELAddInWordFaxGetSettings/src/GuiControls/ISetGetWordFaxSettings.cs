using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    /// <summary>
    /// A part of the settings dialog that shows its share of the settings and writes it back.
    /// </summary>
    public interface ISetGetWordFaxSettings
    {
        void SetDataToControl(WordFaxSettings a_faxSettings);

        void GetDataFromControl(WordFaxSettings a_faxSettings);
    }
}
