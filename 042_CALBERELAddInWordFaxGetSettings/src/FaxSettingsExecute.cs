using CALBEREL.AddIn.Word.Fax.GetSettings.Dialogs;
using CALBEREL.Component.contracts.Fax;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace CALBEREL.AddIn.Word.Fax.GetSettings {
    /// <summary>
    /// Shows the settings dialog and hands back the result either directly from GetSettings or
    /// through Out_GetSettings.
    /// </summary>
    public class FaxSettingsExecute : IFaxGetSettings {
        WordFaxSettings m_settings = new WordFaxSettings();

        #region IFax Member

        /// <summary>
        /// The culture is stored on the static resource class, so it applies to every string lookup
        /// in this assembly, not only to this instance.
        /// </summary>
        public void SetCulture(CultureInfo a_culture) {
            AddInWordFaxGetSettings.Culture = a_culture;
        }

        public event EventHandler<GetSettingsEventArgs> Out_GetSettings;
        public void FaxSettings() { }

        /// <summary>
        /// Synchrone Rückgabe
        /// </summary>
        /// <param name="a_initData">Eingabe</param>
        /// <param name="a_actualSettings">Einstellungen in der DB</param>
        /// <returns></returns>
        public GetSettingsEventArgs GetSettings(WordGetSettingsInitData a_initData, WordFaxSettings a_actualSettings) {

            try {
                using (var d = new WordFaxSettingsForm()) {

                    // ggf. gespeicherte Settings übernehmen
                    if (a_actualSettings != null) {
                        // The caller's object is kept and later filled from the dialog. Without
                        // saved settings, the values left by the previous call on this instance
                        // are shown again.
                        m_settings = a_actualSettings;
                        m_settings.IsSendViaInternalInterface = a_initData.IsSendViaInternalInterface;
                    }

                    // Eingabe in den Dialog
                    d.InitData(a_initData);

                    // gespeicherte Werte in den Dialog
                    d.SetDataToControl(m_settings);

                    // Dialog anzeigen und auswerten
                    eGetSettingsDialogResult result = d.ShowSettingsDialog();
                    // Settings stays null when the dialog was cancelled. Otherwise it holds a clone, so
                    // later changes to m_settings do not reach the caller.
                    GetSettingsEventArgs returnValue = new GetSettingsEventArgs() { DialogResult = result };

                    // beim Abbrechen Settings Objekt nicht aendern
                    if (result != eGetSettingsDialogResult.Cancel) {
                        // Daten aus dem Dialog in die Rückgabeinstanz übernehmen
                        d.GetDataFromControl(m_settings);

                        // Ergebniss in EventArgs abspeichern
                        returnValue.Settings = (WordFaxSettings)m_settings.Clone();
                    }

                    return returnValue;
                }
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Asynchrone Rückgabe
        /// </summary>
        /// <param name="a_initData">Eingabe</param>
        /// <param name="a_actualSettings">Einstellungen in der DB</param>
        public void In_GetSettings(WordGetSettingsInitData a_initData, WordFaxSettings a_actualSettings) {
            // Runs the dialog synchronously, then raises Out_GetSettings on the same thread. With
            // no subscriber the result is dropped.
            var args = GetSettings(a_initData, a_actualSettings);
            RaiseOut_GetSettings(args);
        }


        void RaiseOut_GetSettings(GetSettingsEventArgs a_args) {
            if (Out_GetSettings != null) {
                Out_GetSettings(this, a_args);
            }
        }
        #endregion


    }
}
