/*
 * Carries the reason text given for a lost connection, set once in the constructor.
 */
namespace CALBEREL.Dashboard.SkypeClientSync
{
    public class LyncCommunicationLostEventArgs
    {
        public LyncCommunicationLostEventArgs(string a_reason)
        {
            Reason = a_reason;
        }

        public string Reason { get; }
    }
}
