/*
 * Holds one ICE server entry from a V2 reply as three optional strings, and converts it, alone or
 * in arrays, to and from JSON. FromJsonMultiple parses the iceServers array by calling FromJson on
 * each element. The V2 Client then builds a library IceServer from each entry, and passes Username
 * and Credential only when both are non-null.
 */
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V2
{
    internal class IceServer : Dynamic
    {
        public string Username { get; set; }
        public string Url { get; set; }
        public string Credential { get; set; }

        public string ToJson()
        {
            return IceServer.ToJson(this);
        }
        public static string ToJson(IceServer iceServer)
        {
            return JsonSerializer.SerializeObjectFast<IceServer>(iceServer, delegate(IceServer iss, System.Collections.Generic.Dictionary<string, string> jsonObject)
            {
                // Each member is written only when non-null, so an entry with only Url set yields
                // an object with just the "url" key.
                if (iceServer.Username != null)
                {
                    jsonObject["username"] = JsonSerializer.SerializeString(iceServer.Username);
                }

                if (iceServer.Url != null)
                {
                    jsonObject["url"] = JsonSerializer.SerializeString(iceServer.Url);
                }

                if (iceServer.Credential != null)
                {
                    jsonObject["credential"] = JsonSerializer.SerializeString(iceServer.Credential);
                }
            });
        }
        public static string ToJsonMultiple(IceServer[] iceServers)
        {
            // ToJson is passed as the per-element converter, so each array item follows the same
            // null-skipping rules.
            return JsonSerializer.SerializeObjectArray<IceServer>(iceServers, new Function1<IceServer, string>(IceServer.ToJson));
        }
        public static IceServer FromJson(string iceServerJson)
        {
            return JsonSerializer.DeserializeObjectFast<IceServer>(iceServerJson, new Function0<IceServer>(() =>
            {
                return new IceServer { };
            }), delegate(IceServer iceServer, string name, string valueJson)
            {
                switch (name)
                {
                    // Keys other than username, url and credential are ignored, so a missing one
                    // leaves that member null.
                    case "username": iceServer.Username = JsonSerializer.DeserializeString(valueJson); break;
                    case "url": iceServer.Url = JsonSerializer.DeserializeString(valueJson); break;
                    case "credential": iceServer.Credential = JsonSerializer.DeserializeString(valueJson); break;
                }
            });
        }
        public static IceServer[] FromJsonMultiple(string iceServersJson)
        {
            // The null-conditional call returns null instead of throwing when the deserializer
            // yields no collection; otherwise the result is converted to an array.
            return JsonSerializer.DeserializeObjectArray<IceServer>(iceServersJson, new Function1<string, IceServer>(IceServer.FromJson))?.ToArray();
        }
    }
}
