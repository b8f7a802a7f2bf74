namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// index replication engine type
    /// </summary>
    internal static class VDFullTextSearchEngineType
    {
        /// <summary>
        /// Plain string constants rather than an enum; the text itself is the identifier.
        /// </summary>
        public const string None = "None";
        public const string MSSQL = "MSSQL";
        public const string Lucene = "Lucene";
    }
}
