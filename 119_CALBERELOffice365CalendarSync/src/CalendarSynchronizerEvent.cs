/*
 * Generic fan-out of data and timeout notifications to subscribed delegates, with each receiver
 * getting its own copy so receivers do not share one instance. Data items are copied with a
 * caller-supplied clone function, and timeout objects are copied through ICloneable when they
 * implement it. Receivers are invoked one by one through reflection and their exceptions are
 * swallowed, so one failing receiver does not stop the others. The AddSynced and ClearSynced
 * methods change subscriptions under m_lock.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync
{
    class CalendarSynchronizerEvent<T>
    {
        #region public interface
        public delegate bool SendData(T dataT);
        public delegate bool SendTimeoutNotification(object objData);
        #endregion public interface

        #region data
        readonly IATLog m_logger;
        public event SendData OnSendData;
        public event SendTimeoutNotification OnTimeoutNotification;
        private readonly object m_lock = new object();
        #endregion data

        #region constructor, destructor and initialization
        public CalendarSynchronizerEvent(IATLog a_log = null)
        {
            m_logger = a_log;
            if (m_logger == null)
                m_logger = Log.Office365CalendarSync;
        }

        /// <summary>
        /// Unlike ClearSynced, this does not take m_lock.
        /// </summary>
        public void Clear()
        {
            OnSendData = null;
            OnTimeoutNotification = null;
        }

        public void ClearSynced()
        {
            lock (m_lock)
            {
                OnSendData = null;
                OnTimeoutNotification = null;
            }
        }

        public bool AddSynced(SendData a_sender)
        {
            if (a_sender == null)
                return false;
            lock (m_lock)
            {
                OnSendData += a_sender;
            }
            return true;
        }

        public bool AddSynced(SendTimeoutNotification a_sender)
        {
            if (a_sender == null)
                return false;
            lock (m_lock)
            {
                OnTimeoutNotification += a_sender;
            }
            return true;
        }

        /// <summary>
        /// Only the data delegate is required; a null notifier added with += leaves the timeout
        /// event unchanged.
        /// </summary>
        public bool AddSynced(SendData a_sender, SendTimeoutNotification a_notifier)
        {
            if (a_sender == null)
                return false;
            lock (m_lock)
            {
                OnSendData += a_sender;
                OnTimeoutNotification += a_notifier;
            }
            return true;
        }
        #endregion constructor, destructor and initialization

        #region public methods
        /// <summary>
        /// For reference types this means null; for value types the zero value counts, so
        /// RaiseSendData with an int 0 returns false.
        /// </summary>
        protected static bool isDefault(T a_arg) { return EqualityComparer<T>.Default.Equals(a_arg, default(T)); }

        /// <summary>
        /// Returns false for a default value or a missing clone function; otherwise true even when
        /// there are no receivers or every receiver threw. The clone runs once per receiver, so
        /// three receivers produce three copies.
        /// </summary>
        public bool RaiseSendData(T appointmentList, Func<T, T> a_fnClone)
        {
            if (isDefault(appointmentList))
                return false;

            var fnClone = a_fnClone;
            if (fnClone == null)
                return false;

            try
            {
                // Copying the delegate to a local means subscriptions changed during the loop do
                // not affect this raise.
                SendData dataEvent = OnSendData;
                if (dataEvent != null)
                    foreach (SendData receiver in dataEvent.GetInvocationList())
                    {
                        var copyArg_do = fnClone(appointmentList); // <-- clone to avoid collaboration !
                        try
                        {
                            // Invoking through reflection wraps receiver exceptions in
                            // TargetInvocationException; these are discarded along with the
                            // receiver's bool result.
                            receiver.Method.Invoke(receiver.Target, new object[] { copyArg_do });
                        }
                        catch { }
                    }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Objects that do not implement ICloneable, and null, are passed as the same reference to
        /// every receiver; the result is true unless the invocation list itself fails.
        /// </summary>
        public bool RaiseTimeoutNotification(object objArg)
        {
            try
            {
                SendTimeoutNotification dataEvent = OnTimeoutNotification;
                if (dataEvent != null)
                    foreach (SendTimeoutNotification receiver in dataEvent.GetInvocationList())
                    {
                        object copyArg = objArg; // <-- clone to avoid collaboration !
                        ICloneable copyArg_do = objArg as ICloneable;
                        if (copyArg_do != null)
                            copyArg = copyArg_do.Clone();
                        try
                        {
                            receiver.Method.Invoke(receiver.Target, new object[] { copyArg });
                        }
                        catch { }
                    }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        protected IATLog Logger
        {
            get
            {
                return m_logger ?? Log.Office365CalendarSync;
            }
        } // Logger
        #endregion public methods
    } // CalendarSynchronizerEvent
} // namespace CALBEREL.Office365.CalendarSync
