/*
 * Registers and unregisters this executable as an out-of-process COM server, together with the
 * XpSyncInterface assembly, its type library and the registry entries for its three interfaces.
 * Register runs assembly registration, then RegasmRegisterLocalServer, which swaps the class's
 * InprocServer32 entry for a LocalServer32 entry pointing at this file, and then
 * RegisterInterface. Unregister undoes these steps in reverse order. Methods ending in 64 do the
 * same work through the 64-bit registry view. Register, Unregister and the steps they call discard
 * every exception, so callers get no sign of failure.
 */
using CALBEREL.Atlas.XPhoneConnector;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookOM
{
    internal class COMHelper
    {
        static string assemblyInGac =
            "XpSyncInterface, Version={0}, Culture=neutral, PublicKeyToken=0d07cab8920054bf";
        
        /// <summary>
        /// Returns an HRESULT; RegisterInterface passes it to ThrowExceptionForHR, while
        /// RegisterInterface64 ignores it.
        /// </summary>
        [DllImport("oleaut32.dll")]
        private static extern int RegisterTypeLib(
              [MarshalAs(UnmanagedType.Interface)] object ptlib,
              [MarshalAs(UnmanagedType.BStr)] string szFullPath,
              [MarshalAs(UnmanagedType.BStr)] string szHelpDir);

        /// <summary>
        /// Methods map to vtable slots in declaration order after IUnknown's. SaveAllChanges is the
        /// only member called, so it depends on all nine members above it staying in place.
        /// </summary>
        [ComImport, Guid("00020406-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ICreateTypeLib
        {
            IntPtr CreateTypeInfo([MarshalAs(UnmanagedType.LPWStr)] string szName, System.Runtime.InteropServices.ComTypes.TYPEKIND tkind);
            void SetName([MarshalAs(UnmanagedType.LPWStr)] string szName);
            void SetVersion(short wMajorVerNum, short wMinorVerNum);
            void SetGuid(ref Guid guid);
            void SetDocString([MarshalAs(UnmanagedType.LPWStr)] string szDoc);
            void SetHelpFileName([MarshalAs(UnmanagedType.LPWStr)] string szHelpFileName);
            void SetHelpContext(int dwHelpContext);
            void SetLcid(int lcid);
            void SetLibFlags(uint uLibFlags);
            void SaveAllChanges();
        }

        #region x86
        /// <summary>
        /// Loads this assembly from its file and registers it with SetCodeBase. If that throws, the
        /// local-server and interface steps are skipped. Those two steps each catch their own
        /// errors, so a failure in one doesn't stop the other.
        /// </summary>
        public static void Register(Type t)
        {
            try
            {
                // Create an object for the current assembly 
                Assembly asm = System.Reflection.Assembly.LoadFile(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();

                rs.RegisterAssembly(asm, AssemblyRegistrationFlags.SetCodeBase);

                RegasmRegisterLocalServer(t);
                RegisterInterface();
            }
            catch
            {
            }
        }

        /// <summary>
        /// If unregistering this assembly throws, the interface cleanup and the CLSID deletion are
        /// skipped.
        /// </summary>
        public static void Unregister(Type t)
        {
            try
            {
                // Create an object for the current assembly 
                Assembly asm = System.Reflection.Assembly.LoadFile(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();
                rs.UnregisterAssembly(asm);

                UnRegisterInterface();
                RegasmUnregisterLocalServer(t);
            }
            catch
            {
            }
        }

        private static bool Is32Bit()
        {
            AssemblyName name = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().ToString());
            return name.ProcessorArchitecture == ProcessorArchitecture.X86;
        }

        public static void RegasmRegisterLocalServer(Type t)
        {
            try
            {
                //Register the assembly so that it can be started from outside of Visual Studio (from Outook)
                GuardNullType(t, "t");
                // The braced 'B' format matches CLSID key names, such as
                // {df707277-7283-44cf-8ff5-057ce04efd58}.
                RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + t.GUID.ToString("B"), true);
                try
                {
                    // Does nothing when the class key doesn't exist yet, so this must run after
                    // RegisterAssembly.
                    if (classKey != null)
                    {
                        // Throws if InprocServer32 is absent, for example on a repeated run after
                        // it was removed. The outer catch then skips writing LocalServer32.
                        classKey.DeleteSubKeyTree("InprocServer32");
                        using (RegistryKey serverKey = classKey.CreateSubKey("LocalServer32"))
                        {
                            if (serverKey != null)
                                serverKey.SetValue("", Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
                        }
                    }
                }
                finally
                {
                    if (classKey != null)
                        classKey.Dispose();
                }
            }
            catch
            {
            }
        }

        private static void RegisterInterface()
        {
            try
            {
                // Uses the process's current directory, not the assembly's folder, for the .tlb
                // file written below.
                string path = Path.Combine(Environment.CurrentDirectory, "XpSyncInterface.tlb");
                Assembly asm = System.Reflection.Assembly.Load(string.Format(assemblyInGac, Assembly.GetExecutingAssembly().GetName().Version));

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();

                rs.RegisterAssembly(asm, AssemblyRegistrationFlags.SetCodeBase);

                cls_TLBCreatorNotifySink sink = new cls_TLBCreatorNotifySink();
                TypeLibConverter exp = new TypeLibConverter();
                // Exports the interface assembly to a type library object. SaveAllChanges then
                // writes it to path, and this happens before RegisterTypeLib records that path.
                object typeLib = exp.ConvertAssemblyToTypeLib(asm, path, TypeLibExporterFlags.None, sink);
                ((ICreateTypeLib)typeLib).SaveAllChanges();
                // A failing HRESULT throws here and skips the three interface registrations.
                Marshal.ThrowExceptionForHR(RegisterTypeLib(typeLib, path, null));
                RegisterInterfaceHelper(typeof(IC4BGroupWareSync));
                RegisterInterfaceHelper(typeof(IC4BGroupWareSyncEvents));
                RegisterInterfaceHelper(typeof(IC4BGroupWareInstall));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates HKCR\Interface\{iid} when it is absent. It then sets the key's default value to
        /// the type name, its TypeLib subkey to the fixed type-library ID, and both ProxyStubClsid
        /// subkeys to the same fixed CLSID.
        /// </summary>
        private static void RegisterInterfaceHelper(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                if (Registry.ClassesRoot.OpenSubKey(@"Interface\" + t.GUID.ToString("B"), true) == null)
                {
                    Registry.ClassesRoot.CreateSubKey(@"Interface\" + t.GUID.ToString("B"));
                }
                // The key is opened again with write access because the result of CreateSubKey
                // above isn't kept.
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"Interface\" + t.GUID.ToString("B"), true))
                {
                    // The default value is the CLR type's short name, for example
                    // IC4BGroupWareSync.
                    key.SetValue("", t.Name);
                    using (RegistryKey subKey = key.CreateSubKey("TypeLib"))
                    {
                        if (subKey != null)
                            subKey.SetValue("", "{B441DAC1-4954-4BDE-B4F3-3186D89259EE}", RegistryValueKind.String);
                    }
                    using (RegistryKey subKey = key.CreateSubKey("ProxyStubClsid"))
                    {
                        if (subKey != null)
                            subKey.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
                    }
                    using (RegistryKey subKey = key.CreateSubKey("ProxyStubClsid32"))
                    {
                        if (subKey != null)
                            subKey.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the class's whole CLSID key, including LocalServer32; a missing key throws and
        /// is ignored.
        /// </summary>
        public static void RegasmUnregisterLocalServer(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unregisters the interface assembly under the same versioned strong name used at
        /// registration, then removes each interface key. A load failure skips the key removal.
        /// </summary>
        private static void UnRegisterInterface()
        {
            try
            {
                Assembly asm = System.Reflection.Assembly.Load(string.Format(assemblyInGac, Assembly.GetExecutingAssembly().GetName().Version));

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();

                rs.UnregisterAssembly(asm);
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareSync));
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareSyncEvents));
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareInstall));
            }
            catch
            {
            }
        }

        private static void UnRegisterInterfaceHelper(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                Registry.ClassesRoot.DeleteSubKeyTree(@"Interface\" + t.GUID.ToString("B"));
            }
            catch
            {
            }
        }
        #endregion


        #region x64
        
        /// <summary>
        /// Same steps as RegasmRegisterLocalServer, but through the 64-bit registry view, so a
        /// 32-bit process writes to the 64-bit keys rather than the redirected ones.
        /// </summary>
        public static void RegasmRegisterLocalServer64(Type t)
        {
            try
            {
                //Register the assembly so that it can be started from outside of Visual Studio (from Outook)
                GuardNullType(t, "t");
                RegistryKey classKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64).OpenSubKey(@"CLSID\" + t.GUID.ToString("B"), true);
                try
                {
                    if (classKey != null)
                    {
                        classKey.DeleteSubKeyTree("InprocServer32");
                        using (RegistryKey serverKey = classKey.CreateSubKey("LocalServer32"))
                        {
                            if (serverKey != null)
                                serverKey.SetValue("", Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
                        }
                    }
                }
                finally
                {
                    if (classKey != null)
                        classKey.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike RegisterInterface, it calls no SaveAllChanges and ignores the HRESULT from
        /// RegisterTypeLib, so the three interface helpers run whatever that result is.
        /// </summary>
        private static void RegisterInterface64()
        {
            try
            {
                // Uses the same current-directory path and versioned strong name as
                // RegisterInterface.
                string path = Path.Combine(Environment.CurrentDirectory, "XpSyncInterface.tlb");
                Assembly asm = System.Reflection.Assembly.Load(string.Format(assemblyInGac, Assembly.GetExecutingAssembly().GetName().Version));

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();

                rs.RegisterAssembly(asm, AssemblyRegistrationFlags.SetCodeBase);

                cls_TLBCreatorNotifySink sink = new cls_TLBCreatorNotifySink();
                TypeLibConverter exp = new TypeLibConverter();
                RegisterTypeLib(exp.ConvertAssemblyToTypeLib(asm, path, TypeLibExporterFlags.None, sink), path, null);
                RegisterInterfaceHelper64(typeof(IC4BGroupWareSync));
                RegisterInterfaceHelper64(typeof(IC4BGroupWareSyncEvents));
                RegisterInterfaceHelper64(typeof(IC4BGroupWareInstall));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the same values as RegisterInterfaceHelper, but in the 64-bit view, and skips
        /// them when the key still can't be opened.
        /// </summary>
        private static void RegisterInterfaceHelper64(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                RegistryKey OpK = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                if (OpK.OpenSubKey(@"Interface\" + t.GUID.ToString("B"), true) == null)
                {
                    OpK.CreateSubKey(@"Interface\" + t.GUID.ToString("B"));
                    // The key below is opened from a fresh base key, so closing this one here
                    // doesn't affect the later steps.
                    OpK.Close();
                }
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64).OpenSubKey(@"Interface\" + t.GUID.ToString("B"), true))
                {
                    if (key != null)
                    {
                        key.SetValue("", t.Name);
                        using (RegistryKey subKey = key.CreateSubKey("TypeLib"))
                        { subKey?.SetValue("", "{B441DAC1-4954-4BDE-B4F3-3186D89259EE}", RegistryValueKind.String); }
                        using (RegistryKey subKey = key.CreateSubKey("ProxyStubClsid"))
                        { subKey?.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String); }
                        using (RegistryKey subKey = key.CreateSubKey("ProxyStubClsid32"))
                        { subKey?.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String); }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the class's CLSID tree in the 64-bit view; a missing key throws and is ignored.
        /// </summary>
        public static void RegasmUnregisterLocalServer64(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64).DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B"));
            }
            catch
            {
            }
        }

        private static void UnRegisterInterface64()
        {
            try
            {
                Assembly asm = System.Reflection.Assembly.Load(string.Format(assemblyInGac, Assembly.GetExecutingAssembly().GetName().Version));

                // Create an object for the registration service class 
                RegistrationServices rs = new RegistrationServices();
                
                // If the interface assembly fails to load, the 64-bit interface keys are not
                // removed.
                rs.UnregisterAssembly(asm);
                UnRegisterInterfaceHelper64(typeof(IC4BGroupWareSync));
                UnRegisterInterfaceHelper64(typeof(IC4BGroupWareSyncEvents));
                UnRegisterInterfaceHelper64(typeof(IC4BGroupWareInstall));
            }
            catch
            {
            }
        }

        private static void UnRegisterInterfaceHelper64(Type t)
        {
            try
            {
                GuardNullType(t, "t");
                // Removes the interface key from the 64-bit view; a missing key throws and is
                // ignored.
                RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64).DeleteSubKeyTree(@"Interface\" + t.GUID.ToString("B"));
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        /// <summary>
        /// Throws ArgumentException for a null type. Each caller's catch absorbs it, so that step
        /// simply does nothing.
        /// </summary>
        private static void GuardNullType(Type t, string param)
        {
            if (t == null)
                throw new ArgumentException("The CLR type must be specified.", param);
        }
    }

    /// <summary>
    /// Export sink that ignores every event and returns null from ResolveRef for each referenced
    /// assembly.
    /// </summary>
    internal class cls_TLBCreatorNotifySink : ITypeLibExporterNotifySink
    {
        #region ITypeLibExporterNotifySink Member

        public void ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
        {
        }

        public object ResolveRef(Assembly assembly)
        {
            return null;
        }
        #endregion
    }
}
