using System.Collections.Generic;

namespace CALBEREL.Dashboard.Consts
{
    /// <summary>
    /// The dashboard applications that the VDir's own adapters name as the data source application of
    /// their contacts (mapping attribute dbApplication).
    /// </summary>
    public static class ApplicationIds
    {
        public static readonly IReadOnlyList<string> All = new[] { "MSOUTLOOK" };
    }
}
