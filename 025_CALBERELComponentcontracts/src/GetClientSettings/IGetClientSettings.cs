/*
 * Answers on events: In_GetClientLanguage with a CultureInfo on Out_GetClientLanguage, and
 * In_GetWorkplaceInformations with WorkplaceInfos-to-bool pairs on Out_GetWorkplaceInformations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CALBEREL.Component.contracts.GetClientSettings
{
    public interface IGetClientSettings
    {
        void In_GetClientLanguage();
        event Action<CultureInfo> Out_GetClientLanguage;

        void In_GetWorkplaceInformations(IEnumerable<WorkplaceInfos> requestedWorkplaceInfos);
        event Action<IEnumerable<KeyValuePair<WorkplaceInfos, bool>>> Out_GetWorkplaceInformations;

        event Action<string> Out_Log_Error;

        event Action<string> Out_Log_Debug;
    }
}
