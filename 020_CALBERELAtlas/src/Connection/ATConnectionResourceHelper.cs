/*
 * Supplies connection error texts as ATResourceString objects taken from ResX. Each factory method
 * carries an ATIdDescription attribute that marks it as an error ID and holds a German
 * description.
 */
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Each method returns the resource object itself; the attribute text is metadata and is not
    /// part of the returned value.
    /// </summary>
    public static class ATConnectionResourceHelper
    {
        [ATIdDescription(ATIdType.ErrorId, "Eine Anfrage wurde mit einem ungültigen Ticket gestellt.")]
        public static ATResourceString Create_InvalidTicket() { return ResX.Ids_Connection_DataTransfer_InvalidTicketObj; }

        [ATIdDescription(ATIdType.ErrorId, "Es wurde ein ungültiges SAS-Lizenzdatum übergeben.")]
        public static ATResourceString Create_Connection_InvalidSASLicenseDate() { return ResX.Ids_Connection_InvalidSASLicenseDateObj; }

        [ATIdDescription(ATIdType.ErrorId, "Der Zugriff ist nur von einem Client auf der gleichen Workstation wie XPhone Server erlaubt (localhost).")]
        public static ATResourceString Create_Connection_OnlyLocalClientsAllowedObj() { return ResX.Ids_Connection_OnlyLocalClientsAllowedObj; }

    }
}
