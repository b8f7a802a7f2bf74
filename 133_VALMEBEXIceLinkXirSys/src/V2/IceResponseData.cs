/*
 * Wraps the single iceServers array found under the "d" key of a V2 reply, and delegates each
 * element to IceServer's array helpers. The V2 Client iterates IceServers from the result of
 * FromJson.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V2
{
    internal class IceResponseData
    {
        public IceServer[] IceServers { get; set; }

        public string ToJson()
        {
            return IceResponseData.ToJson(this);
        }
        public static string ToJson(IceResponseData iceResponseData)
        {
            return JsonSerializer.SerializeObject<IceResponseData>(iceResponseData, delegate(IceResponseData ird, System.Collections.Generic.Dictionary<string, string> jsonObject)
            {
                // A null array is omitted rather than written, so an empty IceResponseData
                // serializes to an object with no keys.
                if (iceResponseData.IceServers != null)
                {
                    jsonObject["iceServers"] = IceServer.ToJsonMultiple(iceResponseData.IceServers);
                }
            });
        }
        public static IceResponseData FromJson(string iceResponseDataJson)
        {
            return JsonSerializer.DeserializeObject<IceResponseData>(iceResponseDataJson, new Function0<IceResponseData>(() =>
            {
                return new IceResponseData { };
            }), delegate(IceResponseData iceResponseData, string name, string valueJson)
            {
                // Only the iceServers name is recognised; any other key is left unread.
                switch (name)
                {
                    case "iceServers": iceResponseData.IceServers = IceServer.FromJsonMultiple(valueJson); break;
                }
            });
        }
    }
}
