/*
 * Chains three steps into one yes-or-no answer for the folder shown in an Outlook explorer.
 * In_Execute stores the explorer and runs the validity check. A false result raises Out_MustCheck
 * with false. A true result fetches the explorer's current folder into m_olMapiFolder and
 * classifies it, and the type plus the folder name go to the black and white list check, whose
 * result is raised as Out_MustCheck. Every handler runs inside the In_Execute call, so the folder
 * can be released in its finally block. A step that fails ends the chain without raising
 * Out_MustCheck.
 */
using Microsoft.Win32;
using System;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder
{
    class MustCheckFolder
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<bool> Out_MustCheck;

        readonly CheckOnValidOlFolderType m_checkOnValidOlFolderType;
        readonly GetFolderType m_getFolderType;
        readonly CheckBlackAndWhiteList m_checkBlackAndWhiteList;
        /// <summary>
        /// m_olExplorer is read by the Out_IsValid handler; m_olMapiFolder is shared by
        /// getMapiFolder, the Out_FolderType handler and the release in In_Execute.
        /// </summary>
        MSOutlook.Explorer m_olExplorer;
        MSOutlook.MAPIFolder m_olMapiFolder;

        const string LogPrefix = "MustCheckFolder -";

        private void Fire_Out_Log_Error(string a_msg)
        {
                this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        public MustCheckFolder()
        {
            try
            {
                m_getFolderType = new GetFolderType();
                m_checkOnValidOlFolderType = new CheckOnValidOlFolderType();
                m_checkBlackAndWhiteList = new CheckBlackAndWhiteList();

                m_getFolderType.Out_Log_Debug += x => { Fire_Out_Log_Debug(x); };
                m_getFolderType.Out_Log_Error += x => { Fire_Out_Log_Error(x); };

                m_checkOnValidOlFolderType.Out_Log_Debug += x => { Fire_Out_Log_Debug(x); };
                m_checkOnValidOlFolderType.Out_Log_Error += x => { Fire_Out_Log_Error(x); };

                // Only debug output is forwarded from the list check, which has no error event.
                m_checkBlackAndWhiteList.Out_Log_Debug += x => { Fire_Out_Log_Debug(x); };

                // Stores the current folder in the field as well as returning it, so the
                // Out_FolderType handler can read its name and In_Execute can release it
                // afterwards.
                Func<MSOutlook.Explorer, MSOutlook.MAPIFolder> getMapiFolder = ex =>
                {
                    return m_olMapiFolder = ex.CurrentFolder;
                };

                m_checkOnValidOlFolderType.Out_IsValid += isValid =>
                {
                    if (!isValid)
                    {
                        Out_MustCheck?.Invoke(false);
                        return;
                    }

                    m_getFolderType.In_Execute(getMapiFolder(m_olExplorer));
                };

                m_getFolderType.Out_FolderType += x =>
                {
                    if (m_olMapiFolder == null)
                    {
                        return;
                    }
                    m_checkBlackAndWhiteList.In_Execute(x, m_olMapiFolder.Name);
                };

                m_checkBlackAndWhiteList.Out_CheckFolderRequired += x =>
                {
                    Out_MustCheck?.Invoke(x);
                };
            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} MustCheckFolder Exception: {e}");
            }
        }

        public void In_Execute(MSOutlook.Explorer a_olExplorer)
        {
            m_olExplorer = a_olExplorer;

            try
            {
                m_checkOnValidOlFolderType.In_Execute(m_olExplorer);
            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Execute Exception: {e}");
            }
            finally
            {
                // Runs after the whole handler chain has finished and releases the folder fetched
                // by getMapiFolder.
                CALBEREL.AddIn.Common.ReleaseComObjectSafe.Execute(m_olMapiFolder);
            }
        }
    }
}
