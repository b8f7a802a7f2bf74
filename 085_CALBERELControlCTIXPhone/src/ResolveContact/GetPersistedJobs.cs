/*
 * Loads saved jobs from the current user's registry. Values named 1 through the stored Count are
 * read as strings, each is deserialized into a Job, and the successful ones are raised together
 * through Out_Jobs. Errors go to Out_Log_Error and the read count to Out_Log_Debug. These events
 * are invoked without null checks, so handlers need to be attached before In_Execute.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
    internal class GetPersistedJobs
    {
        private const string LogPrefix = "ControlCTI.XPhone.ResolveContact.GetPersistedJobs - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<IEnumerable<Job>> Out_Jobs;

        public void In_Execute()
        {
            var jobs = new List<Job>();
            Read_Serialized_Job_from_Registry((string ser) => {
                Job j = null;
                if (Job.Try_Deserialize(ser, (job) => { j = job; }, (ex) => {
                    Out_Log_Error($"{LogPrefix}Job.Try_Deserialize Exception: {ex}");
                }))
                {
                    jobs.Add(j);
                }
            });
            Out_Log_Debug($"{LogPrefix} '{jobs.Count}' Jobs read from registry.");
            // Out_Jobs is raised only when at least one job was read.
            if (jobs.Count > 0) { Out_Jobs(jobs); }
        }

        internal void Read_Serialized_Job_from_Registry(Action<string> out_serialized)
        {
            RegistryKey regkey = null;
            try {
                regkey = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\XPhone50\Outlook\Jobs");
                if (regkey == null) {
                    Out_Log_Error($"{LogPrefix} CreateSubKey '{@"Software\CALBEREL\XPhone50\Outlook\Jobs"}' failed");
                    return;
                }
                // A missing Count value defaults to 0, so the loop below runs no times.
                object countObj = regkey.GetValue("Count", 0);
                if (countObj == null) {
                    return;
                }
                // A non-numeric Count throws here and is logged by the catch. Numbering starts at
                // 1, and missing or empty entries in the range are skipped.
                Int32 count = Int32.Parse(countObj.ToString());
                for (Int32 r = 1; r <= count; ++r) {
                    object jobValue = regkey.GetValue(r.ToString());
                    if (jobValue != null) {
                        string ser = jobValue.ToString();
                        if (!string.IsNullOrEmpty(ser)) {
                            out_serialized(ser);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Out_Log_Error($"{LogPrefix} Write_Jobs_2_Registry Exception: {ex}");
            }
            finally {
                // The key is closed on every path that opened it, including when reading throws.
                if (regkey != null) { regkey.Close(); }
            }
        }
    }
}
