/*
 * Carries one statistics query together with its answer: credentials and channel, the measurement
 * to fetch, the time range and resolution, whether a per-period breakdown is wanted, the raw
 * response text and the parsed Stats entries. Every constructor starts from turn sessions at day
 * resolution without details. The copying constructor then overlays a request's fields, so a
 * response stays paired with the query that produced it. Results enter TurnResult either through
 * AddResult or by assigning a list. The display methods render the query and its results as
 * key:value text.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.Text;


namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class ATXirsysStatsMessage : ATStunTurnMessage
    {
        #region Members

        public string Ident { get; set; }
        public string Secret { get; set; }
        public string Channel { get; set; }

        public ATXirsysStats.MeasurementType MeasurementType { get; set; }
        public ATXirsysStats.MeasurementResolution MeasurementResolution { get; set; }

        public DateTime MeasurementStart { get; set; }
        public DateTime MeasurementEnd { get; set; }

        /// <summary>
        /// When true, the request asks for a per-period breakdown instead of one summary.
        /// </summary>
        public bool GetStatDetails { get; set; }


        public string TurnResponse { get; set; }
        /// <summary>
        /// Stays null until a result is added or a list is assigned. GetStatsResultString treats
        /// null as "no stats".
        /// </summary>
        public List<CALBEREL.Atlas.StunTurn.TurnProvider.ATXirsysStatsMessage.Stats> TurnResult { get; set; }

        #endregion

        #region c'tors


        public ATXirsysStatsMessage()
        : base(null, null)
        {
            MeasurementType = ATXirsysStats.MeasurementType.TurnSessions;
            MeasurementResolution = ATXirsysStats.MeasurementResolution.Day;
            GetStatDetails = false;
        }


        /// <summary>
        /// The response text is stored here and the error text is passed to the base class. The
        /// defaults match the parameterless constructor.
        /// </summary>
        public ATXirsysStatsMessage(string a_turnResponse, string a_errorMessage = null)
        : base(null, a_errorMessage)
        {
            this.MeasurementType = ATXirsysStats.MeasurementType.TurnSessions;
            this.MeasurementResolution = ATXirsysStats.MeasurementResolution.Day;
            this.GetStatDetails = false;

            this.TurnResponse = a_turnResponse;
        }


        public ATXirsysStatsMessage(ATXirsysStatsMessage a_src, string a_turnResponse, string a_errorMessage = null)
        : base(null, a_errorMessage)
        {
            this.MeasurementType = ATXirsysStats.MeasurementType.TurnSessions;
            this.MeasurementResolution = ATXirsysStats.MeasurementResolution.Day;
            this.GetStatDetails = false;

            this.TurnResponse = a_turnResponse;

            // Runs after the defaults so the source's settings replace them. A null source keeps
            // the defaults.
            this.Initialize(a_src);
        }

        #endregion c'tors






        #region Stats

        public class Stats : ATXirsysStats
        {
            #region Members

            /// <summary>
            /// Start of the period this entry covers. It is MinValue for a summary entry or for a
            /// period name that could not be parsed.
            /// </summary>
            public DateTime Period { get; set; }
            /// <summary>
            /// True only for entries built from a per-period breakdown.
            /// </summary>
            public bool IsDetailed { get; set; }

            public int Sum { get; set; }
            public int Min { get; set; }
            public int Max { get; set; }
            public int Count { get; set; }

            #endregion

            #region c'tor

            public Stats()
            {
                this.Period = DateTime.MinValue;
                this.IsDetailed = false;
            }

            #endregion

            #region ToDisplay

            /// <summary>
            /// Produces Key:Value lines between two "&lt;Stats&gt;" lines, for example Sum:185,
            /// Min:0, Max:80, Count:18.
            /// </summary>
            public string ToDisplayString()
            {
                var sb = new StringBuilder();
                sb.AppendLine("<Stats>");
                appendLine(sb, "Period", Period);
                appendLine(sb, "IsDetailed", IsDetailed);
                appendLine(sb, "Sum", Sum);
                appendLine(sb, "Min", Min);
                appendLine(sb, "Max", Max);
                appendLine(sb, "Count", Count);
                sb.AppendLine("<Stats>");
                return sb.ToString();
            }

            #endregion
            #region static ToDisplay

            public static string ToDisplayString(List<CALBEREL.Atlas.StunTurn.TurnProvider.ATXirsysStatsMessage.Stats> a_statList)
            {
                var sb = new StringBuilder();
                // A null or empty list gives an empty string.
                if (a_statList == null) { return sb.ToString(); }

                if (a_statList.Count < 1) { return sb.ToString(); }

                foreach (var stat in a_statList)
                {
                    // Each entry is preceded by a blank line. A null entry throws inside the try
                    // and is skipped.
                    try
                    {
                        var statString = stat.ToDisplayString();
                        sb.AppendLine();
                        sb.AppendLine(statString);
                    }
                    catch { }
                }


                return sb.ToString();
            }

            #endregion


            /// <summary>
            /// Value-type fields arrive boxed, so Period, IsDetailed and the counters route through
            /// here to the string overload. A null value writes nothing.
            /// </summary>
            private static void appendLine(StringBuilder sb, string a_key, object a_val)
            {
                if (a_val == null) { return; }

                try
                {
                    appendLine(sb, a_key, a_val.ToString());
                }
                catch { }
            }


            private static void appendLine(StringBuilder sb, string a_key, string a_val)
            {
                if (a_key == null) { return; }

                // A null value prints as nothing after the colon. The object overload instead
                // skips the whole line.
                var s = string.Format("{0}:{1}", a_key, a_val ?? "");

                sb.AppendLine(s);
            }

        }

        #endregion

        #region Metods


        /// <summary>
        /// Creates the list on first use. A null entry is rejected with false and leaves TurnResult
        /// unchanged.
        /// </summary>
        public bool AddResult(ATXirsysStatsMessage.Stats a_statsResult)
        {
            if (a_statsResult == null) { return false; }

            // Create List and store data:
            if (this.TurnResult == null)
            {
                TurnResult = new List<ATXirsysStatsMessage.Stats>();
            }

            this.TurnResult.Add(a_statsResult);

            return true;
        }



        public string GetStatsResultString()
        {
            var sb = new StringBuilder();
            // An assigned empty list still counts as results here, so the header prints with no
            // entries.
            if (TurnResult != null)
            {
                addDisplay(sb, "StatsResult", true);
                addDisplay(sb, ATXirsysStatsMessage.Stats.ToDisplayString(TurnResult), false);
            }
            else
            {
                addDisplay(sb, "StatsResult", "No stats returned.");
            }

            return sb.ToString();
        }


        #region ToDisplay
        public override string ToDisplayString(bool a_addClassname)
        {
            var sb = new StringBuilder();
            if (a_addClassname) { addDisplay(sb, "Class(ATXirsysStatsMessage)", false); }

            // Base fields come first without repeating the class name, then this message's query
            // fields. Secret is not among them, although Initialize copies it.
            sb.Append(base.ToDisplayString(a_addClassname: false));

            // DisplayData:
            addDisplay(sb, "Ident", this.Ident);
            addDisplay(sb, "Channel", this.Channel);

            addDisplay(sb, "MeasurementType", this.MeasurementType.ToString());
            addDisplay(sb, "MeasurementResolution", this.MeasurementResolution.ToString());

            addDisplay(sb, "MeasurementStart", this.MeasurementStart.ToString());
            addDisplay(sb, "MeasurementEnd", this.MeasurementEnd.ToString());

            addDisplay(sb, "GetStatDetails", this.GetStatDetails.ToString());

            addDisplay(sb, "TurnResponse", this.TurnResponse);
            return sb.ToString();
        }
        #endregion

        #region overrides

        /// <summary>
        /// Both flags are fixed at true for every instance.
        /// </summary>
        public override bool IsTurn
        {
            get
            {
                return true;
            }
        }


        public override bool IsStats
        {
            get
            {
                return true;
            }
        }

        #endregion


        #region helper
        /// <summary>
        /// Copies only the query fields. TurnResponse and TurnResult are left alone, so the copy
        /// keeps its own response and starts without results.
        /// </summary>
        protected void Initialize(CALBEREL.Atlas.StunTurn.TurnProvider.ATXirsysStatsMessage a_src)
        {
            if (a_src == null) { return; }

            this.Ident = a_src.Ident;
            this.Secret = a_src.Secret;
            this.Channel = a_src.Channel;

            this.MeasurementType = a_src.MeasurementType;
            this.MeasurementResolution = a_src.MeasurementResolution;

            this.MeasurementStart = a_src.MeasurementStart;
            this.MeasurementEnd = a_src.MeasurementEnd;

            this.GetStatDetails = a_src.GetStatDetails;
        }


        #endregion helper
        #endregion Metods
    }
}
