/*
 * Builds authenticated GET requests for channel usage statistics and parses the JSON answers into
 * ATXirsysStatsMessage objects. CreateRequest checks the credentials, channel and endpoint, then
 * joins the endpoint, the channel and a query string built from the message's measurement type,
 * resolution, time range and detail flag. The caller sends the request and passes the body to
 * CreateSummaryResult for one aggregate. When a breakdown was requested, the caller passes it to
 * CreateDetailedResult together with the original message. Neither parser throws: failures come
 * back as a message carrying error text.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;


namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class ATXirsysStatsProvider : ATXirsysProvider
    {
        #region Defaults

        public static class Defaults
        {
            public const string EndpointUrl = "https://global.xirsys.net/_stats";
            public const string Endpoint = "global.xirsys.net/_stats";

            /// <summary>
            /// The placeholders are the measurement code, the start and the end, in that order,
            /// filled by createStatsEnhancement.
            /// </summary>
            public const string FormatStatMeasurementDetailed = "l={0}&gs={1}&ge={2}&break=1"; //returns log in hour
            public const string FormatStatMeasurementSummary = "l={0}&gs={1}&ge={2}";

            public const int MaxTTLInSeconds = 86400;
        }






        /// <summary>
        /// Values for the l= query parameter. createStatsEnhancement maps each MeasurementType to
        /// one of them.
        /// </summary>
        public static class StatMeasurementCodes
        {
            public const string TurnSessions = "turn:session";

            public const string TurnDataReceived = "turn:recv";
            public const string TurnDataSent = "turn:sent";

            public const string StunSessions = "stun:session";
        }

        #endregion

        #region c'tor
        /// <summary>
        /// Protected, so no plain instances are made; every public member of the class is static.
        /// </summary>
        protected ATXirsysStatsProvider()
        {

        }
        #endregion

        #region Register Method


        /// <summary>
        /// Uses the message defaults: turn sessions, day resolution and the summary form.
        /// </summary>
        public static HttpRequestMessage CreateRequest(string a_ident, string a_secret, string a_channel, DateTime dtStart, DateTime dtEnd)
        {
            var turnMessage = new ATXirsysStatsMessage()
            {
                Ident = a_ident,
                Secret = a_secret,
                Channel = a_channel,
                MeasurementStart = dtStart,
                MeasurementEnd = dtEnd,
            };


            return CreateRequest(turnMessage, Defaults.Endpoint);
        }




        public static HttpRequestMessage CreateRequest(ATXirsysStatsMessage a_statsMessage)
        {
            return CreateRequest(a_statsMessage, Defaults.Endpoint);
        }


        public static HttpRequestMessage CreateRequest(ATXirsysStatsMessage a_statsMessage, string a_endpoint)
        {
            // {domain}/_stats/{channel}?l={measurement}&gs={period_start}&ge={period_end}

            if (a_statsMessage == null) { return null; }

            // A null message, or an empty ident, secret, channel or endpoint, returns null instead
            // of a request.
            var ident = a_statsMessage.Ident;
            if (string.IsNullOrEmpty(ident)) { return null; }
            var secret = a_statsMessage.Secret;
            if (string.IsNullOrEmpty(secret)) { return null; }
            var channel = a_statsMessage.Channel;
            if (string.IsNullOrEmpty(channel)) { return null; }

            if (string.IsNullOrEmpty(a_endpoint)) { return null; }

            try
            {
                // --------------------
                // Create Parameters:
                // --------------------

                // AuthorizationCode:
                var sendEndpoint = a_endpoint;
                // Basic authentication: ident and secret are joined by a colon, encoded as UTF-8,
                // then Base64-encoded.
                var authText = string.Format("Basic {0}", Base64.Encode(Utf8.Encode($"{ident}:{secret}")));


                // Url:
                string endpoint = (sendEndpoint.EndsWith("/") ? sendEndpoint.Substring(0, sendEndpoint.Length - 1) : sendEndpoint);
                var channname = string.Format("{0}/{1}", endpoint, channel);
                var channurl = string.Format("https://{0}", channname);


                // Enhancement:
                var enhancement = createStatsEnhancement(a_statsMessage);

                // --> Put together:
                var theurl = string.Format("{0}?{1}", channurl, enhancement);

                // -----------------------
                // Create Http-Message:
                // -----------------------
                var turnRequest = new HttpRequestMessage();
                turnRequest.Method = HttpMethod.Get;
                // A malformed URL makes the Uri constructor throw, and the catch below turns that
                // into a null return.
                turnRequest.RequestUri = new Uri(theurl);
                turnRequest.Headers.Add("Authorization", authText);

                return turnRequest;
            }
            catch (Exception)
            {
            }

            return null;
        }



        /// <summary>
        /// Parses a summary response. Every path that gets past the empty check keeps the raw body
        /// as TurnResponse.
        /// </summary>
        public static ATXirsysStatsMessage CreateSummaryResult(string a_jsonResponse)
        {
            if (string.IsNullOrEmpty(a_jsonResponse))
            { return new ATXirsysStatsMessage((string)null, "Err: No response received."); }

            var _strResponse = a_jsonResponse;

            try
            {
                var jsonResponse = JObject.Parse(_strResponse);

                bool bFindData = getTurnQueryResultSafe(jsonResponse);
                // A status other than ok returns the whole body both as the response and as the
                // error text.
                if (!bFindData) { return new ATXirsysStatsMessage(_strResponse, _strResponse); }

                var jobjData = getContainerSafe(jsonResponse);
                if (jobjData == null) { return new ATXirsysStatsMessage(_strResponse, _strResponse); }

                // The JContainer overload reads only the first element of "v". An empty "v" still
                // yields a zero-filled entry, so a successful summary carries one result.
                var statsResult = getMessageStatsSafe(jobjData);

                var history = new ATXirsysStatsMessage(_strResponse);
                if (statsResult != null)
                {
                    history.AddResult(statsResult);
                }

                return history;
            }
            catch { }

            // Reached when the body is not a JSON object, or when the first "v" element is not an
            // object.
            return new ATXirsysStatsMessage((string)null, "Err: Unknown error.");
        }


        /// <summary>
        /// Parses a breakdown in which each property of "v" is named after a period and holds one
        /// stats object.
        /// </summary>
        public static ATXirsysStatsMessage CreateDetailedResult(string a_jsonResponse, ATXirsysStatsMessage a_request)
        {
            if (string.IsNullOrEmpty(a_jsonResponse))
            { return new ATXirsysStatsMessage((string)null, "Err: No response received."); }

            var _strResponse = a_jsonResponse;

            try
            {

                var jsonResponse = JObject.Parse(_strResponse);

                bool bFindData = getTurnQueryResultSafe(jsonResponse);
                if (!bFindData) { return new ATXirsysStatsMessage(_strResponse, _strResponse); }

                var jobjData = getContainerSafe(jsonResponse);
                if (jobjData == null) { return new ATXirsysStatsMessage(_strResponse, _strResponse); }

                int iCount = jobjData.Count;
                // An empty "v" returns a message with the response but leaves TurnResult null.
                if (iCount < 1) { return new ATXirsysStatsMessage(_strResponse); }


                var statsList = new System.Collections.Generic.List<ATXirsysStatsMessage.Stats>();
                // The return value is ignored. The callback always answers true, so every property
                // is visited and bad ones are skipped. Here jvalue is a JObject, so the JObject
                // overload of getMessageStatsSafe is chosen.
                getValuesSafe(jobjData, (name, jvalue) =>
                {
                    if (string.IsNullOrEmpty(name)) { return true; }
                    if (jvalue == null) { return true; }

                    // A name that does not parse as year:month:day[:hour] still produces an entry,
                    // with Period set to MinValue.
                    var periodTime = convertToDateTime(name);

                    var statsResult = getMessageStatsSafe(jvalue);
                    if (statsResult != null)
                    {
                        statsResult.Period = periodTime;
                        statsResult.IsDetailed = true;
                        statsList.Add(statsResult);
                    }

                    return true;
                });


                // Create List and store data:
                ATXirsysStatsMessage history;
                // Copying the request carries its measurement settings into the result for
                // display.
                if (a_request != null)
                {
                    history = new ATXirsysStatsMessage(a_request, _strResponse);
                }
                else
                {
                    history = new ATXirsysStatsMessage(_strResponse);
                }
                // Assigned even when nothing parsed, which leaves an empty, non-null list.
                history.TurnResult = statsList;

                return history;
            }
            catch { }

            return new ATXirsysStatsMessage((string)null, "Err: Unknown error.");
        }


        #endregion


        #region Helper



        /// <summary>
        /// Builds the query string. For turn sessions at day resolution without details it is
        /// l=turn:session&amp;gs={start}&amp;ge={end}. Times are first cut to whole days or whole
        /// hours by resolution. An unknown resolution falls back to days and an unknown measurement
        /// type to turn sessions.
        /// </summary>
        private static string createStatsEnhancement(ATXirsysStatsMessage a_provider)
        {
            if (a_provider == null) { return null; }

            // Enhancement:
            string statTypeString;
            DateTime dtStart;
            DateTime dtEnd;

            switch (a_provider.MeasurementResolution)
            {
                case ATXirsysStats.MeasurementResolution.Day:
                    dtStart = NormalizeToDays(a_provider.MeasurementStart);
                    dtEnd = NormalizeToDays(a_provider.MeasurementEnd);
                    break;
                case ATXirsysStats.MeasurementResolution.Hour:
                    dtStart = NormalizeToHours(a_provider.MeasurementStart);
                    dtEnd = NormalizeToHours(a_provider.MeasurementEnd);
                    break;
                default:
                    dtStart = NormalizeToDays(a_provider.MeasurementStart);
                    dtEnd = NormalizeToDays(a_provider.MeasurementEnd);
                    break;
            }

            var dtStartConverted = formatForStats(dtStart);
            var dtEndConverted = formatForStats(dtEnd);

            switch (a_provider.MeasurementType)
            {
                case ATXirsysStats.MeasurementType.TurnSessions:
                    statTypeString = StatMeasurementCodes.TurnSessions;
                    break;
                case ATXirsysStats.MeasurementType.TurnDataReceived:
                    statTypeString = StatMeasurementCodes.TurnDataReceived;
                    break;
                case ATXirsysStats.MeasurementType.TurnDataSend:
                    statTypeString = StatMeasurementCodes.TurnDataSent;
                    break;
                case ATXirsysStats.MeasurementType.StunSessions:
                    statTypeString = StatMeasurementCodes.StunSessions;
                    break;
                default:
                    statTypeString = StatMeasurementCodes.TurnSessions;
                    break;
            }

            var formatString = Defaults.FormatStatMeasurementSummary;
            // Detailed requests switch to the form ending in break=1.
            if (a_provider.GetStatDetails) { formatString = Defaults.FormatStatMeasurementDetailed; }
            var enhancement = string.Format(formatString, statTypeString, dtStartConverted, dtEndConverted);

            return enhancement;
        }


        /// <summary>
        /// Values at hour 0 are written as year:month:day; other hours as year:month:day:hour:0.
        /// Nothing is zero-padded: month 3 is "3", and hour 14 ends in ":14:0". At Hour resolution,
        /// a start at midnight therefore still uses the short form.
        /// </summary>
        private static string formatForStats(DateTime a_dt)
        {
            var year = a_dt.Year;
            var month = a_dt.Month;
            var day = a_dt.Day;
            var hour = a_dt.Hour;
            if (hour == 0) { return string.Format("{0}:{1}:{2}", year, month, day); }

            return string.Format("{0}:{1}:{2}:{3}:0", year, month, day, hour);
        }



        /// <summary>
        /// Only the first child is used. If it is not an object, the cast throws to the caller's
        /// catch.
        /// </summary>
        private static ATXirsysStatsMessage.Stats getMessageStatsSafe(JContainer jobjData)
        {
            if (jobjData == null) { return null; }

            var iCount = jobjData.Count;
            // An empty container gives a zero-filled Stats, not null.
            if (iCount < 1) { return new ATXirsysStatsMessage.Stats(); }

            var token = jobjData.ElementAt(0);
            if (token == null) { return new ATXirsysStatsMessage.Stats(); }

            var jOneEntry = (JObject)token;
            if (jOneEntry == null) { return new ATXirsysStatsMessage.Stats(); }

            return getMessageStatsSafe(jOneEntry);
        }


        /// <summary>
        /// Fields that are missing or not whole numbers read as 0. So a min of "0" and a max of 80
        /// both convert, while 12.5 becomes 0. Period and IsDetailed keep their defaults for the
        /// caller to set.
        /// </summary>
        private static ATXirsysStatsMessage.Stats getMessageStatsSafe(JObject jobjData)
        {
            if (jobjData == null) { return null; }

            try
            {
                var sSum = getValueSafe(jobjData, "sum");
                var smin = getValueSafe(jobjData, "min");
                var smax = getValueSafe(jobjData, "max");
                var scount = getValueSafe(jobjData, "count");

                int iSum = ToNumberSafe(sSum);
                int iMin = ToNumberSafe(smin);
                int iMax = ToNumberSafe(smax);
                int iCount = ToNumberSafe(scount);

                var stats = new ATXirsysStatsMessage.Stats()
                {
                    Sum = iSum,
                    Min = iMin,
                    Max = iMax,
                    Count = iCount,
                };


                return stats;
            }
            catch { }

            return null;
        }

        #endregion
    }
}
