/*
 * Keeps the logged-in user's identity and translates user uris between user-guid and XMPP form,
 * caching answers in three concurrent dictionaries and a locked set of uris whose conversion
 * failed. A conversion first tries the caches and a local parse of constant-format XMPP addresses,
 * and only then asks the server's user search service, whose reply fills the caches through
 * CacheUserInfo. Compare and the two comparer interfaces treat a guid uri and its XMPP uri as
 * equal by running the blocking ConvertUserUri. A dropped connection clears every cache and
 * re-reads the XMPP format. The self uris exist only once OnComponentsCreated has hooked up the
 * configuration observer and run UpdateSelf.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.UserService.Search;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Common;
using Unity;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// The comparer interfaces let instances be handed to sorted or hashed ATUri collections, where
	/// a single comparison may wait on a server lookup.
	/// </summary>
	public class XPComponentMain : XPComponent, IComparer<ATUri>, IEqualityComparer<ATUri>
	{
		/// <summary>
		/// Possible mail clients
		/// </summary>
		[Flags]
		public enum MailClient
		{
			None = 0x00,
			Outlook = 0x01,
			Notes = 0x02
		}

		/// <summary>
		/// Default timeout for ConvertUserUri method
		/// </summary>
		private static readonly TimeSpan m_defaultConvertTimeout = TimeSpan.FromMilliseconds(1000.0);

		/// <summary>
		/// Max timeout for ConvertUserUri method
		/// </summary>
		private static readonly TimeSpan m_maxConvertTimeout = TimeSpan.FromSeconds(8.0);

		/// <summary>
		/// Is disposed flag
		/// </summary>
		private bool m_disposed = false;

		/// <summary>
		/// The default mail client
		/// </summary>
		private MailClient? m_defaultMailClient;

		/// <summary>
		/// Observer for property changes of other components
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);

		/// <summary>
		/// The observer's handlers stay idle until OnComponentsCreated adds the configuration
		/// component as a source.
		/// </summary>
		internal XPComponentMain(XPhoneClient a_root)
			: base(XPComponentType.Main, a_root)
		{
			ConversationManager = new XPConversationManager(a_root);
			CommandManager = new XPCommandManager(a_root);

			// Register observer
			m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.SelfProperty, (s, c) => UpdateSelf());
			// Changing the common server settings re-reads UserXmppFormat, which is set only here
			// and on disconnect.
			m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.CommonServerProperty, (s, c) => UpdateUserXmppFormat());
		}

		/// <summary>
		/// Gets the current default mail client
		/// </summary>
		public MailClient DefaultMailClient
		{
			// Lookup runs only when the root has EnableUserEnvironment. The result is stored only
			// for recognised values, so an unexpected enum value is asserted and asked for again
			// on the next read. For example, Unknown maps to None and is cached, so the mail
			// client is never queried again.
			get
			{
				try
				{
					if (!m_defaultMailClient.HasValue && Root.ComponentFlags.HasFlag(XPComponentFlags.EnableUserEnvironment))
					{
						MailClient? mail = null;
						EnDefaultMailClient defaultMailClient = GetDefaultMailClient.Execute();
						switch (defaultMailClient)
						{
							case EnDefaultMailClient.None:
							case EnDefaultMailClient.Unknown:
								mail = MailClient.None;
								break;
							case EnDefaultMailClient.Outlook:
								mail = MailClient.Outlook;
								break;
							case EnDefaultMailClient.Notes:
								mail = MailClient.Notes;
								break;
							default:
								XPLog.Presence.ASSERT(defaultMailClient);
								break;
						}
						if (mail.HasValue)
						{
							m_defaultMailClient = mail;
						}
					}
				}
				catch (Exception ex)
				{
					// A failed lookup is logged, and the getter still returns the cached value or
					// None.
					XPLog.Presence.ERROR(ex);
				}
				if (!m_defaultMailClient.HasValue)
				{
					return MailClient.None;
				}
				return m_defaultMailClient.Value;
			}
		}

		/// <summary>
		/// Converts specified uri to a desired kind
		/// </summary>
		/// <param name="a_uri">User uri</param>
		/// <param name="a_kind">Target kind of the uri</param>
		/// <param name="a_force">true to ignore previous convert failure caching</param>
		/// <param name="a_toXmppAccount">true to return the Xmpp account instead of normal Xmpp address</param>
		/// <param name="a_timeout">Max timeout, if null will use <see cref="m_defaultConvertTimeout" /> (of 1 second).
		/// Max possible value is <see cref="m_maxConvertTimeout" /> (8 seconds)</param>
		/// <returns>A tuple with bool value that idicates the success and
		/// the uri which is an available with the desired kind or the specified one in case of failure</returns>
		public Tuple<bool, ATUri> ConvertUserUri(ATUri a_uri, ATUri.UriKind a_kind = ATUri.UriKind.UserGuid, bool a_force = false, bool a_toXmppAccount = false, TimeSpan? a_timeout = null)
		{
			// Example: a null timeout gives 1000 ms, and 20 s is clamped to 8 s. A negative value
			// passes the clamp and reaches Task.Wait, which treats -1 ms as infinite and throws
			// for other negatives.
			TimeSpan timeout2 = a_timeout.GetValueOrDefault(m_defaultConvertTimeout);
			if (timeout2 > m_maxConvertTimeout)
			{
				timeout2 = m_maxConvertTimeout;
			}
			Task<Tuple<bool, ATUri>> task = ConvertUserUriAsync(a_uri, a_kind, a_force, a_toXmppAccount);
			// This blocks the caller. On timeout the task keeps running, so a late server answer
			// can still fill the caches. Unlike the async form, a_force defaults to false here, so
			// known failures are not retried.
			if (!task.Wait(timeout2))
			{
				XPLog.Main.WARNING(() => $"Timeout after {timeout2.TotalMilliseconds}ms while converting uri {a_uri} to kind {a_kind}: {Environment.StackTrace}");
				return new Tuple<bool, ATUri>(false, a_uri);
			}
			return task.Result;
		}

		/// <summary>
		/// Converts specified uri to a desired kind
		/// </summary>
		/// <param name="a_uri">User uri</param>
		/// <param name="a_kind">Target kind of the uri</param>
		/// <param name="a_force">true to ignore previous convert failure caching</param>
		/// <param name="a_toXmppAccount">true to return the Xmpp account instead of normal Xmpp address</param>
		/// <returns>A tuple with bool value that idicates the success and
		/// the uri which is an available with the desired kind or the specified one in case of failure</returns>
		public async Task<Tuple<bool, ATUri>> ConvertUserUriAsync(ATUri a_uri, ATUri.UriKind a_kind = ATUri.UriKind.UserGuid, bool a_force = true, bool a_toXmppAccount = false)
		{
			// A null or empty uri yields Empty, while an invalid one is handed back unchanged.
			if (a_uri == null || a_uri.IsEmpty)
			{
				return new Tuple<bool, ATUri>(false, ATUri.Empty);
			}
			if (!a_uri.IsValid)
			{
				return new Tuple<bool, ATUri>(false, a_uri);
			}
			// XMPP uris are reduced to their user form so that cache keys and comparisons match.
			if (a_uri.Kind == ATUri.UriKind.XMPP)
			{
				a_uri = a_uri.ToXMPPUser();
			}
			(ATGuid, bool)? xmppParseRes = null;
			bool? xmppIsCat = null;
			// xmppIsCat is true when the uri does not parse as a constant-format address, and it
			// stays null for every other format or kind.
			if (a_uri.Kind == ATUri.UriKind.XMPP && UserXmppFormat == ATUserXmppFormat.ConstGuidAndConstDomain)
			{
				xmppParseRes = ATUserCltServices.TryParseXPhoneUserConstXmpp(a_uri, null);
				xmppIsCat = !xmppParseRes.HasValue;
			}
			// This returns unchanged when no target kind is given, or the kinds match and the
			// account-versus-address form fits. When xmppIsCat is null, the second test always
			// holds. Example: a parsed constant address with a_toXmppAccount false gives false ==
			// false, so it is returned as is.
			if (a_kind == ATUri.UriKind.Unknown || (a_uri.Kind == a_kind && xmppIsCat.GetValueOrDefault(a_toXmppAccount) == a_toXmppAccount))
			{
				return new Tuple<bool, ATUri>(true, a_uri);
			}
			try
			{
				switch (a_kind)
				{
					case ATUri.UriKind.UserGuid:
						if (a_uri.Kind == ATUri.UriKind.XMPP)
						{
							// Cache first. A constant-format address then yields its guid locally,
							// with no server call.
							if (m_cacheXmppAddressToGuid.TryGetValue(a_uri, out var cachedGuid))
							{
								return new Tuple<bool, ATUri>(true, cachedGuid);
							}
							if (xmppParseRes.HasValue)
							{
								return Tuple.Create(item1: true, ATUri.FromUserGuid(xmppParseRes.Value.Item1));
							}
						}
						break;
					case ATUri.UriKind.XMPP:
						if (a_uri.Kind == ATUri.UriKind.UserGuid)
						{
							// The account cache is consulted only in ConstGuidAndConstDomain
							// format; otherwise the address cache answers even when an account was
							// requested.
							if (a_toXmppAccount && UserXmppFormat == ATUserXmppFormat.ConstGuidAndConstDomain)
							{
								if (m_cacheGuidToXmppAccount.TryGetValue(a_uri, out var cachedAccount))
								{
									return new Tuple<bool, ATUri>(true, cachedAccount);
								}
							}
							else if (m_cacheGuidToXmppAddress.TryGetValue(a_uri, out var cachedAddress))
							{
								return new Tuple<bool, ATUri>(true, cachedAddress);
							}
						}
						break;
					// Target kinds other than UserGuid and XMPP fail without a server call.
					default:
						return new Tuple<bool, ATUri>(false, a_uri);
				}
				if (!Root.HasComponent(XPComponentType.Server))
				{
					return new Tuple<bool, ATUri>(false, a_uri);
				}
				// Uris that already failed skip the server unless forced; success removes them
				// from the set and a null answer adds them. When the service is disconnected,
				// nothing is recorded.
				if (!a_force && IsUriConvertFailed(a_uri))
				{
					return new Tuple<bool, ATUri>(false, a_uri);
				}
				ATContractWrapper<IUSMUserSearchService> userServiceSearch = Root.GetComponent<XPComponentServer>().UserServiceSearch;
				if (userServiceSearch != null && userServiceSearch.IsConnected)
				{
					// The search type is Default here, without the ReturnXmppAccount flag that
					// FindUserInfoAsync adds for newer servers.
					USMUserInfo userInfo = await CALBEREL.Atlas.TPL.TaskExtensions.ContinueWithThreadPool(userServiceSearch.Interface.FindOneUserInfoAsync(new ATUri[1] { a_uri }, USMOneUserSearchType.Default));
					// A null flag makes CacheUserInfo return the guid uri, while true or false
					// asks for the account or the address.
					bool? toXmppAccount = (a_kind != ATUri.UriKind.UserGuid) ? new bool?(a_toXmppAccount) : ((bool?)null);
					ATUri convertedUri;
					if ((convertedUri = CacheUserInfo(userInfo, toXmppAccount)) != null)
					{
						RemoveUriConvertFailed(a_uri);
						return Tuple.Create(item1: true, convertedUri);
					}
					AddUriConvertFailed(a_uri);
				}
			}
			catch (Exception a_e)
			{
				XPLog.Main.ERROR(a_e);
			}
			return new Tuple<bool, ATUri>(false, a_uri);
		}

		/// <summary>
		/// A result is cached only with a non-empty guid and a non-blank XMPP address. TryAdd keeps
		/// the first mapping, unlike CacheEqualUris and UpdateSelf, which overwrite. Returns null
		/// on rejection, the guid when a_toXmppAccount is null, the account when it is true and
		/// valid, and otherwise the address. For example, true with no valid account returns the
		/// address.
		/// </summary>
		private ATUri CacheUserInfo(USMUserInfo a_info, bool? a_toXmppAccount = null)
		{
			if (a_info != null && !a_info.UserGuid.IsEmptyGuid && !string.IsNullOrWhiteSpace(a_info.XmppAddress))
			{
				ATUri userGuidUri = a_info.UserGuidUri;
				ATUri xmppAddressUri = a_info.XmppAddressUri;
				m_cacheXmppAddressToGuid.TryAdd(xmppAddressUri, userGuidUri);
				m_cacheGuidToXmppAddress.TryAdd(userGuidUri, xmppAddressUri);
				if (ATUri.IsUriValidAndNotEmpty(a_info.XmppAccount, ATUri.UriKind.Unknown, true))
				{
					if (a_toXmppAccount == true)
					{
						xmppAddressUri = a_info.XmppAccount;
					}
					// The account is cached whether or not it was asked for.
					m_cacheGuidToXmppAccount.TryAdd(userGuidUri, a_info.XmppAccount);
				}
				if (a_toXmppAccount.HasValue)
				{
					return xmppAddressUri;
				}
				return userGuidUri;
			}
			return null;
		}

		/// <summary>
		/// Fetches a user's info from server
		/// </summary>
		/// <param name="a_contact">Contact</param>
		/// <returns>Tuple with all user uri variants and user status</returns>
		public Task<(ATUri, ATUri, ATUri, USMUserStatusFlags)?> FindUserInfoAsync(XPContact a_contact)
		{
			// This returns a completed Task holding null.
			if (a_contact == null)
			{
				return Task.FromResult<(ATUri, ATUri, ATUri, USMUserStatusFlags)?>(null);
			}
			// The contact's monitor subscription, account included, supplies the uris to search
			// by.
			return FindUserInfoAsync(a_contact.GetMonitorSubscription(includeXmppAccount: true));
		}

		/// <summary>
		/// Fetches user's info from server
		/// </summary>
		/// <param name="a_uris">User uri variants</param>
		/// <returns>Tuple with all user uri variants and user status</returns>
		public async Task<(ATUri, ATUri, ATUri, USMUserStatusFlags)?> FindUserInfoAsync(params ATUri[] a_uris)
		{
			// With no uris there is nothing to search, so the result is null without a server
			// call.
			if (a_uris == null || a_uris.Length == 0)
			{
				return null;
			}
			try
			{
				ATContractWrapper<IUSMUserSearchService> userServiceSearch = Root.GetComponent<XPComponentServer>().UserServiceSearch;
				if (userServiceSearch != null && userServiceSearch.IsConnected)
				{
					USMOneUserSearchType sType = USMOneUserSearchType.Default;
					// Only servers at Version_60 or later are asked to return the XMPP account.
					if (userServiceSearch.ClientVersion >= ATClientVersionInfo.Version_60)
					{
						sType |= USMOneUserSearchType.ReturnXmppAccount;
					}
					USMUserInfo userInfo = await CALBEREL.Atlas.TPL.TaskExtensions.ContinueWithThreadPool(userServiceSearch.Interface.FindOneUserInfoAsync(a_uris, sType));
					CacheUserInfo(userInfo);
					// A missing status becomes the enum's default value. Exceptions are logged,
					// and null is returned.
					return (userInfo.UserGuidUri, userInfo.XmppAddressUri, userInfo.XmppAccount, userInfo.UserStatus.GetValueOrDefault());
				}
			}
			catch (Exception a_e)
			{
				XPLog.Main.ERROR(a_e);
			}
			return null;
		}

		/// <summary>
		/// Determines if specified user is the logged in user
		/// </summary>
		/// <param name="a_userGuid">User guid</param>
		/// <returns>true if the user is self</returns>
		public bool IsSelf(ATGuid? a_userGuid)
		{
			if (!a_userGuid.HasValue)
			{
				return false;
			}
			return IsSelf(ATUri.FromUserGuid(a_userGuid.Value));
		}

		/// <summary>
		/// Determines if specified user is the logged in user
		/// </summary>
		/// <param name="a_uri">User uri</param>
		/// <returns>true if the user is self</returns>
		public bool IsSelf(ATUri a_uri)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown, true))
			{
				return false;
			}
			try
			{
				if (ATUri.IsUriNullOrEmpty(a_uri))
				{
					return false;
				}
				// The local snapshot keeps both items from one UpdateSelf call, even if another
				// thread swaps m_selfUri.
				Tuple<ATUri, ATUri> selfUri = m_selfUri;
				if (selfUri != null)
				{
					// Guid and XMPP uris are matched directly against the self pair, and other
					// kinds fall through to conversion.
					if (a_uri.Kind == ATUri.UriKind.UserGuid)
					{
						return a_uri.Equals(selfUri.Item1);
					}
					if (a_uri.Kind == ATUri.UriKind.XMPP)
					{
						return a_uri.Equals(selfUri.Item2);
					}
				}
				// Conversion to a guid waits up to one second. Without self uris, the server
				// component's UserUri is the reference.
				Tuple<bool, ATUri> tuple = ConvertUserUri(a_uri);
				if (tuple != null && tuple.Item1)
				{
					if (selfUri != null)
					{
						return tuple.Item2.Equals(selfUri.Item1);
					}
					XPComponentServer component = Root.GetComponent<XPComponentServer>();
					if (component != null)
					{
						return tuple.Item2.Equals(component.UserUri);
					}
				}
			}
			catch (Exception a_e)
			{
				XPLog.Main.ERROR(a_e);
			}
			return false;
		}

		/// <summary>
		/// Conversation manager
		/// </summary>
		public XPConversationManager ConversationManager { get; private set; }

		/// <summary>
		/// Command manager
		/// </summary>
		public XPCommandManager CommandManager { get; private set; }

		/// <summary>
		/// User Xmpp format
		/// </summary>
		public ATUserXmppFormat UserXmppFormat { get; private set; }

		/// <summary>
		/// Keyed by user-form XMPP uri. Filled by CacheUserInfo, CacheEqualUris and UpdateSelf, and
		/// cleared on disconnect.
		/// </summary>
		private readonly ConcurrentDictionary<ATUri, ATUri> m_cacheXmppAddressToGuid = new ConcurrentDictionary<ATUri, ATUri>();

		private readonly ConcurrentDictionary<ATUri, ATUri> m_cacheGuidToXmppAddress = new ConcurrentDictionary<ATUri, ATUri>();

		/// <summary>
		/// Accounts per guid, read only in ConstGuidAndConstDomain format.
		/// </summary>
		private readonly ConcurrentDictionary<ATUri, ATUri> m_cacheGuidToXmppAccount = new ConcurrentDictionary<ATUri, ATUri>();

		/// <summary>
		/// HashSet is not thread-safe, so every access locks on the set itself.
		/// </summary>
		private readonly HashSet<ATUri> m_failedUriConvert = new HashSet<ATUri>();

		/// <summary>
		/// Two null-or-empty uris are equal. Otherwise a failed Equals is retried only for a valid
		/// guid/XMPP pair, by converting the first uri to the other kind, which may block up to one
		/// second.
		/// </summary>
		public bool Compare(ATUri a_uri1, ATUri a_uri2)
		{
			if (ATUri.IsUriNullOrEmpty(a_uri1))
			{
				return ATUri.IsUriNullOrEmpty(a_uri2);
			}
			bool equal = a_uri1.Equals(a_uri2);
			if (!equal)
			{
				if (ATUri.IsUriValidAndNotEmpty(a_uri1, ATUri.UriKind.Unknown, true) && ATUri.IsUriValidAndNotEmpty(a_uri2, ATUri.UriKind.Unknown, true) && ((a_uri1.Kind == ATUri.UriKind.XMPP && a_uri2.Kind == ATUri.UriKind.UserGuid) || (a_uri2.Kind == ATUri.UriKind.XMPP && a_uri1.Kind == ATUri.UriKind.UserGuid)))
				{
					Tuple<bool, ATUri> tuple = ConvertUserUri(a_uri1, (a_uri1.Kind == ATUri.UriKind.XMPP) ? ATUri.UriKind.UserGuid : ATUri.UriKind.XMPP);
					if (tuple != null && tuple.Item1)
					{
						equal = tuple.Item2.Equals(a_uri2);
					}
				}
				return equal;
			}
			return equal;
		}

		/// <summary>
		/// Uris that Compare calls equal give 0; the rest are ordered by string.Compare on their
		/// text, where null sorts first.
		/// </summary>
		int IComparer<ATUri>.Compare(ATUri x, ATUri y)
		{
			if (Compare(x, y))
			{
				return 0;
			}
			return string.Compare(x?.Uri, y?.Uri);
		}

		bool IEqualityComparer<ATUri>.Equals(ATUri x, ATUri y)
		{
			return Compare(x, y);
		}

		/// <summary>
		/// Because every hash is 0, hashed collections keep all entries in one bucket and search by
		/// calling Compare on each one.
		/// </summary>
		int IEqualityComparer<ATUri>.GetHashCode(ATUri obj)
		{
			if (obj == null)
			{
				return 0;
			}
			// A User uri and an Xmpp uri may compare equal, so all uris share one hash code.
			return 0;
		}

		/// <summary>
		/// Command providers are registered first. The configuration source is then observed, and
		/// self is computed before the conversation manager runs its own setup.
		/// </summary>
		internal override void OnComponentsCreated()
		{
			base.OnComponentsCreated();
			CommandManager.RegisterCommandProvider<XPContact>(ConversationManager);
			CommandManager.RegisterCommandProvider<XPConversation>(ConversationManager);
			CommandManager.RegisterCommandProvider<XPCMember>(ConversationManager);
			CommandManager.RegisterCommandProvider<XPEmptyContext>(ConversationManager);
			CommandManager.RegisterCommandProvider<IEnumerable<XPContact>>(ConversationManager);
			CommandManager.RegisterCommandProvider<CLSGroup>(ConversationManager);
			CommandManager.RegisterCommandProvider<XPMeetingEntry>(ConversationManager);
			m_observer.AddSource(Root.GetComponent<XPComponentConfiguration>());
			UpdateSelf();
			ConversationManager.OnComponentsCreated();
		}

		internal override Task StartAsync()
		{
			return ConversationManager.StartAsync();
		}

		internal override Task StopAsync()
		{
			// Stopping needs no work and completes at once.
			return Task.FromResult(result: true);
		}

		/// <summary>
		/// Records a guid/XMPP pair reported equal and overwrites any differing entry. In constant
		/// format, a non-constant XMPP uri is stored as the account. Constant addresses stay out of
		/// the XMPP-to-guid cache because parsing recovers their guid. Example: guid G with account
		/// A stores G→A and A→G, while G with constant address C stores only G→C.
		/// </summary>
		internal void CacheEqualUris(ATUri a_uri1, ATUri a_uri2)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_uri1, ATUri.UriKind.Unknown, true) || !ATUri.IsUriValidAndNotEmpty(a_uri2, ATUri.UriKind.Unknown, true) || a_uri1.Kind == a_uri2.Kind)
			{
				return;
			}
			ATUri xmpp = null;
			ATUri guid = null;
			switch (a_uri1.Kind)
			{
				default:
					return;
				case ATUri.UriKind.UserGuid:
					guid = a_uri1;
					break;
				case ATUri.UriKind.XMPP:
					xmpp = a_uri1.ToXMPPUser();
					break;
			}
			switch (a_uri2.Kind)
			{
				default:
					return;
				case ATUri.UriKind.UserGuid:
					guid = a_uri2;
					break;
				case ATUri.UriKind.XMPP:
					xmpp = a_uri2.ToXMPPUser();
					break;
			}
			if (xmpp == null || guid == null)
			{
				return;
			}
			bool isConstantXmpp = ATUserCltServices.IsXPhoneUserConstXmpp(xmpp, null);
			if (UserXmppFormat == ATUserXmppFormat.ConstGuidAndConstDomain && !isConstantXmpp)
			{
				m_cacheGuidToXmppAccount.AddOrUpdate(guid, (ATUri k) => xmpp, (ATUri k, ATUri v) => v.Equals(xmpp) ? v : xmpp);
			}
			else
			{
				m_cacheGuidToXmppAddress.AddOrUpdate(guid, (ATUri k) => xmpp, (ATUri k, ATUri v) => v.Equals(xmpp) ? v : xmpp);
			}
			if (!isConstantXmpp)
			{
				m_cacheXmppAddressToGuid.AddOrUpdate(xmpp, (ATUri k) => guid, (ATUri k, ATUri v) => v.Equals(guid) ? v : guid);
			}
			// Both uris now have a known mapping, so earlier failures no longer block unforced
			// conversion.
			RemoveUriConvertFailed(xmpp);
			RemoveUriConvertFailed(guid);
		}

		internal ATUri SelfGuid
		{
			get
			{
				// Empty until UpdateSelf has found a valid guid and address.
				Tuple<ATUri, ATUri> selfUri = m_selfUri;
				if (selfUri != null)
				{
					return selfUri.Item1;
				}
				return ATUri.Empty;
			}
		}

		internal ATUri SelfXmpp
		{
			get
			{
				Tuple<ATUri, ATUri> selfUri = m_selfUri;
				if (selfUri != null)
				{
					return selfUri.Item2;
				}
				return ATUri.Empty;
			}
		}

		private Tuple<ATUri, ATUri> m_selfUri;

		protected override void OnConnectionStateChanged(XPComponentServer a_source, PropertyChangedEventArgs a_change)
		{
			base.OnConnectionStateChanged(a_source, a_change);
			ConversationManager.OnConnectionStateChanged(a_source, a_change);
			// Cached mappings and failures are dropped once the connection is lost, and the format
			// is read again on the next connection's terms.
			if (a_source.ConnectionState == ATConnectionState.NotConnected)
			{
				m_cacheXmppAddressToGuid.Clear();
				m_cacheGuidToXmppAddress.Clear();
				m_cacheGuidToXmppAccount.Clear();
				lock (m_failedUriConvert)
				{
					m_failedUriConvert.Clear();
				}
				UpdateUserXmppFormat();
			}
		}

		private bool IsUriConvertFailed(ATUri a_uri)
		{
			// Invalid or empty uris count as failed.
			if (!ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown, true))
			{
				return true;
			}
			lock (m_failedUriConvert)
			{
				return m_failedUriConvert.Contains(a_uri);
			}
		}

		private void AddUriConvertFailed(ATUri a_uri)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown, true))
			{
				return;
			}
			lock (m_failedUriConvert)
			{
				if (!m_failedUriConvert.Contains(a_uri))
				{
					m_failedUriConvert.Add(a_uri);
				}
			}
		}

		private void RemoveUriConvertFailed(ATUri a_uri)
		{
			if (ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown, true))
			{
				lock (m_failedUriConvert)
				{
					m_failedUriConvert.Remove(a_uri);
				}
			}
		}

		/// <summary>
		/// Reads the guid and address from the configured Self contact. When either is invalid,
		/// self becomes null. Self's mappings overwrite the caches before m_selfUri is published.
		/// </summary>
		private void UpdateSelf()
		{
			XPComponentConfiguration component = Root.GetComponent<XPComponentConfiguration>();
			Tuple<ATUri, ATUri> tuple = null;
			if (component != null)
			{
				XPContact self = component.Self;
				if (self != null)
				{
					tuple = Tuple.Create(self.BaseContact.UserGuid.Value, self.BaseContact.XmppAddress.Value);
					if (!ATUri.IsUriValidAndNotEmpty(tuple.Item1, ATUri.UriKind.Unknown, true) || !ATUri.IsUriValidAndNotEmpty(tuple.Item2, ATUri.UriKind.Unknown, true))
					{
						tuple = null;
					}
				}
			}
			if (tuple != null)
			{
				m_cacheGuidToXmppAddress.AddOrUpdate(tuple.Item1, tuple.Item2, (ATUri k, ATUri v) => tuple.Item2);
				m_cacheXmppAddressToGuid.AddOrUpdate(tuple.Item2, tuple.Item1, (ATUri k, ATUri v) => tuple.Item1);
			}
			m_selfUri = tuple;
		}

		/// <summary>
		/// Prefers the connection configuration's server info, then the common server settings, and
		/// falls back to ConstGuidAndConstDomain when the configuration component is absent. Any
		/// exception is swallowed and leaves the previous format.
		/// </summary>
		private void UpdateUserXmppFormat()
		{
			try
			{
				using (XPConnectionConfiguration connectionConfiguration = new XPConnectionConfiguration(Root.Unity))
				{
					ATServerInfoForClientEx serverInfoForClientEx = connectionConfiguration.GetServerInfoForClientEx();
					if (serverInfoForClientEx != null)
					{
						UserXmppFormat = serverInfoForClientEx.UserXmppFormat;
						return;
					}
				}
				XPComponentConfiguration component = Root.GetComponent<XPComponentConfiguration>();
				UserXmppFormat = component?.CommonServer.UserXmppFormat ?? ATUserXmppFormat.ConstGuidAndConstDomain;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Teardown runs once, and base.Dispose is called every time.
		/// </summary>
		protected override void Dispose(bool a_disposing)
		{
			if (!m_disposed)
			{
				m_disposed = true;
				ATCSServices.SafeDispose(m_observer, a_disposing);
				ATCSServices.SafeDispose(ConversationManager, a_disposing);
				ATCSServices.SafeDispose(CommandManager, a_disposing);
			}
			base.Dispose(a_disposing);
		}
	}
}
