/*
 * Holds read-only snapshots of configuration elements for admin display. ATTAdminObjectState keeps
 * a raw integer state and reads it through the element type: PBX and PBX line states are cast to
 * their enums, Xcc states to ServiceControllerStatus, and descriptions come from
 * Services.StateDescription. GetStateDescription stacks description, info and details by detail
 * level, and ToString asks for the highest level. ATTAdminPBXLineUsage records which user is
 * linked to which virtual line and formats that link as one text line. Both classes clone field by
 * field.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;
using System.Linq;
using System.Text;
using System.ServiceProcess;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Status eines Konfigurations-Elements.
/// </summary>
[Serializable]
public class ATTAdminObjectState : ICloneable
{
    private string              m_name; // Name von Konfigurations-Element
    private ATGuid              m_guid; // GUID von Konfigurations-Element
    private ATTAdminObject      m_type; // Typ von Konfigurations-Element
    /// <summary>
    /// Raw state number whose meaning depends on m_type; only the accessor matching the type may
    /// read it as a typed value.
    /// </summary>
    private int                 m_state; // Status von Konfigurations-Element
    private string              m_info; // Status-Information von Konfigurations-Element
    private string              m_infoDetails; // Status-Details von Konfigurations-Element

    public ATTAdminObjectState(string a_name, ATGuid a_guid, ATTAdminObject a_type, int a_state, 
                                          string a_info, string a_infoDetails)
    {
        m_name      = a_name;
        m_guid      = a_guid;
        m_type      = a_type;
        m_state     = a_state;
        m_info      = a_info;
        m_infoDetails = a_infoDetails;
    }

    public string Name
        { get { return m_name; } }
    public ATGuid Guid
        { get { return m_guid; } }
    public ATTAdminObject Type
        { get { return m_type; } }
    public int State
        { get { return m_state; } }
    public string StateString
    { get {
        // Turns the raw number into an enum member name for typed elements, while other types,
        // modules included, give the plain number.
        switch (m_type) {
        case ATTAdminObject.PBXObject:
            return ((ATTPBXState)m_state).ToString();
        case ATTAdminObject.PBXLineObject:
            return ((ATTPBXLineState)m_state).ToString();
        case ATTAdminObject.XccObject:
            // ServiceControllerStatus has no member for 0, so 0 is reported as Unknown instead of
            // a bare number.
            if (m_state != 0) { return ((ServiceControllerStatus)m_state).ToString(); }
            return "Unknown";
        default:
            return m_state.ToString();
        }
    } }
    public string StateDescription
    { get {
        switch (m_type) {
        case ATTAdminObject.PBXObject:
            return Services.StateDescription((ATTPBXState)m_state);
        case ATTAdminObject.PBXLineObject:
            return Services.StateDescription((ATTPBXLineState)m_state);
        case ATTAdminObject.XccObject:
            return Services.StateDescription((ServiceControllerStatus)m_state);
        default:
            return "";
        }
    } }
    /// <summary>
    /// Level 0 yields only the description, level 1 adds the first line of Info, level 2 adds all
    /// of Info, and level 3 and above also adds InfoDetails. Each added part is preceded by two
    /// newlines. At the end every Environment.NewLine is swapped for a_newline, so a caller passing
    /// "&lt;br&gt;" gets one line of markup-style text.
    /// </summary>
    public string GetStateDescription(int a_level, string a_newline)
    {
        StringBuilder   builder = new StringBuilder(StateDescription);

        if (a_level > 0 && m_info != null && m_info.Length > 0) {
            builder.Append(Environment.NewLine+Environment.NewLine);
            if (a_level == 1) {
                int idx = m_info.IndexOf(Environment.NewLine);
                // Only a newline after the first character cuts the text; if Info starts with a
                // newline (idx 0) or has none (-1), the whole Info is appended.
                if (idx > 0) {
                    builder.Append(m_info.Substring(0, idx));
                } else {
                    builder.Append(m_info);
                }
            } else {
                builder.Append(m_info);
            }
        }
        // Details are appended even when Info is empty, and a non-null empty string still adds the
        // two newlines.
        if (a_level > 2 && m_infoDetails != null) {
            builder.Append(Environment.NewLine + Environment.NewLine + m_infoDetails);
        }

        if (a_newline != Environment.NewLine) {
            return builder.Replace(Environment.NewLine, a_newline).ToString();
        } else {
            return builder.ToString();
        }
    }

    /// <summary>
    /// Each typed accessor throws InvalidOperationException unless the element type matches, so
    /// callers check Type first.
    /// </summary>
    public ATTPBXState PBXState
    { get {
        if (m_type == ATTAdminObject.PBXObject) {
            return (ATTPBXState)m_state;
        }
        throw new InvalidOperationException();
    } }

    public ATTPBXLineState PBXLineState
    { get {
        if (m_type == ATTAdminObject.PBXLineObject) {
            return (ATTPBXLineState)m_state;
        }
        throw new InvalidOperationException();
    } }

    public int ModuleState
    { get { 
        if (m_type == ATTAdminObject.ModuleObject) {
            return m_state;
        }
        throw new InvalidOperationException();
    } }

    public ServiceControllerStatus XccServiceState
    { get { 
        if (m_type == ATTAdminObject.XccObject) {
            return (ServiceControllerStatus)m_state;
        }
        throw new InvalidOperationException();
    } }

    /// <summary>
    /// Null info and details read back as empty strings.
    /// </summary>
    public string Info
        { get { return m_info == null ? "" : m_info; } }

    public string InfoDetails
        { get { return m_infoDetails == null ? "" : m_infoDetails; } }

    public override string ToString()
    {
        return GetStateDescription(Int32.MaxValue, Environment.NewLine);
    }

    /// <summary>
    /// Clone object.
    /// </summary>
    public Object Clone() {
        // MemberwiseClone copies the fields as they are; the class offers no setters, so original
        // and copy stay equal.
        return this.MemberwiseClone();
    }
}

/// <summary>
/// Zuordnungsbeziehungen zwischen Benutzern und Virtuellen Leitungen.
/// </summary>
[Serializable]
public class ATTAdminPBXLineUsage : ICloneable
{
    private ATGuid              m_userGuid; // GUID des Benutzers
    private string              m_userName; // Name des Benutzers
    private ATGuid              m_virtualLineGuid; // GUID der Virtuellen Leitung
    private string              m_virtualLineName; // Name der Virtuellen Leitung
    private string              m_virtualLineDetails; // Details der Virtuellen Leitung

    public ATTAdminPBXLineUsage(ATGuid a_userGuid, string a_userName, ATGuid a_virtualLineGuid, string a_virtualLineName, string a_virtualLineDetails)
    {
        m_userGuid        = a_userGuid;
        m_userName        = a_userName;
        m_virtualLineGuid = a_virtualLineGuid;
        m_virtualLineName = a_virtualLineName;
        m_virtualLineDetails = a_virtualLineDetails;
    }

    public ATGuid UserGuid
        { get { return m_userGuid; } }
    public string UserName
        { get { return m_userName == null ? "" : m_userName; } }
    public ATGuid VirtualLineGuid
        { get { return m_virtualLineGuid; } }
    public string VirtualLineName
        { get { return m_virtualLineName == null ? "" : m_virtualLineName; } }
    public string VirtualLineDetails
        { get { return m_virtualLineDetails == null ? "" : m_virtualLineDetails; } }

    /// <summary>
    /// Produces "user - line: details", for example "U1 - L2: ext". A missing name shows as ?, and
    /// the colon part is left out when details are empty, so a user without a line name gives "U1 -
    /// ?".
    /// </summary>
    public override string ToString()
    {
        StringBuilder   builder = new StringBuilder();

        if (string.IsNullOrEmpty(UserName)) builder.Append("?"); else builder.Append(UserName);
        builder.Append(" - ");
        if (string.IsNullOrEmpty(VirtualLineName)) builder.Append("?"); else builder.Append(VirtualLineName);
        if (! string.IsNullOrEmpty(VirtualLineDetails)) {
            builder.Append(": ");
            builder.Append(VirtualLineDetails);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Clone object.
    /// </summary>
    public Object Clone() {
        return this.MemberwiseClone();
    }
}

}
