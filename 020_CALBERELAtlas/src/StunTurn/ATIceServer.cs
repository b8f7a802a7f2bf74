/*
 * Builds a multi-line text view of an ICE server entry. ToDisplayString writes one "Key(value)"
 * line per field through addDisplay, and renders the Urls list as a "Urls:" header followed by the
 * text from convert.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.StunTurn {
  public class ATIceServer {
    public String Username {
      get;
      set;
    }

    public String Credential {
      get;
      set;
    }

    public String Url {
      get;
      set;
    }

    public List<String> Urls {
      get;
      set;
    }

    /// <summary>
    /// Username and Credential always appear, shown as "null" when unset. Url and the Urls block
    /// appear only when they are non-null.
    /// </summary>
    public string ToDisplayString() {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      addDisplay(sb, nameof(Username), Username);
      addDisplay(sb, nameof(Credential), Credential);

      if (null != Url) {
        addDisplay(sb, nameof(Url), Url);
      }

      if (null != Urls) {
        // An empty Urls list still writes the header: convert returns null, so addDisplayEntry
        // appends nothing after it.
        addDisplayEntry(sb, nameof(Urls), true);
        addDisplayEntry(sb, convert(Urls), false);
      }

      return sb.ToString();
    }

    static bool addDisplay(System.Text.StringBuilder sb, string a_keyName, string a_val) {
      if (null == sb) { return false; }
      if (null == a_keyName) { return false; }

      sb.AppendLine($"{a_keyName}({a_val ?? "null"})");
      return true;
    }

    static bool addDisplayEntry(System.Text.StringBuilder sb, string a_keyName, bool a_asKey = false) {
      if (null == sb) { return false; }
      if (null == a_keyName) { return false; }

      if (a_asKey) {
        sb.AppendLine($"{a_keyName}:");
      }
      else {
        sb.AppendLine($"{a_keyName}");
      }
      return true;
    }

    static string createDisplay(string a_keyName, string a_val) {
      if (null == a_keyName) { return ""; }

      return $"{a_keyName}({a_val ?? "null"})";
    }

    /// <summary>
    /// For ["a", "", "b"] the result is "a" and "b" on separate lines with a trailing newline,
    /// which the caller's AppendLine turns into an extra blank line.
    /// </summary>
    string convert(List<String> a_stringList) {
      if (null == a_stringList) { return null; }

      if (a_stringList.Count < 1) { return null; }

      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (var temp in a_stringList) {
        if (!String.IsNullOrEmpty(temp)) {
          sb.AppendLine($"{temp}");
        }
      }
      return sb.ToString();
    }
  }
}
