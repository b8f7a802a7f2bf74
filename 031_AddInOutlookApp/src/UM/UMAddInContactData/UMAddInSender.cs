/*
 * Holds nine sender strings, all empty by default, and copies them one by one in the second
 * constructor, which UMAddInContact's copy constructor calls for its Sender part.
 */
namespace AddInOutlookApp.UM.UMAddInContactData
{
    internal class UMAddInSender
    {
        public UMAddInSender()
        {
            XPABS_FirstName = string.Empty;
            XPABS_Name = string.Empty;
            XPABS_Firma = string.Empty;
            XPABS_Abteilung = string.Empty;
            XPABS_Titel = string.Empty;
            XPABS_Fax = string.Empty;
            XPABS_Tel = string.Empty;
            XPABS_Position = string.Empty;
            XPABS_Email = string.Empty;

        }
        /// <summary>
        /// a_source must not be null. The strings are assigned directly; because strings are
        /// immutable, the copy stays independent of the source, and a null in the source stays null
        /// here.
        /// </summary>
        public UMAddInSender(UMAddInSender a_source)
        {
            XPABS_FirstName = a_source.XPABS_FirstName;
            XPABS_Name = a_source.XPABS_Name;
            XPABS_Firma = a_source.XPABS_Firma;
            XPABS_Abteilung = a_source.XPABS_Abteilung;
            XPABS_Titel = a_source.XPABS_Titel;
            XPABS_Fax = a_source.XPABS_Fax;
            XPABS_Tel = a_source.XPABS_Tel;
            XPABS_Position = a_source.XPABS_Position;
            XPABS_Email = a_source.XPABS_Email;
        }

        public string XPABS_FirstName { get; set; }
        public string XPABS_Name { get; set; }
        public string XPABS_Firma { get; set; }
        public string XPABS_Abteilung { get; set; }
        public string XPABS_Titel { get; set; }
        public string XPABS_Fax { get; set; }
        public string XPABS_Tel { get; set; }
        public string XPABS_Position { get; set; }
        public string XPABS_Email { get; set; }
    }
}
