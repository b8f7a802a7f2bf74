/*
 * Keeps the job list in the current user's registry by deleting the Jobs subkey and writing it
 * anew. It stores a "Count" value, then one value per job, named "1", "2", and so on, that holds
 * the job's Serialize() output. Errors are logged and not thrown, so a failed delete still goes on
 * to the write.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
    internal class UpdateRegistry
    {
        private const string LogPrefix = "ControlCTI.XPhone.UpdateRegistry - ";
        public event Action<string> Out_Log_Error;

        /// <summary>
        /// Deleting first keeps stale entries out: after five stored jobs, writing three would
        /// otherwise leave values "4" and "5" behind.
        /// </summary>
        public void In_Execute(IEnumerable<Job> a_jobs)
        {
            Delete_RegKey_Jobs();
            Write_Jobs_2_Registry(a_jobs);
        }

        private void Delete_RegKey_Jobs()
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\XPhone50\Outlook", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (rk == null) return;

                // DeleteSubKey throws when the subkey is missing, so its absence is checked first.
                if (rk.GetSubKeyNames().Where(x => x == "Jobs").Count() == 0) return;

                rk.DeleteSubKey("Jobs");
            }
            catch (Exception e)
            {
                Out_Log_Error(string.Format("{0} DeleteRegKeyJobs Exception: {1}", LogPrefix, e));
            }
            finally
            {
                if (rk != null) rk.Close();
            }
        }

        private void Write_Jobs_2_Registry(IEnumerable<Job> a_jobs)
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\XPhone50\Outlook\Jobs");

                if (rk == null)
                {
                    Out_Log_Error(string.Format("{0} CreateSubKey '{1}' failed", LogPrefix, @"Software\CALBEREL\XPhone50\Outlook\Jobs"));
                    return;
                }

                rk.SetValue("Count", a_jobs.Count().ToString());

                // Value names start at 1, so a list of n jobs fills "1" to "n" next to "Count".
                int index = 1;
                foreach (var job in a_jobs)
                {
                    rk.SetValue(index.ToString(), job.Serialize());
                    index++;
                }
            }
            catch (Exception e)
            {
                Out_Log_Error(string.Format("{0} Write_Jobs_2_Registry Exception: {1}", LogPrefix, e));
            }
            finally
            {
                if (rk != null) rk.Close();
            }
        }
    }
}
