/*
 * Plain holder of five string properties with no behavior; Height and Width are kept as strings.
 */
using CALBEREL.Dashboard.Client;

namespace CALBEREL.Dashboard.Client
{
    public class DashboardContact
    {
        public string SelectorDisplayname { get; set; }
        public string Index { get; set; }
        public string DN { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
    }
}
