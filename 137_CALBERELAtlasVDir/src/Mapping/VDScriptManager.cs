using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Security.Permissions;
using System.Security;
using System.Security.Policy;
using Microsoft.CSharp;


namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Represents an assembly factory.
    /// </summary>
    public class VDScriptAssemblyFactory
    {
        /// <summary>
        /// Errors occurred while assembly creation.
        /// </summary>
        /// <remarks>null if no errors have occurred.</remarks>
        public CompilerErrorCollection CompilerErrors { get; private set; }

        /// <summary>
        /// Creates an dynamic assembly based on the given source code(s).
        /// </summary>
        /// <param name="a_references">A list of additional references to assemblies.</param>
        /// <param name="a_sources">All sources required.</param>
        /// <returns>null if errors have occurred, otherwise the referenced assembly.</returns>
        public Assembly CreateAssembly(System.Collections.IList a_references, params string[] a_sources)
        {
            // clear errors
            CompilerErrors = null;

            // use the CSharpCompiler to create an assembly
            CSharpCodeProvider provider = new CSharpCodeProvider();
            CompilerParameters parameters = new CompilerParameters();

            parameters.CompilerOptions = "/target:library /optimize";
            parameters.GenerateExecutable = false;
            // The compiled assembly is loaded into the domain running this call. When the loader's
            // domain is unloaded, the assembly goes with it.
            parameters.GenerateInMemory = true;     // do not store on disk
            parameters.IncludeDebugInformation = false;

            // references to dlls (VDir.dll is required->VDirCltExport.dll)
            parameters.ReferencedAssemblies.Add("mscorlib.dll");
            parameters.ReferencedAssemblies.Add("System.dll");
            // The generated wrapper needs ScriptTransferDelegate, so the assembly that defines it
            // is referenced by its file location.
            parameters.ReferencedAssemblies.Add(typeof(ScriptTransferDelegate).Assembly.Location);

            // Every item must be a string path. Duplicates of existing references are skipped.
            foreach (string stringReference in a_references)
            {
                if (!(parameters.ReferencedAssemblies.Contains(stringReference)))
                {
                    parameters.ReferencedAssemblies.Add(stringReference);
                }
            }

            CompilerResults results = provider.CompileAssemblyFromSource(parameters, a_sources);

            // save errors
            CompilerErrors = results.Errors;

            // return asssembly if no errors have occurred
            if (results.Errors.Count > 0)
            {
                // Errors also holds warnings, so a warning alone makes this method return null.
                return null;
            }
            else
            {
                return results.CompiledAssembly;
            }
        }
    }

    /// <summary>
    /// Lives in the script AppDomain. It compiles scripts there and keeps their delegates keyed by
    /// the generated assembly name, which serves as the token for the calling domain.
    /// </summary>
    public class VDScriptLoader : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // A null lease never expires, so the proxy held by VDScriptManager stays usable for as
            // long as the domain exists.
            return null;
        }

        public VDScriptLoader()
        {
            CompilerErrors = new CompilerErrorCollection();
        }

        /// <summary>
        /// a_script must supply the other half of the partial class ScriptTransferer, with a static
        /// Transfer method taking Dictionary&lt;string, StringCollection&gt; and returning
        /// StringCollection. If it does not, compilation fails and an empty token is returned.
        /// </summary>
        public string LoadScript(string a_script, System.Collections.IList a_references)
        {
            string assemblyName = string.Empty;

            // clear errors
            if (CompilerErrors != null) { CompilerErrors.Clear(); }

            // create assembly
            VDScriptAssemblyFactory factory = new VDScriptAssemblyFactory();
            // The fixed wrapper exposes the script's Transfer method as a ScriptTransferDelegate
            // so the method can be looked up by name below.
            Assembly assembly = factory.CreateAssembly(a_references, a_script, @"
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CALBEREL.Atlas.VDir.Mapping;

public partial class ScriptTransferer : MarshalByRefObject
{
    public static ScriptTransferDelegate GetScriptTransferDelegate()
    {
        return new ScriptTransferDelegate(InternalTransfer);
    }

    public static StringCollection InternalTransfer(Dictionary<string, StringCollection> a_sourceColumns)
    {
        return Transfer(a_sourceColumns);
    }
}");
            if (assembly != null)
            {
                // The assembly's name becomes the token returned to the caller and the key into
                // m_transferDelegates.
                assemblyName = assembly.GetName().Name;
                Type scriptTransfererType = assembly.GetType("ScriptTransferer");

                if (scriptTransfererType != null)
                {
                    // obtain the script delegate object
                    ScriptTransferDelegate scriptTransferDelegate = scriptTransfererType.GetMethod("GetScriptTransferDelegate").Invoke(null, null) as ScriptTransferDelegate;

                    if (scriptTransferDelegate != null)
                    {
                        // add delegate to internal collection in the other AppDomain
                        m_transferDelegates.Add(assemblyName, scriptTransferDelegate);
                    }
                }
            }
            else
            {
                // save errors for main AppDomain
                CompilerErrors = factory.CompilerErrors;
            }

            // return the token the calling AppDomain (main AppDomain) will use for calling its method
            return assemblyName;
        }

        /// <summary>
        /// Holding the delegates here keeps the compiled assemblies in use until the script domain
        /// is unloaded.
        /// </summary>
        private readonly Dictionary<string, ScriptTransferDelegate> m_transferDelegates = new Dictionary<string, ScriptTransferDelegate>();

        /// <summary>
        /// The compile errors occurred while compiling the script.
        /// </summary>
        public CompilerErrorCollection CompilerErrors { get; private set; }

        /// <summary>
        /// Executes the loaded assembly.
        /// </summary>
        /// <param name="a_assemblyName">Assembly name</param>
        /// <param name="a_methodParams">Values</param>
        /// <returns>Results</returns>
        [SecurityPermission(SecurityAction.PermitOnly, Flags = SecurityPermissionFlag.Execution)]
        public StringCollection ExecuteAssembly(string a_assemblyName, Dictionary<string, StringCollection> a_methodParams)
        {
            // Under code access security, PermitOnly makes any script demand beyond execution fail
            // while this frame is on the stack. An unknown token throws KeyNotFoundException.
            return m_transferDelegates[a_assemblyName](a_methodParams);
        }
    }
    /// <summary>
    /// Owns one script AppDomain with its loader for mapping scripts, and creates short-lived
    /// domains for ExecuteScript.
    /// </summary>
    public class VDScriptManager : IDisposable
    {
        private AppDomain m_scriptDomain;
        private VDScriptLoader m_scriptLoader;
        private bool m_disposed = false;

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        ~VDScriptManager()
        {
            // Do not re-create the Dispose functionality here.
            Dispose(false);
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        /// <param name="a_disposing">true, if called from this class (not from the system!)</param>
        private void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                // The flag is set first, so a repeated Dispose does nothing. Only an explicit
                // Dispose unloads the domain; the finalizer path never calls Unload.
                m_disposed = true;
                if (a_disposing)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Creates the loader instance in a new AppDomain.
        /// </summary>
        /// <param name="a_domainName">The new AppDomain name.</param>
        private void CreateLoader(string a_domainName)
        {
            // A new loader replaces the previous domain, so every token from an earlier
            // LoadScripts stops working.
            Unload();

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = a_domainName;
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ShadowCopyFiles = "false";

            // The domain receives the current domain's evidence and no restricted permission set,
            // unlike the sandbox path in ExecuteScript.
            m_scriptDomain = AppDomain.CreateDomain(a_domainName, AppDomain.CurrentDomain.Evidence, setup);
            // VDScriptLoader's assembly must be loadable from ApplicationBase in order to create
            // the proxy.
            m_scriptLoader = (VDScriptLoader)m_scriptDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(VDScriptLoader).FullName);
        }

        /// <summary>
        /// Unloads the AppDomain if useful.
        /// </summary>
        private void Unload()
        {
            if (m_scriptDomain != null)
            {
                try
                {
                    // Unload failures are ignored, and the field is cleared in every case.
                    // m_scriptLoader keeps pointing into the unloaded domain.
                    AppDomain.Unload(m_scriptDomain);
                }
                catch (Exception)
                {
                }

                m_scriptDomain = null;
            }
        }

        /// <summary>
        /// Loads the scripts existing in a_mapping.
        /// </summary>
        /// <param name="a_name">AppDomain name.</param>
        /// <param name="a_mapping">Mapping with eventually multiple scripts.</param>
        public void LoadScripts(string a_name, Dictionary<string, VDMapping> a_mapping)
        {
            // An empty mapping returns before CreateLoader, so any previously loaded domain and
            // its tokens stay valid.
            if (a_mapping == null || a_mapping.Count == 0)
            {
                return;
            }

            string scriptDomain = String.Format("Script domain for '{0}' datasource", a_name);
            CreateLoader(scriptDomain);

            foreach (KeyValuePair<string, VDMapping> mapping in a_mapping)
            {
                foreach (VDMappingEntry entry in mapping.Value)
                {
                    // The strategy type is matched by exact string. The as-cast below then skips
                    // entries whose settings have a different class.
                    if (entry.TransferStrategySettings.StrategyType == "VDScriptTransferStrategy")
                    {
                        VDScriptTransferStrategySettings strategySettings = (entry.TransferStrategySettings as VDScriptTransferStrategySettings);
                        if (strategySettings != null)
                        {
                            // load script and compile it
                            string assemblyTokenName = m_scriptLoader.LoadScript(strategySettings.TransferFunctionSourceCode, m_references);
                            // The first failing script throws. Entries processed before it already
                            // carry tokens, and the domain stays loaded.
                            if (String.IsNullOrEmpty(assemblyTokenName))
                            {
                                m_compilerErrors = m_scriptLoader.CompilerErrors;
                                System.Text.StringBuilder errorStringBuilder = new System.Text.StringBuilder();
                                foreach (CompilerError error in m_scriptLoader.CompilerErrors)
                                {
                                    errorStringBuilder.Append(error.ErrorText + "\r\n");
                                }

                                throw new InvalidOperationException(String.Format("\r\nCompiler error(s) have occurred:\r\n\r\n {0}\r\n", errorStringBuilder.ToString()));
                            }
                            // ok, save the executing token name
                            strategySettings.ScriptAssemblyName = assemblyTokenName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes a script (for Unit tests)
        /// </summary>
        /// <param name="a_scriptSourceCode">The script source code to compile and execute.</param>
        /// <param name="a_methodParams">Parameters for the script.</param>
        public StringCollection ExecuteScript(string a_scriptSourceCode, Dictionary<String, StringCollection> a_methodParams)
        {
            AppDomain tempDomain = null;
            try
            {
                // Security concept: The script must be executed using restricted rights.
                // What does it mean:
                // If the script shall be executed within the service, 
                // the script will have the same rights as the service (mostly highest rights).
                // If the script shall be executed within a secondary AppDomain (no inheriting the security zones!).
                // The 'SecurityManager.IsGranted' delivers "true" in both cases (the above mentioned).
                // Assembly.Load() will deliver an assembly for ALL cases.
                //
                // To avoid misusing the service for executing malicious code and to prove
                // that the script runs in a secondary AppDomain the evidence will be examined
                // and the rights will be reduced (filtering unsafe security attributes).
                // Finally the AppDomain for compiling and running the script is created to keep
                // the service running from external attacks.

                bool assignedZoneFound = false;
                // Host evidence is checked first. Assembly evidence is consulted only if no
                // MyComputer zone was found there.
                System.Collections.IEnumerator iter = AppDomain.CurrentDomain.Evidence.GetHostEnumerator();
                
                // check the evidence for a security zone object
                iter.Reset();
                while (iter.MoveNext())
                {
                    object obj = iter.Current;
                    if (obj is System.Security.Policy.Zone)
                    {
                        Zone zone = (Zone)obj;
                        // Any zone other than MyComputer stops the search with the flag still
                        // false, which selects the sandbox below.
                        if (zone.SecurityZone != System.Security.SecurityZone.MyComputer)
                        {
                            // use the sandbox later
                            break;
                        }
                        assignedZoneFound = true;
                        break;
                    }
                }
                if (!assignedZoneFound)
                {
                    iter = AppDomain.CurrentDomain.Evidence.GetAssemblyEnumerator();
                    // check the evidence for a security zone object
                    iter.Reset();
                    while (iter.MoveNext())
                    {
                        object obj = iter.Current;
                        if (obj is System.Security.Policy.Zone)
                        {
                            Zone zone = (Zone)obj;
                            if (zone.SecurityZone != System.Security.SecurityZone.MyComputer)
                            {
                                // use the sandbox later
                                break;
                            }
                            assignedZoneFound = true;
                            break;
                        }
                    }
                }

                // With an Internet zone in the host evidence, the script runs in the sandbox. With
                // a MyComputer zone in either enumeration, it runs in a domain that copies the
                // current evidence and setup.
                if (assignedZoneFound)
                {
                    // create a temporary AppDomain using the evidence of the current AppDomain
                    tempDomain = AppDomain.CreateDomain("Temporary script domain", AppDomain.CurrentDomain.Evidence, AppDomain.CurrentDomain.SetupInformation);
                }
                else
                {
                    // create a new evidence
                    Evidence evidence = new Evidence();

                    // assign the local computer zone as host evidence
                    evidence.AddHostEvidence(new Zone(System.Security.SecurityZone.MyComputer));

                    // handle the sandbox...
                    System.Security.PermissionSet restrictedPermissions = SecurityManager.GetStandardSandbox(evidence);

                    // create some initial settings
                    AppDomainSetup setup = new AppDomainSetup();
                    // The sandbox domain gets only the base directory from the current setup, so
                    // the loader's assembly can still be found.
                    setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                    setup.ShadowCopyFiles = "false";

                    // create a new AppDomain using the restricted permission set
                    tempDomain = AppDomain.CreateDomain("Temporary script domain", evidence, setup, restrictedPermissions);

                }

                // create a temporary VDScriptLoader in the restricted environment
                VDScriptLoader scriptLoader = (VDScriptLoader)tempDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(VDScriptLoader).FullName);

                // compile the source to an assembly and get its name
                string tokenName = scriptLoader.LoadScript(a_scriptSourceCode, m_references);

                if (String.IsNullOrEmpty(tokenName))
                {
                    // The errors are stored before the throw so that callers can read
                    // CompilerErrors after catching the VDGeneralException produced by the outer
                    // catch.
                    m_compilerErrors = scriptLoader.CompilerErrors;
                    throw new InvalidOperationException("Compiler error(s) have occurred.");
                }

                // execute the loaded token name
                StringCollection result = new StringCollection();
                try
                {
                    result = scriptLoader.ExecuteAssembly(tokenName, a_methodParams);
                }
                catch (Exception e)
                {
                    // A runtime failure in the script does not throw. Its message becomes an entry
                    // of the result, so callers cannot tell it apart from script output.
                    result.Add(e.Message);
                }
                return result;
            }
            catch (Exception e)
            {
                throw new VDGeneralException(e);
            }
            finally
            {
                // The temporary domain is always unloaded, on success, compile failure or
                // exception, and unload errors are ignored.
                if (tempDomain != null)
                {
                    try
                    {
                        AppDomain.Unload(tempDomain);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Executes a precompiled script.
        /// </summary>
        /// <param name="a_assemblyName">Assembly name</param>
        /// <param name="a_methodParams">Values</param>
        /// <returns>Results</returns>
        public StringCollection ExecuteAssembly(string a_assemblyName, Dictionary<string, StringCollection> a_methodParams)
        {
            // LoadScripts must have run with a non-empty mapping first. Until then m_scriptLoader
            // is null, and after Dispose it refers to an unloaded domain.
            return m_scriptLoader.ExecuteAssembly(a_assemblyName, a_methodParams);
        }

        /// <summary>
        /// Holds the errors of the most recent failed compile. A later successful compile leaves it
        /// unchanged.
        /// </summary>
        private CompilerErrorCollection m_compilerErrors = new CompilerErrorCollection();

        /// <summary>
        /// Adds a reference.
        /// </summary>
        /// <remarks>For test purposes, the CSharpScriptEditor must reference the assembly too.</remarks>
        /// <param name="a_referenceToDll">Filename of the referenced assembly.</param>
        public void AddReference(string a_referenceToDll)
        {
            // Duplicates are ignored. A reference applies only to LoadScripts and ExecuteScript
            // calls made after it is added.
            if (!m_references.Contains(a_referenceToDll))
            {
                m_references.Add(a_referenceToDll);
            }
        }

        /// <summary>
        /// The compiler errors.
        /// </summary>
        public CompilerErrorCollection CompilerErrors
        {
            get
            {
                return m_compilerErrors;
            }
        }

        /// <summary>
        /// This one list is passed to every compile, both for loaded mappings and for
        /// ExecuteScript.
        /// </summary>
        private System.Collections.IList m_references = new System.Collections.ArrayList();
    }
}
