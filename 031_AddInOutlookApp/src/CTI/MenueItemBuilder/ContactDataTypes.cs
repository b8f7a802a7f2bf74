namespace AddinOutlookApp.CTI.MenueItemBuilder
{
    /// <summary>
    /// Field of an XPhone contact (CNO1..CNO17, e-mail) that a dial menu entry was built from.
    /// </summary>
    internal enum ContactDataTypes
    {
        CNO1_Dienst,
        CNO2_Privat,
        CNO3_Mobil,
        CNO4_Weitere1,
        CNO5_Weitere2,
        CNO6_Assistent,
        CNO7_Dienst2,
        CNO8_Firma,
        CNO9_Privat2,
        CNO10_Variabel,
        CNO11_ISDN,
        CNO12_WeiteresTelefon,
        CNO13_Haupttelefon,
        CNO14_Funkruf,
        CNO15_Texttelefon,
        CNO16_Pager,
        CNO17_Telex,
        eMail,
    }
}
