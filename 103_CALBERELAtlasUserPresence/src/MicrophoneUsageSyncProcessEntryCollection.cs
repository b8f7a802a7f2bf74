using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Serializable is needed for the binary round trip in ToString and Parse.
    /// </summary>
    [Serializable]
    public class MicrophoneUsageSyncProcessEntryCollection: ICloneable
    {
        public List<MicrophoneUsageSyncProcessEntry> List 
        { 
            get { return this._list; }
            private set { this._list = value; }
        }
        private List<MicrophoneUsageSyncProcessEntry> _list = new List<MicrophoneUsageSyncProcessEntry>();

        public MicrophoneUsageSyncProcessEntryCollection()
        {
        }


        /// <summary>
        /// Creates a whitelist involving only those processes that are likely to be able to handle a microphone
        /// </summary>
        /// <returns>The default MicrophoneUsageSyncProcessEntryCollection, serving to enable microphone detection on clients</returns>
        public static MicrophoneUsageSyncProcessEntryCollection DefaultWhitelist()
        {
            // A new list is built on every call, so callers can change the result without
            // affecting later defaults. Every entry starts active.
            MicrophoneUsageSyncProcessEntryCollection retVal = new MicrophoneUsageSyncProcessEntryCollection()
            {
                _list = new List<MicrophoneUsageSyncProcessEntry>() 
                { 
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "chrome", DisplayAlias = "Google Chrome" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "firefox", DisplayAlias = "Mozilla Firefox" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "g2mcomm", DisplayAlias = "GoTo Meeting" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "iexplore", DisplayAlias = "Microsoft Internet Explorer" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "msedge", DisplayAlias = "Microsoft Edge" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "TeamViewerMeeting", DisplayAlias = "TeamViewer Meeting" },
                    new MicrophoneUsageSyncProcessEntry(){ Active = true, ProcessName = "Zoom", DisplayAlias = "Zoom" },
                }
            };
            return retVal;
        }

        /// <summary>
        /// parst den Datenbankinhalt in ein Objekt (Programmspezifische Auswertung)
        /// </summary>
        /// <param name="a_s">string aus der Datenbank, als Quelle für das Objekt</param>
        /// <returns>Objekt, aus binärer Serialisation (Programmspezifisch)</returns>
        public static MicrophoneUsageSyncProcessEntryCollection Parse(string a_s)
        {
            // Null or empty input gives an empty collection, never null.
            if (string.IsNullOrEmpty(a_s))
            {
                return new MicrophoneUsageSyncProcessEntryCollection();
            }
            else
            {
                try
                {
                    var retVal = ATSerialisationServices.FromBinaryString(a_s) as MicrophoneUsageSyncProcessEntryCollection;
                    // A string that deserializes to some other type is turned into an exception.
                    // It then takes the same logging and fallback path as corrupt data.
                    if (retVal == null)
                        throw new ArgumentOutOfRangeException("a_s");
                    return retVal;
                }
                catch (Exception e)
                {
                    // Any parse failure is logged and swallowed, and an empty collection is
                    // returned instead of throwing.
                    ATDbFieldListGuid.WriteToRegistry("MicrophoneUsageSyncProcessEntryCollection", e);
                    return new MicrophoneUsageSyncProcessEntryCollection();
                }
            }
        }

        /// <summary>
        /// serialisiert das Objekt in einen String zur Datenbankablage
        /// </summary>
	/// <returns>string mit der binären Serialisierung des Objektes (für die Datenbank)</returns>
        public override string ToString()
        {
            return ATSerialisationServices.ToBinaryString(this);
        }


        public object Clone()
        {
            // Deep copy through a binary string round trip, so the clone shares no entry objects
            // with this instance. If the round trip fails, Parse's fallback makes the clone empty.
            return MicrophoneUsageSyncProcessEntryCollection.Parse(this.ToString());
        }
    }
}
