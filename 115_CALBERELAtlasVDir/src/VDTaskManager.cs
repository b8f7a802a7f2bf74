using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// class to control the order of vdir tasks
    /// </summary>
    public class VDTaskManager
    {
        #region private member

        private VDTask m_activeTask;
        private VDTask m_nextTask;

        #endregion

        #region c'tor/d'tor

        public VDTaskManager()
        {
            m_activeTask = VDTask.None;
            m_nextTask = VDTask.None;
        }

        #endregion

        #region Task control
        public VDTask GetActiveTask()
        {
            return m_activeTask;
        }

        /// <summary>
        /// Returns true only when the active task changed from None or was advanced; a second
        /// request while a task is active is stored as next, and only the latest one is kept.
        /// </summary>
        public bool SetActiveTask(VDTask a_task)
        {
            if (VDTask.None == m_activeTask)
            {
                // m_activeTask is None and a_task is: None
                // action: nothing to do: return false and deny "disable ScheduleScan"
                if (VDTask.None == a_task)
                {
                    return false;
                }

                // m_activeTask is None and a_task is: not None
                // actions: m_activeTask is set to a_task, return true and allow "disable ScheduleScan"
                m_activeTask = a_task;

                return true;
            }

            // Requesting the task that is already active is treated as a design error.
            if (m_activeTask == a_task)
            {
                // alike tasks are never executed
                // only the InvalidOperationException indicated that an attempt has been made to execute two alike tasks
                // if this exception occurs, the design has to be double checked
                throw new InvalidOperationException();
            }

            // Once Remove is active, only completion (None) is accepted.
            if (VDTask.Remove == m_activeTask && VDTask.None != a_task)
            {
                // after a remove task, no other task is allowed to execute
                throw new InvalidOperationException();
            }

            // m_activeTask is not None  and a_task is not None
            // actions: m_nextTask is set to a_task and return false and deny "disable ScheduleScan"
            if (VDTask.None != a_task)
            {
                switch (a_task)
                {
                    case VDTask.Remove:
                    case VDTask.StartUp:
                    case VDTask.Shutdown:
                    case VDTask.Modify:
                    case VDTask.Goto_Config_Error_State:
                    case VDTask.Activate:
                    case VDTask.Deactivate:
                        m_nextTask = a_task; // only one task per call
                        break;
                    default:
                        break;
                }
  
                return false;
            }

            // m_activeTask is not None and a_task is None
            // actions: m_activeTask is set to m_nextTask (which is None, if no next task is available) and m_nextTask is set to none. return true and allow "disable ScheduleScan"
            m_activeTask = m_nextTask;
            m_nextTask = VDTask.None;

            return true;
        }

        #endregion

        #region properites
        public VDTask NextTask
        {
            get { return m_nextTask; }
        }

        #endregion
    }
}
