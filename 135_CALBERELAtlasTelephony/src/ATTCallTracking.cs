/*
 * Keeps a thread-safe, ordered list of calls, each identified by a GUID and carrying a line
 * number, a state and flags, and converts the list to and from an indexed option string. Every
 * member locks the same list, and reads return either copies or single items taken under that
 * lock. ParseData rebuilds the list through AddCall, and SerializeData writes one option group per
 * position; ISerializable stores that string under "stream". Cloning copies each call, and
 * equality matches calls regardless of their order or stored Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Runtime.Serialization;

using CALBEREL.Atlas;


namespace CALBEREL.Atlas.Telephony {
  [Serializable]
  public class ATTCallTracking : ICloneable, ISerializable, IEquatable<ATTCallTracking> {
    const byte m_streamVersion = 1;

    /// <summary>
    /// The list is also the lock object for every member, so all reads and writes are serialized on
    /// it.
    /// </summary>
    [NonSerialized]
    readonly List<Call> m_calls = new List<Call>();

    public ATTCallTracking() { }

    /// <summary>
    /// Copies the given calls and renumbers them in enumeration order; calls with indices 4, 9, 2
    /// become 0, 1, 2.
    /// </summary>
    public ATTCallTracking( IEnumerable<Call> a_calls ) {
      int index = 0;
      foreach( var c in a_calls )
        m_calls.Add( c.Clone( index++ ) );
    }

    public ATTCallTracking( object a_data ) { ParseData( a_data ); }

    /// <summary>
    /// The copy lets callers iterate without holding the lock, but the Call objects inside are the
    /// same instances.
    /// </summary>
    public List<Call> Snapshot() {
      lock( m_calls )
        return new List<Call>( m_calls );
    }


    /// <summary>
    /// Returns the existing call for the GUID if there is one, otherwise appends a call whose Index
    /// is the current count. SingleOrDefault throws if two calls already share the GUID.
    /// </summary>
    public Call AddCall( ATGuid a_guid ) {
      lock( m_calls ) {
        var call = m_calls.SingleOrDefault( x => x.Guid == a_guid );
        if( call == null ) {
          call = new Call( m_calls.Count, a_guid );
          m_calls.Add( call );
        }
        return call;
      }
    }

    public void Clear() {
      lock( m_calls )
        m_calls.Clear();
    }

    public int Count {
      get { lock( m_calls ) { return m_calls.Count; } }
    }

    /// <summary>
    /// Returns null instead of throwing for a negative index or one past the end.
    /// </summary>
    public Call GetCall( int a_index ) {
      lock( m_calls ) {
        if( a_index >= 0 && m_calls.Count > a_index ) {
          return m_calls[a_index];
        }
        return null;
      }
    }

    public bool HasCall( ATGuid a_guid ) {
      lock( m_calls )
        return m_calls.Any( x => x.Guid == a_guid );
    }

    public Call GetCall( ATGuid a_guid ) {
      lock( m_calls )
        return m_calls.SingleOrDefault( x => x.Guid == a_guid );
    }

    public Call First { get { lock( m_calls ) return m_calls.FirstOrDefault(); } }
    public Call Last { get { lock( m_calls ) return m_calls.LastOrDefault(); } }

    #region Serialization handling

    protected ATTCallTracking( SerializationInfo info, StreamingContext context ) {
      byte ver = info.GetByte( "ver" );
      ParseData( info.GetString( "stream" ) );
    }

    [System.Security.Permissions.SecurityPermissionAttribute( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
    public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) {
      info.AddValue( "ver", m_streamVersion );
      string data = null; SerializeData( ref data );
      info.AddValue( "stream", data );
    }

    /// <summary>
    /// Reads groups "0", "1", "2" and so on until a group has a missing or empty Guid, so a gap in
    /// the numbering ends the read. A missing LineNumber gives null and a missing States or Flags
    /// gives 0. A repeated GUID reuses the earlier call through AddCall and overwrites its fields.
    /// Clear and AddCall take the same lock again, which Monitor allows on the owning thread.
    /// </summary>
    public void ParseData( object a_data ) {
      lock( m_calls ) {
        Clear();
        for( int i = 0; ; i++ ) {
          var idx = i.ToString();
          string callGuid = ATTCltRoot.GetOptionString( a_data, idx, "Guid", null );
          if( string.IsNullOrEmpty( callGuid ) ) break;
          Call call = AddCall( new ATGuid( callGuid ) );
          call.LineNumber = ATTCltRoot.GetOptionString( a_data, idx, "LineNumber", null );
          call.States = (enumCallStates)ATTCltRoot.GetOptionInt( a_data, idx, "States", 0 );
          call.Flags = (enumCallStateFlags)ATTCltRoot.GetOptionInt( a_data, idx, "Flags", 0 );
        }
      }
    }

    /// <summary>
    /// Groups are keyed by list position, not by Index, so ParseData reads them back in the same
    /// order. A null input starts from an empty string.
    /// </summary>
    public void SerializeData( ref string a_data ) {
      lock( m_calls ) {
        if( a_data == null ) a_data = "";
        for( int i = 0; i < m_calls.Count; i++ ) {
          var idx = i.ToString();
          var call = m_calls[i];
          ATTCltRoot.AddOptionString( ref a_data, idx, "Guid", call.Guid.ToString() );
          ATTCltRoot.AddOptionString( ref a_data, idx, "LineNumber", call.LineNumber );
          ATTCltRoot.AddOptionInt( ref a_data, idx, "States", (int)call.States );
          ATTCltRoot.AddOptionInt( ref a_data, idx, "Flags", (int)call.Flags );
        }
      }
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Keeps each call's Index and fills the new list from a snapshot, so this list's lock is not
    /// held while the copy is built.
    /// </summary>
    object ICloneable.Clone() {
      ATTCallTracking ret = new ATTCallTracking();
      Snapshot().ForEach( x => ret.m_calls.Add( x.Clone() ) );
      return ret;
    }

    public ATTCallTracking Clone() {
      return (this as ICloneable).Clone() as ATTCallTracking;
    }

    #endregion

    #region IEquatable<ATTCallTracking> Members

    /// <summary>
    /// Order-insensitive: each call here must match a distinct call in the other list, ignoring
    /// Index. Removing each match from the snapshot makes duplicates count, so two equal calls here
    /// need two equal calls there.
    /// </summary>
    public bool Equals( ATTCallTracking other ) {
      if( object.ReferenceEquals( this, other ) ) return true;
      if( other == null ) return false;
      if( Count != other.Count ) return false;

      var otherSnapshot = other.Snapshot();
      lock( m_calls ) {
        // The other list may have changed between reading its Count and taking the snapshot.
        if( otherSnapshot.Count != other.Count ) return false;

        foreach( var it in m_calls ) {
          var it2 = otherSnapshot.FirstOrDefault( x => x.Equals( it, true ) );
          if( it2 == null ) return false;
          otherSnapshot.Remove( it2 );
        }
      }

      return true;
    }

    #endregion

    public class Call : ICloneable, IEquatable<Call> {
      public Call( int a_index, ATGuid a_guid ) {
        Index = a_index;
        Guid = a_guid;
        LineNumber = null;
        States = enumCallStates.CS_UNKNOWN;
        Flags = enumCallStateFlags.CSF_EMPTY;
      }

      public int Index { get; private set; }
      public ATGuid Guid { get; private set; }
      public string LineNumber { get; set; }
      public enumCallStates States { get; set; }
      public enumCallStateFlags Flags { get; set; }

      #region ICloneable Members

      /// <summary>
      /// Shallow copy: the GUID and line-number references are shared with the original.
      /// </summary>
      object ICloneable.Clone() {
        return this.MemberwiseClone();
      }

      /// <summary>
      /// A given index renumbers the copy; null keeps the original Index.
      /// </summary>
      public Call Clone( int? a_index = null ) {
        var ret = (this as ICloneable).Clone() as Call;
        if( a_index.HasValue ) ret.Index = a_index.Value;
        return ret;
      }

      #endregion

      #region IEquatable<Call> Members

      public bool Equals( Call other ) {
        return Equals( other, false );
      }

      /// <summary>
      /// LineNumber is compared ordinally, and two nulls count as equal.
      /// </summary>
      public bool Equals( Call other, bool a_ignoreIndex ) {
        if( object.ReferenceEquals( this, other ) ) return true;
        if( other == null ) return false;

        if( !a_ignoreIndex && Index != other.Index ) return false;
        if( Guid != other.Guid ) return false;
        if( !string.Equals( LineNumber, other.LineNumber ) ) return false;
        if( States != other.States ) return false;
        if( Flags != other.Flags ) return false;

        return true;
      }

      #endregion

    }
  }
}
