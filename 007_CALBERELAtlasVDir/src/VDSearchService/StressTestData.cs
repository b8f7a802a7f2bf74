/*
 * Decides whether a search runs as a simulated stress test and, if so, which outcome to simulate.
 * The string Parse reads a value of the form ###stress;identifier;limit;stress###text. The
 * identifier is matched to SimulIdentifiers ignoring case, the limit is optional, and the text
 * after the suffix becomes the real search value. The ATUri Parse instead marks a VDir search as a
 * successful contact-sending simulation when the URI's adapter is one of the given simulation
 * adapters. Instances come only from these factories, and outside code cannot change their
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.VDSearchService {
    internal class StressTestData {
        const String StressPrefix = "###stress";
        const String StressSuffix = "stress###";

        public bool IsStressTest {get; private set;}
        public int? Limit { get; private set; }
        public String SearchValue { get; private set; }
        public SimulIdentifiers SimulIdentifier { get; private set; }
        public VDCSearchState SearchResultState { get; private set;}
        public String OriginalValue { get; private set; }

        /// <summary>
        /// Defaults used by every factory: not a stress test, Error state, Unknown identifier,
        /// empty texts and no limit. CreateIsNoStressTest and CreateUnknownIdentifier therefore
        /// keep the Error state.
        /// </summary>
        private StressTestData() {
            IsStressTest = false;
            SearchValue = String.Empty;
            OriginalValue = String.Empty;
            SearchResultState = VDCSearchState.Error;
            SimulIdentifier = SimulIdentifiers.Unknown;
        }

        public enum SimulIdentifiers {
            SendContactsFinishSuccess,
            SendContactsFinishLimit,
            SendContactsFinishCancel,
            SendContactsFinishError,
            SendNothingFinishSuccess,
            SendNothingFinishLimit,
            SendNothingFinishCancel,
            SendNothingFinishError,
            Random,
            Unknown
        }


        /// <summary>
        /// Example: "###stress;SendContactsFinishLimit;5;stress###smith" yields IsStressTest true,
        /// Limit 5, state Limit and SearchValue "smith". A prefixed value whose identifier fails to
        /// parse, or parses as Unknown, is still a stress test, with Unknown and Error.
        /// </summary>
        public static StressTestData Parse(string a_searchValue) {
            if(IsEmptySearchValue(a_searchValue))
                return CreateIsNoStressTest();

            // The prefix test uses the lowercased copy, so ###STRESS also qualifies; the
            // identifier is read from the original text but parsed ignoring case.
            var searchValueToLower = a_searchValue.ToLower();

            if(IsNoStressTest(searchValueToLower))
                return CreateIsNoStressTest();

            var simulIdentifier = GetSimulIdentifier(a_searchValue);
            if(!IsUnknown(simulIdentifier))
                return CreateValid(a_searchValue, searchValueToLower, simulIdentifier);

            return CreateUnknownIdentifier(a_searchValue);
        }

        private static bool IsEmptySearchValue(string a_searchValue) {
            return String.IsNullOrEmpty(a_searchValue) || String.IsNullOrWhiteSpace(a_searchValue);
        }

        public static StressTestData CreateIsNoStressTest() {
            return new StressTestData { };
        }

        private static bool IsNoStressTest(string a_searchValue) {
            return !a_searchValue.StartsWith(StressPrefix);
        }

        private static SimulIdentifiers GetSimulIdentifier(string a_searchValue) {
            SimulIdentifiers simulIdentifier;
            // Enum.TryParse also accepts numeric text, so "1" selects SendContactsFinishLimit.
            if (!Enum.TryParse<SimulIdentifiers>(GetValueFromSplittedSearchValue(a_searchValue, 1), true, out simulIdentifier))
                return SimulIdentifiers.Unknown;

            return simulIdentifier;
        }
        private static string GetValueFromSplittedSearchValue(string a_searchValue, int pos) {
            // Fields are separated by semicolons; position 1 holds the identifier and position 2
            // the limit.
            return a_searchValue.Split(';')[pos];
        }

        private static bool IsUnknown(SimulIdentifiers simulIdentifier) {
            return simulIdentifier == SimulIdentifiers.Unknown;
        }

        private static StressTestData CreateUnknownIdentifier(string a_searchValue) {
            return new StressTestData {
                IsStressTest = true,
                SimulIdentifier = SimulIdentifiers.Unknown,
                OriginalValue = a_searchValue
            };
        }

        private static StressTestData CreateValid(string a_searchValue, string searchValueToLower, SimulIdentifiers identifier) {
            return new StressTestData {
                IsStressTest = true,
                Limit = GetLimit(searchValueToLower),
                SimulIdentifier = identifier,
                SearchResultState = GetSearchState(identifier),
                SearchValue = GetSearchValue(a_searchValue),
                OriginalValue = a_searchValue
            };
        }

        private static int? GetLimit(string a_searchValue) {
            int limit;
            // A third field that is not an integer, such as "abc", leaves Limit null.
            if (Int32.TryParse(GetValueFromSplittedSearchValue(a_searchValue, 2), out limit))
                return limit;

            return null;
        }

        private static string GetSearchValue(string a_searchValue) {
            // Finds the last occurrence of the suffix, ignoring case, and returns everything after
            // it, so a value containing stress### twice keeps only the text after the final one.
            var indexFromSearchValue = a_searchValue.ToLower().LastIndexOf(StressSuffix.ToLower()) + StressSuffix.Length;
            return a_searchValue.Substring(indexFromSearchValue);
        }

        private static VDCSearchState GetSearchState(SimulIdentifiers a_simulIdentifier) {
            // Each Cancel, Limit, Success or Error identifier maps to the matching state for both
            // its Send variants; Random falls through to Success.
            switch(a_simulIdentifier) {
                case SimulIdentifiers.SendContactsFinishCancel:
                case SimulIdentifiers.SendNothingFinishCancel:
                    return VDCSearchState.Cancel;
                case SimulIdentifiers.SendContactsFinishLimit:
                case SimulIdentifiers.SendNothingFinishLimit:
                    return VDCSearchState.Limit;
                case SimulIdentifiers.SendContactsFinishSuccess:
                case SimulIdentifiers.SendNothingFinishSuccess:
                    return VDCSearchState.Success;
                case SimulIdentifiers.SendContactsFinishError:
                case SimulIdentifiers.SendNothingFinishError:
                    return VDCSearchState.Error;
                default:
                    return VDCSearchState.Success;
            }
        }

        /// <summary>
        /// Only the four SendNothing identifiers report a simulation that sends no contacts.
        /// </summary>
        public bool IsSimulationThatSendsNoResults() {
            return SimulIdentifier == SimulIdentifiers.SendNothingFinishCancel
            || SimulIdentifier == SimulIdentifiers.SendNothingFinishError
            || SimulIdentifier == SimulIdentifiers.SendNothingFinishLimit
            || SimulIdentifier == SimulIdentifiers.SendNothingFinishSuccess;
        }
        /// <summary>
        /// Success, Random and Unknown identifiers get an empty message; the other identifiers each
        /// match exactly one of the three checks.
        /// </summary>
        public string GetSimulationMessage() {
            var simulationMessage = "Simulation message - ";

            if (IsCancel())
                return String.Format("{0}Canceled", simulationMessage);
            if (IsError())
                return String.Format("{0}Error", simulationMessage);
            if (IsLimit())
                return String.Format("{0}Limit", simulationMessage);

            return String.Empty;
        }

        private bool IsCancel() {
            return SimulIdentifier == SimulIdentifiers.SendContactsFinishCancel ||
            SimulIdentifier == SimulIdentifiers.SendNothingFinishCancel;
        }

        private bool IsError() {
            return SimulIdentifier == SimulIdentifiers.SendContactsFinishError ||
            SimulIdentifier == SimulIdentifiers.SendNothingFinishError;
        }

        private bool IsLimit() {
            return SimulIdentifier == SimulIdentifiers.SendContactsFinishLimit ||
            SimulIdentifier == SimulIdentifiers.SendNothingFinishLimit;
        }

        internal static StressTestData Parse(ATUri a_uri, List<string> a_simulAdapterNames) {
            // Gives a non-stress result when the URI is not of VDir kind, the adapter list is null
            // or empty, or the URI's adapter is not in the list.
            if(IsNotVDirUri(a_uri.Kind)
            || AreSimulAdaptersMissing(a_simulAdapterNames))
                return CreateIsNoStressTest();

            var adapterNameFromUri = GetAdapterNameFrom(a_uri);
            if(!IsSimulAdapter(adapterNameFromUri, a_simulAdapterNames))
                return CreateIsNoStressTest();

            return CreateValid();
        }

        internal static bool IsNotVDirUri(ATUri.UriKind a_uriKind) {
            return a_uriKind != ATUri.UriKind.VDir;
        }

        private static bool AreSimulAdaptersMissing(IEnumerable<string> a_simulAdapterNames) {
            return a_simulAdapterNames == null || !a_simulAdapterNames.Any();
        }

        private static String GetAdapterNameFrom(ATUri a_uri) {
            // Takes the second comma-separated part, lowercases it and strips "adapter=", so
            // "x,Adapter=Sim1" gives "sim1".
            return a_uri.Uri.Split(',')[1].ToLower().Replace("adapter=", "");
        }

        private static bool IsSimulAdapter(string a_adapterNameFromUri, IEnumerable<String> a_simulAdapterNames) {
            // Both sides are lowercased, so the comparison ignores case.
            return a_simulAdapterNames.Count(
                adapter => adapter.ToLower() == a_adapterNameFromUri) > 0;
        }

        /// <summary>
        /// URI-based simulations send contacts and finish with Success; Limit stays null and
        /// SearchValue stays empty.
        /// </summary>
        private static StressTestData CreateValid() {
            return new StressTestData {
                IsStressTest = true,
                SearchResultState = VDCSearchState.Success,
                SimulIdentifier = SimulIdentifiers.SendContactsFinishSuccess
            };
        }
    }
}
