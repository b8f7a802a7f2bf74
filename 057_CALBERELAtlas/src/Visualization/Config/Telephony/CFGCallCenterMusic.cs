/*
 * Describes one call-center sound as a data-contract object: content as raw bytes or a data URI, a
 * description and file name, an id, and a usage kind that starts as Waiting. ToString picks the
 * most descriptive label available.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGCallCenterMusic : ATVisualParamObject
    {
        /// <summary>
        /// The fields are the serialized members, so stored text is restored without passing
        /// through the trimming setters.
        /// </summary>
        [DataMember] private string description;
        [DataMember] private string fileName;

        public CFGCallCenterMusic()
        {
            Content = null;
            ContentDataUri = null;
            Description = null;
            FileName = null;
            SoundID = System.Guid.Empty;
            SoundUsage = ATCallCenterSoundUsage.Waiting;
        }
        
        [DataMember] public byte[] Content { get; set; }
        [DataMember] public ATDataUri ContentDataUri { get; set; }
        
        public string Description
        {
            get { return this.description; }
            set { this.description = value == null ? string.Empty : value.Trim(); }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember] public Guid SoundID { get; set; }
        [DataMember] public ATCallCenterSoundUsage SoundUsage { get; set; }

        public override string ToString()
        {
            // Preference order is Description with FileName in parentheses, e.g. "Hold
            // (hold.wav)", then Description alone, then FileName, then the SoundID guid;
            // whitespace-only text counts as missing.
            if (!string.IsNullOrWhiteSpace(Description))
            {
                if (!string.IsNullOrWhiteSpace(FileName))
                {
                    return Description + " (" + FileName + ")";
                }
                return Description;
            }
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                return FileName;
            }
            return SoundID.ToString();
        }
    }
}
