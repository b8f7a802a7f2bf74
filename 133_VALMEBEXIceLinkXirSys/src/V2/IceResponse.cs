/*
 * Maps the JSON envelope of a V2 ICE server reply to and from an object whose members are all
 * optional. The V2 Client passes the raw response text to FromJson, rejects when the result is
 * null or Status is not 200, and otherwise reads Data. The wire format uses single-letter keys,
 * and the nested object under "d" is handed to IceResponseData.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V2
{
    internal class IceResponse
    {
        public string Path { get; set; }
        /// <summary>
        /// Nullable, so a reply without an "s" key leaves it null, which the Client's != 200 test
        /// also treats as failure.
        /// </summary>
        public int? Status { get; set; }
        public string Error { get; set; }
        public IceResponseData Data { get; set; }

        public string ToJson()
        {
            return IceResponse.ToJson(this);
        }
        public static string ToJson(IceResponse iceResponse)
        {
            // Null members are left out, so a response with only Status 200 serializes to an
            // object holding just the "s" key.
            return JsonSerializer.SerializeObject<IceResponse>(iceResponse, delegate(IceResponse ir, System.Collections.Generic.Dictionary<string, string> jsonObject)
            {
                if (iceResponse.Path != null)
                {
                    jsonObject["p"] = JsonSerializer.SerializeString(iceResponse.Path);
                }

                if (iceResponse.Status != null)
                {
                    jsonObject["s"] = JsonSerializer.SerializeInteger(iceResponse.Status);
                }

                if (iceResponse.Error != null)
                {
                    jsonObject["e"] = JsonSerializer.SerializeString(iceResponse.Error);
                }

                if (iceResponse.Data != null)
                {
                    jsonObject["d"] = IceResponseData.ToJson(iceResponse.Data);
                }
            });
        }
        public static IceResponse FromJson(string iceResponseJson)
        {
            return JsonSerializer.DeserializeObject<IceResponse>(iceResponseJson, new Function0<IceResponse>(() =>
            {
                return new IceResponse { };
            }), delegate(IceResponse iceResponse, string name, string valueJson)
            {
                // Names other than p, s, e and d match no case and leave the object unchanged.
                switch (name)
                {
                    case "p": iceResponse.Path = JsonSerializer.DeserializeString(valueJson); break;
                    case "s": iceResponse.Status = JsonSerializer.DeserializeInteger(valueJson); break;
                    case "e": iceResponse.Error = JsonSerializer.DeserializeString(valueJson); break;
                    case "d": iceResponse.Data = IceResponseData.FromJson(valueJson); break;
                }
            });
        }
    }
}
