/*
 * Holds the tenant, app, secret and object identifiers of an app registration and keeps either all
 * of them or none. The constructor replaces every field with the "not set" marker when the set
 * fails IsValid.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
    [Serializable]
    public class VDM365AppConfig
    {
        public const string M365TenantId = "m365TenantId";
        public const string M365AppId = "m365AppId";
        public const string M365AppSecret = "m365AppSecret";
        public const string M365AppObjectId = "m365AppObjectId";

        // Not stored in V-Dir-Module
        public const string M365DomainName = "m365AppDomainName";


        // CALBEREL_STR_XPS_VDIR_NA - not available
        private const string NotSet = "not set";


        public string TenantId { get; set; }
        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public string AppObjectId { get; set; }
        public string DomainName { get; set; }


        public VDM365AppConfig(string tenantId, string appId, string appSecret, string appObjectId, string domainName = null)
        {
            TenantId = tenantId;
            AppId = appId;
            AppSecret = appSecret;
            AppObjectId = appObjectId;
            // A null or empty domain becomes the marker; a given domain is still wiped by Reset
            // below if the other values are invalid.
            DomainName = string.IsNullOrEmpty(domainName) ? NotSet : domainName;

            if (!IsValid)
            {
                Reset();
            }
        }


        public void Reset()
        {
            TenantId = NotSet;
            AppId = NotSet;
            AppSecret = NotSet;
            AppObjectId = NotSet;
            DomainName = NotSet;
        }


        public bool IsValid
        {
            get
            {
				// The tenant, app and object IDs must each pass ATGuid.IsValidGuid, and the secret
				// must be non-empty; the domain name plays no part.
				return ATGuid.IsValidGuid(TenantId) &&
						ATGuid.IsValidGuid(AppId) &&
						ATGuid.IsValidGuid(AppObjectId) &&
						!string.IsNullOrEmpty(AppSecret);
            }
        }
    }
}
