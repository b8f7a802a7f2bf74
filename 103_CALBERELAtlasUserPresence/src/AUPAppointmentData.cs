/*
 * Defines the shared base for appointment data items, each of which holds an enabled flag and a
 * non-null string value and is tagged by an Identifier that the subclass supplies. The identifier
 * drives the rest of the type. CreateData turns it into a new concrete instance, m_converter maps
 * it to and from AUPAppointmentDataType, and Clone rebuilds a copy from it. GetActionType reduces
 * the forwarding or agent-state choice of two subclasses to a common set, reset or no-change
 * action.
 */
using CALBEREL.Atlas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
  [Serializable]
  [DataContract]
  public abstract class AUPAppointmentData : ICloneable, IAUPAppointmentData, IExtensibleDataObject
  {
    #region member vars

    [DataMember]
    private string m_value = string.Empty;
    [DataMember]
    private bool m_enabled = true;

    #endregion

    #region ctor/dtor

    public AUPAppointmentData()
    {
    }

    #endregion

    #region public methods

    // static helper method to create a AUPAppointmentData of a specific identifier
    // this is used for cloning
    public static AUPAppointmentData CreateData(string a_identifier)
    {
      if (a_identifier == "TeamStatusText")
      {
        return new AUPTeamStatusText();
      }
      else if (a_identifier == "CompanyStatusText")
      {
        return new AUPCompanyStatusText();
      }
      else if (a_identifier == "CallForwarding")
      {
        return new AUPCallForwarding();
      }
      else if (a_identifier == "AgentState")
      {
        return new AUPAgentState();
      }
      else if (a_identifier == "SetupConference")
      {
        return new AUPConference();
      }
      // Any identifier outside the five cases, including null, yields null, and Clone passes that
      // null on to its caller.
      return null;
    }

    #endregion

    #region public properties

    /// <summary>
    /// Identifier strings are the keys, and "SetupConference" maps to Conference, so string and
    /// enum names need not match. Both ConvertType overloads read only this table, so a new data
    /// kind has to be listed here to be recognised by them.
    /// </summary>
    private static readonly Dictionary<string, AUPAppointmentDataType> m_converter
      = (new Dictionary<string, AUPAppointmentDataType>()
      {
        {"TeamStatusText",    AUPAppointmentDataType.TeamStatusText},
        {"CompanyStatusText", AUPAppointmentDataType.CompanyStatusText},
        {"CallForwarding",    AUPAppointmentDataType.CallForwarding},
        {"AgentState",        AUPAppointmentDataType.AgentState},
        {"SetupConference",   AUPAppointmentDataType.Conference}
      });

    public AUPAppointmentDataType Type
    {
      get { return ConvertType(this.Identifier); }
    }

    public abstract string Identifier
    {
      get;
    }

    public virtual string Value
    {
      get
      {
        return m_value;
      }
      set
      {
        // Null is refused, so through this setter the value is at least an empty string.
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        m_value = value;
      }
    }

    public bool Enabled
    {
      get
      {
        return m_enabled;
      }
      set
      {
        m_enabled = value;
      }
    }

    /// <summary>
    /// Subclasses can override this to add conditions; the base treats every enabled item as
    /// active.
    /// </summary>
    public virtual bool Active
    {
      get { return m_enabled; }
    }

    #endregion

    #region public static methods

    public static AUPAppointmentDataType ConvertType(string a_identifier)
    {
      AUPAppointmentDataType type;
      // Null, blank and unmapped identifiers all fall to Unknown; for example "" or "Foo" give
      // Unknown, while "AgentState" gives AgentState.
      if (string.IsNullOrWhiteSpace(a_identifier) ||
        !m_converter.TryGetValue(a_identifier, out type))
      {
        return AUPAppointmentDataType.Unknown;
      }
      return type;
    }

    public static string ConvertType(AUPAppointmentDataType a_type)
    {
      // FirstOrDefault over key/value pairs returns a default pair with a null Key when nothing
      // matches, which is why the Key is tested; Unknown has no entry and so yields an empty
      // string.
      var item = m_converter
        .FirstOrDefault(x => x.Value == a_type);
      if (item.Key != null)
      {
        return item.Key;
      }
      return string.Empty;
    }

    public static AUPActionType? GetActionType(AUPAppointmentData a_data)
    {
      // Only AUPCallForwarding and AUPAgentState carry an action; any other type, or null, returns
      // null.
      AUPCallForwarding cfData = a_data as AUPCallForwarding;
      if (cfData != null)
      {
        switch (cfData.ForwardingAction)
        {
          case AUPCallForwardingAction.NoChange:
            return AUPActionType.NoChange;
          // Turning forwarding off counts as a reset, and every other action except NoChange
          // counts as a set.
          case AUPCallForwardingAction.Off:
            return AUPActionType.Reset;
          default:
            return AUPActionType.Set;
        }
      }
      AUPAgentState agentStateData = a_data as AUPAgentState;
      if (agentStateData != null)
      {
        switch (agentStateData.AgentStateAction)
        {
          case AUPAgentStateAction.NoChange:
            return AUPActionType.NoChange;
          // Logging the agent off is the reset case, matching Off for call forwarding.
          case AUPAgentStateAction.Logoff:
            return AUPActionType.Reset;
          default:
            return AUPActionType.Set;
        }
      }
      return null;
    }

    public virtual bool CompareContent(object a_other)
    {
      AUPAppointmentData other = a_other as AUPAppointmentData;
      if (other == null)
      {
        return false;
      }
      // Identifier, Enabled and Value must all match; m_value is read directly, so a virtual Value
      // override does not take part.
      return string.Equals(this.Identifier, other.Identifier) && m_enabled == other.m_enabled && string.Equals(m_value, other.m_value);
    }

    public virtual bool CompareActiveData(object a_other)
    {
      AUPAppointmentData other = a_other as AUPAppointmentData;
      if (other == null)
      {
        return false;
      }
      return string.Equals(this.Identifier, other.Identifier) && m_enabled == other.m_enabled && string.Equals(m_value, other.m_value);
    }

    #endregion

    #region ICloneable Members

    object ICloneable.Clone()
    {
      return Clone();
    }

    public AUPAppointmentData Clone()
    {
      // A fresh instance is created from the identifier and only Enabled and Value are copied onto
      // it; an unmapped identifier makes the clone null.
      AUPAppointmentData item = AUPAppointmentData.CreateData(this.Identifier);
      if (item != null)
      {
        item.Enabled = this.Enabled;
        item.Value = this.Value;
      }
      return item;
    }

    #endregion

    #region IExtensibleDataObject Members

    /// <summary>
    /// Holds data contract members this type does not know, so they survive a read-modify-write
    /// round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    #endregion
  }
}
