/*
 * Handles the NOTES application's "OpenContact" dashboard action by turning an action string into
 * a Notes URL and launching the Notes client on it. Execute parses the string into native id,
 * server field, database and contact id, then splits the server field on '|' into a server name
 * and an adapter type. The adapter type picks a server or a local URL, and NotesServices finds the
 * client path and starts it. Any failed step is logged through Common.ERROR and ends the call
 * without launching anything.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Dashboard.Actions.Notes
{
    using static CALBEREL.Dashboard.Log;
    public class ActionExecutorShowContact : IDashboardActionExecutor
    {
        #region IDashboardActionExecutor Members

        public string ApplicationID => "NOTES";

        public string ActionID => "OpenContact";

        public void Execute(string actionString)
        {
            // Passes an empty data string to the two-argument overload, which does all the work.
            Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
            try
            {
                // Attributes are expected at positions 0 to 3 in the given order; a failed parse
                // stops the action before anything is split or launched.
                var res = ActionString.Parse(actionString,
                    new List<DbAttributeInfo>
                    {
                        new DbAttributeInfo(DbAttribute.DbNativeId, 0, true),
                        new DbAttributeInfo(DbAttribute.DbServer, 1, true),
                        new DbAttributeInfo(DbAttribute.DbDatabase, 2, true),
                        new DbAttributeInfo(DbAttribute.ContactId, 3, true)
                    }, "!!@@!!", "");

                if (res.Failed)
                {
                    Common.ERROR(res.GetConcatenatedMessages());
                    return;
                }

#region serverData
                // The server field carries two values, e.g. "srv01/Org|NotesPublic" yields server
                // "srv01/Org" and adapter type "NotesPublic"; a field with no '|' yields an empty
                // adapter type and an error.
                var serverensDatabase = Parse(res.Data.DbServer, DataEncodedInDbServer.Server);
                if (string.IsNullOrEmpty(serverensDatabase))
                {
                    Common.ERROR($"Failed to parse Notes Server from '{res.Data.DbServer}'");
                    return;
                }
                var adapterType = Parse(res.Data.DbServer, DataEncodedInDbServer.AdapterType);
                if (string.IsNullOrEmpty(adapterType))
                {
                    Common.ERROR($"Failed to parse AdapterType from '{res.Data.DbServer}'");
                    return;
                }
#endregion
                // Local: Notes:/// + names.nsf + /0/ + dbNativeId
                // Server: Notes:// + dbServer + / + dbDatabase + /0/ + dbNativeId
                var url = IsServer(adapterType) ? GetServerUrl(serverensDatabase, res.Data.DbDataBase, res.Data.DbNativeId) : GetLocalUrl(res.Data.DbDataBase, res.Data.DbNativeId);
                var notesPath = NotesServices.GetNotesPath();
                if (string.IsNullOrEmpty(notesPath))
                {
                    Common.ERROR("Failed to read notes path from registry.");
                    return;
                }
                NotesServices.InvokeNotes(notesPath, url);
            }
            catch (Exception ex)
            {
                // Exceptions from URL building or from starting the process are logged here
                // instead of reaching the caller.
                Common.ERROR(ex);
            }
        }

        private string Parse(string dbServer, DataEncodedInDbServer pos)
        {
            try
            {
                // A null field throws on Split and a missing segment throws on the index; both are
                // swallowed so the caller only sees an empty string.
                return dbServer.Split('|')[(int)pos];
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        private bool IsServer(string adapterType)
        {
            // The match ignores case, so "NotesPublic" selects the server URL, while any other
            // value, such as "Local", selects the local one.
            return adapterType.ToLower() == "notespublic";
        }

        private string GetServerUrl(string notesServer, string notesDatabase, string dbNativeId)
        {
            return $"Notes://{notesServer}/{notesDatabase}/0/{dbNativeId}";
        }

        private string GetLocalUrl(string notesDatabase, string dbNativeId)
        {
            return $"Notes:///names.nsf/0/{dbNativeId}";
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }

        /// <summary>
        /// Values are indexes into the '|'-separated server field.
        /// </summary>
        private enum DataEncodedInDbServer
        {
            Server = 0,
            AdapterType=1
        }

        #endregion
    }
}
