using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Resource
{
    /// <summary>
    /// Is thrown if the localized resource cannot be accessed.
    /// </summary>
    /// <threadsafety static="true" instance="true" />
    [Serializable]
    public class ATResourceException : ATException
    {
        #region constructors

        // Refer to documentation of corresponding constructor in base class for additional details.
        internal ATResourceException(string a_basePath, string a_satelliteAssemblyName, string a_resourceBaseName, string a_key) : base(GenerateMessage(a_basePath, a_satelliteAssemblyName, a_resourceBaseName, a_key))
        {
        }

        // Refer to documentation of corresponding constructor in base class for additional details.
        internal ATResourceException(string a_identifier) : base(GenerateMessage(a_identifier))
        {
        }

        // Refer to documentation of corresponding constructor in base class for additional details.
        internal ATResourceException(string a_basePath, string a_resourceFile, string a_resourceBaseName, string a_key, Exception a_innerException) : base(GenerateMessage(a_basePath, a_resourceFile, a_resourceBaseName, a_key), a_innerException)
        {
        }

        // Refer to documentation of corresponding constructor in base class for additional details.
        internal ATResourceException(string a_identifier, Exception a_innerException) : base(GenerateMessage(a_identifier), a_innerException)
        {
        }

        /// <summary>
        /// Needed so the exception can be deserialized, since the type is marked Serializable.
        /// </summary>
        protected ATResourceException(SerializationInfo a_info, StreamingContext a_context) :
            base(a_info, a_context)
        {}

        #endregion

        /// <summary>
        /// The message is a localized resource string, not plain text; its arguments are passed in
        /// the order key, base path, satellite assembly, resource base name.
        /// </summary>
        private static ATResourceString GenerateMessage(
            string a_basePath,
            string a_satelliteAssemblyName,
            string a_resourceBaseName,
            string a_key)
        {
            // Key is passed first, ahead of the path parameters, to match the resource string's
            // argument order.
            return ResX.Ids_ATResourceException1Obj(
                a_key,
                a_basePath,
                a_satelliteAssemblyName,
                a_resourceBaseName);
        }

        /// <summary>
        /// Used when only a resource identifier is known, not its location.
        /// </summary>
        private static ATResourceString GenerateMessage(string a_identifer)
        {
            return ResX.Ids_ATResourceException2Obj(
                a_identifer);
        }
    }
}
