/*
 * Keeps two histories of presence transition states, one for Skype and one for XPhone, so a later
 * state can be checked against what that source already reported. Callers record states with
 * ReceivedSkypeState and ReceivedXPhoneState, then query with IsStateFromSkype or
 * IsStateFromXPhone, optionally consuming the match. Consuming a Skype match also calls
 * OnTransitionStateReceived on the shared TransitionStateQueue, which clears its in-flight flag
 * and releases its consumer thread. Both lookups go through ContainsTransitionState, which treats
 * any two OnThePhone states as equal.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Dashboard.SkypeClientSync;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  using static CALBEREL.Dashboard.Log;
  public class LyncSyncCycleRecognition : ILyncSyncCycleRecognition
  {
    /// <summary>
    /// Each list grows by one entry per received state and shrinks only when a query passes
    /// a_removeState = true; entries are not removed in any other way.
    /// </summary>
    private readonly List<TransitionState> m_receivedSkypePresenceStates = new List<TransitionState>();
    private readonly List<TransitionState> m_receivedXPhonePresenceStates = new List<TransitionState>();

    /// <summary>
    /// Separate locks let Skype and XPhone traffic proceed without blocking each other; every add,
    /// lookup and removal on a list happens under its matching lock.
    /// </summary>
    private readonly object m_receivedSkypePresenceStatesSync = new object();
    private readonly object m_receivedXPhonePresenceStatesSync = new object();

    private readonly TransitionStateQueue m_transitionStateQueue;

    public LyncSyncCycleRecognition( TransitionStateQueue a_transitionStateQueue ) {
      m_transitionStateQueue = a_transitionStateQueue;
    }

    public void ReceivedSkypeState( TransitionState a_transitionState ) {
      try {
        lock( m_receivedSkypePresenceStatesSync ) {
          m_receivedSkypePresenceStates.Add( a_transitionState );

          Common.TRACE( $@"Added TransitionState = {a_transitionState} to received skype presence state collection. Collection content: {string.Join( ",", m_receivedSkypePresenceStates )} " );
        }
      }
      catch( Exception e ) {
        Common.ERROR( e );
      }
    }

    public void ReceivedXPhoneState( TransitionState a_transitionState ) {
      lock( m_receivedXPhonePresenceStatesSync ) {
        m_receivedXPhonePresenceStates.Add( a_transitionState );

        Common.TRACE( $@"Added TransitionState = {a_transitionState} to received xphone presence state collection. Collection content: {string.Join( ",", m_receivedXPhonePresenceStates )} " );
      }
    }

    /// <summary>
    /// Returns true if an equivalent state was recorded from Skype. With a_removeState the newest
    /// match is removed and the queue is signalled; without it the list is left untouched. Any
    /// exception is logged and reported as false.
    /// </summary>
    public bool IsStateFromSkype( TransitionState a_transitionState, bool a_removeState = false ) {
      lock( m_receivedSkypePresenceStatesSync ) {
        try {
          if( a_removeState )
            return RemoveFromReceivedSkypePresenceStates( a_transitionState );

          var contains = ContainsTransitionState( m_receivedSkypePresenceStates, a_transitionState );
          Common.TRACE( $@"Skype Cycle Recognition: Skype presence state collection contains TransitionState ({a_transitionState}) = {contains}. Skype presence state collection content: {string.Join( ",", m_receivedSkypePresenceStates )} " );
          return contains;
        }
        catch( Exception exc ) {
          Common.ERROR( exc );
        }
      }
      return false;
    }

    /// <summary>
    /// Same lookup on the XPhone list, except that removing a match signals nothing.
    /// </summary>
    public bool IsStateFromXPhone( TransitionState a_transitionState, bool a_removeState = false ) {
        lock( m_receivedXPhonePresenceStatesSync ) {
        try {
          if( a_removeState )
            return RemoveFromReceivedXPhonePresenceStates( a_transitionState );

          var contains = ContainsTransitionState( m_receivedXPhonePresenceStates, a_transitionState );
          Common.TRACE( $@"XPhone Cycle Recognition: Xphone presence state collection contains TransitionState ({a_transitionState}) = {contains}. Xphone presence state collection content: {string.Join( ",", m_receivedXPhonePresenceStates )} " );
          return contains;
        }
        catch( Exception exc ) {
          Common.ERROR( exc );
        }
      }
      return false;
    }

    private bool RemoveFromReceivedXPhonePresenceStates( TransitionState a_transitionState ) {
      var contains = ContainsTransitionState( m_receivedXPhonePresenceStates, a_transitionState, true );
      var removeMessage = contains ? $@"Removed TransitionState = {a_transitionState} from received xphone presence state collection." : $@"TransitionState = {a_transitionState} was not removed from received xphone presence state collection.";
      Common.TRACE( $@"XPhone Cycle Recognition: {removeMessage} Xphone presence state collection content: {string.Join( ",", m_receivedXPhonePresenceStates )} " );
      return contains;
    }

    private bool RemoveFromReceivedSkypePresenceStates( TransitionState a_transitionState ) {
      var contains = ContainsTransitionState( m_receivedSkypePresenceStates, a_transitionState, true );
      var removeMessage = "";

      // Only a consumed match releases the queue; a miss leaves its consumer waiting until its
      // timeout.
      if( contains ) {
        m_transitionStateQueue.OnTransitionStateReceived();
        removeMessage = $@"Removed TransitionState = {a_transitionState} from received skype presence state collection.";
      }
      else {
        removeMessage = $@"TransitionState = {a_transitionState} was not removed from received skype presence state collection.";
      }

      Common.TRACE( $@"Skype Cycle Recognition: {removeMessage} Skype presence state collection content: {string.Join( ",", m_receivedSkypePresenceStates )} " );
      return contains;
    }

    /// <summary>
    /// Scans newest-first, so with duplicates the most recently added copy is the one matched and,
    /// if requested, removed; at most one entry is removed per call. Example: list [A, B, C] where
    /// B has PhoneTS OnThePhone and C does not; a query with OnThePhone but a different presence
    /// misses C, matches B by the phone rule and removes index 1, leaving [A, C].
    /// </summary>
    private bool ContainsTransitionState( List<TransitionState> a_transitionStates, TransitionState a_transitionState, bool a_removeState = false ) {
      for( var i = a_transitionStates.Count - 1 ; i >= 0 ; i-- ) {
        var ts = a_transitionStates[i];
        if( ts.Equals( a_transitionState ) || (ts.PhoneTS == PhoneTransitionState.OnThePhone && a_transitionState.PhoneTS == PhoneTransitionState.OnThePhone) ) {
          if( a_removeState ) {
            a_transitionStates.RemoveAt( i );
          }

          return true;
        }
      }

      return false;
    }
  }
}
