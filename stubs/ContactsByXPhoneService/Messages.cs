// Stand-in for the messages of the local contacts cloud service (its protocol definitions are not in the
// tree): the fields the VDir engine reads and writes.
using Google.Protobuf.WellKnownTypes;

namespace CALBEREL.Nephele.ContactsByXPhone.Proto
{
    public class ErrorResponse
    {
        /// <summary>
        /// String properties in this stub start as null and accept null, whereas protoc-generated
        /// C# messages start string fields as empty strings and throw on a null assignment.
        /// </summary>
        public string Type { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }
    }

    public class GetInfoResponse
    {
        public string Version { get; set; }
    }

    public class GetRegistrationStateResponse
    {
        public string AdminEmail { get; set; }
        public string AppId { get; set; }
        public string AdminName { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyName { get; set; }
        public string FunctionCertificatePem { get; set; }
        public bool IsRegistered { get; set; }
        public bool IsRegisteredCloud { get; set; }
        public bool IsRegisteredLocal { get; set; }
        public bool IsServiceCertAvailable { get; set; }
        public string ServiceCertificateThumbprint { get; set; }
        public string TenantIdCALBEREL { get; set; }
        public string TenantId { get; set; }
        public string XId { get; set; }
    }

    public class RegisterRequest
    {
        public string AccessTokenAad { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string AdminName { get; set; }
        public string AdminEmail { get; set; }
        public string MachineName { get; set; }
    }

    public class RegisterResponseSuccess
    {
    }

    public class RegisterResponse
    {
        public enum ResponseOneofCase { None, Success, Error }

        /// <summary>
        /// ResponseCase is a plain settable property in this stub and does not follow Success or
        /// Error, whereas in a protoc-generated oneof the case is read-only and changes only when
        /// one of its fields is assigned; the other ResponseCase properties in this file do the
        /// same.
        /// </summary>
        public ResponseOneofCase ResponseCase { get; set; }
        public RegisterResponseSuccess Success { get; set; }
        public ErrorResponse Error { get; set; }
    }

    public class UnregisterResponseSuccess
    {
    }

    public class UnregisterResponse
    {
        public enum ResponseOneofCase { None, Success, Error }

        public ResponseOneofCase ResponseCase { get; set; }
        public UnregisterResponseSuccess Success { get; set; }
        public ErrorResponse Error { get; set; }
    }

    public enum VDirLicenseMode { Basic, Standard, Unlimited }

    public enum VDirLicenseKind { Undefined, Trial, Subscription }

    public enum VDirLicenseState { Undefined, Valid, Expired, InactiveTenant }

    public class GetCloudLicenseInfoResponse
    {
        public int AdapterCount { get; set; }
        public Timestamp LicenseValidUntil { get; set; }
        public Timestamp CacheValidUntil { get; set; }
        public Timestamp RefreshedAt { get; set; }
        public VDirLicenseMode LicenseMode { get; set; }
        public VDirLicenseKind LicenseKind { get; set; }
        public VDirLicenseState State { get; set; }
    }

    public class GetCloudConnectionStateResponse
    {
        public enum ResponseOneofCase { None, Success, Error }

        public ResponseOneofCase ResponseCase { get; set; }
        public ErrorResponse Error { get; set; }
    }

    public class GetTenantAuthUrlsResponse
    {
        public string UrlSuccess { get; set; }
        public string UrlFailure { get; set; }
    }

    public class GetVDirLicenseUrlResponse
    {
        public enum ResponseOneofCase { None, LicenseUrl, Error }

        public ResponseOneofCase ResponseCase { get; set; }
        public string LicenseUrl { get; set; }
        public ErrorResponse Error { get; set; }
    }

    public enum VDirInstallationKind { Unspecified, Xpsync, Cby, Puid }

    public class ReportVDirInfoRequest
    {
        public string Version { get; set; }
        public VDirInstallationKind InstallationKind { get; set; }
    }

    public class ReportVDirInfoResponse
    {
        public enum ResponseOneofCase { None, Success, Error }

        public ResponseOneofCase ResponseCase { get; set; }
        public ErrorResponse Error { get; set; }
    }
}
