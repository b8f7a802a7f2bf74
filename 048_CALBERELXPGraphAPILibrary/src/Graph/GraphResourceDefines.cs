/*
 * Holds shared constants for Graph change-notification subscriptions and a case-insensitive test
 * for the "Me" account name.
 */
using CALBEREL.Atlas;
using Microsoft.Graph;
using System;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public class GraphResourceDefines
    {
        public const string MeAccount                    = "Me";

        /// <summary>
        /// Created once when the class is first initialized, so the value stays the same for the
        /// rest of the process.
        /// </summary>
        public static readonly ATGuid SubscriptionIdentifier = ATGuid.NewGuid();

		/// <summary>
		/// Marked volatile so that a URL set on one thread is seen by readers on other threads.
		/// </summary>
		public static volatile string NotificationUrl = "";

		public const string SubscriptionChangeType   = "created,updated,deleted";
		/// <summary>
		/// The {0} placeholder is filled by string.Format with a user identifier.
		/// </summary>
		public const string SubscriptionResource     = "/users/{0}/events";
		public const string SubscriptionResourceMe   = "/me/mailfolders('inbox')/messages";

		public const int SubscriptionDuration        = 4230;

		public static readonly TimeSpan SubscriptionUpdateIntervall = new TimeSpan( 1, 0, 0, 0 );
        
		public static bool IsMeAccount( string a_mail )
        {
			if ( string.IsNullOrEmpty( a_mail ))
            {
				return false;
            }

			if ( 0 == string.Compare( a_mail, MeAccount, true ))
            {
				return true;
            }

			return false;
		}
    }
}
