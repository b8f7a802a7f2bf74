/*
 * Caches and edits objects held by a telephony administration service and forwards admin requests
 * to it. ATTAdmin keeps three guid-keyed tables, each under its own lock: m_objects holds server
 * objects with the data categories the caller watches, m_newConfig holds config objects created
 * locally but not yet saved, and m_deleteConfig holds objects queued for deletion. Watch changes
 * are applied locally by ObjectData.SetWatch, which marks newly watched categories in NewWatch;
 * the update methods then fetch those categories through GetData and store them with SetData, and
 * removed trace watches are reported to the service through CloseWatch. Config additions, edits
 * and deletions stay local until SaveConfigObjects sends them in one SaveConfigData call, or until
 * a rollback drops them. The remaining methods forward single requests to the service, turning
 * null strings or arrays into empty ones where noted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony.Config
{
	public class ATTAdmin : IDisposable
	{
		/// <summary>
		/// Stays null when the constructor gets no container; every service call then fails in
		/// GetTelephonyAdmin(true), and Interface returns null.
		/// </summary>
		private readonly ATContractWrapper<ITelephonyAdmin> m_service;

		/// <summary>
		/// Set at the start of Dispose so a second Dispose call or a later finalizer run does
		/// nothing.
		/// </summary>
		private bool m_disposed;
		private bool m_bEvents;

		public ATTAdmin(Unity.IUnityContainer a_unity)
		{
			if (a_unity != null)
				m_service = ATContractWrapper<ITelephonyAdmin>.Create(a_unity);
		}

		/// <summary>
		/// Runs the same cleanup as Dispose, but passes false on to ATCSServices.SafeDispose.
		/// </summary>
		~ATTAdmin()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Asks the service to close this client's watches while the connection is still up, then
		/// disposes the wrapper. Any exception from the close request is swallowed so that disposal
		/// always reaches SafeDispose.
		/// </summary>
		private void Dispose(bool a_disposing)
		{
			if (!m_disposed)
			{
				m_disposed = true;

				if (m_service != null)
				{
					try
					{
						if (m_service.IsConnected)
							m_service.Interface.CloseWatch(null);
					}
					catch { }
				}

				ATCSServices.SafeDispose(m_service, a_disposing);
			}
		}

		/// <summary>
		/// With a_bThrow true, a missing or disconnected service raises ATTCltException, so callers
		/// can use the result without a null check; with false, the interface is returned as is, or
		/// null when no wrapper exists.
		/// </summary>
		private ITelephonyAdmin GetTelephonyAdmin(bool a_bThrow)
		{
			if (a_bThrow)
			{
				if (m_service == null || !m_service.IsConnected)
					throw new ATTCltException(ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj("ITelephonyAdmin"));
			}

			return m_service == null ? null : m_service.Interface;
		}

		public ITelephonyAdmin Interface   { get { return GetTelephonyAdmin(false); } }
		public ITelephonyAdmin InterfaceThrow   { get { return GetTelephonyAdmin(true); } }

		public bool EnableEvents
		{
			get { return m_bEvents; }
		}

		#region Watch objects

		/// <summary>
		/// Known server objects by guid, each with its watch bits and cached data; also the lock
		/// for all ObjectData found in it.
		/// </summary>
		private readonly Dictionary<ATGuid, ObjectData> m_objects = new Dictionary<ATGuid, ObjectData>();
		/// <summary>
		/// Config objects added by AddConfigObject and not yet saved, keyed by the guid assigned
		/// locally.
		/// </summary>
		private readonly Dictionary<ATGuid, ObjectData> m_newConfig = new Dictionary<ATGuid, ObjectData>();
		/// <summary>
		/// Objects queued by DeleteConfigObject; they stay here until SaveConfigObjects sees the
		/// deletion succeed or a rollback clears them.
		/// </summary>
		private readonly Dictionary<ATGuid, ATTAdminObjectData> m_deleteConfig = new Dictionary<ATGuid, ATTAdminObjectData>();

		#region class ObjectData

		/// <summary>
		/// Per-object watch state. Watch holds the categories the caller wants; NewWatch holds
		/// watched categories whose data is still to be fetched; NewConfig holds an edited or newly
		/// created config waiting for SaveConfigObjects.
		/// </summary>
		private class ObjectData
		{
			private ATTAdminObjectData m_data;
			public ATTAdminObjectWatch Watch { get; set; }
			public ATTAdminObjectWatch NewWatch { get; set; }
			public ATTAdminObjectState State { get; set; }
			public ATTConfigObjectSerial Config { get; set; }
			public ATTConfigObjectSerial NewConfig { get; set; }
			public ATTAdminPBXLineUsage[] PbxLineUsage { get; set; }
			public ATTAdminTableData PbxLineStateTrace { get; set; }
			public ATTAdminTableData PbxLineDebugTrace { get; set; }

			public ObjectData(ATTAdminObjectData a_data)
			{
				m_data=a_data;
				Watch = ATTAdminObjectWatch.Null;
				NewWatch = ATTAdminObjectWatch.Null;
			}

			// New=additional watch and Old=null
			public IntAdminObjectDataIN? RequestWatch(bool a_new)
			{
				// With a_new true only the pending bits are requested; with false all watched bits
				// are requested again so every cached category is refreshed.
				var set = NewWatch;
				if (!a_new)
					set |= Watch;
				if (set == ATTAdminObjectWatch.Null)
					return null;
				var req = new IntAdminObjectDataIN(m_data);
				req.Watch = set;
				return req;
			}

			/// <summary>
			/// Builds a save request only when an edit is pending; the request carries the Config
			/// watch bit together with the edited object.
			/// </summary>
			public IntAdminObjectDataIN? RequestConfig()
			{
				if (NewConfig == null)
					return null;
				var req = new IntAdminObjectDataIN(m_data);
				req.Watch = ATTAdminObjectWatch.Config;
				req.Config = NewConfig;
				return req;
			}

			public ATTAdminObjectData Data { get { return m_data; } }
			public ATGuid Guid { get { return m_data.Guid; } }
			public ATTAdminObject Type { get { return m_data.Type; } }
			public bool IsEmpty { get { return m_data.IsEmpty; } }

			/// <summary>
			/// Expects a single category; State, StateDetails and MaskState all read the one State
			/// field, and any other combination of bits gives null.
			/// </summary>
			public object GetData(ATTAdminObjectWatch a_maskValue)
			{
				switch (a_maskValue)
				{
					case ATTAdminObjectWatch.State:
					case ATTAdminObjectWatch.StateDetails:
					case ATTAdminObjectWatch.MaskState: return State;
					case ATTAdminObjectWatch.Config: return Config;
					case ATTAdminObjectWatch.PBXLineDebugTrace: return PbxLineDebugTrace;
					case ATTAdminObjectWatch.PBXLineStateTrace: return PbxLineStateTrace;
					case ATTAdminObjectWatch.PBXLineUsage: return PbxLineUsage;
					default: return null;
				}
			}

			// Case old=null and add=0 and remove=0 -> Watch=null and result=null
			public ATTAdminObjectWatch SetWatch(ATTAdminObjectWatch a_watchAdd, ATTAdminObjectWatch a_watchRemove)
			{
				// Bits are added first and removed second, so a bit present in both arguments ends
				// up cleared. Example: old = Config, add = PBXLineUsage, remove = Config gives
				// Watch = PBXLineUsage, clears Config and PbxLineUsage, puts PBXLineUsage into
				// NewWatch and returns Config.
				var old = Watch;
				Watch |= a_watchAdd;
				Watch &= ~a_watchRemove;

				// No change means no cached data is dropped and nothing needs closing on the
				// service.
				if (old == Watch)
					return ATTAdminObjectWatch.Null;

				// Each category follows the same rule: once unwatched its cached value is dropped,
				// and once newly watched its cached value is dropped and the bit is set in
				// NewWatch so the next RequestWatch(true) fetches it.
				if ((Watch & ATTAdminObjectWatch.Config) == 0)
					Config = null;
				else if ((old & ATTAdminObjectWatch.Config) == 0)
				{
					Config = null;
					NewWatch |= ATTAdminObjectWatch.Config;
				}

				if ((Watch & ATTAdminObjectWatch.MaskState) == 0)
					State = null;
				else if ((old & ATTAdminObjectWatch.MaskState) == 0)
				{
					State = null;
					// Only the state bits that are actually watched are marked as pending, not the
					// whole state mask.
					NewWatch |= Watch & ATTAdminObjectWatch.MaskState;
				}
				if ((Watch & ATTAdminObjectWatch.PBXLineUsage) == 0)
					PbxLineUsage = null;
				else if ((old & ATTAdminObjectWatch.PBXLineUsage) == 0)
				{
					PbxLineUsage = null;
					NewWatch |= ATTAdminObjectWatch.PBXLineUsage;
				}
				if ((Watch & ATTAdminObjectWatch.PBXLineStateTrace) == 0)
					PbxLineStateTrace = null;
				else if ((old & ATTAdminObjectWatch.PBXLineStateTrace) == 0)
				{
					PbxLineStateTrace = null;
					NewWatch |= ATTAdminObjectWatch.PBXLineStateTrace;
				}
				if ((Watch & ATTAdminObjectWatch.PBXLineDebugTrace) == 0)
					PbxLineDebugTrace = null;
				else if ((old & ATTAdminObjectWatch.PBXLineDebugTrace) == 0)
				{
					PbxLineDebugTrace = null;
					NewWatch |= ATTAdminObjectWatch.PBXLineDebugTrace;
				}
				// Returns the bits that were watched before and are not now; callers pass them to
				// CloseWatch.
				return old & ~Watch;
			}

			/// <summary>
			/// Stores a category only if it is both watched now and present in the reply, so data
			/// for a watch removed while the request was in flight is ignored; each stored category
			/// is also cleared from NewWatch.
			/// </summary>
			public void SetData(IntAdminObjectDataOUT a_data)
			{
				const ATTAdminObjectWatch maskConfig = ATTAdminObjectWatch.Config;
				const ATTAdminObjectWatch maskState = ATTAdminObjectWatch.MaskState;
				const ATTAdminObjectWatch maskUsage = ATTAdminObjectWatch.PBXLineUsage;
				const ATTAdminObjectWatch maskStateTrace = ATTAdminObjectWatch.PBXLineStateTrace;
				const ATTAdminObjectWatch maskDebug = ATTAdminObjectWatch.PBXLineDebugTrace;

				if ((Watch & a_data.Watch & maskConfig) != 0)
				{
					Config = a_data.Config;
					NewWatch &= ~maskConfig;
				}
				if ((Watch & a_data.Watch & maskState) != 0)
				{
					State = a_data.State;
					NewWatch &= ~maskState;
				}
				if ((Watch & a_data.Watch & maskUsage) != 0)
				{
					PbxLineUsage = a_data.PbxLineUsage;
					NewWatch &= ~maskUsage;
				}
				if ((Watch & a_data.Watch & maskStateTrace) != 0)
				{
					PbxLineStateTrace = a_data.PbxLineStateTrace;
					NewWatch &= ~maskStateTrace;
				}
				if ((Watch & a_data.Watch & maskDebug) != 0)
				{
					PbxLineDebugTrace = a_data.PbxLineDebugTrace;
					NewWatch &= ~maskDebug;
				}
			}
		}

		#endregion

		// Use Interface.GetObjects() if you want to get objects that are not watched
		// and do not have to be unwatched automatically.
		public List<ATTAdminObjectData> GetObjects(ATTAdminObject a_mask)
		{
			// Throws if the service is not connected.
			var service = GetTelephonyAdmin(true);
			ATTAdminObjectData[] objects;
			service.GetObjects(a_mask, out objects);
			var objs = new List<ATTAdminObjectData>();
			// An empty or null reply returns at once, so tracked objects are not pruned in that
			// case.
			if (objects == null || objects.Length == 0)
				return objs;

			// New objects are added with no watch, and existing entries keep their watch state and
			// cached data.
			lock (m_objects)
			{
				var foundGuids = new ATSearchListGuid();
				foreach (var obj in objects)
				{
					objs.Add(obj);
					foundGuids.Add(obj.Guid);
					if (!m_objects.ContainsKey(obj.Guid))
						m_objects.Add(obj.Guid, new ObjectData(obj));
				}
				// Tracked objects of a requested type that the service no longer returned are
				// dropped, so their watches and cached data disappear too; they are collected
				// first because m_objects cannot change while it is enumerated.
				var changed = new ATGuidCollection();
				foreach (var obj in m_objects.Values)
				{
					if ( (obj.Type & a_mask) !=0 && !foundGuids.Contains(obj.Guid))
						changed.Add(obj.Guid);
				}
				foreach (var guid in changed)
					m_objects.Remove(guid);
			}
			return objs;
		}

		/// <summary>
		/// Returns a snapshot; only objects of a type in a_mask with at least one watch bit are
		/// listed.
		/// </summary>
		public List<ATTAdminObjectData> GetWatchedObjects(ATTAdminObject a_mask)
		{
			var objs = new List<ATTAdminObjectData>();

			lock (m_objects)
			{
				foreach (var obj in m_objects.Values)
				{
					if ( (obj.Type & a_mask)!=0 && obj.Watch!=ATTAdminObjectWatch.Null)
						objs.Add(obj.Data);
				}
			}
			return objs;
		}

		/// <summary>
		/// Gives Null for a guid that is not tracked.
		/// </summary>
		public ATTAdminObjectWatch GetObjectWatch(ATGuid a_guid)
		{
			lock (m_objects)
			{
				ObjectData data;
				m_objects.TryGetValue(a_guid, out data);
				if (data != null)
					return data.Watch;
			}
			return ATTAdminObjectWatch.Null;
		}

		/// <summary>
		/// Accepts ATGuid or ATTAdminObjectData elements (see FindGuids); guids not in m_objects
		/// are skipped silently.
		/// </summary>
		public void SetObjectWatch(ICollection a_guids, ATTAdminObjectWatch a_watchAdd, ATTAdminObjectWatch a_watchRemove)
		{
			var removed = new Dictionary<ATTAdminObjectData, ATTAdminObjectWatch>();
			var guids = FindGuids(a_guids);
			lock (m_objects)
			{
				foreach (var guid in guids)
				{
					ObjectData data;
					if (m_objects.TryGetValue(guid, out data))
					{
						var bits = data.SetWatch(a_watchAdd, a_watchRemove);
						ATTAdminObjectWatch prev;
						// Merges removed bits when the same object shows up more than once in the
						// input.
						removed.TryGetValue(data.Data, out prev);
						removed[data.Data] = prev | bits;
					}
				}
			}
			// Called after the lock is released, so the remote close request does not hold
			// m_objects.
			CloseWatch(removed);
		}

		/// <summary>
		/// Unlike the collection overload, an untracked guid raises ArgumentException here.
		/// </summary>
		public void SetObjectWatch(ATGuid a_guid, ATTAdminObjectWatch a_watchAdd, ATTAdminObjectWatch a_watchRemove)
		{
			var removed = new Dictionary<ATTAdminObjectData, ATTAdminObjectWatch>();
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data)==false)
					throw new ArgumentException();
				removed.Add(data.Data, data.SetWatch(a_watchAdd, a_watchRemove));
			}
			CloseWatch(removed);
		}

		/// <summary>
		/// Like SetObjectWatch, but an unknown guid gets a new placeholder entry of a_type, so
		/// objects can be watched before GetObjects has listed them.
		/// </summary>
		public void CreateObjectWatch(ICollection a_guids, ATTAdminObject a_type, ATTAdminObjectWatch a_watchAdd, ATTAdminObjectWatch a_watchRemove)
		{
			var removed = new Dictionary<ATTAdminObjectData, ATTAdminObjectWatch>();
			// Only the four object kinds that have config data are accepted.
			switch (a_type)
			{
				case ATTAdminObject.PBXObject:
				case ATTAdminObject.PBXLineObject:
				case ATTAdminObject.DialParamObject:
				case ATTAdminObject.VirtualLineObject:
					break;
				default:
					throw new ArgumentOutOfRangeException("a_type");
			}
			var guids = FindGuids(a_guids);
			lock (m_objects)
			{
				foreach (var guid in guids)
				{
					ObjectData data;
					if (m_objects.TryGetValue(guid, out data) == false)
					{
						data = new ObjectData(new ATTAdminObjectData(guid, a_type));
						m_objects.Add(guid, data);
					}
					removed.Add(data.Data, data.SetWatch(a_watchAdd, a_watchRemove));
				}
			}
			CloseWatch(removed);
		}

		/// <summary>
		/// Single-guid form of CreateObjectWatch; same type check and placeholder creation.
		/// </summary>
		public void CreateObjectWatch(ATGuid a_guid, ATTAdminObject a_type, ATTAdminObjectWatch a_watchAdd, ATTAdminObjectWatch a_watchRemove)
		{
			var removed = new Dictionary<ATTAdminObjectData, ATTAdminObjectWatch>();
			switch (a_type)
			{
				case ATTAdminObject.PBXObject:
				case ATTAdminObject.PBXLineObject:
				case ATTAdminObject.DialParamObject:
				case ATTAdminObject.VirtualLineObject:
					break;
				default:
					throw new ArgumentOutOfRangeException("a_type");
			}
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data) == false)
				{
					data = new ObjectData(new ATTAdminObjectData(a_guid, a_type));
					m_objects.Add(a_guid, data);
				}
				removed.Add(data.Data, data.SetWatch(a_watchAdd, a_watchRemove));
			}
			CloseWatch(removed);
		}

		/// <summary>
		/// Clears every watch bit and all cached data, but changes local state only: the removed
		/// bits are not sent to the service.
		/// </summary>
		public void ClearObjectWatch()
		{
			lock (m_objects)
			{
				foreach (var data in m_objects.Values)
					data.SetWatch(ATTAdminObjectWatch.Null, ATTAdminObjectWatch.MaskAll);
			}
		}

		/// <summary>
		/// Returns cached data for one watched category of a tracked object; an unwatched category
		/// raises ATTConfigException.
		/// </summary>
		private object GetWatchData(ATGuid a_guid, ATTAdminObjectWatch a_watch)
		{
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data))
				{
					if ((data.Watch & a_watch) == 0)
						throw new ATTConfigException(ResX.Ids_InvalidWatchObj);

					// If the category is still pending, all pending categories are fetched first.
					// The lock taken again inside UpdateChangedWatchedObjects does not deadlock
					// because a C# lock can be re-entered by the same thread.
					if (data.GetData(a_watch) == null && (data.NewWatch & a_watch) != 0)
						UpdateChangedWatchedObjects();

					// Still null after the fetch means the service sent nothing for it, which is
					// reported as an empty-data error.
					if (data.GetData(a_watch) == null)
						throw new ATTConfigException(ResX.Ids_EmptyDatasObj);
					return data.GetData(a_watch);
				}
			}

			// An untracked guid can only be an unsaved new object, and those only have config
			// data.
			if (a_watch != ATTAdminObjectWatch.Config)
				throw new ArgumentException();
			lock (m_newConfig)
			{
				ObjectData data;
				if (m_newConfig.TryGetValue(a_guid, out data) == false)
					throw new ArgumentException();
				return data.NewConfig;
			}
		}

		public ATTAdminObjectState GetObjectState(ATGuid a_guid)
		{
			return (ATTAdminObjectState)GetWatchData(a_guid, ATTAdminObjectWatch.MaskState);
		}

		public ATTConfigObjectSerial GetConfigObject(ATGuid a_guid)
		{
			// Returns the result of Clone rather than the cached instance; edits go back through
			// ModifyConfigObject.
			var data = (ATTConfigObjectSerial)GetWatchData(a_guid, ATTAdminObjectWatch.Config);
			return (ATTConfigObjectSerial)data.Clone();
		}

		public ATTAdminPBXLineUsage[] GetPBXLineUsage(ATGuid a_guid)
		{
			return (ATTAdminPBXLineUsage[])GetWatchData(a_guid, ATTAdminObjectWatch.PBXLineUsage);
		}

		public ATTAdminTableData GetPBXLineStateTrace(ATGuid a_guid)
		{
			return (ATTAdminTableData)GetWatchData(a_guid, ATTAdminObjectWatch.PBXLineStateTrace);
		}

		public ATTAdminTableData GetPBXLineDebugTrace(ATGuid a_guid)
		{
			return (ATTAdminTableData)GetWatchData(a_guid, ATTAdminObjectWatch.PBXLineDebugTrace);
		}

		public ATTVarConfigInfo[] GetVarConfigInfo(ATTConfigObjectSerial a_object)
		{
			var service = GetTelephonyAdmin(true);
			ATTVarConfigInfo[] info;
			service.GetVarConfigInfo(a_object, out info);
			// A null reply becomes an empty array.
			if (info == null)
				info = new ATTVarConfigInfo[0];
			return info;
		}

		/// <summary>
		/// m_objects is checked first; a guid found there is decided by its pending edit alone, and
		/// a guid in neither table gives false.
		/// </summary>
		public bool HasModifiedConfigObject(ATGuid a_guid)
		{
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data))
					return data.NewConfig != null;
			}

			lock (m_newConfig)
			{
				ObjectData data1;
				if (m_newConfig.TryGetValue(a_guid, out data1))
					return data1.NewConfig != null;
			}

			return false;
		}

		/// <summary>
		/// Can return null for a tracked object with no pending edit; a guid in neither table
		/// raises ArgumentException.
		/// </summary>
		public ATTConfigObjectSerial GetModifiedConfigObject(ATGuid a_guid)
		{
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data))
					return data.NewConfig;
			}

			lock (m_newConfig)
			{
				ObjectData data;
				if (m_newConfig.TryGetValue(a_guid, out data))
					return data.NewConfig;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Fetches only the categories marked in NewWatch, that is, those watched but never loaded.
		/// </summary>
		public void UpdateChangedWatchedObjects()
		{
			var watch = new List<IntAdminObjectDataIN>();
			lock (m_objects)
			{
				foreach (var data in m_objects.Values)
				{
					var set = data.RequestWatch(true);
					if (set!=null)
						watch.Add(set.Value);
				}
			}
			DoUpdateWatchedObjects(watch);
		}

		/// <summary>
		/// Refetches every watched category of the listed objects; untracked guids are skipped.
		/// </summary>
		public void UpdateWatchedObjects(ICollection a_guids)
		{
			var watch = new List<IntAdminObjectDataIN>();
			var guids = FindGuids(a_guids);
			lock (m_objects)
			{
				foreach (var guid in guids)
				{
					ObjectData data;
					if (m_objects.TryGetValue(guid, out data))
					{
						var set = data.RequestWatch(false);
						if (set != null)
							watch.Add(set.Value);
					}
				}
			}
			DoUpdateWatchedObjects(watch);
		}

		public void UpdateWatchedObjects(ATTAdminObject a_mask, ATTAdminObjectWatch a_watch)
		{
			var watch = new List<IntAdminObjectDataIN>();
			lock (m_objects)
			{
				foreach (var data in m_objects.Values)
				{
					// An object is chosen when it shares a bit with a_watch, but the request then
					// covers all of its watched categories, not only those in a_watch.
					if ( (data.Type & a_mask)!=0 && (data.Watch & a_watch) != 0)
					{
						var set = data.RequestWatch(false);
						if (set != null)
							watch.Add(set.Value);
					}
				}
			}
			DoUpdateWatchedObjects(watch);
		}

		public void UpdateWatchedObjects()
		{
			UpdateWatchedObjects(ATTAdminObject.MaskAll, ATTAdminObjectWatch.MaskAll);
		}
		#endregion

		#region Config objects

		/// <summary>
		/// Keeps a reference to a_object as the pending edit, trying saved objects before unsaved
		/// new ones; a guid in neither table raises ArgumentException. Nothing is sent until
		/// SaveConfigObjects.
		/// </summary>
		public void ModifyConfigObject(ATTConfigObjectSerial a_object)
		{
			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_object.Guid, out data))
				{
					data.NewConfig = a_object;
					return;
				}
			}

			lock (m_newConfig)
			{
				ObjectData data;
				if (m_newConfig.TryGetValue(a_object.Guid, out data))
				{
					data.NewConfig = a_object;
					return;
				}
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Builds an object with an empty guid and the minimum timestamp, as AddConfigObject
		/// requires. A PBX object gets one var config entry; an unknown type raises
		/// ArgumentException.
		/// </summary>
		public ATTConfigObjectSerial NewConfigObject(ATTConfigObject a_type)
		{
			ATTConfigObjectSerial obj = null;
			switch (a_type)
			{
				case ATTConfigObject.PBXObject:
					obj = new ATTPBXObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue, "");
					((ATTPBXObjectSerial)obj).PBXLineVarConfig.Add(new ATTVarConfigObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue));
					break;
				case ATTConfigObject.PBXLineObject:
					obj = new ATTPBXLineObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue, "");
					break;
				case ATTConfigObject.DialParamObject:
					obj = new ATTDialParamObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue);
					break;
				case ATTConfigObject.VirtualLineObject:
					obj = new ATTVirtualLineObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue);
					break;
			}

			if (obj == null)
				throw new ArgumentException();
			return obj;
		}

		/// <summary>
		/// Turns an existing config object into one that AddConfigObject accepts by clearing its
		/// guid and timestamp, including those of a PBX's var config entries, and makes sure a PBX
		/// keeps at least one var config entry.
		/// </summary>
		public static void ResetToNewConfigObject(ATTConfigObjectSerial a_object)
		{
			if (a_object == null)
				throw new ArgumentNullException("a_object");
			a_object.SetGuid(ATGuid.EmptyGuid());
			a_object.ModifyTimeStamp = DateTime.MinValue;
			var pbx = a_object as ATTPBXObjectSerial;
			if (pbx != null)
			{
				foreach (ATTConfigObjectSerial obj in pbx.PBXLineVarConfig)
				{
					obj.SetGuid(ATGuid.EmptyGuid());
					obj.ModifyTimeStamp = DateTime.MinValue;
				}
				if (pbx.PBXLineVarConfig.Count == 0)
					pbx.PBXLineVarConfig.Add(new ATTVarConfigObjectSerial(ATGuid.EmptyGuid(), DateTime.MinValue));
				pbx.ResetLineAddressTrk();
			}
			else
			{
				var pbxLine = a_object as ATTPBXLineObjectSerial;
				if (pbxLine != null)
					pbxLine.ResetLineAddressTrk();
			}
		}

		/// <summary>
		/// Maps the config object kind to the matching admin object kind; null or any other kind
		/// gives Null.
		/// </summary>
		public static ATTAdminObject GetAdminObjectType(ATTConfigObjectSerial a_object)
		{
			if (a_object == null)
				return ATTAdminObject.Null;
			switch (a_object.Type)
			{
				case ATTConfigObject.PBXObject:
					return ATTAdminObject.PBXObject;
				case ATTConfigObject.PBXLineObject:
					return ATTAdminObject.PBXLineObject;
				case ATTConfigObject.DialParamObject:
					return ATTAdminObject.DialParamObject;
				case ATTConfigObject.VirtualLineObject:
					return ATTAdminObject.VirtualLineObject;
			}
			return ATTAdminObject.Null;
		}

		/// <summary>
		/// Compares exact types, so a subclass of one of the four serial types gives Null.
		/// </summary>
		public static ATTAdminObject GetAdminObjectType<T>() where T : ATTConfigObjectSerial
		{
			var type = typeof(T);
			if (type == typeof(ATTPBXObjectSerial))
				return ATTAdminObject.PBXObject;
			if (type == typeof(ATTPBXLineObjectSerial))
				return ATTAdminObject.PBXLineObject;
			if (type == typeof(ATTDialParamObjectSerial))
				return ATTAdminObject.DialParamObject;
			if (type == typeof(ATTVirtualLineObjectSerial))
				return ATTAdminObject.VirtualLineObject;
			return ATTAdminObject.Null;
		}

		/// <summary>
		/// The object must have an empty guid and a config kind. A new guid is written into the
		/// passed object itself, and the object is held in m_newConfig until SaveConfigObjects
		/// sends it.
		/// </summary>
		public ATTAdminObjectData AddConfigObject(ATTConfigObjectSerial a_object)
		{
			if (a_object == null)
				throw new ArgumentNullException("a_object");
			if (!a_object.Guid.IsEmptyGuid)
				throw new ArgumentException();

			var type = GetAdminObjectType(a_object);
			if (type == ATTAdminObject.Null)
				throw new ArgumentException();

			lock (m_newConfig)
			{
				a_object.SetGuid(ATGuid.NewGuid());
				var data = new ObjectData(new ATTAdminObjectData(a_object.Guid, type));
				data.NewConfig = a_object;
				m_newConfig.Add(a_object.Guid, data);
				return new ATTAdminObjectData(a_object.Guid, type);
			}
		}

		/// <summary>
		/// An unsaved new object is simply dropped. Otherwise the guid must be a tracked object of
		/// a config type, or ArgumentException is raised; it is then queued once, a repeated call
		/// changes nothing, and the deletion is sent by SaveConfigObjects.
		/// </summary>
		public void DeleteConfigObject(ATGuid a_guid)
		{
			lock (m_newConfig)
			{
				if (m_newConfig.Remove(a_guid))
					return;
			}

			ObjectData obj=null;
			lock (m_objects)
			{
				m_objects.TryGetValue(a_guid, out obj);
			}
			if (obj == null || (obj.Type & ATTAdminObject.MaskConfig) == 0)
				throw new ArgumentException();

			lock (m_deleteConfig)
			{
				if (m_deleteConfig.ContainsKey(a_guid))
					return;
				m_deleteConfig.Add(a_guid, obj.Data);
			}
		}

		/// <summary>
		/// When set, the map returned by SaveConfigObjects keeps the saved config objects and gets
		/// an "Unknown error" entry for each request that the reply does not mention.
		/// </summary>
		public bool EnableSaveConfigObjectsReturnData { get; set; }

		public bool SaveConfigObjectsReturnDataSupported
		{
			get
			{
				var service = m_service;
				// The service's client version number is compared against 122.
				return service != null && (int)service.ClientVersion >= 122;
			}
		}

		/// <summary>
		/// Sends all pending edits, new objects and deletions in one request and merges the reply.
		/// In the reply map a deleted guid present means failure, while for saved or new objects an
		/// ATTConfigObjectSerial value means success; entries that fail stay pending for a later
		/// save or rollback.
		/// </summary>
		public ATMapGuidToObject SaveConfigObjects()
		{
			var saveObjects = new List<IntAdminObjectDataIN>();
			var newConfigs = new List<IntAdminObjectDataIN>();
			var delConfigs = new List<ATTAdminObjectData>();

			lock (m_objects)
			{
				foreach (var data in m_objects.Values)
				{
					var ret = data.RequestConfig();
					if (ret != null)
						saveObjects.Add(ret.Value);
				}
			}
			lock (m_newConfig)
			{
				foreach (var data in m_newConfig.Values)
				{
					var req = data.RequestConfig();
					if (req != null)
						newConfigs.Add(req.Value);
				}
			}
			lock (m_deleteConfig)
			{
				foreach (var del in m_deleteConfig.Values)
					delConfigs.Add(del);
			}

			// The three lists are collected under separate locks and the remote call runs with no
			// lock held, so tables can change between collection and merge.
			var service = GetTelephonyAdmin(true);
			ATMapGuidToObject map;
			service.SaveConfigData(saveObjects.ToArray(), newConfigs.ToArray(), delConfigs.ToArray(), out map);

			var handledConfigGuids = new ATGuidCollection();
			var understoodData = new List<IntAdminObjectDataIN>();

			lock (m_deleteConfig)
			{
				foreach (var del in delConfigs)
				{
					// A deletion that the map does not mention is taken as done: it leaves the
					// queue and, further down, m_objects.
					var result = map.Contains(del.Guid);
					if (result)
						continue;
					m_deleteConfig.Remove(del.Guid);
					handledConfigGuids.Add(del.Guid);
				}
			}
			lock (m_newConfig)
			{
				foreach (var data in newConfigs)
				{
					var result = map.Contains(data.Guid);
					if (!result)
					{
						if (EnableSaveConfigObjectsReturnData)
							map.Add(data.Guid, new Exception("Unknown error"));
						continue;
					}
					// A value that is not a config object leaves the new object in m_newConfig; on
					// success the entry moves out and is rebuilt from the returned object and its
					// guid.
					var cfg = map[data.Guid] as ATTConfigObjectSerial;

					if (cfg != null)
					{
						if (!EnableSaveConfigObjectsReturnData)
							map.Remove(data.Guid);
						m_newConfig.Remove(data.Guid);
						var newData = new IntAdminObjectDataIN(new ATTAdminObjectData(cfg.Guid, data.Data.Type));
						newData.Watch = ATTAdminObjectWatch.Config;
						newData.Config = cfg;
						understoodData.Add(newData);
					}
				}
			}
			lock (m_objects)
			{
				foreach (var data in saveObjects)
				{
					var result = map.Contains(data.Guid);
					if (!result)
					{
						if (EnableSaveConfigObjectsReturnData)
							map.Add(data.Guid, new Exception("Unknown error"));
						continue;
					}
					var cfg = map[data.Guid] as ATTConfigObjectSerial;
					if (cfg != null)
					{
						if (!EnableSaveConfigObjectsReturnData)
							map.Remove(data.Guid);
						var newData = new IntAdminObjectDataIN(new ATTAdminObjectData(cfg.Guid, data.Data.Type));
						newData.Watch = ATTAdminObjectWatch.Config;
						newData.Config = cfg;
						understoodData.Add(newData);
					}
				}

				// Objects saved for the first time are added already watched for Config. For
				// existing ones the pending edit is dropped, the returned config is kept only if
				// its timestamp is newer, and SetWatch makes sure Config is watched; if it was
				// not, SetWatch clears Config again and marks it pending.
				foreach (var data in understoodData)
				{
					ObjectData obj;
					if (!m_objects.TryGetValue(data.Guid, out obj))
					{
						obj = new ObjectData(data.Data);
						obj.Watch = ATTAdminObjectWatch.Config;
						obj.Config = data.Config;
						m_objects.Add(data.Guid, obj);
					}
					else
					{
						obj.NewConfig = null;
						if (obj.Config == null || data.Config.ModifyTimeStamp>obj.Config.ModifyTimeStamp)
							obj.Config = data.Config;
						obj.SetWatch(ATTAdminObjectWatch.Config, ATTAdminObjectWatch.Null); // Update NewWatch
					}
				}

				foreach (var key in handledConfigGuids)
					m_objects.Remove(key);
			}

			try
			{
				// Refetches config for all saved objects. A failure here does not undo the save;
				// it is reported in the map under the empty guid.
				DoUpdateWatchedObjects(understoodData);
			}
			catch (Exception e)
			{
				map.Add(ATGuid.EmptyGuid(), e);
			}
			return map;
		}

		/// <summary>
		/// Discards every pending deletion, new object and edit locally; nothing is sent to the
		/// service.
		/// </summary>
		public void RollbackConfigObjects()
		{
			lock (m_deleteConfig)
			{
				m_deleteConfig.Clear();
			}
			lock (m_newConfig)
			{
				m_newConfig.Clear();
			}

			lock (m_objects)
			{
				foreach (var obj in m_objects.Values)
					obj.NewConfig = null;
			}
		}

		/// <summary>
		/// Same as RollbackConfigObjects for one guid; the guid is removed from whichever tables
		/// hold it.
		/// </summary>
		public void RollbackConfigObject(ATGuid a_guid)
		{
			lock (m_deleteConfig)
			{
				m_deleteConfig.Remove(a_guid);
			}
			lock (m_newConfig)
			{
				m_newConfig.Remove(a_guid);
			}

			lock (m_objects)
			{
				ObjectData data;
				if (m_objects.TryGetValue(a_guid, out data))
					data.NewConfig = null;
			}
		}

		public ATTAdminActionState RestartPBX(ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.RestartPBX(a_guidPBX, a_action, a_timeout, out a_state, out ret);
			return ret;
		}

		public ATTAdminActionState StopPBX(ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			// GetTelephonyAdmin(true) above already guarantees m_service is set; services whose
			// client version is below 124 get NotSupportedException.
			if ((int)m_service.ClientVersion < 124)
				throw new NotSupportedException();
			ATTAdminActionState ret;
			service.StopPBX(a_guidPBX, a_action, a_timeout, out a_state, out ret);
			return ret;
		}

		/// <summary>
		/// Shares RestartPBXLine with TestPBXLine; the two methods differ only in the two boolean
		/// arguments, here true and false.
		/// </summary>
		public ATTAdminActionState ReopenPBXLine(ATGuid a_guidPBXLine, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.RestartPBXLine(a_guidPBXLine, a_action, a_timeout, true, false, out a_state, out ret);
			return ret;
		}

		public ATTAdminActionState StopXccService(ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.StopXccService(a_guidPBX, a_action, a_timeout, out a_state, out ret);
			return ret;
		}

		public ATTAdminActionState StartXccService(ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			if ((int)m_service.ClientVersion < 124)
				throw new NotSupportedException();
			ATTAdminActionState ret;
			service.StartXccService(a_guidPBX, a_action, a_timeout, out a_state, out ret);
			return ret;
		}

		public ATTAdminActionState XccGetExternalIP(ATGuid a_guidPBX, ATTAdminAction a_action, TimeSpan a_timeout, string a_stunServer, out ATTAdminObjectState a_state, out System.Net.IPAddress a_externalIp)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.XccGetExternalIP(a_guidPBX, a_action, a_timeout, a_stunServer, out a_state, out a_externalIp, out ret);
			return ret;
		}

		/// <summary>
		/// Same service call as ReopenPBXLine, with the boolean arguments swapped to false and
		/// true.
		/// </summary>
		public ATTAdminActionState TestPBXLine(ATGuid a_guidPBXLine, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.RestartPBXLine(a_guidPBXLine, a_action, a_timeout, false, true, out a_state, out ret);
			return ret;
		}

		public ATTAdminActionState CreatePBXLines(ATGuid a_guidPBX, ATTAdminAction a_action, out string a_info, out string a_protocoll)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminActionState ret;
			service.CreatePBXLines(a_guidPBX, a_action, out a_info, out a_protocoll, out ret);
			if (a_info == null)
				a_info = "";
			if (a_protocoll == null)
				a_protocoll = "";
			return ret;
		}

		/// <summary>
		/// Non-null flags are appended to a_options as the integer options AddTapiEnumFlags and
		/// RemoveTapiEnumFlags before the call.
		/// </summary>
		public ATTAdminActionState CreatePBXLines(ATGuid a_guidPBX, ATTAdminAction a_action, ATTPBXTapiEnumFlags? a_addFlags, ATTPBXTapiEnumFlags? a_removeFlags, string a_options, out string a_info, out string a_protocoll)
		{
			var service = GetTelephonyAdmin(true);
			if (a_addFlags != null)
				ATTCltRoot.AddOptionInt(ref a_options, "AddTapiEnumFlags", (int)a_addFlags.Value);
			if (a_removeFlags != null)
				ATTCltRoot.AddOptionInt(ref a_options, "RemoveTapiEnumFlags", (int)a_removeFlags.Value);
			ATTAdminActionState ret;
			service.CreatePBXLines(a_guidPBX, a_action, a_options, out a_info, out a_protocoll, out ret);
			if (a_info == null)
				a_info = "";
			if (a_protocoll == null)
				a_protocoll = "";
			return ret;
		}

		/// <summary>
		/// Null name and protocol outputs become empty strings; the returned line is passed on as
		/// is.
		/// </summary>
		public ATTPBXLineObjectSerial AutoConfigPBXLine(object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags, out string a_protocoll, out string a_pbxName, out string a_dialParamName)
		{
			var service = GetTelephonyAdmin(true);
			ATTPBXLineObjectSerial line;
			service.AutoConfigPBXLine(a_pbx, a_dialParam, a_sNumber, a_flags, out a_protocoll, out line, out a_pbxName, out a_dialParamName);
			if (a_pbxName == null)
				a_pbxName = "";
			if (a_dialParamName == null)
				a_dialParamName = "";
			if (a_protocoll == null)
				a_protocoll = "";
			return line;
		}

		public ATTAdminTAPILineInfo[] GetTAPILines(ATGuid a_guidPBX, bool a_bRefreshCache)
		{
			var service = GetTelephonyAdmin(true);
			ATTAdminTAPILineInfo[] lines;
			service.GetTAPILines(a_guidPBX, a_bRefreshCache, out lines);
			if (lines == null)
				lines = new ATTAdminTAPILineInfo[0];
			return lines;
		}

		/// <summary>
		/// Unlike GetTAPILines, a null reply is returned unchanged.
		/// </summary>
		public ATTPBXDeviceType[] GetPBXDeviceTypes(ATGuid a_guidPBX, string[] a_addresses)
		{
			var service = GetTelephonyAdmin(true);
			ATTPBXDeviceType[] device;
			service.GetPBXDeviceTypes(a_guidPBX, a_addresses, out device);
			return device;
		}

		/// <summary>
		/// Asks for a single address; false when the reply is null or empty or its first entry
		/// shares no bit with a_mask.
		/// </summary>
		public bool IsValidPBXDevice(ATGuid a_guidPBX, string a_address, ATTPBXDeviceType a_mask)
		{
			var service = GetTelephonyAdmin(true);
			var arr = new string[] { a_address };
			ATTPBXDeviceType[] device;
			service.GetPBXDeviceTypes(a_guidPBX, arr, out device);
			if (device == null || device.Length == 0 || (device[0] & a_mask) == 0)
				return false;
			return true;
		}

		public ATTInternalNumberType GetNumberType(ATTCallNumber a_number)
		{
			var service = GetTelephonyAdmin(true);
			return service.GetNumberType(a_number);
		}

		public ATTInternalNumberType GetNumberTypeExtended(ATTCallNumber a_number, out ATGuid a_pbxGuid)
		{
			var service = GetTelephonyAdmin(true);
			return service.GetNumberTypeExtended(a_number, out a_pbxGuid);
		}

		public Tuple<string, string, DateTime>[] FindPBXLog(ATGuid a_guidPBX, DateTime? a_time = null, bool a_wholeDay = false, bool a_findAll = false)
		{
			var service = GetTelephonyAdmin(true);
			return service.FindPBXLog(a_guidPBX, a_time, a_wholeDay, a_findAll);
		}

		public bool FlushPBXLog(ATGuid a_guidPBX)
		{
			var service = GetTelephonyAdmin(true);
			return service.FlushPBXLog(a_guidPBX);
		}

		public bool DeletePBXLog(ATGuid a_guidPBX, bool a_deleteActive = true, bool a_deleteRecent = false)
		{
			var service = GetTelephonyAdmin(true);
			return service.DeletePBXLog(a_guidPBX, a_deleteActive, a_deleteRecent);
		}

		public string DownloadPBXLog(ATGuid a_guidPBX, DateTime? a_time = null, bool a_wholeDay = false, bool a_addConfig = true, bool a_addDialparams = true)
		{
			var service = GetTelephonyAdmin(true);
			return service.DownloadPBXLog(a_guidPBX, a_time, a_wholeDay, a_addConfig, a_addDialparams);
		}

		/// <summary>
		/// Gives a text only for FreeSwitch PBXs: a non-empty XccSatelliteGuid takes precedence
		/// over XccRemote being true, and with neither the local text is returned. Other PBX types
		/// and null give an empty string.
		/// </summary>
		public static string GetPbxInfo(ATTPBXObjectSerial a_pbx)
		{
			if (a_pbx == null)
				return string.Empty;
			ATGuid guid = new ATGuid();
			if (a_pbx.PBXType == ATTPBXType.FreeSwitch)
			{
				if (ATGuid.TryParse(a_pbx.VarConfig["XccSatelliteGuid"], ref guid) && !guid.IsEmptyGuid)
				{
					return "XCC-Linux Satellite (" + a_pbx
						.VarConfig["FreeSwitchHost"];
				}
				bool remote;
				if (bool.TryParse(a_pbx.VarConfig["XccRemote"], out remote) && remote)
				{
					return "XCC-Windows Remote (" + a_pbx
						.VarConfig["FreeSwitchHost"];
				}
				return "XCC-Windows Local";
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns at once on an empty list, so nothing checks the connection then. The reply is
		/// applied to objects that are still tracked; guids removed meanwhile are ignored.
		/// </summary>
		private void DoUpdateWatchedObjects(List<IntAdminObjectDataIN> a_objects)
		{
			if (a_objects.Count == 0)
				return;
			var service = GetTelephonyAdmin(true);
			IntAdminObjectDataOUT[] objects;
			service.GetData(a_objects.ToArray(), out objects);
			lock (m_objects)
			{
				foreach (var obj in objects)
				{
					ObjectData data;
					if (m_objects.TryGetValue(obj.Guid, out data))
						data.SetData(obj);
				}
			}
		}
		#endregion

		#region Close watch

		/// <summary>
		/// Keeps ATGuid elements and the guids of ATTAdminObjectData elements; elements of any
		/// other type are skipped.
		/// </summary>
		private ATGuidCollection FindGuids(ICollection a_guids)
		{
			var guids = new ATGuidCollection();
			foreach (var obj in a_guids)
			{
				try
				{
					if (obj is ATGuid)
					{
						guids.Add((ATGuid)obj);
						continue;
					}
				}
				catch { }

				try
				{
					if (obj is ATTAdminObjectData)
					{
						var data = (ATTAdminObjectData)obj;
						guids.Add(data.Guid);
					}
				}
				catch { }
			}
			return guids;
		}

		/// <summary>
		/// Reports only objects whose removed bits include a trace bit, sending all of that
		/// object's removed bits. The non-throwing getter and the empty catch mean a disconnected
		/// service or a failed call is ignored.
		/// </summary>
		private void CloseWatch(Dictionary<ATTAdminObjectData, ATTAdminObjectWatch> a_removed)
		{
			var watch = new List<IntAdminObjectDataIN>();
			try
			{
				foreach (var obj in a_removed)
				{
					if ((obj.Value & ATTAdminObjectWatch.MaskTrace) != 0)
					{
						var item = new IntAdminObjectDataIN(obj.Key);
						item.Watch = obj.Value;
						watch.Add(item);
					}
				}
				var service = GetTelephonyAdmin(false);
				if (service != null)
					service.CloseWatch(watch.ToArray());
			}
			catch {}
		}
		#endregion
	}
}
