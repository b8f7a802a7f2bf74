/*
 * Deletes old log files in the background. Files in the CALBEREL\Log folder under the user's local
 * application data are deleted if they were created more than 30 days before today. A failure on a
 * single file is ignored, and any other failure is traced to the injected logger.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class DeleteOldLogfiles
    {
        private readonly IATLog m_logger;
        
        public DeleteOldLogfiles(IATLog a_logger)
        {
            m_logger = a_logger;
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see when it finishes; DoDelete catches
        /// its own exceptions, so none escape the task.
        /// </summary>
        public async void DeleteAsync()
        {
            await Task.Run(() => DoDelete());
        }

        private void DoDelete()
        {
            try
            {
                var s = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var dirInfo = new DirectoryInfo(string.Format(@"{0}\CALBEREL\Log", s));
                // The cutoff is midnight today minus 30 days, so a file created at 23:00 on day
                // −31 is removed but one from 00:30 on day −30 is kept; the ordering only sets the
                // deletion order.
                var fileList = dirInfo.GetFiles().OrderBy(a_p => a_p.CreationTime).ToArray().Where(a_file => (a_file.CreationTime < DateTime.Today.AddDays(-30.0d))).ToList();
                
                foreach (var file in fileList)
                {
                    // ignore files that cannot be deleted while running (log file is used by this instance) 
                    try
                    {
                        // A locked file, such as the log this instance is writing, throws here and
                        // is skipped so the loop carries on.
                        file.Delete();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.TRACE(e);
            }
        }
    }
}
