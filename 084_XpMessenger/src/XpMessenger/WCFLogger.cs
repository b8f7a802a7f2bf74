using System;
using XpMessenger;
using XpDotNet.Util;
using XpDotNet.Diagnostics;

namespace XpMessenger
{
  /// <summary>
  /// Static-only logging front. Every Log overload returns 0 when the entry was accepted and a
  /// negative code otherwise.
  /// </summary>
  internal class WCFLogger
  {
    /// <summary>
    /// A private constructor prevents instances, since all members are static.
    /// </summary>
    private WCFLogger() { }

    /// <summary>
    /// Logs the specified log level.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    /// <param name="obj2">The object2.</param>
    /// <param name="obj3">The object3.</param>
    public static int Log(WCFLogLevel logLevel, string sFormat, object obj, object obj2, object obj3)
    {
      // Each null argument maps to its position: the format gives -1, then the objects give -2, -3
      // and -4. These checks run before formatting, so nothing is logged.
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }

      if (null == obj2)
      {
        return -3;
      }

      if (null == obj3)
      {
        return -4;
      }

      string sMsg = null;
      // A bad format, such as "{3}" with three arguments, throws FormatException. It is logged at
      // Error and turns into -5.
      try
      {
        sMsg = String.Format(sFormat, obj, obj2, obj3);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      // The cast maps by number, so WCFLogLevel members must keep the same values as LogLevel.
      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, (LogLevel)logLevel))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified log level.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    /// <param name="obj2">The object2.</param>
    public static int Log(WCFLogLevel logLevel, string sFormat, object obj, object obj2)
    {
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }

      if (null == obj2)
      {
        return -3;
      }


      string sMsg = null;
      try
      {
        sMsg = String.Format(sFormat, obj, obj2);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, (LogLevel)logLevel))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified log level.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    public static int Log(WCFLogLevel logLevel, string sFormat, object obj)
    {
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }


      string sMsg = null;
      try
      {
        sMsg = String.Format(sFormat, obj);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, (LogLevel)logLevel))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified log level.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="msg">The MSG.</param>
    public static int Log(WCFLogLevel logLevel, string msg)
    {
      // The plain-message overloads skip formatting, so braces in msg are written literally.
      if (null == msg)
      {
        return -1;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(msg, (LogLevel)logLevel))
      {
        return -2;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified ex.
    /// </summary>
    /// <param name="ex">The ex.</param>
    public static int Log(Exception ex)
    {
      // Exceptions are logged at Error using their full ToString text.
      if (null == ex)
      {
        return -1;
      }

      string s = ex.ToString();

      if (null == s)
      {
        return -1;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(s, LogLevel.Error))
      {
        return -2;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified format.
    /// </summary>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    /// <param name="obj2">The object2.</param>
    /// <param name="obj3">The object3.</param>
    public static int Log(string sFormat, object obj, object obj2, object obj3)
    {
      // Overloads without a level log at Debug. For example, Log("{0} of {1}", 3, 7) writes "3 of
      // 7" and returns 0.
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }

      if (null == obj2)
      {
        return -3;
      }

      if (null == obj3)
      {
        return -4;
      }


      string sMsg = null;
      try
      {
        sMsg = String.Format(sFormat, obj, obj2, obj3);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, LogLevel.Debug))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified format.
    /// </summary>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    /// <param name="obj2">The object2.</param>
    public static int Log(string sFormat, object obj, object obj2)
    {
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }

      if (null == obj2)
      {
        return -3;
      }


      string sMsg = null;
      try
      {
        sMsg = String.Format(sFormat, obj, obj2);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, LogLevel.Debug))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified format.
    /// </summary>
    /// <param name="sFormat">The format.</param>
    /// <param name="obj">The object.</param>
    public static int Log(string sFormat, object obj)
    {
      if (null == sFormat)
      {
        return -1;
      }

      if (null == obj)
      {
        return -2;
      }


      string sMsg = null;
      try
      {
        sMsg = String.Format(sFormat, obj);
      }
      catch (Exception e)
      {
        sMsg = null;
        LogHelper.AddEntry(e.ToString(), LogLevel.Error);
      }

      if (null == sMsg)
      {
        return -5;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(sMsg, LogLevel.Debug))
      {
        return -4;
      }

      return 0;
    }

    /// <summary>
    /// Logs the specified MSG.
    /// </summary>
    /// <param name="msg">The MSG.</param>
    public static int Log(string msg)
    {
      if (null == msg)
      {
        return -1;
      }

      if (!InitHelper.Instance.LogHelper.AddEntry(msg, LogLevel.Debug))
      {
        return -2;
      }

      return 0;
    }

    /// <summary>
    /// Flushes this instance.
    /// </summary>
    public static bool Flush()
    {
      // Flush returns whatever PushShutdown(true) reports and writes no entry itself.
      return InitHelper.Instance.LogHelper.PushShutdown(true);
    }

  }
}
