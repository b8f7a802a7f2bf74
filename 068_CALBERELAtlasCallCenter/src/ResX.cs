/*
 * Maps call-center display texts to entries of the "CallCenterCltExport" resource set and exposes
 * each key twice. The string form asks ATResourceServices.GetString for the text on every read.
 * The Obj form wraps the same set name and key in a new ATResourceString. The class caches
 * nothing, so every get either repeats the lookup or allocates a fresh object. The keys fall into
 * agent states, agent commands with their TT companions, queue states and two hotline-context
 * commands. StringHelper re-exposes only the no-device entry outside the assembly.
 */
namespace CALBEREL.Atlas.CallCenter {
    
    
    /// <summary>
    /// Being internal, the class is reachable only inside this assembly, so outside code gets a key
    /// only through a public wrapper such as StringHelper. It has no instance members or fields, so
    /// all use goes through its static getters.
    /// </summary>
    internal sealed class ResX {
        
        /// <summary>
        /// Resolves the no-device text at the moment of each read. A language or resource change
        /// therefore shows up on the next get without any reset here.
        /// </summary>
        public static string Ids_AgentNoAnyDeviceException {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_AgentNoAnyDeviceException");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString from the set name and key rather than from resolved text,
        /// so a holder can resolve it later. StringHelper.AgentHasNoAnyDeviceLineResourceString
        /// returns exactly this property.
        /// </summary>
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_AgentNoAnyDeviceExceptionObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_AgentNoAnyDeviceException");
            }
        }
        
