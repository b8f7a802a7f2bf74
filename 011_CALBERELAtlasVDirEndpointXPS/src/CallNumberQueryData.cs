/*
 * Carries the inputs of a call-number lookup as settable properties with no logic: the number, two
 * flags, a user guid, query and XPS column name arrays, a SID and an adapter name.
 */
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    public class CallNumberQueryData
    {
        public Telephony.ATTCallNumber       CallNumber             { get; set; }
        public bool                          UseDialableHash        { get; set; }
        public bool                          FindAll                { get; set; }
        public ATGuid                        UserGuid               { get; set; }
        public string[]                      QueryFields            { get; set; }
        public string[]                      XPSColumns             { get; set; }
        public string                        SID                    { get; set; }
        public string                        AdapterName            { get; set; }
    }
}
