using CALBEREL.Atlas.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Contacts
{
  /// <summary>
  /// The response from an adapter to a search request
  /// </summary>
  [DataContract]
  [KnownType(typeof(VDCAdapter))]
  [KnownType(typeof(List<VDCContact>))] // Data of <see cref="Contacts" />
  [KnownType(typeof(List<string>))] // Data of <see cref="ProviderMessages" /> and <see cref="AdapterMessages" />
  public class VDCSearchResponse : IExtensibleDataObject, IATExtensibleObject<VDCSearchResponse>, IExtensibleObject<VDCSearchResponse>
  {
    #region private fields

    [DataMember]
    private readonly IReadOnlyList<VDCContact> m_data;
    [DataMember]
    private readonly Dictionary<IVDCAdapter, IReadOnlyList<string>> m_adapterMessages;
    [DataMember]
    private readonly Dictionary<VDCProvider, IReadOnlyList<string>> m_providerMessages;
    private IExtensionCollection<VDCSearchResponse> m_extensions;

    #endregion

    #region public static fields

    /// <summary>
    /// VDCSearchResponse with state <see cref="VDCSearchState.Cancel"/> and "Search canceled" message.
    /// Shortcut for "new VDCSearchResponse(VDCSearchState.Cancel, null, null, "Search canceled")".
    /// </summary>
    public static readonly VDCSearchResponse Canceled = new VDCSearchResponse(VDCSearchState.Cancel, null, a_message: "Search canceled").AsReadOnly();

    /// <summary>
    /// VDCSearchResponse with state <see cref="VDCSearchState.Success"/>, but no data.
    /// Shortcut for "new VDCSearchResponse(VDCSearchState.Success)".
    /// <see cref="ProviderMessages" />, <see cref="AdapterMessages" /> and <see cref="Contacts" /> are not initialized (null/empty).
    /// </summary>
    public static readonly VDCSearchResponse Empty = new VDCSearchResponse(VDCSearchState.Success).AsReadOnly();

    /// <summary>
    /// VDCSearchResponse with state <see cref="VDCSearchState.Error"/> and message "Invalid MatchMode in request-parameter".
    /// Shortcut for "new VDCSearchResponse(VDCSearchState.Error, null, null, "Invalid MatchMode in request-parameter")".
    /// </summary>
    public static readonly VDCSearchResponse ErrorInvalidMatchMode = new VDCSearchResponse(VDCSearchState.Error, null, a_message: "Invalid MatchMode in request-parameter").AsReadOnly();

    #endregion

    /// <summary>
    /// Combine to search-states based on severity
    /// </summary>
    /// <param name="a_currentState">Current state</param>
    /// <param name="a_newState">First state</param>
    /// <returns>Accumulated state</returns>
    public static VDCSearchState CombineStates(VDCSearchState a_currentState, VDCSearchState a_newState)
    {
      // Severity follows the numeric order of VDCSearchState, and on a tie the current state is
      // kept. For example, combining Success with Error gives Error whichever argument holds it,
      // as long as Error has the higher value.
      if (a_newState > a_currentState)
        return a_newState;
      return a_currentState;
    }

    #region Methods

    /// <summary>
    /// For logging
    /// </summary>
    public override string ToString()
    {
      var builder = new StringBuilder();
      // Contacts is dereferenced without a check. The constructors always replace null data with
      // an empty list, but a deserialized instance may not go through them.
      builder.AppendFormat("VDCSearchState({0},count={1}):", State, Contacts.Count);
      if (ProviderMessages != null)
      {
        foreach (var pm in ProviderMessages)
          builder.AppendFormat("{0}={1},", pm.Key, string.Join("|", pm.Value));
      }

      if (AdapterMessages != null)
      {
        foreach (var am in AdapterMessages)
        {
          // Adapter keys can be null, so they are printed as "?/?"; when an adapter has no Name
          // its Id is used instead.
          if (am.Key == null)
            builder.AppendFormat("?/?={0},", string.Join("|", am.Value));
          else
            builder.AppendFormat("{0}/{1}={2},", am.Key.Provider, am.Key.Name ?? am.Key.Id.ToString(), string.Join("|", am.Value));
        }
      }

      // Only the first contact is written, which keeps the log line short however many results
      // there are.
      if (Contacts.Count > 0)
        builder.AppendFormat("contact[0]: {0}", Contacts[0]);

      return builder.ToString();
    }
    #endregion

    #region construction

    /// <summary>
    /// Response with state, data and some messages. The message is attached to the provider or adapter.
    /// </summary>
    /// <param name="a_state">Status. Operation success.</param>
    /// <param name="a_data">The Contacts</param>
    /// <param name="a_messageClass">Attached Class for the message, <see cref="VDCProvider"/> or <see cref="IVDCAdapter"/></param>
    /// <param name="a_message">Message</param>
    public VDCSearchResponse(VDCSearchState a_state, IReadOnlyList<VDCContact> a_data = null, object a_messageClass = null, string a_message = null)
    {
      State = a_state;
      m_data = a_data;
      // Null data becomes an empty list, so Contacts is non-null for instances built here.
      if (m_data == null)
        m_data = new List<VDCContact>();
      m_providerMessages = null;
      m_adapterMessages = null;

      // Without a message neither dictionary is created and both message properties stay null. A
      // message with a null message class, or with a class that is not an adapter, is filed under
      // VDCProvider.Unknown.
      if(a_message != null)
      {
        if(a_messageClass is IVDCAdapter)
          m_adapterMessages = new Dictionary<IVDCAdapter, IReadOnlyList<string>> { { (IVDCAdapter)a_messageClass, new List<string> { a_message } } };
        else
        {
          // a_messageClass can be null or any object at this point. Falling back to Unknown makes
          // sure the cast below to VDCProvider succeeds.
          if(a_messageClass == null || !(a_messageClass is VDCProvider))
            a_messageClass = VDCProvider.Unknown;
          m_providerMessages = new Dictionary<VDCProvider, IReadOnlyList<string>> { { (VDCProvider)a_messageClass, new List<string> { a_message } } };
        }
      }
    }

    /// <returns>
    /// This instance (fluent API)
    /// </returns>
    public VDCSearchResponse AsReadOnly()
    {
      // The current collection, which may be null, is wrapped in a read-only collection. That
      // makes m_extensions non-null, so Extensions no longer creates a writable collection. The
      // shared static instances depend on this.
      m_extensions = new ATReadOnlyExtensionCollection<VDCSearchResponse>(m_extensions);
      return this;
    }

    /// <summary>
    /// Response with state, data and dictionaries of provider and adapter messages.
    /// </summary>
    /// <param name="a_state">Status. Operation success.</param>
    /// <param name="a_data">The Contacts</param>
    public VDCSearchResponse(VDCSearchState a_state, IReadOnlyList<VDCContact> a_data, IReadOnlyDictionary<VDCProvider, IReadOnlyList<string>> a_providerMessages, IReadOnlyDictionary<IVDCAdapter, IReadOnlyList<string>> a_adapterMessages)
    {
      State = a_state;
      m_data = a_data;
      if(m_data == null)
        m_data = new List<VDCContact>();
      m_providerMessages = null;
      m_adapterMessages = null;

      // The lists and dictionaries are copied, so later changes to the caller's collections do not
      // reach this response. Null messages stay null and are not turned into empty dictionaries.
      if (a_providerMessages != null)
        m_providerMessages = a_providerMessages.ToDictionary(x => x.Key, x => (IReadOnlyList<string>)new List<string>(x.Value));
      if(a_adapterMessages != null)
        m_adapterMessages = a_adapterMessages.ToDictionary(x => x.Key, x => (IReadOnlyList<string>)new List<string>(x.Value));
    }

    /// <summary>
    /// This constructor takes mutable dictionaries; without it, calls passing them would bind
    /// ambiguously to the public overload.
    /// </summary>
    private VDCSearchResponse(VDCSearchState a_state, IReadOnlyList<VDCContact> a_data, Dictionary<VDCProvider, List<string>> a_providerMessages, Dictionary<IVDCAdapter, List<string>> a_adapterMessages)
    {
      State = a_state;
      m_data = a_data;
      if (m_data == null)
        m_data = new List<VDCContact>();

      if (a_providerMessages != null)
        m_providerMessages = a_providerMessages.ToDictionary(x => x.Key, x => (IReadOnlyList<string>)new List<string>(x.Value));
      if (a_adapterMessages != null)
        m_adapterMessages = a_adapterMessages.ToDictionary(x => x.Key, x => (IReadOnlyList<string>)new List<string>(x.Value));
    }


    #endregion

    #region public methods

    /// <summary>
    /// Convert a response to a wellknown adapter/contact variant
    /// </summary>
    /// <param name="a_response">Source</param>
    /// <param name="a_originalAdapter">True :Adapter remains</param>
    /// <param name="a_wellKnownFields">Restrict the Fields</param>
    /// <returns>Converted content</returns>
    public static VDCSearchResponse ToWellKnown(VDCSearchResponse a_response, bool a_originalAdapter = true, IReadOnlyList<VDCField> a_wellKnownFields = null)
    {
      if (a_response == null)
        return null;
      // Each contact is converted and the state is kept. The provider messages are copied through
      // the constructor, while the adapter keys are converted to their well-known form.
      var contacts = a_response.Contacts.Select(c => VDCContact.ToWellKnown(c, a_originalAdapter, a_wellKnownFields)).ToList();
      return new VDCSearchResponse(a_response.State, contacts,
        a_response.m_providerMessages,
        a_response.m_adapterMessages == null ? null : a_response.m_adapterMessages.ToDictionary(x => VDCAdapter.ToWellKnown(x.Key), x => x.Value));
    }
    #endregion

    #region Properties

    /// <summary>
    /// Status. Operation success.
    /// </summary>
    [DataMember]
    public VDCSearchState State { get; private set; }

    /// <summary>
    /// Additional informational messages (e.g.: service start query, service finish query etc.), can be null
    /// </summary>
    public IReadOnlyDictionary<VDCProvider, IReadOnlyList<string>> ProviderMessages => m_providerMessages;

    /// <summary>
    /// Additional informational messages per adapter.
    /// Usually diagnostics (search time, ...).
    /// Search errors are logged in the "ATProvider-Log", NOT here!
    /// </summary>
    public IReadOnlyDictionary<IVDCAdapter, IReadOnlyList<string>> AdapterMessages => m_adapterMessages;

    /// <summary>
    /// Returned Data (could be an empty List).
    /// </summary>
    public IReadOnlyList<VDCContact> Contacts => m_data;

    #endregion

    #region IExtensibleDataObject members

    public ExtensionDataObject ExtensionData { get; set; }

    #endregion

    #region IExtensibleObject<VDCSearchResponse> members

    public IExtensionCollection<VDCSearchResponse> Extensions
    {
      get
      {
        // CompareExchange lets only the first concurrent caller install a collection. A collection
        // built by a losing thread is thrown away, and every caller gets the one that was stored.
        if (m_extensions == null)
          Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<VDCSearchResponse>(this), null);
        return m_extensions;
      }
    }

    public bool HasExtensions
    {
      // A collection that exists but is empty does not count as having extensions.
      get { return m_extensions != null && m_extensions.Count > 0; }
    }

    public void ClearExtensions()
    {
      if (m_extensions != null)
        m_extensions.Clear();
    }

    #endregion
  }
}
