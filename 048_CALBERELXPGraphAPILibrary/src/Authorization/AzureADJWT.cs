/*
 * Splits a compact JSON Web Token into its three dot-separated segments and decodes the first two
 * from base64url into UTF-8 JSON. It then deserializes them with Newtonsoft.Json into
 * AzureADJWTHeader and AzureADJWTPayload objects and returns both wrapped in an AzureADJWT.
 * ParseToken is the entry point, and Base64DecodeWithAutoFillupBytes prepares each segment for the
 * standard .NET base64 decoder.
 */
using System;
using Newtonsoft.Json;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    /// <summary>
    /// Json Web Token to represent Azur AD ID Information.
    /// View examples via https://jwt.io/.
    /// </summary>
    public class AzureADJWT
    {
        public AzureADJWTHeader Header { get; set; }

        public AzureADJWTPayload Payload { get; set; }

        public AzureADJWT(AzureADJWTHeader a_header, AzureADJWTPayload a_payload)
        {
            this.Header = a_header;
            this.Payload = a_payload;
        }

        /// <summary>
        /// Parse a JSON Web Token
        /// </summary>
        public static AzureADJWT ParseToken(string a_token)
        {
            string[] p_parts = a_token.Split('.');
            // Exactly three segments are required, so "a.b" and "a.b.c.d" both throw
            // ArgumentException before any decoding.
            if (p_parts.Length != 3)
            {
                throw new ArgumentException("Malformed AzureADJWT Token");
            }

            string header = p_parts[0];
            string payload = p_parts[1];
            string p_signature = p_parts[2];

            string p_headerJson = Base64DecodeWithAutoFillupBytes(header);
            string p_payloadJson = Base64DecodeWithAutoFillupBytes(payload);

            // A segment that is not valid JSON makes Newtonsoft throw here, and that exception is
            // passed on to the caller.
            var p_payloadObject = JsonConvert.DeserializeObject<AzureADJWTPayload>(p_payloadJson);
            var p_headerObject = JsonConvert.DeserializeObject<AzureADJWTHeader>(p_headerJson);

            return new AzureADJWT(p_headerObject, p_payloadObject);
        }

        private static string Base64DecodeWithAutoFillupBytes(string base64EncodedData)
        {
            // Base64url uses '-' and '_' where standard base64 uses '+' and '/', so they are
            // mapped back before Convert.FromBase64String runs.
            base64EncodedData = base64EncodedData.Replace('-', '+').Replace('_', '/');
            // The padding is restored to a multiple of four characters. A length of 10 leaves a
            // remainder of 2, so two '=' are added to make 12. A length of 11 gets one '='. A
            // remainder of 1 gets three '=', which the decoder rejects with FormatException.
            int p_missingBytes = base64EncodedData.Length % 4;
            if (p_missingBytes > 0)
            {
                p_missingBytes = 4 - p_missingBytes;
                for (int i = 0; i < p_missingBytes; i++)
                {
                    base64EncodedData += "=";
                }
            }

            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }

    public class AzureADJWTHeader
    {
        [JsonProperty("typ")]
        public string Type { get; set; }

        [JsonProperty("nonce")]
        public string Nonce { get; set; }

        [JsonProperty("Alg")]
        public string Algorithm { get; set; }

        [JsonProperty("x5t")]
        public string X5t { get; set; }

        [JsonProperty("kid")]
        public string Kid { get; set; }
    }
}
