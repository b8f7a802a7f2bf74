/*
 * Wraps telephony access behind one object that runs in one of two modes, fixed at construction.
 * With events enabled, it lazily opens a shared IATTConnection and turns its virtual lines into
 * IntSimple objects, which it caches in each line's Tag. It also relays the connection and
 * line-list events. With events disabled, it talks to an ITelephonySimple contract service
 * instead, which returns flat ArrayList records that are mapped into IntSimple objects kept in a
 * registry by line key. Connection setup, the registry and shutdown are serialised on one lock
 * object.
 */
using System.Collections;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using Unity;

namespace CALBEREL.Atlas.Telephony
{
   // Interface implementation
   // Implementation of connection management and line creation
   public class IntSimpleConnection:IATTSimpleConnection
    {
      // Events enabled ?
      readonly bool m_enableEvents;
      // Should connection use one background thread for NDE ?
      readonly bool m_oneBackgroundThread;
      
      readonly ATTLicense m_lic;
      
      /// <summary>
      /// Contract service used only when events are disabled; it is created lazily and disposed in
      /// Shutdown.
      /// </summary>
      ATContractWrapper<ITelephonySimple> m_service;
      readonly IUnityContainer m_unity;
      /// <summary>
      /// True while the license key still has to be sent to the service; set again on every service
      /// connect so a reconnected service gets the key again.
      /// </summary>
      bool m_updateLic = true;

      IATTConnection m_connection;
      /// <summary>
      /// Boxed value used only as a lock target for the connection and the line registry.
      /// </summary>
      readonly object m_muxConnection=1;

      // Line registry for simple line use
      Hashtable m_usedLines = new Hashtable();

      /// <summary>
      /// Caller-owned value; this class only stores and returns it.
      /// </summary>
      object m_tag;

      public IntSimpleConnection(IUnityContainer a_unity,bool a_enableEvents,bool a_oneBackgroundThread,ATTLicense a_lic)
      {
       m_unity=a_unity;
       m_enableEvents=a_enableEvents;
       m_oneBackgroundThread=a_oneBackgroundThread;
       m_lic=a_lic;
      }
      void m_service_OnConnected(object sender, ATEventArg<bool> e)
      {
        m_updateLic =true;
      }

      /// <summary>
      /// Creates the connection on first use, or reconnects an existing one that has dropped.
      /// Handlers are attached before Connect so that events raised during connecting are relayed.
      /// The field is assigned only after Connect returns, so a throwing Connect leaves it null and
      /// the next call starts over.
      /// </summary>
      void VerifyConnection()
      {
      lock(m_muxConnection) {
        if (m_connection==null)
        {
          IATTConnection l_connection=ATTCltRoot.NewConnection(m_unity,(Log.IATLog)null);
          l_connection.OnDisconnect+=  new ATTOnDisconnectEventHandler(this.EvtOnDisconnect);
          l_connection.OnConnect+=     new ATTOnConnectEventHandler(this.EvtOnConnect);
          l_connection.OnVirtualLineAdd+= new ATTOnVirtualLineAddEventHandler(this.EvtOnVirtualLineAdd);
          l_connection.OnVirtualLineRemove+= new ATTOnVirtualLineRemoveEventHandler(this.EvtOnVirtualLineRemove);
          l_connection.License=m_lic;
          l_connection.OneBackgroundThread=m_oneBackgroundThread;
          l_connection.Connect(null);

          m_connection=l_connection;
        }
        else 
        {
          if (!m_connection.IsConnected)
          {
            m_connection.Connect(null);
          }
        }
       }
      }

      /// <summary>
      /// Detaches the handlers, nulls the field before disconnecting and empties the line registry,
      /// so later calls rebuild everything. Removing a freshly built delegate works because
      /// delegates compare equal by target and method.
      /// </summary>
      void Shutdown()
      {
      lock(m_muxConnection) {
        if (m_connection!=null)
        {
          m_connection.OnDisconnect-=  new ATTOnDisconnectEventHandler(this.EvtOnDisconnect);
          m_connection.OnConnect-=     new ATTOnConnectEventHandler(this.EvtOnConnect);
          m_connection.OnVirtualLineAdd-= new ATTOnVirtualLineAddEventHandler(this.EvtOnVirtualLineAdd);
          m_connection.OnVirtualLineRemove-= new ATTOnVirtualLineRemoveEventHandler(this.EvtOnVirtualLineRemove);

          IATTConnection l_connection=m_connection;
          m_connection=null;
          if (l_connection.IsConnected)
          {
            l_connection.Disconnect(null);
          }
        }
        m_usedLines.Clear();
        }

       // The service is released outside the lock.
       if (m_service!=null)
       {
         m_service.OnConnected-= new System.EventHandler<ATEventArg<bool>>(this.m_service_OnConnected);
         m_service.Dispose();
         m_service=null;
       }
      }



