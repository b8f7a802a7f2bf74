namespace CALBEREL.Atlas.VDir
{
    using System.Linq;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Interface for performing a delta cycle.
    /// </summary>
    public interface IVDDeltaCycle
    {
        /// <summary>
        ///  Initiates a delta cycle for the adapter.
        /// </summary>
        void StartCycle();

        /// <summary>
        /// Submit an added Contact to the running Adapter.
        /// </summary>
        /// <param name="a_entry">The added Contact which will be submitted to the running <ctsTerm term="Adapter"/>.</param>
        void AddContact(RfcSearchResultEntry a_entry);

        /// <summary>
        /// Submit a updated Contact to the running Adapter.
        /// </summary>
        /// <param name="a_entry">The updated Contact which will be submitted to the running <ctsTerm term="Adapter"/>.</param>
        void UpdateContact(RfcSearchResultEntry a_entry);

        /// <summary>
        /// Removes the submitted contact from the running adapter.
        /// </summary>
        /// <param name="a_entryId">The entry id of the contact which will be removed from the running <ctsTerm term="Adapter"/>.</param>
        void RemoveContact(string a_entryId);

        /// <summary>
        /// Aborts a previously started delta cycle for the adapter.
        /// </summary>
        void AbortCycle();

        /// <summary>
        /// Finishes a previously started delta cycle for the adapter.
        /// </summary>
        void FinishCycle();
    }
}
