/*
 * Holds the trace level of each ATLogLevelCategory, along with a display name and description
 * looked up from resource ids built from the category's name. CreateList builds one entry per enum
 * value, each starting at Off. Clone copies the category and level into a new instance, so
 * changing LogLevel on the copy leaves the original unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Log level of one log level category, with its display texts.
    /// </summary>
    public class ATClientLogCategoryInfo
    {
        public ATClientLogCategoryInfo(ATLogLevelCategory a_logLevelCategory, TraceLevel a_logLevel)
        {
            LogLevelCategory = a_logLevelCategory;
            LogLevel = a_logLevel;
        }

        public ATLogLevelCategory LogLevelCategory { get; private set; }

        public TraceLevel LogLevel { get; set; }

        /// <summary>
        /// The resource id is the prefix plus the enum name. For a category named Connection, it
        /// would be ids_LogLevelCategory_Connection. A new ATResourceString is created on every
        /// read.
        /// </summary>
        public ATResourceString DisplayName => new ATResourceString(ATResourceServices.SystemResourceIdentifierClt, "ids_LogLevelCategory_" + LogLevelCategory);

        public ATResourceString Description => new ATResourceString(ATResourceServices.SystemResourceIdentifierClt, "ids_LogLevelCategoryDescription_" + LogLevelCategory);

        public ATClientLogCategoryInfo Clone()
        {
            return new ATClientLogCategoryInfo(LogLevelCategory, LogLevel);
        }

        public override string ToString()
        {
            return LogLevelCategory + ": " + LogLevel;
        }
    }

    /// <summary>
    /// Creates the category infos of all log level categories.
    /// </summary>
    public static class ATClientLogCategoryInfoList
    {
        /// <summary>
        /// One entry per ATLogLevelCategory, each starting Off.
        /// </summary>
        public static Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> CreateList()
        {
            var result = new Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo>();
            // Enum.GetValues lists aliased values more than once. The indexer assignment below
            // overwrites such duplicates, where Add would throw.
            foreach (ATLogLevelCategory category in Enum.GetValues(typeof(ATLogLevelCategory)))
            {
                result[category] = new ATClientLogCategoryInfo(category, TraceLevel.Off);
            }
            return result;
        }
    }
}
