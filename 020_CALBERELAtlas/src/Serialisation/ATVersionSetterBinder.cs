using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Serialisation
{
    /// <summary>
    /// Binds serialized types to the assemblies loaded now, whatever version they were written with,
    /// so data written by another version of an assembly can be read.
    /// </summary>
    public class ATVersionSetterBinder : SerializationBinder
    {
        public override Type BindToType(string a_assemblyName, string a_typeName)
        {
            string simpleName = new AssemblyName(a_assemblyName).Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(assembly.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
                {
                    Type type = assembly.GetType(a_typeName, false);
                    if (type != null)
                        return type;
                }
            }
            return Type.GetType(a_typeName + ", " + simpleName, false) ?? Type.GetType(a_typeName + ", " + a_assemblyName, false);
        }
    }
}
