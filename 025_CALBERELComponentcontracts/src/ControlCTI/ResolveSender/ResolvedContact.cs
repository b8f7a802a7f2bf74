/*
 * Carries the answer to a ResolveContactRequest, delivered by IControlCTI on Out_Resolved_Contact;
 * EntryId and StoreId appear in both types.
 */
namespace CALBEREL.Component.contracts.ControlCTI.ResolveSender
{
    public class ResolvedContact
    {
        public string EntryId { get; set; }
        public string StoreId { get; set; }
        public string FullName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /* caller attributes: */
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string Abteilung { get; set; }
        public string Firma { get; set; }
        public string EMail { get; set; }
        public string Rufnummer_Dienst { get; set; }

        /// <summary>
        /// Sets all eleven properties to empty strings, so a handler can read any field of a partly
        /// filled answer without a null check.
        /// </summary>
        public ResolvedContact()
        {
            EntryId = string.Empty;
            StoreId = string.Empty;
            FullName = string.Empty;
            Subject = string.Empty;
            Body = string.Empty;

            Vorname = string.Empty;
            Nachname = string.Empty;
            Abteilung = string.Empty;
            Firma = string.Empty;
            EMail = string.Empty;
            Rufnummer_Dienst = string.Empty;
        }
    }
}
