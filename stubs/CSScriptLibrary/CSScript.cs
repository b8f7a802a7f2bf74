// Stand-in for CS-Script's CSScriptLibrary (not served): the members that 135's dial-parameter script engine
// calls. CSScript.CompileCode compiles the C# text with the framework's CodeDom C# compiler (csc on .NET
// Framework, mcs on Mono) into an assembly file under the temp folder and returns its path; AsmHelper loads that
// file and calls a static method named "Type.Method". The assembly is loaded into the calling AppDomain.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public static class CSScript
    {
        /// <summary>
        /// When set, scripts are compiled against every assembly loaded in the host's AppDomain.
        /// </summary>
        public static bool ShareHostRefAssemblies { get; set; }

        /// <summary>
        /// Compiles the script text and returns the path of the compiled assembly. Compiler errors are thrown
        /// as one exception whose message has a line "file(line,column): error CSnnnn: text" per error.
        /// </summary>
        public static string CompileCode(string scriptText)
        {
            var options = new CompilerParameters
            {
                GenerateExecutable = false,
                GenerateInMemory = false,
                OutputAssembly = Path.Combine(Path.GetTempPath(), "CSScript." + Guid.NewGuid().ToString("N") + ".dll"),
                TempFiles = new TempFileCollection(Path.GetTempPath(), false),
            };

            var references = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "System", "System.dll" }, { "System.Core", "System.Core.dll" } };
            if (ShareHostRefAssemblies)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !String.IsNullOrEmpty(a.Location)))
                {
                    var name = assembly.GetName().Name;
                    if (name != "mscorlib" && !references.ContainsKey(name))
                        references[name] = assembly.Location;
                }
            }
            options.ReferencedAssemblies.AddRange(references.Values.ToArray());

            using (var provider = new CSharpCodeProvider())
            {
                var results = provider.CompileAssemblyFromSource(options, scriptText);
                var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                if (errors.Count > 0)
                    throw new ApplicationException(String.Join(Environment.NewLine, errors.Select(e => $"{e.FileName}({e.Line},{e.Column}): error {e.ErrorNumber}: {e.ErrorText}")));
                return results.PathToAssembly;
            }
        }
    }

    /// <summary>
    /// Loads a compiled script assembly and invokes its static methods.
    /// </summary>
    public class AsmHelper : IDisposable
    {
        private readonly Assembly m_assembly;

        static AsmHelper()
        {
            // The script is loaded from bytes, so its references to host assemblies are matched against the
            // assemblies already loaded.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == e.Name);
        }

        /// <param name="asmFile">Compiled script assembly.</param>
        /// <param name="domainName">Not used: the stand-in loads into the calling AppDomain.</param>
        /// <param name="deleteOnExit">Delete the assembly file when the process exits.</param>
        public AsmHelper(string asmFile, string domainName, bool deleteOnExit)
        {
            // Loaded from bytes so that the file stays free to be deleted.
            m_assembly = Assembly.Load(File.ReadAllBytes(asmFile));
            if (deleteOnExit)
            {
                AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                {
                    try { File.Delete(asmFile); } catch { }
                };
            }
        }

        /// <summary>
        /// Invokes the static method "Type.Method" with the given arguments; an exception thrown by the
        /// method is rethrown as it is.
        /// </summary>
        public object Invoke(string methodName, params object[] list)
        {
            int dot = methodName.LastIndexOf('.');
            var type = m_assembly.GetType(methodName.Substring(0, dot), true);
            var method = type.GetMethod(methodName.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (method == null)
                throw new MissingMethodException(type.FullName, methodName.Substring(dot + 1));
            try
            {
                return method.Invoke(null, list);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public void Dispose()
        {
        }
    }
}
