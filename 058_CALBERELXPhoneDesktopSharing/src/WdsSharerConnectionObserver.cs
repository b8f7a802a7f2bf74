/*
 * Lets a caller wait, with a timeout, until another part of the program reports that a given
 * attendee has connected to the sharer. StartObservingAsync registers a pending completion source
 * under the attendee URI and awaits it. StopObserving removes that entry and completes it with a
 * message or an error, and Reset completes every pending wait with one message. The map of pending
 * sources is the shared state, and this method's own entry is removed when its wait ends.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using System.Linq;
using System.Threading;

namespace CALBEREL.XPhone.DesktopSharing
{
    /// <summary>
    /// Observes if attendee connects to sharer.
    /// </summary>
    internal class WdsSharerConnectionObserver
    {
        #region ctors/dtor

        internal WdsSharerConnectionObserver()
        {
            m_pendingAttendees = new ConcurrentDictionary<ATUri, TaskCompletionSource<string>>();
        }

        public override string ToString()
        {
            return $"{nameof(WdsSharerConnectionObserver)}(Pending attendees: {m_pendingAttendees.Count}\n{string.Join("\n", m_pendingAttendees.Keys)})";
        }

        #endregion ctors/dtor


        #region Public/ITC interface

        /// <summary>
        /// Returns the message given to StopObserving, or a fixed text if the attendee is already
        /// observed. Throws a cancellation exception on timeout and an ApplicationException when
        /// stopped with an error. With a 30-second timeout and no stop call, the wait ends in
        /// cancellation after 30 seconds.
        /// </summary>
        internal async Task<string> StartObservingAsync(ATUri a_attendee, TimeSpan a_waitTimeout)
        {
            var tcSource = new TaskCompletionSource<string>();
            try
            {
                // Only one wait per attendee is allowed. A second concurrent call returns at once
                // instead of sharing the first wait.
                if (!m_pendingAttendees.TryAdd(a_attendee, tcSource))
                {
                    WdsLog.DesktopSharing.TRACE($"Attendee {a_attendee} already observed\n{this}");
                    return $"Attendee '{a_attendee}' already observed";
                }

                WdsLog.DesktopSharing.TRACE($"Start observing, waiting {a_waitTimeout.TotalSeconds} seconds for connection\nAttendee: {a_attendee}");
                var cTimeout = new CancellationTokenSource(a_waitTimeout);
                // The timeout cancels the completion source; if StopObserving has already
                // completed it, TrySetCanceled changes nothing. Disposing the registration after
                // the await keeps a late timeout from touching the source.
                using (var reg = cTimeout.Token.Register(() => tcSource.TrySetCanceled()))
                {
                    return await tcSource.Task.ContinueWithThreadPool();
                }
            }
            catch (Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"Observing failed\nAttendee: {a_attendee}\nException: {a_ex}\n{this}");
                // Rethrown after logging so that timeout and error results reach the caller.
                throw;
            }
            finally
            {
                // Runs on every exit, including the duplicate case. Removal matches key and value,
                // so only the entry this call added is removed.
                ((ICollection<KeyValuePair<ATUri, TaskCompletionSource<string>>>)m_pendingAttendees).Remove(new KeyValuePair<ATUri, TaskCompletionSource<string>>(a_attendee, tcSource));
            }
        }

        /// <summary>
        /// Does nothing if no wait is pending for the attendee, for example after a timeout has
        /// already removed it. The entry is removed before it is completed, so a second stop for
        /// the same attendee cannot complete it again. The attendee URI is appended to error
        /// messages.
        /// </summary>
        internal void StopObserving(ATUri a_attendee, string a_message, bool a_isError = false)
        {
            WdsLog.DesktopSharing.TRACE(() => $"Stop observing\nAttendee: {a_attendee}\nIsError: {a_isError}\nMessage: {a_message}\n{this}");
            if (m_pendingAttendees.TryRemove(a_attendee, out TaskCompletionSource<string> tcSource))
            {
                try
                {
                    if (a_isError)
                    {
                        tcSource.TrySetException(new ApplicationException(a_message + $": {a_attendee}"));
                    }
                    else
                    {
                        tcSource.TrySetResult(a_message);
                    }
                }
                catch(Exception a_ex)
                {
                    WdsLog.DesktopSharing.WARNING(()=> $"Observing failed\nAttendee: {a_attendee}\nException: {a_ex}");
                }
            }
        }

        /// <summary>
        /// Keys are copied first so StopObserving can remove entries during the loop. Waits added
        /// after the copy are not affected, and each copied wait completes normally with the given
        /// message.
        /// </summary>
        internal void Reset(string a_message)
        {
            try
            {
                WdsLog.DesktopSharing.TRACE(() => $"Reset observer\nMessage: {a_message}\n{this}");
                var attendees = m_pendingAttendees.Keys.ToList();
                foreach (var attendee in attendees)
                {
                    try
                    {
                        StopObserving(attendee, a_message, false);
                    }
                    catch
                    {

                    }                    
                }
            }
            catch(Exception a_ex)
            {
                WdsLog.DesktopSharing.WARNING($"Reset observer failed\nException: {a_ex}");
            }
        }

        #endregion Public/ITC interface


        #region Member variables

        readonly ConcurrentDictionary<ATUri, TaskCompletionSource<string>> m_pendingAttendees;
        #endregion Member variables
    }
}
