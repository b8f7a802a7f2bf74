using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Search statistic of an adapter or endpoint, as handed out by its admin interface.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VDSearchStatistic
    {
    }
}