      /// <summary>
      /// Returns null in events mode. With a_bThrow true, it throws unless a connected service
      /// exists. With a_bThrow false, creation or license errors are swallowed, and the interface
      /// may be returned even while disconnected.
      /// </summary>
      ITelephonySimple GetTelephonySimple(bool a_bThrow)
      {
        if (m_enableEvents) return null;
        // Contract
        if (m_service==null)
        {
          try
          {
            m_updateLic=true; 
            m_service =ATContractWrapper<ITelephonySimple>.Create(m_unity);
            m_service.OnConnected+= new System.EventHandler<ATEventArg<bool>>(this.m_service_OnConnected);
          }
          catch
          {
            if (a_bThrow) throw;
          }
        }

        if (a_bThrow)
        {
         if (m_service==null || !m_service.IsConnected) throw new ATTCltException(ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj("ITelephonySimple"));
        }

        if (m_service==null) return null;

        // Send license to the service
        if (m_updateLic && m_service.IsConnected)
        {
          try
          {
            m_service.Interface.SetLicenseKey(ATTLicense.GetKey(m_lic),ATTLicense.GetInterface(m_lic),ATTLicense.GetInternal(m_lic));
            m_updateLic=false;
          }
          catch
          {
            if (a_bThrow) throw;
          }
        }
         
        return m_service.Interface;
      }

       /// <summary>
       /// Events-mode mapping from a virtual line to an IntSimple, reusing the one cached in Tag.
       /// It returns null for lines that are neither static nor dynamic, or that have no active
       /// lines. Otherwise it builds the IntSimple from the first active line.
       /// </summary>
       IntSimple GetLine(IATTVirtualLine a_vline)
      {
        ATTCltRoot.Log.Assert(m_enableEvents,"CALBEREL.Atlas.Telephony.IntSimpleConnection.GetLine");
                  
        if (a_vline.Tag is IntSimple) return (IntSimple)a_vline.Tag;
        if (!a_vline.IsInitialized) a_vline.Init(a_vline.RightInitOwner,true,false,null);

        // MOnitoring use, if not line for monitoring is not assigned
        if ((a_vline.Type & (enumVirtualLineType.VLTYPE_STATIC | enumVirtualLineType.VLTYPE_DYNAMIC))==0) return null;
        ATTLineInfoList l_lines=a_vline.ActiveLines;
        if (l_lines.Count==0) return null;
  
        IntSimple l_line=new IntSimple(m_unity,IntSimple.ATTSBuildLineID(a_vline,l_lines[0]),true,m_connection,m_lic);

        a_vline.Tag=l_line;

        return l_line;
      }

      /// <summary>
      /// Non-events mapping of one record in the service data. The line key sits at a_idxBase+1,
      /// and the line info is parsed from the same offset. An IntSimple already registered under
      /// that key is reused and only its LineInfo is refreshed.
      /// </summary>
      IntSimple GetLine(ArrayList a_data,int a_idxBase)
      {
        ATTCltRoot.Log.Assert(!m_enableEvents,"CALBEREL.Atlas.Telephony.IntSimpleConnection.GetLine");
        lock(m_muxConnection)
        {
          string l_sLineKey =(string)a_data[a_idxBase+1];
          ATTSLineInfo l_li=new ATTSLineInfo(a_data,a_idxBase+1);
 
          IntSimple l_line=(IntSimple)m_usedLines[l_sLineKey];

          if (l_line==null)
          {
            l_line=new IntSimple(m_unity,l_sLineKey,false,null,m_lic);
            m_usedLines[l_sLineKey]=l_line;
          }
          l_line.LineInfo=l_li;

          return l_line;
        }
      }

      #region IATTSimpleConnection Members

      public bool EventsEnabled
      {
        get { return m_enableEvents; }
      }

      public event ATTSOnConnectionChangeEventHandler OnConnectionChange;

      public event ATTSOnLineListChangeEventHandler OnLineAdd;

      public event ATTSOnLineListChangeEventHandler OnLineRemove;


      public void Disconnect()
      {
        try
        {
          Shutdown();
        }
        catch
        {
        }
      }

      /// <summary>
      /// Reading this can open or reconnect the connection, or create the service. Any failure
      /// reads as false.
      /// </summary>
      public bool IsConnected
      {
        get {
          try
          {
            if (m_enableEvents)
            {
             VerifyConnection();
             return m_connection.IsConnected;
            }
            else
            {
              // This throws unless the service is connected, so reaching the next line means it is
              // connected.
              GetTelephonySimple(true);
              return true;
             }
          }
          catch 
          {
          }
          return false;
        }
      }

