using System;

using System.Collections.Generic;
using Microsoft.Graph;

namespace CALBEREL.XPGraphAPILibrary.Delta
{
    /// <summary>
    /// Maintaining current mailbox state.
    /// </summary>
    public class GraphDeltaState
    {
        #region // No Query within offset.

        /// <summary>
        /// How often finditort state should be updated!
        /// </summary>
        public static readonly TimeSpan IntervalStateLastModified = new TimeSpan(0, 1, 0);

        /// <summary>
        /// How often finditort state should be updated!
        /// </summary>
        public static readonly TimeSpan IntervalStateLastModifiedAddOffset = new TimeSpan(0, 1, 0);

        #endregion // No Query within offset.

        /// <summary>
        /// Only set in the constructor and copied by Clone.
        /// </summary>
        protected readonly bool UseDeltaQuery;

        protected System.DateTime m_lastDeltaQueryEndDate;

        protected System.DateTime m_lastDeltaQueryStartDate;

        protected string m_deltaLink;

        protected System.DateTime m_lastModifiedUtc;

        protected GraphDeltaQueryState m_queryState;

        /// <summary>
        /// Sync queue locker.
        /// </summary>
        protected readonly object m_lock = new object();

        #region // Constructor

        /// <summary>
        /// The c'tor with delta query flag.
        /// </summary>
        public GraphDeltaState(bool a_useDelta)
        {
            UseDeltaQuery = a_useDelta;

            // MinValue marks "never queried", so a first start-date check fails unless the start
            // date is also on that day.
            m_lastDeltaQueryEndDate = DateTime.MinValue;
            m_lastDeltaQueryStartDate = DateTime.MinValue;
            m_lastModifiedUtc = DateTime.MinValue;
        }

        /// <summary>
        /// The default constructor (uses delta query).
        /// </summary>
        public GraphDeltaState()
            : this(true)
        {
        }

        #endregion // Constructor
        #region // Public Members

        /// <summary>
        /// Is the delta link object valid
        /// </summary>
        public static bool IsDeltaLinkValid(string a_deltaLink)
        {
            // Any non-empty text counts as valid; the content of the link is not inspected.
            if (String.IsNullOrEmpty(a_deltaLink))
                return false;
            return true;
        }

        /// <summary>
        /// Is the delta link object valid.
        /// </summary>
        public bool IsDeltaLinkValid()
        {
            return IsDeltaLinkValid(this.m_deltaLink);
        }

        /// <summary>
        /// Is the delta link last start-date and query start date the same! For example if the user resetted its search profile time machine support,
        /// we can not apply the saved delta link next time, we need a fresh start.
        /// </summary>
        public bool IsDeltaLinkStartDateValid(System.DateTime a_startDate)
        {
            // Only the calendar day is compared, so a start time moved within the same day keeps
            // the link.
            return m_lastDeltaQueryStartDate.Date == a_startDate.Date;
        }

        /// <summary>
        /// No request without deltat link available or requested start date does not match current delta queries state.
        /// </summary>
        public bool IsRequestWithoutDeltaLinkRequired(DateTime a_startDate)
        {
            if (this.IsDeltaLinkValid() == false)
                return true;

            if (this.IsDeltaLinkStartDateValid(a_startDate) == false)
                return true;

            return false;
        }

        /// <summary>
        /// Last delta query end date.
        /// </summary>
        public System.DateTime LastDeltaQueryEndDate
        {
            get { return m_lastDeltaQueryEndDate; }
            set { m_lastDeltaQueryEndDate = value; }
        }

        /// <summary>
        /// Last delta query start date.
        /// </summary>
        public System.DateTime LastDeltaQueryStartDate
        {
            get { return m_lastDeltaQueryStartDate; }
            set { m_lastDeltaQueryStartDate = value; }
        }

        /// <summary>
        /// Last modified UTC.
        /// </summary>
        public System.DateTime LastModifiedUtc
        {
            get { return m_lastModifiedUtc; }
            set { m_lastModifiedUtc = value; }
        }

        #endregion // Public Members
        #region // Delta

        /// <summary>
        /// Is the next check due or must we wait?
        /// Be also sure not to spam the MS-Graph.
        /// </summary>
        public bool IsNextSyncDue(System.DateTime dtCompUtc)
        {
            DateTime p_lastModified;
            lock (m_lock)
            {
                // A pending query blocks a new sync no matter how much time has passed.
                if (GraphDeltaQueryState.QueryPending == m_queryState)
                    return false; // Must not enqueue: current query is pending.

                // The time is read under the lock; the comparison below works on the copy.
                p_lastModified = m_lastModifiedUtc + IntervalStateLastModifiedAddOffset;
            }

            //
            // Min. alows time is done see also: offset.
            // Improves memory usage and slows down the logging activity on localhost if delta query is called several times.
            //
            if (dtCompUtc > p_lastModified)
                return true;

            return false;
        }

        /// <summary>
        /// Delta link.
        /// </summary>
        public string DeltaLink
        {
            get { return m_deltaLink; }
            set { m_deltaLink = value; }
        }

        /// <summary>
        /// Last changed event list.
        /// </summary> 
        public List<Event> ChangedEvents { get; set; }

        /// <summary>
        /// Clear changed event list.
        /// </summary>
        public void ClearChangedEvents()
        {
            this.ChangedEvents = null;
        }

        /// <summary>
        /// Query state.
        /// </summary>
        public GraphDeltaQueryState QueryState
        {
            get
            {
                lock (m_lock)
                {
                    return m_queryState;
                }
            }
        }

        /// <summary>
        /// Set query state.
        /// </summary>
        public void SetQueryState(GraphDeltaQueryState a_state)
        {
            lock (m_lock)
            {
                m_queryState = a_state;
                // Only pending and executed restart the interval; setting initialized keeps the
                // old timestamp.
                if (GraphDeltaQueryState.QueryPending == m_queryState || GraphDeltaQueryState.QueryExecuted == m_queryState)
                {
                    // Signal that we have changed the state now, next probe is on next interval not earlier!
                    m_lastModifiedUtc = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Set query state executed.
        /// </summary>
        public void SetQueryStateExecuted()
        {
            this.SetQueryState(GraphDeltaQueryState.QueryExecuted);
        }

        /// <summary>
        /// Set query state pending.
        /// </summary>
        public void SetQueryStatePending()
        {
            this.SetQueryState(GraphDeltaQueryState.QueryPending);
        }

        /// <summary>
        /// Set query state initialized.
        /// </summary>
        public void SetQueryStateInitialized()
        {
            this.SetQueryState(GraphDeltaQueryState.Initialized);
        }

        #endregion // Delta
        #region // Clone - Cast

        /// <summary>
        /// Clone the object.
        /// </summary>
        public GraphDeltaState Clone()
        {
            // The changed-event list is shared, not copied, with the clone.
            return new GraphDeltaState(this.UseDeltaQuery)
            {
                m_lastDeltaQueryStartDate = this.m_lastDeltaQueryStartDate,
                m_lastDeltaQueryEndDate = this.m_lastDeltaQueryEndDate,
                DeltaLink = this.DeltaLink,
                m_lastModifiedUtc = this.m_lastModifiedUtc,
                m_queryState = this.m_queryState,
                ChangedEvents = this.ChangedEvents,
            };
        }

        #endregion // Clone - Cast
    }
}
