/*
 * Holds one cover page's settings, keyed by an ATGuid, and renders them as a single log line.
 */
using System;
using CALBEREL.Atlas;

namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class FAXCoverPage
    {
        public string Description { get; set; }
        public ATGuid Guid { get; set; }
        public bool IsDefaultCoverPage { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Defaults are empty strings, false for the flag, and ATGuid.EmptyGuid() for Guid.
        /// </summary>
        public FAXCoverPage()
        {
            Description = string.Empty;
            Guid = ATGuid.EmptyGuid();
            IsDefaultCoverPage = false;
            Name = string.Empty;
            FileName = string.Empty;
        }

        /// <summary>
        /// Guid is formatted through its own ToString; each value is wrapped in single quotes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Description: '{0}' Guid: '{1}' IsDefaultCoverPage: '{2}' Name: '{3}' FileName: '{4}'", Description, Guid, IsDefaultCoverPage, Name, FileName);
        }
    }
}
