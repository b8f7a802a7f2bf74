/*
 * Parses the outer V3 reply into a status string and the still-unparsed JSON of its value. The V3
 * Client decides from Status how to read ValueJson: as TurnResponseData when Status equals
 * TurnResponseStatus.OK, and otherwise as a string that goes into the error message.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V3
{
    internal class TurnResponse
    {
        /// <summary>
        /// Kept as raw JSON text because its shape depends on Status: an object on success, and a
        /// string the Client decodes on error.
        /// </summary>
        public string ValueJson { get; set; }
        public string Status { get; set; }

        public string ToJson()
        {
            return TurnResponse.ToJson(this);
        }
        public static string ToJson(TurnResponse turnResponse)
        {
            return JsonSerializer.SerializeObject<TurnResponse>(turnResponse, delegate(TurnResponse gisr, System.Collections.Generic.Dictionary<string, string> jsonObject)
            {
                if (turnResponse.ValueJson != null)
                {
                    jsonObject["v"] = JsonSerializer.SerializeRaw(turnResponse.ValueJson);
                }

                if (turnResponse.Status != null)
                {
                    jsonObject["s"] = JsonSerializer.SerializeString(turnResponse.Status);
                }
            });
        }
        public static TurnResponse FromJson(string turnResponseJson)
        {
            return JsonSerializer.DeserializeObject<TurnResponse>(turnResponseJson, new Function0<TurnResponse>(() =>
            {
                return new TurnResponse { };
            }), delegate(TurnResponse turnResponse, string name, string valueJson)
            {
                switch (name)
                {
                    // DeserializeRaw keeps the "v" value as text, so nested parsing is left to the
                    // Client.
                    case "v": turnResponse.ValueJson = JsonSerializer.DeserializeRaw(valueJson); break;
                    case "s": turnResponse.Status = JsonSerializer.DeserializeString(valueJson); break;
                }
            });
        }
    }
}
