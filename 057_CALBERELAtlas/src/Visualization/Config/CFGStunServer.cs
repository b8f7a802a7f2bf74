/*
 * Declares the data-contract enums for a STUN/TURN server's reported state and its kind.
 * Description attributes give display text for every kind except Stun, which has none.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config {
  [DataContractAttribute]
  public enum StunTurnState {
    [EnumMember]
    Unknown,
    [EnumMember]
    Disabled,
    [EnumMember]
    Online,
    [EnumMember]
    Offline,
  }

  [DataContractAttribute]
  public enum StunTurnType {
    [EnumMember]
    Stun,
    [EnumMember]
    [Description("TURN Server")]
    Turn,
    [EnumMember]
    [Description("Xirsys.com")]
    Xirsys,
    [EnumMember]
    [Description("Bit6.com")]
    Bit6,
    [EnumMember]
    [Description("Twillo.com")]
    Twillo,
  }
}
