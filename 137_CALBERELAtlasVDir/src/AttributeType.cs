using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Art eines Schema-Attributs (Spalte) einer VDir-Konfiguration
    /// </summary>
    public enum AttributeType
    {
        Other,
        Name,
        Address,
        Phone,
        Fax,
        eMail,
        Image,
        DetailGateway
    }

    /// <summary>
    /// Eigenschaften eines Schema-Attributs: Index und die Suchen, in denen es verwendet wird
    /// </summary>
    [Flags]
    public enum AttributeFlags
    {
        Unspecified = 0,
        Index = 0x1,
        PhoneNumberSearch = 0x2,
        EmailSearch = 0x4,
        IMSearch = 0x8,
        SIPSearch = 0x10,
        XMPPSearch = 0x20,
        HideInAdapterMappingIfNotMapped = 0x40
    }
}
