/*
 * Wraps a StunTurnType value and maps it both ways to a fixed display name. FromDisplayName and
 * GetNameOfProvider use the same five strings, so the name of a defined type converts back to that
 * type.
 */
namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class StunTurnProviderType
    {
        /// <summary>
        /// The match is exact and case-sensitive: "TURN Server" gives Turn, but "turn server" or
        /// any unknown text returns null instead of throwing.
        /// </summary>
        public static StunTurnProviderType FromDisplayName(string a_displayName)
        {
            switch (a_displayName)
            {
                case "STUN Server":
                    return new StunTurnProviderType(StunTurnType.Stun);
                case "TURN Server":
                    return new StunTurnProviderType(StunTurnType.Turn);
                case "Xirsys.com":
                    return new StunTurnProviderType(StunTurnType.Xirsys);
                case "Bit6.com":
                    return new StunTurnProviderType(StunTurnType.Bit6);
                case "Twillo.com":
                    return new StunTurnProviderType(StunTurnType.Twillo);
                default:
                    return null;
            }
        }

        /// <summary>
        /// An instance created without a type defaults to Stun.
        /// </summary>
        public StunTurnProviderType() : this(StunTurnType.Stun)
        {
        }

        public StunTurnProviderType(StunTurnType a_type)
        {
            StunTurnType = a_type;
        }

        [DataMember]
        public StunTurnType StunTurnType { get; set; }

        public bool IsStun => StunTurnType == StunTurnType.Stun;

        /// <summary>
        /// DisplayName is left out of serialization and is rebuilt from StunTurnType each time it
        /// is read.
        /// </summary>
        [IgnoreDataMember]
        public string DisplayName => GetNameOfProvider(StunTurnType);

        public static string GetNameOfProvider(StunTurnType a_type)
        {
            switch (a_type)
            {
                case StunTurnType.Stun:
                    return "STUN Server";
                case StunTurnType.Turn:
                    return "TURN Server";
                case StunTurnType.Xirsys:
                    return "Xirsys.com";
                case StunTurnType.Bit6:
                    return "Bit6.com";
                case StunTurnType.Twillo:
                    return "Twillo.com";
                default:
                    // A value outside the five named cases, such as an arbitrary integer cast to
                    // the enum, throws here. DisplayName and ToString throw for the same values.
                    throw new ArgumentOutOfRangeException(nameof(a_type), a_type, null);
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
