using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    /// <summary>
    // State of the current adapter thread.
    // 
    // <br/><br/>
    // =========================<br/>
    // New thread --> Starting<br/>
    // Starting ---> Working<br/>
    // Starting ---> Closed<br/>
    // Working ---> Closing<br/>
    // Working ---> Error<br/>
    // Closing ---> Closed<br/>
    // Error ---> Closed<br/>
    // Closed ---> Disposed<br/>
    // =========================<br/>
    // <br/>
    /// </summary>
    internal class AdapterThreadState
    {
        /// <summary>
        /// None and Udef share 0, so a zeroed field reads as no state yet; Starting is the first
        /// real state.
        /// </summary>
        public const int None = 0;
        public const int Udef = 0;

        /// <summary>
        /// Initial state of an adapter thread.
        /// </summary>
        public const int Starting = 1;

        /// <summary>
        /// An adapter thread initialized and running startup and runtime process.
        /// </summary>
        public const int Working = 2;

        /// <summary>
        /// An adapter thread has been skipped to an error state.
        /// An adapter thread stuck at the this state.
        /// </summary>
        public const int Error = 3;

        /// <summary>
        /// An adapter thread enter the closing state from the working state.
        /// </summary>
        public const int Closing = 4;

        /// <summary>
        /// An adapter thread has been closed and cleaned up. It can be disposable.
        /// </summary>
        public const int Closed = 5;

        /// <summary>
        /// An adapter thread has been disposed and joint with main thread and released.
        /// </summary>
        public const int Disposed = 6;
        /// <summary>
        /// Max equals the highest state value, so a state is in range when it lies between None and
        /// Max inclusive.
        /// </summary>
        public const int Max = 6;
    }
}
