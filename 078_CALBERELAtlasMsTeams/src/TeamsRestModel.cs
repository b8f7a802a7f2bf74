/*
 * Describes the Teams REST calls used by the connection. For each call, a nested static class
 * gives the URI builder, the HTTP method and the token that authenticates it, plus any request or
 * response shapes for Newtonsoft.Json. Host names come from TeamsServices, which is built from an
 * optional area prefix. Presence and calendar calls use the Teams token, and conversation calls
 * use the Skype token.
 */
namespace CALBEREL.Atlas.MsTeams
{
   using System.Collections.Generic;
   using System.Net.Http;
   using Newtonsoft.Json;

   internal static class TeamsRestModel
   {
      /// <summary>
      /// Selects which token a request carries; each call class below returns one.
      /// </summary>
      internal enum Authenticate
      {
         TeamsToken,
         SkypeToken
      }

      internal class TeamsServices
      {
         public string UnifiedPresence;
         public string AppService;
         public string ChatService;

         public static TeamsServices CreateDefaultUrls(string a_area)
         {
            var strArea = a_area;
            // Only one trailing dot or slash is removed, and a null area throws at EndsWith.
            if (a_area.EndsWith(".") || a_area.EndsWith("/"))
            {
               strArea = a_area.Remove(a_area.Length - 1);
            }
            return new TeamsServices
            {
               UnifiedPresence = "https://"+(string.IsNullOrEmpty(strArea) ? "" : strArea + ".") +"presence.teams.microsoft.com",
               AppService = "https://teams.microsoft.com/api/mt/" + (string.IsNullOrEmpty(strArea) ? "" : strArea + "/"),
               ChatService = "https://" + (string.IsNullOrEmpty(strArea) ? "" : strArea + ".") +"ng.msg.teams.microsoft.com"
            };
         }
      }

      internal static class GetPresence
      {
         /// <summary>
         /// Uri is a method because it depends on the area-specific services, while Method and
         /// Authenticate are fixed.
         /// </summary>
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/presence/getpresence/";
         internal static HttpMethod Method => HttpMethod.Post;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;

         /// <summary>
         /// Request body item naming one user by MRI; ResponseEntry pairs that MRI with its
         /// presence.
         /// </summary>
         internal class RequestEntry
         {
            [JsonProperty("mri")]
            public string Mri;
         }
         internal class ForcedAvailability
         {
            [JsonProperty("availability")]
            public string Availability;
            [JsonProperty("activity")]
            public string Activity;
         }
         /// <summary>
         /// ForcedAvailability is a nested object and stays null if the JSON omits it.
         /// </summary>
         internal class Presence
         {
            [JsonProperty("availability")]
            public string Availability;
            [JsonProperty("activity")]
            public string Activity;
            [JsonProperty("forcedAvailability")]
            public ForcedAvailability ForcedAvailability;
         }
         internal class ResponseEntry
         {
            [JsonProperty("mri")]
            public string Mri;

            [JsonProperty("presence")]
            public Presence Presence;
         }
      }

      internal static class ReportMyActivity
      {
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/me/reportmyactivity/";
         internal static HttpMethod Method => HttpMethod.Post;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;

         internal class Request
         {
            [JsonProperty("endpointId")]
            public string EndpointId;
            [JsonProperty("isActive")]
            public bool IsActive;

            /// <summary>
            /// IsActive is always true when built through this constructor.
            /// </summary>
            public Request(string a_endpointId)
            {
               EndpointId = a_endpointId;
               IsActive = true;
            }
         }
      }

      internal static class CreateEndpoint
      {
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/me/endpoints/";
         internal static HttpMethod Method => HttpMethod.Put;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;

         internal class Request
         {
            [JsonProperty("id")]
            public string EndpointId;
            [JsonProperty("availability")]
            public string Availability;
            [JsonProperty("deviceType")]
            public string DeviceType;
            [JsonProperty("capabilities")]
            public List<string> Capabilities;

            /// <summary>
            /// Fixed defaults: Available, Desktop, and the Audio and Video capabilities.
            /// </summary>
            public Request(string a_endpointId)
            {
               EndpointId = a_endpointId;
               Availability = "Available";
               DeviceType = "Desktop";
               Capabilities = new List<string>() { "Audio", "Video" };
            }
         }
      }

