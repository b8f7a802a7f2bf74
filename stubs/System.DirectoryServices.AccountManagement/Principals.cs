// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (not in Mono): only the principal
// types that the VDir identities hold as fields. There is no principal store behind it, so nothing creates them.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.DirectoryServices.AccountManagement
{
    public abstract class Principal
    {
    }

    public class AuthenticablePrincipal : Principal
    {
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
    }
}
