/*
 * Holds network settings as a data-contract object: STUN, TURN and combined server lists, the
 * selected STUN and TURN servers, an action type and result, and NAT type test inputs and result.
 * The constructor creates the three lists empty. AddChangeListener registers this object under its
 * class name, then each server in the STUN and TURN lists.
 */
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.StunTurn;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGNetworkSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
    {
        public const string PStunServers = "StunServers";
        public const string PTurnServers = "TurnServers";

        public CFGNetworkSettings()
        {
            StunServers = new List<CFGStunTurnServer>();
            TurnServers = new List<CFGStunTurnServer>();
            AllStunTurnServers = new List<CFGStunTurnServer>();
        }

        [DataMember] public List<CFGStunTurnServer> AllStunTurnServers { get; private set; }
        [DataMember] public List<CFGStunTurnServer> StunServers { get; private set; }
        [DataMember] public List<CFGStunTurnServer> TurnServers { get; private set; }
        [DataMember] public CFGStunTurnServer SelectedStunServer     { get; set; }
        [DataMember] public CFGStunTurnServer SelectedTurnServer     { get; set; }
        [DataMember] public int ActionType { get; set; }
        [DataMember] public string ActionResult { get; set; }
        [DataMember] public ATGuid? NatTypeTestStunServerGuid { get; set; }
        [DataMember] public NatTypeTestResult NatTypeTestResult { get; set; }
        [DataMember] public IPAddress ExternalXccIP { get; set; }
        [DataMember] public string NatTypeTestStunServerUrl { get; set; }
        [DataMember] public int NatTypeTestStunServerPort { get; set; }
        
        public void AddChangeListener()
        {
            // The null-conditional calls skip a null list, which a deserialized object can have
            // because DataContractSerializer does not run the constructor; servers in
            // AllStunTurnServers are not registered.
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGNetworkSettings), new[] {PStunServers, PTurnServers }));

            StunServers?.ForEach(a_serv => a_serv.AddChangeListener());
            TurnServers?.ForEach(a_serv => a_serv.AddChangeListener());
        }

        public override string ToString()
        {
            return ResX.Ids_Settings;
        }
        
        /// <summary>
        /// These two members carry no DataMember, so the data contract does not serialize them.
        /// </summary>
        public DataSet ExtendedSettings { get; set; }
        public bool ExtendedSettingsModified { get; set; }
    }
}