        /// <summary>
        /// The agent-state entries (Busy, NotReady, Ready, Working) share one naming rule: the
        /// property name has the Ids_ prefix and the key has the lower-case ids_ prefix, with the
        /// rest spelled the same. A key change must be made in both the string and the Obj property
        /// of a pair, or the two will resolve different entries.
        /// </summary>
        public static string Ids_AgentStateBusy {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_AgentStateBusy");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_AgentStateBusyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_AgentStateBusy");
            }
        }
        
        public static string Ids_AgentStateNotReady {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_AgentStateNotReady");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_AgentStateNotReadyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_AgentStateNotReady");
            }
        }
        
        public static string Ids_AgentStateReady {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_AgentStateReady");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_AgentStateReadyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_AgentStateReady");
            }
        }
        
        public static string Ids_AgentStateWorking {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_AgentStateWorking");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_AgentStateWorkingObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_AgentStateWorking");
            }
        }

        /// <summary>
        /// Command keys differ from their property names in more than the first letter.
        /// Ids_Cmd_AddAgentToQueue reads "ids_cmd_AddAgentToQueue", with both "ids" and "cmd" in
        /// lower case. A new command entry has to copy that key casing exactly, because this class
        /// passes the key through unchanged.
        /// </summary>
        public static string Ids_Cmd_AddAgentToQueue {
            get {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AddAgentToQueue");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AddAgentToQueueObj {
            get {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AddAgentToQueue");
            }
        }
        
        /// <summary>
        /// Each command has a second key formed by appending TT to the command key. AddAgentToQueue
        /// thus yields "ids_cmd_AddAgentToQueue" and "ids_cmd_AddAgentToQueueTT", and with the Obj
        /// variants that makes four properties per command.
        /// </summary>
        public static string Ids_Cmd_AddAgentToQueueTT {
            get {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AddAgentToQueueTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AddAgentToQueueTTObj {
            get {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AddAgentToQueueTT");
            }
        }

        /// <summary>
        /// Busy, Login, Logoff, NotReady, Ready and Working each follow the same four-property
        /// block. Adding a command means adding all four, so callers can choose either key in
        /// either the text or the ATResourceString form.
        /// </summary>
        public static string Ids_Cmd_AgentBusy {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentBusy");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentBusyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentBusy");
            }
        }
        
        public static string Ids_Cmd_AgentBusyTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentBusyTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentBusyTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentBusyTT");
            }
        }
        
        public static string Ids_Cmd_AgentLogin {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentLogin");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentLoginObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentLogin");
            }
        }
        
        public static string Ids_Cmd_AgentLoginTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentLoginTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentLoginTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentLoginTT");
            }
        }
        
        public static string Ids_Cmd_AgentLogoff {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentLogoff");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentLogoffObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentLogoff");
            }
        }
        
        public static string Ids_Cmd_AgentLogoffTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentLogoffTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentLogoffTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentLogoffTT");
            }
        }

        public static string Ids_Cmd_AgentNotReady {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentNotReady");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentNotReadyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentNotReady");
            }
        }
        
        public static string Ids_Cmd_AgentNotReadyTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentNotReadyTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentNotReadyTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentNotReadyTT");
            }
        }
        
        public static string Ids_Cmd_AgentReady {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentReady");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentReadyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentReady");
            }
        }
        
        public static string Ids_Cmd_AgentReadyTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentReadyTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentReadyTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentReadyTT");
            }
        }
        
        public static string Ids_Cmd_AgentWorking {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentWorking");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentWorkingObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentWorking");
            }
        }
        
        public static string Ids_Cmd_AgentWorkingTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AgentWorkingTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AgentWorkingTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AgentWorkingTT");
            }
        }

        /// <summary>
        /// RemoveAgentFromQueue mirrors AddAgentToQueue key for key, including the TT companion and
        /// the lower-case "ids_cmd_" prefix. This keeps the add and remove entries symmetric.
        /// </summary>
        public static string Ids_Cmd_RemoveAgentFromQueue {
            get {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueue");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_RemoveAgentFromQueueObj {
            get {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueue");
            }
        }
        
        public static string Ids_Cmd_RemoveAgentFromQueueTT {
            get {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueueTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_RemoveAgentFromQueueTTObj {
            get {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueueTT");
            }
        }

        /// <summary>
        /// Queue-state keys insert "QueueState_" after the ids_ prefix. Ids_QueueState_Busy
        /// therefore looks up "ids_QueueState_Busy", which is a separate entry from the agent-state
        /// key "ids_AgentStateBusy" even though both end in Busy.
        /// </summary>
        public static string Ids_QueueState_Available {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_QueueState_Available");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_QueueState_AvailableObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_QueueState_Available");
            }
        }
        
        public static string Ids_QueueState_Busy {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_QueueState_Busy");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_QueueState_BusyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_QueueState_Busy");
            }
        }
        
        /// <summary>
        /// NoAgentsAvailable has its own key, separate from Unavailable and Busy, so each of these
        /// queue states can carry different text in the resource set.
        /// </summary>
        public static string Ids_QueueState_NoAgentsAvailable {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_QueueState_NoAgentsAvailable");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_QueueState_NoAgentsAvailableObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_QueueState_NoAgentsAvailable");
            }
        }
        
        /// <summary>
        /// NoNumberConfigured follows the same QueueState_ key pattern. Like every entry here, a
        /// missing key surfaces only when the property is read, since nothing is checked ahead of
        /// time.
        /// </summary>
        public static string Ids_QueueState_NoNumberConfigured {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_QueueState_NoNumberConfigured");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_QueueState_NoNumberConfiguredObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_QueueState_NoNumberConfigured");
            }
        }
        
        public static string Ids_QueueState_Unavailable {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_QueueState_Unavailable");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_QueueState_UnavailableObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_QueueState_Unavailable");
            }
        }

        /// <summary>
        /// The hotline-context commands keep the lower-case "ids_cmd_" prefix and add
        /// "HotlineContext" to the command name. This keeps them apart from the plain
        /// AddAgentToQueue keys. Only the text and Obj forms exist for them, with no TT companion
        /// in this class.
        /// </summary>
        public static string Ids_Cmd_AddAgentToQueueHotlineContext {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_AddAgentToQueueHotlineContext");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_AddAgentToQueueHotlineContextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_AddAgentToQueueHotlineContext");
            }
        }
        
        /// <summary>
        /// RemoveAgentFromQueueHotlineContext pairs with the add entry above in the same way the
        /// plain add and remove commands pair.
        /// </summary>
        public static string Ids_Cmd_RemoveAgentFromQueueHotlineContext {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueueHotlineContext");
            }
        }
        
        /// <summary>
        /// Because each Obj getter calls the constructor anew, two reads never return the same
        /// instance. Callers comparing ATResourceString values should not rely on reference
        /// identity.
        /// </summary>
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_RemoveAgentFromQueueHotlineContextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("CallCenterCltExport", "ids_cmd_RemoveAgentFromQueueHotlineContext");
            }
        }
    }
}
