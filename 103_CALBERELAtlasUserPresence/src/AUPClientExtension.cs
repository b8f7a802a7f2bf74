/*
 * Links the AUPClient to patterns, appointments, appointment infos and user configs, so static
 * helpers can reach the client from any of these objects through its extension list. It also keeps
 * four read-only views over the cached pattern collection, each holding only active patterns of
 * one status group: away or break, booked, signed off and signed on. The views are rebuilt when
 * the cache is replaced, when its membership changes, or when a pattern's Active or Status
 * property changes. Attached user configs are watched, and a change to a default item or
 * auto-enabled flag rewrites the Default flag of each pattern in the matching list.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Model;


namespace CALBEREL.Atlas.UserPresence
{

// ----------------------------------------------------------------------------
    public class AUPClientExtension
	: IExtension<AUPAppointmentPattern>
	, IExtension<AUPAppointment>
	, IExtension<AUPAppointmentInfo>
	, IExtension<AUPUserConfig>
    {
	// -------------------------------------------------------------------------
	public static AUPAppointmentStatus FindStatus(AUPAppointmentPattern a_pattern)
	{
	    // Objects carrying no extensions return null before any lookup. If no AUPClientExtension
	    // is attached, the result is also null. Otherwise the status lookup is handed to the
	    // client that built this extension.
	    if (a_pattern.HasExtensions == false)
		return null;

	    AUPClientExtension x = a_pattern.Extensions.Find<AUPClientExtension>();
	    if (x == null)
		return null;

	    return x.m_client.FindStatus(a_pattern); 
	}

	// -------------------------------------------------------------------------
	public static AUPAppointmentStatus FindStatus(AUPAppointment a_appointment)
	{
	    // Same lookup as the pattern overload, applied to an appointment.
	    if (a_appointment.HasExtensions == false)
		return null;

	    AUPClientExtension x = a_appointment.Extensions.Find<AUPClientExtension>();
	    if (x == null)
		return null;

	    return x.m_client.FindStatus(a_appointment); 
	}

	// -------------------------------------------------------------------------
	public static AUPAppointmentStatus FindStatus(AUPAppointmentInfo a_info)
	{
	    // Same lookup as the pattern overload, applied to an appointment info.
	    if (a_info.HasExtensions == false)
		return null;

	    AUPClientExtension x = a_info.Extensions.Find<AUPClientExtension>();
	    if (x == null)
		return null;

	    return x.m_client.FindStatus(a_info); 
	}

	// -------------------------------------------------------------------------
	public static IAUPAppointmentPattern FindPattern(AUPUserConfig a_config, ATGuid a_guid)
	{
	    // Null when the config has no extension. Otherwise the Guid is searched only in this
	    // extension's CachedPatterns.
	    var x = FindExtension(a_config);
	    if (x == null)
		return null;

	    return x.FindPattern(a_guid);
	}

	// -------------------------------------------------------------------------
	public static AUPClientExtension FindExtension(AUPUserConfig a_config)
	{
	    // A config without extensions yields null, as does one whose extensions hold no
	    // AUPClientExtension.
	    if (a_config.HasExtensions == false)
		return null;

	    AUPClientExtension x = a_config.Extensions.Find<AUPClientExtension>();
	    if (x == null)
		return null;

	    return x;
	}

	/// <summary>
	/// Read-only wrappers over the private filtered collections below. Consumers can observe them
	/// but only UpdatePatterns changes their contents.
	/// </summary>
	public readonly ATReadOnlyObservableCollection<IAUPAppointmentPattern> AwayPatterns;
	public readonly ATReadOnlyObservableCollection<IAUPAppointmentPattern> GroupWarePatterns;
	public readonly ATReadOnlyObservableCollection<IAUPAppointmentPattern> SignedOnPatterns;
	public readonly ATReadOnlyObservableCollection<IAUPAppointmentPattern> SignedOffPatterns;


    // -------------------------------------------------------------------------
	public AUPClientExtension(AUPClient a_client)
	{
	    this.m_client = a_client;

	    this.m_awayPatterns     = new ATObservableCollection<IAUPAppointmentPattern>(true);
	    this.m_groupWarePatterns= new ATObservableCollection<IAUPAppointmentPattern>(true);
	    this.m_signedOnPatterns = new ATObservableCollection<IAUPAppointmentPattern>(true);
	    this.m_signedOffPatterns= new ATObservableCollection<IAUPAppointmentPattern>(true);

	    this.AwayPatterns       = new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(this.m_awayPatterns       , true);
	    this.GroupWarePatterns  = new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(this.m_groupWarePatterns  , true);
	    this.SignedOnPatterns   = new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(this.m_signedOnPatterns   , true);
	    this.SignedOffPatterns  = new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(this.m_signedOffPatterns  , true);

	    // No source is given here. The pattern collection is attached later through the
	    // CachedPatterns setter. Membership changes go to OnPatternsChanged, and each
	    // AUPAppointmentPattern item gets a properties handler that calls OnPatternChanged.
	    this.m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<IAUPAppointmentPattern>,AUPAppointmentPattern>(
		null
		, OnPatternsChanged
		, ATPropertyObserver.SourceReference.Default
		, patternObserver => patternObserver.RegisterPropertiesHandler<AUPAppointmentPattern>(OnPatternChanged)
		);

	    // Each category registers two properties, its default item and its auto flag, against one
	    // handler. Changing either one recomputes the Default flags for that category.
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.AwayDefaultPatternItemProperty   , OnDefaultAwayChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.AwayAutoEnabledProperty          , OnDefaultAwayChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.SignedOffDefaultPatternItemProperty, OnDefaultSignedOffChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.SignedOffAutoEnabledProperty       , OnDefaultSignedOffChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.SignedOnDefaultPatternItemProperty , OnDefaultSignedOnChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.SignedOnAutoEnabledProperty        , OnDefaultSignedOnChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.GroupWareDefaultPatternItemProperty, OnDefaultGroupWareChanged);
	    this.m_observer.RegisterHandler<AUPUserConfig>(AUPUserConfig.GroupWareAutoEnabledProperty       , OnDefaultGroupWareChanged);

	    // Called after every handler is registered. Sources are only added afterwards, by Attach
	    // and by the CachedPatterns setter.
	    this.m_observer.CompleteRegistration();
	}

	// -------------------------------------------------------------------------
	public ATReadOnlyObservableCollection<IAUPAppointmentPattern> CachedPatterns
	{
	    get { return this.m_patterns; }
	    set
	    {
		// Stores the new collection and returns the previous one. The previous collection is then
		// removed from the observer, so its changes no longer trigger rebuilds.
		var p = Interlocked.CompareExchange(ref this.m_patterns, value, this.m_patterns);
		if (p != null)
		    m_observer.RemoveCollectionSource(p);
		
		if (value != null)
		    m_observer.AddOrReplaceCollectionSource(value, ATPropertyObserver.SourceReference.Default);

		// Rebuilds the views immediately, including when the cache is set to null.
		UpdatePatterns();
	    }
	}


	// -------------------------------------------------------------------------
	private void UpdatePatterns()
	{
	    // A missing cache is replaced by a collection built over null, so the filters below still
	    // run and swap the views.
	    var patterns= this.CachedPatterns ?? new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(null, true);
	    var caps    = this.m_client.SystemCaps;
	    // The first status with IconId 6 is taken as the break status. If there is none, the
	    // standard away status is used, so both tests on the away filter compare against the same
	    // Guid.
	    var breakStatus = this.m_client.SystemCaps.StatusList
		.Cast<AUPAppointmentStatus>().FirstOrDefault( x => x.IconId == 6);

	    if (breakStatus == null)
		breakStatus = caps.StdAwayStatus;
	   
	    // Swap replaces each view's contents in full. Inactive patterns enter none of the views. A
	    // pattern matching both break and away would still be added only once, because the test is
	    // a single predicate.
	    this.m_awayPatterns    .Swap( patterns.Where( p => p.Active && (p.StatusGuid == breakStatus.StatusGuid || p.StatusGuid == caps.StdAwayStatus.StatusGuid)));
	    this.m_groupWarePatterns.Swap( patterns.Where( p => p.Active && p.StatusGuid == caps.StdBookedStatus.StatusGuid));
	    this.m_signedOffPatterns.Swap( patterns.Where( p => p.Active && p.StatusGuid == caps.StdSignedOffStatus.StatusGuid));
	    this.m_signedOnPatterns .Swap( patterns.Where( p => p.Active && p.StatusGuid == caps.StdSignedOnStatus.StatusGuid));
	}
        
	// -------------------------------------------------------------------------
	private IAUPAppointmentPattern FindPattern(ATGuid a_guid)
	{
	    // Linear search returning the first pattern whose Guid matches. Returns null when there is
	    // no cache or no match.
	    var patterns = CachedPatterns;
	    if (patterns != null)
	    {
		var x = patterns.FirstOrDefault( p => p.Guid == a_guid);
		if (x != null)
		    return x;
	    }

	    return null;
	}
        
	// -------------------------------------------------------------------------
	private void OnPatternsChanged(ATReadOnlyObservableCollection<IAUPAppointmentPattern> a_source, object a_collection, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_change)
	{
	    // Any membership change, whatever its kind, rebuilds all four views.
	    UpdatePatterns();
	}
        
	// -------------------------------------------------------------------------
	private void OnPatternChanged(AUPAppointmentPattern a_source, PropertiesChangedEventArgs a_change)
	{
	    // Only Active and Status affect which view a pattern belongs to. Changes to any other
	    // property are ignored, so they cause no rebuild.
	    if (a_change.ContainsAny( 
		AUPAppointmentPattern.ActiveProperty,
		AUPAppointmentPattern.StatusProperty))
	    {
		UpdatePatterns();
	    }
	}

	// -------------------------------------------------------------------------
	private void OnDefaultAwayChanged(AUPUserConfig a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
	{
	    // With auto enabled, only the pattern equal to the default item gets Default true. For
	    // example, list [A, B, C] with default B gives A false, B true, C false. A default not in
	    // the list leaves every entry false. With auto disabled, all entries are cleared. The cast
	    // assumes each list item is an AUPAppointmentPattern.
	    if (a_source.AwayAutoEnabled)
	    {
		a_source.AwayDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default = (p == a_source.AwayDefaultPatternItem) );
	    }
	    else
	    {
		a_source.AwayDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default =  false);
	    }
	}

	// -------------------------------------------------------------------------
	private void OnDefaultSignedOffChanged(AUPUserConfig a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
	{
	    // Same rule as the away handler, applied to the signed-off list and its default item.
	    if (a_source.SignedOffAutoEnabled)
	    {
		a_source.SignedOffDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default = (p == a_source.SignedOffDefaultPatternItem) );
	    }
	    else
	    {
		a_source.SignedOffDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default =  false);
	    }
	}

	// -------------------------------------------------------------------------
	private void OnDefaultSignedOnChanged(AUPUserConfig a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
	{
	    // Same rule as the away handler, applied to the signed-on list and its default item.
	    if (a_source.SignedOnAutoEnabled)
	    {
		a_source.SignedOnDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default = (p == a_source.SignedOnDefaultPatternItem) );
	    }
	    else
	    {
		a_source.SignedOnDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default =  false);
	    }
	}

	// -------------------------------------------------------------------------
	private void OnDefaultGroupWareChanged(AUPUserConfig a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
	{
	    // Same rule as the away handler, applied to the groupware list and its default item.
	    if (a_source.GroupWareAutoEnabled)
	    {
		a_source.GroupWareDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default = (p == a_source.GroupWareDefaultPatternItem) );
	    }
	    else
	    {
		a_source.GroupWareDefaultPatternList.ForEach( p => ((AUPAppointmentPattern)p).Default =  false);
	    }
	}

        // -------------------------------------------------------------------------
	private readonly ATObservableCollection<IAUPAppointmentPattern> m_awayPatterns;
	private readonly ATObservableCollection<IAUPAppointmentPattern> m_groupWarePatterns;
	private readonly ATObservableCollection<IAUPAppointmentPattern> m_signedOnPatterns;
	private readonly ATObservableCollection<IAUPAppointmentPattern> m_signedOffPatterns;
	/// <summary>
	/// May be null. It is changed only through the CachedPatterns setter.
	/// </summary>
	private ATReadOnlyObservableCollection<IAUPAppointmentPattern> m_patterns;

	private readonly AUPClient m_client;
	/// <summary>
	/// One observer per extension, shared by every handler and every source registered above.
	/// </summary>
	private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();


	#region IExtension<AUPAppointmentPattern> Members

        /// <summary>
        /// Attaching to a pattern, appointment or appointment info does nothing. On those objects
        /// the extension only serves as the route to the client for the static FindStatus helpers.
        /// </summary>
        public void Attach(AUPAppointmentPattern owner)
        {
        }

        public void Detach(AUPAppointmentPattern owner)
        {
        }

        #endregion

	#region IExtension<AUPAppointment> Members

        public void Attach(AUPAppointment owner)
        {
        }

        public void Detach(AUPAppointment owner)
        {
        }

        #endregion

	#region IExtension<AUPAppointmentInfo> Members

        public void Attach(AUPAppointmentInfo owner)
        {
        }

        public void Detach(AUPAppointmentInfo owner)
        {
        }

        #endregion

	#region IExtension<AUPUserConfig> Members

        public void Attach(AUPUserConfig owner)
        {
	    // Makes the config an observer source, so the default-pattern handlers fire for it with
	    // the config passed as a_source. Detach removes it again.
	    m_observer.AddSource(owner);
        }

        public void Detach(AUPUserConfig owner)
        {
	    m_observer.RemoveSource(owner);
        }

        #endregion
    }

    /// <summary>
    /// Marked for both binary serialization and data-contract serialization. All three fields are
    /// data members.
    /// </summary>
    [Serializable]
    [DataContract()]
    public class MicrophoneUsageSyncProcessEntry
    {
        [DataMember()]
        public string ProcessName;
        [DataMember()]
        public string DisplayAlias;
        [DataMember()]
        public bool Active;
    }

}
