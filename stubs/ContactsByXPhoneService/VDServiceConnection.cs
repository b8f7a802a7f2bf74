// Stand-in for the VDir's client connection to the local contacts cloud service (not in the tree). No
// such service runs on this machine: Connect refuses, so the engine reports the service as not running,
// and a call without a connection fails.
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Nephele.ContactsByXPhone.Proto;

namespace CALBEREL.Atlas.VDir
{
    public class VDServiceConnection
    {
        private readonly IATLoggingEx m_log;

        public VDServiceConnection(IATLoggingEx a_log)
        {
            m_log = a_log;
        }

        public bool Connected { get; private set; }

        public bool Connect(string a_host, int a_port)
        {
            m_log?.INFO("The contacts cloud service at {0}:{1} is not available.", a_host, a_port);
            Connected = false;
            return false;
        }

        public GetInfoResponse GetInfo() => throw NotConnected();

        public Task<GetRegistrationStateResponse> GetRegistrationStateAsync() => Task.FromException<GetRegistrationStateResponse>(NotConnected());
        public Task<RegisterResponse> RegisterAsync(RegisterRequest a_request) => Task.FromException<RegisterResponse>(NotConnected());
        public Task<UnregisterResponse> UnregisterAsync(string a_accessTokenAad) => Task.FromException<UnregisterResponse>(NotConnected());
        public Task<GetCloudLicenseInfoResponse> GetCloudLicenseInfo(bool a_forceRefresh) => Task.FromException<GetCloudLicenseInfoResponse>(NotConnected());
        public Task<GetCloudConnectionStateResponse> GetCloudConnectionStateAsync() => Task.FromException<GetCloudConnectionStateResponse>(NotConnected());
        public Task<GetTenantAuthUrlsResponse> GetTenantAuthUrls(string a_language) => Task.FromException<GetTenantAuthUrlsResponse>(NotConnected());
        public Task<GetVDirLicenseUrlResponse> GetVDirLicenseUrlAsync() => Task.FromException<GetVDirLicenseUrlResponse>(NotConnected());
        public Task<ReportVDirInfoResponse> ReportVDirInfo(ReportVDirInfoRequest a_request) => Task.FromException<ReportVDirInfoResponse>(NotConnected());

        private static Exception NotConnected()
        {
            return new InvalidOperationException("The contacts cloud service is not connected.");
        }
    }
}
