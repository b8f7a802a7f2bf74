using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Contacts
{
  /// <summary>
  /// Submitting Details for the global Search
  /// </summary>
  [DataContract]
  public class VDCRequest : ICloneable
  {
    /// <summary>
    /// Applies the defaults used when a caller sets nothing: a ten-minute timeout and at most 500
    /// results.
    /// </summary>
    public VDCRequest()
    {
      // Defaults
      TimeOut = TimeSpan.FromMinutes(10);
      this.SizeLimit = 500;
    }

    #region Properties

    /// <summary>
    /// Type of the request, VDCRequestMode.SimpleContact: simple contact search, VDCRequestMode.FullContact: whole <see cref="VDCContact"/> required
    /// </summary>
    [DataMember]
    public VDCRequestMode RequestMode { get; set; }

    /// <summary>
    /// List of fields in which should be returned. can only be used for RequestMode=VDCRequestMode.SimpleContact, otherwise ignored
    /// </summary>
    [DataMember]
    public List<string> SpecificFields { get; set; }

    /// <summary>
    /// Fields to search in. Possible by specification the VDCField (AND concatenation) or via
    /// a Comma separated String (or-Combination).
    /// </summary>
    [DataMember]
    public List<string> SearchFields { get; set; }

    /// <summary>
    /// Count of max search results
    /// </summary>
    [DataMember]
    public int SizeLimit { get; set; }

    /// <summary>
    /// Timeout for the search
    /// </summary>
    [DataMember]
    public TimeSpan TimeOut { get; set; }

    /// <summary>
    /// How to match fields
    /// </summary>
    [DataMember]
    public VDCMatchMode MatchMode { get; set; }

    /// <summary>
    /// Validate or adjust MatchMode based on the value type
    /// </summary>
    /// <param name="a_searchValue">Value object</param>
    /// <returns>True if applyable, False if values inconsistent with MatchMode</returns>
    public bool ValidateMatchMode(object a_searchValue)
    {
      // A value that fails IsValidSearchValue is not rejected here; the method returns true and
      // leaves MatchMode untouched.
      if(!IsValidSearchValue(a_searchValue))
        return true;
      // Every branch below only clears or adds flags, so other bits the caller set on MatchMode
      // are kept.
      if(a_searchValue is string)
      {
        // Always matchmode "contains"
        MatchMode &= ~(VDCMatchMode.EqualsValue | VDCMatchMode.StartsWithValue | VDCMatchMode.EndsWithValue | VDCMatchMode.WildcardValue);
        return true;
      }
      else if(a_searchValue is ATUri)
      {
        // Always matchmode "is equal to"
        MatchMode &= ~(VDCMatchMode.StartsWithValue | VDCMatchMode.EndsWithValue);
        return true;
      }
      else if(a_searchValue is ATUri[])
      {
        // or-concatenation, unless anything specified - enforce "or"
        var uriCombination = VDCMatchMode.Default;
        // Fails only when both the Or and the And URI combination are set; if neither is set, Or
        // is added as the default.
        if((MatchMode & VDCMatchMode.OrUriCombination) != 0)
        {
          if((MatchMode & VDCMatchMode.AndUriCombination) != 0)
            return false;
        }
        else if((MatchMode & VDCMatchMode.AndUriCombination) != 0)
        {
          if((MatchMode & VDCMatchMode.OrUriCombination) != 0)
            return false;
        }
        else
          uriCombination = VDCMatchMode.OrUriCombination;

        // When one combination was already set, uriCombination is still Default, so this OR adds
        // no other flag.
        MatchMode |= uriCombination;
        // Always matchmode "is equal to one in array"
        MatchMode &= ~VDCMatchMode.WildcardValue;

        return true;
      }

      // This is reached only for a value type that passed IsValidSearchValue but has no rule here.
      return false;
    }

    /// <summary>
    /// Check if the given object to work with is valid
    /// </summary>
    /// <param name="a_searchValue">Searchup-Value</param>
    /// <returns>True if valid</returns>
    public static bool IsValidSearchValue(object a_searchValue)
    {
      // Any string counts as valid, even an empty one; a URI array needs only one valid, non-empty
      // element.
      if(a_searchValue is string)
        return true;
      else if(a_searchValue is ATUri)
        return !ATUri.IsUriNullOrEmpty((ATUri)a_searchValue);
      else if(a_searchValue is ATUri[])
        return ((ATUri[])a_searchValue).Any(x => ATUri.IsUriValidAndNotEmpty(x));
      return false;
    }

    /// <summary>
    /// Filtering data by accessing the data provider.
    /// </summary>
    public Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> SearchFilter { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// The explicit interface method forwards to the typed Clone, so both paths end in the virtual
    /// DoClone.
    /// </summary>
    object ICloneable.Clone()
    {
      return this.Clone();
    }

    protected virtual object DoClone()
    {
      // MemberwiseClone copies the list and dictionary references, so each collection is replaced
      // with its own copy. The strings, keys and filter values are still shared with the original.
      var clone = (VDCRequest)MemberwiseClone();
      if(clone.SpecificFields != null)
        clone.SpecificFields = new List<string>(clone.SpecificFields);

      if(clone.SearchFields != null)
        clone.SearchFields = new List<string>(clone.SearchFields);

      if (clone.SearchFilter != null)
        clone.SearchFilter = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>(clone.SearchFilter);

      return clone;
    }

    /// <summary>
    /// Clone yourself
    /// </summary>
    public VDCRequest Clone()
    {
      return (VDCRequest)DoClone();
    }

    #endregion
  }
}
