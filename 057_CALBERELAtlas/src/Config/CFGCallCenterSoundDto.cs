/*
 * Plain holder pairing a sound id and its description with its sound language.
 */
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Config
{
    public class CFGCallCenterSoundDto
    {
        public string SoundId { get; set; }
        public string Description { get; set; }
        public ATCallCenterSoundLanguage SoundLanguage { get; set; }
    }
}
