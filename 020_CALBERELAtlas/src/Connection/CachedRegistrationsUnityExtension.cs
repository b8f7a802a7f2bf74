using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Unity;
using Unity.Events;
using Unity.Extension;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Unity extension class to check, if a type is registered. Old extension cache "RegistrationCache" is unused and bay decprecated.
  /// <para>
  /// <seealso href="https://stackoverflow.com/a/27820259"/>
  /// <seealso href="https://stackoverflow.com/a/29511944"/>
  /// </para>
  /// </summary>
  internal class CachedRegistrationsUnityExtension : UnityContainerExtension
  {
    /// <remarks>Limited to the current instance of the unity container</remarks>
    readonly ConcurrentDictionary<Type, HashSet<string>> m_cacheRegistrations = new ConcurrentDictionary<Type, HashSet<string>>();

    /// <summary>
    /// Initialize all ExtensionData objects
    /// </summary>
    protected override void Initialize()
    {
      // Subscribing before the scan below means registrations made during Initialize are not
      // missed.
      Context.Registering += Context_Registering;
      Context.RegisteringInstance += Context_RegisteringInstance;

      // Registrations that already exist when the extension is added are cached here.
      foreach (var registration in Container.Registrations)
      {
        // Coded guide line for name extension
        AddCachedRegistration(registration.RegisteredType ?? registration.MappedToType, registration.Name);
      }
    }

    /// <summary>
    /// Sets up a handler for the <see cref="E:Microsoft.Practices.Unity.ExtensionContext.Registering"/> event.
    /// Handler of what to do when the dependency injection container registers types.
    /// </summary>
    /// <param name="a_sender">event sender, that is the container</param>
    /// <param name="a_e">Arguments passed for <see cref="E:Microsoft.Practices.Unity.ExtensionContext.Registering"/> event.</param>
    void Context_Registering(object a_sender, RegisterEventArgs a_e)
    {
      // Coded guide line for name extension
      AddCachedRegistration(a_e.TypeFrom ?? a_e.TypeTo, a_e.Name);
    }

    /// <summary>
    /// Sets up a handler for the <see cref="E:Microsoft.Practices.Unity.ExtensionContext.RegisteringInstance"/> event.
    /// Handler indicating we desire to register an existing object as an instance of a registered type.
    /// </summary>
    /// <param name="a_sender">event sender, that is the container</param>
    /// <param name="a_e">Arguments passed for <see cref="E:Microsoft.Practices.Unity.ExtensionContext.RegisteringInstance"/> event.</param>
    void Context_RegisteringInstance(object a_sender, RegisterInstanceEventArgs a_e)
    {
      // Coded guide line for name extension
      AddCachedRegistration(a_e.RegisteredType, a_e.Name);
    }

    /// <summary>
    /// Add a registration to the cache
    /// </summary>
    /// <param name="a_type">Type of instance to check for registration</param>
    /// <param name="a_name">Name for the instance</param>
    /// <remarks>Important for the wrapper extension name: If name is null or an empty string, the empty string.</remarks>
    void AddCachedRegistration(Type a_type, string a_name)
    {
      // The same HashSet instance is kept per type; later adds lock on it because HashSet itself
      // is not thread-safe.
      m_cacheRegistrations.AddOrUpdate(a_type,
        t =>
        {
          // Coded guide line for name extension
          HashSet<string> names = new HashSet<string> { a_name };
          return names;
        },
        (t, n) =>
        {
          // Coded guide line for name extension
          lock (n)
          { n.Add(a_name); }
          return n;
        }
        );
    }

    /// <inheritdoc cref="EntityLib.Unity.Extension.RegistrationCache.IsRegistered(Type,string)"/>
    internal bool IsRegistered(Type a_typeToCheck, string a_nameToCheck)
    {
      // A type cached here is answered from this container alone and never falls through to the
      // parent.
      if (m_cacheRegistrations.TryGetValue(a_typeToCheck, out var names))
      {
        // Reads take the same lock as the writes in AddCachedRegistration.
        lock (names)
        { return names.Contains(a_nameToCheck); }
      }
      // Check parent container with extension support from EntityLib.Unity.
      if (Container.Parent != null)
      { return Container.Parent.IsRegisteredEx(a_typeToCheck, a_nameToCheck); }

      return false;
    }

    /// <inheritdoc cref="IsRegistered(System.Type,string)"/>
    internal bool IsRegistered<T>(string a_nameToCheck) => IsRegistered(typeof(T), a_nameToCheck);

    /// <inheritdoc cref="EntityLib.Unity.Extension.RegistrationCache.IsRegistered(Type,string)"/>
    internal bool IsRegistered(Type a_typeToCheck) => IsRegistered(a_typeToCheck, null);
  }
}
