/*
 * Defines two serializable settings objects: remote federation endpoints (CFGEndPoint) and the
 * federation settings that hold a list of them. Edits are detected in two ways: through an
 * ATVisualParamChangeListener registered by AddChangeListener, and for endpoints also through a
 * RowStatus value. CFGFederationSettings.AddChangeListener registers its own listener first and
 * then one for each remote endpoint, so call it after RemoteAddressList is filled. CreateDeepCopy
 * builds an independent working copy. In that copy the selected remote host still points into the
 * copied list when the original selection was one of the list's entries.
 */
namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas;

    /// <summary>
    /// A single remote host row in the federation settings; ID and RowStatus are carried along but
    /// are not watched by its change listener.
    /// </summary>
    [DataContract]
    public class CFGEndPoint : ATVisualParamObject
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public string RemoteHostName { get; set; }

        [DataMember]
        public string RemoteHostAddress { get; set; }

        [DataMember]
        public int RemoteHostPort { get; set; }

        [DataMember]
        public string RemoteHostProtocol { get; set; }

        [DataMember]
        public int RowStatus { get; set; }

        #region Public Methods

        /// <summary>
        /// Adds this instance to the cfgParamList change listener.
        /// </summary>
        public void AddChangeListener()
        {
            // The listener is named after the class and watches six properties; ID and RowStatus
            // are not in the list, so changes to them are not reported through the listener.
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGEndPoint), new[]
            {
                nameof(IsActive),
                nameof(Remarks),
                nameof(RemoteHostAddress),
                nameof(RemoteHostName),
                nameof(RemoteHostProtocol),
                nameof(RemoteHostPort),
            }));
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings;
        }

        /// <summary>
        /// Reports a change when a listener is registered and the base sees a changed watched
        /// property. Otherwise it falls back to RowStatus, so an endpoint without AddChangeListener
        /// counts as changed only when RowStatus is 1 or 3.
        /// </summary>
        public override bool HasChanged()
        {
            if (HasChangeListener() && base.HasChanged())
            {
                return true;
            }

            return RowStatus == 1 || RowStatus == 3;
        }

        /// <summary>
        /// RowStatus is not assigned here, so the copy starts with RowStatus 0 and its HasChanged
        /// depends only on a listener being added later.
        /// </summary>
        public CFGEndPoint CreateDeepCopy()
        {
            return new CFGEndPoint
            {
                ID = ID,
                IsActive = IsActive,
                Remarks = Remarks,
                RemoteHostName = RemoteHostName,
                RemoteHostAddress = RemoteHostAddress,
                RemoteHostPort = RemoteHostPort,
                RemoteHostProtocol = RemoteHostProtocol,
            };
        }

        #endregion
    }

    [DataContract]
    public class CFGFederationSettings : ATVisualParamObject
    {
        /// <summary>
        /// nameof keeps these parameter names in step with the property names when a property is
        /// renamed.
        /// </summary>
        public const string PFederationActivation = nameof(FederationActivation);

        public const string POpenFederationActivation = nameof(OpenFederationActivation);

        public const string PStaticRouteActivation = nameof(StaticRouteActivation);

        public const string PFederationModuleState = nameof(State);

        public const string PCertificateThumbprint = nameof(CertificateThumbprint);

        public const string PLocalhostAddress = nameof(LocalhostAddress);

        public const string PLocalhostAddressList = nameof(LocalhostAddressList);

        public const string PLocalhostPort = nameof(LocalhostPort);

        public const string PLocalFQDN = nameof(LocalFQDN);

        public const string PLocalhostPortocol = nameof(LocalhostProtocol);

        /// <summary>
        /// These names are literal dotted paths into the selected endpoint, not nameof values, so
        /// renaming a CFGEndPoint property does not update them.
        /// </summary>
        public const string PRemotehostAddress = @"SelectedRemoteHost.RemoteHostAddress";

        public const string PRemotehostPort = @"SelectedRemoteHost.RemoteHostPort";

        public const string PRemotehostProtocol = @"SelectedRemoteHost.RemoteHostProtocol";

        public const string PRemotehostName = @"SelectedRemoteHost.RemoteHostName";

        #region Constructors

        public CFGFederationSettings()
        {
        }

        #endregion

        #region Properties (public)

        [DataMember]
        public bool FederationActivation { get; set; }

        [DataMember]
        public bool OpenFederationActivation { get; set; }

        [DataMember]
        public bool StaticRouteActivation { get; set; }

        [DataMember]
        public string CertificateThumbprint { get; set; }

        [DataMember]
        public List<ATCertificate> CertificateList { get; set; }

        [DataMember]
        public ATCertificate SelectedCertificate { get; set; }

        [DataMember]
        public string LocalhostAddress { get; set; }

        [DataMember]
        public string LocalFQDN { get; set; }

        [DataMember]
        public int LocalhostPort { get; set; }

        [DataMember]
        public string LocalhostProtocol { get; set; }

        [DataMember]
        public ArrayList LocalhostAddressList { get; set; }

        [DataMember]
        public List<CFGEndPoint> RemoteAddressList { get; set; }

        [DataMember]
        public CFGEndPoint SelectedRemoteHost { get; set; }

        [DataMember]
        public int ActionType { get; set; }

        [DataMember]
        public string ValidationMessage { get; set; }

        [DataMember]
        public List<string> Hints { get; set; }

        [DataMember]
        public Tuple<int, string, string> State { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds this instance to the cfgParamList change listener.
        /// </summary>
        public void AddChangeListener()
        {
            // The listener watches only the eight listed parameters; State, the address list and
            // the selected remote host paths are not among them.
            base.AddChangeListener(
                new ATVisualParamChangeListener(nameof(CFGFederationSettings), new[]
                {
                    PCertificateThumbprint, PLocalhostAddress, PLocalhostPort, PLocalFQDN, PLocalhostPortocol, PFederationActivation, POpenFederationActivation, PStaticRouteActivation,
                }));
            // A null RemoteAddressList is skipped; otherwise each endpoint gets its own listener,
            // so endpoint edits are tracked per row.
            RemoteAddressList?.ForEach(a_remote => a_remote.AddChangeListener());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings;
        }

        public CFGFederationSettings CreateDeepCopy()
        {
            // Collections are copied into new lists; CFGEndPoint items are cloned but certificate
            // items are shared, not cloned; null collections become empty ones.
            var remoteAddressCopy = RemoteAddressList != null ? RemoteAddressList.Select(a_remote => a_remote?.CreateDeepCopy()).ToList() : new List<CFGEndPoint>();
            // The match is by reference, so an endpoint that equals the selection but is a
            // different object is not found. The result is -1 when the list is null or the
            // selection is not in it.
            int selectedIndex = RemoteAddressList != null ? RemoteAddressList.FindIndex(a_remote => ReferenceEquals(a_remote, SelectedRemoteHost)) : -1;
            // Example: with the list [A, B] and B selected, selectedIndex is 1. The copy's
            // SelectedRemoteHost is then the clone of B inside the new list, so editing it also
            // edits that list entry. A selection not in the list becomes a separate clone instead.
            // State is an immutable Tuple, so sharing its reference shares no mutable data.
            return new CFGFederationSettings
            {
                FederationActivation = FederationActivation,
                OpenFederationActivation = OpenFederationActivation,
                StaticRouteActivation = StaticRouteActivation,
                CertificateThumbprint = CertificateThumbprint,
                CertificateList = CertificateList != null ? CertificateList.ToList() : new List<ATCertificate>(),
                SelectedCertificate = SelectedCertificate?.CreateDeepCopy(),
                LocalhostAddress = LocalhostAddress,
                LocalhostPort = LocalhostPort,
                LocalFQDN = LocalFQDN,
                LocalhostProtocol = LocalhostProtocol,
                LocalhostAddressList = LocalhostAddressList != null ? new ArrayList(LocalhostAddressList) : new ArrayList(),
                RemoteAddressList = remoteAddressCopy,
                SelectedRemoteHost = selectedIndex >= 0 ? remoteAddressCopy[selectedIndex] : SelectedRemoteHost?.CreateDeepCopy(),
                ActionType = ActionType,
                ValidationMessage = ValidationMessage,
                Hints = Hints != null ? Hints.ToList() : new List<string>(),
                State = State,
            };
        }

        #endregion
    }
}
