/*
 * Offers fax settings two ways with the same inputs: In_GetSettings answers on the Out_GetSettings
 * event, while GetSettings returns the GetSettingsEventArgs directly.
 */
using System;
using System.Globalization;

namespace CALBEREL.Component.contracts.Fax
{
    public interface IFaxGetSettings
    {
        void SetCulture(CultureInfo a_cultureInfo);
        
        void In_GetSettings(WordGetSettingsInitData a_initData, WordFaxSettings a_actualSettings);
        
        event EventHandler<GetSettingsEventArgs> Out_GetSettings;
        
        GetSettingsEventArgs GetSettings(WordGetSettingsInitData a_initData, WordFaxSettings a_actualSettings);
    }
}
