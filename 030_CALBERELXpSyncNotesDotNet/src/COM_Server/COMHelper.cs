/*
 * Registers and unregisters this executable as an out-of-process COM server, together with
 * XpNotesCOMClient.dll and XpSyncInterface.dll, which must sit in the same directory. Register
 * registers the executing assembly with a code base and rewrites its class key from InprocServer32
 * to LocalServer32. It then registers the Notes client assembly, exports and registers a type
 * library from XpSyncInterface.dll, and writes Interface keys for five interfaces. Unregister
 * removes the Interface keys first, then unregisters the assemblies and deletes the class key.
 * Each helper catches its own exceptions, and their bool results are ignored, so a failed helper
 * does not stop later steps; only a failure in the inline registration of the executing assembly
 * aborts the rest.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.XpNotesCOMClient;

namespace CALBEREL.XpSyncNotesDotNet.COM_Server
{
    internal class COMHelper
    {
        #region imports
        /// <summary>
        /// The native function returns an HRESULT, received here as a plain int and turned into an
        /// exception by Marshal.ThrowExceptionForHR at the call site.
        /// </summary>
        [DllImport("oleaut32.dll", EntryPoint = "RegisterTypeLib")]
        static extern int RegisterTypeLib(
            [MarshalAs(UnmanagedType.Interface)] object ptlib,
            [MarshalAs(UnmanagedType.BStr)]string szFullPath,
            [MarshalAs(UnmanagedType.BStr)]string szHelpDir);

        /// <summary>
        /// Declared so the exported type library object can be cast and SaveAllChanges called.
        /// Because an IUnknown-based interface binds by vtable slot, the methods must keep exactly
        /// this order; removing or reordering one would call the wrong native slot.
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
        #endregion

        private static string assemblyInGac =
            "XpSyncInterface, Version={0}, Culture=neutral, PublicKeyToken=0d07cab8920054bf";

        #region private methods

        #region ComRegisterFunction
        /// <summary>
        /// Order matters: RegisterAssembly writes InprocServer32 entries under the class key, and
        /// RegasmRegisterLocalServer then replaces them with LocalServer32. Running them the other
        /// way round would put the InprocServer32 entry back.
        /// </summary>
        public static void Register(Type t)
        {
            try
            {
                Assembly m_asm = Assembly.LoadFile(Assembly.GetExecutingAssembly().Location);
                
                RegistrationServices reg = new RegistrationServices();
                reg.RegisterAssembly(m_asm, AssemblyRegistrationFlags.SetCodeBase);

                RegasmRegisterLocalServer(t);

                RegisterNotesCOMClient();

                RegisterTypeLib();

                RegisterInterface();
            }
            catch (Exception ex)
            {
                // Produces, for example, "Register ERR " followed by the exception's full ToString
                // text, stack trace included.
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
        }

        #endregion

        #region ComUnregisterFunction
        /// <summary>
        /// Each helper catches its own errors, so only a throw from the inline UnregisterAssembly
        /// of the executing assembly skips the class-key deletion and the Notes client step.
        /// </summary>
        public static void Unregister(Type t)
        {
            try
            {
                UnregisterInterface();

                UnregisterTypeLib();

                Assembly m_asm = Assembly.LoadFile(Assembly.GetExecutingAssembly().Location);
                
                RegistrationServices reg = new RegistrationServices();
                reg.UnregisterAssembly(m_asm);

                RegasmUnregisterLocalServer(t);

                UnregisterNotesCOMClient();
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
        }
        #endregion

        #region NotesCOMClientRegister

        public static bool RegisterNotesCOMClient()
        {
            try
            {
                // The Notes client DLL is looked up beside the executing assembly; if it is
                // absent, LoadFile throws, the error is logged and false is returned.
                Assembly m_asm = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "XpNotesCOMClient.dll"));

                RegistrationServices reg = new RegistrationServices();
                reg.RegisterAssembly(m_asm, AssemblyRegistrationFlags.SetCodeBase);
                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
            return false;
        }
        #endregion

        #region NotesCOMClientUnregister
        /// <summary>
        /// Uses the same path rule as RegisterNotesCOMClient and the same false-on-error result.
        /// </summary>
        public static bool UnregisterNotesCOMClient()
        {
            try
            {
                Assembly m_asm = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "XpNotesCOMClient.dll"));

                RegistrationServices reg = new RegistrationServices();
                reg.UnregisterAssembly(m_asm);
                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
            return false;
        }
        #endregion

        #region Register / Unregister Com Server
        /// <summary>
        /// Turns the class registration into an out-of-process one: the CLSID key loses
        /// InprocServer32 and gains LocalServer32, whose default value is the path of the executing
        /// assembly. Every error, including a null type, is discarded silently.
        /// </summary>
        public static void RegasmRegisterLocalServer(Type t)
        {
            try
            {
                GuardNullType(t, "t");

                // Builds the braced form, e.g. a GUID 11111111-2222-3333-4444-555555555555 gives
                // CLSID\{11111111-2222-3333-4444-555555555555}. The key is opened writable and is
                // null when it does not exist, in which case nothing changes.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(string.Format("CLSID\\{0}", ("{" + t.GUID.ToString() + "}")), true);
                try
                {
                    if (key != null)
                    {
                        // InprocServer32 must exist here: DeleteSubKeyTree throws when it is
                        // missing, and LocalServer32 is then not written.
                        key.DeleteSubKeyTree("InprocServer32");
                        using (RegistryKey subkey = key.CreateSubKey("LocalServer32"))
                        {
                            if (subkey != null)
                            {
                                subkey.SetValue("", Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
                            }
                        }
                    }
                }
                finally
                {
                    if (key != null)
                    {
                        ((IDisposable)key).Dispose();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Throws ArgumentException carrying the given parameter name; every caller discards it in
        /// an empty catch block.
        /// </summary>
        private static void GuardNullType(Type t, string param)
        {
            if (t == null)
            {
                throw new ArgumentException("The CLR type must be specified.", param);
            } 
        }

        #endregion

        #region Register / Unregister TypeLib

        /// <summary>
        /// Expects XpSyncInterface.dll next to the executing assembly and writes
        /// XpSyncInterface.tlb into the same directory, so that directory must be writable.
        /// </summary>
        protected static bool RegisterTypeLib()
        {
            try
            {
                string curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string tlb = Path.Combine(curDir, "XpSyncInterface.tlb");
                string dll = Path.Combine(curDir, "XpSyncInterface.dll");

                Assembly m_asm = Assembly.LoadFile(dll);

                RegistrationServices reg = new RegistrationServices();
                reg.RegisterAssembly(m_asm, AssemblyRegistrationFlags.SetCodeBase);

                cls_TLBCreatorNotifySink sink = new cls_TLBCreatorNotifySink();
                TypeLibConverter tLConverter = new TypeLibConverter();
                // Generates a type library from XpSyncInterface.dll, saves it to the tlb path and
                // registers it there. The sink resolves no referenced assemblies.
                object typeLib = tLConverter.ConvertAssemblyToTypeLib(m_asm, tlb, TypeLibExporterFlags.None, sink);
                ((ICreateTypeLib)typeLib).SaveAllChanges();
                // A negative HRESULT from the native RegisterTypeLib becomes an exception, which
                // is logged below, and false is returned; no help directory is passed.
                Marshal.ThrowExceptionForHR(RegisterTypeLib(typeLib, tlb, null));

                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
            return false;
        }

        /// <summary>
        /// Unregisters the XpSyncInterface.dll assembly from the same directory; the .tlb file on
        /// disk is left untouched.
        /// </summary>
        protected static bool UnregisterTypeLib()
        {
            try
            {
                string curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string dll = Path.Combine(curDir, "XpSyncInterface.dll");
                Assembly m_asm = Assembly.LoadFile(dll);

                RegistrationServices reg = new RegistrationServices();
                reg.UnregisterAssembly(m_asm);

                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
            return false;
        }
        #endregion

        #region Register / Remove Interface

        /// <summary>
        /// Each helper call swallows its own errors, so this returns true even when individual
        /// Interface keys were not written.
        /// </summary>
        protected static bool RegisterInterface()
        {
            try
            {
                RegisterInterfaceHelper(typeof(IC4BGroupWareSyncNotes));
                RegisterInterfaceHelper(typeof(IC4BGroupWareSync));
                RegisterInterfaceHelper(typeof(IC4BGroupWareSyncEvents));
                RegisterInterfaceHelper(typeof(IC4BGroupWareInstall));
                RegisterInterfaceHelper(typeof(IXPCti));

                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} ERR {1}", MethodInfo.GetCurrentMethod().Name, ex);
                Log.Write.ERROR(error);
            }
            return false;
        }

        private static void RegisterInterfaceHelper(Type t)
        {
            try
            {
                GuardNullType(t, "t");

                // Creates Interface\{IID} if it is absent, so the writable open below finds it;
                // the "B" format gives the braced, hyphenated GUID.
                if (Registry.ClassesRoot.OpenSubKey("Interface\\" + t.GUID.ToString("B"), true) == null)
                    Registry.ClassesRoot.CreateSubKey("Interface\\" + t.GUID.ToString("B"));

                using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey("Interface\\" + t.GUID.ToString("B"), true))
                {
                    // The default value is the interface's CLR name without its namespace.
                    rk.SetValue("", t.Name);

                    // The interface is pointed at a fixed type library id, not at one read from
                    // the exported library.
                    using (RegistryKey skrk = rk.CreateSubKey("TypeLib"))
                    {
                        if (skrk != null)
                        {
                            skrk.SetValue("", "{B441DAC1-4954-4BDE-B4F3-3186D89259EE}", RegistryValueKind.String); /* Typelib CAS*/
                        }
                    }

                    // ProxyStubClsid and ProxyStubClsid32 both receive the same fixed class id,
                    // which COM uses to marshal calls on this interface across processes.
                    using (RegistryKey skrk = rk.CreateSubKey("ProxyStubClsid"))
                    {
                        if (skrk != null)
                        {
                            skrk.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
                        }
                    }

                    using (RegistryKey skrk = rk.CreateSubKey("ProxyStubClsid32"))
                    {
                        if (skrk != null)
                        {
                            skrk.SetValue("", "{00020424-0000-0000-C000-000000000046}", RegistryValueKind.String);
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Deletes the whole class key, LocalServer32 included; a missing key makes
        /// DeleteSubKeyTree throw, and that exception is discarded.
        /// </summary>
        public static void RegasmUnregisterLocalServer(Type t)
        {
            try
            {
                GuardNullType(t, "t");

                Registry.ClassesRoot.DeleteSubKeyTree(string.Format("CLSID\\{0}", ("{" + t.GUID.ToString() + "}")));
            }
            catch
            { }
        }

        /// <summary>
        /// The order differs from RegisterInterface, but each deletion is independent; because the
        /// helpers discard their errors, absent keys still yield true.
        /// </summary>
        protected static bool UnregisterInterface()
        {
            try
            {
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareSync));
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareSyncEvents));
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareInstall));
                UnRegisterInterfaceHelper(typeof(IC4BGroupWareSyncNotes));
                UnRegisterInterfaceHelper(typeof(IXPCti));

                return true;
            }
            catch { }
            return false;
        }

        private static void UnRegisterInterfaceHelper(Type t)
        {
            try
            {
                GuardNullType(t, "t");

                // Removes the whole Interface\{IID} subtree, including the TypeLib and proxy/stub
                // subkeys.
                Registry.ClassesRoot.DeleteSubKeyTree("Interface\\" + t.GUID.ToString("B"));
            }
            catch
            { }
        }

        #endregion

        #endregion //private methods
    }

    #region helper classes
    /// <summary>
    /// Passed to ConvertAssemblyToTypeLib, which requires a sink; exporter warnings and messages
    /// sent to ReportEvent are dropped without logging.
    /// </summary>
    internal class cls_TLBCreatorNotifySink : ITypeLibExporterNotifySink
    {
        public void ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
        {
        }

        public object ResolveRef(System.Reflection.Assembly assembly)
        {
            return null;
        }
    }
    #endregion
}
