using System;
using System.Collections.Generic;
using System.IO;

namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Temp files written while Outlook runs; they are deleted when the add-in quits.
    /// </summary>
    internal class TempFiles
    {
        private readonly List<string> m_files = new List<string>();

        public void Remember_2_Delete_On_AppQuit(string a_file)
        {
            lock (m_files)
            {
                m_files.Add(a_file);
            }
        }

        /// <summary>
        /// A file that is still in use stays; the others are deleted.
        /// </summary>
        public void Delete_All()
        {
            lock (m_files)
            {
                foreach (var file in m_files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
                m_files.Clear();
            }
        }
    }
}
