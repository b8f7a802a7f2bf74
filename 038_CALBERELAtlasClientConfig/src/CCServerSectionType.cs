/*
 * Bit flags naming the server configuration sections, one bit per section, so a single value can
 * carry one section or a set of them.
 */
using System;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Indicate all possible values for Server Section
    /// </summary>
    [Flags()]
    public enum CCServerSectionType : uint
    {
        None = 0,

        Workplace = 1 << 0,

        License = 1 << 1,

        MasterData = 1 << 2,

        ClientData = 1 << 3,

        Fax = 1 << 4,

        Sms = 1 << 5,

        Voicemail = 1 << 6,

        Ums = 1 << 7,

        ContactList = 1 << 8,

        CommonServer = 1 << 9,

        ClientTemplate = 1 << 10,

        TelephonyTemplate = 1 << 11,

        IMTemplate = 1 << 12,

        Federation = 1 << 13,

        CollaborationTemplate = 1 << 14,

        /// <summary>
        /// All sets bits 0 to 14, which is 0x7FFF, while AllWithCheckClientLicense sets all 32
        /// bits, so the two differ.
        /// </summary>
        All = Workplace | License | MasterData | ClientData | Fax | Sms | Voicemail | Ums | ContactList | CommonServer | ClientTemplate |TelephonyTemplate| IMTemplate
                | Federation | CollaborationTemplate,

        // for Mobile client for check mobile license
        AllWithCheckClientLicense = 0xffffffff,
    }
}
