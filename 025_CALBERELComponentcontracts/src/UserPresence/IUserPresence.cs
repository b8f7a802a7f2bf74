/*
 * Pairs each query with a reply event: pattern infos on Out_GetAppointmentPatternsInfos,
 * string-to-bool answers for the infos passed to In_CheckAppointments2Add2OLCategories, and two
 * bool switches. The infos list has the same element type the check call takes, so one can feed
 * the other. In_ShowSettings, In_ShowAppointments and In_ShutDown have no reply event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Component.contracts.UserPresence
{
    public interface IUserPresence
    {
        void In_ShowSettings();
        void In_ShowAppointments();
        
		void In_GetAppointmentPatternsInfos();
        event Action<IEnumerable<AppointmentPatternInfo>> Out_GetAppointmentPatternsInfos;

        void In_CheckAppointments2Add2OLCategories(IEnumerable<AppointmentPatternInfo> a_appointmentGuids);
        event Action<IEnumerable<KeyValuePair<string, bool>>> Out_CheckAppointments2Add2OLCategories;

        void In_ServerSideAppointmentSyncEnabled();
        event Action<bool> Out_ServerSideAppointmentSyncEnabled;

        void In_AutoSyncEnabled();
        event Action<bool> Out_AutoSyncEnabled;

        void In_ShutDown();

        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
    }
}
