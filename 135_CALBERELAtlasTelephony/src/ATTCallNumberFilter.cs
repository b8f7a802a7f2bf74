/*
 * Decides whether a call number is acceptable through an optional asynchronous predicate and
 * supplies replacement numbers when it is not. ValidOrDefault runs IsValid and turns a missing
 * number, a rejection or a failing check into the default. Attach and Detach are empty, so
 * attaching keeps no reference to the call.
 */
using CALBEREL.Atlas.TPL;

using System;
using System.Threading.Tasks;



namespace CALBEREL.Atlas.Telephony;

public class ATTCallNumberFilter : System.ServiceModel.IExtension<IATTCall>
{
  public enum FallbackNumber { First, Last, Empty, Null, }
  public enum SearchMode { Optimized, Forward, Backward }

  private readonly Func<ATTCallNumber, Task<bool>> m_isValidNumber;
  public ATTCallNumberFilter(Func<ATTCallNumber, Task<bool>> a_isValidNumber, FallbackNumber a_fallback = FallbackNumber.First, SearchMode a_search = SearchMode.Optimized)
  {
    m_isValidNumber = a_isValidNumber;
    Fallback = a_fallback;
    Search = a_search;
  }
  public FallbackNumber Fallback { get; private set; }
  public SearchMode Search { get; private set; }

  /// <summary>
  /// With no predicate, IsValid accepts every non-null number.
  /// </summary>
  public static readonly ATTCallNumberFilter AnyValid = new ATTCallNumberFilter(null);

  public static ATTCallNumber FallbackOrDefault(ATTCallNumberFilter a_filter, ATTCallNumber a_default = null)
  {
    // Without an explicit default, a Fallback of Null is the only case that returns null. A null
    // filter and every other setting, First and Last included, return ATTCallNumber.Empty.
    if (a_default == null)
    {
      if (a_filter == null)
        return ATTCallNumber.Empty;
      if (a_filter.Fallback != FallbackNumber.Null)
        return ATTCallNumber.Empty;
    }
    return a_default;
  }

  public Task<bool> IsValid(ATTCallNumber a_number)
  {
    if (a_number == null)
      return Task.FromResult(false);
    if (m_isValidNumber == null)
      return Task.FromResult(true);

    return m_isValidNumber(a_number);
  }


  public static async Task<ATTCallNumber> ValidOrDefault(ATTCallNumberFilter a_filter, ATTCallNumber a_number, ATTCallNumber a_default = null)
  {
    if (a_default == null)
      a_default = ATTCallNumber.Empty;

    if (a_number == null)
      return a_default;

    // A null filter passes the number through unchecked.
    if (a_filter == null)
      return a_number;

    // An exception from the predicate is swallowed and handled like a rejection, so the caller
    // gets the default.
    try
    {
      if (await a_filter.IsValid(a_number).ContinueWithThreadPool(false))
        return a_number;
    }
    catch
    { }

    return a_default;
  }

  public void Attach(IATTCall owner) {}

  public void Detach(IATTCall owner) {}
}
