/*
 * Refreshes a Lucene DirectoryReader. Callers must replace their reference with the returned
 * reader, because when the index has changed the old reader gets disposed.
 */
using Lucene.Net.Index;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extension4LuceneDirectoryReader
    {
        /// <summary>
        /// Reopen and close the reader if necessary
        /// </summary>
        public static DirectoryReader ReopenAndClose(this DirectoryReader a_reader)
        {
            // See: https://lucene.apache.org/core/6_6_2/core/org/apache/lucene/index/DirectoryReader.html
            var newReader = DirectoryReader.OpenIfChanged(a_reader);
            // OpenIfChanged returns null when nothing changed since the reader opened, so the same
            // reader is returned unchanged.
            if (newReader != null)
            {
                a_reader.Dispose();
                return newReader;
            }
            return a_reader;
        }
    }
}
