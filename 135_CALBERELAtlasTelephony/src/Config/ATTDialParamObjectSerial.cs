namespace CALBEREL.Atlas.Telephony.Config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A dial parameter (or template, group, replace table) as the server stores it. XMLConfig
    /// holds the whole object (version 3); the flat fields and rule lists hold what the number
    /// service uses: replace lists (RR_) a pattern followed by its replacement, match lists (RM_)
    /// one pattern per rule.
    /// </summary>
    [Serializable]
    public class ATTDialParamObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// VarConfig entries that dial parameter scripts are generated from.
        /// </summary>
        private static readonly string[] m_scriptVarConfig = { "MulapPrefix", "TieLineCodes", "NodeIDs" };

        public ATTDialParamObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            ObjectType = ATTDialParamObjectType.DialParam;
            LineAddressTrk = string.Empty;
            RR_DisplayToDialable = new ATArrayList();
            RR_DisplayToDisplay = new ATArrayList();
            RR_DisplayToHashCode = new ATArrayList();
            RR_PhoneToDisplay = new ATArrayList();
            RR_LineToDisplay = new ATArrayList();
            RM_ExtToInt = new ATArrayList();
            RM_IntToExt = new ATArrayList();
            RM_TieLineCodes = new ATArrayList();
            Clear();
        }

        public override ATTConfigObject Type { get { return ATTConfigObject.DialParamObject; } }

        public ATTDialParamObjectType ObjectType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsReadonly { get; set; }
        public string XMLConfig { get; set; }

        public string CountryCode { get; set; }
        public string AreaCode { get; set; }
        public string HomeNumber { get; set; }
        public string TrkAccessCode { get; set; }
        public string TrkAccessCodePrivate { get; set; }
        public bool StripTrkAccessCodeInc { get; set; }
        public bool StripTrkAccessCodeOut { get; set; }
        public int InternalCnoLength { get; set; }

        /// <summary>
        /// Trunk prefix of the line addresses of the dial parameter; empty when it has none.
        /// </summary>
        public string LineAddressTrk { get; private set; }

        public ATArrayList RR_DisplayToDialable { get; private set; }
        public ATArrayList RR_DisplayToDisplay { get; private set; }
        public ATArrayList RR_DisplayToHashCode { get; private set; }
        public ATArrayList RR_PhoneToDisplay { get; private set; }
        public ATArrayList RR_LineToDisplay { get; private set; }
        public ATArrayList RM_ExtToInt { get; private set; }
        public ATArrayList RM_IntToExt { get; private set; }
        public ATArrayList RM_TieLineCodes { get; private set; }

        private IEnumerable<ATArrayList> RuleLists
        {
            get { return new[] { RR_DisplayToDialable, RR_DisplayToDisplay, RR_DisplayToHashCode, RR_PhoneToDisplay, RR_LineToDisplay, RM_ExtToInt, RM_IntToExt, RM_TieLineCodes }; }
        }

        /// <summary>
        /// Clears the content; guid, time stamp and object type stay.
        /// </summary>
        public void Clear()
        {
            Name = Description = XMLConfig = string.Empty;
            CountryCode = AreaCode = HomeNumber = TrkAccessCode = TrkAccessCodePrivate = string.Empty;
            StripTrkAccessCodeInc = StripTrkAccessCodeOut = IsReadonly = false;
            InternalCnoLength = 0;
            VarConfig.Clear();
            foreach (var list in RuleLists)
                list.Clear();
        }

        /// <summary>
        /// For targets older than version 3: the script rules are in the rule lists already, so
        /// the VarConfig entries the scripts were generated from are taken out.
        /// </summary>
        public void EvaluateVarConfig()
        {
            foreach (var key in m_scriptVarConfig)
                VarConfig.Remove(key);
        }

        /// <summary>
        /// Creates a number service with this dial parameter's settings and rules. Returns null
        /// (or throws with a_throw) when it has no valid data.
        /// </summary>
        public CnoServiceClass CreateCnoService(bool a_disableRegistryStorage, bool a_disableRegCfg, bool a_throw, object a_options = null)
        {
            var cno = Services.InvokeOnMTA(() => new CnoServiceClass());
            cno.ResetData(a_options);
            cno.DisableRegistryStorage = a_disableRegistryStorage;
            cno.DisableRegCfg = a_disableRegCfg;
            cno.Guid = Guid.Guid;
            cno.CountryCode = CountryCode;
            cno.AreaCode = AreaCode;
            cno.HomeNumber = HomeNumber;
            cno.InternalCnoLength = (short)InternalCnoLength;
            cno.set_ExternalDialPrefix(0, TrkAccessCode);
            cno.set_ExternalDialPrefix(1, TrkAccessCodePrivate);
            var flags = (enumCnoFlags)GetVarConfigInt("Flags", 0);
            if (StripTrkAccessCodeInc) flags |= enumCnoFlags.FLAG_STRIP_EXTDIALPREFIX_IN;
            if (StripTrkAccessCodeOut) flags |= enumCnoFlags.FLAG_STRIP_EXTDIALPREFIX_OUT;
            cno.Flags = flags;
            cno.DefaultPhoneToDisplayFmt = (enumCallNumberFormat)GetVarConfigInt("DefaultPhoneToDisplayFmt", 0);
            cno.DefaultLineToDisplayFmt = (enumCallNumberFormat)GetVarConfigInt("DefaultLineToDisplayFmt", 0);
            cno.TieLineCodes = RM_TieLineCodes.ToArray(typeof(string));
            cno.RegExpExtToInt = RM_ExtToInt.ToArray(typeof(string));
            cno.RegExpIntToExt = RM_IntToExt.ToArray(typeof(string));
            cno.RegExpPhoneToDisplay = RR_PhoneToDisplay.ToArray(typeof(string));
            cno.RegExpDisplayToDialable = RR_DisplayToDialable.ToArray(typeof(string));
            cno.RegExpLineToDisplay = RR_LineToDisplay.ToArray(typeof(string));
            cno.RegExpDisplayToDisplay = RR_DisplayToDisplay.ToArray(typeof(string));
            cno.RegExpDisplayToHashCode = RR_DisplayToHashCode.ToArray(typeof(string));
            if (!cno.HasValidData())
            {
                if (a_throw)
                    throw new ArgumentException("Dial parameter without valid data", Name);
                return null;
            }
            return cno;
        }

        /// <summary>
        /// A rule that turns an international number of the own exchange into its internal
        /// number, e.g. +49301234-56 into 56. False when the service has no home number.
        /// </summary>
        public static bool CreateToDialableRegExp(CnoServiceClass a_cnoSrv, out string a_match, out string a_replace)
        {
            a_match = a_replace = null;
            if (a_cnoSrv == null || string.IsNullOrEmpty(a_cnoSrv.HomeNumber))
                return false;
            a_match = @"^\+" + a_cnoSrv.CountryCode + a_cnoSrv.AreaCode + a_cnoSrv.HomeNumber + @"(\d+)$";
            a_replace = "$1";
            return true;
        }
    }
}