      public IATTSimple MainLine
      {
        get {
          if (m_enableEvents)
          {
          lock(m_muxConnection) {
            VerifyConnection();

            if (m_connection.Count==0)
             throw new ATTCallException(ResX.Ids_Ex_call_NoLineForUserObj);

            IATTVirtualLine l_vline=m_connection[0];
            // The main line must be the first virtual line, belong to the user and have child
            // index 0.
            if (!l_vline.ParentUser || l_vline.ChildIndex!=0)
              throw new ATTCallException(ResX.Ids_Ex_call_NoLineForUserObj);

            IntSimple l_line=GetLine(l_vline);
            if (l_line==null) throw new ATTCallException(ResX.Ids_Ex_call_NoLineForUserObj);

            return l_line;   
           }
          }
          else {
            // Element 1 holds the record count, so a count of zero means no main line. The single
            // record starts at index 2.
            ArrayList l_data=GetTelephonySimple(true).GetLines(1);
            IntSimple.ATTSVerifyDataVersion(l_data);
            if (l_data.Count<2 || (int)l_data[1]==0) throw new ATTCallException(ResX.Ids_Ex_call_NoLineForUserObj);

            IntSimple l_line=GetLine(l_data,2);
            if (l_line==null) throw new ATTCallException(ResX.Ids_Ex_call_NoLineForUserObj);

            return l_line;
          }
      }
      }

      public ArrayList FindLines(ATTSLineType a_mask)
      {
        ArrayList l_lines=new ArrayList();

        if (m_enableEvents)
        {
        lock(m_muxConnection) {
          VerifyConnection();

          // In events mode, lines of a matching type that yield no IntSimple (no active line, or
          // neither static nor dynamic) are left out of the result.
          System.Collections.Generic.List<IATTVirtualLine> l_vlines=IntSimple.ATTSFindLines(m_connection,a_mask);
          foreach(IATTVirtualLine l_vline in l_vlines)
          {
            IntSimple l_line=GetLine(l_vline);
            if (l_line!=null) l_lines.Add(l_line);
          }
        }
        }
        else
        {
          ArrayList l_data=GetTelephonySimple(true).GetLines((int)a_mask);
          IntSimple.ATTSVerifyDataVersion(l_data);
          if (l_data.Count<2) return l_lines;

          // Element 1 is the record count and element 2 is the record stride. For example, count 3
          // and stride 5 give base indices 2, 7 and 12, so the keys are read at 3, 8 and 13.
          for(int i=0;i<(int)l_data[1];i++)
          {
            IntSimple l_line=GetLine(l_data,2+i*(int)l_data[2]);
            if (l_line!=null) l_lines.Add(l_line);
          }
        }

        return l_lines;
      }

      public object Tag
      {
        get
        {
          return m_tag;
        }
        set
        {
          m_tag = value;
        }
      }

      #endregion

      #region Events

      /// <summary>
      /// Relayed as OnConnectionChange with false; the third argument is always null here.
      /// </summary>
      void EvtOnDisconnect(IATTConnection a_connection, enumServiceChangeReason a_nServiceChangeReason)
      {
        if (m_enableEvents)
        {
          if (OnConnectionChange!=null)
          {
            OnConnectionChange(this,false,null);
          }
        }
      }

      void EvtOnConnect(IATTConnection a_connection)
      {
        if (m_enableEvents)
        {
          if (OnConnectionChange!=null)
          {
            OnConnectionChange(this,true,null);
          }
        }
      }

      /// <summary>
      /// Nothing is mapped when no OnLineAdd subscriber exists, so the line's Tag stays unset until
      /// a later GetLine.
      /// </summary>
      void EvtOnVirtualLineAdd(IATTConnection a_connection,IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason)
      {
       if (m_enableEvents)
       {
          if (OnLineAdd!=null)
          {
            IntSimple l_line=GetLine(a_virtualLine);
            if (l_line!=null)
            {
              OnLineAdd(this,l_line);
            }
          }
       }
      }
      void EvtOnVirtualLineRemove(IATTConnection a_connection,IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason)
      {
       if (m_enableEvents)
       {
          if (OnLineRemove!=null)
          {
            // The mapping runs before Tag is cleared, so a cached IntSimple is reported. If none
            // is cached, a new one may be built just for this event.
            IntSimple l_line=GetLine(a_virtualLine);
            a_virtualLine.Tag=null; // prekinuti poezu

            if (l_line!=null)
            {
              OnLineRemove(this,l_line);
            }
          }
       }
      }

      #endregion

      
    }
}
