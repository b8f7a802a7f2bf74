/*
 * Connects three COM event interfaces to .NET delegates through the connection-point protocol.
 * Each event provider holds a weak reference to the COM object that serves as the connection-point
 * container. The first add call looks up the connection point by interface GUID and creates an
 * empty helper list. Every add creates a new sink helper, registers it with Advise, stores the
 * returned cookie and one delegate on it, and keeps it in the list; the COM source then calls the
 * helper, which forwards to that delegate. Remove unadvises the first matching helper and releases
 * the connection point once none remain; every add and remove locks the provider.
 */
namespace CALBEREL.Atlas.Telephony {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM event sink that the source calls back. The provider's add methods give each helper one
	/// delegate, so its other callbacks return without doing anything.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _IPhonePBXSrvEvents_SinkHelper : _IPhonePBXSrvEvents {
		/// <summary>
		/// Set only by add_OnStartDataPath, and compared with Delegate.Equals when a handler is
		/// removed.
		/// </summary>
		public _IPhonePBXSrvEvents_OnStartDataPathEventHandler m_OnStartDataPathDelegate;
		public _IPhonePBXSrvEvents_OnStopDataPathEventHandler m_OnStopDataPathDelegate;
		public _IPhonePBXSrvEvents_OnSendDataEventHandler m_OnSendDataDelegate;
		/// <summary>
		/// Cookie that IConnectionPoint.Advise returned for this helper; Unadvise needs this exact
		/// value to disconnect it.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// Entry point for the COM source; when no delegate is set, the event is dropped silently.
		/// </summary>
		public void OnStartDataPath(string pathName, object pathData) {
			if (m_OnStartDataPathDelegate != null) {
				m_OnStartDataPathDelegate(pathName, pathData);
				return;
			}
		}

		public void OnStopDataPath(string pathName, object pathData) {
			if (m_OnStopDataPathDelegate != null) {
				m_OnStopDataPathDelegate(pathName, pathData);
				return;
			}
		}

		public void OnSendData(string pathName, string data, object pathData) {
			if (m_OnSendDataDelegate != null) {
				m_OnSendDataDelegate(pathName, data, pathData);
				return;
			}
		}

