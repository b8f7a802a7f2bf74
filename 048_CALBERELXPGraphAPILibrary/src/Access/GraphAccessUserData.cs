/*
 * Serializable holder for a user's Graph access choices. PermissionsScope is getter-only and
 * virtual, so it is null unless a subclass overrides it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO.Compression;

using System.ServiceModel;

using Microsoft.Identity.Client;
using System.Security.Policy;

using CALBEREL.Atlas;
using System.Security.Cryptography;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    [Serializable]
    public class GraphAccessUserData
    {
        public ATGuid AppId { get; set; }
        public String Description { get; set; }
        public String TenantId { get; set; }
        public byte[] Email { get; set; }
        public bool RememberAccount { get; set; }
        public virtual String[] PermissionsScope { get; }
    }
}
