/*
 * Holds two static lookup tables for the dashboard. The first gives, for each provider type, the
 * command ids it offers. The second maps a command id to an action id string.
 */
using System;
using System.Collections.Generic;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.ViewModel.Dashboard
{
    internal static class DashboardDefines
    {
        /// <summary>
        /// Keys are matched by exact Type, so a subclass of XPContact finds no entry. XPContact
        /// offers one command; string offers two.
        /// </summary>
        internal static readonly Dictionary<Type, List<ATCommandId>> ProviderCommands =
            new Dictionary<Type, List<ATCommandId>>
                {
                    { typeof(XPContact), new List<ATCommandId>
                                            {
                                                ATCommandId.Call
                                            }
                    },
                    { typeof(string), new List<ATCommandId>
                                          {
                                              ATCommandId.ChatStart,
                                              ATCommandId.UmNewSms
                                          }
                    }
                };

        /// <summary>
        /// Only Call has an action id; reading any other command through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        internal static readonly Dictionary<ATCommandId, string> CommandToActionIds =
            new Dictionary<ATCommandId, string>
                {
                    { ATCommandId.Call, "OpenContact" }
                };
    }
}
