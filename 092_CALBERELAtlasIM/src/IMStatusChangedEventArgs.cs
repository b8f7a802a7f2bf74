using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Arguments of the event that a presence state changed.
    /// </summary>
    public class IMStatusChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_user">User</param>
        /// <param name="a_userState">UserState</param>
        /// <param name="a_registrations">Registrations</param>
        public IMStatusChangedEventArgs(ATUri a_user, IMState a_userState, IReadOnlyList<IMRegistration> a_registrations)
        {
            // Values are stored as given, with no null checks.
            User = a_user;
            UserState = a_userState;
            Registrations = a_registrations;
        }

        /// <summary>
        /// URI of user whose status changed.
        /// </summary>
        public ATUri User { get; private set; }

        /// <summary>
        /// User state (precence).
        /// </summary>
        public IMState UserState { get; private set; }

        /// <summary>
        /// User endpoint infomation.
        /// </summary>
        public IReadOnlyList<IMRegistration> Registrations { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.AppendFormat("IMStatusChanged: {0} - {1}", User, UserState);
            // The first line carries user and state with no leading newline; each registration
            // then starts its own line. A null Registrations list throws here.
            foreach (IMRegistration i in Registrations)
            {
                ret.AppendLine();
                ret.AppendFormat("Registration: {0}", i);
            }

            return ret.ToString();
        }
    }
}
