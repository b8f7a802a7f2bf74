namespace CALBEREL.Atlas.Telephony
{
    using System;
    using CALBEREL.Atlas.Telephony.Fmc;

    /// <summary>
    /// Application data that travels with a call (call info CALLINFO_CALLDATA) as an option
    /// string: the conference room, the team call picked up, the numbers of a predictive or
    /// assisted call and the FMC device the call is on. Numbers are written in E.164.
    /// </summary>
    [Serializable]
    public class ATTCallData
    {
        public ATTCallData()
        {
        }

        /// <summary>
        /// Reads the option string written by SerializeData.
        /// </summary>
        public ATTCallData(string a_data, CnoServiceClass a_cnoService)
        {
            ConferenceRoom = ParseGuid(ATTCltRoot.GetOptionString(a_data, "ConferenceRoom", ""));
            var teamPickup = ATTCltRoot.GetOptionString(a_data, "TeamPickupCall", "").Split('|');
            if (teamPickup.Length == 2 && ParseGuid(teamPickup[0]).HasValue && ParseGuid(teamPickup[1]).HasValue)
                TeamPickupCall = (ParseGuid(teamPickup[0]).Value, ParseGuid(teamPickup[1]).Value);
            PredictiveNumberA = ParseNumber(a_data, "PredictiveNumberA", a_cnoService);
            PredictiveNumberB = ParseNumber(a_data, "PredictiveNumberB", a_cnoService);
            AssistedNumberA = ParseNumber(a_data, "AssistedNumberA", a_cnoService);
            AssistedNumberB = ParseNumber(a_data, "AssistedNumberB", a_cnoService);
            FmcDeviceType = (ATTFmcDeviceTypes)ATTCltRoot.GetOptionInt(a_data, "FmcDeviceType", 0);
        }

        public ATGuid? ConferenceRoom { get; set; }

        /// <summary>
        /// Virtual line and call of the team call that is picked up.
        /// </summary>
        public (ATGuid, ATGuid)? TeamPickupCall { get; set; }

        public ATTCallNumber PredictiveNumberA { get; set; }
        public ATTCallNumber PredictiveNumberB { get; set; }
        public ATTCallNumber AssistedNumberA { get; set; }
        public ATTCallNumber AssistedNumberB { get; set; }
        public ATTFmcDeviceTypes FmcDeviceType { get; set; }

        public ATTCallData Clone()
        {
            return (ATTCallData)MemberwiseClone();
        }

        /// <summary>
        /// Adds the set values to the option string a_data.
        /// </summary>
        public void SerializeData(ref string a_data, CnoServiceClass a_cnoService)
        {
            if (a_data == null)
                a_data = "";
            if (ConferenceRoom.HasValue)
                ATTCltRoot.AddOptionString(ref a_data, "ConferenceRoom", ConferenceRoom.Value.ToString());
            if (TeamPickupCall.HasValue)
                ATTCltRoot.AddOptionString(ref a_data, "TeamPickupCall", TeamPickupCall.Value.Item1 + "|" + TeamPickupCall.Value.Item2);
            AddNumber(ref a_data, "PredictiveNumberA", PredictiveNumberA, a_cnoService);
            AddNumber(ref a_data, "PredictiveNumberB", PredictiveNumberB, a_cnoService);
            AddNumber(ref a_data, "AssistedNumberA", AssistedNumberA, a_cnoService);
            AddNumber(ref a_data, "AssistedNumberB", AssistedNumberB, a_cnoService);
            if (FmcDeviceType != ATTFmcDeviceTypes.EMPTY)
                ATTCltRoot.AddOptionInt(ref a_data, "FmcDeviceType", (int)FmcDeviceType);
        }

        private static ATGuid? ParseGuid(string a_value)
        {
            Guid guid;
            return Guid.TryParse(a_value, out guid) ? (ATGuid?)guid : null;
        }

        private static ATTCallNumber ParseNumber(string a_data, string a_name, CnoServiceClass a_cnoService)
        {
            string number = ATTCltRoot.GetOptionString(a_data, a_name, "");
            return number.Length == 0 ? null : new ATTCallNumber(number, a_cnoService);
        }

        private static void AddNumber(ref string a_data, string a_name, ATTCallNumber a_number, CnoServiceClass a_cnoService)
        {
            if (ATTCallNumber.IsNullOrEmpty(a_number))
                return;
            var number = new ATTCallNumber(a_number.GetCallNumber(), a_cnoService);
            ATTCltRoot.AddOptionString(ref a_data, a_name, number.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT));
        }
    }
}
