/*
 * Feeds transition states to LyncPresenceSynchronizer one at a time from a dedicated consumer
 * thread. EnqueuAndProcess queues a state and wakes the thread, which raises
 * RaiseOnLyncPresenceReceived for one state and then blocks until OnTransitionStateReceived
 * confirms it or 10 seconds pass. On timeout it abandons everything still queued, dropping each
 * state from the synchronizer's Skype history, and resumes. StartConsumer must run before anything
 * is sent, and StopConsumer releases both waits so the loop can end.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CALBEREL.Dashboard.SkypeClientSync;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  using static CALBEREL.Dashboard.Log;
  public class TransitionStateQueue
  {
    private const string QueueConsumerName = "TransitionStateQueueConsumer";

    /// <summary>
    /// True while a raised state awaits confirmation; it is guarded by m_isTransitionStateSentSync
    /// and blocks further dequeues until cleared.
    /// </summary>
    private bool m_isTransitionStateSent = false;

    private Thread m_transitionStateQueueConsumer = null;
    private bool m_isConsumerRunning = false;

    private readonly LyncPresenceSynchronizer m_lyncPresenceSynchronizer;

    private readonly ConcurrentQueue<TransitionState> m_transitionStatesToSync = new ConcurrentQueue<TransitionState>();

    private readonly object m_isTransitionStateSentSync = new object();

    /// <summary>
    /// Auto-reset: several Sets before one wait collapse into a single wake-up, which is why
    /// Consume sets it again when items remain.
    /// </summary>
    private readonly AutoResetEvent m_consumerWaitHandle = new AutoResetEvent( false );
    private readonly AutoResetEvent m_transitionStateReceivedHandle = new AutoResetEvent( false );

    private readonly int m_waitTime = 10000; //ms

    public TransitionStateQueue( LyncPresenceSynchronizer a_lyncPresenceSynchronizer ) {
      m_lyncPresenceSynchronizer = a_lyncPresenceSynchronizer;
    }

    public bool StartConsumer() {
      try {
        if( m_isConsumerRunning ) {
          Common.TRACE( "Couldn't start already started TransitionStateQueueConsumer." );
          return false;
        }

        m_transitionStateQueueConsumer = new Thread( Consume ) { Name = QueueConsumerName };
        m_isConsumerRunning = true;
        m_transitionStateQueueConsumer.Start();
      }
      catch( Exception e ) {
        Common.ERROR( e );
        return false;
      }

      Common.TRACE( "Started TransitionStateQueueConsumer." );
      return true;
    }

    public bool StopConsumer() {
      try {
        if( !m_isConsumerRunning ) {
          Common.TRACE( "Couldn't stop already stopped TransitionStateQueueConsumer." );
          return false;
        }
        m_isConsumerRunning = false;
        // Both handles are set so a thread blocked in either wait wakes, sees the cleared flag and
        // leaves the loop; the thread is not joined before returning.
        m_consumerWaitHandle.Set();
        m_transitionStateReceivedHandle.Set();
        m_transitionStateQueueConsumer = null;
      }
      catch( Exception e ) {
        Common.ERROR( e );
        return false;
      }

      Common.TRACE( "Stopped TransitionStateQueueConsumer." );
      return true;
    }

    /// <summary>
    /// Producer side; the queue is a ConcurrentQueue, so any thread may call this.
    /// </summary>
    public void EnqueuAndProcess( TransitionState m_transitionState ) {
      m_transitionStatesToSync.Enqueue( m_transitionState );
      m_consumerWaitHandle.Set();
    }

    public void OnTransitionStateReceived() {
      lock( m_isTransitionStateSentSync ) {
        m_isTransitionStateSent = false;
        m_transitionStateReceivedHandle.Set();
      }
    }

    private void Consume( object m_state ) {
      try {
        while( m_isConsumerRunning ) {
          Common.TRACE( "TransitionStateQueueConsumer is waiting." );
          m_consumerWaitHandle.WaitOne();
          Common.TRACE( "TransitionStateQueueConsumer was woken up." );

          lock( m_isTransitionStateSentSync ) {
            if( !m_isTransitionStateSent && m_transitionStatesToSync.TryDequeue( out var ts ) ) {
              if( !m_transitionStatesToSync.IsEmpty ) {
                Common.WARNING( "TransitionStateQueue is not empty after dequeue. Consumer will not wait." );
                // Without this extra Set, states queued behind the one just raised would sit until
                // the next enqueue.
                m_consumerWaitHandle.Set();
              }

              m_isTransitionStateSent = true;
              m_lyncPresenceSynchronizer.RaiseOnLyncPresenceReceived( new LyncPresenceChangedEventArgs( ts ) );
            }
          }

          // This wait runs even when nothing was raised this round, so a wake-up while a state is
          // still pending can cost up to m_waitTime.
          var isTransitionStateReceived = m_transitionStateReceivedHandle.WaitOne( m_waitTime );

          if( !isTransitionStateReceived ) {
            lock( m_isTransitionStateSentSync ) {
              Common.WARNING( $"TransitionStateQueueConsumer timeout of {m_waitTime} milliseconds elapsed. Sent transition state may not have been received." );
              m_isTransitionStateSent = false;

              // IsStateFromSkype with removal may itself call OnTransitionStateReceived, which
              // re-enters this same lock on this thread (Monitor locks are reentrant) and sets the
              // received handle, so the next wait can return at once.
              while( m_transitionStatesToSync.TryDequeue( out var ts ) ) {
                m_lyncPresenceSynchronizer.LyncSyncCycleRecognition.IsStateFromSkype( ts, a_removeState: true );
              }
            }

            continue;
          }

          Common.TRACE( "TransitionStateReceivedHandle was set." );
        }

        Common.TRACE( "TransitionStateQueueConsumer Thread is shutting down." );
      }
      catch( Exception e ) {
        Common.ERROR( e );
      }
    }
  }
}
