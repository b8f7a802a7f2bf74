/*
 * Holds the client template settings as a serializable data contract: flags for address books, the
 * commander, the dashboard, navigation and settings-page visibility, four configurable hotkeys,
 * and a DataSet of extended settings. The constructor gives every property a default. It routes
 * ExtendedSettings through its setter, so a default DataSet is created and its info entries are
 * updated before the object is used. Each hotkey is stored as a Key plus a ModifierKeys value, and
 * the per-modifier bool properties read and write single bits of that value without being
 * serialized themselves. AddChangeListener registers this class's parameter names, plus the
 * Function parameter declared outside it, with the change tracking, and ToString yields a
 * localized display name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Windows.Input;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    /// DataContract makes serialization opt-in, so only members marked DataMember travel. The
    /// per-modifier bool helpers are therefore carried only inside the ModifierKeys values they
    /// wrap, and ExtendedSettings and ExtendedSettingsModified carry the extended-settings data
    /// next to the standard parameters.
    /// </summary>
    [DataContract]
    public class CFGTemplateClient : CFGTemplateBase, IATVisualParamObjectExtendedSettings
    {
        // Standard parameters of the config object
        public const string ParamAddressbooksConnectToNotesDefaultContactsFolder = "AddressbooksConnectToNotesDefaultContactsFolder";
        /// <summary>
        /// Each constant's value is spelled exactly like the property it stands for, and these
        /// strings are what AddChangeListener registers. Renaming a property without changing its
        /// constant leaves the registered name pointing at nothing in this class.
        /// </summary>
        public const string ParamAddressbooksConnectToOutlookDefaultContactsFolder = "AddressbooksConnectToOutlookDefaultContactsFolder";
        public const string ParamAddressbooksPrioritizeLocalAddressbooksHigherThanVDir = "AddressbooksPrioritizeLocalAddressbooksHigherThanVDir";
        public const string ParamCommanderAutoStart = "CommanderAutoStart";
        public const string ParamCommanderAutoStartAndQuitWithGroupwareClient = "CommanderAutoStartAndQuitWithGroupwareClient";
        public const string ParamCommanderBringToFrontOnPhoneCall = "CommanderBringToFrontOnPhoneCall";
        public const string ParamCommanderAvailable = "CommanderAvailable";
        public const string ParamCommanderChatBehaviour = "CommanderChatBehaviour";
        public const string ParamCommanderChatDoNotDisturb = "CommanderChatDoNotDisturb";
        public const string ParamCommanderReplaceOSPhoneDialer = "CommanderReplaceOSPhoneDialer";
        public const string ParamCommanderShowToastOnPhoneCall = "CommanderShowToastOnPhoneCall";
        public const string ParamConversationsPopOut = "ConversationsPopOut";
        public const string ParamDashboardAutoActivateInConversations = "DashboardAutoActivateInConversations";
        public const string ParamDashboardAutoActivateInContactCard = "DashboardAutoActivateInContactCard";
        public const string ParamDashboardShowBeforePickup = "DashboardShowBeforePickup";
        public const string ParamDashboardAvailable = "DashboardAvailable";
        public const string ParamDashboardUrl = "DashboardUrl";
        /// <summary>
        /// The hotkey names come in groups of five per action: Active, Key, and one name per
        /// modifier. The modifier names match the bool helper properties, not the stored
        /// ModifierKeys value.
        /// </summary>
        public const string ParamHotkeyBringToFrontActive = "HotkeyBringToFrontActive";
        public const string ParamHotkeyBringToFrontKey = "HotkeyBringToFrontKey";
        public const string ParamHotkeyBringToFrontModifierAlt = "HotkeyBringToFrontModifierAlt";
        public const string ParamHotkeyBringToFrontModifierControl = "HotkeyBringToFrontModifierControl";
        public const string ParamHotkeyBringToFrontModifierShift = "HotkeyBringToFrontModifierShift";
        public const string ParamHotkeyDialSearchActive = "HotkeyDialSearchActive";
        public const string ParamHotkeyDialSearchKey = "HotkeyDialSearchKey";
        public const string ParamHotkeyDialSearchModifierAlt = "HotkeyDialSearchModifierAlt";
        public const string ParamHotkeyDialSearchModifierControl = "HotkeyDialSearchModifierControl";
        public const string ParamHotkeyDialSearchModifierShift = "HotkeyDialSearchModifierShift";
        public const string ParamHotkeyHangupActive = "HotkeyHangupActive";
        public const string ParamHotkeyHangupKey = "HotkeyHangupKey";
        public const string ParamHotkeyHangupModifierAlt = "HotkeyHangupModifierAlt";
        public const string ParamHotkeyHangupModifierControl = "HotkeyHangupModifierControl";
        public const string ParamHotkeyHangupModifierShift = "HotkeyHangupModifierShift";
        public const string ParamHotkeyPickupActive = "HotkeyPickupActive";
        public const string ParamHotkeyPickupKey = "HotkeyPickupKey";
        public const string ParamHotkeyPickupModifierAlt = "HotkeyPickupModifierAlt";
        public const string ParamHotkeyPickupModifierControl = "HotkeyPickupModifierControl";
        public const string ParamHotkeyPickupModifierShift = "HotkeyPickupModifierShift";
        public const string ParamMiscOfficePresenceIntegrationActive = "MiscOfficePresenceIntegrationActive";
        public const string ParamMobileAvailable = "MobileAvailable";
        public const string ParamNavigationBarCollapsed = "NavigationBarCollapsed";
        public const string ParamSettingPageAddressbooksVisible = "SettingPageAddressbooksVisible";
        public const string ParamSettingPageFaxVisible = "SettingPageFaxVisible";
        public const string ParamSettingPageGeneralVisible = "SettingPageGeneralVisible";
        public const string ParamSettingPageHotkeyVisible = "SettingPageHotkeyVisible";
        public const string ParamSettingPageInstantMessagingVisible = "SettingPageInstantMessagingVisible";
        public const string ParamSettingPageLoggingVisible = "SettingPageLoggingVisible";
        public const string ParamSettingPagePresenceVisible = "SettingPagePresenceVisible";
        public const string ParamSettingPageSmsVisible = "SettingPageSmsVisible";
        public const string ParamSettingPageTelephonyVisible = "SettingPageTelephonyVisible";
        public const string ParamSettingPageVoicemailVisible = "SettingPageVoicemailVisible";
        public const string ParamTeamviewPanelActive = "TeamviewPanelActive";

        /// <summary>
        /// Backing field for ExtendedSettings; in this class it is written only through that
        /// property's setter, which replaces null with a factory-built default.
        /// </summary>
        private DataSet extendedSettings = null;

        /// <summary>
        /// Ctor
        /// </summary>
        public CFGTemplateClient(List<DictionaryEntry> availableChatBehaviours, Dictionary<Key, string> availableHotkeys)
        {
            // Every standard parameter is assigned through its property, so any setter logic runs
            // during construction exactly as it would for later edits.
            AddressbooksConnectToNotesDefaultContactsFolder = true;
            AddressbooksConnectToOutlookDefaultContactsFolder = true;
            AddressbooksPrioritizeLocalAddressbooksHigherThanVDir = true;
            // Both choice collections are stored as the caller's own instances. Their private
            // setters mean only this constructor or deserialization can replace them, though their
            // contents stay editable through the returned references.
            AvailableChatBehaviours = availableChatBehaviours;
            AvailableHotkeys = availableHotkeys;
            CommanderAutoStart = false;
            CommanderAutoStartAndQuitWithGroupwareClient = false;
            CommanderAvailable = true;
            CommanderBringToFrontOnPhoneCall = true;
            // The chat behaviour is kept as a plain int, and nothing here checks it against the
            // entries of AvailableChatBehaviours.
            CommanderChatBehaviour = 1;
            CommanderChatDoNotDisturb = true;
            CommanderReplaceOSPhoneDialer = true;
            CommanderShowToastOnPhoneCall = true;
            ConversationsPopOut = false;
            DashboardAutoActivateInContactCard = false;
            DashboardAutoActivateInConversations = false;
            DashboardAvailable = true;
            DashboardShowBeforePickup = true;
            // DashboardUrl starts as an empty string, while DashboardUrlDefault is never assigned
            // here and keeps its default of null.
            DashboardUrl = string.Empty;
            // Assigning null runs the ExtendedSettings setter, which builds a default DataSet and
            // updates its info entries. An object made by this constructor therefore starts with
            // whatever DataSet the factory returns rather than with the raw null.
            ExtendedSettings = null;
            HotkeyBringToFrontActive = true;
            // Hotkey defaults: bring-to-front is F11 with no modifier and is active. Dial search,
            // hangup and pickup all share Alt+F12, but only dial search starts active.
            HotkeyBringToFrontKey = Key.F11;
            HotkeyBringToFrontModifiers = ModifierKeys.None;
            HotkeyDialSearchActive = true;
            HotkeyDialSearchKey = Key.F12;
            // Setting the combined value sets all three helpers at once: with Alt,
            // HotkeyDialSearchModifierAlt reads true and the Control and Shift helpers read false.
            HotkeyDialSearchModifiers = ModifierKeys.Alt;
            HotkeyHangupActive = false;
            HotkeyHangupKey = Key.F12;
            HotkeyHangupModifiers = ModifierKeys.Alt;
            HotkeyPickupActive = false;
            HotkeyPickupKey = Key.F12;
            HotkeyPickupModifiers = ModifierKeys.Alt;
            MiscOfficePresenceIntegrationActive = true;
            MobileAvailable = true;
            NavigationBarCollapsed = false;
            // The chained assignment evaluates right to left, and each assignment's value is true,
            // so all ten settings-page flags end up true.
            SettingPageAddressbooksVisible = SettingPageFaxVisible = SettingPageGeneralVisible = SettingPageHotkeyVisible = SettingPageInstantMessagingVisible = SettingPageLoggingVisible = SettingPagePresenceVisible = SettingPageSmsVisible = SettingPageTelephonyVisible = SettingPageVoicemailVisible = true;
            TeamviewPanelActive = true;
        }

        #region Standard parameters of the config object

        /// <summary>
        /// These auto-properties have public setters that store the value unchecked; any change
        /// tracking depends on the listener names registered below, not on code in these setters.
        /// </summary>
        [DataMember]
        public bool AddressbooksConnectToNotesDefaultContactsFolder
        {
            get;
            set;
        }
        [DataMember]
        public bool AddressbooksConnectToOutlookDefaultContactsFolder
        {
            get;
            set;
        }
        /// <summary>
        /// This flag has a constant and is registered with the change listener like the other plain
        /// bool settings.
        /// </summary>
        [DataMember]
        public bool AddressbooksPrioritizeLocalAddressbooksHigherThanVDir
        {
            get;
            set;
        }
        /// <summary>
        /// The list of selectable chat behaviours is fixed after construction because its setter is
        /// private.
        /// </summary>
        [DataMember]
        public List<DictionaryEntry> AvailableChatBehaviours
        {
            get; private set;
        }
        /// <summary>
        /// Both commander auto-start variants default to false, while the remaining commander flags
        /// default to true.
        /// </summary>
        [DataMember]
        public bool CommanderAutoStart
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderAutoStartAndQuitWithGroupwareClient
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderAvailable
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderBringToFrontOnPhoneCall
        {
            get;
            set;
        }
        /// <summary>
        /// An int rather than an enum; no range is enforced when it is set.
        /// </summary>
        [DataMember]
        public int CommanderChatBehaviour
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderChatDoNotDisturb
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderReplaceOSPhoneDialer
        {
            get;
            set;
        }
        [DataMember]
        public bool CommanderShowToastOnPhoneCall
        {
            get;
            set;
        }
        /// <summary>
        /// Conversation pop-out and both dashboard auto-activate options start false; the dashboard
        /// itself starts available and shown before pickup.
        /// </summary>
        [DataMember]
        public bool ConversationsPopOut
        {
            get;
            set;
        }
        [DataMember]
        public bool DashboardAutoActivateInContactCard
        {
            get;
            set;
        }
        [DataMember]
        public bool DashboardAutoActivateInConversations
        {
            get;
            set;
        }
        [DataMember]
        public bool DashboardAvailable
        {
            get;
            set;
        }
        [DataMember]
        public bool DashboardShowBeforePickup
        {
            get;
            set;
        }
        [DataMember]
        public string DashboardUrl
        {
            get;
            set;
        }
        /// <summary>
        /// Serialized, but it has no Param constant and is not among the names AddChangeListener
        /// registers.
        /// </summary>
        [DataMember]
        public string DashboardUrlDefault
        {
            get;
            set;
        }
        /// <summary>
        /// Maps each selectable Key to a string. Like AvailableChatBehaviours, it is set only at
        /// construction because its setter is private.
        /// </summary>
        [DataMember]
        public Dictionary<Key, string> AvailableHotkeys
        {
            get; private set;
        }
        [DataMember]
        public bool HotkeyBringToFrontActive
        {
            get;
            set;
        }
        [DataMember]
        public Key HotkeyBringToFrontKey
        {
            get;
            set;
        }
        /// <summary>
        /// Bit-flag value holding all modifiers of the bring-to-front hotkey. Only this value, not
        /// the three bool helpers below, is serialized.
        /// </summary>
        [DataMember]
        public ModifierKeys HotkeyBringToFrontModifiers
        {
            get;
            set;
        }
        /// <summary>
        /// Reads or toggles only the Alt bit of HotkeyBringToFrontModifiers. Setting true ORs the
        /// bit in and setting false ANDs with its complement, so with Alt|Control, setting false
        /// leaves Control.
        /// </summary>
        public bool HotkeyBringToFrontModifierAlt
        {
            get
            {
                // Masking away the other bits before comparing means Alt combined with Control or
                // Shift still reads as true.
                return (HotkeyBringToFrontModifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            }
            set
            {
                if (value)
                {
                    HotkeyBringToFrontModifiers |= ModifierKeys.Alt;
                }
                else
                {
                    HotkeyBringToFrontModifiers &= ~ModifierKeys.Alt;
                }
            }
        }
        /// <summary>
        /// Same bitwise pattern for Control. Setting true twice leaves the value unchanged because
        /// OR is idempotent.
        /// </summary>
        public bool HotkeyBringToFrontModifierControl
        {
            get
            {
                return (HotkeyBringToFrontModifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
            set
            {
                if (value)
                {
                    HotkeyBringToFrontModifiers |= ModifierKeys.Control;
                }
                else
                {
                    HotkeyBringToFrontModifiers &= ~ModifierKeys.Control;
                }
            }
        }
        /// <summary>
        /// Same pattern for Shift. The three helpers compose: starting from None, setting Control
        /// and then Shift gives Control|Shift.
        /// </summary>
        public bool HotkeyBringToFrontModifierShift
        {
            get
            {
                return (HotkeyBringToFrontModifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
            set
            {
                if (value)
                {
                    HotkeyBringToFrontModifiers |= ModifierKeys.Shift;
                }
                else
                {
                    HotkeyBringToFrontModifiers &= ~ModifierKeys.Shift;
                }
            }
        }
        /// <summary>
        /// Dial search is the only one of the three Alt+F12 actions that starts active.
        /// </summary>
        [DataMember]
        public bool HotkeyDialSearchActive
        {
            get;
            set;
        }
        [DataMember]
        public Key HotkeyDialSearchKey
        {
            get;
            set;
        }
        /// <summary>
        /// Starts as Alt from the constructor, so HotkeyDialSearchModifierAlt reads true until it
        /// is cleared.
        /// </summary>
        [DataMember]
        public ModifierKeys HotkeyDialSearchModifiers
        {
            get;
            set;
        }
        /// <summary>
        /// Toggles only the Alt bit of the dial-search modifiers; clearing a bit that is not set
        /// leaves the value unchanged.
        /// </summary>
        public bool HotkeyDialSearchModifierAlt
        {
            get
            {
                return (HotkeyDialSearchModifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            }
            set
            {
                if (value)
                {
                    HotkeyDialSearchModifiers |= ModifierKeys.Alt;
                }
                else
                {
                    HotkeyDialSearchModifiers &= ~ModifierKeys.Alt;
                }
            }
        }
        public bool HotkeyDialSearchModifierControl
        {
            get
            {
                return (HotkeyDialSearchModifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
            set
            {
                if (value)
                {
                    HotkeyDialSearchModifiers |= ModifierKeys.Control;
                }
                else
                {
                    HotkeyDialSearchModifiers &= ~ModifierKeys.Control;
                }
            }
        }
        /// <summary>
        /// Shift helper for dial search. Together with the Alt and Control helpers it gives a UI
        /// one checkbox per modifier over the single stored value.
        /// </summary>
        public bool HotkeyDialSearchModifierShift
        {
            get
            {
                return (HotkeyDialSearchModifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
            set
            {
                if (value)
                {
                    HotkeyDialSearchModifiers |= ModifierKeys.Shift;
                }
                else
                {
                    HotkeyDialSearchModifiers &= ~ModifierKeys.Shift;
                }
            }
        }
        /// <summary>
        /// Hangup starts inactive even though its key and modifiers are preset.
        /// </summary>
        [DataMember]
        public bool HotkeyHangupActive
        {
            get;
            set;
        }
        [DataMember]
        public Key HotkeyHangupKey
        {
            get;
            set;
        }
        /// <summary>
        /// Each action keeps its own ModifierKeys value, so the hangup helpers below never affect
        /// dial search or pickup, even though all three start as Alt.
        /// </summary>
        [DataMember]
        public ModifierKeys HotkeyHangupModifiers
        {
            get;
            set;
        }
        /// <summary>
        /// Toggles only the Alt bit of the hangup modifiers, using the same OR and AND-NOT pattern.
        /// </summary>
        public bool HotkeyHangupModifierAlt
        {
            get
            {
                return (HotkeyHangupModifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            }
            set
            {
                if (value)
                {
                    HotkeyHangupModifiers |= ModifierKeys.Alt;
                }
                else
                {
                    HotkeyHangupModifiers &= ~ModifierKeys.Alt;
                }
            }
        }
        public bool HotkeyHangupModifierControl
        {
            get
            {
                return (HotkeyHangupModifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
            set
            {
                if (value)
                {
                    HotkeyHangupModifiers |= ModifierKeys.Control;
                }
                else
                {
                    HotkeyHangupModifiers &= ~ModifierKeys.Control;
                }
            }
        }
        public bool HotkeyHangupModifierShift
        {
            get
            {
                return (HotkeyHangupModifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
            set
            {
                if (value)
                {
                    HotkeyHangupModifiers |= ModifierKeys.Shift;
                }
                else
                {
                    HotkeyHangupModifiers &= ~ModifierKeys.Shift;
                }
            }
        }
        /// <summary>
        /// Pickup starts inactive like hangup, with the same Alt+F12 preset.
        /// </summary>
        [DataMember]
        public bool HotkeyPickupActive
        {
            get;
            set;
        }
        [DataMember]
        public Key HotkeyPickupKey
        {
            get;
            set;
        }
        [DataMember]
        public ModifierKeys HotkeyPickupModifiers
        {
            get;
            set;
        }
        /// <summary>
        /// Alt helper for pickup. For example, from Alt|Shift, setting false yields Shift and
        /// setting true again restores Alt|Shift.
        /// </summary>
        public bool HotkeyPickupModifierAlt
        {
            get
            {
                return (HotkeyPickupModifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            }
            set
            {
                if (value)
                {
                    HotkeyPickupModifiers |= ModifierKeys.Alt;
                }
                else
                {
                    HotkeyPickupModifiers &= ~ModifierKeys.Alt;
                }
            }
        }
        public bool HotkeyPickupModifierControl
        {
            get
            {
                return (HotkeyPickupModifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
            set
            {
                if (value)
                {
                    HotkeyPickupModifiers |= ModifierKeys.Control;
                }
                else
                {
                    HotkeyPickupModifiers &= ~ModifierKeys.Control;
                }
            }
        }
        public bool HotkeyPickupModifierShift
        {
            get
            {
                return (HotkeyPickupModifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
            set
            {
                if (value)
                {
                    HotkeyPickupModifiers |= ModifierKeys.Shift;
                }
                else
                {
                    HotkeyPickupModifiers &= ~ModifierKeys.Shift;
                }
            }
        }
        /// <summary>
        /// The presence-integration and mobile flags both default to true.
        /// </summary>
        [DataMember]
        public bool MiscOfficePresenceIntegrationActive
        {
            get;
            set;
        }
        [DataMember]
        public bool MobileAvailable
        {
            get;
            set;
        }
        /// <summary>
        /// The only layout flag here; it defaults to false, so the navigation bar starts expanded.
        /// </summary>
        [DataMember]
        public bool NavigationBarCollapsed
        {
            get;
            set;
        }
        /// <summary>
        /// Visibility flags for the ten settings pages, all set true by the single chained
        /// assignment in the constructor.
        /// </summary>
        [DataMember]
        public bool SettingPageAddressbooksVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageFaxVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageGeneralVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageHotkeyVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageInstantMessagingVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageLoggingVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPagePresenceVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageSmsVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageTelephonyVisible
        {
            get;
            set;
        }
        [DataMember]
        public bool SettingPageVoicemailVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Last flag of the region; it defaults to true.
        /// </summary>
        [DataMember]
        public bool TeamviewPanelActive
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Changes to the DataSet are reported by the extended-settings formatter.
        /// </summary>
        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
        [DataMember]
        public DataSet ExtendedSettings
        {
            // Returns the stored instance itself, so edits to its tables change this object's
            // extended settings directly.
            get
            {
                return extendedSettings;
            }
            set
            {
                // Null is swapped for a factory-built default. A non-null value is kept as the
                // same instance, not copied.
                if (null == value)
                {
                    extendedSettings = ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null);
                }
                else
                {
                    extendedSettings = value;
                }

                // Runs after either branch, so a supplied DataSet and a default one both get their
                // info updated for the single entry listed here: a fixed key, its localized
                // description from resources, and a third string value. This repeats on every
                // assignment.
                ATExtendedSettingsFactory.UpdateExtendedSettingsInfo(extendedSettings, new Tuple<string, string, string>[] 
                { 
                    new Tuple<string, string, string>("DATEV.Enable", ResX.Ids_CFGTemplateClient_ExtendedSettingDATEVEnableDescription, "1")
                });
            }
        }

        /// <summary>
        /// Serialized, but not named in the listener list. That list covers every standard
        /// parameter except the two choice collections, DashboardUrlDefault and the raw
        /// ModifierKeys values, plus Name, Description, the literal ExtendedSettings and the base
        /// Function parameter.
        /// </summary>
        [DataMember]
        public bool ExtendedSettingsModified { get; set; }

        // Refresh the list of changed parameters of this object and all its referencing other objects every time they get changed
        public void AddChangeListener()
        {
            // Standard parameters of the config object
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGTemplateClient",
                new string[] {
                                 ParamAddressbooksConnectToNotesDefaultContactsFolder,
                                 ParamAddressbooksConnectToOutlookDefaultContactsFolder,
                                 ParamAddressbooksPrioritizeLocalAddressbooksHigherThanVDir,
                                 ParamCommanderAutoStart,
                                 ParamCommanderAutoStartAndQuitWithGroupwareClient,
                                 ParamCommanderAvailable,
                                 ParamCommanderBringToFrontOnPhoneCall,
                                 ParamCommanderChatBehaviour,
                                 ParamCommanderChatDoNotDisturb,
                                 ParamCommanderReplaceOSPhoneDialer,
                                 ParamCommanderShowToastOnPhoneCall,
                                 ParamConversationsPopOut,
                                 ParamDashboardAutoActivateInContactCard,
                                 ParamDashboardAutoActivateInConversations,
                                 ParamDashboardAvailable,
                                 ParamDashboardShowBeforePickup,
                                 ParamDashboardUrl,
                                 ParamDescription,
                                 ParamHotkeyBringToFrontActive,
                                 ParamHotkeyBringToFrontKey,
                                 ParamHotkeyBringToFrontModifierAlt,
                                 ParamHotkeyBringToFrontModifierControl,
                                 ParamHotkeyBringToFrontModifierShift,
                                 ParamHotkeyDialSearchActive,
                                 ParamHotkeyDialSearchKey,
                                 ParamHotkeyDialSearchModifierAlt,
                                 ParamHotkeyDialSearchModifierControl,
                                 ParamHotkeyDialSearchModifierShift,
                                 ParamHotkeyHangupActive,
                                 ParamHotkeyHangupKey,
                                 ParamHotkeyHangupModifierAlt,
                                 ParamHotkeyHangupModifierControl,
                                 ParamHotkeyHangupModifierShift,
                                 ParamHotkeyPickupActive,
                                 ParamHotkeyPickupKey,
                                 ParamHotkeyPickupModifierAlt,
                                 ParamHotkeyPickupModifierControl,
                                 ParamHotkeyPickupModifierShift,
                                 ParamMiscOfficePresenceIntegrationActive,
                                 ParamMobileAvailable,
                                 ParamName,
                                 ParamNavigationBarCollapsed,
                                 ParamSettingPageAddressbooksVisible,
                                 ParamSettingPageFaxVisible,
                                 ParamSettingPageGeneralVisible,
                                 ParamSettingPageHotkeyVisible,
                                 ParamSettingPageInstantMessagingVisible,
                                 ParamSettingPageLoggingVisible,
                                 ParamSettingPagePresenceVisible,
                                 ParamSettingPageSmsVisible,
                                 ParamSettingPageTelephonyVisible,
                                 ParamSettingPageVoicemailVisible,
                                 ParamTeamviewPanelActive, "ExtendedSettings"
                }
            ));

            // Referenced by the other parameters
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGTemplateBase",
                new string[] {
                                 ParamFunction
                }
            ));
        }

        /// <summary>
        /// Returns a localized resource string instead of the type name, so any display that relies
        /// on ToString shows that text.
        /// </summary>
        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateClient;
        }

    }
}
