// Stand-in for the telephony COM server's service class (a host; on Mono there is no COM to create
// the registered class). The call history texts are written by the COM server in its own words, so
// the stand-in has none: it answers with an empty text.
namespace CALBEREL.Atlas.Telephony
{
    public class ServiceClass
    {
        public string CallHistory2Text4(string LineAddress, string LineNumber, string PartnerNumber, int CallStateHistory, int CallFlagsHistory,
            string RedirectingNumber, int RedirectingReason, string RedirectionNumber, int RedirectionReason, object Options = null) => string.Empty;
    }
}
