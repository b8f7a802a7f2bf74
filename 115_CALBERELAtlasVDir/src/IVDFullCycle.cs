namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Interface for performing a full cycle.
    /// </summary>
    public interface IVDFullCycle
    {
        /// <summary>
        /// Initiate a full cycle for the adapter.
        /// </summary>
        void StartCycle();

        /// <summary>
        /// Submit a Contact to the running adapter.
        /// </summary>
        /// <param name="a_entry">Adaper contact to add</param>
        void AddContact(RfcSearchResultEntry a_entry);

        /// <summary>
        /// Aborts a previously started full cycle for the <ctsTerm term="Adapter"/>.
        /// </summary>
        void AbortCycle();

        /// <summary>
        /// Finishes a previously started full cycle for the <ctsTerm term="Adapter"/>.
        /// </summary>
        void FinishCycle();
    }
}
