/*
 * Internal string names for the fuzzy search modes Default, Mode1 and Mode2.
 */
namespace CALBEREL.Atlas.VDir.IndexRepository
{
    static class FuzzySearchMode
    {
        public const string Default = "Default";
        public const string Mode1 = "Mode1";
        public const string Mode2 = "Mode2";
    }
}
