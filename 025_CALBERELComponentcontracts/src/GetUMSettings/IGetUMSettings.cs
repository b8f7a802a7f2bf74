/*
 * In_LoadFromServer returns nothing; the loaded UMSettings arrive together with a bool on
 * Out_UMSettings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Component.contracts.GetUMSettings
{
    public interface IGetUMSettings
    {
        void In_LoadFromServer();
        event Action<UMSettings, bool> Out_UMSettings;

        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
    }
}
