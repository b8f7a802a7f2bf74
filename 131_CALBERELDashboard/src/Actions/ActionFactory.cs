using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Dashboard.Actions
{
    /// <summary>
    /// Finds the dashboard action plug-ins (assemblies "DashboardAction*.dll" in the AppLink
    /// folder) and creates their actions and executors by application id and action id. Every
    /// Get call hands out a new instance.
    /// </summary>
    public class ActionFactory
    {
        private const string PlugInFilePattern = "DashboardAction*.dll";

        private readonly List<IDashboardAction> m_actions = new List<IDashboardAction>();
        private readonly List<IDashboardActionExecutor> m_executors = new List<IDashboardActionExecutor>();

        /// <summary>
        /// %CommonProgramFiles(x86)%\CALBEREL\AppLink, where the plug-ins and their config files
        /// are installed.
        /// </summary>
        internal static string PlugInFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "CALBEREL", "AppLink"); }
        }

        public ActionFactory()
        {
            // Without the folder the factory stays empty: ExistsAction is false and both Get
            // methods return null.
            if (!Directory.Exists(PlugInFolder))
            {
                Log.Common.WARNING("Dashboard plug-in folder not found: '{0}'", new List<object> { PlugInFolder });
                return;
            }

            foreach (string file in Directory.GetFiles(PlugInFolder, PlugInFilePattern))
            {
                // A failure in one plug-in file is logged and skipped; the files after it still
                // load.
                try
                {
                    foreach (Type type in GetTypes(Assembly.LoadFrom(file)))
                    {
                        // Only concrete classes with a public parameterless constructor are kept,
                        // because both this loop and CreateNew build instances through
                        // Activator.CreateInstance.
                        if (!type.IsClass || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                            continue;
                        if (typeof(IDashboardAction).IsAssignableFrom(type))
                            m_actions.Add((IDashboardAction)Activator.CreateInstance(type));
                        // Not an else: a class that implements both interfaces gets one instance
                        // in each list.
                        if (typeof(IDashboardActionExecutor).IsAssignableFrom(type))
                            m_executors.Add((IDashboardActionExecutor)Activator.CreateInstance(type));
                    }
                }
                catch (Exception ex)
                {
                    Log.Common.ERROR("Failed to load dashboard plug-in '{0}': {1}", new List<object> { file, ex });
                }
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly a_assembly)
        {
            try
            {
                return a_assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types of the assembly cannot be loaded, the ones that did load are
                // still used and the failed (null) entries are dropped, so one broken dependency
                // does not lose the whole plug-in.
                return ex.Types.Where(t => t != null);
            }
        }

        public bool ExistsAction(string a_applicationId, string a_actionId)
        {
            return Find(m_actions, a_applicationId, a_actionId) != null;
        }

        public IDashboardAction GetAction(string a_applicationId, string a_actionId)
        {
            // The listed instances are only samples. Each call returns a new instance of the
            // matching type, or null when no plug-in has this pair.
            return CreateNew(Find(m_actions, a_applicationId, a_actionId));
        }

        public IDashboardActionExecutor GetActionExecutor(string a_applicationId, string a_actionId)
        {
            return CreateNew(Find(m_executors, a_applicationId, a_actionId));
        }

        /// <summary>
        /// Application id to the ids of its actions.
        /// </summary>
        public Dictionary<string, List<string>> GetAvailableActions()
        {
            // Several plug-ins may serve one application; an action id that two of them declare is
            // listed once.
            return m_actions.GroupBy(a => a.ApplicationID).ToDictionary(g => g.Key, g => g.Select(a => a.ActionID).Distinct().ToList());
        }

        private static IDashboardAction Find(List<IDashboardAction> a_list, string a_applicationId, string a_actionId)
        {
            // Ids are compared ordinally and case-sensitively. When two plug-ins declare the same
            // pair, the one found first wins.
            return a_list.FirstOrDefault(a => a.ApplicationID == a_applicationId && a.ActionID == a_actionId);
        }

        private static IDashboardActionExecutor Find(List<IDashboardActionExecutor> a_list, string a_applicationId, string a_actionId)
        {
            return a_list.FirstOrDefault(a => a.ApplicationID == a_applicationId && a.ActionID == a_actionId);
        }

        private static T CreateNew<T>(T a_sample) where T : class
        {
            return a_sample == null ? null : (T)Activator.CreateInstance(a_sample.GetType());
        }
    }
}
