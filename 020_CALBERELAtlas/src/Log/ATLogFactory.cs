using System;
using System.Collections.Concurrent;
using Unity;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Log {
  /// <summary>
  /// Zentraler Erzeugen und Liefern von AT LogManager Instanzen + IATLog Instanzen
  /// </summary>
  /// <remarks> A new logger instance gets allocated each time you create a new
  ///           logger through one of the createLog methods. Hence, you don't have
  ///           to care about multiple logging instances for the same logging category.
  ///           Because of the implicit singleton semantic, it is NOT possible to keep 
  ///           a reference to such instance in a private field an reuse it across
  ///           multiple methods or statements. Instead, it is actually the wai 
  ///           fo the logging framework to 'recreate' the instance each time it gets used.
  ///           To support this idiom with reasonable overhead, every call to createLog
  ///           will lead to a logger associated with the internal log categories static ...
  /// </remarks>
  public static class ATLogFactory {
    /************************ Typen ***************************/

    private enum LogType {
      /// <summary>automatische Auswahl je nach Datenort (lokal oder Datenserver)</summary>
      Auto,
      /// <summary>Client Log</summary>
      Client,
      /// <summary>Server Log</summary>
      Server
    }

    /************************ Variablen ***********************/
    private static readonly ConcurrentDictionary<string, IATLog> s_logDictionary;

    /// <summary>
    /// Default Log mit LogId=""
    /// </summary>
    public static readonly IATLog Default;

    /************************ Methoden ************************/
    
    /// <summary>
    /// статический конструктор
    /// </summary>
    static ATLogFactory() {
      // The cache must exist before Default is built, since static field initialisers and this
      // body run in order and later lookups rely on it.
      s_logDictionary = new ConcurrentDictionary<string, IATLog>();
      // Default is created directly, not through the cache, so it never occupies a cache key and a
      // later GetOrCreateClientLog("", "DefaultCategory") yields a separate instance.
      Default = CreateClientLog("", "DefaultCategory", ATLogLevelCategory.Common);
    }

    /// <summary>
    /// Full initialisation of shared log service
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    public static void InitSharedLog(this IUnityContainer a_unity, string a_logServerModule, string a_logServerCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      // The server category is passed twice, so the container registration name equals the server
      // category, e.g. category "Orders" is registered as "Orders".
      InitSharedLog(a_unity, a_logServerCategory, a_logServerModule, a_logServerCategory, a_clientLogLevelCategory);
    }

    /// <summary>
    /// Full initialisation of shared log service
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    public static void InitSharedLog(this IUnityContainer a_unity, string a_logName, string a_logServerModule, string a_logServerCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      // The client instance is empty here and the client category is the log name, so on the
      // client the logger is keyed by a_logName alone.
      IATLog log = CreateLog(a_logServerModule, a_logServerCategory, "", a_logName, a_clientLogLevelCategory, LogType.Auto);

      // Registering under a name replaces any earlier instance with the same name, so calling this
      // twice keeps only the last logger.
      a_unity.RegisterInstance(typeof(IATLog), a_logName, log);
    }

    /// <summary>
    /// Full initialisation of shared log service
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    public static void InitClientLog(this IUnityContainer a_unity, string a_logName, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      // Unlike GetOrCreateClientLog, this bypasses the cache, so every call builds a new client
      // logger for the name.
      IATLog log = CreateClientLog("", a_logName, a_clientLogLevelCategory);

      a_unity.RegisterInstance(typeof(IATLog), a_logName, log);
    }

    /// <summary>
    /// Get IATLog Instance from (Default or Custom) UnityContainer
    /// Attention: In 'Client'-Process: client log level is fixed by 
    /// log configuration configured in Login dialog (may be pre-configured in registry).
    /// </summary>
    public static IATLog GetLog(this IUnityContainer a_unity, string a_logName = null) {     
      IATLog log = null;
      
      try {
        // A named lookup comes first; an empty or null name skips straight to the unnamed
        // registration.
        if (!string.IsNullOrEmpty(a_logName) && a_unity.IsRegisteredEx<IATLog>(a_logName)) {
          log = a_unity.Resolve<IATLog>(a_logName);
        }

        // Falls back to the unnamed registration when the name is missing or resolves to null.
        if (log == null && a_unity.IsRegisteredEx<IATLog>()) {
          log = a_unity.Resolve<IATLog>();
        }

        // Client processes fall back to the real Default logger, server processes to the silent
        // verifier.
        if (log == null) {
          log = ATLogManagerBase.IsClientProcess ? ATLogFactory.Default : ATLogVerifier.Instance;
        }
      }
      catch(Exception) {
      }

      // Any exception above is swallowed, leaving log null, and Verify then substitutes the silent
      // logger, so this method never returns null.
      return ATLogVerifier.Verify(log);
    }

    /// <summary>
    /// get or create log client instance
    /// </summary>
    public static IATLog GetOrCreateClientLog(string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      return GetOrCreateClientLog("", a_logClientCategory, a_clientLogLevelCategory);
    }

    /// <summary>
    /// get or create log client instance
    /// </summary>
    public static IATLog GetOrCreateClientLog(string a_logClientInstance, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      // On a client the module and server category are fixed placeholders; only the client
      // instance and category matter for the key and the logger.
      return GetOrCreateSharedLogByLogType("Atlas", "Atlas.LogCategory.Common", a_logClientInstance, a_logClientCategory, a_clientLogLevelCategory, LogType.Client);
    }

    /// <summary>
    /// get or create log server instance
    /// </summary>
    public static IATLog GetOrCreateServerLog(string a_logServerModule, string a_logServerCategory) {
      // The server category doubles as client category so the key stays meaningful if this runs in
      // a client process.
      return GetOrCreateSharedLogByLogType(a_logServerModule, a_logServerCategory, "", a_logServerCategory, ATLogLevelCategory.Common, LogType.Server);
    }

    /// <summary>
    /// Get or create Log instance
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    public static IATLog GetOrCreateSharedLog(string a_logServerModule, string a_logServerCategory, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      return GetOrCreateSharedLog(a_logServerModule, a_logServerCategory, "", a_logClientCategory, a_clientLogLevelCategory);
    }

    /// <summary>
    /// Get or create Log instance
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    public static IATLog GetOrCreateSharedLog(string a_logServerModule, string a_logServerCategory, string a_logClientInstance, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      return GetOrCreateSharedLogByLogType(a_logServerModule, a_logServerCategory, a_logClientInstance, a_logClientCategory, a_clientLogLevelCategory, LogType.Auto);
    }

    /// <summary>
    /// Get or create Log instance
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    private static IATLog GetOrCreateSharedLogByLogType(string a_logServerModule, string a_logServerCategory, string a_logClientInstance, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common, LogType a_logType = LogType.Auto) {
      // Keys are plain concatenations with no separator, so ("ab","c") and ("a","bc") share one
      // cache entry.
      string key = GetKey(a_logServerModule, a_logServerCategory, a_logClientInstance, a_logClientCategory);

      // GetOrAdd may run the factory more than once under contention; only one result is stored,
      // and the requested LogType is not part of the key, so the first caller's type wins.
      return s_logDictionary.GetOrAdd(key, (k) => { return CreateLog(a_logServerModule, a_logServerCategory, a_logClientInstance, a_logClientCategory, a_clientLogLevelCategory, a_logType); } );
    }

    private static string GetKey(string a_logServerModule, string a_logServerCategory, string a_logClientInstance, string a_logClientCategory) {
      // On a client the key uses only the client fields; on a server it also includes the client
      // fields, so client loggers created there stay distinct per category.
      if (ATLogManagerBase.IsClientProcess) {
        return a_logClientInstance + a_logClientCategory;
      }
      else {
        return a_logServerModule + a_logServerCategory + a_logClientInstance + a_logClientCategory;
      }
    }

    /// <summary>
    /// Create Log instance
    /// The ClientLogLevelCatgeory will be ignored on server.
    /// </summary>
    private static IATLog CreateLog(string a_logServerModule, string a_logServerCategory, string a_logClientInstance, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common, LogType a_logType = LogType.Auto) {
      // Auto resolves by process: client process gives a client logger, server process a server
      // logger.
      if (a_logType == LogType.Auto) {
        a_logType = ATLogManagerBase.IsClientProcess ? LogType.Client : LogType.Server;
      }

      // Anything other than Client, including an unresolved value, yields a server logger.
      if (a_logType != LogType.Client) {

        IATLog log = ATServerLogManagerAccess.CreateServerLog(a_logServerModule, a_logServerCategory);
        return log;
      }
      else {
        IATLog logger = ATLogManagerBase.Instance.CreateClientLogging(a_logClientInstance, a_logClientCategory, a_clientLogLevelCategory);
        return logger;        
      }
    }

    /// <summary>
    /// Not cached; each call allocates a new logger bound to the shared trace switch of its level
    /// category.
    /// </summary>
    private static IATLog CreateClientLog(string a_logClientInstance, string a_logClientCategory, ATLogLevelCategory a_clientLogLevelCategory = ATLogLevelCategory.Common) {
      IATLog logger = ATLogManagerBase.Instance.CreateClientLogging(a_logClientInstance, a_logClientCategory, a_clientLogLevelCategory);
      return logger;
    }
  }
}
