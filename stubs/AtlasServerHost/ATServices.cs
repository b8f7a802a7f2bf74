// Stand-in for the well-known users of the XPhone server host (not in the tree): the system user, the
// anonymous user and the group of the auto attendants. The stand-in host has no user directory, so its
// well-known users are ids of its own that no directory user has.
namespace CALBEREL.Atlas
{
    public static class ATServices
    {
        public static readonly ATGuid UserXSSystemGuid = ATGuid.NewGuid();
        public static readonly ATGuid UserXSAnonymGuid = ATGuid.NewGuid();
        public static readonly ATGuid GroupXSAutoAttendantsGuid = ATGuid.NewGuid();
    }
}
