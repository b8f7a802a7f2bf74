/*
 * Serializes calendar sync requests through an event queue and runs one COM-based calendar sync
 * for each list the queue delivers. Start enqueues a request, and the queue later passes the
 * collected entries to EventQueue_OnDequeueEvents, which calls Execute. Execute creates the COM
 * object from its ProgID, starts the automatic calendar sync, and then releases the object. Errors
 * are logged, not rethrown.
 */
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Log;
using System;
using System.Runtime.InteropServices;
using XPhoneConnector = CALBEREL.Atlas.XPhoneConnector;

namespace CALBEREL.XpNotesCOMClient
{
  internal class CCalendarSync
  {
    private static CCalendarSync m_instance = null;
    /// <summary>
    /// Lock object for the singleton; the boxed int is used only as a reference to lock on.
    /// </summary>
    private static object m_muxInstance = 1;

    private ATEventQueue<bool> EventQueue { get; set; }

    /// <summary>
    /// Lazily creates the single instance under the lock, so concurrent first calls share one
    /// instance and one queue.
    /// </summary>
    public static CCalendarSync Instance
    {
      get
      {
        lock( m_muxInstance )
        {
          if( m_instance != null )
            return m_instance;

          m_instance = new CCalendarSync();
          return m_instance;
        }
      }
    }

    private CCalendarSync()
    {
      try
      {
        Log.Common.TRACE( "Create CCalendarSync" );

        lock( m_muxInstance )
        {
          this.EventQueue = new ATEventQueue<bool>
          {
            EventCollectionTime = 3000, // 3 * 1000 ms
        };
          this.EventQueue.OnDequeueEvents += new ATEventQueue<bool>.DequeueEventsDelegate( this.EventQueue_OnDequeueEvents );
        }

        Log.Common.TRACE( "CCalendarSync successfully created" );
      }
      catch( Exception ex )
      {
        CNotesCOMClient.LogException_Error( Log.Common, ex, "Cannot create CCalendarSync" );
      }
    }

    public void Start( string a_logInfo )
    {
      Log.Cti.TRACE( "Calendar sync request added to queue.\n" + a_logInfo );

      // The enqueued value carries no meaning, because the handler ignores the list's contents.
      this.EventQueue.Enqueue( true, false );
    }

    /// <summary>
    /// Several Start calls delivered in one list still produce a single sync run.
    /// </summary>
    private void EventQueue_OnDequeueEvents( System.Collections.Generic.List<bool> a_list )
    {
      this.Execute();
    }

    private void Execute()
    {
      XPhoneConnector.IC4BGroupWareSyncNotes xpSyncNotes = null;

      try
      {
        Type objType = Type.GetTypeFromProgID( "XpSyncNotes.CAppSync" );
        if( null == objType )
        {
          throw new Exception( "GetTypeFromProgID for 'XpSyncNotes.CAppSync' failed" );
        }

        // The 'as' cast yields null when the object lacks the interface, which the check below
        // turns into an exception.
        xpSyncNotes = Activator.CreateInstance( objType ) as XPhoneConnector.IC4BGroupWareSyncNotes;
        if( xpSyncNotes == null )
        {
          throw new Exception( "CreateInstance for 'XpSyncNotes.CAppSync' failed" );
        }

        Log.Cti.TRACE( "Calendar sync started" );
        xpSyncNotes.StartSyncCalendarAuto();
        Log.Cti.TRACE( "Calendar sync finished" );
      }
      catch( Exception ex )
      {
        CNotesCOMClient.LogException_Error( Log.Cti, ex, "Cannot start calendar sync" );
      }
      finally
      {
        // Runs on both success and failure; a null reference is skipped inside Release.
        this.Release( xpSyncNotes );
      }
    }

    /// <summary>
    /// Catches and logs its own errors, so the finally block in Execute cannot throw.
    /// </summary>
    private void Release( XPhoneConnector.IC4BGroupWareSyncNotes a_xpSyncNotes )
    {
      try
      {
        if( a_xpSyncNotes != null )
        {
          Marshal.ReleaseComObject( a_xpSyncNotes );
        }
      }
      catch( Exception ex )
      {
        CNotesCOMClient.LogException_Error( Log.Cti, ex, "Cannot release 'XpSyncNotes.CAppSync'" );
      }
    }
  }
}
