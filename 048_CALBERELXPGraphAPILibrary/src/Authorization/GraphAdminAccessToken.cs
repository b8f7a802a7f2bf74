/*
 * Holds a Graph access token as deserialized from the token endpoint's JSON reply, stamps the UTC
 * time at which the object was created, and derives the expiry from that time and the lifetime in
 * seconds.
 */
using CALBEREL.XPGraphAPILibrary.Authorization;
using Newtonsoft.Json;
using System;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    public class GraphAdminAccessToken
    {
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        public DateTime Received { get; set; }

        public DateTime ValidUntil
        {
            // Expiry counts from object construction, not from when the server issued the token;
            // for example, Received 12:00:00 UTC with ExpiresIn 3599 gives ValidUntil 12:59:59
            // UTC.
            get { return Received.AddSeconds(this.ExpiresIn); }
        }

        public string Tenant { get; set; }

        public GraphAdminAccessToken()
        {
            this.Received = DateTime.UtcNow;
        }

        public AzureADJWT GetAzureADJWT()
        {
            // A null or empty token yields null instead of a parse attempt.
            if (string.IsNullOrEmpty(AccessToken))
                return null;

            return AzureADJWT.ParseToken(this.AccessToken);
        }

        public override string ToString()
        {
            return string.Format("{1} \r\n type \"{0}\" \r\n valid for {2}sec \r\n expires {3}", this.TokenType, this.AccessToken, this.ExpiresIn, this.ValidUntil);
        }
    }
}
