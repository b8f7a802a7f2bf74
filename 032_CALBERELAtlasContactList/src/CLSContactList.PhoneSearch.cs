using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CALBEREL.Atlas.ContactList
{
	//*******************************************************************************
	/// <summary>
	/// Contact list
	/// </summary>
	//*******************************************************************************
	public partial class CLSContactList : ATPropertyChangedBase, IDisposable,
		ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
	{
		/// <summary>
		/// 查詢清單會員的電話號碼
		/// </summary>
		/// <param name="a_tel"></param>
		/// <param name="a_request"></param>
		/// <param name="a_searchOnlyInThisGroups">傳空不過濾，只有要查詢的清單群組的成員時才搜尋</param>
		/// <returns></returns>
		private IReadOnlyList<CLSContact> SearchTelValue( string a_tel, VDCRequest a_request, HashSet<Guid> a_searchOnlyInThisGroups )
		{
			// Stays null until the first match, so the empty-result path and the catch block can
			// return the shared empty list without allocating.
			List<CLSContact> result = null;

			try
			{
				// The delegate is copied to a local so a concurrent reset cannot null it between
				// the check and the calls below.
				var funcGetCallNumberHash = FuncGetCallNumberHash;

				if ( funcGetCallNumberHash == null || string.IsNullOrWhiteSpace( a_tel ) )
					return m_emptySearchResult;

				var hashSearch = funcGetCallNumberHash( a_tel );
				// Item1 is the hash of the searched number and is the lookup key; Item2 is a long
				// that keys the cached index, so entries built with one Item2 are only reused for
				// that same Item2.
				if ( string.IsNullOrWhiteSpace( hashSearch?.Item1 ) )
					return m_emptySearchResult;

				// 在清單成員有異動時清除快取，如果伺服器傳遞有傳遞通知的話
				var searchCacheTel = m_searchCacheTel ?? new Dictionary<long, (DateTime, Dictionary<string, ATThreadSafeList<CLSContact>>, Dictionary<CLSContact, IEnumerable<(string PhoneType, string PhoneHashcode)>>)>();

				// 刪除快取有一段時間，會被重新建立
				var cacheTimeout = DateTime.UtcNow + TimeSpan.FromHours( 5 );
				// Expired entries are removed before the lookup, so a stale index is rebuilt
				// instead of being reused. ToList copies the keys first because removing while
				// enumerating the dictionary would throw.
				searchCacheTel
					.Where( x => x.Value.CacheTimeout < DateTime.UtcNow )
					.ToList()
					.ForEach( x =>
						{
							searchCacheTel.Remove( x.Key );
						} );

				// 查詢快取中有沒有已經進行電話號碼找尋，如果有就取用快取資料
				if ( !searchCacheTel.TryGetValue( hashSearch.Item2, out var searchFormat ) )
				{
					// 準備一個查詢資料
					bool isComplete = true;
					// Every contact's phone hashes are computed once here and reused below, both
					// for the reverse index and for the per-field check during the search.
					var dictionarySingleContactSearch = CacheSortedContacts
						.ToDictionary( contact => contact, contact => contact.CreateCallNumberHashcodes( m_telSearchFields, funcGetCallNumberHash, hashSearch.Item2, CltLog ) );
					var hashSingleValueSearch = new Dictionary<string, ATThreadSafeList<CLSContact>>();
					foreach ( var contact in CacheSortedContacts )
					{
						// A contact with no hashes is left out of the index, and the whole index
						// is then marked incomplete, so it is used for this call but not cached.
						if ( !dictionarySingleContactSearch.TryGetValue( contact, out var hashcodes ) || hashcodes == null )
							isComplete = false; // 電話沒有設定或幾乎是在轉換hash碼時，有異常沒有取得hash碼資料的話
						else
						{
							foreach ( var hashcode in hashcodes )
							{
								// 可能有兩個聯絡人都有這個號碼管理
								if ( hashSingleValueSearch.TryGetValue( hashcode.PhoneHashcode, out var list ) )
									list.TryAdd( contact );
								else
									hashSingleValueSearch.Add( hashcode.PhoneHashcode, new ATThreadSafeList<CLSContact> { contact } );
							}
						}
					}
					// An incomplete index is still used for this search, so contacts whose hashes
					// failed are simply not found this time.
					searchFormat = (cacheTimeout, hashSingleValueSearch, dictionarySingleContactSearch);

					// 如果快取中的聯絡人都有被找到，就加到快取中
					if ( isComplete )
					{
						searchCacheTel.Add( hashSearch.Item2, searchFormat );
						// The dictionary is only published if no cache exists yet; when
						// m_searchCacheTel was already set, searchCacheTel is that same instance
						// and this has no effect.
						Interlocked.CompareExchange( ref m_searchCacheTel, searchCacheTel, null );
					}
				}

				// 查詢
				if ( !searchFormat.HashSingleValueSearch.TryGetValue( hashSearch.Item1, out var founded ) )
					return m_emptySearchResult;
				else
				{
					// a_request.SizeLimit
					int sizeLimit = a_request?.SizeLimit ?? int.MaxValue;
					// A missing, zero or negative SizeLimit means no limit.
					if ( sizeLimit <= 0 )
						sizeLimit = int.MaxValue;

					var searchFields = a_request?.SearchFields;

					foreach ( var contact in founded )
					{
						if ( contact.MatchGroup( a_searchOnlyInThisGroups ) )
						{
							// With SearchFields set, a contact matches only if the searched hash
							// is on a phone of a listed type. A match on some other phone type of
							// the same contact is dropped.
							if ( searchFields != null )
							{
								if ( !searchFormat.DictionarySingleContactSearch.TryGetValue( contact, out var hashcodes ) )
									continue;
								else if ( !hashcodes.Any( x => searchFields.Contains( x.PhoneType ) && x.PhoneHashcode == hashSearch.Item1 ) )
									continue;
							}

							if ( result == null )
								result = new List<CLSContact>();

							result.Add( contact );
							// Results keep the order of the index list, which follows
							// CacheSortedContacts order when it was built, so the limit keeps the
							// first sorted contacts.
							if ( result.Count >= sizeLimit )
								break;
						}
					}

					return result ?? m_emptySearchResult;
				}
			}
			catch ( Exception ex )
			{
				CltLog.ERROR( ex );
				// On failure, whatever was collected before the exception is returned rather than
				// nothing.
				return result ?? m_emptySearchResult;
			}
		}

		private class ContactComparer : IComparer<CLSContact>
		{
			private readonly List<Guid> m_groupOrder;
			private readonly Func<CLSContact, string> m_createSortString;

			public ContactComparer( Func<CLSContact, string> a_createSortString, IEnumerable<Guid> a_groupOrder = null )
			{
				m_createSortString = a_createSortString ?? throw new ArgumentNullException( nameof( a_createSortString ) );
				m_groupOrder = a_groupOrder?.ToList();
			}

			public int Compare( CLSContact x, CLSContact y )
			{
				// Null sorts before any contact.
				if ( x == y )
					return 0;
				else if ( x == null )
					return -1;
				else if ( y == null )
					return 1;
				else
				{
					// 如果有定義清單的時，依照清單進行顯示優先順序
					if ( m_groupOrder != null )
					{
						var indexOfX = -1;
						var indexOfY = -1;
						// Each contact ranks by its best (lowest) position among its groups in
						// m_groupOrder; -1 means none of its groups are listed.
						foreach ( var groupId in x.GroupIds )
						{
							var index = m_groupOrder.IndexOf( groupId );
							if ( index >= 0 && (indexOfX == -1 || indexOfX > index) )
							{
								indexOfX = index;
								if ( indexOfX == 0 )
									break;
							}
						}
						foreach ( var groupId in y.GroupIds )
						{
							var index = m_groupOrder.IndexOf( groupId );
							if ( index >= 0 && (indexOfY == -1 || indexOfY > index) )
							{
								// The scan of y stops early once its result against indexOfX
								// cannot change.
								indexOfY = index;
								if ( indexOfY == 0 )
									break;
								else if ( indexOfX == -1 )
									break;
								else if ( indexOfY < indexOfX )
									break;
							}
						}
						// Unlisted contacts (-1) sort before listed ones. Contacts with equal rank
						// fall through to the name comparison.
						if ( indexOfX != indexOfY )
							return indexOfX.CompareTo( indexOfY );
					}

					// 依照名稱進行排序
					return string.Compare( m_createSortString( x ), m_createSortString( y ) );
				}
			}
		}


		#region 搶先開啟在強制操作

		private async Task InitBeforeFirstUseAsync()
		{
			await GetAllAsync(false).ContinueWithThreadPool();
		}

		#endregion


		#region 同類群組刪除廣播的整合通知

		private class ConbineBroadcastHistory
		{
			public CLSContactList contactList;

			public HashSet<CLSGroup> addedGroups = new HashSet<CLSGroup>();

			public HashSet<Guid> removed = new HashSet<Guid>();

			/// <summary>
			/// Known groups are updated and the event is raised only when something was added or
			/// removed. Errors are logged and then rethrown to the awaiting caller.
			/// </summary>
			public async Task CheckForRaiseGroupsChanged()
			{
				try
				{
					// 有異動，通知
					if ( addedGroups.Count > 0 || removed.Count > 0 )
					{
						await contactList.SetKnownGroupsAsync(
								addedGroups.Select( a_group => a_group.Id ).ToList(),
								removed.ToList() )
							.ContinueWithThreadPool();

						ATCSServices.SaveInvoke( contactList.KnownServerGroupsChanged, contactList, new CLSKnownServerGroupsChangedEventArgs( addedGroups, removed ) );
					}
				}
				catch ( Exception ex )
				{
					CltLog.TRACE( ex );
					throw;
				}
			}
		}

		#endregion


#if false // second copy of InitFlag; CLSContactList.cs holds the one built
		/// <summary>
		/// CLSContactList class 使用時的選項
		/// </summary>
		[Flags]
		public enum InitFlag : UInt32
		{
			None = 0x00000000,

			/// <summary>沒有網路連線</summary>
			Offline = 0x00000001,

			/// <summary>網路連線透過WCF連線到伺服器</summary>
			Online = 0x00000002,

			/// <summary>
			/// Commander shares the value of Online, and Web equals Online | SaveOnlyOnServer, so
			/// testing one flag also matches its aliases.
			/// </summary>
			SaveOnlyOnServer = 0x00000010,

			/// <summary>網路連線</summary>
			Commander = 0x00000002,

			/// <summary>網路連線</summary>
			Web = 0x00000010 | 0x00000002,
		}
#endif
	}


	/// <summary>
	/// 查詢條件
	/// </summary>
	public class CLSSearchFilter
	{
		/// <summary>
		/// 僅搜尋以下群組的組員
		/// </summary>
		public HashSet<Guid> SearchOnlyInThisGroups
		{
			get;
			private set;
		}

		/// <summary>
		/// 僅搜尋以下群組的組員
		/// </summary>
		/// <param name="a_searchOnlyInOneGroup"></param>
		public CLSSearchFilter( Guid a_searchOnlyInOneGroup ) :
			this( new[] { a_searchOnlyInOneGroup } )
		{
		}

		/// <summary>
		/// 僅搜尋以下群組的組員
		/// </summary>
		/// <param name="a_searchOnlyInThisGroups"></param>
		public CLSSearchFilter( IEnumerable<Guid> a_searchOnlyInThisGroups )
		{
			SearchOnlyInThisGroups = new HashSet<Guid>( a_searchOnlyInThisGroups );
		}

		/// <summary>
		/// 僅搜尋以下群組的組員
		/// </summary>
		/// <param name="a_searchOnlyInThisGroups"></param>
		public CLSSearchFilter( IEnumerable<CLSGroup> a_searchOnlyInThisGroups )
		{
			SearchOnlyInThisGroups = new HashSet<Guid>( a_searchOnlyInThisGroups.Select( a_group => a_group.Id ) );
		}
	}
}
