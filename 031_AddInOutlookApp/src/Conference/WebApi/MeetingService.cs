/*
 * Wraps the meeting-planning web API for the Outlook add-in. Initialize builds one shared
 * HttpClient, reads the base URI from the user's settings, creates one operation object per
 * endpoint and then authenticates. Each operation object receives this service and reads BaseUri
 * and GetClient from it. RemovePlannedMeeting, RemoveRecurringAppointmentItem and
 * UpdatePlannedMeeting call ReInitialize when a request throws, which tears everything down and
 * rebuilds it, at most three times until a successful Authenticate resets the counter. The entry
 * methods build request objects from ConferenceMeetingData and pick an endpoint. Private wrappers
 * turn NotAllowed, MeetingNotFound and Failed results into exceptions.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using AddinOutlookApp;

using static CALBEREL.ClientSDK.Model.MeetingPlanningService;


using Newtonsoft.Json;

namespace AddInOutlookApp.Conference.WebApi
{
    /// <summary>
    /// Holds the client, base URI, authentication object and endpoint objects that every request
    /// shares; nothing here works until Initialize has run.
    /// </summary>
    internal class MeetingService
    {
        /// <summary>
        /// Prefixes every error log line, giving "MeetingService.&lt;method&gt; &lt;exception&gt;".
        /// </summary>
        private const string LogPrefix = nameof(MeetingService);
        /// <summary>
        /// Counts ReInitialize calls since the last successful Authenticate; once it reaches the
        /// maximum, ReInitialize does nothing.
        /// </summary>
        private int m_authenticationRetries;
        /// <summary>
        /// With a cap of 3, three failed requests raise the counter to 1, 2 and 3, and a fourth
        /// failure returns from ReInitialize without rebuilding.
        /// </summary>
        private const int m_maxAuthenticationRetries = 3;
        /// <summary>
        /// Every operation object uses this client through GetClient. It is null before Initialize
        /// and after DeInitialize, and Initialize treats non-null as "already built".
        /// </summary>
        private HttpClient m_httpClient;
        /// <summary>
        /// Disposed in DeInitialize and recreated by Initialize; IsAuthenticated and
        /// AuthenticatedUserGuid delegate to it.
        /// </summary>
        private Authentication m_authentication;
        /// <summary>
        /// One object per endpoint, each built with this service; Initialize replaces all of them
        /// after DeInitialize instead of reusing the old ones.
        /// </summary>
        private CreatePlannedMeeting m_createPlannedMeeting;
        private RemovePlannedMeeting m_removePlannedMeeting;
        private UpdatePlannedMeeting m_updatePlannedMeeting;
        private UpdatePlannedMeetingWithXphoneSettings m_updatePlannedMeetingWithXphone;
        private UpdateRecurringAppointmentItem m_updateRecurringAppointmentItem;
        private UpdateRecurringAppointmentItemWithXphoneSettings m_updateRecurringAppointmentItemWithXphoneSettings;
        private RemoveRecurringAppointmentItem m_removeRecurringAppointmentItem;
        private GetPlannedMeeting m_getPlannedMeeting;
        private GetXphoneOptionsDialogSettings m_getXphoneOptionsDialogSettings;
        /// <summary>
        /// Read from the client API URL in the user's general settings on every Initialize, so a
        /// changed setting applies after the next ReInitialize.
        /// </summary>
        private Uri m_baseUri;

        /// <summary>
        ///     Initialize <see cref="MeetingService" />
        /// </summary>
        internal async Task Initialize()
        {
            // Every exception, including a malformed URL or a throwing authentication call, is
            // logged and swallowed, so callers cannot tell from this method whether initialization
            // succeeded.
            try
            {
                // Repeated calls do nothing until DeInitialize clears the client.
                if (m_httpClient != null)
                {
                    return;
                }
                // Assigns rather than adds, so ServicePointManager allows only TLS 1.2; the
                // setting is process-wide and affects other connections made through it.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                m_httpClient = new HttpClient();
                // Operation objects get this service rather than the client, so at call time they
                // read the current client and base URI through GetClient and BaseUri.
                m_authentication = new Authentication(this);
                m_createPlannedMeeting = new CreatePlannedMeeting(this);
                m_removePlannedMeeting = new RemovePlannedMeeting(this);
                m_updatePlannedMeeting = new UpdatePlannedMeeting(this);
                m_updatePlannedMeetingWithXphone = new UpdatePlannedMeetingWithXphoneSettings(this);
                m_updateRecurringAppointmentItem = new UpdateRecurringAppointmentItem(this);
                m_updateRecurringAppointmentItemWithXphoneSettings = new UpdateRecurringAppointmentItemWithXphoneSettings(this);
                m_removeRecurringAppointmentItem = new RemoveRecurringAppointmentItem(this);
                m_getPlannedMeeting = new GetPlannedMeeting(this);
                m_getXphoneOptionsDialogSettings = new GetXphoneOptionsDialogSettings(this);

                // Goes through ToString so the setting value is parsed into a Uri; an invalid
                // string throws UriFormatException, which the catch below logs.
                m_baseUri = new Uri(AddinModule.CurrentInstance.UserUMSettings.GeneralSettings.UrlClientApi.ToString());

                //after each initialization authentication must be set
                _ = await m_authentication.Authenticate();
            }
            catch (Exception e)
            {
                // Only logs; whatever fields were already assigned before the failure stay as they
                // are.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, nameof(Initialize), e));
            }
        }

        /// <summary>
        ///     Reinitialize <see cref="MeetingService" />
        /// </summary>
        internal async Task ReInitialize()
        {
            // Stops the rebuild loop after three reinitializations with no successful Authenticate
            // in between.
            if (m_authenticationRetries >= m_maxAuthenticationRetries)
            {
                return;
            }
            // Incremented before the rebuild, so a failing Initialize still counts toward the cap.
            ++m_authenticationRetries;
            // DeInitialize nulls the client, which lets the following Initialize run instead of
            // returning early.
            DeInitialize();
            await Initialize();
        }

        /// <summary>
        /// Sends a request only when an authentication object exists and reports not authenticated.
        /// A true result resets the retry counter, so ReInitialize can rebuild again after later
        /// failures.
        /// </summary>
        internal async Task Authenticate()
        {
            if (m_authentication != null && !IsAuthenticated())
            {
                if (await m_authentication.Authenticate())
                {
                    m_authenticationRetries = 0;
                }
            }
        }

        /// <summary>
        /// Sends the meeting's current state to one of four update endpoints. The endpoint depends
        /// on whether Xphone settings are present and whether the item is an exception in a
        /// recurring series. Returns true only when that endpoint reports Succeeded.
        /// </summary>
        internal async Task<bool> UpdateMeetingAsync(ConferenceMeetingData a_conferenceMeetingData)
        {
            // Read-only meetings are reported as not updated, and no request is sent.
            if (a_conferenceMeetingData.IsReadOnly)
            {
                return false;
            }

            // Counts as an exception only when the form also marks the series as recurring. For
            // example, IsException true with IsRecurring false gives false, so the whole planned
            // meeting is updated.
            var l_isException = a_conferenceMeetingData.IsException && a_conferenceMeetingData.FormSettings.IsRecurring;

            // The four conditions are mutually exclusive, so exactly one request is sent. A null
            // reply, or one that is not Succeeded, falls through to return false. NotAllowed,
            // MeetingNotFound and Failed replies throw from the private wrappers and leave this
            // method.
            if (a_conferenceMeetingData.XphoneSettings == null && l_isException == false)
            {
                var l_updatePlannedMeetingRequest = new UpdatePlannedMeetingRequest
                {
                    MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                    Activate = a_conferenceMeetingData.IsActivated,
                    Origin = CALBEREL.ClientSDK.Model.MeetingServiceShared.PlannedMeetingOrigin.Outlook,
                    MemberEmailAddresses = a_conferenceMeetingData.EmailAddresses.ToArray(),
                    FormSettings = a_conferenceMeetingData.FormSettings
                };

                var l_updatePlannedMeetingReply = await UpdatePlannedMeeting(l_updatePlannedMeetingRequest);

                if (l_updatePlannedMeetingReply?.Result == UpdatePlannedMeetingResult.Succeeded)
                {
                    return true;
                }
            }

            // Exception occurrences go to the recurring-item endpoint with the whole FormSettings;
            // the request sets no separate original start time.
            if (a_conferenceMeetingData.XphoneSettings == null && l_isException == true)
            {
                var l_updateRecurringAppointmentItemRequest = new UpdateRecurringAppointmentItemRequest
                {
                    MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                    Activate = a_conferenceMeetingData.IsActivated,
                    FormSettings = a_conferenceMeetingData.FormSettings,
                    MemberEmailAddresses = a_conferenceMeetingData.EmailAddresses.ToArray(),
                    Origin = CALBEREL.ClientSDK.Model.MeetingServiceShared.PlannedMeetingOrigin.Outlook
                };

                var l_updateRecurringAppointmentItemReply = await UpdateRecurringAppointmentItem(l_updateRecurringAppointmentItemRequest);

                if (l_updateRecurringAppointmentItemReply?.Result == UpdateRecurringAppointmentItemResult.Succeeded)
                {
                    return true;
                }
            }

            if (a_conferenceMeetingData.XphoneSettings != null && l_isException == false)
            {
                // The Xphone variants also send the moderator addresses, which the plain variants
                // leave out.
                var l_updatePlannedMeetingWithXphoneSettingsRequest =
                    new UpdatePlannedMeetingWithXphoneSettingsRequest
                    {
                        MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                        Activate = a_conferenceMeetingData.IsActivated,
                        FormSettings = a_conferenceMeetingData.FormSettings,
                        XphoneSettings = a_conferenceMeetingData.XphoneSettings,
                        MemberEmailAddresses = a_conferenceMeetingData.EmailAddresses.ToArray(),
                        ModeratorEmailAddresses = a_conferenceMeetingData.ModeratorEmailAddresses.ToArray(),
                        Origin = CALBEREL.ClientSDK.Model.MeetingServiceShared.PlannedMeetingOrigin.Outlook
                    };

                var l_updatePlannedMeetingWithXphoneSettingsReply = await UpdatePlannedMeetingWithXphoneSettings(l_updatePlannedMeetingWithXphoneSettingsRequest);

                if (l_updatePlannedMeetingWithXphoneSettingsReply?.Result == UpdatePlannedMeetingWithXphoneSettingsResult.Succeeded)
                {
                    return true;
                }
            }

            // Same fields as the block above, sent to the recurring-item endpoint for an exception
            // occurrence.
            if (a_conferenceMeetingData.XphoneSettings != null && l_isException == true)
            {
                var l_updateRecurringAppointmentItemWithXphoneSettingsRequest = new UpdateRecurringAppointmentItemWithXphoneSettingsRequest
                {
                    MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                    Activate = a_conferenceMeetingData.IsActivated,
                    FormSettings = a_conferenceMeetingData.FormSettings,
                    XphoneSettings = a_conferenceMeetingData.XphoneSettings,
                    Origin = CALBEREL.ClientSDK.Model.MeetingServiceShared.PlannedMeetingOrigin.Outlook,
                    MemberEmailAddresses = a_conferenceMeetingData.EmailAddresses.ToArray(),
                    ModeratorEmailAddresses = a_conferenceMeetingData.ModeratorEmailAddresses.ToArray()
                };

                var l_updateRecurringAppointmentItemWithXphoneSettingsReply = await UpdateRecurringAppointmentItemWithXphoneSettings(l_updateRecurringAppointmentItemWithXphoneSettingsRequest);

                if (l_updateRecurringAppointmentItemWithXphoneSettingsReply?.Result == UpdateRecurringAppointmentItemWithXphoneSettingsResult.Succeeded)
                {
                    return true;
                }
            }

            // Reached when the chosen reply was null, or held a result that is neither Succeeded
            // nor one of the throwing error results.
            return false;
        }

        /// <summary>
        /// Loads the meeting's server data and its Xphone option settings in two sequential
        /// requests, then merges both with the given local data. Unlike UpdateMeetingAsync, it
        /// throws instead of returning a status.
        /// </summary>
        internal async Task<ConferenceMeetingData> GetMeetingWithConferenceMeetingDataAsync(ConferenceMeetingData a_conferenceMeetingData)
        {
            if (a_conferenceMeetingData == null)
            {
                throw new Exception("a_conferenceMeetingData is null");
            }
            // Uses the original start time only for exception occurrences: a normal meeting or a
            // whole series sends 0, while an exception sends FormSettings.OriginalStartTime.
            // Unlike UpdateMeetingAsync, IsRecurring is not checked here.
            long l_originalStartTimeOfRecurringAppointmentItem = a_conferenceMeetingData.FormSettings.OriginalStartTime;
            if (!a_conferenceMeetingData.IsException)
            {
                l_originalStartTimeOfRecurringAppointmentItem = 0;
            }
            var l_getPlannedMeetingRequest = new GetPlannedMeetingRequest
            {
                Origin = CALBEREL.ClientSDK.Model.MeetingServiceShared.PlannedMeetingOrigin.Outlook,
                MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                OriginalStartTimeOfRecurringAppointmentItem = l_originalStartTimeOfRecurringAppointmentItem
            };

            // The wrapper already throws for NotAllowed, MeetingNotFound and Failed; a null reply
            // is turned into an exception here.
            var l_plannedMeetingData = await GetPlannedMeeting(l_getPlannedMeetingRequest);
            if (l_plannedMeetingData == null)
            {
                throw new Exception("plannedMeetingData is null");
            }
            // Carries no Origin, only the meeting GUID, the same occurrence time as above and the
            // member addresses.
            var l_getXphoneOptionsDialogSettingsRequest = new GetXphoneOptionsDialogSettingsRequest
            {
                MeetingGuid = a_conferenceMeetingData.MeetingGuid,
                OriginalStartTimeOfRecurringAppointmentItem = l_originalStartTimeOfRecurringAppointmentItem,
                MemberEmailAddresses = a_conferenceMeetingData.EmailAddresses.ToArray(),
            };

            var l_xphoneSettingsData = await GetXphoneOptionsDialogSettings(l_getXphoneOptionsDialogSettingsRequest);
            if (l_xphoneSettingsData == null)
            {
                throw new Exception("xphoneSettingsData is null");
            }

            // Both replies are non-null at this point; the helper also receives the caller's
            // original data.
            return ConferenceMeetingDataHelper.CreateFromMeeting(l_plannedMeetingData, l_xphoneSettingsData, a_conferenceMeetingData);
        }

        /// <summary>
        /// A null reply is returned as is. NotAllowed and Failed throw, and any other result,
        /// including success, is returned for the caller to inspect.
        /// </summary>
        internal async Task<CreatePlannedMeetingReply> CreatePlannedMeeting()
        {
            // m_createPlannedMeeting is assigned only by Initialize, so Initialize must have run
            // first.
            var l_createPlannedMeetingReply = await m_createPlannedMeeting.Execute();
            if (l_createPlannedMeetingReply != null)
            {
                if (l_createPlannedMeetingReply.Result == CreatePlannedMeetingResult.NotAllowed)
                {
                    throw new Exception("create planned meeting error: Not allowed");
                }
                else if (l_createPlannedMeetingReply.Result == CreatePlannedMeetingResult.Failed)
                {
                    throw new Exception("create planned meeting error: failed");
                }
            }
            return l_createPlannedMeetingReply;
        }

        /// <summary>
        /// Never throws: exceptions are logged and become null. A non-null result always has Result
        /// Succeeded, because RemovePlannedMeeting.Execute returns null for every other result.
        /// </summary>
        internal async Task<RemovePlannedMeetingReply> RemovePlannedMeeting(string a_meetingGuid)
        {
            try
            {
                var l_result = await m_removePlannedMeeting.Execute(a_meetingGuid);
                if (l_result != null)
                {
                    return l_result;
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, nameof(RemovePlannedMeeting), e));
            }
            return null;
        }

        /// <summary>
        /// Turns the three error results into exceptions. UpdatePlannedMeeting.Execute returns null
        /// after a transport or HTTP failure, and that null is passed back unchanged.
        /// </summary>
        private async Task<UpdatePlannedMeetingReply> UpdatePlannedMeeting(UpdatePlannedMeetingRequest a_updatePlannedMeetingRequest)
        {
            var l_updatePlannedMeetingReply = await m_updatePlannedMeeting.Execute(a_updatePlannedMeetingRequest);
            if (l_updatePlannedMeetingReply != null)
            {
                if (l_updatePlannedMeetingReply.Result == UpdatePlannedMeetingResult.NotAllowed)
                {
                    throw new Exception("update planned meeting error: Not allowed");
                }
                else if (l_updatePlannedMeetingReply.Result == UpdatePlannedMeetingResult.MeetingNotFound)
                {
                    throw new Exception("update planned meeting error: meeting not found");
                }
                else if (l_updatePlannedMeetingReply.Result == UpdatePlannedMeetingResult.Failed)
                {
                    throw new Exception("update planned meeting error: failed");
                }
            }
            return l_updatePlannedMeetingReply;
        }

        /// <summary>
        /// Same result-to-exception mapping for the Xphone variant of the meeting update; a null
        /// reply passes through.
        /// </summary>
        private async Task<UpdatePlannedMeetingWithXphoneSettingsReply> UpdatePlannedMeetingWithXphoneSettings(UpdatePlannedMeetingWithXphoneSettingsRequest a_updatePlannedMeetingWithXphoneSettingsRequest)
        {
            var l_updatePlannedMeetingWithXphoneSettingsReply = await m_updatePlannedMeetingWithXphone.Execute(a_updatePlannedMeetingWithXphoneSettingsRequest);
            if (l_updatePlannedMeetingWithXphoneSettingsReply != null)
            {
                if (l_updatePlannedMeetingWithXphoneSettingsReply.Result == UpdatePlannedMeetingWithXphoneSettingsResult.NotAllowed)
                {
                    throw new Exception("update planned meeting error: Not allowed");
                }
                else if (l_updatePlannedMeetingWithXphoneSettingsReply.Result == UpdatePlannedMeetingWithXphoneSettingsResult.MeetingNotFound)
                {
                    throw new Exception("update planned meeting error: meeting not found");
                }
                else if (l_updatePlannedMeetingWithXphoneSettingsReply.Result == UpdatePlannedMeetingWithXphoneSettingsResult.Failed)
                {
                    throw new Exception("update planned meeting error: failed");
                }
            }
            return l_updatePlannedMeetingWithXphoneSettingsReply;
        }

        /// <summary>
        /// Same mapping for the recurring-item endpoint that UpdateMeetingAsync uses for exception
        /// occurrences.
        /// </summary>
        private async Task<UpdateRecurringAppointmentItemReply> UpdateRecurringAppointmentItem(UpdateRecurringAppointmentItemRequest a_updatePlannedMeetingRequest)
        {
            var l_updateRecurringAppointmentItemReply = await m_updateRecurringAppointmentItem.Execute(a_updatePlannedMeetingRequest);
            if (l_updateRecurringAppointmentItemReply != null)
            {
                if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemResult.NotAllowed)
                {
                    throw new Exception("update recurring appointment item error: Not allowed");
                }
                else if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemResult.MeetingNotFound)
                {
                    throw new Exception("update recurring appointment item error: meeting not found");
                }
                else if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemResult.Failed)
                {
                    throw new Exception("update recurring appointment item error: failed");
                }
            }
            return l_updateRecurringAppointmentItemReply;
        }

        private async Task<UpdateRecurringAppointmentItemWithXphoneSettingsReply> UpdateRecurringAppointmentItemWithXphoneSettings(UpdateRecurringAppointmentItemWithXphoneSettingsRequest a_updateRecurringAppointmentItemWithXphoneSettingsRequest)
        {
            var l_updateRecurringAppointmentItemReply = await m_updateRecurringAppointmentItemWithXphoneSettings.Execute(a_updateRecurringAppointmentItemWithXphoneSettingsRequest);
            if (l_updateRecurringAppointmentItemReply != null)
            {
                if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemWithXphoneSettingsResult.NotAllowed)
                {
                    throw new Exception("update recurring appointment item with xphone settings error: Not allowed");
                }
                else if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemWithXphoneSettingsResult.MeetingNotFound)
                {
                    throw new Exception("update recurring appointment item with xphone settings error: meeting not found");
                }
                else if (l_updateRecurringAppointmentItemReply.Result == UpdateRecurringAppointmentItemWithXphoneSettingsResult.Failed)
                {
                    throw new Exception("update recurring appointment item with xphone settings error: failed");
                }
            }
            return l_updateRecurringAppointmentItemReply;
        }

        /// <summary>
        /// Unlike RemovePlannedMeeting, this throws on NotAllowed, MeetingNotFound and Failed. It
        /// returns null only when RemoveRecurringAppointmentItem.Execute failed with an exception.
        /// </summary>
        internal async Task<RemoveRecurringAppointmentItemReply> RemoveRecurringAppointmentItem(RemoveRecurringAppointmentItemRequest a_removeRecurringAppointmentItemRequest)
        {
            var l_removeRecurringAppointmentItemReply = await m_removeRecurringAppointmentItem.Execute(a_removeRecurringAppointmentItemRequest);
            if (l_removeRecurringAppointmentItemReply != null)
            {
                if (l_removeRecurringAppointmentItemReply.Result == RemoveRecurringAppointmentItemResult.NotAllowed)
                {
                    throw new Exception("removing recurring appointment item error: Not allowed");
                }
                else if (l_removeRecurringAppointmentItemReply.Result == RemoveRecurringAppointmentItemResult.MeetingNotFound)
                {
                    throw new Exception("removing recurring appointment item error: meeting not found");
                }
                else if (l_removeRecurringAppointmentItemReply.Result == RemoveRecurringAppointmentItemResult.Failed)
                {
                    throw new Exception("removing recurring appointment item error: failed");
                }
            }
            return l_removeRecurringAppointmentItemReply;
        }

        /// <summary>
        /// Error results throw here, so GetMeetingWithConferenceMeetingDataAsync only ever sees a
        /// usable reply or null.
        /// </summary>
        private async Task<GetPlannedMeetingReply> GetPlannedMeeting(GetPlannedMeetingRequest a_getPlannedMeetingRequest)
        {
            var l_getPlannedMeetingReply = await m_getPlannedMeeting.Execute(a_getPlannedMeetingRequest);
            if (l_getPlannedMeetingReply != null)
            {
                if (l_getPlannedMeetingReply.Result == GetPlannedMeetingResult.NotAllowed)
                {
                    throw new Exception("get planned meeting error: Not allowed");
                }
                else if (l_getPlannedMeetingReply.Result == GetPlannedMeetingResult.MeetingNotFound)
                {
                    throw new Exception("get planned meeting error: meeting not found");
                }
                else if (l_getPlannedMeetingReply.Result == GetPlannedMeetingResult.Failed)
                {
                    throw new Exception("get planned meeting error: failed");
                }
            }
            return l_getPlannedMeetingReply;
        }

        /// <summary>
        /// Same mapping for the Xphone options request; a null reply is rejected by the caller.
        /// </summary>
        private async Task<GetXphoneOptionsDialogSettingsReply> GetXphoneOptionsDialogSettings(GetXphoneOptionsDialogSettingsRequest a_getXphoneOptionsDialogSettingsRequest)
        {
            var l_getXphoneOptionsDialogSettingsReply = await m_getXphoneOptionsDialogSettings.Execute(a_getXphoneOptionsDialogSettingsRequest);
            if (l_getXphoneOptionsDialogSettingsReply != null)
            {
                if (l_getXphoneOptionsDialogSettingsReply.Result == GetXphoneOptionsDialogSettingsResult.NotAllowed)
                {
                    throw new Exception("get xphone options dialog settings: Not allowed");
                }
                else if (l_getXphoneOptionsDialogSettingsReply.Result == GetXphoneOptionsDialogSettingsResult.MeetingNotFound)
                {
                    throw new Exception("get xphone options dialog settings: meeting not found");
                }
                else if (l_getXphoneOptionsDialogSettingsReply.Result == GetXphoneOptionsDialogSettingsResult.Failed)
                {
                    throw new Exception("get xphone options dialog settings: failed");
                }
            }
            return l_getXphoneOptionsDialogSettingsReply;
        }

        /// <summary>
        /// Delegates to the authentication object, which stays null until the first Initialize.
        /// </summary>
        internal bool IsAuthenticated()
        {
            return m_authentication.IsAuthenticated();
        }

        internal string AuthenticatedUserGuid()
        {
            return m_authentication.AuthenticatedUserGuid();
        }

        /// <summary>
        /// Null until Initialize reaches the settings read; the endpoint classes call this on every
        /// Execute to build their URL.
        /// </summary>
        internal Uri BaseUri()
        {
            return m_baseUri;
        }

        /// <summary>
        /// Returns the client currently shared by all endpoints, or null between DeInitialize and
        /// the next Initialize.
        /// </summary>
        internal HttpClient GetClient()
        {
            return m_httpClient;
        }

        /// <summary>
        /// Reads the whole body as a string and deserializes it as JSON into TRes. The body size
        /// comes from the Content-Length header and is 0 when that header is absent; malformed JSON
        /// throws to the caller.
        /// </summary>
        internal static async Task<(TRes, long)> GetResponse<TRes>(HttpResponseMessage a_response)
        {
            // Nullable because the header is missing for responses sent without a declared length.
            long? l_bodySize = a_response.Content.Headers.ContentLength;
            var l_replyBody = await a_response.Content.ReadAsStringAsync();
            TRes l_response = JsonConvert.DeserializeObject<TRes>(l_replyBody);
            return (l_response, l_bodySize.HasValue ? l_bodySize.Value : 0);
        }

        /// <summary>
        /// Releases the authentication object and the client, then clears the client so the next
        /// Initialize rebuilds everything. The other fields keep their old objects until then, and
        /// errors are logged, not thrown.
        /// </summary>
        public void DeInitialize()
        {
            try
            {
                m_authentication?.Dispose();
                m_httpClient.Dispose();
                m_httpClient = null;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, nameof(DeInitialize), e));
            }
        }
    }
}
