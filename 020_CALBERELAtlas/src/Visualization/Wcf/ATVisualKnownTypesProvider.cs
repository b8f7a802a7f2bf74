/*
 * Keeps one process-wide list of types for serializers to accept as known types. RegisterKnownType
 * adds a type under a lock, and GetKnownTypes ignores its provider argument and returns a
 * read-only view of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Wcf
{
    public static class ATVisualKnownTypesProvider
    {
        private static List<Type> knownTypes;
        private static object knownTypesSyncRoot;

        static ATVisualKnownTypesProvider()
        {
            ATVisualKnownTypesProvider.knownTypes = new List<Type>();
            ATVisualKnownTypesProvider.knownTypesSyncRoot = new object();
        }
        
        public static IEnumerable<Type> GetKnownTypes(System.Reflection.ICustomAttributeProvider provider)
        {
            return ATVisualKnownTypesProvider.knownTypes.AsReadOnly();
        }

        public static void RegisterKnownType(Type type)
        {
            lock (ATVisualKnownTypesProvider.knownTypesSyncRoot)
            {
                // Registering the same type twice leaves a single entry, because duplicates are
                // skipped.
                if (!ATVisualKnownTypesProvider.knownTypes.Contains(type))
                {
                    ATVisualKnownTypesProvider.knownTypes.Add(type);
                }
            }
        }
    }
}
