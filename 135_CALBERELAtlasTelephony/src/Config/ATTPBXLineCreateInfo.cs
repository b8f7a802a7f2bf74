namespace CALBEREL.Atlas.Telephony.Config
{
    using System;

    /// <summary>
    /// A number range of a PBX that lines are created for. "*" leaves a bound open.
    /// </summary>
    [Serializable]
    public class ATTPBXLineCreateInfo
    {
        public string FirstNumber { get; set; }
        public string LastNumber { get; set; }

        /// <summary>
        /// Dial parameter of the range; empty means the one of the PBX.
        /// </summary>
        public ATGuid DialParamGuid { get; set; }
    }
}
