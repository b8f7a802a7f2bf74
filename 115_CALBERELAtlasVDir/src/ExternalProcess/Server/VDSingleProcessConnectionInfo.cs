using System;
using System.Diagnostics;
using System.Linq;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.ExternalProcess.Server;


namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
/// <summary>
/// Holds the start settings plus the process and pipe connector of one process. After Dispose,
/// setters ignore new values.
/// </summary>
public class VDSingleProcessConnectionInfo <TContract> : IDisposable
{
   private readonly object m_lock = new object();

   private bool m_disposed;
   /// <summary>
   /// Process name.
   /// </summary>
   private string m_processName;
   /// <summary>
   /// Process arguments
   /// </summary>
   private string m_processArguments;
   /// <summary>
   /// call back channel (null if not used)
   /// </summary>
   private object m_callbackChannelContract;
   /// <summary>
   /// extension used for the WCF named pipe identifier.
   /// </summary>
   private string m_wcfAddressExtension;


   /// <summary>
   /// process controller
   /// </summary>
   private ATProcessStarter m_processStarter;

   /// <summary>
   /// communication connector
   /// </summary>
   private VDWcfNamedPipeConnector<TContract> m_wcfConnector;



   /// <summary>
   /// default ctor.
   /// </summary>
   public VDSingleProcessConnectionInfo()
   {
   }

   /// <summary>
   /// Dispose
   /// </summary>
   public void Dispose()
   {
      // Read without the lock as a fast path; checked again inside the lock so dispose runs only
      // once.
      if (m_disposed)
      {
         return;
      }

      lock (m_lock)
      {
         if (m_disposed)
         {
            return;
         }

         // set disposing
         m_disposed = true;

         dispose(true);
      }
   }

   /// <summary>
   /// Internal dispose method, which also supports cleanup on resource clean-up.
   /// </summary>
   /// <param name="a_disposing"></param>
   private void dispose(bool a_disposing)
   {
      // The callback object is released first so the connection can close without it.
      m_callbackChannelContract = null;
      closeProcess();
   }

   /// <summary>
   /// create a new configuration clone
   /// </summary>
   /// <returns></returns>
   public VDSingleProcessConnectionInfo<TContract> CloneConfiguration()
   {
      // Copies only the start settings; the process, pipe connector and ConnectionId are left
      // empty so the clone can start its own process.
      return new VDSingleProcessConnectionInfo<TContract>()
      {
         m_processName = m_processName,
         m_processArguments = m_processArguments,
         m_callbackChannelContract = m_callbackChannelContract,
         WcfAddressExtension = m_wcfAddressExtension,
      };
   }

   public bool IsDisposed()
   {
      return m_disposed;
   }

   /// <summary>
   /// process name. (E.G. OxyPilot.exe or \\Exchange\Drive))
   /// </summary>
   public string ProcessName
   {
      get { return m_processName; }
      set { m_processName = value; }
   }

   /// <summary>
   /// process arguments (e.g. /p1 AtZC /p2=17 C).
   /// </summary>
   public string Arguments
   {
      get { return m_processArguments; }
      set { m_processArguments = value; }
   }

   /// <summary>
   /// hook parameter to support grouping of processes (empty means one process per caller/proxy).
   /// </summary>
   public string SharedProcessId { get; set; }

   /// <summary>
   /// extension string for the WCF named pipe identifier. (e.g. C-Section).
   /// This extension string will be added after the munged named pipe identifier.
   /// This will enable to create different instances of the same type.
   /// </summary>
   public string WcfAddressExtension
   {
      get { return m_wcfAddressExtension; }
      set { m_wcfAddressExtension = value; }
   }

   /// <summary>
   /// call back channel (null if not used)
   /// </summary>
   /// Gets or sets the callback channel contract.
   /// That means the instance of a special contract for callbacks from
   /// the process side (server) - that must be implemented on the client side.
   /// 
   /// dtor -> has to release the instance for a clean close of the connection.
   public object CallbackChannelContract
   {
      get
      {
         lock (m_lock)
         {
            return m_callbackChannelContract;
         }
      }
      set
      {
         lock (m_lock)
         {
            if (m_disposed)
            {
               return;
            }
            m_callbackChannelContract = value;
         }
      }
   }

   public string ConnectionId { get; set; }

   public VDWcfNamedPipeConnector<TContract> WcfConnector 
   {
      get
      {
         lock (m_lock)
         {
            return m_wcfConnector;
         }
      }
      set
      {
         lock (m_lock)
         {
            if (m_disposed)
            {
               return;
            }

            m_wcfConnector = value;
         }
      }
   }

   /// <summary>
   /// checks if connection is open.
   /// </summary>
   /// <returns></returns>
   public bool IsConnectionOpen()
   {
      lock (m_lock)
      {
         var conn = m_wcfConnector;
         if (conn == null)
         {
            return false;
         }

         try
         {
            switch (conn.State)
            {
               // Opening counts as open, so a channel still being opened is not replaced.
               case System.ServiceModel.CommunicationState.Opening:
               case System.ServiceModel.CommunicationState.Opened:
                  {
                     return true;
                  }
            }
         }
         catch
         {
         }
      }

      return false;
   }

   public ATProcessStarter ProcessStarter
   {
      get
      {
         lock (m_lock)
         {
            return m_processStarter;
         }
      }
      set
      {
         lock (m_lock)
         {
            if (m_disposed)
            {
               return;
            }

            // Setting the same starter again must not dispose it.
            if (value == m_processStarter)
            {
               return;
            }

            // The old starter is disposed under the lock before the new one is stored.
            var temp = m_processStarter;
            m_processStarter = null;
            temp?.Dispose();

            m_processStarter = value;
         }
      }
   }

   public bool IsProcessRunning(bool a_execRefresh)
   {
      lock (m_lock)
      {
         if (m_disposed)
         {
            return false;
         }

         return isProcessRunning(a_execRefresh);
      }
   }

   /// <summary>
   /// closes process.
   /// </summary>
   /// <returns></returns>
   public bool CloseProcess()
   {
      lock (m_lock)
      {
         closeProcess();
      }

      return true;
   }

   public bool CloseConnection()
   {
      lock (m_lock)
      {
         if (m_disposed)
         {
            // diposed, means also closed.
            return true;
         }

         return closeConnection();
      }
   }


   //--------------------------------------------------------------------
   #region ProcessController

   private bool isProcessRunning(bool a_execRefresh)
   {
      if (m_processStarter == null)
      {
         return false;
      }

      Process process = m_processStarter.OwnProcess;
      if (process == null)
      {
         return false;
      }
      
      try
      {
         if (a_execRefresh)
         {
            // Without Refresh, Process can return cached state and miss an exit.
            process.Refresh();
         }

         if (process.HasExited)
         {
            return false;
         }

         return true;
      }
      catch
      {

      }

      return false;
   }

   private bool closeProcess()
   {
      bool result = true;

      // close connection
      closeConnection();

      // close process
      try
      {
         m_processStarter?.Dispose();
      }
      catch (Exception)
      {
         result = false;
      }
      finally
      {
         // Cleared even when Dispose throws, so a second close does not retry a broken starter.
         m_processStarter = null;
         ConnectionId = null;
      }

      return result;
   }

   private bool closeConnection()
   {
      bool result = true;
      try
      {
         m_wcfConnector?.Dispose();
      }
      catch (Exception)
      {
         result = false;
      }
      finally
      {
         m_wcfConnector = null;
      }
      return result;
   }
   #endregion
}
}
