using System.Security;
using System.Security.Principal;
using System.Security.Permissions;


namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// Represent behavior of roll file, when roll file exists.
    /// </summary>
    public enum ATRollFileExistsBehavior
    {
        /// <summary>
        /// The old file content will be discarded, and create a new one.
        /// </summary>
        Overwrite,

        /// <summary>
        /// A increment filename will be used.
        /// </summary>
        Increment,

        /// <summary>
        /// The old file will be instead.
        /// </summary> 
        Append
    }
}