		/// <summary>
		/// Internal, so only the provider creates helpers; they start with a zero cookie and no
		/// delegates until an add method fills in one slot.
		/// </summary>
		internal _IPhonePBXSrvEvents_SinkHelper() {
			this.m_dwCookie = 0;
			this.m_OnStartDataPathDelegate = null;
			this.m_OnStopDataPathDelegate = null;
			this.m_OnSendDataDelegate = null;
		}
	}

	internal sealed partial class _IPhonePBXSrvEvents_EventProvider : _IPhonePBXSrvEvents_Event, IDisposable {
		/// <summary>
		/// Weak, so the provider does not keep the COM container alive; Init reads Target, so the
		/// container must still be reachable when the first handler is added.
		/// </summary>
		private System.WeakReference m_wkConnectionPointContainer;
		/// <summary>
		/// Holds every advised helper in add order; null before Init and again after the last
		/// handler is removed.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// A null value here is the signal that the add methods check before calling Init.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// The interface cast happens here, so a container without IConnectionPointContainer fails
		/// with InvalidCastException at construction instead of at the first add.
		/// </summary>
		public _IPhonePBXSrvEvents_EventProvider(System.Object container) {
			m_wkConnectionPointContainer = new System.WeakReference((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container);
		}

		/// <summary>
		/// Gets the connection point for the event interface named by the GUID below and starts an
		/// empty helper list; the add methods call it lazily while holding the lock.
		/// </summary>
		private void Init() {
			// The 16 bytes follow the Guid(byte[]) layout, with the first three groups stored
			// little-endian.
			System.Guid guid = new System.Guid(new byte[] { 0x35, 0xF8, 0xA6, 0x64, 0x3D, 0x39, 0x79, 0x49, 0xBC, 0x2A, 0x10, 0x1C, 0xF0, 0xE3, 0x4B, 0x0E });
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
			((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out pConnectionPoint);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pConnectionPoint;
			// Created together with the connection point, so both fields are null together or set
			// together.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call advises a separate helper, even for a delegate that is already attached, so a
		/// handler added twice runs twice and needs two removes.
		/// </summary>
		public void add_OnStartDataPath(_IPhonePBXSrvEvents_OnStartDataPathEventHandler depinTarg) {
			lock (this) {
				// No connection point is requested until a handler is actually attached.
				if (m_ConnectionPoint == null)
					Init();
				_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = new _IPhonePBXSrvEvents_SinkHelper();
				int dwCookie = 0;
				// The helper is added to the list only after Advise returns, so a throwing Advise
				// leaves nothing to undo.
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnStartDataPathDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Removes only the first helper whose start-path delegate equals depinTarg. A delegate
		/// that was never added, or any call made before the first add, changes nothing.
		/// </summary>
		public void remove_OnStartDataPath(_IPhonePBXSrvEvents_OnStartDataPathEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					// nFound is the count before removal; the loop breaks straight after RemoveAt,
					// so the old bound is never used once the entries shift.
					for (int i = 0; i < nFound; i++) {
						_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = (_IPhonePBXSrvEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Helpers for the other two events hold null in this slot, so they are
						// skipped. Delegate.Equals compares target and method, so an equal but
						// separately created delegate also matches.
						if ((EventSinkHelper.m_OnStartDataPathDelegate != null) && (EventSinkHelper.m_OnStartDataPathDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							// Uses the cookie saved at add time to stop the COM source from
							// calling this helper.
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							// nFound == 1 means the list held only this helper and is now empty.
							// Example: with two handlers attached, the first remove sees nFound 2
							// and keeps the connection point; the second sees nFound 1 and lands
							// here.
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								// Clearing both fields makes the next add run Init again, and any
								// remove before that does nothing.
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same flow as add_OnStartDataPath, but it fills the stop-path slot, so this helper
		/// forwards only OnStopDataPath.
		/// </summary>
		public void add_OnStopDataPath(_IPhonePBXSrvEvents_OnStopDataPathEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = new _IPhonePBXSrvEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnStopDataPathDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Matches on the stop-path slot only; a start-path or send-data handler that is the same
		/// delegate is left attached.
		/// </summary>
		public void remove_OnStopDataPath(_IPhonePBXSrvEvents_OnStopDataPathEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = (_IPhonePBXSrvEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnStopDataPathDelegate != null) && (EventSinkHelper.m_OnStopDataPathDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the send-data slot; the new helper forwards pathName, data and pathData unchanged.
		/// </summary>
		public void add_OnSendData(_IPhonePBXSrvEvents_OnSendDataEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = new _IPhonePBXSrvEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnSendDataDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Matches on the send-data slot only, then unadvises and, when this was the last helper,
		/// releases the connection point as the other removes do.
		/// </summary>
		public void remove_OnSendData(_IPhonePBXSrvEvents_OnSendDataEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhonePBXSrvEvents_SinkHelper EventSinkHelper = (_IPhonePBXSrvEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnSendDataDelegate != null) && (EventSinkHelper.m_OnSendDataDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}


		/// <summary>
		/// Runs Finalize on this instance through reflection, then GC.SuppressFinalize stops the
		/// collector from calling it a second time.
		/// </summary>
		public void Dispose() {
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}

namespace CALBEREL.Atlas.Telephony {
	using System;
	using System.Runtime.InteropServices;


	/// <summary>
	/// Sink for the aux-service interface, with two callbacks; a given helper carries only the
	/// delegate that its add method set.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IPhoneAuxSrvEvents_SinkHelper : _IPhoneAuxSrvEvents {
		public _IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler m_OnAuxSrvEventsActiveDelegate;
		public _IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler m_OnAuxSrvEventsChangeDelegate;
		public int m_dwCookie;
		public void OnAuxSrvEventsActive(int eventType, bool active) {
			if (m_OnAuxSrvEventsActiveDelegate != null) {
				m_OnAuxSrvEventsActiveDelegate(eventType, active);
				return;
			}
		}

		/// <summary>
		/// The three values are passed as plain objects and reach the delegate without any
		/// conversion.
		/// </summary>
		public void OnAuxSrvEventsChange(int eventType, object value1, object value2, object value3) {
			if (m_OnAuxSrvEventsChangeDelegate != null) {
				m_OnAuxSrvEventsChangeDelegate(eventType, value1, value2, value3);
				return;
			}
		}

		internal _IPhoneAuxSrvEvents_SinkHelper() {
			this.m_dwCookie = 0;
			this.m_OnAuxSrvEventsActiveDelegate = null;
			this.m_OnAuxSrvEventsChangeDelegate = null;
		}
	}

	internal sealed partial class _IPhoneAuxSrvEvents_EventProvider : _IPhoneAuxSrvEvents_Event, IDisposable {
		/// <summary>
		/// Uses the same weak container, lazy connection point and helper list as the path-event
		/// provider, with its own interface GUID.
		/// </summary>
		private System.WeakReference m_wkConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		public _IPhoneAuxSrvEvents_EventProvider(System.Object container) {
			m_wkConnectionPointContainer = new System.WeakReference((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container);
		}

		private void Init() {
			System.Guid guid = new System.Guid(new byte[] { 0xCE, 0x9D, 0xAC, 0x25, 0x9C, 0x54, 0x3B, 0x4A, 0x80, 0x29, 0x32, 0x59, 0x77, 0xE8, 0xD9, 0xE6 });
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
			((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out pConnectionPoint);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pConnectionPoint;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call advises a new helper that carries only the active-state delegate.
		/// </summary>
		public void add_OnAuxSrvEventsActive(_IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhoneAuxSrvEvents_SinkHelper EventSinkHelper = new _IPhoneAuxSrvEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnAuxSrvEventsActiveDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Matches on the active-state slot only; nFound == 1 below marks the removal of the final
		/// helper, which releases the connection point.
		/// </summary>
		public void remove_OnAuxSrvEventsActive(_IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhoneAuxSrvEvents_SinkHelper EventSinkHelper = (_IPhoneAuxSrvEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnAuxSrvEventsActiveDelegate != null) && (EventSinkHelper.m_OnAuxSrvEventsActiveDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each call advises a new helper that carries only the change delegate.
		/// </summary>
		public void add_OnAuxSrvEventsChange(_IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhoneAuxSrvEvents_SinkHelper EventSinkHelper = new _IPhoneAuxSrvEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnAuxSrvEventsChangeDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Unadvises the first helper with an equal change delegate; the same delegate attached to
		/// the active-state event stays connected.
		/// </summary>
		public void remove_OnAuxSrvEventsChange(_IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhoneAuxSrvEvents_SinkHelper EventSinkHelper = (_IPhoneAuxSrvEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnAuxSrvEventsChangeDelegate != null) && (EventSinkHelper.m_OnAuxSrvEventsChangeDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same reflective Finalize call and suppression as the path-event provider.
		/// </summary>
		public void Dispose() {
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}

namespace CALBEREL.Atlas.Telephony {
	using System;
	using System.Runtime.InteropServices;


	/// <summary>
	/// Sink for the snapshot interface, whose callbacks let a handler rewrite values in place.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IPhoneSnapShotEvents_SinkHelper : _IPhoneSnapShotEvents {
		public _IPhoneSnapShotEvents_OnEditCallNumberEventHandler m_OnEditCallNumberDelegate;
		public _IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler m_OnEditFeatureNumberDelegate;
		public int m_dwCookie;
		/// <summary>
		/// number, name and handled are ref, so a handler's changes go back to the COM caller; with
		/// no delegate, they return unchanged.
		/// </summary>
		public void OnEditCallNumber(PhoneSnapShot snapShot, int index, enumCallNumbers callNumber, ref string number, ref string name, ref bool handled) {
			if (m_OnEditCallNumberDelegate != null) {
				m_OnEditCallNumberDelegate(snapShot, index, callNumber, ref number, ref name, ref handled);
				return;
			}
		}

		/// <summary>
		/// Works like OnEditCallNumber but without a name; only number and handled can be changed.
		/// </summary>
		public void OnEditFeatureNumber(PhoneSnapShot snapShot, int index, enumFeatures feature, ref string number, ref bool handled) {
			if (m_OnEditFeatureNumberDelegate != null) {
				m_OnEditFeatureNumberDelegate(snapShot, index, feature, ref number, ref handled);
				return;
			}
		}

		internal _IPhoneSnapShotEvents_SinkHelper() {
			this.m_dwCookie = 0;
			this.m_OnEditCallNumberDelegate = null;
			this.m_OnEditFeatureNumberDelegate = null;
		}
	}

	internal sealed partial class _IPhoneSnapShotEvents_EventProvider : _IPhoneSnapShotEvents_Event, IDisposable {
		/// <summary>
		/// Same lifetime rules as the other providers: a weak container, a connection point created
		/// lazily, and helpers kept until their remove.
		/// </summary>
		private System.WeakReference m_wkConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		public _IPhoneSnapShotEvents_EventProvider(System.Object container) {
			m_wkConnectionPointContainer = new System.WeakReference((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container);
		}

		private void Init() {
			System.Guid guid = new System.Guid(new byte[] { 0x9F, 0x3F, 0xA8, 0x82, 0x1B, 0x56, 0x7C, 0x4D, 0x9A, 0x5E, 0x5E, 0x68, 0x12, 0x00, 0x56, 0xF8 });
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
			((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref guid, out pConnectionPoint);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pConnectionPoint;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Each call advises a new helper that carries only the call-number delegate, so handlers
		/// that are added twice edit twice.
		/// </summary>
		public void add_OnEditCallNumber(_IPhoneSnapShotEvents_OnEditCallNumberEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhoneSnapShotEvents_SinkHelper EventSinkHelper = new _IPhoneSnapShotEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnEditCallNumberDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Removes the first helper with an equal call-number delegate; when it was the only
		/// helper, both fields are reset so the next add runs Init again.
		/// </summary>
		public void remove_OnEditCallNumber(_IPhoneSnapShotEvents_OnEditCallNumberEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhoneSnapShotEvents_SinkHelper EventSinkHelper = (_IPhoneSnapShotEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnEditCallNumberDelegate != null) && (EventSinkHelper.m_OnEditCallNumberDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each call advises a new helper that carries only the feature-number delegate.
		/// </summary>
		public void add_OnEditFeatureNumber(_IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler depinTarg) {
			lock (this) {
				if (m_ConnectionPoint == null)
					Init();
				_IPhoneSnapShotEvents_SinkHelper EventSinkHelper = new _IPhoneSnapShotEvents_SinkHelper();
				int dwCookie = 0;
				m_ConnectionPoint.Advise(EventSinkHelper, out dwCookie);
				EventSinkHelper.m_dwCookie = dwCookie;
				EventSinkHelper.m_OnEditFeatureNumberDelegate = depinTarg;
				m_aEventSinkHelpers.Add(EventSinkHelper);
			}
		}

		/// <summary>
		/// Matches on the feature-number slot only; a missing delegate, or a call before any add,
		/// changes nothing.
		/// </summary>
		public void remove_OnEditFeatureNumber(_IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler depinTarg) {
			lock (this) {
				if (m_aEventSinkHelpers != null) {
					// Find the helper
					int nFound = m_aEventSinkHelpers.Count;
					for (int i = 0; i < nFound; i++) {
						_IPhoneSnapShotEvents_SinkHelper EventSinkHelper = (_IPhoneSnapShotEvents_SinkHelper)m_aEventSinkHelpers[i];
						if ((EventSinkHelper.m_OnEditFeatureNumberDelegate != null) && (EventSinkHelper.m_OnEditFeatureNumberDelegate.Equals(depinTarg))) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(EventSinkHelper.m_dwCookie);
							if (nFound == 1) {
								// Last one removed, so dispose the connection point
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Invokes Finalize through reflection, then suppresses the collector's own later call.
		/// </summary>
		public void Dispose() {
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}
