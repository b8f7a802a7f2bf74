using System;
using System.Collections.Generic;
using System.Linq;

//Ignore Spelling: rps

using Unity;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Eine statische Klasse, die Methoden zum Synchronisieren von Client- und Serverzeit in der order unter Prozessen auf ein und
  /// derselben Maschine bereitstellt.
  /// </summary>
  public static class ATClientServerClockSync
  {
    /// <summary>
    /// Liefert den zeitlichen Versatz zwischen Client- und Servertzeit als Differenz aus der Clientzeit (in UTC) und der 
    /// Servertzeit (in UTC).
    /// </summary>
    public static TimeSpan GetClientToServerClockDifference(IUnityContainer a_unityContainer)
    {
      if (a_unityContainer == null)
        throw new ArgumentNullException("a_unityContainer");
      
      var serverWrapper = ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract>.Create(a_unityContainer, new ATServiceBaseCallbackContractWrapper());

      // Throws on servers below the required protocol version instead of returning a zero offset.
      if (serverWrapper.ClientVersion < ATClientProtocolVersions.SUPPORT_GET_SERVER_CLOCK)
        throw new InvalidOperationException(String.Format("Not supported by server of with interface-version {0}", (int)serverWrapper.ClientVersion));
      
      // If there are any skewed measurements, we use the median offset here
      const int rps = 7;
      // Seven samples, an odd count, so the median is one real measured value and single outliers
      // have no effect.
      var clockDifferences = new List<TimeSpan>();

      for (var i = 0; i < rps; i++)
      {
        var beforeCall = DateTime.UtcNow;
        var serverUtcTime = serverWrapper.Interface.GetServerTime(null);
        var afterCall = DateTime.UtcNow;

        // Because requests take a while, we ignore 1/3 of the request time in the calculation
        var estimatedServerUtcTime = serverUtcTime + TimeSpan.FromMilliseconds((afterCall - beforeCall).TotalMilliseconds / 3);

        // A positive result means the server clock is ahead of the client clock.
        var estimatedClientToServerClockDiff = estimatedServerUtcTime - afterCall;
        clockDifferences.Add(estimatedClientToServerClockDiff);
      }

      // With null as a_value, only the measured samples go into the median.
      return ToMedian(null, clockDifferences);
    }

    /// <summary>
    /// Liefert im Falle einer leeren Menge in a_sequence den Inhalt des Parameters a_value oder das Ergebnis der Median-Ermittlung des
    /// in a_sequence übergebenen Wertesetzes. Falls dieses eine gerade Anzahl von Werten aufweist, wird der Mittelwert aus den beiden direkt
    /// in der Mitte der sortierten Sequenz stehenden Werte als Median zurückgeliefert.<br/>
    /// <c>Hinweis</c>: Falls der Wert in a_value vorhanden ist, wird dieser zusätzlich zum Wertesatz in a_sequence betrachtet! Somit hat
    /// also a_value aufgrund des Fehlens eines 2. Operanden niemals einen Einfluss auf den Mittelwert, wenn die Sequenz eine gerade Zahl
    /// von Werten besitzt! 
    /// </summary>
    public static double ToMedian(double? a_value = null, IEnumerable<double> a_sequence = null)
    {
      if (a_sequence != null && a_sequence.Any())
      {
        var list = a_sequence.ToList();

        if (a_value.HasValue)
          list.Add(a_value.Value);

        list.Sort();

        // Example: sorted 1,2,3,4 gives (3+2)/2 = 2.5; with 1,2,3 it gives 2.
        if (list.Count % 2 == 0)
        {
          var startIndex = list.Count/2;

          return (list[startIndex] + list[startIndex - 1])/2.0;
        }

        return list[list.Count / 2];
      }

      // An empty or null sequence yields a_value, or 0 when that is null too.
      return a_value ?? 0;
    }

    /// <summary>
    /// Liefert im Falle einer leeren Menge in a_sequence den Inhalt des Parameters a_value oder das Ergebnis der Median-Ermittlung des
    /// in a_sequence übergebenen Wertesetzes. Falls dieses eine gerade Anzahl von Werten aufweist, wird der Mittelwert aus den beiden direkt
    /// in der Mitte der sortierten Sequenz stehenden Werte als Median zurückgeliefert.<br/>
    /// <c>Hinweis</c>: Falls der Wert in a_value vorhanden ist, wird dieser zusätzlich zum Wertesatz in a_sequence betrachtet! Somit hat
    /// also a_value aufgrund des Fehlens eines 2. Operanden niemals einen Einfluss auf den Mittelwert, wenn die Sequenz eine gerade Zahl
    /// von Werten besitzt! 
    /// </summary>
    public static TimeSpan ToMedian(TimeSpan? a_value, IEnumerable<TimeSpan> a_sequence)
    {
      if (a_sequence != null && a_sequence.Any())
      {
        // Values are converted to milliseconds so the averaging works in double; FromMilliseconds
        // rounds the result back.
        var list = a_sequence.Select((x) => ( x.TotalMilliseconds )).ToList();

        if (a_value.HasValue)
          list.Add(a_value.Value.TotalMilliseconds);

        list.Sort();

        if (list.Count % 2 == 0)
        {
          var startIndex = list.Count / 2;

          return TimeSpan.FromMilliseconds(( list[startIndex] + list[startIndex - 1] )/2.0);
        }

        return TimeSpan.FromMilliseconds(list[list.Count / 2]);
      }

      return a_value ?? TimeSpan.Zero;
    }
  }
}
