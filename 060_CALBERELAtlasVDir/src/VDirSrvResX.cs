/*
 * Exposes the VDirSrv module's localized strings as static members, with each resource key
 * appearing twice. One member returns the text resolved through ATResourceServices. Its Obj
 * counterpart returns a new ATResourceString that carries the same module and key. Keys that take
 * arguments use methods, which pass those arguments to Format or to the ATResourceString
 * constructor; the rest are properties. Nothing is cached here, so every access calls the resource
 * services again or constructs a new object.
 */
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir
{
    public sealed class VDirSrvResX
    {
        /// <summary>
        /// Module name passed with every key. Changing it redirects every lookup in this class to
        /// another resource module.
        /// </summary>
        private const string Module = "VDirSrv";

        /// <summary>
        /// Returns text looked up at the time of the call. The Obj variant below returns module and
        /// key in an object instead of the resolved text.
        /// </summary>
        public static string Ids_DescrLogCategory
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_descrLogCategory");
            }
        }
        /// <summary>
        /// Returns a new instance on each read, so two reads give distinct objects even for the
        /// same key.
        /// </summary>
        public static ATResourceString Ids_DescrLogCategoryObj
        {
            get
            {
                return new ATResourceString(Module, "ids_descrLogCategory");
            }
        }
        /// <summary>
        /// The key string, not the property name, drives the lookup. Both members of a pair must
        /// keep the identical key.
        /// </summary>
        public static string Ids_ModuleDescription
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_ModuleDescription");
            }
        }
        public static ATResourceString Ids_ModuleDescriptionObj
        {
            get
            {
                return new ATResourceString(Module, "ids_ModuleDescription");
            }
        }
        public static string Ids_ModuleDisplayName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_ModuleDisplayName");
            }
        }
        public static ATResourceString Ids_ModuleDisplayNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_ModuleDisplayName");
            }
        }
        /// <summary>
        /// Plain lookup with no arguments, like the module entries above it.
        /// </summary>
        public static string Ids_VDEngineCouldNotBeLoaded
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_VDEngineCouldNotBeLoaded");
            }
        }
        public static ATResourceString Ids_VDEngineCouldNotBeLoadedObj
        {
            get
            {
                return new ATResourceString(Module, "ids_VDEngineCouldNotBeLoaded");
            }
        }
        /// <summary>
        /// Passes the three arguments on, in order, with the key to ATResourceServices.Format. They
        /// are typed as object, so any value, including null, reaches Format unchanged.
        /// </summary>
        public static string Ids_VDObjectCouldNotBeAdded(object arg0, object arg1, object arg2)
        {
            return ATResourceServices.Format(Module, "ids_VDObjectCouldNotBeAdded", arg0, arg1, arg2);
        }
        /// <summary>
        /// Carries the same three arguments inside the resource object instead of producing
        /// formatted text now.
        /// </summary>
        public static ATResourceString Ids_VDObjectCouldNotBeAddedObj(object arg0, object arg1, object arg2)
        {
            return new ATResourceString(Module, "ids_VDObjectCouldNotBeAdded", arg0, arg1, arg2);
        }
        /// <summary>
        /// Two-argument form of the same pattern, with the arguments passed in order.
        /// </summary>
        public static string Ids_VDObjectCouldNotBeCreated(object arg0, object arg1)
        {
            return ATResourceServices.Format(Module, "ids_VDObjectCouldNotBeCreated", arg0, arg1);
        }
        public static ATResourceString Ids_VDObjectCouldNotBeCreatedObj(object arg0, object arg1)
        {
            return new ATResourceString(Module, "ids_VDObjectCouldNotBeCreated", arg0, arg1);
        }
        /// <summary>
        /// Single-argument form of the same pattern.
        /// </summary>
        public static string Ids_VDRootCouldNotBeCreated(object arg0)
        {
            return ATResourceServices.Format(Module, "ids_VDRootCouldNotBeCreated", arg0);
        }
        public static ATResourceString Ids_VDRootCouldNotBeCreatedObj(object arg0)
        {
            return new ATResourceString(Module, "ids_VDRootCouldNotBeCreated", arg0);
        }
        /// <summary>
        /// The rights entries come as a name and a description for each of create, delete, modify
        /// and read, for directories, adapters and endpoints. Their keys start with a lowercase
        /// ids_right, while the property names start with Ids_Right.
        /// </summary>
        public static string Ids_RightDirectoryCreate
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryCreate");
            }
        }
        public static ATResourceString Ids_RightDirectoryCreateObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryCreate");
            }
        }
        /// <summary>
        /// Description counterpart of the right above, keyed with the Desc suffix.
        /// </summary>
        public static string Ids_RightDirectoryCreateDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryCreateDesc");
            }
        }
        public static ATResourceString Ids_RightDirectoryCreateDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryCreateDesc");
            }
        }
        public static string Ids_RightDirectoryDelete
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryDelete");
            }
        }
        public static ATResourceString Ids_RightDirectoryDeleteObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryDelete");
            }
        }
        public static string Ids_RightDirectoryDeleteDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryDeleteDesc");
            }
        }
        public static ATResourceString Ids_RightDirectoryDeleteDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryDeleteDesc");
            }
        }
        public static string Ids_RightDirectoryModify
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryModify");
            }
        }
        public static ATResourceString Ids_RightDirectoryModifyObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryModify");
            }
        }
        public static string Ids_RightDirectoryModifyDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryModifyDesc");
            }
        }
        public static ATResourceString Ids_RightDirectoryModifyDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryModifyDesc");
            }
        }
        public static string Ids_RightDirectoryRead
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryRead");
            }
        }
        public static ATResourceString Ids_RightDirectoryReadObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryRead");
            }
        }
        public static string Ids_RightDirectoryReadDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightDirectoryReadDesc");
            }
        }
        public static ATResourceString Ids_RightDirectoryReadDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightDirectoryReadDesc");
            }
        }
        /// <summary>
        /// Adapter rights repeat the directory layout: the same four operations, each with a Desc
        /// key.
        /// </summary>
        public static string Ids_RightAdapterCreate
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterCreate");
            }
        }
        public static ATResourceString Ids_RightAdapterCreateObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterCreate");
            }
        }
        public static string Ids_RightAdapterCreateDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterCreateDesc");
            }
        }
        public static ATResourceString Ids_RightAdapterCreateDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterCreateDesc");
            }
        }
        public static string Ids_RightAdapterDelete
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterDelete");
            }
        }
        public static ATResourceString Ids_RightAdapterDeleteObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterDelete");
            }
        }
        public static string Ids_RightAdapterDeleteDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterDeleteDesc");
            }
        }
        public static ATResourceString Ids_RightAdapterDeleteDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterDeleteDesc");
            }
        }
        public static string Ids_RightAdapterModify
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterModify");
            }
        }
        public static ATResourceString Ids_RightAdapterModifyObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterModify");
            }
        }
        public static string Ids_RightAdapterModifyDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterModifyDesc");
            }
        }
        public static ATResourceString Ids_RightAdapterModifyDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterModifyDesc");
            }
        }
        public static string Ids_RightAdapterRead
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterRead");
            }
        }
        public static ATResourceString Ids_RightAdapterReadObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterRead");
            }
        }
        public static string Ids_RightAdapterReadDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightAdapterReadDesc");
            }
        }
        public static ATResourceString Ids_RightAdapterReadDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightAdapterReadDesc");
            }
        }
        /// <summary>
        /// Endpoint rights, laid out like the directory and adapter groups.
        /// </summary>
        public static string Ids_RightEndpointCreate
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointCreate");
            }
        }
        public static ATResourceString Ids_RightEndpointCreateObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointCreate");
            }
        }
        public static string Ids_RightEndpointCreateDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointCreateDesc");
            }
        }
        public static ATResourceString Ids_RightEndpointCreateDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointCreateDesc");
            }
        }
        public static string Ids_RightEndpointDelete
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointDelete");
            }
        }
        public static ATResourceString Ids_RightEndpointDeleteObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointDelete");
            }
        }
        public static string Ids_RightEndpointDeleteDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointDeleteDesc");
            }
        }
        public static ATResourceString Ids_RightEndpointDeleteDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointDeleteDesc");
            }
        }
        public static string Ids_RightEndpointModify
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointModify");
            }
        }
        public static ATResourceString Ids_RightEndpointModifyObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointModify");
            }
        }
        public static string Ids_RightEndpointModifyDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointModifyDesc");
            }
        }
        public static ATResourceString Ids_RightEndpointModifyDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointModifyDesc");
            }
        }
        public static string Ids_RightEndpointRead
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointRead");
            }
        }
        public static ATResourceString Ids_RightEndpointReadObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointRead");
            }
        }
        public static string Ids_RightEndpointReadDesc
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_rightEndpointReadDesc");
            }
        }
        public static ATResourceString Ids_RightEndpointReadDescObj
        {
            get
            {
                return new ATResourceString(Module, "ids_rightEndpointReadDesc");
            }
        }
        /// <summary>
        /// Default display names follow. Each is a plain lookup with no arguments.
        /// </summary>
        public static string Ids_DefaultMobilityEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultMobilityEndpointName");
            }
        }
        public static ATResourceString Ids_DefaultMobilityEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultMobilityEndpointName");
            }
        }
        public static string Ids_DefaultXPSEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultXPSEndpointName");
            }
        }
        public static ATResourceString Ids_DefaultXPSEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultXPSEndpointName");
            }
        }
        /// <summary>
        /// The property name has a lowercase d after the prefix, unlike its neighbours, and callers
        /// must use it as spelled.
        /// </summary>
        public static string Ids_defaultCommanderEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultCommanderEndpointName");
            }
        }
        public static ATResourceString Ids_defaultCommanderEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultCommanderEndpointName");
            }
        }
        /// <summary>
        /// The only default adapter name in this group; the others name endpoints.
        /// </summary>
        public static string Ids_DefaultXPSUserAdapterName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultXPSUserAdapterName");
            }
        }
        public static ATResourceString Ids_DefaultXPSUserAdapterNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultXPSUserAdapterName");
            }
        }
        public static string Ids_DefaultXPAddressbookEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultXPAddressbookEndpointName");
            }
        }
        public static ATResourceString Ids_DefaultXPAddressbookEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultXPAddressbookEndpointName");
            }
        }
        public static string Ids_DefaultVDirWebClientEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultVDirWebClientEndpointName");
            }
        }
        public static ATResourceString Ids_DefaultVDirWebClientEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultVDirWebClientEndpointName");
            }
        }
        /// <summary>
        /// Last entry. A new key added to this class needs both a string member and an Obj member
        /// with the identical key to keep the class's pairing.
        /// </summary>
        public static string Ids_DefaultLyncEndpointName
        {
            get
            {
                return ATResourceServices.GetString(Module, "ids_defaultLyncEndpointName");
            }
        }
        public static ATResourceString Ids_DefaultLyncEndpointNameObj
        {
            get
            {
                return new ATResourceString(Module, "ids_defaultLyncEndpointName");
            }
        }
    }
}
