/*
 * Turns a chat message string into WPF inlines in the caller's InlineCollection: plain text Runs,
 * clickable Hyperlinks and emoji Rectangles. A static ParseChatMessage builds a single-use parser
 * and calls Parse. Parse splits the message into text elements and walks them, sending link
 * candidates through AddUriOrText and IsUri and emojis through AddEmoji. Plain text collects in
 * one StringBuilder, which AddRun flushes before every link or emoji and at the end, so the
 * original order is kept. When the message held only emojis and whitespace, ScaleEmojis enlarges
 * the rectangles collected in m_insertedEmojis.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using CALBEREL.XPhone.Emoji;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Classes
{
	public sealed class ChatMessageParser : IDisposable
	{
		private const string Http = "http://";
		private const string Https = "https://";
		private const string Www = "www.";
		private const string MailTo = "mailto:";
		private const string FilePath = "file://";
		private const string UncPath = "\\\\";
		private const string Tel = "tel:";

		private static readonly int s_protocolMaxLength;

		/// <summary>
		/// Maps an opening brace element to its closing char. A link right after an opening brace
		/// ends before the matching closing char instead of at whitespace.
		/// </summary>
		private static readonly Dictionary<string, char> s_braces = new Dictionary<string, char>
		{
			{"(", ')'},
			{"[", ']'},
			{"{", '}'},
			{"<", '>'},
			{"'", '\''},
			{"\"", '"'}
		};

		private static readonly Dictionary<string, int> s_protocols = new Dictionary<string, int>();

		private InlineCollection m_inlines;

		private string m_message;
		private Brush m_hyperlinkBrush;
		private Brush m_hyperlinkHighlightBrush;
		/// <summary>
		/// Every emoji rectangle added, so ScaleEmojis can resize them once the whole message is
		/// known.
		/// </summary>
		private List<Rectangle> m_insertedEmojis = new List<Rectangle>();
		private readonly bool m_shouldAddHyperLink;
		private readonly bool m_scaleEmojis;

		// do not dispose here
		private IEmojiCache m_emojiCache;

		/// <summary>
		/// Each size is the font size times its scaling factor, or the font size itself when no
		/// settings were given.
		/// </summary>
		private readonly int m_emojiSizeBig;
		private readonly int m_emojiSizeMedium;
		private readonly int m_emojiSizeSmall;
		private readonly int m_emojiAdditionalMargin;

		/// <summary>
		/// Elements that end a link not enclosed in braces; they are compared with whole text
		/// elements.
		/// </summary>
		private static readonly string[] s_uriEndMarks =
		{
			" ",
			". ",
			Environment.NewLine,
			"\r",
		};

		static ChatMessageParser()
		{
			s_protocols.Add(Http, 12);
			s_protocols.Add(Https, 12);
			s_protocols.Add(Www, 9);
			s_protocols.Add(MailTo, 12);
			s_protocols.Add(FilePath, 10);
			s_protocols.Add(UncPath, 4);
			s_protocols.Add(Tel, 6);
			s_protocolMaxLength = s_protocols.Keys.Max(a_p => a_p.Length);
		}

		private ChatMessageParser(IEmojiCache a_emojiCache,
									InlineCollection a_inlines,
									string a_message,
									double a_fontSize,
									Brush a_hyperlinkBrush = null,
									Brush a_hyperlinkHighlightBrush = null,
									bool a_shouldAddHyperLink = false,
									EmojiScalingSettings? a_scalingSettings = null)
		{
			m_inlines = a_inlines;
			m_message = a_message;

			m_hyperlinkBrush = a_hyperlinkBrush;
			m_hyperlinkHighlightBrush = a_hyperlinkHighlightBrush;
			m_shouldAddHyperLink = a_shouldAddHyperLink;

			// Scaling is on only when settings are passed; otherwise every factor below is 1.
			// Example: font size 14 and a big factor of 2 give m_emojiSizeBig 28 and a margin of
			// 7.
			m_scaleEmojis = a_scalingSettings != null;

			m_emojiCache = a_emojiCache;

			var settings = a_scalingSettings.GetValueOrDefault();
			m_emojiSizeBig = Convert.ToInt32(a_fontSize * (m_scaleEmojis ? settings.BigEmojiSize : 1));
			m_emojiSizeMedium = Convert.ToInt32(a_fontSize * (m_scaleEmojis ? settings.MiddleEmojiSize : 1));
			m_emojiSizeSmall = Convert.ToInt32(a_fontSize * (m_scaleEmojis ? settings.SmallEmojiSize : 1));
			m_emojiAdditionalMargin = Convert.ToInt32(a_fontSize / 2);
		}

		/// <summary>
		/// Hyperlinks are enabled. a_replaceEmojis false leaves emoji characters as text, and a
		/// null a_scalingSettings keeps every emoji at font size.
		/// </summary>
		public static void ParseChatMessage(InlineCollection a_inlines,
											string a_message,
											double a_fontSize,
											Brush a_hyperlinkBrush,
											Brush a_hyperlinkHighlightBrush,
											EmojiScalingSettings? a_scalingSettings,
											bool a_replaceEmojis = true)
		{
			using (var parser =
				new ChatMessageParser(EmojiCache.Instance,
										a_inlines,
										a_message,
										a_fontSize,
										a_hyperlinkBrush,
										a_hyperlinkHighlightBrush,
										true,
										a_scalingSettings))
			{
				parser.Parse(a_replaceEmojis);
			}
		}

		/// <summary>
		/// No hyperlinks, so link text stays plain; there are no brushes or scaling, and emojis are
		/// always replaced.
		/// </summary>
		public static void ParseChatMessage(InlineCollection a_inlines, string a_message, double a_fontSize)
		{
			using (var parser = new ChatMessageParser(EmojiCache.Instance, a_inlines, a_message, a_fontSize))
			{
				parser.Parse(true);
			}
		}

		private void Parse(bool a_replaceEmoji)
		{
			// Cleared before the empty check, so a null or empty message still removes earlier
			// content.
			m_inlines.Clear();

			if (string.IsNullOrEmpty(m_message))
			{
				return;
			}

			// The scan works on the converted text, so emoticons that were turned into emoji
			// characters are matched as emojis.
			m_message = m_message.ReplaceTextWithEmoticons();

			var index = 0;
			var sb = new StringBuilder();
			// Text elements keep a surrogate pair or combined sequence at one index, and all index
			// arithmetic below relies on that.
			var multiByteElements = GetMultiByteElements();
			// Until something has been added, a link or emoji is preceded by an empty Run.
			var isFirst = true;
			// null means nothing seen yet, true means emojis with only whitespace between them,
			// and false means other visible content.
			bool? onlyEmojis = null;

			while (index < multiByteElements.Length)
			{
				var element = multiByteElements[index];

				char closingBrace;
				// An opening brace may start a braced link; if IsUri rejects it, the brace is
				// appended as text.
				if (s_braces.TryGetValue(element, out closingBrace)) // is opening brace
				{
					index = AddUriOrText(multiByteElements, index, closingBrace, sb, element, isFirst);
					isFirst = false;

					onlyEmojis = string.IsNullOrWhiteSpace(element) ? onlyEmojis : false;
				}
				else if (m_emojiCache.IsEmoji(element) && a_replaceEmoji)
				{
					if (isFirst)
					{
						m_inlines.Add(new Run());
						isFirst = false;
					}
					if (onlyEmojis == null)
					{
						onlyEmojis = true;
					}

					AddRun(sb);
					index = AddEmoji(multiByteElements, index);
				}
				else
				{
					index = AddUriOrText(multiByteElements, index, null, sb, element, isFirst);
					isFirst = false;

					onlyEmojis = string.IsNullOrWhiteSpace(element) ? onlyEmojis : false;
				}
			}

			// Two emojis separated by a space scale; "hi" followed by an emoji, or a message with
			// no emoji, does not.
			if (onlyEmojis == true)
			{
				ScaleEmojis();
			}

			AddRun(sb);
		}

		private string[] GetMultiByteElements()
		{
			var enumerator = StringInfo.GetTextElementEnumerator(m_message);
			var elements = new List<string>();
			while (enumerator.MoveNext())
			{
				elements.Add(enumerator.GetTextElement());
			}

			return elements.ToArray();
		}

		/// <summary>
		/// Returns the index where the scan continues: past the whole link when IsUri accepts one,
		/// otherwise just past a_element, which is added to the pending text.
		/// </summary>
		private int AddUriOrText(string[] a_elements, int a_startIndex, char? a_closingBrace, StringBuilder a_sb, string a_element, bool a_isFirst)
		{
			int endIndex;
			if (IsUri(a_elements, a_startIndex, a_closingBrace, out endIndex))
			{
				if (a_isFirst) m_inlines.Add(new Run());

				AddRun(a_sb);

				var nextA_startIndex = endIndex + 1;
				var uriStartIndex = a_startIndex;
				if (m_shouldAddHyperLink)
				{
					uriStartIndex += a_closingBrace != null ? 1 : 0;
					var uri = string.Join(null, a_elements, uriStartIndex, endIndex - uriStartIndex + 1);

					try
					{
						// Building the Uri can throw for text it cannot parse, and AddHyperlink
						// adds nothing before that point, so the catch keeps the link as text.
						AddHyperlink(uri);
					}
					catch
					{
						a_sb.Append(uri);
					}

					nextA_startIndex += a_closingBrace != null ? 1 : 0;
				}
				else
				{
					// Without hyperlinks the opening brace stays in the text, and the closing
					// brace is handled by the next scan step.
					var uri = string.Join(null, a_elements, uriStartIndex, endIndex - uriStartIndex + 1);
					a_sb.Append(uri);
				}

				AddEmptyRunAsLastElement(a_elements, nextA_startIndex);
				return nextA_startIndex;
			}

			a_sb.Append(a_element);
			return a_startIndex + 1;
		}

		/// <summary>
		/// Greedy match from a_startIndex. The test text runs from the current segment start to
		/// nextElementEndIndex plus currentEmojiLength: a full emoji moves the confirmed end
		/// forward, a prefix accepted by HasCandidate widens the window, and anything else stops
		/// the loop. An EmptyConnector element starts a new segment after it, so "A,
		/// EmptyConnector, B" with A and B as emojis is consumed as one span. If FindEmoji finds no
		/// image for the span, its elements are skipped without output.
		/// </summary>
		private int AddEmoji(string[] a_elements, int a_startIndex)
		{
			var currentEmojiLength = 1;
			var nextElementStartIndex = a_startIndex;

			var nextElementEndIndex = nextElementStartIndex;

			while (nextElementEndIndex + currentEmojiLength <= a_elements.Length)
			{
				if (a_elements[nextElementEndIndex + currentEmojiLength - 1] == UnicodeCodePoint.EmptyConnector)
				{
					nextElementStartIndex = nextElementEndIndex + currentEmojiLength;
					nextElementEndIndex = nextElementStartIndex;
					currentEmojiLength = 1;

					continue;
				}

				var text = string.Join(null, a_elements, nextElementStartIndex, nextElementEndIndex + currentEmojiLength - nextElementStartIndex);

				if (m_emojiCache.IsEmoji(text))
				{
					nextElementEndIndex += currentEmojiLength;
				}
				else if (m_emojiCache.HasCandidate(text))
				{
					currentEmojiLength++;
				}
				else
				{
					break;
				}
			}

			var element = string.Join(null, a_elements, a_startIndex, nextElementEndIndex - a_startIndex);

			Emoji.Emoji emoji;
			if (m_emojiCache.FindEmoji(element, out emoji))
			{
				AddEmojiImage(emoji);
			}

			var nextA_startIndex = nextElementEndIndex;
			AddEmptyRunAsLastElement(a_elements, nextA_startIndex);

			return nextA_startIndex;
		}

		private static bool IsUri(string[] a_elements, int a_startIndex, char? a_closingBrace, out int a_endIndex)
		{
			a_endIndex = -1;

			if (a_closingBrace != null)
			{
				a_startIndex++;
			}

			// With fewer than 8 elements left, the test string is empty and the result is false,
			// so short text near the end of the message never becomes a link.
			var length = a_startIndex + s_protocolMaxLength > a_elements.Length
							? 0
							: s_protocolMaxLength;
			var protocolTestString = string.Join(null, a_elements, a_startIndex, length);
			if (string.IsNullOrEmpty(protocolTestString))
			{
				return false;
			}

			var protocol = s_protocols.FirstOrDefault(a_p => protocolTestString.StartsWith(a_p.Key.ToLower()));
			if (protocol.Key == null)
			{
				return false;
			}

			a_endIndex = GetEndIndex(a_elements, a_startIndex, a_closingBrace);
			return a_endIndex - a_startIndex > protocol.Value;
		}

		private static int GetEndIndex(string[] a_elements, int a_startIndex, char? a_closingBrace)
		{
			if (a_closingBrace != null)
			{
				var closingBrace = a_closingBrace.ToString();
				// With no closing brace, FindIndex returns -1 and the end becomes -2, so the span
				// check in IsUri fails.
				return Array.FindIndex(a_elements, a_startIndex, a_e => a_e == closingBrace) - 1;
			}

			return FindUriEndMark(a_elements, a_startIndex);
		}

		/// <summary>
		/// Returns the index of the element before the first end mark, or of the last element when
		/// no mark follows.
		/// </summary>
		private static int FindUriEndMark(string[] a_elements, int a_startIndex)
		{
			var index = Array.FindIndex(a_elements, a_startIndex, a_e => s_uriEndMarks.Contains(a_e));

			if (index > 0)
			{
				return index - 1;
			}

			return a_elements.Length - 1;
		}

		private void AddRun(StringBuilder a_stringBuilder)
		{
			// Adds a Run only for non-empty text, but always clears the builder so it can be
			// reused.
			if (a_stringBuilder.Length > 0)
			{
				m_inlines.Add(new Run(a_stringBuilder.ToString()));
			}
			a_stringBuilder.Clear();
		}

		private void AddHyperlink(string a_uri)
		{
			var hyperlink = CreateHyperlink(a_uri);
			CreateHyperlinkRequestNavigateHandler(hyperlink);
			AddHyperlinkColoringHandler(hyperlink);

			hyperlink.Inlines.Add(new Run(a_uri) { Foreground = m_hyperlinkBrush });
			m_inlines.Add(hyperlink);
		}

		private static Hyperlink CreateHyperlink(string a_uri)
		{
			var hyperlink = new Hyperlink
			{
				IsEnabled = true,
				NavigateUri = new Uri(a_uri.IndexOf(Www, StringComparison.Ordinal) == 0 ? (Http + a_uri) : a_uri)
			};

			return hyperlink;
		}

		/// <summary>
		/// File URIs open Explorer with the file selected; quotes are removed from the path before
		/// it is wrapped in quotes. Other URIs are started from the URL-decoded absolute URI.
		/// Failures go to the messenger under ErrorMessage and leave Handled unset.
		/// </summary>
		private static void CreateHyperlinkRequestNavigateHandler(Hyperlink a_hyperlink)
		{
			a_hyperlink.RequestNavigate += (a_s, a_e) =>
			{
				try
				{
					var process = a_e.Uri.IsFile
						? new System.Diagnostics.ProcessStartInfo("explorer.exe", "/select,\"" + a_e.Uri.LocalPath.Replace("\"", string.Empty) + "\"")
						: new System.Diagnostics.ProcessStartInfo(System.Web.HttpUtility.UrlDecode(a_e.Uri.AbsoluteUri));
					System.Diagnostics.Process.Start(process);
					a_e.Handled = true;
				}
				catch (Exception ex)
				{
					Messenger.Default.Send(ex.GetDetailedMessage(), MessengerToken.ErrorMessage);
				}
			};
		}

		private void AddHyperlinkColoringHandler(Hyperlink a_hyperlink)
		{
			// Copied to locals so the handlers keep working after Dispose sets the fields to null.
			var hyperlinkHighlightBrush = m_hyperlinkHighlightBrush;
			var hyperlinkBrush = m_hyperlinkBrush;

			a_hyperlink.MouseEnter += (a_s, a_e) =>
			{
				// Both handlers read IsMouseOver when they run and color the link and each of its
				// inlines to match.
				var brush = a_hyperlink.IsMouseOver ? hyperlinkHighlightBrush : hyperlinkBrush;

				a_hyperlink.Foreground = brush;
				foreach (var inline in a_hyperlink.Inlines)
				{
					inline.Foreground = brush;
				}
			};

			a_hyperlink.MouseLeave += (a_s, a_e) =>
			{
				var brush = a_hyperlink.IsMouseOver ? hyperlinkHighlightBrush : hyperlinkBrush;

				a_hyperlink.Foreground = brush;
				foreach (var inline in a_hyperlink.Inlines)
				{
					inline.Foreground = brush;
				}
			};
		}

		private void AddEmojiImage(Emoji.Emoji a_emoji)
		{
			// Emojis start at the small size; ScaleEmojis may enlarge them later.
			var rectangle = a_emoji.GetRectangle(m_emojiSizeSmall);
			m_inlines.Add(rectangle);
			m_insertedEmojis.Add(rectangle);
		}

		/// <summary>
		/// Called after a link or emoji; adds an empty Run when that element consumed the rest of
		/// the message.
		/// </summary>
		private void AddEmptyRunAsLastElement(string[] a_elements, int a_nextIndex)
		{
			if (a_nextIndex >= a_elements.Length)
			{
				m_inlines.Add(new Run());
			}
		}

		/// <summary>
		/// Needs scaling settings and at least one emoji. One to three emojis get the big size and
		/// more get the medium size. Each also gains half the font size as extra top margin, e.g.
		/// font size 12 with two emojis gives the big size and 6 more top margin.
		/// </summary>
		private void ScaleEmojis()
		{
			if (!m_scaleEmojis)
			{
				return;
			}

			if (!m_insertedEmojis.Any())
			{
				return;
			}

			var emojiSize = m_emojiSizeMedium;
			if (m_insertedEmojis.Count <= 3)
			{
				emojiSize = m_emojiSizeBig;
			}

			m_insertedEmojis.ForEach(a_emoji =>
			{
				a_emoji.Width = emojiSize;
				a_emoji.Height = emojiSize;
				a_emoji.Margin = new System.Windows.Thickness(a_emoji.Margin.Left, a_emoji.Margin.Top + m_emojiAdditionalMargin, a_emoji.Margin.Right, a_emoji.Margin.Bottom);
			});
		}

		/// <summary>
		/// Only drops references; the shared emoji cache is not disposed.
		/// </summary>
		public void Dispose()
		{
			m_inlines = null;
			m_message = null;
			m_hyperlinkBrush = null;
			m_hyperlinkHighlightBrush = null;
			m_insertedEmojis = null;
			m_emojiCache = null;
		}
	}
}
