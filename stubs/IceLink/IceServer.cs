// Stand-in for the IceLink core library (media engine, not served): a STUN/TURN server entry.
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
    }
}
