/*
 * Builds WCF channel factories for the client, either from an external WCF configuration file or
 * from bindings set up in code. The code route is keyed by endpoint name. The public methods first
 * look for the client config file; if one is found, the factory comes from
 * ATWcfConfigurationGenerator and the optional ATClientConnectoParam is not used. Otherwise
 * CreateBinding and CreateEndpointIdentity build the binding and server identity for that endpoint
 * name. The plain and duplex paths match except for how the config file is located and the
 * callback object the duplex factory takes.
 */
using CALBEREL.Atlas.Net;
using System;
using System.Configuration;
using System.IO;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
namespace CALBEREL.Atlas.Connection
{
    internal static class ATWcfChannelFactory
    {
        #region Public Functions

        // ------------------------------------------------------------------------------------------------
        public static ChannelFactory<TContract> CreateChannel<TContract>(string a_endpointName, Uri a_endpointUri, ATClientConnectoParam a_param = null)
        {
            ChannelFactory<TContract> __retVal;
            // This path only counts as usable when it is non-empty and the file exists on disk;
            // the duplex method below relies on GetConfigFileIfExists and checks only for an empty
            // result.
            string __configFile = ATWcfClientConfigfile.GetConfigFile();

            if (!string.IsNullOrEmpty(__configFile) && File.Exists(__configFile))
            {
                AtlasCltLog.Connection.TRACE("Die WCF-Konfigurationsdatei {0} wird geladen", __configFile);
                // A file-based factory takes its binding and identity entirely from the file, so
                // a_param, including its SendTimeout, has no effect here.
                __retVal = CreateChannelByConfigFile<TContract>(__configFile, a_endpointName, a_endpointUri);
            }
            else
            {
                AtlasCltLog.Connection.TRACE("Die WCF-Konfigurationsdatei {0} ist nicht vorhanden - Standardkonfiguration wird verwendet", __configFile);
                __retVal = CreateChannelByCode<TContract>(a_endpointName, a_endpointUri, a_param);
            }

            return __retVal;
        }

        // ------------------------------------------------------------------------------------------------
        public static DuplexChannelFactory<TContract> CreateDuplexChannel<TContract>(string a_endpointName, Uri a_endpointUri, object a_callbackObject, ATClientConnectoParam a_param = null)
        {
            DuplexChannelFactory<TContract> __retVal;
            // Unlike CreateChannel, no File.Exists check follows, so a non-empty result is treated
            // as a file to load.
            string __configFile = ATWcfClientConfigfile.GetConfigFileIfExists();

            if (!string.IsNullOrEmpty(__configFile))
            {
                AtlasCltLog.Connection.TRACE("Die WCF-Konfigurationsdatei {0} wird geladen", __configFile);
                __retVal = CreateDuplexChannelByConfigFile<TContract>(__configFile, a_endpointName, a_endpointUri, a_callbackObject);
            }
            else
            {
                AtlasCltLog.Connection.TRACE("Die WCF-Konfigurationsdatei {0} ist nicht vorhanden - Standardkonfiguration wird verwendet", __configFile);
                __retVal = CreateDuplexChannelByCode<TContract>(a_endpointName, a_endpointUri, a_callbackObject, a_param);
            }

            return __retVal;
        }

        #endregion

        #region Private Functions