      internal static class DeleteEndpoint
      {
         /// <summary>
         /// The endpoint id becomes the last path segment, appended as is, so it must already be
         /// URL-safe.
         /// </summary>
         internal static string Uri(TeamsServices a_services, string a_endpointId) => a_services.UnifiedPresence + "/v1/me/endpoints/" + a_endpointId;
         internal static HttpMethod Method => HttpMethod.Delete;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;
      }
      internal static class SetEndpointPresence
      {
         /// <summary>
         /// Same URI and PUT verb as CreateEndpoint; the body carries an activity instead of
         /// capabilities.
         /// </summary>
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/me/endpoints/";
         internal static HttpMethod Method => HttpMethod.Put;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;

         internal class Request
         {
            [JsonProperty("id")]
            public string EndpointId;
            [JsonProperty("availability")]
            public string Availability;
            [JsonProperty("activity")]
            public string Activity;
            [JsonProperty("deviceType")]
            public string DeviceType;

            public Request(string a_endpointId, string a_availability, string a_activity)
            {
               EndpointId = a_endpointId;
               Availability = a_availability;
               Activity = a_activity;
               DeviceType = "Desktop";
            }
         }
      }
      internal static class ForceAvailability
      {
         /// <summary>
         /// Presence is forced for the account itself, not for an endpoint, so no endpoint id is
         /// sent.
         /// </summary>
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/me/forceavailability/";
         internal static HttpMethod Method => HttpMethod.Put;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;
         internal class Request
         {
            [JsonProperty("availability")]
            public string Availability;
            [JsonProperty("activity")]
            public string Activity;

            public Request(string a_availability, string a_activity)
            {
               Availability = a_availability;
               Activity = a_activity;
            }
         }
      }
      internal static class ResetAvailability
      {
         /// <summary>
         /// Same URI and verb as ForceAvailability, but it declares no request body.
         /// </summary>
         internal static string Uri(TeamsServices a_services) => a_services.UnifiedPresence + "/v1/me/forceavailability/";
         internal static HttpMethod Method => HttpMethod.Put;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;
      }

      internal static class CalendarEvents
      {
         /// <summary>
         /// AppService already ends in "/", so "beta/" follows directly; the "r" format writes each
         /// DateTimeOffset as RFC 1123 text in UTC.
         /// </summary>
         internal static string Uri(TeamsServices a_services, System.DateTimeOffset a_start, System.DateTimeOffset a_end) => $"{a_services.AppService}beta/me/calendarEvents?StartDate={a_start:r}&EndDate={a_end:r}";
         internal static HttpMethod Method => HttpMethod.Get;
         internal static Authenticate Authenticate => Authenticate.TeamsToken;

         /// <summary>
         /// Times and showAs are kept as raw strings, so callers must parse them.
         /// </summary>
         internal class CalendarEvent
         {
            [JsonProperty("objectId")]
            public string ObjectId;
            [JsonProperty("startTime")]
            public string StartTime;
            [JsonProperty("endTime")]
            public string EndTime;
            [JsonProperty("showAs")]
            public string ShowAs;
         }
         internal class ResponseEntry
         {
            /// <summary>
            /// Value holds the returned events.
            /// </summary>
            [JsonProperty("type")]
            public string Type;
            [JsonProperty("value")]
            public CalendarEvent[] Value;
         }
      }

      internal static class Conversations
      {
         /// <summary>
         /// "ME" is a literal path segment, so no MRI is needed here, unlike TeamsConversations.
         /// </summary>
         internal static string Uri(TeamsServices a_services) => a_services.ChatService + "/v1/users/ME/conversations";
         internal static HttpMethod Method => HttpMethod.Get;
         internal static Authenticate Authenticate => Authenticate.SkypeToken;
      }

      internal static class TeamsConversations
      {
         /// <summary>
         /// a_services is unused: the host is fixed and only the MRI varies.
         /// </summary>
         internal static string Uri(TeamsServices a_services, string a_mri) =>
            "https://api.userstore.skype.com/api/v1/users/" + a_mri + "/conversations";
         internal static HttpMethod Method => HttpMethod.Get;
         internal static Authenticate Authenticate => Authenticate.SkypeToken;
      }
   }
}
