using System;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// License snapshot with independent dates. Nothing here checks that RefreshedAt comes before
    /// CacheValidUntil or LicenseValidUntil.
    /// </summary>
    public class VDCloudLicenseInfo
    {
        /// <summary>
        /// Represents XPhone's "Licensed mode" (Cloud)
        /// </summary>
        public VDLicensedMode LicensedMode { get; set; }

        /// <summary>
        /// Represents XPhone's license kind (Trial, Professional etc.)
        /// </summary>
        public VDLicenseKind LicenseKind { get; set; }

        /// <summary>
        /// Represents XPhone's license State (LicenseExpired etc.)
        /// </summary>
        public VDLicenseState LicenseState { get; set; }

        /// <summary>
        /// The number of adapters defined in Mapping dashboard
        /// </summary>
        public int AdapterCount { get; set; }

        /// <summary>
        /// Until when a license is valid
        /// </summary>
        public DateTime LicenseValidUntil { get; set; }

        /// <summary>
        /// Until when the stored license file is valid "offline"
        /// </summary>
        public DateTime CacheValidUntil { get; set; }

        /// <summary>
        /// When the license file was refreshed (received the last time from the license server)
        /// </summary>
        public DateTime RefreshedAt { get; set; }

        /// <summary>
        /// Each label and value is left aligned and padded to 20 characters, e.g. "Adapter count:"
        /// (14 characters) gets 6 trailing spaces. Dates use the current culture's short date, so
        /// the time of day is dropped and the text varies by locale. The result ends with a line
        /// break.
        /// </summary>
        public override string ToString()
        {
            var buffer = new System.Text.StringBuilder();
            buffer.AppendFormat("{0, -20} {1, -20}", "Licensed mode:", LicensedMode);
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "License kind:", LicenseKind);
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "License state:", LicenseState);
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "Adapter count:", AdapterCount);
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "License valid until:", LicenseValidUntil.ToShortDateString());
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "Cache valid until:", CacheValidUntil.ToShortDateString());
            buffer.AppendLine();
            buffer.AppendFormat("{0, -20} {1, -20}", "Refreshed at:", RefreshedAt.ToShortDateString());
            buffer.AppendLine();

            return buffer.ToString();
        }
    }
}
