/*
 * Analyzer that splits text only on whitespace and lower-cases each token, so punctuation stays
 * inside tokens.
 */
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Util;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    internal class WhitespaceLowercaseAnalyzer : Analyzer
    {
		protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
		{
			WhitespaceTokenizer source = new WhitespaceTokenizer(LuceneVersion.LUCENE_48, reader);
			TokenStream filter = new StandardFilter(LuceneVersion.LUCENE_48, source);
			filter = new LowerCaseFilter(LuceneVersion.LUCENE_48, filter);
			// Example: "Hello World-X" gives the tokens "hello" and "world-x".
			return new TokenStreamComponents(source, filter);
		}
	}
}
