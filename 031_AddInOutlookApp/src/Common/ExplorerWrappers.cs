using System;
using System.Collections.Generic;
using AddInOutlookApp.UM.ProcessExplorerEvents;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.Common
{
    /// <summary>
    /// One ExplorerWrapper per opened Outlook explorer. Add queues an explorer, Run wraps and starts the queued ones.
    /// </summary>
    internal class ExplorerWrappers : IDisposable
    {
        private readonly List<Explorer> m_explorers2Wrap = new List<Explorer>();
        private readonly List<ExplorerWrapper> m_wrappers = new List<ExplorerWrapper>();

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public void Add(object a_explorer)
        {
            if (a_explorer is Explorer olExplorer)
                m_explorers2Wrap.Add(olExplorer);
        }

        public void Run()
        {
            foreach (var olExplorer in m_explorers2Wrap)
            {
                var wrapper = new ExplorerWrapper(olExplorer, m_wrappers.Count + 1);
                wrapper.Out_Log_Debug += x => Out_Log_Debug?.Invoke(x);
                wrapper.Out_Log_Error += x => Out_Log_Error?.Invoke(x);
                m_wrappers.Add(wrapper);
                try
                {
                    wrapper.Run();
                }
                catch (System.Exception e)
                {
                    Out_Log_Error?.Invoke("ExplorerWrappers.Run Exception: " + e);
                }
            }
            m_explorers2Wrap.Clear();
        }

        public void Dispose()
        {
            m_wrappers.ForEach(x => x.Dispose());
            m_wrappers.Clear();
        }
    }
}
