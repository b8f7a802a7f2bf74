using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Starts at 1, so a default value of 0 has no name.
    /// </summary>
    [DataContract()]
    public enum ATVisualResourceTypes
    {
        /// <summary>
        /// An usual collection of information e.g. database request
        /// </summary>
        [EnumMember()]
        Resources = 1,
        /// <summary>
        /// A object / store / organization where more resources can informaton be hosted.
        /// Example: A Organization may have several Users 
        /// </summary>
        [EnumMember()]
        Container = 2
    }
}
