/*
 * Models one user's Graph mailbox: a user GUID, whether the user is the signed-in "me" account, a
 * mail address, sync days, profile names, an optional change-notification Subscription and
 * optional delta-query state. The factory methods build instances, and the subscription methods
 * answer whether the Subscription is present, matches an id or is close enough to expiry to need
 * renewing. Clone, the tuple and Deconstruct accessors, and the XML round trip copy values out of
 * an instance. ToXml and FromXml carry only the GUID, mail, me-flag and sync days, so
 * Subscription, profiles and delta state do not survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Xml;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Delta;
using Microsoft.Graph;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public class GraphMailbox : GraphHelperFunctions
	{
		/// <summary>
		/// Used as the initial value of m_syncDays and restored by ClearUserData.
		/// </summary>
		public const int DefaultSyncDays = 30;

		/// <summary>
		/// Bounds for the lead time passed to NeedsSubscriptionUpdateWithin; values outside 2..10
		/// are clamped to the nearer bound.
		/// </summary>
		public const int MinimumNeedsSubscriptionUpdateWithinMinutes = 2;
		public const int MaximumNeedsSubscriptionUpdateWithinMinutes = 10;
		public const int DefaultNeedsSubscriptionUpdateWithinMinutes = 5;

		/// <summary>
		/// Bounds for the safety offset subtracted from the subscription expiry; an offset of 0
		/// leaves the expiry unchanged.
		/// </summary>
		public const int MinimumOffsetForSubscriptionExpirationInMinutes = 0;
		public const int MaximumOffsetForSubscriptionExpirationInMinutes = 2;
		public const int DefaultOffsetForSubscriptionExpirationInMinutes = 1;

		/// <summary>
		/// Set only in constructors; it decides whether Mail and Account fall back to MeAccount.
		/// </summary>
		protected readonly bool				m_isMeUser = false;
		protected readonly object			m_lock = new object();
		protected readonly ATGuid			m_userGuid;

		private string						m_mail = null;
		private	int							m_syncDays = DefaultSyncDays;
		private	List<string>				m_profiles = null;


		#region C'Tors
		public GraphMailbox( ATGuid a_userGuid, bool a_isMeUser = false )
		{
			m_isMeUser = a_isMeUser;
			m_userGuid = a_userGuid;
		}

        /// <summary>
        /// Decides the me-flag from the account name with a case-insensitive comparison against
        /// MeAccount, so "me" and "ME" both count.
        /// </summary>
        public GraphMailbox( ATGuid userGuid, 
                             string account, 
                             string email,
							 Subscription subs = null)
        {
			m_isMeUser = false;
			if ( 0 == string.Compare( account, GraphMailbox.MeAccount, true ))
			{
				m_isMeUser = true;
			}
			m_userGuid = userGuid;
			m_mail = email;

			Subscription = subs;
		}
		#endregion

		#region Creators
		/// <summary>
		/// Returns null when the user GUID is the empty ATGuid, so callers never get a mailbox that
		/// fails IsUserValid.
		/// </summary>
		public static GraphMailbox Create( ATGuid userGuid, 
                                           string account, 
                                           string email,
										   Subscription subs )
		{
			GraphMailbox mailbox = new GraphMailbox( userGuid, account, email, subs );
			if ( !mailbox.IsUserValid() )
			{
				return null;
			}

			return mailbox;
		}

        public static GraphMailbox Create( ATGuid userGuid,
										   string account,
										   string email )
        {
			return Create( userGuid, account, email, null );
		}

        /// <summary>
        /// Unlike the other Create overloads, this one does not check IsUserValid, so a mailbox
        /// with an empty GUID can be returned.
        /// </summary>
        public static GraphMailbox Create( ( ATGuid userGuid,
                                             string account,
                                             string email ) ? a_userData )
		{
			if ( null == a_userData )
			{
				Log.GraphAPI.INFO( "Invalid argument(a_userData==null)."  );
				return null;
			}

			if ( a_userData.HasValue == false )
			{
				Log.GraphAPI.INFO( "Invalid argument(a_userData has no value)."  );
				return null;
			}

			( ATGuid userGuid, string account, string email ) = a_userData.Value;

			bool meUser = false;
			if ( 0 == string.Compare( account, GraphMailbox.MeAccount, true ))
			{
				meUser = true;
			}

			return new GraphMailbox( userGuid, meUser ) { Mail = email };
		}
		#endregion


		#region Delta Query State Management
		public GraphDeltaState DeltaState { get;  set; } = null;

		/// <summary>
		/// Creates DeltaState lazily on first use, so callers need not check for null before
		/// storing query state.
		/// </summary>
		public void SetDeltaQueryState( GraphDeltaQueryState a_state )
        {
			if ( null == DeltaState )
			{
				DeltaState = new GraphDeltaState();
			}

			DeltaState.SetQueryState( a_state );
        }

		/// <summary>
		/// With no delta state yet, a sync is reported as due, so a fresh mailbox syncs at once.
		/// </summary>
		public bool IsNextDeltaSyncDue( DateTime dtCompUtc )
        {
			GraphDeltaState state = this.DeltaState;
			if ( null == state )
            {
				return true;
            }

			return state.IsNextSyncDue( dtCompUtc );
        }
        #endregion

        #region Subscription Management

        public Subscription			Subscription { get; set;  } = null;

		/// <summary>
		/// Hands the Subscription to the caller and clears it here in one step; later
		/// HasOffice365Subscription and IsLoggedOn return false.
		/// </summary>
		public Subscription ReleaseSubscription()
        {
			Subscription oldSubs = Subscription;
			Subscription = null;
			return oldSubs;
        }

		public string GetSubscriptionId()
		{
			Subscription subs = Subscription;
			if ( null == subs )
				return null;

			return subs.Id;
		}
		#endregion


		#region Mailbox Methods
		public string	SubscriptionId
		{
			get
			{
				return GetSubscriptionId();				
			}
		}

		/// <summary>
		/// Empty input or no stored id gives false; otherwise the ids must match exactly, using a
		/// case-sensitive, culture-sensitive string.Compare.
		/// </summary>
		public bool HasSubscriptionId( string a_subscriptionId )
		{
			if ( string.IsNullOrEmpty( a_subscriptionId ))
				return false;

			string id = GetSubscriptionId();
			if ( string.IsNullOrEmpty( id ))
				return false;

			if ( 0 == string.Compare( a_subscriptionId, id ))
			{
				return true;
			}
			
			return false;
		}
		
		public bool IsSubscriptionIdValid()
		{
			string id = GetSubscriptionId();
			if ( string.IsNullOrEmpty( id ))
				return false;
			
			return true;
		}
		



		/// <summary>
		/// The stored Subscription is cleared before the delete callback runs, so the mailbox drops
		/// it even if the callback returns false or throws. The result is true when there was
		/// nothing to delete or no callback was given, the callback's result otherwise, and false
		/// if an exception was caught and logged.
		/// </summary>
		public bool ReleaseSubscription( Func<Subscription,bool> a_fnDeleteSubscription, IATLog a_log = null )
		{
			return releaseSubscription( a_fnDeleteSubscription, a_log );
		}

		public bool HasOffice365Subscription()
		{
			return Subscription!=null;
		}

		/// <summary>
		/// Returns true when renewal is due: no Subscription, no expiry, or now plus the lead time
		/// passes the expiry minus the offset. An offset outside 2..10 falls back to the default of
		/// 1. Example: lead 5, offset 1, expiry 12:00 gives an effective expiry of 11:59; at 11:55,
		/// 11:55+5 = 12:00 &gt; 11:59, so true. At 11:50 it is 11:55, so false. An exception is
		/// logged and gives false.
		/// </summary>
		public bool NeedsSubscriptionUpdateWithin( int a_needsUpdateWithinInMinutes, int a_offsetForSubscriptionExpiration )
		{
			int minimumNeedsUpdateInMinutes    = a_needsUpdateWithinInMinutes;
			if ( minimumNeedsUpdateInMinutes < MinimumNeedsSubscriptionUpdateWithinMinutes )
			{
				minimumNeedsUpdateInMinutes = MinimumNeedsSubscriptionUpdateWithinMinutes;
			}

			if ( minimumNeedsUpdateInMinutes >  MaximumNeedsSubscriptionUpdateWithinMinutes )
			{
				minimumNeedsUpdateInMinutes = MaximumNeedsSubscriptionUpdateWithinMinutes;
			}

			int offsetForSubscriptionExpirationInMinutes = a_offsetForSubscriptionExpiration;
			if ( offsetForSubscriptionExpirationInMinutes < MinimumNeedsSubscriptionUpdateWithinMinutes )
			{
				offsetForSubscriptionExpirationInMinutes =  DefaultOffsetForSubscriptionExpirationInMinutes;
			}

			if ( offsetForSubscriptionExpirationInMinutes > MaximumNeedsSubscriptionUpdateWithinMinutes )
			{
				offsetForSubscriptionExpirationInMinutes =  DefaultOffsetForSubscriptionExpirationInMinutes;
			}

			Subscription subscription = Subscription;
			if ( null == subscription )
			{
				return true;
			}

			try
			{
				DateTimeOffset? subscriptionExpiration = subscription.ExpirationDateTime;
				if ( subscriptionExpiration.HasValue == false )
				{
					return true;
				}

				DateTimeOffset exp = subscriptionExpiration.Value;
				DateTimeOffset expirationTime = exp;

				if ( offsetForSubscriptionExpirationInMinutes > MinimumOffsetForSubscriptionExpirationInMinutes )
				{
					expirationTime = exp.AddMinutes( -offsetForSubscriptionExpirationInMinutes );
				}

				DateTime utcNow = DateTime.UtcNow;
				if ( utcNow.AddMinutes( minimumNeedsUpdateInMinutes ) > expirationTime )
				{
					return true;
				}

				return false;
			}
			catch ( Exception ex )
			{
				Log.GraphAPI.ERROR( ex );
			}

			return false;
		}
		
		/// <summary>
		/// TotalMinutes is cast to int, so fractions are dropped: 90 seconds becomes 1 minute,
		/// which is then clamped up to 2.
		/// </summary>
		public bool NeedsSubscriptionUpdateWithin( TimeSpan a_tsNeedsUpdateWithinInMinutes )
		{
			return NeedsSubscriptionUpdateWithin( (int)a_tsNeedsUpdateWithinInMinutes.TotalMinutes, DefaultOffsetForSubscriptionExpirationInMinutes );
		}

		/// <summary>
		/// Being logged on means only that a Subscription object is held, not that it is unexpired.
		/// </summary>
		public bool IsLoggedOn()
		{
			return HasOffice365Subscription();
		}

		public bool IsMeUser
		{
			get
			{
				return m_isMeUser;
			}
		}

		public bool HasUserGuid( ATGuid a_userGuid )
        {
			if ( m_userGuid == a_userGuid  )
            {
				return true;
            }

			return false;
        }

		/// <summary>
		/// Only the user GUID is checked; IsMailboxValid also requires a non-blank Mail.
		/// </summary>
		public bool IsUserValid()
		{
			if ( ATGuid.EmptyGuid() == m_userGuid )
			{
				return false;
			}

			return true;
		}

		public bool IsMailboxValid()
		{
			if ( ATGuid.EmptyGuid() == m_userGuid )
			{
				return false;
			}

			if ( string.IsNullOrWhiteSpace( Mail ))
			{
				return false;
			}

			return true;
		}

		public ATGuid UserGuid
		{
			get
			{
				return m_userGuid;
			}
		}

		/// <summary>
		/// A blank stored address yields MeAccount for the me user and null otherwise; the setter
		/// stores the value as given, including blanks.
		/// </summary>
		public string Mail
		{
			get
			{
				string mail = m_mail;
				if ( !string.IsNullOrWhiteSpace( mail ))
				{
					return mail;
				}

				if ( m_isMeUser )
				{
					return MeAccount;
				}

				return null;
			}

			set
			{
				m_mail = value;
			}
		}


		public int GroupWareSyncDays
		{
			get
			{
				return m_syncDays;
			}

			set
			{
				m_syncDays = value;
			}
		}

		
		/// <summary>
		/// Each get returns a new array and each set stores a new list, so callers cannot change
		/// the stored profiles through a reference they hold. Null stays null in both directions.
		/// </summary>
		public string[] Profiles
		{
			get { return convert( m_profiles ); }
			set { m_profiles = convert( value ); }
		}

		/// <summary>
		/// For the me user this is MeAccount even when a mail address is stored; otherwise it is
		/// the raw stored address, which unlike Mail may be blank or null.
		/// </summary>
		public string Account
		{
			get
			{
				return getAccount();
			}			
		}

		/// <summary>
		/// Profiles and sync days are always reset, but the mail address only on request; the GUID,
		/// me-flag, Subscription and delta state are kept.
		/// </summary>
		public void ClearUserData( bool a_clearMail )
		{
			if ( a_clearMail )
			{
				m_mail = null;
			}			

			m_profiles = null;
			GroupWareSyncDays = DefaultSyncDays;
		}

		/// <summary>
		/// The third item is the subscription id, not the mail address, and is null without a
		/// Subscription.
		/// </summary>
		public Tuple<ATGuid, string, string> GetAccountData()
        {
			return new Tuple<ATGuid, string, string>( m_userGuid, Account, GetSubscriptionId() );
        }
		#endregion

		#region Assignment
		public ( ATGuid userGuid, 
                 string account, 
                 string email,
				 Subscription subs ) GetAccountValuesEx()
        {
			return ( m_userGuid, Account, Mail, Subscription );
        }

        public ( ATGuid userGuid,
                 string account,
                 string email ) GetAccountValues()
        {
			return ( m_userGuid, Account, Mail );
        }

		/// <summary>
		/// Lets callers unpack a mailbox with tuple syntax; which overload runs depends on how many
		/// variables the caller declares (4, 3 or 2).
		/// </summary>
		public void Deconstruct( out ATGuid userGuid, out string account, out string email, out string subscriptionId )
        {
			userGuid = m_userGuid;
			account = Account;
			email = Mail;
			subscriptionId = GetSubscriptionId();
        }

		public void Deconstruct( out ATGuid userGuid, out string account, out string email )
        {
			userGuid = m_userGuid;
			account = Account;
			email = Mail;
        }

		public void Deconstruct( out ATGuid userGuid, out string subscriptionId )
		{
			userGuid = m_userGuid;
			subscriptionId = GetSubscriptionId();
		}
		#endregion


		#region Cloning

		/// <summary>
		/// The copy shares the same Subscription instance when requested. The profile list is
		/// copied without null or empty names, and DeltaState is copied through
		/// GraphDeltaState.Clone.
		/// </summary>
		public GraphMailbox Clone( bool a_cloneSubscription )
		{
			GraphMailbox mailbox = new GraphMailbox( m_userGuid, m_isMeUser );
			mailbox.m_mail       = m_mail;
			mailbox.m_syncDays   = m_syncDays;
			mailbox.m_profiles   = clone( m_profiles );

			if ( a_cloneSubscription )
			{
				mailbox.Subscription = Subscription;
			}

			mailbox.DeltaState = clone( DeltaState );

			return mailbox;
		}


		public GraphMailbox Clone()
        {
			return Clone( true );
        }
        #endregion

        #region Helper

        /// <summary>
        /// An empty array becomes a new empty list rather than null, which keeps "no profiles"
        /// apart from "profiles never set".
        /// </summary>
        private static List<string> convert( string[] a_source )
		{
			if ( null == a_source )
			{
				return null;
			}

			if ( a_source.Count() < 1 )
			{
				return new List<string>();
			}

			return a_source.ToList();
		}

		private static string[] convert( List<string> a_source )
		{
			if ( null == a_source )
			{
				return null;
			}

			return a_source.ToArray();
		}

		private static GraphDeltaState clone( GraphDeltaState a_deltaState )
        {
			if ( null == a_deltaState )
			{
				return null;
			}

			return a_deltaState.Clone();
        }

		/// <summary>
		/// Null stays null, and an empty source gives an empty list; null or empty names are
		/// dropped, so ["a", "", null, "b"] becomes ["a", "b"].
		/// </summary>
		private static List<string> clone( List<string> a_source )
		{
			if ( null == a_source )
			{
				return null;
			}

			List<string> list = new List<string>();

			int nbCount = a_source.Count;
			if ( nbCount < 1)
            {
				return list;
            }
			
			foreach (  string name in a_source )
			{
				if ( !string.IsNullOrEmpty( name ))
				{
					list.Add( name );
				}
			}

			return list;
		}

		private Subscription releaseSubscription( IATLog a_log )
        {
			IATLog log = ATLogVerifier.Verify( a_log );

			try
			{
				Subscription oldSubscription =Subscription;
				Subscription = null;
				return oldSubscription;
			}
			catch ( Exception ex )
            {
				log.ERROR( ex );
            }

			return null;
		}

		/// <summary>
		/// Reads and clears Subscription before any other step, so the mailbox no longer holds it
		/// even if the callback throws.
		/// </summary>
		private bool releaseSubscription( Func<Subscription,bool> a_fnDeleteSubscription, IATLog a_log )
		{
			IATLog log = ATLogVerifier.Verify( a_log );

			try
			{
				Subscription oldSubscription = Subscription;
				Subscription = null;
				if ( null == oldSubscription )
				{
					return true;
				}

				Func<Subscription,bool> fnDeleteSubscription = a_fnDeleteSubscription;
				if ( null == fnDeleteSubscription )
				{
					return true;
				}

				return fnDeleteSubscription( oldSubscription );
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}
			return false;
		}

		private string getAccount()
		{
			if ( m_isMeUser  )
			{
				return MeAccount;
			}

			return m_mail;
		}
        #endregion

        #region Serialization
        /// <summary>
        /// Shows the same four values that ToXml writes, through the inherited addDisplay helper.
        /// </summary>
        public string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();
            addDisplay( sb, "UserGuid",       UserGuid );
            addDisplay( sb, "Mail",           Mail );
            addDisplay( sb, "IsMeUser",       IsMeUser );
            addDisplay( sb, "GroupWareSyncDays",  GroupWareSyncDays );
            return sb.ToString();
        }

        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            addStartNode( sb, "GraphMailbox" );
            addNode( sb, "UserGuid",       UserGuid );
            addNode( sb, "Mail",           Mail );
            addNode( sb, "IsMeUser",       IsMeUser );
            addNode( sb, "GroupWareSyncDays",  GroupWareSyncDays );
            addEndNode( sb, "GraphMailbox" );

            return sb.ToString();
        }

        /// <summary>
        /// Null input gives null, and any exception while parsing or reading values is swallowed
        /// and gives null. Nodes are read by absolute path under GraphMailbox, so extra nesting in
        /// the input makes no difference. Mail is assigned through the setter after construction,
        /// so the me-flag read from XML still decides the Mail fallback.
        /// </summary>
        public static GraphMailbox FromXml( string a_xml )
        {
            if ( null == a_xml )
            {
                return null;
            }

            try
            {
                System.Xml.XPath.XPathDocument spDoc = new System.Xml.XPath.XPathDocument( new StringReader( a_xml ));
                System.Xml.XPath.XPathNavigator navigator = spDoc.CreateNavigator();

                string mail = null;
                bool isMeUser = false;

                ATGuid userGuid;
                getValue( selectSingleNode( navigator, "UserGuid" ), out userGuid );

                getValue( selectSingleNode( navigator, "Mail" ), out mail );
                getValue( selectSingleNode( navigator, "IsMeUser" ), out isMeUser );

                GraphMailbox mbx = new GraphMailbox( userGuid, isMeUser ) 
                                       { Mail = mail };

                int syncDays;
                getValue( selectSingleNode( navigator, "GroupWareSyncDays" ), out syncDays );
                mbx.GroupWareSyncDays = syncDays;

                return mbx;
            }
            catch ( Exception )
            {
            }

            return null;
        }

        /// <summary>
        /// Looks the node up anywhere below a GraphMailbox element with the path
        /// "//GraphMailbox/Name". An empty name or an XPath error gives null.
        /// </summary>
        private static System.Xml.XPath.XPathNavigator selectSingleNode( 
            System.Xml.XPath.XPathNavigator a_parent, 
            string a_nodeName )
        {
            if ( string.IsNullOrEmpty( a_nodeName ))
            {
                return null;
            }

            System.Xml.XPath.XPathNavigator node;
            try
            {
                string nodeName = string.Format( "//GraphMailbox/{0}",  a_nodeName );
                node = a_parent.SelectSingleNode( nodeName );
            }
            catch
            {
                node = null;
            }

            return node;
        }
        #endregion
    }
}
