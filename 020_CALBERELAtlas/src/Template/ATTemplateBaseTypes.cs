using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Template
{

    /// <summary>
    /// Functiontype of a Template
    /// </summary>
    [DataContract]
    [Flags()]
    public enum ATTemplateFunctionTypes
    {
        /// <summary>
        /// BranchInactive is 0, so it is the absence of every flag and cannot be tested with
        /// HasFlag.
        /// </summary>
        [EnumMember()]      
        BranchInactive              = 0,
        [EnumMember()]
        BranchActive                = 1,
        [EnumMember()]
        ConfigGroupDefaultInactive  = 1 << 1,
        [EnumMember()]
        ConfigGroupInactive         = 1 << 2,
        [EnumMember()]
        ConfigGroupIndividual       = 1 << 3,
        [EnumMember()]
        ConfigGroupInherit          = 1 << 4
    }

    /// <summary>
    /// Integrationtyp of a Template
    /// </summary>
    [DataContract]
    [Flags()]
    public enum ATTemplateIntegrationTypes
    {
        /// <summary>
        /// Flags; Commander | Groupware (3) means both integrations.
        /// </summary>
        [EnumMember()]
        None                        = 0,
        [EnumMember()]
        Commander                   = 1,
        [EnumMember()]
        Groupware                   = 2,
        /// <summary>
        /// The light Commander integration (named by other client versions; the next flag).
        /// </summary>
        [EnumMember()]
        CommanderLight              = 4
    }
}
