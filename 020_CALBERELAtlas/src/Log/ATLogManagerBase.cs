/*
 * Abstract log manager that holds per-category log levels, a list of trace listeners built by a
 * subclass, and one Enterprise Library LogWriter that routes every category source to all of those
 * listeners. When auto-init is on, construction runs Init, which does four things in turn: loads
 * the category list, lets the subclass reload it, builds the listeners and then builds the writer.
 * Client loggers from CreateClientLogging share that writer and a cached TraceSwitch per category,
 * with the level taken from CategoryInfos. SaveConfiguration persists levels through the subclass
 * and then changes the shared switches in place. The static Instance resolves the manager from the
 * model's Unity container and registers a default one when resolving fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using CALBEREL.Atlas.ExternalProcess;
using Unity;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Log {
  /// <summary>
  /// AT spezifischer Log Manager, basierend auf EntLib
  /// Implementiert das Verhalten von Host-Client-Applikation, 
  /// die eine Client-Log-Konfiguration unterstuetzen
  /// </summary>
  public abstract class ATLogManagerBase {    

    /************************ Properties **********************/

    protected Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> CategoryInfos { get; set; }

    public abstract bool IsReadOnly { get; }

    public event EventHandler OnChanged;

    /************************ Variablen ***********************/
    private LogWriter m_logWriter;
    private LoggingConfiguration m_config;

    private readonly object m_sync = new object();
    private static readonly object m_instanceSync = new object();

    private List<TraceListener> m_traceListeners;
    private readonly Dictionary<ATLogLevelCategory, TraceSwitch> m_switches = new Dictionary<ATLogLevelCategory, TraceSwitch>();
    private bool m_wasLogActivatedBefore;
    private static bool m_registerd = false;

    /************************ Methoden ************************/

    /// <summary>
    /// Initialisiert die Klasse (wird von Klassen-Factory benutzt)
    /// </summary>
    protected ATLogManagerBase()
      : this(true) {
    }

    /// <summary>
    /// With a_autoInit false, Init is not run here, so categories, listeners and the writer stay
    /// unset until a subclass calls Init; the exit handlers are attached in both cases.
    /// </summary>
    protected ATLogManagerBase(bool a_autoInit) {
      if(a_autoInit) {
        Init();
      }

      InitCloseEvent();
    }

    protected void InitCloseEvent() {
      // One handler serves both events; UnhandledExceptionEventArgs derives from EventArgs, so the
      // same method fits both delegate types and buffered entries are flushed on crash as well as
      // on normal exit.
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_ProcessExit);
      AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
    }

    private void CurrentDomain_ProcessExit(object a_sender, EventArgs a_e) {
      // Removing with new delegate instances works because delegates compare equal by target and
      // method; detaching first keeps a second event, such as an unhandled exception followed by
      // exit, from flushing again.
      AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_ProcessExit);
      AppDomain.CurrentDomain.ProcessExit -= new EventHandler(CurrentDomain_ProcessExit);

      try {
        lock(m_sync) {
          // The writer is taken and the field cleared under m_sync, so only one caller flushes it;
          // loggers created after this point receive a null writer.
          LogWriter logwriter = m_logWriter;
          m_logWriter = null;
          if(logwriter != null) {
            logwriter.FlushContextItems();
          }
        }
        // Listeners are flushed outside the lock; any exception here is swallowed so the exit or
        // crash path is not interrupted.
        List<TraceListener> listeners = m_traceListeners;       
        foreach(TraceListener listener in listeners) {
          listener.Flush();
        }
      }
      catch(Exception) {
      }
    }

    public Task SaveConfigurationAsync(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos) {
      // Runs save and level refresh on a thread-pool thread; an exception from the store surfaces
      // through the returned task.
      return Task.Run(() => SaveConfiguration(a_categoryInfos));
    }

    public void SaveConfiguration(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos) {
      // Store first, then live switches: if the subclass store throws, RefreshLogLevel is never
      // reached and the in-memory levels stay as they were.
      SaveConfigurationToStore(a_categoryInfos);
      RefreshLogLevel(a_categoryInfos);
    }

    protected abstract void SaveConfigurationToStore(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos);

    /// <summary>
    /// Create a new sharedLogging implementation.
    /// A new sharedLogging instance gets allocated each time you create
    /// a new sharedLogging through one of the createLog methods. Hence, 
    /// you don't have to care about multiple sharedLogging instances  
    /// for the same sharedLogging category.
    /// Because of the implicit singleton semantic, it is NOT possible
    /// to keep a reference to such an instance in a private field an
    /// reuse it across multiple methods or statements. Instead, it is
    /// actually the way of sharedLogging framework to 'recreate' the 
    /// instance each time it gets used.
    /// To support this idiom with reasonable overhead, every call to 
    /// createLog will lead to a sharedLogging associated with the 
    /// internal sharedLogging categories static.
    /// </summary>
    internal virtual IATLog CreateClientLogging(string a_instance, string a_categoryId, ATLogLevelCategory a_logLevelCategory) {
      // Loggers of the same level category get the same TraceSwitch object, so a later
      // RefreshLogLevel changes the level of every logger already handed out.
      TraceSwitch logLevelSwitch = GetOrCreateTraceSwitch(a_logLevelCategory);

      return new ATClientLogImpl(a_instance, a_categoryId, m_logWriter, logLevelSwitch,  a_logLevelCategory);
    }

    public virtual string GetLogFilename() {
      return string.Empty;
    }

    internal void LogDefaultInfos() {
      ATLogCommonInformation.WriteLogInformation();
    }

    /// <summary>
    /// Singelton Instanz 
    /// 
    /// Instance aus Atlas.Model lesen, ggf. anlegen
    /// 
    /// </summary>
    public static ATLogManagerBase Instance {
      get {
        lock(m_instanceSync) {
          try {

            // In compatibility mode the first call checks the container and registers a default
            // manager if none is there; m_registerd is static and ends up true on both paths, so
            // the check runs once per process.
            if (ATCommonServices.ForceCETCompatibility && !m_registerd) {
              m_registerd = UnityContainerExtensions.IsRegistered<ATLogManagerBase>(ATModelServices.Unity);

              if (!m_registerd) {
                m_registerd = true;
                ATLogManagerBase instance = ATLogManagerBaseResolver.CreateDefaultLogManger();

                ATModelServices.Unity.RegisterInstance(instance);
              }
            }

            // If Resolve throws, for example because nothing was registered, the catch creates and
            // registers a default manager, so later calls resolve that one.
            return ATModelServices.Unity.Resolve<ATLogManagerBase>();
          }
          catch {
            ATLogManagerBase instance = ATLogManagerBaseResolver.CreateDefaultLogManger();

            ATModelServices.Unity.RegisterInstance(instance);
            return instance;
          }
        };
      }
      set {
        ATModelServices.Unity.RegisterInstance(value);
      }
    }


    public static ATLogManagerBase GetInstance() {
      try {
        // Unlike Instance, this returns null instead of creating a default manager when the
        // container holds no valid instance or the check throws.
        if(ATUnityExtensions.IsValidInstance<ATLogManagerBase>(ATModelServices.Unity)) {
          return Instance;
        }
      }
      catch {}

      return null;
    }

    public static void SetInstance(ATLogManagerBase a_logManagerInstance) {
      // Uses the same lock as the Instance getter, so a replacement cannot interleave with the
      // getter's check-and-register sequence.
      lock (m_instanceSync) {
        ATModelServices.Unity.RegisterInstance(a_logManagerInstance);
      }
    }

    public static bool IsClientProcess {
      // True in any process not flagged as server; ATLogFactory uses it to choose between client
      // and server logs and between key formats.
      get { return !ATProcessInfo.IsInServerProcess; }
    }    

    protected void Init() {
      lock(m_sync) {
        try {
          // The loaded list is reloaded by the subclass before it is published in CategoryInfos,
          // and the listeners must exist before InitLogWriter attaches them. Any exception is
          // swallowed and leaves the fields as far as they got.
          var categories = ATClientLogCategoryInfoList.CreateList();
            
          ReloadCategories(categories);

          CategoryInfos = categories;        
          m_traceListeners = CreateTraceListener();
          InitLogWriter();
        }
        catch(Exception) {
        }
      }
    }

    protected abstract List<TraceListener> CreateTraceListener();

    private void InitLogWriter() {
      m_config = new LoggingConfiguration();

      foreach(KeyValuePair<ATLogLevelCategory, ATClientLogCategoryInfo> item in CategoryInfos) {       
        // One source per category, named by the level category's text, passing all levels; every
        // listener is attached to every source, and level filtering is left to the per-category
        // TraceSwitch.
        LogSourceData logSourceData = m_config.AddLogSource(item.Value.LogLevelCategory.ToString(), SourceLevels.All, true);        

        foreach (TraceListener traceListener in m_traceListeners) {
          logSourceData.AddTraceListener(traceListener);
        }          
      }

      m_logWriter = new LogWriter(m_config);
    }

    internal TraceSwitch GetOrCreateTraceSwitch(ATLogLevelCategory a_categoryId) {
      lock(m_sync) {
        TraceSwitch ts;
        // Switches are cached under m_sync, so concurrent callers for one category get a single
        // instance.
        if(m_switches.TryGetValue(a_categoryId, out ts)) {
          return ts;
        }

        ts = new TraceSwitch(a_categoryId.ToString(), a_categoryId.ToString());
        m_switches.Add(a_categoryId, ts);

        ATClientLogCategoryInfo categoryInfo;
        // A category missing from CategoryInfos starts at TraceLevel.Off and stays there, because
        // RefreshLogLevel only updates categories present in CategoryInfos.
        ts.Level = CategoryInfos.TryGetValue(a_categoryId, out categoryInfo) ? categoryInfo.LogLevel : TraceLevel.Off;
      
        return ts;
      }
    }

    protected abstract void ReloadCategories(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos);

    protected void RefreshLogLevel(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos) {
      bool enabled = false;
      bool changed = false;

      // update certain log switches
      lock(m_sync) {
        foreach(KeyValuePair<ATLogLevelCategory, ATClientLogCategoryInfo> categoryInfo in a_categoryInfos) {
          ATClientLogCategoryInfo oldCategoryInfo;
          // Categories in the new set that are unknown to CategoryInfos are ignored; known ones
          // have their stored info object updated in place.
          if(CategoryInfos.TryGetValue(categoryInfo.Key, out oldCategoryInfo)) {
            if(oldCategoryInfo.LogLevel != categoryInfo.Value.LogLevel) {
              changed = true;
            }

            oldCategoryInfo.LogLevel = categoryInfo.Value.LogLevel;

            TraceSwitch sw;
            // Switches exist only for categories that some logger was created for; other
            // categories keep just the new stored level, which is read when their switch is first
            // created.
            if(m_switches.TryGetValue(categoryInfo.Key, out sw)) {

              // This branch runs when an existing switch goes from Off to any other level, for
              // example Off to Warning, and that transition triggers the activated-again notice.
              if((categoryInfo.Value.LogLevel != TraceLevel.Off) && (sw.Level == TraceLevel.Off)) {
                m_wasLogActivatedBefore = true;
                enabled = true;
              }

              sw.Level = categoryInfo.Value.LogLevel;
            }
          }
        }
      }

      // The notice and OnChanged are raised after the lock is released; OnChanged fires only if at
      // least one stored level actually differed.
      if(enabled && m_wasLogActivatedBefore) {
        SendLoggingActivatedAgainInfo();
      }

      if(changed) {
        ATCSServices.SaveInvoke(OnChanged, this, EventArgs.Empty);
      }
    }
    
    private void SendLoggingActivatedAgainInfo() {
      List<TraceListener> listeners = GetTraceListener();
      foreach(TraceListener traceListener in listeners) {
        // Only rolling XML writer listeners receive the notice; other listener types are skipped.
        var rollingXmlWriter = traceListener as TraceListenerExtensions.ATRollingXmlWriterTraceListener;
        if(rollingXmlWriter != null) {
          rollingXmlWriter.LoggingWasActivatedAgain();
        }
      }
    }

    public virtual Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> GetConfiguration() {
      // Builds a new dictionary from each entry's Clone() result, so adding or removing entries in
      // it does not touch CategoryInfos.
      var result = CategoryInfos.ToDictionary(a_category => a_category.Key, a_category => a_category.Value.Clone());
      return result;
    }

    public virtual string GetLogFolder() {
      return ATClientLogFileHelper.GetFullLogPath();
    }

    public List<TraceListener> GetTraceListener() {
      // Returns the live list held by the manager, not a copy.
      return m_traceListeners;
    }
    public void FlushAll() {
      List<TraceListener> listeners = GetTraceListener();

      foreach(TraceListener traceListener in listeners) {
        try {
          // Each listener is flushed on its own, so one that throws does not stop the rest.
          traceListener.Flush();
        }
        catch(Exception) {
        }
      }
    }
  }
}
