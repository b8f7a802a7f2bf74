/*
 * Reads the iceServers array out of the value JSON of a successful V3 reply, and delegates its
 * elements to the V3 IceServer. When FromJson returns null, the V3 Client rejects with an
 * invalid-value error that quotes the raw value.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V3
{
    internal class TurnResponseData
    {
        public IceServer[] IceServers { get; set; }

        public string ToJson()
        {
            return TurnResponseData.ToJson(this);
        }
        public static string ToJson(TurnResponseData turnResponseData)
        {
            return JsonSerializer.SerializeObject<TurnResponseData>(turnResponseData, delegate(TurnResponseData ird, System.Collections.Generic.Dictionary<string, string> jsonObject)
            {
                // A null IceServers array is skipped, which leaves an empty object.
                if (turnResponseData.IceServers != null)
                {
                    jsonObject["iceServers"] = IceServer.ToJsonMultiple(turnResponseData.IceServers);
                }
            });
        }
        public static TurnResponseData FromJson(string turnResponseDataJson)
        {
            return JsonSerializer.DeserializeObject<TurnResponseData>(turnResponseDataJson, new Function0<TurnResponseData>(() =>
            {
                return new TurnResponseData { };
            }), delegate(TurnResponseData turnResponseData, string name, string valueJson)
            {
                switch (name)
                {
                    // Any key besides iceServers is ignored, so IceServers stays null when the
                    // value lacks it.
                    case "iceServers": turnResponseData.IceServers = IceServer.FromJsonMultiple(valueJson); break;
                }
            });
        }
    }
}
