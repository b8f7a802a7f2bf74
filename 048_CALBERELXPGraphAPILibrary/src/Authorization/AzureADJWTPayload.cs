/*
 * Holds the claims of a decoded Azure AD access token as Newtonsoft.Json fills them, with each
 * property bound to its claim name by JsonProperty. It also turns the token's role names into the
 * library's GraphPermissions values. GetPermissionsAsGraphPermissions passes the Roles set to the
 * static parser, which can also be called directly with any set of permission names.
 */
using System.Collections.Generic;
using System.Net.Http;
using CALBEREL.XPGraphAPILibrary.Access;
using Newtonsoft.Json;
namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    public class AzureADJWTPayload
    {
        [JsonProperty("aud")]
        public string Aud { get; set; }

        [JsonProperty("iss")]
        public string Iss { get; set; }

        /// <summary>
        /// iat, nbf and exp are JWT NumericDate claims, which count seconds since the Unix epoch in
        /// UTC; they are kept as raw numbers and never converted to DateTime here.
        /// </summary>
        [JsonProperty("iat")]
        public long Iat { get; set; }

        [JsonProperty("nbf")]
        public long Nbf { get; set; }

        [JsonProperty("exp")]
        public long Exp { get; set; }

        [JsonProperty("aio")]
        public string Aio { get; set; }

        [JsonProperty("app_displayname")]
        private string App_displayname { get; set; }

        [JsonProperty("appId")]
        public string AppId { get; set; }

        [JsonProperty("appIdAcr")]
        public string AppIdAcr { get; set; }


        [JsonProperty("idp")]
        public string Idp { get; set; }

        [JsonProperty("oid")]
        public string Oid { get; set; }

        /// <summary>
        /// Filled from the JSON array of role names, and a repeated name is stored once. With no
        /// roles claim in the token the property stays null, because it has no initializer.
        /// </summary>
        [JsonProperty("roles")]
        public HashSet<string> Roles { get; set; }


        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("tid")]
        public string Tid { get; set; }

        [JsonProperty("uti")]
        public string Uti { get; set; }

        [JsonProperty("ver")]
        public string Ver { get; set; }

        /// <summary>
        /// Reads Roles as it is at call time. If Roles is null, the parser's foreach throws
        /// NullReferenceException.
        /// </summary>
        public HashSet<GraphPermissions> GetPermissionsAsGraphPermissions()
        {
            return ParseStringPermissionsToGraphPermissions(Roles);
        }

        /// <summary>
        /// Maps each known permission name to one or more GraphPermissions values; unknown names
        /// fall to default and are ignored, so an empty set or a set of only unknown names gives an
        /// empty result. A ReadWrite name yields both its read and its write value:
        /// {"Calendars.ReadWrite", "Calendars.Read"} gives {CalendarRead, CalendarWrite}, and the
        /// second name adds nothing because CalendarRead is already in the set.
        /// </summary>
        public static HashSet<GraphPermissions> ParseStringPermissionsToGraphPermissions(HashSet<string> a_permissions)
        {
            HashSet<GraphPermissions> permissions = new HashSet<GraphPermissions>();

            foreach (string perm in a_permissions)
            {
                switch (perm)
                {
                    // Matching is exact and case-sensitive, because a C# string switch compares
                    // with ordinal equality, so "calendars.read" would be ignored.
                    case "Calendars.Read":
                        permissions.Add(GraphPermissions.CalendarRead);
                        break;

                    case "Calendars.ReadWrite":
                        permissions.Add(GraphPermissions.CalendarRead);
                        permissions.Add(GraphPermissions.CalendarWrite);
                        break;

                    // Shared names map to their own Shared values, so Calendars.Read.Shared does
                    // not add CalendarRead, and Calendars.Read does not add CalendarReadShared.
                    case "Calendars.Read.Shared":
                        permissions.Add(GraphPermissions.CalendarReadShared);
                        break;

                    case "Calendars.ReadWrite.Shared":
                        permissions.Add(GraphPermissions.CalendarReadShared);
                        permissions.Add(GraphPermissions.CalendarWriteShared);
                        break;

                    case "Contacts.Read":
                        permissions.Add(GraphPermissions.ContactsRead);
                        break;

                    case "Contacts.ReadWrite":
                        permissions.Add(GraphPermissions.ContactsRead);
                        permissions.Add(GraphPermissions.ContactsWrite);
                        break;

                    case "Contacts.Read.Shared":
                        permissions.Add(GraphPermissions.ContactsReadShared);
                        break;

                    case "Contacts.ReadWrite.Shared":
                        permissions.Add(GraphPermissions.ContactsReadShared);
                        permissions.Add(GraphPermissions.ContactsWriteShared);
                        break;

                    case "MailboxSettings.Read":
                        permissions.Add(GraphPermissions.MailboxSettingsRead);
                        break;

                    case "MailboxSettings.ReadWrite":
                        permissions.Add(GraphPermissions.MailboxSettingsRead);
                        permissions.Add(GraphPermissions.MailboxSettingsWrite);
                        break;

                    // The tenant-wide user names follow the same read-plus-write pattern:
                    // ReadWrite adds both UserReadAll and UserWriteAll.
                    case ("User.Read.All"):
                        permissions.Add(GraphPermissions.UserReadAll);
                        break;

                    case ("User.ReadWrite.All"):
                        permissions.Add(GraphPermissions.UserReadAll);
                        permissions.Add(GraphPermissions.UserWriteAll);
                        break;
                    default:
                        break;
                }
            }

            return permissions;
        }
    }
}
