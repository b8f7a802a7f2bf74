/*
 * Holds view-side DTMF key settings: a key with destination text and custom-number transfer
 * options, a name-and-id action pair, and integer ids for personal key actions.
 */
using CALBEREL.Atlas.UMS;

namespace CALBEREL.XPhone.ViewModels
{
    public class ExtendedDtmfKey
    {
        public UMSDtmfKey DtmfKey { get; set; }

        public string DestinationText { get; set; }

        public bool TransferToCustomNumber { get; set; }
        public string CustomNumber { get; set; }
        public bool IsCustomNumberEditable { get; set; }
        public int PersonalKeyActionID { get; set; }

        /// <summary>
        /// Sets both reference properties so a new instance starts without a null key or null text.
        /// </summary>
        public ExtendedDtmfKey()
        {
            DtmfKey = new UMSDtmfKey("1", "unknown", false);
            DestinationText = "";
        }
    }

    public class ExtendedDtmfAction
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }

    public class PersonalKeyActionIds
    {
        /// <summary>
        /// Ids run from 1 to 7, so PersonalKeyActionID keeps its default of 0, which matches none
        /// of them, until it is set.
        /// </summary>
        public const int NoAction = 1;
        public const int HangUp = 2;
        public const int Record = 3;
        public const int TransferToCustom = 4;
        public const int TransferToHomeoffice = 5;
        public const int TransferToMobile = 6;
        public const int TransferToPrivate = 7;
    }
}
