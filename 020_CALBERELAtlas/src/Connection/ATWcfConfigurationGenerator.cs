/*
 * Turns a loaded system.serviceModel configuration into WCF channel factories, bindings and
 * endpoint identities, for callers that work from a config file rather than from code. The factory
 * methods find the client endpoint by name and build its binding through CreateEndpointBinding.
 * They take the server identity from the endpoint's identity element, or the fixed default DNS
 * identity when none yields one. The caller's URI is used as the address, so any address in the
 * file is ignored. Every configuration problem surfaces as ATConnectionException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Text;

namespace CALBEREL.Atlas.Connection
{
    // ------------------------------------------------------------------------
    public static class ATWcfConfigurationGenerator
    {
        #region Private Types

        // --------------------------------------------------------------------
        private delegate bool TryToCreateEndpointIdentityDelegate(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity);
        #endregion

        #region Public Functions

        // --------------------------------------------------------------------
        public static ChannelFactory<TContract> CreateChannelFactory<TContract>(Configuration a_configuration, string a_endpointName, Uri a_endpointUri)
        {
            // A missing or differently typed system.serviceModel group leaves this null and ends
            // in the exception at the bottom of the method.
            var __wcfSection = a_configuration.GetSectionGroup("system.serviceModel") as ServiceModelSectionGroup;

            if (__wcfSection != null)
            {
                // Non-endpoint entries become null and are skipped; if several endpoints share the
                // name, the first one wins.
                var __endpoint = __wcfSection.Client.Endpoints.Cast<object>()
                    .Select(endpoint => endpoint as ChannelEndpointElement)
                    .FirstOrDefault(a_tempEndpoint => a_tempEndpoint != null && a_tempEndpoint.Name == a_endpointName);

                // An absent endpoint name is a configuration error rather than a reason to fall
                // back to defaults.
                if (__endpoint == null)
                {
                    throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Endpoint element"));
                }

                var __binding = CreateEndpointBinding(__wcfSection, __endpoint);

                EndpointIdentity __endpointIdentity;
                // A false result means no identity element gave a usable identity, for example an
                // empty identity section.
                if (!TryToCreateEndpointIdentity(__endpoint.Identity, out __endpointIdentity))
                {
                    __endpointIdentity = CreateDefaultIdentity();
                }

                // Only the binding and identity come from the file; the URI is the one supplied by
                // the caller.
                var __address = new EndpointAddress(a_endpointUri, __endpointIdentity);

                return new ChannelFactory<TContract>(__binding, __address);
            }

            throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("system.serviceModel"));
        }

        // --------------------------------------------------------------------
        public static DuplexChannelFactory<TContract> CreateDuplexChannelFactory<TContract>(Configuration a_configuration, string a_endpointName, Uri a_endpointUri, object a_callbackObject)
        {
            var __wcfSection = a_configuration.GetSectionGroup("system.serviceModel") as ServiceModelSectionGroup;

            if (__wcfSection != null)
            {
                // Same endpoint lookup, binding and identity steps as CreateChannelFactory; only
                // the factory type and the callback object differ.
                var __endpoint = __wcfSection.Client.Endpoints.Cast<object>()
                    .Select(endpoint => endpoint as ChannelEndpointElement)
                    .FirstOrDefault(a_tempEndpoint => a_tempEndpoint != null && a_tempEndpoint.Name == a_endpointName);

                if (__endpoint == null)
                {
                    throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Endpoint element"));
                }

                var __binding = CreateEndpointBinding(__wcfSection, __endpoint);

                EndpointIdentity __endpointIdentity;
                if (!TryToCreateEndpointIdentity(__endpoint.Identity, out __endpointIdentity))
                {
                    __endpointIdentity = CreateDefaultIdentity();
                }

                var __address = new EndpointAddress(a_endpointUri, __endpointIdentity);

                // The callback object receives the calls the server makes back over this duplex
                // channel.
                return new DuplexChannelFactory<TContract>(a_callbackObject, __binding, __address);
            }

            throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("system.serviceModel"));
        }

        // --------------------------------------------------------------------
        public static Binding CreateBinding(ServiceModelSectionGroup a_wcfSection, string a_bindingName)
        {
            // Null, empty and whitespace-only names are all rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(a_bindingName))
            {
                throw new ArgumentNullException("a_bindingName");
            }

            // Searches every binding collection, not just one binding type, and returns the first
            // configuration with a matching name.
            foreach (var __bindingsSection in a_wcfSection.Bindings.BindingCollections.Where(a_elem => a_elem != null))
            {
                foreach (var __bindingConfig in __bindingsSection.ConfiguredBindings.Where(a_elem => a_elem != null))
                {
                    if (__bindingConfig.Name == a_bindingName)
                    {
                        try
                        {
                            // A binding type without a parameterless constructor gives null here;
                            // the search then goes on to later collections and may end at the
                            // final exception.
                            var __bindingCtor = __bindingsSection.BindingType.GetConstructor(new Type[0]);

                            if (__bindingCtor != default(ConstructorInfo))
                            {
                                var __binding = (Binding)__bindingCtor.Invoke(new object[0]);
                                // Copies the configured settings onto the freshly built binding;
                                // any failure here or in the constructor is wrapped below.
                                __bindingConfig.ApplyConfiguration(__binding);
                                __binding.Name = __bindingConfig.Name;
                                return __binding;
                            }
                        }
                        catch (Exception __ex)
                        {
                            throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Inavalid Binding"), __ex);
                        }
                    }
                }
            }

            // Reached when no collection holds a constructible binding configuration of that name.
            throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Inavalid Binding"));
        }

        // --------------------------------------------------------------------
        public static bool TryToCreateEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            a_endpointIdentity = null;
            // Each of the six creators below is tried in turn, and a later success overwrites an
            // earlier one. The effective priority is therefore the reverse of the list: UPN, then
            // SPN, RSA, DNS, certificate, certificate reference. For example, an element with both
            // dns and userPrincipalName yields the UPN identity.
            var __methods = new List<TryToCreateEndpointIdentityDelegate>();
            __methods.Add(TryToCreateCertificateReferenceEndpointIdentity);
            __methods.Add(TryToCreateCertificateEndpointIdentity);
            __methods.Add(TryToCreateDnsEndpointIdentity);
            __methods.Add(TryToCreateRsaEndpointIdentity);
            __methods.Add(TryToCreateSpnEndpointIdentity);
            __methods.Add(TryToCreateUpnEndpointIdentity);

            foreach (var __method in __methods)
            {
                EndpointIdentity __current;
                // A certificate reference with no matching certificate reports success with a null
                // identity, which leaves the result null.
                if (__method(a_identityElement, out __current))
                {
                    a_endpointIdentity = __current;
                }
            }

            // Success means a non-null identity was found, not merely that some element was
            // present.
            return a_endpointIdentity != null;
        }

        // --------------------------------------------------------------------
        public static EndpointIdentity CreateDefaultIdentity()
        {
            // Shared fallback used when the config file gives no identity and by the code-built
            // channels for non-Windows endpoints.
            return EndpointIdentity.CreateDnsIdentity("CALBEREL UCServer");
        }

        #endregion

        #region Private Functions

        // --------------------------------------------------------------------
        private static Binding CreateEndpointBinding(ServiceModelSectionGroup a_wcfSection, ChannelEndpointElement a_endpoint)
        {
            // Matches the collection by binding type name, such as the element name of the binding
            // section, taken from the endpoint's binding attribute.
            var __bindingsSection = a_wcfSection.Bindings.BindingCollections
                .FirstOrDefault(a_elem => a_elem != null && a_elem.BindingName == a_endpoint.Binding);
            if (__bindingsSection == null)
            {
                throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Inavalid Binding"));
            }

            // A missing bindingConfiguration is compared as an empty string, so it can match an
            // unnamed default configuration in that collection.
            var __bindingConfig = __bindingsSection.ConfiguredBindings
                .FirstOrDefault(a_elem => a_elem != null && a_elem.Name == (a_endpoint.BindingConfiguration ?? string.Empty));
            // A named configuration that does not exist is an error; with no name given, a missing
            // configuration just means default binding settings.
            if (__bindingConfig == null && !string.IsNullOrEmpty(a_endpoint.BindingConfiguration))
            {
                throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Inavalid Binding"));
            }

            try
            {
                // Construction and ApplyConfiguration are both inside the try, so bad type or
                // settings errors arrive as ATConnectionException with the cause attached.
                var __binding = (Binding)Activator.CreateInstance(__bindingsSection.BindingType);
                if (__bindingConfig != null)
                {
                    __bindingConfig.ApplyConfiguration(__binding);
                    // An unnamed configuration keeps the binding type's own default name.
                    if (!string.IsNullOrEmpty(__bindingConfig.Name))
                    {
                        __binding.Name = __bindingConfig.Name;
                    }
                }
                return __binding;
            }
            catch (Exception __ex)
            {
                throw new ATConnectionException(ResX.Ids_ConnectionInvalidConfigurationFileSectionMissingObj("Inavalid Binding"), __ex);
            }
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateSpnEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            // IsPresent is true only when the element is actually written in the file, so defaults
            // never create an identity.
            if (a_identityElement.ServicePrincipalName.ElementInformation.IsPresent)
            {
                a_endpointIdentity = new SpnEndpointIdentity(a_identityElement.ServicePrincipalName.Value);
                return true;
            }

            a_endpointIdentity = null;
            return false;
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateUpnEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            if (a_identityElement.UserPrincipalName.ElementInformation.IsPresent)
            {
                a_endpointIdentity = new UpnEndpointIdentity(a_identityElement.UserPrincipalName.Value);
                return true;
            }

            a_endpointIdentity = null;
            return false;
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateRsaEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            if (a_identityElement.Rsa.ElementInformation.IsPresent)
            {
                a_endpointIdentity = new RsaEndpointIdentity(a_identityElement.Rsa.Value);
                return true;
            }

            a_endpointIdentity = null;
            return false;
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateDnsEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            if (a_identityElement.Dns.ElementInformation.IsPresent)
            {
                a_endpointIdentity = new DnsEndpointIdentity(a_identityElement.Dns.Value);
                return true;
            }

            a_endpointIdentity = null;
            return false;
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateCertificateReferenceEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            a_endpointIdentity = null;

            try
            {
                // Once the element is present, this returns true even when no certificate matches,
                // leaving the identity null.
                if (a_identityElement.CertificateReference.ElementInformation.IsPresent)
                {
                    var __store = new X509Store(a_identityElement.CertificateReference.StoreName, a_identityElement.CertificateReference.StoreLocation);
                    __store.Open(OpenFlags.ReadOnly);
                    // The store is opened read-only and searched with the find type, value and
                    // chain flag from the config; of several matches, only the first is used.
                    var __findResult = __store.Certificates.Find(a_identityElement.CertificateReference.X509FindType, a_identityElement.CertificateReference.FindValue, a_identityElement.CertificateReference.IsChainIncluded);

                    if (__findResult.Count >= 1)
                    {
                        a_endpointIdentity = new X509CertificateEndpointIdentity(__findResult[0]);
                    }

                    return true;
                }
            }
            catch (Exception __ex)
            {
                // Errors opening the store or searching it are traced and treated as no identity
                // from this element.
                AtlasCltLog.Connection.TRACE(__ex);
            }

            return false;
        }

        // --------------------------------------------------------------------
        private static bool TryToCreateCertificateEndpointIdentity(IdentityElement a_identityElement, out EndpointIdentity a_endpointIdentity)
        {
            a_endpointIdentity = null;

            try
            {
                if (a_identityElement.Certificate.ElementInformation.IsPresent)
                {
                    // The text of the encoded value is turned into UTF-8 bytes and handed to the
                    // X509Certificate2 constructor.
                    byte[] __certData = Encoding.UTF8.GetBytes(a_identityElement.Certificate.EncodedValue);
                    a_endpointIdentity = new X509CertificateEndpointIdentity(new X509Certificate2(__certData));

                    return true;
                }
            }
            catch (Exception __ex)
            {
                // A value that cannot be turned into a certificate is traced and reported as no
                // identity rather than thrown.
                AtlasCltLog.Connection.TRACE(__ex);
            }

            return false;
        }
        #endregion
    }
}
