using System;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    /// <summary>
    /// Microsoft Graph related user.
    /// </summary>
    public partial class GraphUser
    {
        private readonly bool m_isMeUser;

        #region // Constructor

        /// <summary>
        /// The c'tor with me user flag.
        /// </summary>
        public GraphUser(bool a_isMeUser)
            : this()
        {
            m_isMeUser = a_isMeUser;
        }

        /// <summary>
        /// The c runtime generated default constructor.
        /// </summary>
        public GraphUser()
            : base()
        {
            m_isMeUser = false;
        }

        /// <summary>
        /// The c'tor with user guid.
        /// </summary>
        public GraphUser(CALBEREL.Atlas.ATGuid a_userGuid, bool a_isMeUser=false)
            : this()
        {
            // The default constructor runs first; the guid and flag set here then override its
            // reset.
            UserGuid = a_userGuid;
            m_isMeUser = a_isMeUser;
        }

        #endregion // Constructor
        #region // Public Members

        public const string MeAccount = "Me";

        /// <summary>
        /// Is the user a default (me) user.
        /// </summary>
        public bool IsMeUser
        {
            get { return m_isMeUser; }
        }

        /// <summary>
        /// Is the user object valid
        /// </summary>
        public bool IsUserValid()
        {
            // A user whose guid equals the empty guid is treated as not set up, whatever else it
            // holds.
            if (UserGuid == CALBEREL.Atlas.ATGuid.EmptyGuid())
                return false;
            return true;
        }

        /// <summary>
        /// Is the mailbox data valid.
        /// </summary>
        public bool IsMailboxDataValid()
        {
            if (UserGuid == CALBEREL.Atlas.ATGuid.EmptyGuid())
                return false;

            // A mailbox also needs a non-blank address, because non-me requests are addressed by
            // Mail.
            if (String.IsNullOrWhiteSpace(Mail))
                return false;
            return true;
        }

        /// <summary>
        /// User guid.
        /// </summary>
        public CALBEREL.Atlas.ATGuid UserGuid { get; set; }

        /// <summary>
        /// User email.
        /// </summary>
        public string Mail { get; set; }

        /// <summary>
        /// N days to synchronize last/next calendar days in outlook exchange.
        /// </summary>
        public int GroupWareSyncDays { get; set; }

        /// <summary>
        /// Associated profile guids.
        /// </summary>
        public string[] Profiles { get; set; }

        /// <summary>
        /// Microsoft Graph subscription id.
        /// </summary>
        public string SubscriptionId { get; set; }

        #endregion // Public Members
        #region // User

        /// <summary>
        /// User name (for logging purposes).
        /// </summary>
        public string Username
        {
            get
            {
                // Falls back to a fixed text so a missing address still yields a readable log
                // line.
                var p_mail = Mail ?? "no mail";
                return String.Format("Username({0} {1} {2})", UserGuid, p_mail, m_isMeUser); 
            }
        }

        /// <summary>
        /// Microsoft Graph account name or MeAccount constant for the current (me) user.
        /// </summary>
        public string Account
        {
            get
            {
                // The me user is always addressed by the constant, so its Mail is not used for the
                // account name.
                if (m_isMeUser)
                    return MeAccount;
                return Mail;
            }
        }

        #endregion // User
        #region // Clone - Cast

        /// <summary>
        /// Clone the object.
        /// </summary>
        public GraphUser Clone(bool cloneAsMeUser)
        {
            // Cloning can promote a user to me but never demotes one: passing false keeps the
            // current flag.
            bool isMeUser = IsMeUser;
            if(cloneAsMeUser)
                isMeUser = true;

            // The Profiles array is shared with the source, not copied, so changing its elements
            // affects both objects.
            return new GraphUser(isMeUser)
            {
                UserGuid = this.UserGuid,
                Mail = this.Mail,
                GroupWareSyncDays = this.GroupWareSyncDays,
                Profiles = this.Profiles,
                SubscriptionId = this.SubscriptionId,
            };
        }

        /// <summary>
        /// Clone the object.
        /// </summary>
        public GraphUser Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// Get a mailbox object version of the data.
        /// </summary>
        public GraphMailbox ToMailbox()
        {
            // SubscriptionId is not carried over to the mailbox.
            return new GraphMailbox(UserGuid, m_isMeUser)
            {
                Mail = this.Mail,
                GroupWareSyncDays = this.GroupWareSyncDays,
                Profiles = this.Profiles,
            };
        }

        #endregion // Clone - Cast
    }
}
