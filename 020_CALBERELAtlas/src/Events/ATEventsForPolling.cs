using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Events
{
	/// <summary>
	/// Events for Polling - Implemented as 1-MemberSet-Class, because of lockerroles at DataCollection
	/// </summary>
	public class ATEventsForPolling
	{
		/// <summary>
		/// Occurs when the <see cref="ATEventsForPolling.StunTurnServerStatus"/> of any <see cref="CALBEREL.Atlas.CommendaSource.Modules.StunTurnServerData"/> element has been changed
		/// </summary>
		public const string StunTurnServerStatusChanged = "StunTurnServerStatusChanged"; 

		/// <summary>
		/// The default seconds to expire
		/// </summary>
		private const int DefaultSecondsToExpire = 60;

		/// <summary>
		/// Initializes a new instance of the <see cref="ATEventsForPolling" /> protected from anonymous creation
		/// </summary>
		private ATEventsForPolling()
		{
		}

		/// <summary>
		/// The locker for removing
		/// </summary>
		private int m_lockForRemoving = 0;

		/// <summary>
		/// Registers new information about a changed event
		/// </summary>
		public void RegisterNewChange(string a_key, DateTime? a_expireDate = null)
        {
            // A missing expiry or one already in the past becomes now plus 60 seconds, so an entry
            // is never stored as already expired.
            if (!a_expireDate.HasValue || a_expireDate < DateTime.Now)
            {
                a_expireDate = DateTime.Now.AddSeconds(ATEventsForPolling.DefaultSecondsToExpire); // event expires after 60 seconds, we expect that the client polls all events within this timeframe
            }

            // The write happens on a pool thread, so a caller that polls right after registering
            // may not see the change yet.
            Task.Run(() =>
            {
                try
                {
                    // This waits up to one second for a running cleanup to finish. After the
                    // timeout the write goes ahead anyway.
                    SpinWait.SpinUntil(() => m_lockForRemoving == 0, 1000);
                    // A fresh Guid on every registration is the change marker. Pollers compare it
                    // with the last Guid they saw.
                    m_eventList.AddOrUpdate(a_key, (Guid.NewGuid(), a_expireDate.Value), (_, val) => (Guid.NewGuid(), a_expireDate.Value));

                    // The handle is AutoReset, so one Set releases only one waiting poller. Others
                    // wait until their own timeout.
                    eventWaitHandle.Set();
                }
                catch
                {
                }
            });
        }

		/// <summary>
		/// Gets the information about all new changes that where requested with the keys of the last parameter
		/// </summary>
		/// <param name="requestedEvents">key=key#includes requested LastModifyKey#if knonw</param>
		/// <param name="millisecondsTimeout">The milliseconds timeout.</param>
		/// <returns></returns>
		public IEnumerable<(string key, Guid lastModifyKey)> GetAllNewChanges(List<(string key, string lastModifyKey)> requestedEvents, int millisecondsTimeout)
        {
            // Cleanup runs in the background, so expired entries may still be there during this
            // call. Because of that, both queries also check ExpireDate.
            this.CleanEvents();

            if (requestedEvents == null || requestedEvents.Count.Equals(0))
            {
                return new List<(string key, Guid lastModifyKey)>();
            }

            /*
            *  entries are outdated, when the last modifiy key is not known or is different to the given last modify key or the event id doesnt exists anymore
            *  if no event is outdated, waitone by the not outdated events for millisecondsTimeout
            */
            if (!m_eventList.Where(x => requestedEvents.Any(r => r.key == x.Key && x.Value.lastModifyKey.ToString() != r.lastModifyKey && x.Value.ExpireDate > DateTime.Now))
                .Any())
            {
                // A signal for any key wakes this wait, even a key nobody asked for. The query
                // below may then return nothing.
                this.eventWaitHandle.WaitOne(millisecondsTimeout);
            }

            // asap collecting the outdated events and returning them
            return m_eventList.Where(x => requestedEvents.Any(r => r.key == x.Key && x.Value.lastModifyKey.ToString() != r.lastModifyKey && x.Value.ExpireDate > DateTime.Now)).Select(x => (x.Key, x.Value.lastModifyKey));
        }

		/// <summary>
		/// Gets the information about a new change for the specific key when available or undefined, after <see cref="millisecondsTimeout" />
		/// </summary>
		/// <param name="a_key">The key.</param>
		/// <param name="millisecondsTimeout">The milliseconds timeout.</param>
		/// <returns></returns>
		public Guid GetNewChange(string a_key, int millisecondsTimeout)
        {
            this.CleanEvents();

            var newChange = GetNewChange(a_key);

            // Guid.Empty means there is no live entry for this key. A stored entry always has a
            // fresh NewGuid, never Empty.
            if (newChange.Equals(Guid.Empty))
            {
                // Any registration can end this wait. The second lookup can still return Empty if
                // another key was signalled or the timeout ran out.
                this.eventWaitHandle.WaitOne(millisecondsTimeout);
                return GetNewChange(a_key);
            }

            return newChange;
		}

		/// <summary>
		/// Gets the information about a new change for the specific key when available or undefined, after <see cref="millisecondsTimeout" />
		/// </summary>
		/// <param name="a_key">The key.</param>
		/// <returns></returns>
		private Guid GetNewChange(string a_key)
        {
            // An entry that has expired but is not yet removed is treated as absent.
            if (m_eventList.TryGetValue(a_key, out var changing) && changing.ExpireDate > DateTime.Now)
            {
                return changing.lastModifyKey;
            }

            return Guid.Empty;
        }

		/// <summary>
		/// Asynchronously cleans the expired events
		/// </summary>
		private void CleanEvents()
        {
            Task.Run(() =>
            {
                // A nonzero count makes RegisterNewChange wait, up to its one-second limit, before
                // writing.
                Interlocked.Increment(ref m_lockForRemoving);
                try
                {
                    // The keys are collected first and removed afterwards. An entry re-registered
                    // in between with a new expiry could still be removed by key.
                    List<string> elementsToRemove = m_eventList.Where(x => x.Value.ExpireDate < DateTime.Now).Select(x => x.Key).ToList();

                    elementsToRemove.ForEach((key) =>
                    {
                        m_eventList.TryRemove(key, out _);
                    });
                }
                finally
                {
                    Interlocked.Decrement(ref m_lockForRemoving);
                }
            });
        }

		/// <summary>
		/// the event list
		/// </summary>
		private readonly ConcurrentDictionary<string, (Guid lastModifyKey, DateTime ExpireDate)> m_eventList = new ConcurrentDictionary<string, (Guid lastModifyKey, DateTime ExpireDate)>();
		/// <summary>
		/// the event waithandle
		/// </summary>
		private EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

		/// <summary>
		/// The instance
		/// </summary>
		public static readonly ATEventsForPolling Instance = new ATEventsForPolling();
	}
}
