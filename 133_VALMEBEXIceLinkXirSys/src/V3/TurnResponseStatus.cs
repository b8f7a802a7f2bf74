/*
 * Holds the status strings of a V3 reply; the Client accepts only OK and treats anything else as
 * failure.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V3
{
    internal class TurnResponseStatus
    {
        public static string OK
        {
            get { return "ok"; }
        }
        public static string Error
        {
            get { return "error"; }
        }
    }
}
