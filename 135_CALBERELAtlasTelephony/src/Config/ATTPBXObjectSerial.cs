namespace CALBEREL.Atlas.Telephony.Config
{
    using System;
    using System.Linq;

    /// <summary>
    /// A telephone system (PBX) as configured on the server.
    /// </summary>
    [Serializable]
    public class ATTPBXObjectSerial : ATTConfigObjectSerial
    {
        public ATTPBXObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp, string a_name)
            : base(a_guid, a_modifyTimeStamp)
        {
            Name = a_name;
            PBXLineVarConfig = new ATArrayList();
            PBXLineCreateInfo = new ATArrayList();
            LineAddressTrk = string.Empty;
        }

        public override ATTConfigObject Type { get { return ATTConfigObject.PBXObject; } }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public ATTPBXType PBXType { get; set; }
        public string HostIPAddress { get; set; }
        public int Port { get; set; }
        public ATGuid DialParamGuid { get; set; }
        public ATTPBXLogMode LogMode { get; set; }
        public string LogPath { get; set; }

        /// <summary>
        /// Trunk prefix the server gives the lines of this PBX; empty for a new PBX.
        /// </summary>
        public string LineAddressTrk { get; private set; }

        public void ResetLineAddressTrk()
        {
            LineAddressTrk = string.Empty;
        }

        /// <summary>
        /// ATTVarConfigObjectSerial entries, the variable configurations of the lines.
        /// </summary>
        public ATArrayList PBXLineVarConfig { get; private set; }

        /// <summary>
        /// ATTPBXLineCreateInfo entries, the number ranges lines are created for.
        /// </summary>
        public ATArrayList PBXLineCreateInfo { get; private set; }

        public ATTVarConfigObjectSerial FindPBXLineVarConfig(ATGuid a_guid)
        {
            return PBXLineVarConfig.OfType<ATTVarConfigObjectSerial>().FirstOrDefault(x => x.Guid == a_guid);
        }

        /// <summary>
        /// The port of a PBX type's connection, as its configuration class defines it; 0 when it
        /// has none.
        /// </summary>
        public static int DefaultPort(ATTPBXType a_type)
        {
            switch (a_type)
            {
                case ATTPBXType.HiPath3000: return ATTConfigPBX.Hipath3000.Default.Port;
                case ATTPBXType.OpenScape: return ATTConfigPBX.OpenScape.Default.Port;
                case ATTPBXType.OpenScapeOffice: return ATTConfigPBX.OpenScapeOffice.Default.Port;
                case ATTPBXType.OpenScapeBusiness: return ATTConfigPBX.DefaultUserPwd.Default.OpenScapeBusiness.Port;
                case ATTPBXType.AlcatelOXE: return ATTConfigPBX.AlcateOXE.Default.Port;
                case ATTPBXType.GaldeviaDMCC: return ATTConfigPBX.GaldeviaDMCC.Default.Port;
                case ATTPBXType.MXP: return ATTConfigPBX.MXP.Default.LocalPort;
            }
            return 0;
        }
    }
}
