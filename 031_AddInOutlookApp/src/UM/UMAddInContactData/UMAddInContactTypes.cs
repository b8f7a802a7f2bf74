namespace AddInOutlookApp.UM.UMAddInContactData
{
    /// <summary>
    /// Field of an XPhone contact that a UM address was taken from.
    /// </summary>
    public enum UMAddInContactTypes
    {
        XPDB_Rufnummer_Dienst,
        XPDB_Rufnummer_Mobil,
        XPDB_Rufnummer_Privat,
        XPDB_Rufnummer_Weitere_1,
        XPDB_Rufnummer_Weitere_2,
        XPDB_Fax,
        XPDB_Fax_Privat,
        XPDB_Fax_Weitere,
        XPDB_EMail,
        XPDB_EMail_Privat,
        XPDB_EMail_Weitere,
    }
}
