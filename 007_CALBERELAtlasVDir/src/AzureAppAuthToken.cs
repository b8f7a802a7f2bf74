using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// JWT (JSON Web Token) auth token of an Azure app. As of March 2022 we only support application permissions of the new M365 API.
    /// </summary>
    internal class AzureAppAuthToken
    {
        private readonly string m_token;

        // A JWT is built of three parts. Header, Payload and Signature. Each part
        // is encoded as base64 string and separated with dots:
        // B64Part1.B64Part2.B64Part3
        private const int PartHeader = 0;
        private const int PartPayload = 1;
        private const int PartSignature = 2;

        public string AppDisplayName { get; private set; }

        public List<string> Permissions { get; }

        private AzureAppAuthToken(string token)
        {
            m_token = token;
            AppDisplayName = string.Empty;
            Permissions = new List<string>();
        }

        /// <summary>
        /// Never throws. Any parse error, including bad base64 or JSON, comes back as a failed
        /// result carrying the exception text.
        /// </summary>
        public static ATOperationResult<AzureAppAuthToken> Parse(string token)
        {
            AzureAppAuthToken authToken = new AzureAppAuthToken(token);
            try
            {
                authToken.Parse();
                return ATOperationResult<AzureAppAuthToken>.CreateSucceeded(authToken);
            }
            catch (Exception ex)
            {
                return ATOperationResult<AzureAppAuthToken>.CreateFailed(ex.ToString());
            }
        }

        private void Parse()
        {
            // Only the payload is decoded. The header and signature are not read here.
            string strPayload = GetPartPayload();
            strPayload = EnsureValidBase64StringLength(strPayload);
            JObject payloadJson = ParseToJson(strPayload);
            ReadPermissions(payloadJson);
            ReadAppDisplayName(payloadJson);
        }

        private string GetPartPayload()
        {
            // Segment index 1 is the payload, the second part of the dot-separated token.
            return m_token.Split('.')[PartPayload];
        }

        /// <summary>
        /// Ensures that the length of the passed in string is a multiple of 4 by adding trailing '=' chars if necessary
        /// </summary>
        private string EnsureValidBase64StringLength(string val)
        {
            // Pads the value to a multiple of 4. For example, a length of 10 gives mod 2, so "=="
            // is appended.
            int mod = val.Length % 4;
            if (mod > 0)
            {
                val += new string('=', 4 - mod);
            }

            return val;
        }

        private JObject ParseToJson(string val)
        {
            byte[] bytes = System.Convert.FromBase64String(val.Replace('-', '+').Replace('_', '/'));
            return JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes));
        }

        private void ReadPermissions(JObject json)
        {
            // Example payload:
            //{
            //  "exp":1630692346,
            //  "nbf":1614967146,
            //  "ver":"1.0",
            //  "roles":["Directory.Read.All"],
            //  "tenant_region_scope":"EU",
            //  "tid":"00000000-0000-0000-0000-000000000000",
            //  "idtyp":"app",
            //  "aio":"<aio>"
            //}

            if (!json.ContainsKey("roles"))
            {
                return;
            }

            try
            {
                // Any malformed "roles" entry stops further reading silently, keeping the
                // permissions collected so far.
                foreach (JToken val in json["roles"].Values())
                {
                    Permissions.Add(((JValue)val).Value.ToString());
                }
            }
            catch { }
        }

        private void ReadAppDisplayName(JObject json)
        {
            // When "app_displayname" is absent, AppDisplayName stays empty rather than null.
            if (json.TryGetValue("app_displayname", out var val))
            {
                AppDisplayName = ((JValue)val).Value.ToString();
            }
        }
    }
}
