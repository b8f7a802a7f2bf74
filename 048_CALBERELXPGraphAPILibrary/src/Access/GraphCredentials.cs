/*
 * Serializable description of a Graph client application: app id, secret, description, permission
 * scope, redirect URL and tenant. The copy constructor duplicates it. Only ThrottledUntil has a
 * public setter; the other properties are set inside the class.
 */
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.AppId;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using System;
using System.Runtime.Serialization;
using System.Security;
using System.ServiceModel;


namespace CALBEREL.XPGraphAPILibrary.Access
{
    [ServiceKnownType(typeof(ATGuid))]
    [DataContract]
    public class GraphCredentials : CALBERELApplicationId
    {
        [DataMember]
        public ATGuid AppId { get; private set; }

        [DataMember]
        public string ClientSecret { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public GraphPermissionsScope PermissionsScope { get; private set; }

        [DataMember]
        public string RedirectUrl { get; private set; }

        [DataMember]
        //Microsoft: Azure tenant Id
        public string Tenant { get; private set; }

        /// <summary>
        /// Publicly settable, so code holding the object can mark it as throttled until a given
        /// time.
        /// </summary>
        [DataMember]
        public DateTime ThrottledUntil { get; set; }

        /// <summary>
        /// The copy constructor passes only Id and DisplayName to the base; every property declared
        /// here is copied from the source.
        /// </summary>
        public GraphCredentials(GraphCredentials a_app)
            : base(a_app.Id, a_app.DisplayName)
        {
            AppId = a_app.AppId;
            ClientSecret = a_app.ClientSecret;
            Description = a_app.Description;
            // Copies the reference, so the copy and the source share one GraphPermissionsScope.
            // Use Clone when they must change it independently.
            PermissionsScope = a_app.PermissionsScope;
            RedirectUrl = a_app.RedirectUrl;
            Tenant = a_app.Tenant;
            ThrottledUntil = a_app.ThrottledUntil;
        }
    }
}
