using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas
{
  /// <summary>
  /// <para lang="cs">
  /// Třída zajišťující zjednodušené možnost pro kontrolu řetězců podle jednoduchého vyhledávacího řetězce
  /// zadaného společně s přidáváním negativního řetězce.
  /// </para>
  /// </summary>
  public class ATSearchString
  {
    #region Private subclasses

    /// <summary>
    /// <para lang="cs">
    /// Třídy pro reprezentaci stavu formátované hodnoty.
    /// </para>
    /// </summary>
    private class ATSearchStringFormatted
    {
      /// <summary>
      /// <para lang="cs">
      /// Konstruktor (výchozí).
      /// </para>
      /// </summary>
      /// <param name="index">
      /// <para lang="cs">Index.</para>
      /// </param>
      /// <param name="value">
      /// <para lang="cs">Hodnota.</para>
      /// </param>
      /// <param name="format">
      /// <para lang="cs">Formát.</para>
      /// </param>
      public ATSearchStringFormatted(int index, string value, Func<string, string> format)
      {
        Index = index;
        Value = value;
        Format = format;
      }

      /// <summary>
      /// <para lang="cs">
      /// Funkce pro formátování hodnoty před jejím ověřením.
      /// </para>
      /// </summary>
      public Func<string, string> Format { get; private set; }

      /// <summary>
      /// <para lang="cs">
      /// Index hodnoty.
      /// </para>
      /// </summary>
      public int Index { get; private set; }

      /// <summary>
      /// <para lang="cs">
      /// Hodnota.
      /// </para>
      /// </summary>
      public string Value { get; set; }

      /// <summary>
      /// <para lang="cs">
      /// Indikace, že proběhlo formátování hodnoty.
      /// </para>
      /// </summary>
      public bool ValueFormatted { get; set; }
    }

    #endregion Private subclasses

    #region Fields

    /// <summary>
    /// <para lang="cs">
    /// Metoda pro ověření, že v řetězcích z pole jsou přítomny hodnoty pro ověření zařazené do pole ověření.
    /// </para>
    /// </summary>
    private Func<string, List<string>, bool> methodCheck = null;

    /// <summary>
    /// <para lang="cs">
    /// Metoda pro ověření, že v řetězcích z pole jsou přítomny hodnoty pro ověření zařazené do pole ověření.
    /// </para>
    /// </summary>
    private Func<ATSearchStringFormatted, List<string>, bool> methodCheckFormatted = null;

    /// <summary>
    /// <para lang="cs">
    /// Pole obsahující negativní hodnoty pro vyhledávání.
    /// </para>
    /// </summary>
    private List<string> searchNegatives = null;

    /// <summary>
    /// <para lang="cs">
    /// Negativní hodnoty pro vyhledávání formátované pro jednotlivé indexy ověřovaných hodnot.
    /// </para>
    /// </summary>
    private Dictionary<int, List<string>> searchNegativesFormatted = null;

    /// <summary>
    /// <para lang="cs">
    /// Pole obsahující pozitivní hodnoty pro vyhledávání.
    /// </para>
    /// </summary>
    private List<string> searchPositives = null;

    /// <summary>
    /// <para lang="cs">
    /// Pozitivní hodnoty pro vyhledávání formátované pro jednotlivé indexy ověřovaných hodnot.
    /// </para>
    /// </summary>
    private Dictionary<int, List<string>> searchPositivesFormatted = null;

    /// <summary>
    /// <para lang="cs">
    /// Objekt pro synchronizaci přístupu k formátovaným hodnotám pro vyhledávání.
    /// </para>
    /// </summary>
    private object syncRoot = null;

    /// <summary>
    /// <para lang="cs">
    /// Regulární výraz pro rozdělení slov (celých nebo částí) zadaných do vyhledávacího pole.
    /// </para>
    /// </summary>
    private static readonly Regex regexSplit;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// <para lang="cs">
    /// Konstruktor (statický).
    /// </para>
    /// </summary>
    static ATSearchString()
    {
      ATSearchString.regexSplit = new Regex(@"[ ]+", RegexOptions.Compiled);
    }

    /// <summary>
    /// <para lang="cs">
    /// Konstruktor (defaultní zakázaný s <see langword="private"/>).
    /// </para>
    /// </summary>
    private ATSearchString()
    {
      methodCheck = null;
      methodCheckFormatted = null;
      searchNegatives = null;
      searchNegativesFormatted = null;
      searchPositives = null;
      searchPositivesFormatted = null;
      syncRoot = null;
    }

    /// <summary>
    /// <para lang="cs">
    /// Konstruktor.
    /// </para>
    /// </summary>
    /// <param name="search">
    /// <para lang="cs">Text, který bude rozdělen.</para>
    /// </param>
    public ATSearchString(string search)
      : this()
    {
      if (!String.IsNullOrWhiteSpace(search))
      {
        searchNegatives = new List<string>();
        searchPositives = new List<string>();

        syncRoot = new object();

        // Matching is a case-insensitive substring search: "nov" matches "Novák". Null values
        // never match.
        methodCheck = (value, seeks) => { return seeks.Any((s) => { return (value != null) && (value.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) > -1); }); };
        methodCheckFormatted = (value, seeks) => {
          return
            seeks.Any(
              (s) => {
                // Each value is formatted lazily, at most once, the first time a search term is
                // tested against it. The formatted text replaces the stored value.
                if (value.Value == null)
                {
                  return false;
                }
                if ((value.Format != null) && (value.ValueFormatted == false))
                {
                  value.Value = value.Format(value.Value);
                  value.ValueFormatted = true;
                }
                return value.Value.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) > -1;
              });
        };

        // Asterisks are removed, because matching is already by substring. One or more spaces
        // separate terms, while tabs and other whitespace stay part of a term.
        String[] text = regexSplit.Split(search.Replace("*", String.Empty));

        foreach (string s in text)
        {
          // A lone "-" is not treated as a negative term. It falls through and is added as a
          // positive term.
          if ((s.StartsWith("-")) && (s.Length > 1))
          {
            searchNegatives.Add(s.Substring(1));
          }
          else if (s.Length > 0)
          {
            searchPositives.Add(s);
          }
        }
      }
    }

    #endregion Constructors

    #region Public methods

    /// <summary>
    /// <para lang="cs">
    /// Metoda pro ověření, že žádná z hodnot neobsahuje žádný z negativních řetězců a zároveň alespoň jedna hodnota
    /// obsahuje některý z pozitivních řetězců (nebo nejsou zadány žádné pozitivní řetězce).
    /// </para>
    /// </summary>
    /// <param name="values">
    /// <para lang="cs">Ověřované hodnoty.</para>
    /// </param>
    /// <param name="formats">
    /// <para lang="cs">Formáty hodnot.</para>
    /// </param>
    /// <returns>
    /// <para lang="cs">
    /// <see langword="true"/>, pokud hodnoty vyhovují vyhledávacímu řetězci.
    /// </para>
    /// </returns>
    public bool Check(string[] values, Func<string, string>[] formats = null)
    {
      // A blank search string leaves every list null, so everything passes. An empty values array
      // also passes.
      if (
        (searchNegatives == null)
        || (values == null)
        || (values.Length.Equals(0)))
      {
        // Není zadán vyhledávací výraz nebo nejsou žádné ověřované hodnoty
        return true;
      }

      if ((formats == null) || (formats.Length.Equals(0)))
      {
        // Per-index caches built for an earlier call with formats are dropped, so a later call
        // with formats rebuilds them.
        if (searchNegativesFormatted != null)
        {
          lock (syncRoot)
          {
            if (searchNegativesFormatted != null)
            {
              searchNegativesFormatted = null;
              searchPositivesFormatted = null;
            }
          }
        }

        // "-" je negativum
        return
          !values.Any(
            v =>
              (!searchNegatives.Count.Equals(0) && methodCheck(v, searchNegatives)))
          // "" je pozitivní vyhledávání
            && values.Any(
              v =>
                ((searchPositives.Count.Equals(0)) || methodCheck(v, searchPositives))); // Pokud je u vyhledávání uvedena jen negace, mělo by být vráceno true
      }

      // The cache is rebuilt only when the number of values changes. Calling again with different
      // format functions but the same count reuses search terms formatted by the earlier
      // functions.
      if ((searchNegativesFormatted == null) || (!searchNegativesFormatted.Count.Equals(values.Length)))
      {
        lock (syncRoot)
        {
          if ((searchNegativesFormatted == null) || (!searchNegativesFormatted.Count.Equals(values.Length)))
          {
            searchNegativesFormatted = new Dictionary<int, List<string>>();
            searchPositivesFormatted = new Dictionary<int, List<string>>();

            for (int i = 0; i < values.Length; i++)
            {
              // formats must have at least as many entries as values, because it is indexed by
              // value position. A null entry leaves the terms for that position unformatted.
              if (formats[i] == null)
              {
                searchNegativesFormatted.Add(i, searchNegatives);
                searchPositivesFormatted.Add(i, searchPositives);
              }
              else
              {
                // The search terms go through the same format function as their value, so both
                // sides are compared in the same normalized form.
                searchNegativesFormatted.Add(i, searchNegatives.Select((s) => { return formats[i](s); }).ToList());
                searchPositivesFormatted.Add(i, searchPositives.Select((s) => { return formats[i](s); }).ToList());
              }
            }
          }
        }
      }

      // This sequence is lazy, so each Any below creates new wrapper objects and formats the
      // values again.
      IEnumerable<ATSearchStringFormatted> list = values.Select((s, i) => new ATSearchStringFormatted(i, s, formats[i]));

      return
        !list.Any(v => ((!searchNegativesFormatted[v.Index].Count.Equals(0) && methodCheckFormatted(v, searchNegativesFormatted[v.Index])))) // "-" je negativum
          && list.Any(v => (((searchPositivesFormatted[v.Index].Count.Equals(0)) || methodCheckFormatted(v, searchPositivesFormatted[v.Index])))); // "" je pozitivní vyhledávání
    }

    #endregion Public methods
  }
}
