/*
 * Holds a set of generic parameters keyed by name, plus an error text, as a serializable visual
 * parameter object. Reads and writes go through the dictionary by exact key. SetParamValue raises
 * ValuesChanged only when the stored value actually differs, and the dictionary constructor starts
 * that flag as false. ToString looks for a name-like key and returns its value, or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [DataContract]
  public sealed class ATVisualParamGeneric : ATVisualParamObject
  {
    #region Fields
    /// <summary>
    /// A non-empty error text is what makes ErrorOccured report true.
    /// </summary>
    [DataMember]
    private string m_errorText;
    [DataMember]
    private Dictionary<string, ATVisualGenericParameter> m_parameters;
    #endregion

    #region Construction

    public ATVisualParamGeneric()
    {
      m_errorText = string.Empty;

      m_parameters = new Dictionary<string, ATVisualGenericParameter>();
    }

    public ATVisualParamGeneric(string a_errorText)
    {
      m_errorText = a_errorText;
    }

    public ATVisualParamGeneric(Dictionary<string, ATVisualGenericParameter> a_parameters)
    {
      if (a_parameters == null)
      {
        m_parameters = new Dictionary<string, ATVisualGenericParameter>();
      }
      else
      {
        m_parameters = a_parameters;
      }
      m_errorText = string.Empty;
      // ValuesChanged starts false, so only later SetParamValue calls that really change a value
      // raise it.
      ValuesChanged = false;
    }

    #endregion

    #region IATVisualParamGeneric

    public bool ErrorOccured
    {
      get
      {
        return m_errorText.Length > 0;
      }
    }
    [DataMember]
    public bool ValuesChanged { get; set; }
    #endregion

    #region Methodes
    public bool ContainsParam(string a_paramName)
    {
      return this.m_parameters.ContainsKey(a_paramName);
    }
    public bool RemoveParamIfExists(string a_paramName)
    {
      if (this.m_parameters.ContainsKey(a_paramName))
      {
        this.m_parameters.Remove(a_paramName);
        return true;
      }
      else
      {
        return false;
      }
    }

    public string GetError()
    {
      return this.m_errorText;
    }

    public List<String> GetParamNames(string a_parmName)
    {
      List<String> paraNames = new List<string>();
      foreach (string paraName in this.m_parameters.Keys)
      {
        paraNames.Add(paraName);
      }

      return paraNames;
    }

    public String GetParamType(string a_parmName)
    {
      try
      {
        // For an unknown name this returns null instead of throwing, unlike GetParamValue.
        if (this.m_parameters.ContainsKey(a_parmName))
          return m_parameters[a_parmName].Type;
      }
      catch { }

      return null;
    }

    public object GetParamValue(string a_paramName)
    {
      if (this.m_parameters.ContainsKey(a_paramName))
      {
        return m_parameters[a_paramName].Value;
      }
 
      // An unknown name throws here, so callers that expect a missing entry should check
      // ContainsParam first.
      throw new Exception(ResX.Ids_Ex_invalidParameter(a_paramName));
    }
    
    public void SetParamValue(string a_parmName, object a_value)
     {
      // An unknown name and a null value both throw the same exception, so null can never be
      // stored through this method.
      if (this.m_parameters.ContainsKey(a_parmName) && a_value != null)
      {
        // The Equals check skips unchanged values so ValuesChanged stays as it was; e.g. setting 5
        // over a stored 5 changes nothing, while 5 over 4 stores it and sets the flag.
        if (this.m_parameters[a_parmName].Value == null || !this.m_parameters[a_parmName].Value.Equals(a_value))
        {
          this.m_parameters[a_parmName].Value = a_value;
          ValuesChanged = true;
        }
      }
      else
      {
        throw new Exception(ResX.Ids_Ex_invalidParameterOrParamNull(a_parmName));
      }
    }
    public override string ToString()
    {
      // Matches a key of m_name or name in any case, e.g. "Name" or "M_NAME"; the first such key
      // in dictionary enumeration order wins.
      string nameKey = this.m_parameters.Keys.FirstOrDefault(k => k.Equals("m_name", StringComparison.InvariantCultureIgnoreCase) || k.Equals("name", StringComparison.InvariantCultureIgnoreCase));

      string name = null;
      if (nameKey != null)
      {
        // The value is cast to string, so under a name key it must be a string or null.
        name = (string)this.m_parameters[nameKey].Value;
      }

      // Null, empty and whitespace-only names all come back as an empty string.
      if (string.IsNullOrWhiteSpace(name))
      {
        return string.Empty;
      }
      return name;
    }
    #endregion
  }
}
