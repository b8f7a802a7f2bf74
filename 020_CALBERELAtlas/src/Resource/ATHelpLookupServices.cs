/*
 * Builds help page URLs from an embedded semicolon-separated table that maps numeric topic ids to
 * a file name and an optional anchor. The table is parsed once on first lookup and kept in a
 * static dictionary for later calls. GetHelpUrl joins the base URL, the lowercased language code
 * and the file name, and returns an empty string for unknown topics.
 */
using System.Globalization;
using System.IO;
using System.Reflection;

namespace CALBEREL.Atlas.Resource
{
  public sealed class ATHelpLookupServices
  {
    public static readonly ATHelpLookupServices Instance = new ATHelpLookupServices();

    private const string HelpLookupTableResourceName = "CALBEREL.Atlas.HelpLookupTable.csv";
    private const string FallbackHelpLanguage = "en";

    private ATHelpLookupServices()
    {
    }

    public string GetHelpUrl(int a_topicId, string a_languageId, string a_baseUrl)
    {
      // Null or blank input falls back to "en", including a null CultureInfo passed to the other
      // overload.
      if (string.IsNullOrWhiteSpace(a_languageId))
      {
        a_languageId = FallbackHelpLanguage;
      }

      // a_baseUrl must be non-null. For example, base "help", language "EN" and topic file "a.htm"
      // give "help/en/a.htm"; the anchor in Item2 is not used.
      if (!a_baseUrl.EndsWith("/"))
      {
        a_baseUrl += "/";
      }

      System.Tuple<string, string> topic;
      if (CachedTable.TryGetValue(a_topicId, out topic))
      {
        return a_baseUrl + a_languageId.ToLower() + "/" + topic.Item1;
      }

      return string.Empty;
    }

    public string GetHelpUrl(int a_topicId, CultureInfo a_languageId, string a_baseUrl)
    {
      return GetHelpUrl(a_topicId, a_languageId?.TwoLetterISOLanguageName, a_baseUrl);
    }

    private static System.Collections.Generic.Dictionary<int, System.Tuple<string, string>> s_cachedTable;
    private static System.Collections.Generic.Dictionary<int, System.Tuple<string, string>> CachedTable
    {
      get
      {
        // Whatever ReadTableData returns is cached, including an empty or partial table after a
        // failure.
        return s_cachedTable ?? (s_cachedTable = ReadTableData());
      }
    }

    private static System.Collections.Generic.Dictionary<int, System.Tuple<string, string>> ReadTableData()
    {
      var table = new System.Collections.Generic.Dictionary<int, System.Tuple<string, string>>();
      try
      {
        var myAssembly = Assembly.GetExecutingAssembly();

        using (var sr = myAssembly.GetManifestResourceStream(HelpLookupTableResourceName))
        using (var stream = new StreamReader(sr))
        {
          string line;
          while ((line = stream.ReadLine()) != null)
          {
            // Lines with fewer than two fields or a non-numeric id are skipped, and a repeated id
            // keeps the last line's values.
            string[] parts = line.Split(';');
            int topicId;
            if (parts.Length >= 2 && int.TryParse(parts[0], out topicId))
            {
              string filename = parts[1];
              string anchor = string.Empty;
              if (parts.Length > 2)
              {
                anchor = parts[2];
              }
              table[topicId] = new System.Tuple<string, string>(filename, anchor);
            }
          }
        }
      }
      catch (System.Exception e)
      {
        // A read failure, such as a missing resource, is traced, and the rows parsed before it are
        // still returned.
        AtlasCltLog.Common.TRACE(e);
      }
      return table;
    }
  }
}
