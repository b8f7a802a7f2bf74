/*
 * Maps each module type to the fixed Graph permission scope it needs. Both mapped modules get an
 * application-level scope, and any other value throws.
 */
using CALBEREL.XPGraphAPILibrary.Graph;
using System;
using System.Collections.Generic;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    public enum GraphClientModuleType
    {
        /// <summary>
        /// The numeric values cross process boundaries, so a new module needs a new number rather
        /// than a reused one.
        /// </summary>
        Office365PrivateVDir = 0,

        // Do not change the values!
        // These values are sent across processes.
        Office365CalendarSync = 1,
    }

    public class GraphClientModulePermissions
    {
        /// <summary>
        /// Builds a new set on every call, so callers may change the returned scope freely.
        /// Example: Office365CalendarSync gives an application scope with CalendarRead,
        /// MailboxSettingsRead and MailboxSettingsWrite.
        /// </summary>
        public static GraphPermissionsScope ParseToGraphAppPermissionsScope(GraphClientModuleType a_moduleType)
        {
            switch (a_moduleType)
            {
                case GraphClientModuleType.Office365PrivateVDir:
                    {
                        HashSet<GraphPermissions> ims = new HashSet<GraphPermissions>()
                        {
                            GraphPermissions.ContactsRead
                        };

                        return new GraphPermissionsScope(true, ims);
                    }

                case GraphClientModuleType.Office365CalendarSync:
                    {
                        HashSet<GraphPermissions> dirSyncHashSet = new HashSet<GraphPermissions>()
                        {
                            GraphPermissions.CalendarRead,
                            GraphPermissions.MailboxSettingsRead,
                            GraphPermissions.MailboxSettingsWrite
                        };

                        return new GraphPermissionsScope(true, dirSyncHashSet);
                    }

            }

            // Reached for any enum value without a case, including integers cast to the enum.
            throw new NotImplementedException($"Module type {a_moduleType.ToString()} not supported.");
        }
    }
}
