/*
 * Keeps editable, observed copies of a client's user options and appointment patterns, and tracks
 * whether they differ from what was last saved. Options, capabilities and patterns are loaded
 * lazily under one shared lock. Loading options also loads the patterns. One property observer
 * watches the options object, the pattern list and each pattern, and any change sets the matching
 * dirty flag plus IsDirty. Save writes back only the dirty parts and then reloads the patterns
 * from the client. The client's config-changed event merges newer patterns from the client into
 * the local list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UserPresence
{
  public class AUPClientConfig : ATPropertyChangedBase, IDisposable
  {
    public static readonly ATPropertyInfo IsDirtyProperty = ATPropertyInfo.Create<AUPClientConfig> (
      c => c.IsDirty, true, false);

    /// <summary>
    /// Handlers are registered in the constructor, but sources are attached only later, when
    /// Options or UpdatePatterns first load data.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create (ATPropertyObserver.SourceReference.Default);
    /// <summary>
    /// Guards the lazy loading of options, capabilities, the public pattern view, and pattern
    /// fetching in UpdatePatterns.
    /// </summary>
    private readonly object             m_lock     = new object();
    private readonly AUPClient          m_client;
    private readonly IATLog             Log;
    /// <summary>
    /// A single instance is attached to the options and to each pattern put into the local list,
    /// and detached when a pattern leaves it.
    /// </summary>
    private readonly AUPClientExtension m_extension;

    private AUPUserConfig                                    m_options;
    private AUPUserCaps                                      m_caps;
    /// <summary>
    /// There are separate flags for options and patterns, so Save only pushes the part that
    /// actually changed.
    /// </summary>
    private bool                                             m_optionsDirty;
    private bool                                             m_patternsDirty;
    /// <summary>
    /// Stays null until the first pattern load. CreatePattern and RemovePattern throw
    /// InvalidOperationException while it is null.
    /// </summary>
    private ATObservableCollection<AUPAppointmentPattern>    m_patterns;
    private ATReadOnlyObservableCollection<AUPAppointmentPattern> m_patternsPublic;
    private bool                                             m_disposed;

    public AUPClientConfig (AUPClient a_client, IATLog a_log)
    {
      if (a_client == null) {
        throw new ArgumentNullException ("a_client");
      }
      // Merging depends on this event, so a client without it is rejected.
      if (!a_client.HasConfigChangedEvent) {
        throw new ArgumentException ("a_client");
      }
      Log = ATLogVerifier.Verify (a_log);

      m_client = a_client;
      m_client.OnConfigChanged += OnConfigChanged;

      m_observer.RegisterPropertiesHandler<AUPUserConfig>   (OnOptionsChanged);
      // The nested registration also watches property changes on each pattern in the collection,
      // so edits to a pattern mark patterns dirty just as adds and removes do.
      m_observer.RegisterObservableCollectionHandler<ATObservableCollection<AUPAppointmentPattern>, AUPAppointmentPattern> (
        null,
        OnPatternsChanged,
        default (ATPropertyObserver.SourceReference),
        patternObserver => patternObserver.RegisterPropertiesHandler<AUPAppointmentPattern> (OnPatternsChanged));
      m_observer.CompleteRegistration();

      m_extension = new AUPClientExtension (m_client);

      Log.INFO ("Created({0})", new object[] { GetHashCode() });
    }

    public AUPUserConfig Options
    {
      get
      {
        // Double-checked locking means only the first caller copies UserConfig, loads patterns,
        // attaches the extension and starts observing.
        if (m_options == null) {
          lock (m_lock) {
            try {
              if (m_options == null) {
                m_options = m_client.UserConfig;

                UpdatePatterns();
                m_options.Extensions.Add   (m_extension);
                m_observer.AddSource       (m_options);
              }
            }
            catch (Exception ex) {
              // Errors are logged, not rethrown, so a failed first load returns null and the next
              // access tries again.
              Log.ERROR (ex);
            }
          }
        }
        return m_options;
      }
    }

    public AUPUserCaps Capabilities
    {
      get
      {
        // Capabilities are read from the client once and cached. A failure is logged and leaves
        // null, so a later call retries.
        if (m_caps == null) {
          lock (m_lock) {
            try {
              if (m_caps == null) {
                m_caps = m_client.UserCaps;
              }
            }
            catch (Exception ex) {
              Log.ERROR (ex);
            }
          }
        }
        return m_caps;
      }
    }

    [ATSupportPropertyChanged (true)]
    public bool IsDirty
    {
      get             { return AutoGet<bool>(); }
      private set     { AutoSet (value); }
    }

    private ATObservableCollection<AUPAppointmentPattern> ObservedPatterns
    {
      get
      {
        // Init mode loads only while the list is null, so repeated reads only add a trace entry.
        UpdatePatterns();
        return m_patterns;
      }
    }

    public ATReadOnlyObservableCollection<AUPAppointmentPattern> Patterns
    {
      get
      {
        // The read-only wrapper is built once over the live list. If loading failed it stays null,
        // and the next call tries again.
        if (m_patternsPublic == null) {
          lock (m_lock) {
            if (m_patternsPublic == null) {
              var patterns = ObservedPatterns;
              if (patterns != null) {
                m_patternsPublic = new ATReadOnlyObservableCollection<AUPAppointmentPattern> (patterns);
              }
            }
          }
        }
        return m_patternsPublic;
      }
    }

    /// <summary>
    /// Patterns must already be loaded through Options or Patterns. The name also becomes the
    /// enabled team status text, and the status is the standard booked status. The default index of
    /// -1 appends the pattern. Any other value inserts it at that index, for example 0 puts it
    /// first.
    /// </summary>
    public AUPAppointmentPattern CreatePattern (string a_name, int a_index = -1)
    {
      if (string.IsNullOrWhiteSpace (a_name)) {
        throw new ArgumentNullException ("a_name");
      }
      if (m_patterns == null) {
        throw new InvalidOperationException();
      }
      AUPAppointmentPattern l_result = new AUPAppointmentPattern();

      l_result.Name = a_name;
      l_result.SetData (new AUPTeamStatusText {
        Enabled = true,
        Value = a_name
      });
      l_result.StatusGuid = m_client.SystemCaps.StdBookedStatus.StatusGuid;
      l_result.Extensions.Add (m_extension);

      if (a_index == -1) {
        m_patterns.Add (l_result);
      }
      else {
        m_patterns.Insert (a_index, l_result);
      }
      return l_result;
    }

    /// <summary>
    /// Returns false when the pattern is not in the list. On success the pattern's extensions are
    /// cleared.
    /// </summary>
    public bool RemovePattern (AUPAppointmentPattern a_pattern)
    {
      if (a_pattern == null) {
        throw new ArgumentNullException ("a_pattern");
      }
      if (m_patterns == null) {
        throw new InvalidOperationException();
      }
      if (m_patterns.Remove (a_pattern)) {
        a_pattern.Extensions.Clear();
        return true;
      }
      return false;
    }

    public bool MovePattern (AUPAppointmentPattern a_pattern, int a_newIndex, bool a_relativeIndex = false)
    {
      if (a_pattern == null) {
        throw new ArgumentNullException ("a_pattern");
      }
      // A relative index is an offset from the current position, clamped to the list range. In a
      // list of 4, a pattern at 1 moved by -3 gives -2, so it goes to 0. Moved by 5 it gives 6, so
      // it goes to 3.
      if (a_relativeIndex == true) {
        a_newIndex = m_patterns.IndexOf (a_pattern) + a_newIndex;
        if (a_newIndex < 0) {
          a_newIndex = 0;
        }
        else if (a_newIndex >= m_patterns.Count) {
          a_newIndex = m_patterns.Count - 1;
        }
      }
      return m_patterns.Move (a_pattern, a_newIndex);
    }

    public void Save()
    {
      // Each dirty flag is cleared only after its write succeeds. An exception is logged and
      // rethrown, leaving IsDirty set.
      try {
        Log.INFO ("Save({0}): Options-dirty={1}, Patterns-dirty={2}", new object[] { GetHashCode(), m_optionsDirty, m_patternsDirty });

        if (m_optionsDirty == true) {
          m_client.UserConfig = m_options;
          m_optionsDirty = false;
        }
        if (m_patternsDirty == true) {
          m_client.SetAppointmentPatterns (m_patterns, true);
          m_patternsDirty = false;
          // After writing, the local list is replaced with the client's current patterns.
          UpdatePatterns (PatternUpdate.Replace);
        }

        // IsDirty is reset last, after both writes and the reload.
        IsDirty = false;
      }
      catch (Exception ex) {
        Log.ERROR (ex);
        throw;
      }
    }

    private void OnOptionsChanged (AUPUserConfig a_source, PropertiesChangedEventArgs a_change)
    {
      m_optionsDirty = true;
      IsDirty = true;
    }

    private void OnConfigChanged (object sender, EventArgs e)
    {
      // Merge mode keeps local edits and only brings in new or changed patterns from the client.
      UpdatePatterns (PatternUpdate.Merge);
    }

    private void OnPatternsChanged (ATObservableCollection<AUPAppointmentPattern> a_source,
                                    object a_collection,
                                    NotifyCollectionChangedEventArgs a_change)
    {
      m_patternsDirty = true;
      IsDirty         = true;
    }

    private void OnPatternsChanged (AUPAppointmentPattern a_source, PropertiesChangedEventArgs a_change)
    {
      m_patternsDirty = true;
      IsDirty = true;
    }

    private enum PatternUpdate
    {
      Init,
      Merge,
      Replace
    }

    /// <summary>
    /// Init loads the list once. Merge and Replace fetch the client's current patterns under the
    /// lock and apply them outside it. Exceptions in either phase are logged, not thrown.
    /// </summary>
    private void UpdatePatterns (PatternUpdate a_update = PatternUpdate.Init)
    {
      Log.TRACE ("UpdatePatterns({0}): {1}", new object[] { GetHashCode(), a_update });
      
      AUPAppointmentPatternCollection newPatterns = null;

      if ((m_patterns == null) || (a_update != PatternUpdate.Init)) {
        lock (m_lock) {
          try {
            if (m_patterns == null) {
              m_patterns = new ATObservableCollection<AUPAppointmentPattern> (m_client.AppointmentPatterns.Cast<AUPAppointmentPattern>(), true);
              m_patterns.ForEach (p => {
                p.Extensions.Add (m_extension);
              });
              // The extension gets a read-only view over the same live list that this class edits.
              m_extension.CachedPatterns = new ATReadOnlyObservableCollection<IAUPAppointmentPattern> (m_patterns);

              m_observer.AddOrReplaceCollectionSource (m_patterns);
            }
            else if (a_update != PatternUpdate.Init) {
              newPatterns = m_client.AppointmentPatterns;
            }
          }
          catch (Exception ex) {
            Log.ERROR (ex);
          }
        }
      }

      if ((m_patterns != null) && (newPatterns != null)) {
        try {
          // Replace swaps the whole content. Incoming patterns get the extension, and the patterns
          // returned by Swap have theirs cleared.
          if (a_update == PatternUpdate.Replace) {
            var l_new = newPatterns.Cast<AUPAppointmentPattern>();

            l_new.ForEach (p => p.Extensions.Add (m_extension));
            m_patterns.Swap (l_new).ForEach (p => p.Extensions.Clear());
          }
          else {
            // Merge matches patterns by Guid. Unknown ones are appended. A known one is replaced
            // only when the local copy is not dirty and the modification time differs. Patterns
            // missing on the client are never removed here.
            foreach (AUPAppointmentPattern ap in newPatterns) {
              AUPAppointmentPattern p = m_patterns.FirstOrDefault (x => x.Guid == ap.Guid);

              if (p == null) {
                ap.Extensions.Add (m_extension);
                m_patterns.Add (ap);
              }
              else if (!p.IsDirty && ap.ModificationDateUTC != p.ModificationDateUTC) {
                ap.Extensions.Add (m_extension);
                m_patterns.Replace (p, ap);
                p.Extensions.Clear();
              }
            }
          }
        }
        catch (Exception ex) {
          Log.ERROR (ex);
        }
      }
      
    }

    ~AUPClientConfig()
    {
      // Finalization passes false, so the event is not unsubscribed, but patterns are still
      // detached and the observer is disposed with that flag.
      Dispose (false);
    }

    public void Dispose()
    {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    private void Dispose (bool a_disposing)
    {
      // The flag makes repeated Dispose calls do nothing.
      if (!m_disposed) {
        m_disposed = true;

        if (a_disposing && (m_client != null)) {
          m_client.OnConfigChanged -= OnConfigChanged;
        }
        if (m_patterns != null) {
          m_patterns.ForEach (p => p.Extensions.Clear());
          m_patterns.Clear();
        }
        ATCSServices.SafeDispose (m_observer, a_disposing);
      }
    }
  }
}
