using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas
{
  /// <summary>
  /// <para lang="cs">"Obálka" pro pole <see cref="ATUri"/>, které je možné použít jako klíč v Dictionary.</para>
  /// </summary>
  public class ATUriKey
  {
    private readonly int m_hash;

    /// <summary>
    /// <para lang="cs">Konstruktor z kolekce hodnot.</para>
    /// </summary>
    /// <param name="a_uris">
    /// <para lang="cs">Pole hodnot.</para>
    /// </param>
    /// <param name="a_ignoreOrder">
    /// <para lang="cs">Příznak, zda se hodnoty převezmou v zadaném pořadí bez třídění (<see langword="true"/>)?
    /// nebo se setřídí podle textové reprezentace (<see langword="false"/>)?</para>
    /// </param>
    public ATUriKey(IEnumerable<ATUri> a_uris, bool a_ignoreOrder = false)
    {
      if (a_ignoreOrder)
      {
        if (a_uris is ATUri[])
        {
          // When order is kept and the input is already an array, that array is stored without
          // copying. Changing it afterwards would break this key's equality and its cached hash.
          Values = (ATUri[])a_uris;
        }
        else
        {
          Values = a_uris.ToArray();
        }
      }
      else
      {
        // By default the values are sorted by their text form, so the same addresses in a
        // different order give equal keys with equal hashes.
        Values = a_uris.OrderBy(x => x.ToString()).ToArray();
      }
      // The hash is computed once from the stored order and must agree with Equals, which compares
      // values element by element in that same order.
      m_hash = ATCSServices.CombineHashCodes(Values);
    }

    /// <summary>
    /// <para lang="cs">Konstruktor</para>
    /// </summary>
    /// <param name="a_uri"><para lang="cs">Hodnota.</para></param>
    public ATUriKey(ATUri a_uri) : this(new ATUri[] { a_uri }) { }

    /// <summary>
    /// <para lang="cs">Pole odkazů</para>
    /// </summary>
    public ATUri[] Values { get; private set; }

    /// <summary>
    /// <para lang="cs">Metoda pro ověření, kdy pole hodnot odkazu je shodné.</para>
    /// </summary>
    /// <param name="a_other"><para lang="cs">Porovnávaný objekt.</para></param>
    /// <returns><para lang="cs"><see langword="true"/>, pokud jsou pole hodnot shodná.</para></returns>
    public override bool Equals(object a_other)
    {
      if (this == a_other) { return true; }
      if (a_other == null) { return false; }
      var other = a_other as ATUriKey;
      if (other == null) { return false; }

      // Element equality depends on how ATUri implements Equals. Keys that were built with and
      // without sorting may not compare equal even when they hold the same set of values.
      return other.Values.SequenceEqual(this.Values);
    }

    /// <summary>
    /// <para lang="cs">
    /// Vrací hash-code vypočtený při vytvoření instance pomocí <see cref="ATCSServices.CombineHashCodes(object[])"/>.
    /// </para>
    /// </summary>
    /// <returns><para lang="cs">Hashcode dle <see cref="ATCSServices.CombineHashCodes(object[])"/></para></returns>
    public override int GetHashCode()
    {
      return m_hash;
    }
  }
}
