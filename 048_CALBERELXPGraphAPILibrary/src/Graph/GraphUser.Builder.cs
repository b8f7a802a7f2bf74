using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    /// <summary>
    /// Microsoft Graph related user.
    /// </summary>
    public partial class GraphUser
    {
        #region // Builder

        /// <summary>
        /// Static builder for users. May return null if input is invalid or empty.
        /// </summary>
        public static GraphUser Create(CALBEREL.Atlas.ATGuid userGuid, string account, string email, string a_subscriptionId)
        {
            // An empty guid yields null rather than a user, so callers must check the result.
            if (CALBEREL.Atlas.ATGuid.EmptyGuid() == userGuid)
                return null;

            bool isMeAccount = false;
            // The me flag comes only from the account text; the email is stored either way.
            if (GraphResourceDefines.IsMeAccount(account))
                isMeAccount = true;

            return new GraphUser(userGuid, isMeAccount)
            {
                Mail = email,
                SubscriptionId = a_subscriptionId,
            };
        }

        /// <summary>
        /// Static builder for users. May return null if input is invalid or empty.
        /// </summary>
        public static GraphUser Create(CALBEREL.Atlas.ATGuid userGuid, string account, string email)
        {
            return Create(userGuid, account, email, a_subscriptionId: null);
        }

        /// <summary>
        /// Static builder for users. May return null if input is invalid or empty.
        /// </summary>
        public static GraphUser Create( (CALBEREL.Atlas.ATGuid userGuid, string account, string email)? a_account)
        {
            // For a nullable tuple, the null check and the HasValue check test the same condition.
            if (a_account == null)
                return null;

            if (!a_account.HasValue)
                return null;

            (CALBEREL.Atlas.ATGuid userGuid, string account, string email) p_setup = a_account.Value; 

            return Create(p_setup.userGuid, p_setup.account, p_setup.email, a_subscriptionId: null);
        }

        /// <summary>
        /// Static builder for users. May return null if input is invalid or empty.
        /// </summary>
        public static GraphUser Create( (CALBEREL.Atlas.ATGuid userGuid, string account, string email, Microsoft.Graph.Subscription subscription)? a_account)
        {
            if (a_account == null)
                return null;

            if (!a_account.HasValue)
                return null;

            (CALBEREL.Atlas.ATGuid userGuid, string account, string email, Microsoft.Graph.Subscription subscription) p_setup = a_account.Value;

            string subscriptionId = null;
            // A missing subscription leaves the id null instead of failing.
            if (p_setup.subscription != null)
                subscriptionId = p_setup.subscription.Id;

            return Create(p_setup.userGuid, p_setup.account, p_setup.email, subscriptionId);
        }

        /// <summary>
        /// Static builder for users. May return null if input is invalid or empty.
        /// </summary>
        public static GraphUser Create(GraphMailbox a_mbox)
        {
            if (a_mbox == null)
                return null;
            // Builds the user directly, so unlike the other builders an empty guid is not rejected
            // here; Profiles are not copied.
            return new GraphUser(a_mbox.IsMeUser)
            {
                UserGuid = a_mbox.UserGuid,
                Mail = a_mbox.Mail,
                GroupWareSyncDays = a_mbox.GroupWareSyncDays,
                SubscriptionId = a_mbox.GetSubscriptionId(),
            };
        }

        #endregion // Builder
        #region // Text Information

        /// <summary>
        /// To text decription.
        /// </summary>
        public string ToShortString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UserGuid: ");
            sb.Append(this.UserGuid);

            sb.Append(" (Mail: ");
            sb.Append(this.Mail);
            sb.Append(" IsMeUser: ");
            sb.Append(this.IsMeUser);
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Clone data
        /// </summary>
        private static string[] createClone(string[] a_source)
        {
            if (a_source == null)
                return null;

            List<string> p_target = new List<string>();
            // An empty source gives a new empty array, a non-empty one a shallow array copy.
            int p_count = a_source.Count();

            if (p_count < 1)
                return p_target.ToArray();

            Object p_obj = a_source.Clone();
            return p_obj as string[];
        }

        #endregion // Text Information
    }
}
