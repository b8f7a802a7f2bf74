/*
 * Lets an implementer supply a domain string and a WebProxy on request.
 */
using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.XPGraphAPILibrary.Graph;
using System.Net;


namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    public interface ICalendarSynchronizationServiceCallback
    {
        string GetDomain();
        WebProxy GetWebProxy();
    }
}
