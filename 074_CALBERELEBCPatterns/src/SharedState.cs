using System;

namespace CALBEREL.EBCPatterns
{
    /// <summary>
    /// Provides a type-safe encapsulation for data that is shared with other state machines or anonymous tasks.
    /// A state machine uses the in-port <see cref="SharedState{T}.In_Write"/> to update the shared data (=write).
    /// For getting the current shared value, another state machine or an anonymous task shall use the <see cref="SharedState{T}.Read"/> API.
    /// To control race conditions (dirty reads), the out-port <see cref="Out_Changed"/> may be used.  
    /// </summary>
    public class SharedState<T>
    {
        /// <summary>
        /// Shared data of type T
        /// </summary>
        internal T data;

        /// <summary>
        /// Reads shared data that may be updated by other state machines or an anonymous task.
        /// </summary>
        /// <returns>The shared data.</returns>
        public T Read()
        {
            // No lock or memory barrier is used. A reader on another thread gets whatever value
            // was last published, which is why Out_Changed exists to signal updates.
            return this.data;
        }

        /// <summary>
        /// Indirectly forces a state machine to move to one of its <see cref="Ground"/> states.
        /// </summary>
        public event Action Out_Changed = () => { };

        /// <summary>
        /// Write new shared data. This in-port shall be used only from within a state machine, not
        /// from other state machines or an anonymous task. 
        /// </summary>
        /// <param name="newData">New shared data</param>
        public void In_Write(T newData)
        {
            // The data is stored before the notice is raised, so handlers of Out_Changed already
            // read the new value through Read.
            this.data = newData;
            // The event starts with an empty handler, so it is never null and In_Write works
            // without any subscriber. Handlers run synchronously on the writer's thread.
            this.Out_Changed();
        }
    }
}