        // ------------------------------------------------------------------------------------------------
        private static DuplexChannelFactory<TContract> CreateDuplexChannelByConfigFile<TContract>(string a_file, string a_endpointName, Uri a_endpointUri, object a_callbackObject)
        {
            // Opens the given file as if it were an exe configuration, so its system.serviceModel
            // section can be read without touching the application's own config.
            Configuration __configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = a_file }, ConfigurationUserLevel.None);
            return ATWcfConfigurationGenerator.CreateDuplexChannelFactory<TContract>(__configuration, a_endpointName, a_endpointUri, a_callbackObject);
        }

        // ------------------------------------------------------------------------------------------------
        private static ChannelFactory<TContract> CreateChannelByConfigFile<TContract>(string a_file, string a_endpointName, Uri a_endpointUri)
        {
            Configuration __configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = a_file }, ConfigurationUserLevel.None);
            return ATWcfConfigurationGenerator.CreateChannelFactory<TContract>(__configuration, a_endpointName, a_endpointUri);
        }

        // ------------------------------------------------------------------------------------------------
        private static DuplexChannelFactory<TContract> CreateDuplexChannelByCode<TContract>(string a_endpointName, Uri a_endpointUri, object a_callbackObject, ATClientConnectoParam a_param)
        {
            // The binding is built before the identity; an unknown endpoint name yields a null
            // binding from CreateBinding.
            Binding __binding = CreateBinding(a_endpointName, a_param);
            var __endpointIdentity = CreateEndpointIdentity(a_endpointName, a_endpointUri);

            // The endpoint address pairs the caller's URI with the computed identity, which is
            // what the client checks the server against.
            return new DuplexChannelFactory<TContract>(a_callbackObject, __binding, new EndpointAddress(a_endpointUri, __endpointIdentity));
        }

        // ------------------------------------------------------------------------------------------------
        private static EndpointIdentity CreateEndpointIdentity(string a_endpointName, Uri a_endpointUri)
        {
            EndpointIdentity __retVal;
            switch (a_endpointName)
            {
                case "UCClientWindows":
                case "StreamingWindows":
                    // Windows-secured endpoints on the local machine expect the SPN "localhost";
                    // any other host gets an SPN built from the endpoint name by ATWcfHelper.
                    if (ATIPServices.IsLocalIPOrHost(a_endpointUri.Host, false, true))
                    {
                        __retVal = EndpointIdentity.CreateSpnIdentity("localhost");
                    }
                    else
                    {
                        __retVal = ATWcfHelper.CreateSpnIdentity(a_endpointName);
                    }
                    break;

                default:
                    // Username endpoints, ConnectionInformation and any unrecognized name all fall
                    // back to the fixed DNS identity from the configuration generator.
                    __retVal = ATWcfConfigurationGenerator.CreateDefaultIdentity();
                    break;
            }

            return __retVal;
        }

        // ------------------------------------------------------------------------------------------------
        private static ChannelFactory<TContract> CreateChannelByCode<TContract>(string a_endpointName, Uri a_endpointUri, ATClientConnectoParam a_param)
        {
            Binding __binding = CreateBinding(a_endpointName, a_param);
            var __endpointIdentity = CreateEndpointIdentity(a_endpointName, a_endpointUri);

            return new ChannelFactory<TContract>(__binding, new EndpointAddress(a_endpointUri, __endpointIdentity));
        }

        // ------------------------------------------------------------------------------------------------
        private static Binding CreateBinding(string a_endpointName, ATClientConnectoParam a_param)
        {
            NetTcpBinding __retVal = null;

            // Only the five endpoint names below produce a binding; any other name is traced and
            // leaves the result null.
            switch (a_endpointName)
            {
                case "UCClientWindows":
                case "StreamingWindows":
                    __retVal = new NetTcpBinding();
                    // Windows endpoints authenticate at the transport level with the caller's
                    // Windows account and have traffic encrypted and signed.
                    __retVal.Security.Mode = SecurityMode.Transport;
                    __retVal.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    __retVal.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                    __retVal.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                    break;

                case "UCClientUsername":
                case "StreamingUsername":
                    __retVal = new NetTcpBinding();
                    // Username endpoints keep transport protection but send the user name
                    // credential inside the message.
                    __retVal.Security.Mode = SecurityMode.TransportWithMessageCredential;
                    __retVal.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                    __retVal.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                    break;

                case "ConnectionInformation":
                    __retVal = new NetTcpBinding();
                    // The ConnectionInformation endpoint runs with no security at all, so it needs
                    // no credentials.
                    __retVal.Security.Mode = SecurityMode.None;
                    __retVal.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                    __retVal.Security.Transport.ProtectionLevel = ProtectionLevel.None;
                    __retVal.Security.Message.ClientCredentialType = MessageCredentialType.None;
                    break;

                default:
                    AtlasCltLog.Connection.TRACE("Unbekannter Endpoint-Name: {0}", a_endpointName);
                    break;
            }

            // Size and timeout tuning is skipped when no binding was created, so an unknown name
            // still returns null.
            if (__retVal != null)
            {
                // Covers both StreamingWindows and StreamingUsername, which switch to streamed
                // transfer for large payloads.
                if (a_endpointName.StartsWith("Streaming"))
                {
                    __retVal.TransferMode = TransferMode.Streamed;
                    // 1024 × 1024 × 1024 = 1,073,741,824 bytes (1 GiB) as the receive limit, with
                    // 120-minute send and receive timeouts for long transfers.
                    __retVal.MaxReceivedMessageSize = 1024L * 1024L * 1024L;
                    __retVal.SendTimeout = TimeSpan.FromMinutes(120);
                    __retVal.ReceiveTimeout = TimeSpan.FromMinutes(120);
                }
                else
                {
                    // Buffered endpoints get 1024 × 1024 × 8 = 8,388,608 bytes (8 MiB) for buffer
                    // pool, buffer and message size; MaxBufferSize must not be smaller than
                    // MaxReceivedMessageSize in buffered mode, which these equal values satisfy.
                    __retVal.MaxBufferPoolSize = 1024 * 1024 * 8;
                    __retVal.MaxBufferSize = 1024 * 1024 * 8;
                    __retVal.MaxReceivedMessageSize = 1024 * 1024 * 8;
                }
            }

            // Applied last, so a caller's SendTimeout wins over the 120-minute streaming default;
            // for example, a SendTimeout of 5 minutes replaces it.
            if (a_param != null && __retVal != null)
            {
                if (a_param.SendTimeout.HasValue)
                {
                    __retVal.SendTimeout = a_param.SendTimeout.Value;
                }
            }

            return __retVal;
        }

        #endregion
    }
}
