/*
 * Base for data contracts. ExtensionData keeps unknown members across a DataContract round trip,
 * and Clone makes a shallow copy typed as T that derived classes can adjust in PostClone.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace CALBEREL.Atlas.Meeting.Network.Dtos
{
    [DataContract]
    public abstract class DtoBase<T> : IExtensibleDataObject, ICloneable where T : DtoBase<T>
    {
        public ExtensionDataObject ExtensionData { get; set; }

        public object Clone()
        {
            if (MemberwiseClone() is T clone)
            {
                PostClone(clone);
            }
            else
            {
                // Reached when the instance is not a T, as for a class X : DtoBase<Y>.
                throw new NullReferenceException($"Unable clone type '{GetType()}' to type '{typeof(T)}'");
            }

            return clone;
        }

        protected virtual void PostClone([NotNull] T a_clone)
        {
        }
    }
}
