using System;
using System.IO;
using System.Xml.XPath;

namespace CALBEREL.Atlas.Loader
{
  /// <summary>
  /// Summary description for LDRemotingServices.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This is the proxy for the remoted loader manager.
  /// Over this object all interfaces can be accessed.
  /// </para>
  /// <para>
  /// Use a concrete instance of <see cref="LDRemotingServices"/> to find a module.
  /// </para>
  /// <para>
  /// The remoted object has the the name: AtlasLoader.LDRemotingServices
  /// </para>
  /// <para>
  /// The port is read from the configuration file atlas.xml in the application directory.
  /// </para>
  /// </remarks>
  /// <example>
  /// <code>
  ///   LDRemotingServices ls = new LDRemotingServices();
  /// </code>
  /// </example>
  public class LDRemotingServices
  {
    public LDRemotingServices()
    {
      // Both steps run with exceptions enabled, so an unreadable atlas.xml on the first read or a
      // failed proxy creation surfaces from the constructor.
      SetDefaultHostAndPort(true);
      Connect(true);
    }

    /// <summary>
    /// Host and port are static and read from atlas.xml only once per process, under m_readLock.
    /// m_defaultHost is set before the file is opened, so a failed read is never retried: later
    /// instances get localhost with port 0 and no exception.
    /// </summary>
    private void SetDefaultHostAndPort(bool a_throwException)
    {
      lock (m_readLock)
      {
        if (m_defaultHost == null)
        {
          try
          {
            m_defaultHost = "localhost";

            string xmlConfig = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "atlas.xml");
            XPathDocument doc = new XPathDocument(xmlConfig);
            XPathNavigator nav = doc.CreateNavigator();
            // SelectSingleNode takes the first matching port attribute in document order. With no
            // match it returns null, and reading Value then throws, which the catch below handles.
            XPathNavigator defaultportNode = nav.SelectSingleNode("//configuration/system.runtime.remoting/application/channels/channel/@port");

            // A non-numeric port leaves m_defaultPort at 0.
            int.TryParse(defaultportNode.Value, out m_defaultPort);
          }
          catch (Exception)
          {
            if (a_throwException)
            {
              throw;
            }
          }
        }
      }

      m_host = m_defaultHost;
      m_port = m_defaultPort;
    }

    /// <summary>
    /// Connect to the remoted service. This is done in the constructor. Reconnect after a failure.
    /// </summary>
    /// <param name="a_throwException"></param>
    private void Connect(bool a_throwException)
    {
      try
      {
        // Probing the existing proxy with a cheap remote call detects a dropped connection. On
        // failure the proxy is discarded so a new one is created below.
        if (m_remotingServices != null)
        {
          m_remotingServices.GetInterfaceVersion();
        }
      }
      catch (Exception)
      {
        m_remotingServices = null;
        if (a_throwException)
        {
          throw;
        }
      }

      // A thread that finds another attempt in progress returns at once without waiting, possibly
      // leaving m_remotingServices null for its caller.
      if (m_remotingServices == null && m_isConnecting == false)
      {
        lock (m_connectLock)
        {
          if (m_remotingServices == null && m_isConnecting == false)
          {
            try
            {
              // set flag to prevent to call Connect multiple times at the same time
              m_isConnecting = true;

              // connect to remote services
              string url = string.Format("http://{0}:{1}/AtlasLoader.LDRemotingServices", m_host, m_port);
              m_remotingServices = Activator.GetObject(typeof(LDRemotingServices), url) as LDRemotingServices;
            }
            catch (Exception)
            {
              m_remotingServices = null;
              if (a_throwException)
              {
                throw;
              }
            }
            finally
            {
              // reset flag
              m_isConnecting = false;
            }
          }
        }
      }
    }
    // -------------------------------------------------------------------

    // ---------------------Remoting access-------------------------------

    public virtual object GetObject(string a_moduleID, string a_objectname)
    {
      // At most two attempts are made. A result from the remote call, null included, is returned
      // as is. Only a missing proxy or an exception leads to Connect(false), which swallows
      // errors, so failure ends in null rather than an exception.
      object obj = null;

      // try two times
      // second time helps in case that remoting object was disconnected by timeout before
      int counter = 2;
      do
      {
        counter--;

        try
        {
          if (m_remotingServices != null)
          {
            return m_remotingServices.GetObject(a_moduleID, a_objectname);
          }
          else
          {
            obj = null;
          }
        }
        catch (Exception)
        {
          obj = null;
        }

        // try to reconnect, but without exception supression at this level
        // we handle the exceptions on our own
        if (obj == null)
        {
          Connect(false);
        }

      } while (obj == null && 0 < counter);

      return obj;
    }

