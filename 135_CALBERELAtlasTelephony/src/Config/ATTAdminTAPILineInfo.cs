/*
 * Describes one TAPI line for configuration: display name, optional external name, dialing
 * address, the permanent device ID from the service provider and an optional device ID. Values are
 * fixed at construction, and ToString gives a one-line diagnostic form.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Information über TAPI-Leitungs-Objekte.
/// </summary>
[Serializable]
public struct ATTAdminTAPILineInfo
{
    // verwaltete Daten
    private string          m_name;     // Name
    private string          m_nameExternal;     // externer Name
    private string          m_address; // Adresse für Dialing
    private int             m_permanentID; // dauerhafte Geräte-Kennung im TSP

    public ATTAdminTAPILineInfo(string a_name, string a_nameExternal, string a_address, int a_permanentID)
    {
        m_name      = a_name;
        m_nameExternal = a_nameExternal;
        // A blank or whitespace-only external name is stored as null, so callers only need to test
        // NameExternal for null.
        if (string.IsNullOrWhiteSpace(m_nameExternal)) { m_nameExternal = null; }
        m_address           = a_address;
        m_permanentID       = a_permanentID;
        // The four-argument form leaves DeviceID unset (null).
        DeviceID            = null;
    }

	public ATTAdminTAPILineInfo(string a_name, string a_nameExternal, string a_address, int a_permanentID, int? a_deviceID)
	{
		m_name = a_name;
		m_nameExternal = a_nameExternal;
		if (string.IsNullOrWhiteSpace(m_nameExternal)) { m_nameExternal = null; }
		m_address = a_address;
		m_permanentID = a_permanentID;
		DeviceID = a_deviceID;
	}

    public string Name
        { get { return m_name; } }
    public string NameExternal
        { get { return m_nameExternal; } }
    public string Address
        { get { return m_address; } }
    public int PermanentID
        { get { return m_permanentID; } }
	public int? DeviceID
		{ get; private set; }

    public override string ToString()
    {
		// DeviceID is printed first and null values print as nothing, e.g. "TAPILine(: Name:L1,,
		// Address:100, PermanentID:7)" when both DeviceID and NameExternal are null.
		return String.Format("TAPILine({4}: Name:{0},{1}, Address:{2}, PermanentID:{3})", Name, NameExternal, Address, PermanentID, DeviceID);
    }
}

}
