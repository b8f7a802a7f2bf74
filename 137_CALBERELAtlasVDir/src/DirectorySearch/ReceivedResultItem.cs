/*
 * Wraps one received batch of contact tuples for a request and works out its search state from it.
 * A batch counts as a completed search only when it holds exactly one tuple whose first dictionary
 * has the response-state key. The constructor reads that key once into SearchState and falls back
 * to Pending when the key is missing or its text does not parse as a VDCSearchState. Provider
 * messages come from the second dictionary of that same single tuple.
 */
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
    internal class ReceivedResultItem
    {
        public const int TelegramIndexNotFound = -1;

        public ATGuid RequestId { get; private set; }
        public List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> Contacts { get; private set; }
        public VDCSearchState SearchState { get; private set; }

        public ReceivedResultItem(ATGuid a_requestId, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> a_contacts)
        {
            RequestId = a_requestId;
            Contacts = a_contacts;
            // Must come after Contacts is assigned, because GetSearchState reads Contacts.
            SearchState = this.GetSearchState();
        }

        public bool IsSearchCompleted()
        {
            return this.ContainsResponseKey();
        }

        private bool ContainsResponseKey()
        {
            return this.Contacts.Count == 1 && this.Contacts[0].Item1.ContainsKey("VDSSearchResponseState");
        }

        private VDCSearchState GetSearchState()
        {
            VDCSearchState _searchState;
            if (this.ContainsResponseKey() && Enum.TryParse<VDCSearchState>(this.Contacts[0].Item1["VDSSearchResponseState"].ToString(), out _searchState))
            {
                return _searchState;
            }

            return VDCSearchState.Pending;
        }

        public List<string> GetProviderMessages()
        {
            if (this.ContainsProviderMessages())
            {
                String _providerMessage = this.Contacts[0].Item2["ResponseProviderMessages"].ToString();
                return new List<string> { _providerMessage };
            }

            return new List<string>();
        }

        private bool ContainsProviderMessages()
        {
            return this.Contacts.Count == 1 && this.Contacts[0].Item2.ContainsKey("ResponseProviderMessages");
        }
    }
}
