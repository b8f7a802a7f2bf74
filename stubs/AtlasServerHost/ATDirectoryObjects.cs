// Stand-in for the server host's directory and rights objects (server SDK, not in the tree): the telephony
// configuration manager (064) names them in its signatures only; the client never reaches them.
namespace CALBEREL.Atlas.Directory
{
    /// <summary>A configuration object (container) of the server's directory.</summary>
    public interface IATDirectoryConfigObject
    {
    }
}

namespace CALBEREL.Atlas.Security
{
    /// <summary>The rights flags of a secured server object.</summary>
    public class ATSecuredObjectImpl
    {
    }
}
