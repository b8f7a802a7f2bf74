/*
 * Looks up localized strings by key in embedded resources, trying the specific culture first, then
 * its two-letter language culture, then the invariant base assembly. For each step, the public
 * GetString builds an assembly name and a resource stream name, LoadResourceSet finds and caches a
 * ResourceSet per assembly full name, and LoadAssembly resolves the assembly from those already in
 * the AppDomain or through several load attempts. Lookup failures are swallowed. Only when every
 * step misses does GetString throw MissingManifestResourceException, or return null while the
 * error message itself is being built.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Collections.Concurrent;

namespace CALBEREL.Atlas.Resource
{
    internal class ResourceLoader
    {
        /// <summary>
        /// Ends with a directory separator unless the constructor was given an empty string.
        /// </summary>
        private string                                  m_basePath;
        private string                                  m_satelliteAssemblyBaseName;
        private string                                  m_resourceBaseName;
        /// <summary>
        /// Keyed by assembly full name, which includes the culture; a failed load is stored as null
        /// and is not retried.
        /// </summary>
        private ConcurrentDictionary<string, ResourceSet>    m_resourceSets = new ConcurrentDictionary<string, ResourceSet>();
        /// <summary>
        /// Non-zero while ExceptionMessage is building its text; a failed GetString then returns
        /// null instead of throwing.
        /// </summary>
        private int                                     m_nNoThrow;
        /// <summary>
        /// Set once the base assembly is found among loaded assemblies or loaded by name;
        /// m_nameBaseAssembly may be set alone when only a reference to the assembly was found.
        /// </summary>
        private Assembly                                m_baseAssembly;
        private AssemblyName                            m_nameBaseAssembly;

        /// <summary>
        /// Appends a separator unless the last path part is empty, e.g. a path ending in res gets a
        /// separator added, while one already ending in a separator is kept as it is; a_basePath
        /// must not be null.
        /// </summary>
        public ResourceLoader(string a_basePath, string a_satelliteAssemblyBaseName, string a_resourceBaseName)
        {
            if( Path.GetFileName(a_basePath).Length == 0 )
            {
                m_basePath = a_basePath;
            }
            else
            {
                m_basePath = a_basePath + Path.DirectorySeparatorChar;
            }

            m_satelliteAssemblyBaseName     = a_satelliteAssemblyBaseName;
            m_resourceBaseName              = a_resourceBaseName;
        }

        /// <summary>
        /// Returns the first hit of up to three steps. With satellite base Foo, resource base
        /// Foo.Strings and culture de-DE, it tries Foo.resources (de-DE) with stream
        /// Foo.Strings.de-DE.resources, then Foo.resources (de) with Foo.Strings.de.resources, then
        /// Foo (invariant) with Foo.Strings.resources. A neutral culture skips the first step, and
        /// the invariant culture goes straight to the last.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public string GetString(string a_key, CultureInfo a_ci)
        {
            try
            {
                AssemblyName    nameAssembly;
                string          nameResource;
                string          csResource;

                if( !CultureInfo.InvariantCulture.Equals(a_ci) && !a_ci.IsNeutralCulture )
                {
                    // Find the assembly/resource with the 3-char culture
                    nameAssembly            = new AssemblyName();
                    nameAssembly.Name       = string.Format(CultureInfo.InvariantCulture, "{0}.resources", m_satelliteAssemblyBaseName);
                    nameAssembly.CultureInfo= a_ci;

                    nameResource            = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.resources", m_resourceBaseName, nameAssembly.CultureInfo.Name);

                    csResource = GetString(a_key, nameAssembly, nameResource);

                    if( csResource != null )
                        return csResource;
                }

                if( !CultureInfo.InvariantCulture.Equals(a_ci) )
                {
                    // Find the assembly/resource with the 2-char culture
                    nameAssembly            = new AssemblyName();
                    nameAssembly.Name       = string.Format(CultureInfo.InvariantCulture, "{0}.resources", m_satelliteAssemblyBaseName);
                    nameAssembly.CultureInfo= new CultureInfo(a_ci.TwoLetterISOLanguageName);

                    nameResource            = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.resources", m_resourceBaseName, nameAssembly.CultureInfo.Name);

                    csResource = GetString(a_key, nameAssembly, nameResource);

                    if( csResource != null )
                        return csResource;
                }


                // Find the assembly/resource with the default culture
                nameAssembly            = new AssemblyName();
                // For the default step, the base assembly itself is searched rather than a
                // .resources satellite.
                nameAssembly.Name       = m_satelliteAssemblyBaseName;
                nameAssembly.CultureInfo= CultureInfo.InvariantCulture;

                nameResource            = string.Format(CultureInfo.InvariantCulture, "{0}.resources", m_resourceBaseName);

                csResource = GetString(a_key, nameAssembly, nameResource);

                if( csResource != null )
                    return csResource;
            }
            catch
            {}

            // Any exception above, a null a_ci included, also ends up here. Normally the miss is
            // thrown; while ExceptionMessage is running, null is returned instead, so a failing
            // lookup made while building the message does not throw again.
            if( m_nNoThrow == 0 )
                throw new MissingManifestResourceException(ExceptionMessage);

            return null;
        }

        /// <summary>
        /// Returns null when the resource set could not be loaded, when the key is absent, or when
        /// reading the key throws; the public GetString treats null as a signal to try the next
        /// culture.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string GetString(string a_key, AssemblyName a_nameAssembly, string a_nameResource)
        {
            ResourceSet     resSet;

            resSet = LoadResourceSet(a_nameAssembly, a_nameResource);

            if( resSet != null )
            {
                try
                {
                    return resSet.GetString(a_key);
                }
                catch
                {}
            }
            return null;
        }

        /// <summary>
        /// Caches the set under the assembly full name, and the stream name is used only on the
        /// first load; this holds because each assembly name is always paired with the same
        /// resource name here. GetOrAdd may run the factory more than once under contention, but
        /// only one result is kept.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private ResourceSet LoadResourceSet(AssemblyName a_name, string a_resourceName)
        {
            try
            {
                return m_resourceSets.GetOrAdd(a_name.FullName, (a_key) => {
                    ResourceSet resultSet = null;

                    try
                    {
                        Assembly        assembly;
                        Stream          streamResource;

                        // A null assembly or a missing stream leaves resultSet null, and that null
                        // is cached.
                        assembly = LoadAssembly(a_name);

                        if( assembly != null )
                        {
                            streamResource = assembly.GetManifestResourceStream(a_resourceName);
                            if( streamResource != null )
                            {
                                resultSet = new ResourceSet(streamResource);
                            }
                        }
                    }
                    catch
                    {
                    }

                    return resultSet;
                });
            }
            catch
            {
                return null;
            }
        }

        // LoadAssembly makes CET more compatible (see AR524846). Copied this code from the ResourceLoader class of the
        // .net framework (Version 3.5) and changed the code somewhat.
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Assembly LoadAssembly(AssemblyName a_name)
        {
            // Resolves a_name in stages and returns null if every stage fails; the result is only
            // read for manifest resource streams by LoadResourceSet.
            Assembly    assembly        = null;
            Assembly[]  loadedAssemblies= null;
            // Working copy whose version and key later stages change without touching a_name.
            AssemblyName currentName    = new AssemblyName(a_name.FullName);

            // Guards the search for the base assembly; until m_baseAssembly is set, each call
            // repeats that search.
            lock(this)
            {
                if( m_baseAssembly == null )
                {
                    try
                    {
                        loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                        foreach( Assembly assemblyLoaded in loadedAssemblies)
                        {
                            // Case-insensitive match of the simple name against the satellite base
                            // name, which here names the main assembly.
                            if( String.Compare(assemblyLoaded.GetName().Name, m_satelliteAssemblyBaseName, true) == 0 )
                            {
                                m_baseAssembly = assemblyLoaded;
                                m_nameBaseAssembly = assemblyLoaded.GetName();
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }                    

                    // Fallback when the base assembly is not loaded: record only its name from the
                    // reference lists of loaded assemblies. If GetAssemblies failed,
                    // loadedAssemblies is null and this scan ends in the swallowed exception.
                    if( m_baseAssembly == null )
                    {
                        try
                        {
                            AssemblyName[] referencedAssemblies;

                            foreach( Assembly assemblyLoaded in loadedAssemblies )
                            {
                                referencedAssemblies = assemblyLoaded.GetReferencedAssemblies();
                                foreach( AssemblyName nameReferenced in referencedAssemblies)
                                {
                                    if( String.Compare(nameReferenced.Name, m_satelliteAssemblyBaseName, true) == 0)
                                    {
                                        m_nameBaseAssembly = nameReferenced;
                                        break;
                                    }
                                }
                                if( m_nameBaseAssembly != null )
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Only the step whose culture matches the base assembly's own culture uses the base
            // assembly, e.g. the invariant step for a culture-neutral base; if only its reference
            // was found, it is loaded by name here.
            if( m_nameBaseAssembly != null && m_nameBaseAssembly.CultureInfo.Equals(a_name.CultureInfo))
            {
                if( m_baseAssembly == null )
                {
                    try
                    {
                        m_baseAssembly = Assembly.Load(m_nameBaseAssembly);
                    }
                    catch
                    {}
                }
                assembly = m_baseAssembly;
            }

            if( !ATCommonServices.ForceCETCompatibility )
            {
                // Only for debugging purpose, useful when running the test app from the Visual Studio IDE
                if( assembly == null && m_nameBaseAssembly != null)
                {
                    // Asks for the satellite with the base assembly's version, public key and
                    // token, e.g. Foo.resources culture de with Foo's version and key.
                    currentName.Version         = m_nameBaseAssembly.Version;
                    currentName.SetPublicKey(m_nameBaseAssembly.GetPublicKey());
                    currentName.SetPublicKeyToken(m_nameBaseAssembly.GetPublicKeyToken());
                    try
                    {
                        assembly = Assembly.ReflectionOnlyLoad(currentName.FullName);
                    }
                    catch
                    {}
                }

                if( m_nameBaseAssembly != null && assembly == null && (currentName.Version.Revision != 0))
                {
                    Version newVers = new Version(
                        currentName.Version.Major,
                        currentName.Version.Minor,
                        currentName.Version.Build,
                        0);

                    currentName.Version = newVers;
                    try
                    {
                        assembly = Assembly.ReflectionOnlyLoad(currentName.FullName);
                    }
                    catch
                    {}
                }

                // If not found, try to probe for the assembly manually
                if( assembly == null )
                {
                    // Last stage: drops version and key and loads by simple name and culture
                    // alone, using a normal load for the invariant culture and a reflection-only
                    // load for any other.
                    currentName.Version = null;
                    currentName.SetPublicKey(null);
                    currentName.SetPublicKeyToken(null);

                    if (CultureInfo.InvariantCulture.Equals(currentName.CultureInfo))
                    {
                      try 
                      {
                        assembly = Assembly.Load(currentName);
                      } 
                      catch {}
                    }
                    else
                    {
                      try 
                      {
                        assembly = Assembly.ReflectionOnlyLoad(currentName.FullName);
                      } 
                      catch {}
                    }
                }
            }

            return assembly;
        }

        /// <summary>
        /// Raises m_nNoThrow around building the text, so a GetString miss on this loader during
        /// that call yields null instead of another exception; Interlocked keeps the counter
        /// correct across threads.
        /// </summary>
        private string ExceptionMessage
        {
            get
            {
                string  sReturnValue;

                System.Threading.Interlocked.Increment(ref m_nNoThrow);
                try
                {
                    sReturnValue = ResX.Ids_ATResourceLoader(m_resourceBaseName, m_satelliteAssemblyBaseName);
                }
                finally
                {
                    System.Threading.Interlocked.Decrement(ref m_nNoThrow);
                }

                return sReturnValue;
            }
        }

        public string BasePath
        {
            get
            {
                return m_basePath;
            }
        }

        public string SatelliteAssemblyBaseName
        {
            get
            {
                return m_satelliteAssemblyBaseName;
            }
        }

        public string ResourceBaseName
        {
            get
            {
                return m_resourceBaseName;
            }
        }
    }
}
