/*
 * Two plain property bags with no behavior. One holds a success URL and a failure URL. The other
 * holds tenant registration flags along with identifiers, certificate data, and company and admin
 * contact details. Nothing here checks that the flags agree with each other or with the stored
 * values.
 */
namespace CALBEREL.Atlas.VDir
{
    public class VDTenantAuthUrls
    {
        public string UrlSuccess { get; set; }
        public string UrlFailure { get; set; }

        public VDTenantAuthUrls() { }
    }

    public class VDTenantRegistrationState
    {
        public bool IsRegistered { get; set; }
        public bool IsServiceCertAvailable { get; set; }

        public bool IsRegisteredLocal { get; set; }
        public bool IsRegisteredCloud { get; set; }


        public string TenantIdCALBEREL { get; set; }
        public string AppId { get; set; }
        public string FunctionCertificatePem { get; set; }
        public string ServiceCertificateThumbprint { get; set; }
        public string XId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string AdminEmail { get; set; }
        public string AdminName { get; set; }
        public string TenantId { get; set; }
    }
}
