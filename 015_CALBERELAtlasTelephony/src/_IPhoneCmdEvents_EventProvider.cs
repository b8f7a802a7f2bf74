/*
 * Connects .NET event handlers to a COM object's outgoing event interface through the
 * IConnectionPointContainer and IConnectionPoint interfaces. The constructor only keeps a weak
 * reference to the container. The first add_ accessor to run looks up the connection point by a
 * fixed interface GUID and creates the helper list. Every add_ accessor creates its own sink
 * helper, advises it on the shared connection point, and stores the returned cookie, the handler
 * and the helper; every remove_ accessor finds the first helper whose matching delegate equals the
 * handler, unadvises it with its cookie and drops it. When the last helper of any kind goes, the
 * connection point is released and both fields return to null, so the next add_ starts over; all
 * accessors lock on the instance because they share this state.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;

namespace CALBEREL.Atlas.Telephony
{
    internal sealed partial class _IPhoneCmdEvents_EventProvider : _IPhoneCmdEvents_Event, IDisposable
    {
        /// <summary>
        /// Weak reference to IConnectionPointContainer
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per successful add_ call, across all event kinds. It is null
        /// before the first add_ and again after the last helper is removed, and each remove_ tests
        /// that null to return early.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Shared by every event kind: one connection point, advised once per subscribed handler.
        /// Null means not yet initialized or fully torn down, and each add_ checks it to decide
        /// whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Resolves the connection point for the event interface from the container and starts an
        /// empty helper list. Callers run it only under the instance lock and only while
        /// m_ConnectionPoint is null, so the two fields are set together.
        /// </summary>
        private void Init()
        {
            // Receives the connection point. The container is taken from the weak reference, so it
            // must still be reachable when Init runs; if it has been collected, Target is null and
            // the call on it throws a NullReferenceException.
            IConnectionPoint tmp = null;
            // Interface ID of the event interface whose connection point is requested;
            // Guid(byte[]) requires exactly 16 bytes.
            System.Guid uuid = new System.Guid(new byte[] {
                0xef,0x66,0x53,0xcc,0x62,0xca,0xd3,0x11,
                0xad,0x69,0x00,0x00,0xe8,0x6a,0xc5,0x53 }
            );



            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref uuid, out tmp);

            // Stored as the single connection point that every add_ accessor advises on, whatever
            // event kind it serves.
            m_ConnectionPoint = (IConnectionPoint)tmp;
            // Created here rather than in the constructor, so a provider with no subscribers holds
            // no list; the remove_ accessors rely on it being null in that state.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes one handler: initializes lazily, advises a fresh sink helper on the
        /// connection point, and records it. Adding the same handler twice gives two helpers and
        /// two cookies, so it stays subscribed until it is removed twice.
        /// </summary>
        public void add_OnDisplay(_IPhoneCmdEvents_OnDisplayEventHandler handler)
        {
            // Locks on the provider itself because all accessors share m_ConnectionPoint and
            // m_aEventSinkHelpers; without it, two first subscribers could both see null and both
            // run Init.
            lock (this)
            {
                // Null both on first use and after the last handler of any kind was removed, so
                // Init may run more than once over the provider's life.
                if (m_ConnectionPoint == null)
                    Init();

                // Each helper carries only the delegate for this event kind; its other delegate
                // fields stay null, which lets the remove_ accessors of other kinds skip it.
                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                // Advise hands the helper to the COM source as the sink and returns the cookie for
                // this one subscription; if it throws, nothing has been added to the list.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                // The cookie must be kept: Unadvise in remove_OnDisplay needs exactly this value
                // to cancel this subscription and no other.
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnDisplayDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Unsubscribes the first helper whose OnDisplay delegate equals handler. Delegate equality
        /// compares method and target, so a separately created delegate over the same method and
        /// target matches. An unknown handler, or a call before any add_, does nothing.
        /// </summary>
        public void remove_OnDisplay(_IPhoneCmdEvents_OnDisplayEventHandler handler)
        {
            lock (this)
            {
                // A null list means no helper was ever added or all were removed; returning here
                // avoids touching a connection point that has been released.
                if (m_aEventSinkHelpers == null)
                    return;

                // count is the size before removal and is not updated after RemoveAt; the loop
                // breaks right after its single removal, so the stale value is never used to index
                // the shorter list.
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // The null test skips helpers created for other event kinds, whose OnDisplay
                    // field is unset.
                    if (sinkHelper.m_OnDisplayDelegate != null && sinkHelper.m_OnDisplayDelegate.Equals(handler))
                    {
                        // Removing by index and then breaking drops just one entry, even if the
                        // same handler was added several times.
                        m_aEventSinkHelpers.RemoveAt(index);
                        // Cancels only this helper's subscription; other helpers advised on the
                        // same connection point keep their cookies.
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // Tests the pre-removal count: with 1 helper listed, count is 1 and the
                        // list is now empty, so teardown runs; with 3 listed, count is 3, two
                        // remain and the connection point is kept.
                        if (count <= 1)
                        {
                            // Releases the runtime callable wrapper's reference to the connection
                            // point once no sink of this provider is advised on it.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // Nulling both fields restores the uninitialized state that the next
                            // add_ detects through m_ConnectionPoint == null.
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same subscription sequence as for OnDisplay, but the handler goes into the OnError
        /// field; because all kinds share one list, an OnError helper counts toward the total that
        /// decides when the connection point is released.
        /// </summary>
        public void add_OnError(_IPhoneCmdEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnErrorDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: with one OnDisplay helper and one OnError helper listed, removing the OnError
        /// handler sees count 2, removes one entry and keeps the connection point for the remaining
        /// OnDisplay subscriber.
        /// </summary>
        public void remove_OnError(_IPhoneCmdEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // A helper holding an OnDisplay delegate has a null OnError field and is
                    // passed over here.
                    if (sinkHelper.m_OnErrorDelegate != null && sinkHelper.m_OnErrorDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Each call advises one more sink, so three handlers attached for OnLineState mean three
        /// advised helpers, each with its own cookie.
        /// </summary>
        public void add_OnLineState(_IPhoneCmdEvents_OnLineStateEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnLineStateDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Only the OnLineState field is compared, so a handler registered for another event kind
        /// never matches here, even if it is the same delegate.
        /// </summary>
        public void remove_OnLineState(_IPhoneCmdEvents_OnLineStateEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnLineStateDelegate != null && sinkHelper.m_OnLineStateDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// If this is the first subscription of any kind, Init runs first and resolves the
        /// connection point; later calls reuse it whichever event they subscribe to.
        /// </summary>
        public void add_OnPhoneState(_IPhoneCmdEvents_OnPhoneStateEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnPhoneStateDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Walks the list from index 0, so when one handler was added twice, the earlier
        /// registration is the one unadvised first.
        /// </summary>
        public void remove_OnPhoneState(_IPhoneCmdEvents_OnPhoneStateEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnPhoneStateDelegate != null && sinkHelper.m_OnPhoneStateDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The helper is added to the list only after Advise has returned its cookie, so every
        /// listed helper has a cookie that Unadvise can use.
        /// </summary>
        public void add_OnCallState(_IPhoneCmdEvents_OnCallStateEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallStateDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: three helpers listed and the OnCallState match at index 1; count is 3,
        /// RemoveAt(1) leaves two, Unadvise cancels its cookie, and since 3 is greater than 1 the
        /// connection point stays.
        /// </summary>
        public void remove_OnCallState(_IPhoneCmdEvents_OnCallStateEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallStateDelegate != null && sinkHelper.m_OnCallStateDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Holds the instance lock for the whole sequence, including the COM Advise call, so any
        /// other add_ or remove_ on this provider waits until the subscription is recorded.
        /// </summary>
        public void add_OnCallCharge(_IPhoneCmdEvents_OnCallChargeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallChargeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Removing a handler that was never added scans every entry, finds no match, and leaves
        /// the connection point and list untouched.
        /// </summary>
        public void remove_OnCallCharge(_IPhoneCmdEvents_OnCallChargeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallChargeDelegate != null && sinkHelper.m_OnCallChargeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Only m_OnCentralChargeDelegate is set on the new helper besides its cookie; the other
        /// delegate fields are left as the helper was constructed.
        /// </summary>
        public void add_OnCentralCharge(_IPhoneCmdEvents_OnCentralChargeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCentralChargeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Teardown depends on the total number of helpers of all kinds, not on how many
        /// OnCentralCharge handlers remain.
        /// </summary>
        public void remove_OnCentralCharge(_IPhoneCmdEvents_OnCentralChargeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCentralChargeDelegate != null && sinkHelper.m_OnCentralChargeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// A null handler is stored as is and a sink is still advised; remove_OnCallNumber cannot
        /// match it afterwards, because it skips helpers whose field is null.
        /// </summary>
        public void add_OnCallNumber(_IPhoneCmdEvents_OnCallNumberEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallNumberDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Unadvise follows RemoveAt, so the list no longer holds the helper by the time the source
        /// is told to drop it.
        /// </summary>
        public void remove_OnCallNumber(_IPhoneCmdEvents_OnCallNumberEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallNumberDelegate != null && sinkHelper.m_OnCallNumberDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The cookie starts at 0 and is overwritten by Advise; only that output value identifies
        /// the subscription afterwards.
        /// </summary>
        public void add_OnFeature(_IPhoneCmdEvents_OnFeatureEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnFeatureDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: one OnFeature helper and nothing else listed; count is 1, the helper is removed
        /// and unadvised, then the connection point is released and both fields become null.
        /// </summary>
        public void remove_OnFeature(_IPhoneCmdEvents_OnFeatureEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnFeatureDelegate != null && sinkHelper.m_OnFeatureDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Subscribing after a full teardown works like the first time: m_ConnectionPoint is null
        /// again, so Init looks up a connection point from the container once more, which needs the
        /// weakly held container to still be alive.
        /// </summary>
        public void add_OnCallNew(_IPhoneCmdEvents_OnCallNewEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallNewDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Returns at once when m_aEventSinkHelpers is null, which is the state of a provider whose
        /// handlers have all been removed.
        /// </summary>
        public void remove_OnCallNew(_IPhoneCmdEvents_OnCallNewEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallNewDelegate != null && sinkHelper.m_OnCallNewDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The helper is the object the COM source calls into; keeping it in m_aEventSinkHelpers
        /// lets remove_OnCallTransfer find it and its cookie later.
        /// </summary>
        public void add_OnCallTransfer(_IPhoneCmdEvents_OnCallTransferEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallTransferDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// The cast on each entry relies on the list holding only _IPhoneCmdEvents_SinkHelper
        /// instances, which holds because only the add_ accessors insert into it.
        /// </summary>
        public void remove_OnCallTransfer(_IPhoneCmdEvents_OnCallTransferEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallTransferDelegate != null && sinkHelper.m_OnCallTransferDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Runs entirely under the lock, so a concurrent remove_ cannot see a helper that is listed
        /// but lacks its cookie or delegate.
        /// </summary>
        public void add_OnCallIdle(_IPhoneCmdEvents_OnCallIdleEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallIdleDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Only helpers with a non-null OnCallIdle field are compared, so with ten helpers of other
        /// kinds and none of this kind, the loop runs ten times and changes nothing.
        /// </summary>
        public void remove_OnCallIdle(_IPhoneCmdEvents_OnCallIdleEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallIdleDelegate != null && sinkHelper.m_OnCallIdleDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Reuses the shared connection point even when the existing helpers serve unrelated event
        /// kinds; there is one connection point per provider, not one per event.
        /// </summary>
        public void add_OnCallCompleted(_IPhoneCmdEvents_OnCallCompletedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallCompletedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Reaching a match inside the loop implies count is at least 1, so the count &lt;= 1 test
        /// is true exactly when this helper was the last one listed.
        /// </summary>
        public void remove_OnCallCompleted(_IPhoneCmdEvents_OnCallCompletedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallCompletedDelegate != null && sinkHelper.m_OnCallCompletedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Any attached handler keeps the connection point alive until that handler is removed,
        /// since teardown waits for the list to empty.
        /// </summary>
        public void add_OnCallInfo(_IPhoneCmdEvents_OnCallInfoEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallInfoDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: handlers A then B added for OnCallInfo; removing B sees count 2, finds B at
        /// index 1, removes and unadvises it, and A stays subscribed.
        /// </summary>
        public void remove_OnCallInfo(_IPhoneCmdEvents_OnCallInfoEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallInfoDelegate != null && sinkHelper.m_OnCallInfoDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Stores the handler in the OnAgentState field of a new helper after advising it; the
        /// helper list grows by one per call.
        /// </summary>
        public void add_OnAgentState(_IPhoneCmdEvents_OnAgentStateEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnAgentStateDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// After teardown inside this accessor, a further remove_ of any kind finds the list null
        /// and returns at once.
        /// </summary>
        public void remove_OnAgentState(_IPhoneCmdEvents_OnAgentStateEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnAgentStateDelegate != null && sinkHelper.m_OnAgentStateDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// If Init throws, the lock statement still releases the lock, m_ConnectionPoint stays null
        /// and no helper is recorded.
        /// </summary>
        public void add_OnAgentActivity(_IPhoneCmdEvents_OnAgentActivityEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnAgentActivityDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// A separately created delegate for the same method and target matches the stored one; one
        /// bound to a different target does not.
        /// </summary>
        public void remove_OnAgentActivity(_IPhoneCmdEvents_OnAgentActivityEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnAgentActivityDelegate != null && sinkHelper.m_OnAgentActivityDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The lock is taken on this provider instance, so outside code that locks the same object
        /// contends with these accessors.
        /// </summary>
        public void add_OnAgentGroups(_IPhoneCmdEvents_OnAgentGroupsEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnAgentGroupsDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Whenever at least one other entry remains, the connection point stays advised; for
        /// example, count 4 leaves three subscriptions.
        /// </summary>
        public void remove_OnAgentGroups(_IPhoneCmdEvents_OnAgentGroupsEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnAgentGroupsDelegate != null && sinkHelper.m_OnAgentGroupsDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Advise uses the connection point field as it stands after the null check, which Init has
        /// filled if it was null.
        /// </summary>
        public void add_OnQueueInfo(_IPhoneCmdEvents_OnQueueInfoEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnQueueInfoDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Breaks after the first match, so the count read before removal never indexes past the
        /// shortened list.
        /// </summary>
        public void remove_OnQueueInfo(_IPhoneCmdEvents_OnQueueInfoEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnQueueInfoDelegate != null && sinkHelper.m_OnQueueInfoDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// OnError2 is subscribed separately from OnError; each has its own delegate field on the
        /// helper and its own add_ and remove_ accessors.
        /// </summary>
        public void add_OnError2(_IPhoneCmdEvents_OnError2EventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnError2Delegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Compares against m_OnError2Delegate only; a handler registered through add_OnError sits
        /// in a different field and is not matched.
        /// </summary>
        public void remove_OnError2(_IPhoneCmdEvents_OnError2EventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnError2Delegate != null && sinkHelper.m_OnError2Delegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// On the very first call, the list that receives this helper is the empty one Init has
        /// just created.
        /// </summary>
        public void add_OnLineChange(_IPhoneCmdEvents_OnLineChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnLineChangeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: one OnLineChange helper among two others; count is 3, it is removed and
        /// unadvised, and two remain advised.
        /// </summary>
        public void remove_OnLineChange(_IPhoneCmdEvents_OnLineChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnLineChangeDelegate != null && sinkHelper.m_OnLineChangeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Any number of handlers of this kind may be attached; each is advised on its own and
        /// recorded in the shared list in call order.
        /// </summary>
        public void add_OnPhoneChange(_IPhoneCmdEvents_OnPhoneChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnPhoneChangeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// In the teardown branch, ReleaseComObject drops the wrapper's reference to the connection
        /// point right away instead of leaving it to the garbage collector.
        /// </summary>
        public void remove_OnPhoneChange(_IPhoneCmdEvents_OnPhoneChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnPhoneChangeDelegate != null && sinkHelper.m_OnPhoneChangeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns nothing, so the cookie is reachable only through the helper stored in the list.
        /// </summary>
        public void add_OnAgentChange(_IPhoneCmdEvents_OnAgentChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnAgentChangeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// The list is modified while iterating by index, which is allowed for ArrayList because
        /// the loop exits right after RemoveAt.
        /// </summary>
        public void remove_OnAgentChange(_IPhoneCmdEvents_OnAgentChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnAgentChangeDelegate != null && sinkHelper.m_OnAgentChangeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// As in every add_, the steps run in this order: lock, lazy Init, Advise, set cookie and
        /// delegate, Add; remove_ relies on all of them having been done.
        /// </summary>
        public void add_OnCallChange(_IPhoneCmdEvents_OnCallChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnCallChangeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Makes no COM call when the handler is not found, so the connection point is touched only
        /// for a real match.
        /// </summary>
        public void remove_OnCallChange(_IPhoneCmdEvents_OnCallChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnCallChangeDelegate != null && sinkHelper.m_OnCallChangeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The cookie and the OnPhoneSnapShot delegate are the only state set on the new helper,
        /// and the null delegate fields mark it as belonging to no other event kind.
        /// </summary>
        public void add_OnPhoneSnapShot(_IPhoneCmdEvents_OnPhoneSnapShotEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnPhoneSnapShotDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: handler H added twice gives two entries, count 2; the first removal of H leaves
        /// one entry, the second sees count 1 and tears down.
        /// </summary>
        public void remove_OnPhoneSnapShot(_IPhoneCmdEvents_OnPhoneSnapShotEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnPhoneSnapShotDelegate != null && sinkHelper.m_OnPhoneSnapShotDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// While m_ConnectionPoint is non-null, the container is not needed, so the weak reference
        /// matters only when Init has to run.
        /// </summary>
        public void add_OnLogEvent(_IPhoneCmdEvents_OnLogEventEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnLogEventDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Uses the cookie saved at subscription, so each Unadvise targets exactly the sink that
        /// add_OnLogEvent advised.
        /// </summary>
        public void remove_OnLogEvent(_IPhoneCmdEvents_OnLogEventEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnLogEventDelegate != null && sinkHelper.m_OnLogEventDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The helper's field is the provider's only reference to the handler, so the handler stays
        /// reachable from here as long as the helper is listed.
        /// </summary>
        public void add_OnErrorNoKeys(_IPhoneCmdEvents_OnErrorNoKeysEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnErrorNoKeysDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Once removed from the list and unadvised, the helper and its delegate are no longer
        /// referenced by this provider.
        /// </summary>
        public void remove_OnErrorNoKeys(_IPhoneCmdEvents_OnErrorNoKeysEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnErrorNoKeysDelegate != null && sinkHelper.m_OnErrorNoKeysDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Counts toward the shared total as well; with handlers attached only for OnTelChange, the
        /// connection point lives until the last of them is removed.
        /// </summary>
        public void add_OnTelChange(_IPhoneCmdEvents_OnTelChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnTelChangeDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// A non-null empty list is not left behind by any accessor, since teardown nulls it when
        /// the last entry goes; a count of 0 would simply skip the loop.
        /// </summary>
        public void remove_OnTelChange(_IPhoneCmdEvents_OnTelChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnTelChangeDelegate != null && sinkHelper.m_OnTelChangeDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The helper field m_OnSuccessDelegate is set only by this accessor.
        /// </summary>
        public void add_OnSuccess(_IPhoneCmdEvents_OnSuccessEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _IPhoneCmdEvents_SinkHelper sinkHelper = new _IPhoneCmdEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSuccessDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        /// <summary>
        /// Example: OnSuccess helper at index 0 and OnDisplay helper at index 1; count 2,
        /// RemoveAt(0) shifts the OnDisplay helper to index 0 with its cookie unchanged, and the
        /// connection point stays.
        /// </summary>
        public void remove_OnSuccess(_IPhoneCmdEvents_OnSuccessEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                    return;

                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IPhoneCmdEvents_SinkHelper sinkHelper = (_IPhoneCmdEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (sinkHelper.m_OnSuccessDelegate != null && sinkHelper.m_OnSuccessDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Casts the argument to IConnectionPointContainer, so an object that does not implement it
        /// throws InvalidCastException here rather than at the first add_. Only a weak reference is
        /// kept, so this provider does not keep the container alive, and nothing is looked up until
        /// a handler is added.
        /// </summary>
        public _IPhoneCmdEvents_EventProvider(Object pConnectionPointContainer)
        {
            // trackResurrection is false, so the reference stops tracking the container once it is
            // finalized.
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)pConnectionPointContainer, false);
        }
        /// <summary>
        /// Invokes Object.Finalize on this instance through reflection; MethodInfo.Invoke
        /// dispatches virtually, so a finalizer declared for this class, if any, runs now.
        /// GC.SuppressFinalize then keeps the runtime from running it a second time.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }
}
