/*
 * Constant container class and error texts; MAPIConfig's validation writes these error texts into
 * its error field.
 */
using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// ContactContainerClass is matched case-insensitively by MAPIConfig.isValidContainerClass.
    /// </summary>
    public class MAPIConfigDefines
    {
        // container class definitions
        public const string ContactContainerClass = "ipf.contact";

        // Error strings
        public const String ErrorInvalidServer = "server name is invalid";
        public const String ErrorInvalidFolder = "folder id is invalid";
        /// <summary>
        /// Set when the store id is null or shorter than 10 characters.
        /// </summary>
        public const String ErrorInvalidStore = "store id is invalid";
        /// <summary>
        /// Set when the name is null or empty.
        /// </summary>
        public const String ErrorInvalidName = "name is invalid";
        public const String ErrorInvalidProfile = "mapi profile is invalid";
        public const String ErrorInvalidMapping = "field mapping is invalid";
        public const String ErrorInvalidAccount = "system account cannot be used with mapi";
        public const String ErrorInvalidContainerClass = "container class is invalid - no contact folder";
    }
}
