/*
 * Keeps one virtual directory's endpoint objects and endpoint configuration objects in two
 * GUID-keyed maps, guarded by a single reader-writer lock. New objects come from EndpointFactory,
 * subscribe to their completion events, and are then registered. Lifecycle changes are requested
 * by setting ActiveTask, and the shutdown and remove handlers take entries out of the maps once
 * the objects report completion. BeginShutdown stops the five-minute timer started by the
 * constructor and requests shutdown or removal of everything; CheckShutdownDone turns true once
 * both maps are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Linq;
using CALBEREL.Atlas.Security;
using static CALBEREL.Atlas.VDir.Log;
using CALBEREL.Atlas.VDir.Exceptions;
using System.Collections.Concurrent;

namespace CALBEREL.Atlas.VDir.Endpoint
{
	/// <summary>
	/// Manager of <see cref="VDEndpointBase"/> objects.
	/// </summary>
	internal class EndpointManager
	{
		/// <summary>
		/// Created by StartTimer and set to null by StopTimer, so after shutdown a later StartTimer
		/// call would build a fresh timer.
		/// </summary>
		private System.Timers.Timer m_timer;

		/// <summary>
		/// Passed to every factory call; its State decides whether CreateEndpoint activates a new
		/// endpoint at once.
		/// </summary>
		private readonly VirtualDirectory	m_vd;
		/// <summary>
		/// One lock covers both maps: writers add or remove entries and set ActiveTask, readers
		/// look up or copy keys.
		/// </summary>
		private readonly ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();
		/// <summary>
		/// Keyed by the serial's GUID given to CreateEndpoint; entries leave only through the
		/// shutdown and remove completion handlers.
		/// </summary>
		private readonly Dictionary<ATGuid, VDEndpointBase> m_endpoints = new Dictionary<ATGuid, VDEndpointBase>();
		/// <summary>
		/// Keyed by each configuration object's own Guid; entries leave through
		/// endpointConfig_ShutdownTaskDone.
		/// </summary>
		private readonly Dictionary<ATGuid, VDEndpointConfigBase> m_endpointConfigs = new Dictionary<ATGuid, VDEndpointConfigBase>();

		/// <summary>
		/// Constructor.
		/// </summary>
		public EndpointManager(VirtualDirectory a_vd)
		{
			m_vd = a_vd;
			// The timer starts at construction, so periodic checks run before Activate is ever
			// called.
			StartTimer();
		}

		/// <summary>
		/// Activates all managed <see cref="VDEndpointBase"/> objects.
		/// </summary>
		public void Activate()
		{
			// The write lock keeps handlers from removing entries while the key collection is
			// enumerated, which would make the foreach throw.
			m_rwLock.EnterWriteLock();
			try
			{
				foreach (ATGuid guid in m_endpoints.Keys)
				{
					m_endpoints[guid].ActiveTask = VDTask.Activate;
				}
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Tells all managed <see cref="VDEndpointBase"/> objects to shutdown their processes.
		/// </summary>
		public void BeginShutdown(bool a_remove)
		{
			// Stopped first so no periodic check walks the maps during shutdown.
			StopTimer();

			m_rwLock.EnterWriteLock();
			try
			{
				if (m_endpointConfigs.Count > 0)
				{
					// Each Dispose failure is logged and the loop goes on, so one faulty object
					// doesn't stop the others; entries stay until their ShutdownTaskDone handler
					// removes them.
					foreach (VDEndpointConfigBase endpointConfig in m_endpointConfigs.Values)
					{
						try
						{
							endpointConfig.Dispose();
						}
						catch (Exception e)
						{
							Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.BeginShutdown", e);
						}
					}
				}

				if (m_endpoints.Count > 0)
				{
					foreach (VDEndpointBase endpoint in m_endpoints.Values)
					{
						try
						{
							// Remove leads to RemoveTaskDone and Shutdown to ShutdownTaskDone;
							// both handlers drop the entry, which CheckShutdownDone waits for.
							if (a_remove)
							{
								endpoint.ActiveTask = VDTask.Remove;
							}
							else
							{
								endpoint.ActiveTask = VDTask.Shutdown;
							}
						}
						catch (Exception e)
						{
							Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.BeginShutdown", e);
						}
					}
				}
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Creates a <see cref="VDEndpointConfigBase"/> object from an endpoint configuration type.
		/// </summary>
		/// <param name="a_type">Endpoint configuration type.</param>
		public VDEndpointConfigBase CreateEndpointConfig(string a_type)
		{
			// An unknown type yields null from the factory, and nothing is registered or
			// subscribed.
			VDEndpointConfigBase endpointConfig = EndpointFactory.CreateEndpointConfig(a_type, m_vd);
			if (endpointConfig == null)
				return null;

			try
			{
				endpointConfig.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(endpointConfig_ShutdownTaskDone);

				m_rwLock.EnterWriteLock();
				try
				{
					m_endpointConfigs.Add(endpointConfig.Guid, endpointConfig);
				}
				finally
				{
					m_rwLock.ExitWriteLock();
				}

				// Called after the write lock is released, so work done during initialization that
				// needs the lock doesn't meet it already held by this thread.
				endpointConfig.BeginInitialize();
			}
			catch (Exception e)
			{
				// On failure the error is logged but the object is still returned, even when Add
				// rejected a duplicate Guid and the object is not in the map.
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.CreateEndpointConfig", e);
			}

			return endpointConfig;
		}

		/// <summary>
		/// Creates a <see cref="VDEndpointBase"/> object from a <see cref="VDEndpointSerial"/> object.
		/// </summary>
		/// <param name="a_endpointSerial">Endpoint serial object.</param>
		public VDEndpointBase CreateEndpoint(VDEndpointSerial a_endpointSerial)
		{
			// A null serial throws here, before the try block, so the caller sees the exception
			// rather than a logged error.
			VDEndpointBase endpoint = EndpointFactory.CreateEndpoint(a_endpointSerial.EndpointType, m_vd);
			if (endpoint == null)
				return null;

			try
			{
				endpoint.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(endpoint_ShutdownTaskDone);
				endpoint.RemoveTaskDone += new OnRemoveTaskDoneEventHandler(endpoint_RemoveTaskDone);
				endpoint.OnActivating += new OnActivatingEventHandler(endpoint_OnActivating);

				// Handlers are attached before configuration and registration, so any completion
				// raised from here on reaches the manager.
				endpoint.SetConfiguration(a_endpointSerial);

				m_rwLock.EnterWriteLock();
				try
				{
					// A duplicate GUID makes Add throw; the catch logs it and the endpoint is
					// returned without being registered.
					m_endpoints.Add(a_endpointSerial.Guid, endpoint);
				}
				finally
				{
					m_rwLock.ExitWriteLock();
				}

				// If VDIR is already running, activate the endpoint.
				if (m_vd.State == VDDirectoryState.Started)
				{
					endpoint.ActiveTask = VDTask.Activate;
				}
			}
			catch (Exception e)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.CreateEndpoint", e);
			}

			return endpoint;
		}

		private void endpoint_RemoveTaskDone(ATGuid a_sender)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				// Dictionary.Remove returns false for an absent key, so a repeated completion
				// event does no harm.
				m_endpoints.Remove(a_sender);
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		private void endpoint_ShutdownTaskDone(ATGuid a_sender)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				m_endpoints.Remove(a_sender);
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		private void endpoint_OnActivating(ATGuid a_sender)
		{
			
		}

		private void endpointConfig_ShutdownTaskDone(ATGuid a_sender)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				m_endpointConfigs.Remove(a_sender);
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Calls the routine to return the <see cref="VDEndpointBase"/> object.
		/// </summary>
		/// <param name="a_endpointGuid">GUID of the <see cref="VDEndpointBase"/> object that should be returned.</param>
		public VDEndpointBase GetEndpoint(ATGuid a_endpointGuid)
		{
			m_rwLock.EnterReadLock();
			try
			{
				// An unknown GUID throws VDObjectNotFoundException instead of returning null.
				if (!m_endpoints.ContainsKey(a_endpointGuid))
					throw new VDObjectNotFoundException("Endpoint", a_endpointGuid);

				return m_endpoints[a_endpointGuid];
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Returns a list of endpoint GUIDs.
		/// </summary>
		public ATGuidCollection GetEndpointGuids()
		{
			// A copy is returned so callers can iterate without holding the lock while handlers
			// remove entries.
			ATGuidCollection items = new ATGuidCollection();

			m_rwLock.EnterReadLock();
			try
			{
				foreach (ATGuid guid in m_endpoints.Keys)
				{
					items.Add(guid);
				}
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}

			return items;
		}

		/// <summary>
		/// Removes the <see cref="VDEndpointBase"/> object.
		/// </summary>
		/// <param name="a_endpointGuid">GUID of the <see cref="VDEndpointBase"/> object, which should be removed.</param>
		public void RemoveEndpoint(ATGuid a_endpointGuid)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				if (!m_endpoints.ContainsKey(a_endpointGuid))
					throw new VDObjectNotFoundException("Endpoint", a_endpointGuid);

				VDEndpointBase ep = m_endpoints[a_endpointGuid];
				if (ep != null)
				{
					try
					{
						// Only requests removal; the entry stays in m_endpoints until
						// endpoint_RemoveTaskDone runs. Failures are logged and rethrown to the
						// caller.
						ep.ActiveTask = VDTask.Remove;
					}
					catch (Exception e)
					{
						Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.RemoveEndpoint", e);

						throw;
					}
				}
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Activates an endpoint.
		/// </summary>
		/// <param name="a_endpointGuid">GUID of the <see cref="VDEndpointBase"/> object, which should be activated.</param>
		public void ActivateEndpoint(ATGuid a_endpointGuid)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				if (!m_endpoints.ContainsKey(a_endpointGuid))
					throw new VDObjectNotFoundException("Endpoint", a_endpointGuid);

				VDEndpointBase ep = m_endpoints[a_endpointGuid];
				if (ep != null)
				{
					try
					{
						// An endpoint created while the directory runs is already being activated by
						// CreateEndpoint; asking for the same task again is refused by the task
						// manager, so the request counts as fulfilled.
						if (ep.ActiveTask == VDTask.Activate || ep.State == VDEndpointState.Active)
						{
							return;
						}
						ep.ActiveTask = VDTask.Activate;
					}
					catch (Exception e)
					{
						Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.ActivateEndpoint", e);

						throw;
					}
				}
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Deactivates an endpoint.
		/// </summary>
		/// <param name="a_endpointGuid">GUID of the <see cref="VDEndpointBase"/> object, which should be deactivated.</param>
		public void DeactivateEndpoint(ATGuid a_endpointGuid)
		{
			m_rwLock.EnterWriteLock();
			try
			{
				if (!m_endpoints.ContainsKey(a_endpointGuid))
					throw new VDObjectNotFoundException("Endpoint", a_endpointGuid);

				VDEndpointBase ep = m_endpoints[a_endpointGuid];
				if (ep != null)
				{
					try
					{
						// Unlike ActivateEndpoint there is no check for a task already pending, so
						// errors from the task setter reach the caller after logging.
						ep.ActiveTask = VDTask.Deactivate;
					}
					catch (Exception e)
					{
						Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.Deactivate", e);

						throw;
					}
				}
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Creates the configuration of an endpoint from an Xml-configuration string.
		/// </summary>
		/// <param name="a_configXml">Xml-configuration string.</param>
		public VDEndpointConfigBase ImportEndpointConfig(string a_configXml)
		{
			// Null or empty input returns null without parsing; malformed XML makes
			// XDocument.Parse throw outside the try block, so that exception reaches the caller.
			if (string.IsNullOrEmpty(a_configXml))
				return null;

			// Endpoint elements are found at any depth and only the first is used; for example, a
			// Config root holding one Endpoint element with type="X" gives epType "X".
			IEnumerable<XElement> vdEndpointElems = XDocument.Parse(a_configXml, LoadOptions.PreserveWhitespace).Descendants("Endpoint");
			if (vdEndpointElems.Count() == 0)
			{
				throw new Exceptions.VDInvalidXmlConfigException();
			}

			XElement endpointElem = vdEndpointElems.First();

			// Extract endpoint type from string.
			String epType = String.Empty;

			XAttribute attrType = endpointElem.Attribute("type");
			if (attrType != null)
			{
				epType = attrType.Value;
			}

			// A missing or empty type attribute returns null without calling the factory.
			if (String.IsNullOrEmpty(epType))
				return null;

			VDEndpointConfigBase endpointConfig = EndpointFactory.CreateEndpointConfig(epType, m_vd);
			if (endpointConfig == null)
				return null;

			try
			{
				endpointConfig.ShutdownTaskDone += new OnShutdownTaskDoneEventHandler(endpointConfig_ShutdownTaskDone);

				// Configuration is applied before registration, so a SetConfiguration failure
				// leaves the map untouched.
				endpointConfig.SetConfiguration(endpointElem);

				m_rwLock.EnterWriteLock();
				try
				{
					m_endpointConfigs.Add(endpointConfig.Guid, endpointConfig);
				}
				finally
				{
					m_rwLock.ExitWriteLock();
				}

				endpointConfig.BeginInitialize();
			}
			catch (Exception e)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.EndpointManager.ImportEndpointConfig", e);
				// Null is returned for every failure in the try block, including one from
				// BeginInitialize after the object was already added to m_endpointConfigs.
				endpointConfig = null;
			}

			return endpointConfig;
		}

		/// <summary>
		/// True only when both maps are empty, which after BeginShutdown happens as the completion
		/// handlers remove entries.
		/// </summary>
		internal bool CheckShutdownDone()
		{
			bool done = false;

			m_rwLock.EnterReadLock();
			try
			{
				if (m_endpoints.Count == 0 && m_endpointConfigs.Count == 0)
					done = true;
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}

			return done;
		}

		private void StartTimer()
		{
			if (m_timer == null)
			{
				m_timer = new System.Timers.Timer();
				// AutoReset makes the timer fire repeatedly; the interval 5 * 60 * 1000 is 300000
				// ms.
				m_timer.AutoReset = true;
				m_timer.Elapsed += new ElapsedEventHandler(CheckForExpiredConfigObjects);
				m_timer.Interval = 5 * 60 * 1000; // Every 5 minutes
				m_timer.Enabled = true;
			}
		}

		private void StopTimer()
		{
			if (m_timer != null)
			{
				// The timer is disabled, not disposed; an Elapsed callback already running on a
				// pool thread may still finish.
				m_timer.Enabled = false;
				m_timer = null;
			}
		}

		private void CheckForExpiredConfigObjects(object sender, ElapsedEventArgs e)
		{
			AuthenticationCallContext.DeleteContext();

			ATGuid[] epConfigGuids = null;

			m_rwLock.EnterReadLock();
			try
			{
				if (m_endpointConfigs.Count == 0)
					return;

				// Keys are copied under the read lock so the loop below can run without holding
				// it.
				epConfigGuids = new ATGuid[m_endpointConfigs.Count];
				m_endpointConfigs.Keys.CopyTo(epConfigGuids, 0);
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}

			foreach (ATGuid epConfigGuid in epConfigGuids)
			{
				VDEndpointConfigBase endpointConfig = m_endpointConfigs[epConfigGuid];
			}
		}

		/// <summary>
		/// The read-lock check is per thread: a caller holding the read lock goes straight to the
		/// endpoint services with the live map, while any other caller takes the read lock and
		/// recurses exactly once into that branch.
		/// </summary>
		internal bool HasEndpoint(string a_epName, out VDEndpointBase a_endPoint)
		{
			if(m_rwLock.IsReadLockHeld)
			{
				a_endPoint = null;
				var endpointServices = VDirModeServices.GetEndpointServices();
				if(endpointServices != null)
				{
					return endpointServices.HasEndpoint(m_endpoints, a_epName, out a_endPoint);
				}
			}
			else
			{
				using (new ATAutoLock(m_rwLock, ATAutoLock.LockMode.ReadLock))
				{
					return HasEndpoint(a_epName, out a_endPoint);
				}
			}
			// Reached only when no endpoint services are available, giving false with a null
			// endpoint.
			a_endPoint = null;
			return false;
		}
		
	}
}
