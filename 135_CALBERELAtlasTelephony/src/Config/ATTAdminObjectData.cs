/*
 * Pairs a data-server object GUID with its admin object type as an immutable value, where the Null
 * type marks an empty entry and EmptyData builds that empty pairing.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Zuordnung Objekt Guid => Objekt Typ.
/// </summary>
[Serializable]
public struct ATTAdminObjectData
{
    private ATGuid                  m_guid; // Datenserver-Objektguid
    private ATTAdminObject          m_type; // Typ des Objektes

    public ATTAdminObjectData(ATGuid a_guid, ATTAdminObject a_type)
    {
        m_guid   = a_guid;
        m_type   = a_type;
    }

    public ATGuid Guid
        { get { return m_guid; } }
    public ATTAdminObject Type
        { get { return m_type; } }
    /// <summary>
    /// Emptiness depends only on the type, so an entry with a real GUID but type Null still counts
    /// as empty.
    /// </summary>
    public bool IsEmpty
        { get { return m_type == ATTAdminObject.Null; } }

    public static ATTAdminObjectData EmptyData()
    {
        return new ATTAdminObjectData(ATGuid.EmptyGuid(), ATTAdminObject.Null);
    }
}

}
