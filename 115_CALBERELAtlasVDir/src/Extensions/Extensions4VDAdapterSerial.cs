using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4VDAdapterSerial
    {
        #region Public Extension-Methods

        /// <summary>
        /// Created adapter name for log purposes (with or without displayname).
        /// </summary>
        public static string GetNameForLog(this VDAdapterSerial a_serial)
        {
            // Uses the same format as the configuration variant so log names match for both.
            return Extensions4VDAdapterConfiguration.GetNameForLog(a_serial.DisplayName, a_serial.Name);
        }

        #endregion
    }
}
