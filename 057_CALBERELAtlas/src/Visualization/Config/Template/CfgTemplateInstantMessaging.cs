/*
 * Holds the instant-messaging template settings as a serializable data contract: archiving
 * options, whether attachments are allowed and their maximum size, and a file-table flag fixed at
 * construction. The constructor sets the defaults, and AddChangeListener registers this class's
 * parameter names, plus Name, Description and the base Function parameter, with the change
 * tracking. ToString returns a localized display name.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    /// Only DataMember properties are serialized. Each Param constant below is spelled like the
    /// property it names, and these strings are what the change listener registers.
    /// </summary>
    [DataContract]
    public class CFGTemplateInstantMessaging : CFGTemplateBase
    {
        // Standard parameters of the config object
        public const string ParamArchiveAllowUserToModify = "ArchiveAllowUserToModify";
        public const string ParamArchiveFinishedChats = "ArchiveFinishedChats";
        public const string ParamArchiveGroupChatsOnly = "ArchiveGroupChatsOnly";
        public const string ParamAttachmentsAllow = "AttachmentsAllow";
        public const string ParamAttachmentsMaxSize = "AttachmentsMaxSize";

        /// <summary>
        /// Ctor
        /// </summary>
        public CFGTemplateInstantMessaging(bool isFileTableEnabled)
        {
            ArchiveAllowUserToModify = true;
            ArchiveFinishedChats = true;
            ArchiveGroupChatsOnly = true;
            AttachmentsAllow = true;
            // The maximum attachment size starts at 10, and no bound is checked when it is set
            // later.
            AttachmentsMaxSize = 10;
            // This flag comes only from the caller because its setter is private, and with no
            // Param constant it is not among the names the listener registers.
            IsFileTableEnabled = isFileTableEnabled;
        }

        #region Standard parameters of the config object

        [DataMember]
        public bool ArchiveAllowUserToModify
        {
            get;
            set;
        }
        [DataMember]
        public bool ArchiveFinishedChats
        {
            get;
            set;
        }
        [DataMember]
        public bool ArchiveGroupChatsOnly
        {
            get;
            set;
        }
        [DataMember]
        public bool AttachmentsAllow
        {
            get;
            set;
        }
        [DataMember]
        public int AttachmentsMaxSize
        {
            get;
            set;
        }
        [DataMember]
        public bool IsFileTableEnabled
        {
            get; private set;
        }

        #endregion

        // Refresh the list of changed parameters of this object and all its referencing other objects every time they get changed
        public void AddChangeListener()
        {
            // Standard parameters of the config object
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGTemplateInstantMessaging",
                new string[] {
                                 ParamArchiveAllowUserToModify,
                                 ParamArchiveFinishedChats,
                                 ParamArchiveGroupChatsOnly,
                                 ParamAttachmentsAllow,
                                 ParamAttachmentsMaxSize,
                                 ParamDescription,
                                 ParamName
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
        /// Returns the localized template name from resources rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return ResX.Ids_Settings_TemplateInstantMessaging;
        }

    }
}
