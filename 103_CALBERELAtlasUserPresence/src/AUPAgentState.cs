using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
//---------------------------------------------------------------------------

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence
{
  /// <summary>
  /// AUPAgentState represents the UserPresence data type that allows
  /// to perform login/logoff operations on an agent.
  /// </summary>
  [DataContract]
  [Serializable()]
  public class AUPAgentState: AUPAppointmentData, IAUPAppointmentDataAgentState
  {
    /// <summary>
    /// Identifier is the String which uniquely identifies the UP Object AgentState
    /// </summary>
    public const string IDENTIFIER = "AgentState";

    #region Private fields
    /// <summary>
    /// Keys are the only accepted lowercase state strings; lookups are case-sensitive, so callers
    /// must pass lowercase text.
    /// </summary>
    private static readonly Dictionary<string, AUPAgentStateAction> m_converter = new Dictionary<string, AUPAgentStateAction>
    {
      {"no_change", AUPAgentStateAction.NoChange},
      {"login", AUPAgentStateAction.Login},
      {"logoff", AUPAgentStateAction.Logoff}
    };

    /// <summary>
    /// Starts empty, not "no_change", until a setter or ParseValue assigns it; Active and ToString
    /// see that empty value.
    /// </summary>
    [DataMember] private string m_agentState = "";

    [DataMember] private string m_agentID = "";

    [DataMember] private string m_agentPIN = "";
    #endregion


    /// <summary>
    /// Default constructor for AUPAgentState.
    /// </summary>
    public AUPAgentState() { }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets the identifier (a unique string) which identifies the UP Object.
    /// AgentState = "AgentState".
    /// </summary>
    public override string Identifier => IDENTIFIER;
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets the Active state.
    /// </summary>
    public override bool Active => Enabled && m_agentState != "no_change";
    //-----------------------------------------------------------------------

    #region Public get/set properties

    /// <summary>
    /// Gets or sets the AgentState string.
    /// </summary>
    public string AgentState
    {
      get => m_agentState;
      set
      {
        // Null or empty means leave the agent as it is, so it is stored as "no_change" rather than
        // rejected.
        if (string.IsNullOrEmpty(value))
        {
          m_agentState = "no_change";
          return;
        }

        // Stored lowercased so later exact comparisons and the case-sensitive converter lookup
        // match; "LOGIN" becomes "login".
        switch (value.ToLower())
        {
          case "no_change":
          case "login":
          case "logoff":
            m_agentState = value.ToLower();
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(value), value);
        }
      }
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets or sets the AgentState Action.
    /// </summary>
    public AUPAgentStateAction AgentStateAction
    {
      // Throws while the state is still the initial empty string, since ConvertAgentStateType
      // rejects blank input.
      get => ConvertAgentStateType(m_agentState);
      set => AgentState = ConvertAgentStateType(value);
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets or sets the AgentID string.
    /// </summary>
    public string AgentID
    {
      get { return m_agentID; }
      set
      {
        if (value == null)
        {
          m_agentID = "";
          return;
        }
        // A newline would split into an extra field when Value is built and parsed again, so it is
        // refused.
        if (value.IndexOf('\n') != -1)
        {
          throw new ArgumentOutOfRangeException(nameof(value), value, "AgentID contains '\\n'");
        }
        // Trimmed so the stored ID matches what ParseValue would produce from the same text.
        m_agentID = value.Trim();
      }
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets or sets the mandatory AgentPIN string.
    /// </summary>
    public string AgentPIN
    {
      get => m_agentPIN;
      set
      {
        if (value == null)
        {
          m_agentPIN = "";
          return;
        }
        // Refused for the same reason as in AgentID: '\n' is the field separator in Value.
        if (value.IndexOf('\n') != -1)
        {
          throw new ArgumentOutOfRangeException(nameof(value), value, "AgentPIN contains '\\n'");
        }
        m_agentPIN = value.Trim();
      }
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Gets or sets the value assigned to UPAgentState.
    /// Possible Values...
    ///	 - no_change
    ///	 - login\n{agentid}\n{agentpin}
    ///	 - logoff\n{agentid}
    /// </summary>
    public override string Value { get => BuildValue(); set => ParseValue(value); }

    /// <summary>
    /// Build UP Behavior Value from the local fields.
    /// </summary>
    private string BuildValue()
    {
      // Reads the validated lowercase state, so the cases below cover every value a setter can
      // store.
      string value = AgentState;

      switch (value)
      {
        case "no_change": return value;
        // Example: state "login", ID "42", PIN "7" gives "login\n42\n7".
        case "login" : value += "\n" + AgentID + "\n" + AgentPIN; break;
        case "logoff" : value += "\n" + AgentID; break;
        // Reached when the state is still empty; it is reported as "no_change".
        default: return "no_change";
      }

      return value;
    }

    /// <summary>
    /// Set local fields from the UP Behavior Value.
    /// </summary>
    private void ParseValue(string value)
    {
      // All fields are cleared first so values from an earlier assignment never survive a shorter
      // input such as "logoff\n42".
      m_agentState = "";
      m_agentID = "";
      m_agentPIN = "";

      if (string.IsNullOrEmpty(value))
      {
        m_agentState = "no_change";
        return;
      }

      // Missing trailing parts leave ID and PIN empty instead of failing; extra parts beyond those
      // read are ignored.
      string[] parts = value.Split('\n');
      switch (parts[0].ToLower())
      {
        case "no_change" :
          m_agentState = parts[0].ToLower();
          break;
        case "login":
          m_agentState = parts[0].ToLower();
          if (parts.Length > 1)
          {
            m_agentID = parts[1].Trim();
          }
          if (parts.Length > 2)
          {
            m_agentPIN = parts[2].Trim();
          }
          break;
        case "logoff":
          m_agentState = parts[0].ToLower();
          if (parts.Length > 1)
          {
            m_agentID = parts[1].Trim();
          }
          break;
        // Fields are already cleared here, so a failed parse leaves the object with an empty
        // state.
        default: throw new ArgumentException("Invalid AgentState: " + parts[0]);
      }
    }
    #endregion


    #region Public static Methods
    /// <summary>
    /// Converts the string AgentState action value from the root
    /// to the associated AUPUserPresence.AUPAgentStateAction value
    /// ('no_change'-no action, 'login' - log in the agent, 'logoff' - log off the agent).
    /// </summary>
    /// <param name="a_type">The string type which should be converted to the action value.</param>
    /// <returns>AUPUserPresence.AUPAgentStateAction.</returns>
    public static AUPAgentStateAction ConvertAgentStateType(string a_type)
    {
      if (string.IsNullOrWhiteSpace(a_type))
      {
        throw new ArgumentException("Invalid AgentStateType");
      }
      if (!m_converter.TryGetValue(a_type, out var result))
      {
        throw new ArgumentException("Invalid AgentStateType");
      }

      return result;
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Converts the AUPUserPresence.AUPAgentStateAction to an AgentState string value.
    /// </summary>
    /// <param name="a_type">Action value ('no_change'-no action, 'login' - log in the agent, 'logoff' - log off the agent).</param>
    /// <returns>Action string ('no_change'-no action, 'login' - log in the agent, 'logoff' - log off the agent.</returns>
    public static string ConvertAgentStateType(AUPAgentStateAction a_type)
    {
      // Returns the first key mapped to the action; each action has one key, so the result is
      // unique.
      var result = m_converter.FirstOrDefault(x=>x.Value == a_type);

      if (result.Key != null)
      {
        return result.Key;
      }

      // An action value not in the table yields an empty string, which the AgentState setter then
      // stores as "no_change".
      return string.Empty;
    }
    #endregion


    #region Comparison_methods
    /// <summary>
    /// Compares the contents of this object with that of another.
    /// The contents of two UP context objects are equal if the contents of any
    /// attached AUPAppointmentData are identical.
    /// </summary>
    /// <param name="a_other">the Object to compare with.</param>
    /// <returns>true if contents are equal, or false if they are different</returns>
    public override bool CompareContent(object a_other)
    {
      if (!(a_other is AUPAgentState agentState))
      {
        return false;
      }

      // Compares all stored fields, including the PIN, unlike CompareActiveData.
      return base.CompareContent(agentState) &&
             string.Equals(m_agentState, agentState.m_agentState) &&
             string.Equals(m_agentID, agentState.m_agentID) &&
             string.Equals(m_agentPIN, agentState.m_agentPIN);
    }
    //-----------------------------------------------------------------------

    /// <summary>
    /// Compares the contents of this object with that of another.
    /// The active contents of two UP activity objects are equal if
    /// the active contents of any attached AUPAppointmentData are
    /// identical.
    /// </summary>
    /// <param name="a_other">the Object to compare  with.</param>
    /// <returns>true if contents are equal, or false if they are
    /// different</returns>
    public override bool CompareActiveData(object a_other)
    {
      // The PIN is left out, and an empty agent ID on either side counts as a match, so only a
      // conflicting pair of set IDs differs.
      if (!(a_other is AUPAgentState agentState))
      {
        return false;
      }
      // state should always be checked
      // check agent id only if both ids are set
      return base.CompareActiveData(agentState) &&
             string.Equals(m_agentState, agentState.m_agentState) &&
             (m_agentID.Length == 0 ||
              agentState.m_agentID.Length == 0 ||
              string.Equals(m_agentID, agentState.m_agentID));
    }
    #endregion


    #region String_Converters
    /// <summary>
    /// Gets a string representation of this object.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      if (AgentState != string.Empty)
      {
        return new ATFormatString("{0}{1}{2}{3}",
                                  ResX.Ids_AgentStateText,
                                  AgentState,
                                  (AgentID.Length > 0 ? ("," + AgentID) : ""),
                                  (Enabled ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled)).Value;
      }

      return ResX.Ids_AgentStateIsEmpty;
    }
    #endregion
  }
}
