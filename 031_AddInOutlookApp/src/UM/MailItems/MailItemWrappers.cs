/*
 * Keeps the wrappers of open UM inspectors in one list that is only touched under a lock on the
 * list itself. A wrapper leaves the list in two steps: StartAsncRelease hands it to the delayed
 * processor with the actions it needs, and Release, called later with the wrapper's id, removes it
 * and releases it. Release_All empties the list in one go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddInOutlookApp.UM.ProcessDelayed;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// The wrappers of the opened UM inspectors. A closed wrapper is released later: its clean-up actions and the
    /// release run through ProcessDelayed, the release itself comes back on the UI thread (Release).
    /// </summary>
    internal class MailItemWrappers
    {
        private const string LogPrefix = "MailItemWrappers - ";
        private readonly List<MailItemWrapperBase> m_wrappers = new List<MailItemWrapperBase>();
        private readonly ProcessDelayed.ProcessDelayed m_processDelayed;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public MailItemWrappers(ProcessDelayed.ProcessDelayed a_processDelayed)
        {
            m_processDelayed = a_processDelayed;
        }

        public void Add(MailItemWrapperBase a_wrapper)
        {
            lock (m_wrappers)
                m_wrappers.Add(a_wrapper);
        }

        /// <summary>
        /// Matches by reference to the same Inspector object and by wrapper type T, so asking for a
        /// voice wrapper skips fax wrappers. A null inspector never matches. The callback runs only
        /// after the lock is left.
        /// </summary>
        public bool Try_Get<T>(Outlook.Inspector a_inspector, Action<T> out_wrapper) where T : MailItemWrapperBase
        {
            T wrapper;
            lock (m_wrappers)
                wrapper = m_wrappers.OfType<T>().FirstOrDefault(x => a_inspector != null && ReferenceEquals(x.Inspector, a_inspector));
            if (wrapper == null)
                return false;
            out_wrapper(wrapper);
            return true;
        }

        public void StartAsncRelease(MailItemWrapperBase a_wrapper)
        {
            // Seeding the fold with ReleaseCOMObjects puts that flag in every request. The
            // wrapper's extra actions are OR-ed onto it, and an empty list leaves
            // ReleaseCOMObjects alone.
            var actions = a_wrapper.Additional_Delayed_CleanUp_Actions.Aggregate(ProcessDelayedActions.ReleaseCOMObjects, (x, y) => x | y);
            Out_Log_Debug?.Invoke($"{LogPrefix}StartAsncRelease '{a_wrapper.Id}' Actions: '{actions}'");
            m_processDelayed.In_Execute(actions, new object[] { a_wrapper });
        }

        public void Release(string a_id)
        {
            MailItemWrapperBase wrapper;
            lock (m_wrappers)
            {
                // An unknown id finds null; removing null leaves the list unchanged, and no
                // release runs.
                wrapper = m_wrappers.FirstOrDefault(x => x.Id == a_id);
                m_wrappers.Remove(wrapper);
            }
            wrapper?.Release();
        }

        public void Release_All()
        {
            List<MailItemWrapperBase> wrappers;
            lock (m_wrappers)
            {
                // The list is copied and cleared under the lock, and the releases run outside it.
                wrappers = m_wrappers.ToList();
                m_wrappers.Clear();
            }
            wrappers.ForEach(x => x.Release());
        }
    }
}
