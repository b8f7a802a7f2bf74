/*
 * Holds the inviter stored in ConferenceData.InviterData; the constructor starts Guid at
 * ATGuid.EmptyGuid() and each text property at an empty string, so nothing is null after
 * construction.
 */
using System;

namespace CALBEREL.Component.contracts.Conference
{
    public class ConferenceInviterData
    {
        public CALBEREL.Atlas.ATGuid Guid { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Company { get; set; }

        public ConferenceInviterData()
        {
            this.Guid = CALBEREL.Atlas.ATGuid.EmptyGuid();
            this.Title = string.Empty;
            this.Firstname = string.Empty;
            this.Lastname = string.Empty;
            this.Company = string.Empty;
        }
    }
}