    public virtual string GetCurrentUserGuid()
    {
      string guid = null;

      // try two times
      // second time helps in case that remoting object was disconnected by timeout before
      int counter = 2;
      do
      {
        counter--;

        try
        {
          if (m_remotingServices != null)
          {
            return m_remotingServices.GetCurrentUserGuid();
          }
          else
          {
            guid = null;
          }
        }
        catch (Exception)
        {
          guid = null;
        }

        // try to reconnect, but without exception supression at this level
        // we handle the exceptions on our own
        if (guid == null)
        {
          Connect(false);
        }

      } while (guid == null && 0 < counter);

      return guid;
    }

    /// <summary>
    /// 0 doubles as the failure value, so a caller cannot tell a server reporting 0 from two failed
    /// attempts.
    /// </summary>
    public virtual int GetInterfaceVersion()
    {
      int version = 0;

      // try two times
      // second time helps in case that remoting object was disconnected by timeout before
      int counter = 2;
      do
      {
        counter--;

        try
        {
          if (m_remotingServices != null)
          {
            return m_remotingServices.GetInterfaceVersion();
          }
          else
          {
            version = 0;
          }
        }
        catch (Exception)
        {
          version = 0;
        }

        // try to reconnect
        if (version == 0)
        {
          Connect(false);
        }

      } while (version == 0 && 0 < counter);

      return version;
    }

    /// <summary>
    /// Returns the server time as string in UTC. Use ATConvert.ToDateTimeLocal to convert the string into local date time.
    /// </summary>
    /// <returns></returns>
    public virtual string GetAktualServerDateTimeUTC()
    {
      string servTimeUTC = null;

      // try two times
      // second time helps in case that remoting object was disconnected by timeout before
      int counter = 2;
      do
      {
        counter--;

        try
        {
          if (m_remotingServices != null)
          {
            return m_remotingServices.GetAktualServerDateTimeUTC();
          }
          else
          {
            servTimeUTC = null;
          }
        }
        catch (Exception)
        {
          servTimeUTC = null;
        }

        // try to reconnect, but without exception supression at this level
        // we handle the exceptions on our own
        if (servTimeUTC == null)
        {
          Connect(false);
        }

      } while (servTimeUTC == null && 0 < counter);

      return servTimeUTC;
    }

    /// <summary>
    /// Returns the server time zone to calculate for exsample specific days, when the Iglu pre-calculates
    /// to start writing the next day into database
    /// </summary>
    /// <returns></returns>
    public virtual TimeZone GetServerTimeZone()
    {
      // This local zone is never returned: every failed attempt sets null, so after two failures
      // the caller gets null.
      TimeZone timeZone = TimeZone.CurrentTimeZone;

      // try two times
      // second time helps in case that remoting object was disconnected by timeout before
      int counter = 2;
      do
      {
        counter--;

        try
        {
          if (m_remotingServices != null)
          {
            return m_remotingServices.GetServerTimeZone();
          }
          else
          {
            timeZone = null;
          }
        }
        catch (Exception)
        {
          timeZone = null;
        }

        // try to reconnect, but without exception supression at this level
        // we handle the exceptions on our own
        if (timeZone == null)
        {
          Connect(false);
        }

      } while (timeZone == null && 0 < counter);

      return timeZone;
    }
    // -------------------------------------------------------------------

    private LDRemotingServices m_remotingServices;
    /// <summary>
    /// The connect flag and lock are per instance, while host and port are shared by all instances.
    /// </summary>
    private bool m_isConnecting;
    private object m_connectLock = new object();

    // -- for configuration (atlas.xml) -----------
    private static object m_readLock = new object();
    /// <summary>
    /// null means atlas.xml has not been read yet.
    /// </summary>
    private static string m_defaultHost = null;
    private static int m_defaultPort = 0;
    private static string m_host = "";
    private static int m_port = 0;
    // --------------------------------------------------
  }
}
