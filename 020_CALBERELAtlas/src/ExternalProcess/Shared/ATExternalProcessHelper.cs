using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System;
using System.ServiceModel.Channels;
using Microsoft.Win32;

namespace CALBEREL.Atlas.ExternalProcess.Shared
{
    public class ATExternalProcessHelper
    {
        #region  -----   Public Methods   -----

        public const string AddressTemplate = "net.pipe://localhost/AtlasExtProc{0}";

        /// <summary>
        /// Erstellt eine Instanz vom Typ System.ServiceModel.Channels.Binding.
        /// </summary>
        /// <returns>System.ServiceModel.Channels.Binding</returns>
        public static Binding CreateBinding()
        {
            // The security mode is read from registry value NamedPipeSecurityMode, current user
            // first, then local machine, with Transport as the default. Host and client need
            // matching modes to connect.
            NetNamedPipeSecurityMode securityMode = (NetNamedPipeSecurityMode)ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\ClientConnectionConfig\\", "NamedPipeSecurityMode", (int)NetNamedPipeSecurityMode.Transport, RegistryView.Default);
            NetNamedPipeBinding binding = new NetNamedPipeBinding(securityMode);

            // All size quotas are raised to Int32.MaxValue, so message size is bounded by memory.
            // The other side needs equal quotas to accept large messages.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            return binding;
        }

        /// <summary>
        /// Erstellt eine Pipe-Adresse.
        /// </summary>
        /// <param name="a_baseName">Haupt-Name der Adresse.</param>
        /// <param name="a_addressExtension">Erweiterung zum Haupt-Name (kann auch leer sein).</param>
        /// <returns></returns>
        public static string CreateAddress(string a_baseName, string a_addressExtension)
        {
            // The extension is appended without a separator, and a null extension appends nothing.
            return CreateAddress(a_baseName) + a_addressExtension;
        }

        /// <summary>
        /// Erstellt eine Pipe-Adresse.
        /// </summary>
        private static string CreateAddress(string a_baseName)
        {
            // Any base name containing "://" is used unchanged as a complete URI. A null base name
            // throws here.
            if (a_baseName.Contains("://"))
            {
                return a_baseName;
            }
            else
            {
                string tempAddress;
                tempAddress = string.Format(ATExternalProcessHelper.AddressTemplate, a_baseName);
                return tempAddress;
            }
        }

        /// <summary>
        /// Erstellt eine Instanz von dem übergebenen Typ.
        /// </summary>
        /// <param name="a_creationType">The type of the creation.</param>
        public static object CreateInstanceOfType(Type a_creationType)
        {
            // Requires a public parameterless constructor; otherwise Activator throws
            // MissingMethodException.
            object createdInstance = Activator.CreateInstance(a_creationType);
            return createdInstance;
        }

        /// <summary>
        /// Deserialisiert eine byte[] Array in ein Objekt vom übegebenen Typ.
        /// </summary>
        /// <typeparam name="T">Zu erstellender Objekttyp.</typeparam>
        /// <param name="a_byteArray">byte[] Array zum deserialisieren.</param>
        /// <returns>Objekt vom übergebenen Typ.</returns>
        public static T DeserializeFromByteArray<T>(byte[] a_byteArray)
        {
            T desObject = default(T);
            try
            {
                // Null, empty, unreadable or wrongly typed input all yield default(T), which
                // callers cannot tell apart from a serialized default.
                if (a_byteArray != null && a_byteArray.Length > 0)
                {
                    using (MemoryStream memoryStream = new MemoryStream(a_byteArray))
                    {
                        var formatter = new BinaryFormatter();
                        desObject = (T)formatter.Deserialize(memoryStream);
                    }
                }
            }
            catch (Exception)
            {
            }
            return desObject;
        }

        /// <summary>
        /// Serialisiert das übergebenen Objekt in ein byte[] Array.
        /// </summary>
        /// <param name="a_object">Zu serialisierendes Objekt.</param>
        /// <returns>Erzeugtes byte[] Array.</returns>
        public static byte[] SerializeToByteArray(object a_object)
        {
            // Null maps to null, matching DeserializeFromByteArray, which returns default for
            // null. Non-serializable objects throw from Serialize.
            if (a_object == null)
            {
                return null;
            }
            
            byte[] binaryArray;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(memoryStream, a_object);
                binaryArray = memoryStream.ToArray();
            }
            return binaryArray;
        }

        /// <summary>
        /// Generiert den Namen einer neuen Connection.
        /// </summary>
        /// <returns>Connection-Name</returns>        
        public static string CreateConnectionNameId()
        {
            // Default format: 36 lowercase characters with hyphens, unique per call.
            return Guid.NewGuid().ToString();
        }

        #endregion -----   Public Methods   -----
    }
}
