/*
 * Declares the journal sync contract for a virtual line and PBX line pair: query the sync
 * capabilities, register or remove automatic sync from a last journal entry time, start a one-off
 * sync that returns an ATGuid, push call data, and receive call-record lists through
 * OnJournalSync.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;

namespace CALBEREL.Atlas.Telephony
{
    public delegate void ATTJournalSyncEventHandler( CALBEREL.Atlas.ATGuid a_requestID, CALBEREL.Atlas.ATGuid a_guidVirtualLine, CALBEREL.Atlas.ATGuid a_guidPBXLine, List<ATTCallSerial> a_data);

    /// <summary>
    /// The values are bit flags, so 0x03 means both sync modes are offered.
    /// </summary>
    [Flags]
    public enum ATTJournalSyncSyncCaps
    {
        Empty = 0x00,
        AutoSync = 0x01,
        ManualSync = 0x02
    }

    public interface IATTJournalSyncService
    {
        event ATTJournalSyncEventHandler OnJournalSync;

        ATTJournalSyncSyncCaps GetSyncCaps(ATGuid a_guidVirtualLine, ATGuid a_guidPBXLine);
        void SetAutoSync(ATGuid a_guidVirtualLine, ATGuid a_guidPBXLine, DateTime a_lastJournalEntryTime);
        void RemoveAutoSync(ATGuid a_guidVirtualLine, ATGuid a_guidPBXLine);

        ATGuid StartOnce(ATGuid a_guidVirtualLine, ATGuid a_guidPBXLine, DateTime a_lastJournalEntryTime);

        bool FireSyncData(ATGuid a_guidPBXLine, List<ATTCallSerial> a_data);
    }

}
