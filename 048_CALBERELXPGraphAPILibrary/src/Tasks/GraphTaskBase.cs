/*
 * Carries the per-user state and plumbing shared by Graph tasks: the mailbox identity, sync window
 * and subscription id, retry bookkeeping, a logger, the client factory and one cancellation
 * source. Every user-specific constructor chains to the factory-and-log constructor first, so the
 * logger fallback, retry defaults and cancellation source exist before any user fields are copied
 * in. Cancel and CancelToken both read that same source. The factory accessors log failures and
 * hand back null instead of throwing.
 */
using System;
using System.Threading;

using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;


namespace CALBEREL.XPGraphAPILibrary.Tasks
{
    using GSClient = Microsoft.Graph.GraphServiceClient;

	public class GraphTaskBase
	{

		protected readonly object m_lock = new object();

		protected bool m_isMeAccount;
		protected CALBEREL.Atlas.ATGuid m_userGuid = CALBEREL.Atlas.ATGuid.Empty;
        protected string m_mailbox;
		protected int m_syncDays;
		protected string m_subscriptionId;
		private readonly IATLog m_logger;
		protected IGraphServiceClientFactory m_serviceClientFactory;
        protected CancellationTokenSource m_cancellationTokenSource;

		protected GraphTaskBase(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log)
		{
			m_logger = a_log;
			// A null log argument falls back to the library's GraphAPI log; the Logger property
			// repeats this fallback when it reads the field.
			if (m_logger == null)
            {
				m_logger = CALBEREL.XPGraphAPILibrary.Log.GraphAPI;
            }
			m_serviceClientFactory = a_serviceClientFactory;
            // default(DateTime) is DateTime.MinValue, so a new task has no retry delay and zero
            // attempts until the caller updates these properties.
            RetryNotBefore = default(DateTime);
            Attempts = 0;
			DefaultIntervallBetweenRetries = 2;

			// One source per task, created before any user data is set, so tokens taken from
			// CancelToken earlier still see a later Cancel.
			m_cancellationTokenSource = new CancellationTokenSource();
		}
		/// <summary>
		/// A null mailbox makes setUser return early, leaving the defaults: an empty guid, null
		/// mailbox and zero sync days.
		/// </summary>
		protected GraphTaskBase(IGraphServiceClientFactory a_serviceClientFactory, GraphMailbox a_user, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
		{
			setUser(a_user);
		}
		protected GraphTaskBase(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_data, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
		{
			setUser(a_data);
		}
		protected GraphTaskBase(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, string a_subscriptionId = null, IATLog a_log = null) : this(a_serviceClientFactory, a_log)
		{
			m_userGuid = a_userGuid;
			m_subscriptionId = a_subscriptionId;
		}

		public bool IsMeAccount
		{
			get
			{
				return m_isMeAccount;
			}
		}
		public CALBEREL.Atlas.ATGuid UserGuid
		{
			get
			{
				return m_userGuid;
			}
		}
		public string Mailbox
		{
			get
			{
                return m_mailbox;
			}
		}
		public int GroupWareSyncDays
		{
			get
			{
				return m_syncDays;
			}
		}
		public string Username
		{
			get
			{
				return getUsername();
			}
		}
		public string SubscriptionId
		{
			get
			{
				return m_subscriptionId;
			}
		}
		/// <summary>
		/// An empty id counts as absent here, whereas the SubscriptionId property returns the
		/// stored value as is, empty or null.
		/// </summary>
		public bool TryGetSubscriptionId(out string a_subscriptionId)
		{
			a_subscriptionId = null;
			if (string.IsNullOrEmpty(m_subscriptionId))
			{
				return false;
			}
			a_subscriptionId = m_subscriptionId;
			return true;
		}
		public GraphTaskReasonForIssuing ReasonForIssuing { get; set; }

		public GraphUser UserData
		{
			get
			{
				// Builds a new GraphUser from the current fields on every read, so changing the
				// returned object does not alter this task.
				return toUserData(this);
			}
		}

		public void Update(GraphUser a_userData)
		{
        }

		public int DefaultIntervallBetweenRetries { get; protected set; }
        public int Attempts { get; set; }
        public DateTime RetryNotBefore { get; set; }

		public virtual bool IsOneTimeTask
        {
			get
            {
				return false;
            }
        }

		/// <summary>
		/// See <see cref="GraphTaskType"/>
		/// </summary>
		public virtual GraphTaskType TaskType
        {
			get
            {
				return GraphTaskType.Base;
            }
        }

		/// <summary>
		/// Cancels the running task. (The running method.)
		/// </summary>
		/// <returns>
		/// true, if cancel-request is issued on the cancellation token. (Can still fail, while running/waiting.)
		/// </returns>
		public bool Cancel()
        {
			// The field is copied into a local first, so the null check and the Cancel call act on
			// the same instance.
			var cancelTokenSrc = m_cancellationTokenSource;
			if (cancelTokenSrc == null)
            {
				return false;
            }
            try
            {
				// If the source has already been disposed, Cancel throws ObjectDisposedException;
				// this is logged and reported as false.
				cancelTokenSrc.Cancel();
				return true;
			}
			catch (Exception exc)
			{
				Logger.ERROR(exc);
			}
			return false;
		}



		/// <summary>
		/// Any exception from the factory, including a null factory, is logged and turned into a
		/// null client, so callers must check for null.
		/// </summary>
		protected virtual GSClient GetServiceClient()
		{
			try
            {
				return m_serviceClientFactory.GetServiceClient();
			}
			catch (Exception exc)
			{
				Logger.ERROR(exc);
			}
			return null;
		}

		protected virtual IGraphDataConverter GetDataConverter()
		{
			try
            {
				return m_serviceClientFactory.GetConverter();
			}
			catch (Exception exc)
			{
				Logger.ERROR(exc);
			}
			return null;
		}

		/// <summary>
		/// The argument is stored even when it is null; the return value only says whether it was
		/// non-null.
		/// </summary>
		protected virtual bool SetServiceClientFactory(IGraphServiceClientFactory a_serviceClientFactory)
		{
			if (a_serviceClientFactory == null)
            {
				m_serviceClientFactory = a_serviceClientFactory;
				return false;
            }
			m_serviceClientFactory = a_serviceClientFactory;
			return true;
        }
		protected IGraphServiceClientFactory GetServiceClientFactory()
		{
			return m_serviceClientFactory;
		}

		protected IATLog Logger
		{
			get
			{
				return m_logger ?? CALBEREL.XPGraphAPILibrary.Log.GraphAPI;
			}
		}
        protected CancellationToken CancelToken
        {
            get
            {
				var cancelTokenSrc = m_cancellationTokenSource;
				if (cancelTokenSrc == null)
                {
					return CancellationToken.None;
                }
                try
                {
					// Reading Token from a disposed source throws; the fallback
					// CancellationToken.None can never be cancelled, so work using it runs to
					// completion.
					return cancelTokenSrc.Token;
				}
				catch (Exception exc)
				{
					Logger.ERROR(exc);
				}
				return CancellationToken.None;
			}
        }

		protected void setUser(GraphMailbox a_user)
		{
			if (a_user == null)
			{
				return;
			}
			m_isMeAccount = a_user.IsMeUser;
			m_userGuid = a_user.UserGuid;
			m_mailbox = a_user.Mail;
			m_syncDays = a_user.GroupWareSyncDays;
			m_subscriptionId = a_user.SubscriptionId;
		}
		protected void setUser(GraphUser a_user)
		{
			if (a_user == null)
			{
				return;
			}
			m_isMeAccount = a_user.IsMeUser;
			m_userGuid = a_user.UserGuid;
			m_mailbox = a_user.Mail;
			m_syncDays = a_user.GroupWareSyncDays;
			m_subscriptionId = a_user.SubscriptionId;
		}

		/// <summary>
		/// A null task yields a GraphUser built with isMe false and no other fields set.
		/// </summary>
		protected static GraphUser toUserData(GraphTaskBase a_base)
		{
			bool isMeAccount = false;
			if (a_base != null)
            {
				isMeAccount = a_base.m_isMeAccount;
			}
			GraphUser data = new GraphUser(isMeAccount);
			if (a_base == null)
			{
				return data;
			}
			data.UserGuid = a_base.UserGuid;
			data.Mail = a_base.Mailbox;
			data.GroupWareSyncDays = a_base.GroupWareSyncDays;
			data.SubscriptionId = a_base.SubscriptionId;
			return data;
		}
		/// <summary>
		/// A null mailbox is shown literally, so an unset user gives "User(null, " followed by the
		/// empty guid's text and ")".
		/// </summary>
		protected string getUsername()
		{
			string guid = m_userGuid.ToString();
			string mail = m_mailbox ?? "null";
			return "User(" + mail + ", " + guid + ")";
		}
		/// <summary>
		/// The task type comes first, so the base class prints "Base User(...)" and subclasses
		/// overriding TaskType show their own type name.
		/// </summary>
		public virtual string ToDisplayString()
		{
			return string.Format("{0} {1}", TaskType, getUsername());
		}
	}

	public class GraphTaskBaseEx<T>
	{
		public GraphTaskBaseEx()
		{
		}
	}

} // NS: CALBEREL.XPGraphAPILibrary.Tasks
