/*
 * Describes one STUN/TURN server entry as a serializable parameter object, together with static
 * helpers that validate a host and a port typed by the user. The constructors chain from the
 * parameterless one, which sets an empty guid, a STUN provider, active status and RowStatus 0;
 * later constructors only override the guid and provider. The Viewable* properties turn empty
 * stored values into display text that depends on the provider type. Edits are detected through a
 * registered change listener or a nonzero RowStatus.
 */
namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;

    [DataContract]
    public class CFGStunTurnServer : ATVisualParamObject
    {
        /// <summary>
        /// These display strings match the names StunTurnProviderType gives the corresponding
        /// types. XIRSYS_URI is the preset URI for that provider.
        /// </summary>
        public const string XIRSYS_PROVIDER_TEXT = @"Xirsys.com";
        public const string TURN_PROVIDER_TEXT = @"TURN Server";
        public const string XIRSYS_URI = @"https://us.xirsys.com/";

        #region Constructors

        public CFGStunTurnServer()
        {
            Guid = ATGuid.Empty;
            RowStatus = 0;
            ProviderType = new StunTurnProviderType(StunTurnType.Stun);
            IsActive = true;
        }

        public CFGStunTurnServer(ATGuid a_guid) : this()
        {
            Guid = a_guid;
        }

        /// <summary>
        /// Only the provider type tested here gets XIRSYS_URI preset; for every other type Uri
        /// stays null until it is set.
        /// </summary>
        public CFGStunTurnServer(ATGuid a_guid, StunTurnProviderType a_providerType) : this(a_guid)
        {
            ProviderType = a_providerType;
            if (a_providerType.StunTurnType == StunTurnType.Xirsys)
            {
                Uri = XIRSYS_URI;
            }
        }

        /// <summary>
        /// The chain runs type to provider object, then to the guid constructor, then to the
        /// defaults, so the defaults are applied first and overwritten afterwards.
        /// </summary>
        public CFGStunTurnServer(ATGuid a_guid, StunTurnType a_type) : this(a_guid, new StunTurnProviderType(a_type))
        {
        }
        #endregion

        #region Properties (public)

        [DataMember]
        public ATGuid Guid { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public StunTurnState ServerStatus { get; set; }

        [DataMember]
        public string StatusDescription { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        public string ViewableRemarks
        {
            get
            {
                // A null ProviderType counts as non-STUN because null != Stun is true, so it also
                // shows the resource remark when Remarks is empty.
                if (ProviderType?.StunTurnType != StunTurnType.Stun && string.IsNullOrEmpty(Remarks))
                {
                    return CALBEREL.Atlas.Config.ResX.Ids_StunServerFromTurnServerRemark;
                }
                return Remarks;
            }
        }

        [DataMember]
        public string Uri { get; set; }

        public string ViewableUri
        {
            get
            {
                // Only an empty Uri on the preset-URI provider type is replaced by the
                // default-value text; for other types an empty Uri is shown as is.
                if (string.IsNullOrEmpty(Uri) && ProviderType?.StunTurnType == StunTurnType.Xirsys)
                {
                    return CALBEREL.Atlas.Config.ResX.Ids_StunTurnServersDefaultValue;
                }
                return Uri;
            }
        }

        [DataMember]
        public int Port { get; set; }

        public string ViewablePort
        {
            get
            {
                // Port 0 counts as unset and shows the default-value text or an empty string. For
                // example, 3478 shows "3478", while 0 on a STUN entry shows "".
                if (Port == 0)
                {
                    return ProviderType?.StunTurnType == StunTurnType.Xirsys ? CALBEREL.Atlas.Config.ResX.Ids_StunTurnServersDefaultValue : string.Empty;
                }

                return Port.ToString();
            }
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string SecretToken { get; set; }

        [DataMember]
        public string Ident { get; set; }

        [DataMember]
        public string Channel { get; set; }

        [DataMember]
        public string Bit6Id { get; set; }

        [DataMember]
        public StunTurnProviderType ProviderType { get; set; }

        [DataMember]
        public int RowStatus { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds this instance to the cfgParamList change listener.
        /// </summary>
        public void AddChangeListener()
        {
            // SecretToken, Ident, Channel, Bit6Id and StatusDescription are not watched, so
            // changes to only those are not reported by the listener.
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGStunTurnServer),
                new[]
                {
                    nameof(IsActive),
                    nameof(Remarks),
                    nameof(Uri),
                    nameof(Port),
                    nameof(ServerStatus),
                    nameof(Name),
                    nameof(UserName),
                    nameof(Password),
                    nameof(ProviderType),
                }));
        }

        /// <summary>
        /// Returns a string that represents the current server.
        /// <returns>A string that represents the current server.</returns>
        /// </summary>
        public override string ToString()
        {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings;
        }

        /// <summary>
        /// Unlike CFGEndPoint, any nonzero RowStatus counts as a change when no listener reports
        /// one.
        /// </summary>
        public override bool HasChanged()
        {
            if (HasChangeListener() && base.HasChanged())
            {
                return true;
            }

            return RowStatus != 0;
        }

        public CFGStunTurnServer CreateDeepCopy()
        {
            // Building through the guid constructor sets the defaults first and then overwrites
            // them. RowStatus stays 0 and Bit6Id is not assigned. ProviderType is the same object
            // as in the source, not a copy.
            return new CFGStunTurnServer(Guid)
            {
                IsActive = IsActive,
                Remarks = Remarks,
                Uri = Uri,
                Port = Port,
                ServerStatus = ServerStatus,
                Name = Name,
                UserName = UserName,
                Password = Password,
                ProviderType = ProviderType,
                Ident = Ident,
                Channel = Channel,
                SecretToken = SecretToken,
                StatusDescription = StatusDescription,
            };
        }

        public static bool IsUriValid(string a_uri, StunTurnType a_type)
        {
            // The check relies on the enum's underlying numbers: any type whose value is above 1
            // passes without any host check.
            if ((int)a_type > 1)
            {
                return true;
            }

            return CheckFqdn(a_uri) || CheckIp(a_uri);
        }

        private static bool CheckIp(string a_ip)
        {
            return IPAddress.TryParse(a_ip, out _);
        }

        private static bool CheckFqdn(string a_fqdn)
        {
            // The pattern requires a total length of 1 to 255, no leading "://", and at least one
            // part of 1 to 63 characters that ends with a dot. The last label must use letters,
            // digits or hyphens, must not be all digits, and may be followed by a trailing dot.
            // Matching ignores case.
            const string pattern = @"^(?!:\/\/)(?=.{1,255}$)((.{1,63}\.){1,127}(?![0-9]*$)[a-z0-9-]+\.?)$";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            return regex.IsMatch(a_fqdn);
        }

        public static bool PortValidation(string a_port)
        {
            // Rejects anything int.TryParse cannot read, such as "" or "abc".
            if (!int.TryParse(a_port, out var port))
            {
                return false;
            }

            // Accepts values from 1 to 65535 inclusive, so "0" and "70000" are rejected.
            return port >= 1 && port <= 65_535;

        }
        #endregion
    }
}
