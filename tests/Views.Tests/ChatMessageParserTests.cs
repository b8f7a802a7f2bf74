using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model.Extensions;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// Chat message parsing as the parser splits a message before it writes WPF text elements (which Mono lacks): text
    /// smileys become emoji first, then a link runs from its protocol to the next end mark, or inside braces to the
    /// closing brace. The client has no mention handling.
    /// </summary>
    public class ChatMessageParserTests
    {
        /// <summary>The last text element of the link the parser finds at a_start, or null where it finds text.</summary>
        private static int? LinkEnd(string a_message, int a_start, char? a_closingBrace = null)
        {
            var elements = new List<string>();
            var enumerator = StringInfo.GetTextElementEnumerator(a_message);
            while (enumerator.MoveNext())
                elements.Add(enumerator.GetTextElement());
            var args = new object[] { elements.ToArray(), a_start, a_closingBrace, null };
            var isUri = (bool)typeof(ChatMessageParser).GetMethod("IsUri", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return isUri ? (int?)args[3] : null;
        }

        [Fact]
        public void Smileys_become_emoji_and_links_end_at_a_space_or_their_closing_brace()
        {
            Assert.Equal("Hi 🙂", "Hi :-)".ReplaceTextWithEmoticons());

            const string text = "see www.example.com/a ok (https://example.com/b c) or http://a";
            Assert.Equal(text.IndexOf(" ok") - 1, LinkEnd(text, text.IndexOf("www.")));
            Assert.Equal(text.IndexOf(')') - 1, LinkEnd(text, text.IndexOf('('), ')'));
            // Too short after its protocol, or no protocol at all: text.
            Assert.Null(LinkEnd(text, text.IndexOf("http://")));
            Assert.Null(LinkEnd(text, text.IndexOf("example.com")));
        }
    }
}
