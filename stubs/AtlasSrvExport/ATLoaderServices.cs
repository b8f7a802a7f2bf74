// Stand-in for the loader services of the XPhone server host (atlassrvexport, not in the tree). The server
// host loads its modules and makes their objects known by module id and object name; here the hosting code
// (or a test) registers them with RegisterObject, and GetObject hands them out. ConfigFilePath is the host's
// configuration file; it stays null until a host sets it, as in a process without a server.
using System.Collections.Concurrent;

namespace CALBEREL.Atlas.Loader
{
    public static class ATLoaderServices
    {
        public const string ModuleIdAtlas = "Atlas";
        public const string ObjectNameUserManager = "UserManager";
        public const string ObjectNameNetAuthentication = "NetAuthentication";

        private static readonly ConcurrentDictionary<string, object> s_objects = new ConcurrentDictionary<string, object>();

        public static string ConfigFilePath { get; set; }

        /// <summary>
        /// The object the module registered under this name, or null.
        /// </summary>
        public static object GetObject(string a_moduleId, string a_objectName)
        {
            return s_objects.TryGetValue(Key(a_moduleId, a_objectName), out var obj) ? obj : null;
        }

        /// <summary>
        /// Makes a module's object known; null removes it.
        /// </summary>
        public static void RegisterObject(string a_moduleId, string a_objectName, object a_object)
        {
            if (a_object == null)
                s_objects.TryRemove(Key(a_moduleId, a_objectName), out _);
            else
                s_objects[Key(a_moduleId, a_objectName)] = a_object;
        }

        private static string Key(string a_moduleId, string a_objectName)
        {
            return a_moduleId + "/" + a_objectName;
        }
    }
}
