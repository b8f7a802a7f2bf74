/*
 * Opens a connection to the XPhone server when constructed and pushes calendar appointment data to
 * the UserPresence module over it. Each push opens a contract wrapper with this instance as
 * callback target, then attaches, sends the data and detaches. Dispose releases the connector,
 * after which the other members cannot be used.
 */
using System;

#pragma warning disable 618

namespace CALBEREL.XpSyncOutlookOM
{
  using System;
  using System.Diagnostics;
  using System.Linq;
  using CALBEREL.Atlas;
  using CALBEREL.Atlas.Connection;
  using CALBEREL.Atlas.Log;
  using CALBEREL.Atlas.Model;
  using CALBEREL.Atlas.UserPresence;
  using CALBEREL.Atlas.UserPresence.CalendarSync;

  internal class UserPresenceClient : CALBEREL.Atlas.UserPresence.IAUPClientCallbackContract, IDisposable
  {
    #region Members

    /// <summary>
    /// Reads through the open connection's state, so it fails once Dispose has set the connector to
    /// null.
    /// </summary>
    public ATGuid UserGuid
    {
      get { return m_connector.ConnectionStateInfo.UserInfo.Guid; }
    }

    internal ATClientConnector m_connector;
    #endregion

    #region Constructor
    public UserPresenceClient()
    {
      Logger.INFO("Create connection to XPhone Server");
      // Uses single sign-on and opens the connection immediately, so the connector is ready before
      // any push.
      m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());

      Logger.INFO("Open connection to XPhone Server");
      m_connector.OpenInstantly();
    }
    #endregion

    /// <summary>
    /// Throws ArgumentNullException for null data. The wrapper is disposed even if a call throws,
    /// and the elapsed time is logged only after a successful transfer.
    /// </summary>
    public void PushAppointmentData(CalendarAppointmentListData a_data)
    {
      if (a_data == null) throw new ArgumentNullException("a_data");
      Stopwatch runTimer = Stopwatch.StartNew();

      Logger.INFO("Connect to UserPresence Module");
      using (var apiContract = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
      {
        Logger.INFO(string.Format("Push appointment data to UserPresence Module ({0} ComplexAppointments, SyncStartTime {1}, SyncDays {2})",
          a_data.ComplexAppointments.Count, a_data.SyncStartTime, a_data.SyncDays));

        // Transfer data
        apiContract.Interface.Attach(null, false, false);
        apiContract.Interface.UpdateAppointments2(a_data);
        apiContract.Interface.Detach();
      }
      runTimer.Stop();

      Logger.INFO(string.Format("Transfer completed in {0}ms", runTimer.ElapsedMilliseconds));
    }

    #region Implementation
    /// <summary>
    /// Required by the callback contract because this object is passed to the wrapper; the
    /// notifications are ignored.
    /// </summary>
    void IAUPClientCallbackContract.OnConfigChanged()
    {
    }

    void IAUPClientCallbackContract.OnStatusChanged()
    {
    }

    public void Dispose()
    {
      m_connector.SafeDispose();
      m_connector = null;
    }
    #endregion

    #region Accessors
    protected static IATLog Logger
    {
      get { return Log.Write; }
    }
    #endregion
  }
}
