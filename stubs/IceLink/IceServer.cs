// Stand-in for the IceLink core library (media engine, not served): a STUN/TURN server entry.
using System;

namespace VALMEBEX.IceLink
{
    public class IceServer
    {
        public IceServer(string url)
            : this(url, null, null)
        {
        }

        public IceServer(string url, string username, string password)
        {
            Url = url;
            Username = username;
            Password = password;
        }

        public string Url { get; private set; }

        public string Username { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// A TURN relay (turn: or turns:); else a STUN server.
        /// </summary>
        public bool IsTurn
        {
            get { return Url != null && Url.StartsWith("turn", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Reached over TLS (stuns: or turns:).
        /// </summary>
        public bool IsSecure
        {
            get { return Url != null && (Url.StartsWith("stuns:", StringComparison.OrdinalIgnoreCase) || Url.StartsWith("turns:", StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// TCP when the URL asks for ?transport=tcp or is secure; else UDP.
        /// </summary>
        public bool IsTcp
        {
            get { return IsSecure || (Url != null && Url.IndexOf("transport=tcp", StringComparison.OrdinalIgnoreCase) >= 0); }
        }

        public bool IsUdp
        {
            get { return !IsTcp; }
        }
    }
}
