/*
 * Keeps a Unity container in the logical call context under a fixed key, so code later in the same
 * logical call can fetch it. The wrapper holds the container only through a weak reference, so the
 * call context does not keep it alive. When the logical call context is serialized, as when a call
 * crosses an AppDomain, GetObjectData writes the weak reference's internal GC handle, the
 * container's unique ID and its user culture. The deserializing constructor tries to turn that
 * handle back into the live container. When it can't, TryGetDeserializedInfos exposes the ID and
 * culture instead.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CALBEREL.Atlas.Resource;
using Unity;

namespace CALBEREL.Atlas.Connection
{
    [Serializable]
    internal class CallContextUnityWrapper : ISerializable
    {
        /// <summary>
        /// Key of the one logical call context slot that all the static methods read or write.
        /// </summary>
        [NonSerialized] private const string UnityContainerContextName = "AT_UnityContainer";

        [NonSerialized] private WeakReference<IUnityContainer> m_refUnity;
        [NonSerialized] private Guid? m_instance;
        [NonSerialized] private CultureInfo m_culture;


        /// <summary>
        /// Set only by the deserializing constructor. For a wrapper created locally it stays zero,
        /// which is what GetObjectData writes once the container has been collected.
        /// </summary>
        [NonSerialized] private IntPtr m_handle = IntPtr.Zero;
        [NonSerialized] private static FieldInfo s_fieldHandle;

        /// <summary>
        /// Reads the non-public m_handle field of WeakReference&lt;T&gt; through reflection;
        /// GetObjectData uses it to read the GC handle value behind a live weak reference.
        /// </summary>
        static CallContextUnityWrapper()
        {
            Type type = typeof(WeakReference<IUnityContainer>);
            s_fieldHandle = type.GetField("m_handle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        }


        private CallContextUnityWrapper(IUnityContainer a_container)
        {
            m_refUnity = new WeakReference<IUnityContainer>(a_container);
            m_instance = null;
        }

        /// <summary>
        /// Compares by reference. Returns false without touching the context when the same
        /// container is already stored; a null container with no live one stored also returns
        /// false. Otherwise any existing wrapper is replaced and the method returns true.
        /// </summary>
        public static bool SetToCallContext(IUnityContainer a_container)
        {
            var uload = GetFromCallContext();
            if (uload == a_container)
            {
                return false;
            }

            if (uload != null)
            {
                RemoveFromCallContext();
            }

            var wrapper = new CallContextUnityWrapper(a_container);
            CallContext.LogicalSetData(UnityContainerContextName, wrapper);
            return true;
        }

        /// <summary>
        /// Returns null when no wrapper is stored or its container has been garbage-collected.
        /// </summary>
        public static IUnityContainer GetFromCallContext()
        {
            if (CallContext.LogicalGetData(UnityContainerContextName) is CallContextUnityWrapper wrapper)
            {
                return wrapper.GetUnityContainer();
            }

            return null;
        }

        public static void RemoveFromCallContext()
        {
            var wrapper = CallContext.LogicalGetData(UnityContainerContextName) as CallContextUnityWrapper;
            if (wrapper == null)
            {
                return;
            }

            CallContext.FreeNamedDataSlot(UnityContainerContextName);
        }

        /// <summary>
        /// Succeeds only for a wrapper that came from deserialization and could not reattach to a
        /// live container. Locally created or reattached wrappers have a non-null m_refUnity and
        /// give false.
        /// </summary>
        public static bool TryGetDeserializedInfos(out Guid? a_instance, out CultureInfo a_culture)
        {
            a_instance = null;
            a_culture = null;
            var wrapper = CallContext.LogicalGetData(UnityContainerContextName) as CallContextUnityWrapper;
            if (wrapper == null)
            {
                return false;
            }

            if (wrapper.m_refUnity != null)
            {
                return false;
            }

            a_instance = wrapper.m_instance;
            a_culture = wrapper.m_culture;
            return true;
        }

        public IUnityContainer GetUnityContainer()
        {
            IUnityContainer uc = null;
            if (m_refUnity != null && m_refUnity.TryGetTarget(out uc))
            {
                return uc;
            }

            return null;
        }


        public void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            // If the container is gone, the stored handle, ID and culture are written; for a
            // locally created wrapper these are zero and null. If it is alive, its handle and a
            // freshly read ID and culture are written.
            var uc = GetUnityContainer();
            if (uc == null)
            {
                a_info.AddValue("handle", m_handle);
                a_info.AddValue("instance", m_instance);
                a_info.AddValue("culture", m_culture);
            }
            else
            {
                // the uc is obviously alive, get handle from weakreference
                var handle = (IntPtr)s_fieldHandle.GetValue(m_refUnity);
                a_info.AddValue("handle", handle);
                var instance = uc.GetUniqueID();
                var culture = CALBEREL.Atlas.Resource.ATClientResourceLanguageMultipleUnity.GetUserCultureFromUnity(uc);
                a_info.AddValue("instance", instance);
                a_info.AddValue("culture", culture);
            }
        }


        /// <summary>
        /// GC handle values only resolve within the process that allocated them. Any failure is
        /// swallowed and leaves m_refUnity null, which TryGetDeserializedInfos then reports.
        /// </summary>
        public CallContextUnityWrapper(SerializationInfo a_info, StreamingContext a_context)
        {
            m_refUnity = null;

            m_instance = (Guid?)a_info.GetValue("instance", typeof(Guid?));
            m_culture = a_info.GetValue("culture", typeof(CultureInfo)) as CultureInfo;

            m_handle = (IntPtr)a_info.GetValue("handle", typeof(IntPtr));
            // Zero means no handle was recorded, so resolution is skipped and only the ID and
            // culture remain.
            if (m_handle != IntPtr.Zero)
            {
                try
                {
                    var gch = GCHandle.FromIntPtr(m_handle);
                    var uc = gch.Target as IUnityContainer;
                    if (uc != null)
                    {
                        m_refUnity = new WeakReference<IUnityContainer>(uc);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
