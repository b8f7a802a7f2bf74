using System.Runtime.Remoting.Messaging;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// The authentication of the current call, kept in the logical call context so that it flows with the
    /// call. Work that runs on a reused pool thread deletes it first, so that it does not run on behalf of
    /// the caller of an earlier piece of work.
    /// </summary>
    public static class AuthenticationCallContext
    {
        private const string SlotName = "CALBEREL.Atlas.Security.AuthenticationCallContext";

        public static void DeleteContext()
        {
            CallContext.FreeNamedDataSlot(SlotName);
        }
    }
}
