using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Redirects type names found in older binary data to the current column types, so previously
    /// stored objects can still be read.
    /// </summary>
    public class MAPI33ReplacementSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type thisTypeIsTheCorrectType = null;
            // Replacement rules are tried first; only when none applies is the name resolved
            // exactly as written.
            thisTypeIsTheCorrectType = MapiBindToType(assemblyName, typeName);
            if (thisTypeIsTheCorrectType == null)
            {
                // Type.GetType returns null when the type cannot be found, and that null is passed
                // back to the formatter as the result.
                thisTypeIsTheCorrectType = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            }
            return thisTypeIsTheCorrectType;
        }

        /// <summary>
        /// Returns null when no rule matches. Both the assembly name and the type name are matched
        /// by substring, not by exact equality.
        /// </summary>
        public static Type MapiBindToType(string assemblyName, string typeName)
        {
            Type type = null;

            // These are the types in the main part of the adapter code...
            // MAPI33Col, MAPI33PidCol

            if (doNameContains(assemblyName, "VDirAdapterMAPICommon"))
            {
                type = getReplacementType(typeName, "MAPI33Col", typeof(MAPICol));
                if (null != type)
                {
                    return type;
                }
                type = getReplacementType(typeName, "MAPI33PidCol", typeof(MAPIPidCol));
                if (null != type)
                {
                    return type;
                }
            }
            else if (doNameContains(assemblyName, "MAPI33"))
            {
                // the MapiSession is serialized as an array of "Tags" old class, now uint
                type = getReplacementType(typeName, "Tags", typeof(uint));
                if (null != type)
                {
                    return type;
                }
            }
            return null;
        }

        private static bool doNameContains(string assemblyName, string substr)
        {
            if (assemblyName == null) return false;
            if (substr == null) return false;

            if (assemblyName.Contains(substr)) return true;

            return false;
        }

        /// <summary>
        /// Resolves rType again by its assembly-qualified name, so the result is rType itself
        /// whenever its assembly can be loaded. Returns null on any null argument or when the name
        /// does not contain typeNameToReplace.
        /// </summary>
        private static Type getReplacementType(string sourceTypeName, string typeNameToReplace, Type rType)
        {
            if (sourceTypeName == null) return null;
            if (typeNameToReplace == null) return null;
            if (null == rType) return null;

            if (!sourceTypeName.Contains(typeNameToReplace))
            {
                return null;
            }
            // the module handling needs a full qualified name,
            // so we use the replacement type to get the module where it is defined.
            string asbReplaceName = rType.Assembly.FullName;

            // we need the name of the current type for the fully qualified name
            string theTypeName = rType.FullName;

            // create the fully qualified name for the desired type
            return Type.GetType(string.Format("{0}, {1}", theTypeName, asbReplaceName));
        }
    }
}
