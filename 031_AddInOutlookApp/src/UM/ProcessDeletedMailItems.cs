using System;
using System.Collections.Generic;

namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Entry ids of UM items the add-in deleted itself, per UMType, so that the same item coming back is recognized.
    /// </summary>
    internal class ProcessDeletedMailItems
    {
        private readonly Dictionary<string, UMType> m_deleted = new Dictionary<string, UMType>();

        public event Action<string> Out_Log_Debug;

        public void In_Save_Data(UMType a_umType, string a_entryId)
        {
            if (string.IsNullOrEmpty(a_entryId))
                return;
            lock (m_deleted)
                m_deleted[a_entryId] = a_umType;
            Out_Log_Debug?.Invoke($"ProcessDeletedMailItems - saved {a_umType} '{a_entryId}'");
        }
    }
}
