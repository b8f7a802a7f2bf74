/*
 * Defines the JSON envelope exchanged with the client: a command name, a message kind and state
 * written as enum names, and a free-form data payload. TryParse reads a string and keeps only
 * messages whose command is not blank, and TrySerialize applies the same check before writing.
 * After parsing, Data holds the payload as a Json.NET token, and TryParseData turns an object
 * payload into one of the nested payload classes under Commands. Exceptions from Json.NET are
 * caught in each Try method and reported as false.
 */
using Newtonsoft.Json;
using System;

namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// Generic message that is used for data transfer via Javascript interop.
    /// </summary>
    public sealed class ClientMessage
    {
        /// <summary>
        /// Generic command indicator for any requests sent to the client.
        /// </summary>
        [JsonProperty("command")]
        public string Command { get; set; }

        /// <summary>
        /// Specifies the kind of message that is exchanged with the client.
        /// </summary>
        [JsonProperty("type"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CommandType Type { get; set; }

        /// <summary>
        /// The current state of the command request sent to the client.
        /// </summary>
        [JsonProperty("state"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CommandState State { get; set; }

        /// <summary>
        /// Parameters for <see cref="Command"/>.
        /// Is unparsed JSON when deserializing.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }

        /// <summary>
        /// Null, malformed or empty input, or a command that is blank, all yield false with
        /// a_message set to null; for example {"command":"  "} parses but fails IsValid.
        /// </summary>
        public static bool TryParse(string a_serialized, out ClientMessage a_message)
        {
            a_message = null;
            try
            {
                a_message = JsonConvert.DeserializeObject<ClientMessage>(a_serialized);
                // The null-conditional comparison handles two cases at once: a null result (as
                // from an empty string or the JSON literal null) and a message with a blank
                // command.
                if (a_message?.IsValid != true)
                    a_message = null;
                else
                    return true;
            }
            catch { }
            // Reached either after an exception or after an invalid message was discarded, so
            // a_message is null here.
            return false;
        }

        /// <summary>
        /// On failure a_serialized is string.Empty, not null; callers that test for null will treat
        /// a failed result as a real string.
        /// </summary>
        public bool TrySerialize(out string a_serialized)
        {
            a_serialized = string.Empty;
            if (!IsValid)
                return false;

            try
            {
                // IsValid is marked JsonIgnore, so the output holds only command, type, state and
                // data, with type and state written as names such as "Request" or "Pending".
                a_serialized = JsonConvert.SerializeObject(this);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Tries to convert <see cref="Data"/> into an object of the given type.
        /// </summary>
        public bool TryParseData<T>(out T a_data) where T : class
        {
            // For a class T, default is null, so any path that does not convert leaves the result
            // false.
            a_data = default;
            try
            {
                // Only an object payload converts: a JSON array, a primitive, a missing data
                // field, or a non-JObject value assigned in code all leave a_data null.
                if (Data is Newtonsoft.Json.Linq.JObject jData)
                {
                    a_data = jData.ToObject<T>();
                }
            }
            catch { }
            // True only when ToObject produced a non-null value; conversion errors are swallowed
            // above.
            return a_data != null;
        }

        /// <summary>
        /// Verify that this message is valid.
        /// </summary>
        [JsonIgnore]
        public bool IsValid => !string.IsNullOrWhiteSpace(Command);


        #region Commands

        /// <summary>
        /// Define the commands that are sent to the client.
        /// </summary>
        public static class Commands
        {
            /// <summary>
            /// Each payload class exposes a Command constant built with nameof, so its value equals
            /// the class name, for example "PartnerNumberSearch"; renaming a class changes the
            /// command text.
            /// </summary>
            public class PartnerNumberSearch
            {
                public const string Command = nameof(PartnerNumberSearch);

                [JsonProperty("found")]
                public bool Found { get; set; }

                [JsonProperty("displayName")]
                public string DisplayName { get; set; }
            }

            public class ClientSystemInfo
            {
                public const string Command = nameof(ClientSystemInfo);
                /// <summary>
                /// Json.NET calls this constructor before setting properties, so a ClientSystemInfo
                /// parsed from JSON keeps the local machine's values for any field the JSON omits.
                /// </summary>
                public ClientSystemInfo()
                {
                    ComputerName = Environment.MachineName;
                    ConsoleIdentification = Atlas.ATSystemInfo.GetConsoleIdentification();
                    IsTerminalServerSession = Atlas.ATSystemInfo.IsTerminalServerSession;
                    IsRemoteApp = Atlas.ATSystemInfo.IsRemoteApp;
                    ClientVersion = Atlas.ATAssemblyInfo.InformationalVersion;
                    FileVersion = Atlas.ATAssemblyInfo.FileVersion;
                }

                [JsonProperty("computerName")]
                public string ComputerName { get; set; }

                [JsonProperty("consoleIdentification")]
                public string ConsoleIdentification { get; set; }

                [JsonProperty("isTerminalServerSession")]
                public bool IsTerminalServerSession { get; set; }

                [JsonProperty("isRemoteApp")]
                public bool IsRemoteApp { get; set; }

                [JsonProperty("clientVersion")]
                public string ClientVersion { get; set; }

                [JsonProperty("fileVersion")]
                public string FileVersion { get; set; }
            }

            /// <summary>
            /// Several JSON keys are shorter than the property names, for example RoundTripTimeAvg
            /// maps to "rttAvg" and PacketLossRateRXAvg maps to "plRxAvg".
            /// </summary>
            public class SoftphoneCallAudioInfo
            {
                public const string Command = nameof(SoftphoneCallAudioInfo);

                [JsonProperty("codec")]
                public string Codec { get; set; }

                [JsonProperty("mosAvg")]
                public double MOSAvg { get; set; }

                [JsonProperty("mosMin")]
                public double MOSMin { get; set; }

                [JsonProperty("mosExcellent")]
                public double MOSExcellent { get; set; }

                [JsonProperty("mosGood")]
                public double MOSGood { get; set; }

                [JsonProperty("mosFair")]
                public double MOSFair { get; set; }

                [JsonProperty("mosPoor")]
                public double MOSPoor { get; set; }

                [JsonProperty("mosBad")]
                public double MOSBad { get; set; }

                [JsonProperty("jitterAvg")]
                public int JitterAvg { get; set; }

                [JsonProperty("jitterMax")]
                public int JitterMax { get; set; }

                [JsonProperty("rttAvg")]
                public int RoundTripTimeAvg { get; set; }

                [JsonProperty("rttMax")]
                public int RoundTripTimeMax { get; set; }

                [JsonProperty("plRxAvg")]
                public double PacketLossRateRXAvg { get; set; }

                [JsonProperty("plRxMax")]
                public double PacketLossRateRXMax { get; set; }

                [JsonProperty("sampleCount")]
                public int SampleCount { get; set; }
            }

            public class SoftphoneAudioDeviceInfo
            {
                public const string Command = nameof(SoftphoneAudioDeviceInfo);

                [JsonProperty("deviceTrace")]
                public string DeviceTrace { get; set; }

                [JsonProperty("hidCommandTrace")]
                public string HIDCommandTrace { get; set; }
            }

            /// <summary>
            /// Carries only a command name and has no payload properties.
            /// </summary>
            public class CallInfo
            {
                public const string Command = nameof(CallInfo);
            }
        }

        #endregion

        /// <summary>
        /// The state of a command request.
        /// </summary>
        public enum CommandState
        {
            /// <summary>
            /// New is 0, so a message whose JSON has no "state" field, or one built in code without
            /// setting State, starts as New.
            /// </summary>
            New = 0,
            Success = 1,
            Failed = 2,
            Pending = 3,
        }

        /// <summary>
        /// The kind of a message.
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// Event is 0, so a message without a "type" field is treated as an Event.
            /// </summary>
            Event = 0,
            Request = 1,
            AsyncRequest = 2,
            Response = 3,
        }
    }
}
