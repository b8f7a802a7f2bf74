/*
 * Lets tests set a property on an ATPropertyChangedBase instance through its non-public generic
 * AutoSet method, using reflection. The descriptor is first checked against the instance's public
 * ATPropertyInfo fields. Then the first two-parameter AutoSet whose second parameter is
 * ATPropertyInfo is closed over T and invoked with the value and the descriptor.
 */
namespace CALBEREL.Atlas.Model.UnitTest
{
    using System;
    using System.Linq;
    using System.Reflection;

    public static class ATModelExtensionsUnitTest
    {
        /// <summary>
        /// Overload with the arguments in the other order; it forwards to the value-first version.
        /// </summary>
        public static void InvokeAutoSet<B, T>(this B a_this, ATPropertyInfo a_property, T a_newValue) where B : ATPropertyChangedBase
        {
            InvokeAutoSet<B, T>(a_this, a_newValue, a_property);
        }

        public static void InvokeAutoSet<B, T>(this B a_this, T a_newValue, ATPropertyInfo a_property) where B : ATPropertyChangedBase
        {
            if (a_this == null) { return; }
            if (a_property == null) { throw new ArgumentNullException("a_property"); }
            var propertyFields = a_this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public).Where(f => f.FieldType == typeof(ATPropertyInfo)).ToList();
            bool foundType = false;
            foreach (FieldInfo f in propertyFields)
            {
                // GetValue(null) reads static fields, so descriptors are expected to be static
                // members; matching uses the == operator.
                if (f.GetValue(null) == a_property)
                {
                    foundType = true;
                    break;
                }
            }
            if (foundType == false)
            {
                throw new ArgumentOutOfRangeException(String.Format("Invalid property {0} for instance {1}", a_property, a_this.GetType()));
            }

            Type resultType = typeof(T);
            // NonPublic with Instance finds private and protected AutoSet methods, including
            // protected ones inherited from base classes.
            var autoSetMethodInfos = a_this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(m => m.Name == "AutoSet").ToList();
            foreach (MethodInfo autoSet in autoSetMethodInfos)
            {
                ParameterInfo[] param = autoSet.GetParameters();
                if (param.Length == 2)
                {
                    if (param[1].ParameterType != typeof(ATPropertyInfo))
                    {
                        continue;
                    }
                    else
                    {
                        // Closing AutoSet over T passes the value with the caller's static type.
                        var autoInvokeOneParam = autoSet.MakeGenericMethod(new Type[] { resultType });
                        autoInvokeOneParam.Invoke(a_this, new Object[] { a_newValue, a_property });
                        return;
                    }
                }
            }

            // Reached only when no AutoSet overload has the (value, ATPropertyInfo) shape.
            throw new ApplicationException("Calling AutoSet via reflection failed");
        }
    }
}
