using CALBEREL.Atlas.Telephony.Authentication;

namespace CALBEREL.Atlas.Telephony.Authentication
{
    /// <summary>
    /// Helpers for authentication states.
    /// </summary>
    public static class ATTExtensionMethods
    {
        /// <summary>
        /// Tells if this status active (both - Active and concurrentActive)
        /// </summary>
        /// <param name="a_status"></param>
        /// <returns></returns>
        public static bool IsActive(ATTAuthenticationStatus a_status)
        {
            return IsActiveUnauthenticated(a_status) || IsActiveAuthenticated(a_status);
        }

        /// <summary>
        /// Tells if this status is active unauthenticated
        /// </summary>
        /// <param name="a_status"></param>
        /// <returns></returns>
        public static bool IsActiveUnauthenticated(this ATTAuthenticationStatus a_status)
        {
            return a_status == ATTAuthenticationStatus.Unauthenticated || a_status == ATTAuthenticationStatus.Locked;
        }

        /// <summary>
        /// Tells if this status is active authenticated
        /// </summary>
        /// <param name="a_status"></param>
        /// <returns></returns>
        public static bool IsActiveAuthenticated(this ATTAuthenticationStatus a_status)
        {
            return a_status == ATTAuthenticationStatus.Authenticated;
        }

        /// <summary>
        /// Tells if this status is inactive
        /// </summary>
        /// <param name="a_status"></param>
        /// <returns></returns>
        public static bool IsInactive(this ATTAuthenticationStatus a_status)
        {
            return a_status == ATTAuthenticationStatus.Unused || a_status == ATTAuthenticationStatus.Skipped;
        }
    }
}
