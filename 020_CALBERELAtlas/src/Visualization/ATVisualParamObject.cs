using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web.Script.Serialization;


namespace CALBEREL.Atlas.Visualization
{
  /// <summary>
  /// Base class for all ATVisualParams. The properties and fields can be accessed through an index operator. 
  /// The class also supports various methods to deal with field changes. Since ATVisualParams are used to transport
  /// client-server information, we have to deal with changes of properties from sucessive calls of server methods.
  /// So a change listener can be installed that calculates and stores the difference of a property during and after execution
  /// of a server method via GetChanges(). 
  /// </summary>
  [DataContract]
  public abstract class ATVisualParamObject : IATVisualParamObject, IExtensibleDataObject
  {
    #region Fields
    /// <summary>
    /// These fields are assigned only in the constructor. DataContractSerializer does not run
    /// constructors, so after deserialization they come from the payload and may be null if
    /// missing.
    /// </summary>
    [DataMember]
    private List<ATVisualParamChangeListener> changeListeners;
    [DataMember]
    private ATVisualParameterInfoCollection parameterInfos;
    [DataMember]
    private object parameterInfosLock;
    #endregion

    #region Construction
    protected ATVisualParamObject()
    {
      this.changeListeners = new List<ATVisualParamChangeListener>();
      this.parameterInfos = new ATVisualParameterInfoCollection();
      this.parameterInfosLock = new object();
      this.UtcOffset = TimeSpan.Zero;
    }
    #endregion

    #region Properties

    #region IExtensibleDataObject Members: ExtensionData
    /// <summary>
    /// Implements the IExtensionDataObject.ExtensionData in order to correctly support round trip stability.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
    #endregion

    #region IATPVisualParamObject

    /// <summary>
    /// Serialized over WCF but left out of JavaScriptSerializer output, so script clients never see
    /// it.
    /// </summary>
    [DataMember]
    [ScriptIgnore] // we don't want this client side, all date times should be taken as entered by user
    public TimeSpan UtcOffset { get; set; }
    #endregion
    #endregion

    #region Methods

    #region IATVisualParamObject
    public void ClearParameterInfos()
    {
      lock (parameterInfosLock)
      {
        parameterInfos.Clear();
      }
    }
    /// <summary>
    /// Throws NotSupportedException when no listener is installed. Listeners with logging off are
    /// skipped unless forceLogging is true. The joined text is trimmed, so the final newline is
    /// dropped.
    /// </summary>
    public string GetChanges(bool forceLogging = false)
    {
      if (this.changeListeners.Count > 0)
      {
        // Collect all chages into one string
        StringBuilder result = new StringBuilder();
        foreach (ATVisualParamChangeListener item in this.changeListeners)
        {
          if (forceLogging || item.LoggingEnabled)
          {
            result.Append(item.GetChanges(this));
            result.Append(Environment.NewLine);
          }
        }
        return result.ToString().Trim();
      }
      else
      {
        throw new NotSupportedException(ResX.Ids_Ex_noChangeListenerInstalled);
      }
    }

    /// <summary>
    /// Picks the first listener whose name matches case-insensitively. Returns an empty string when
    /// none matches, but still throws when there are no listeners at all.
    /// </summary>
    public string GetChanges(string name)
    {
      if (this.changeListeners.Count > 0)
      {
        // Collect all chages into one string
        ATVisualParamChangeListener item = this.changeListeners.FirstOrDefault(l => l.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        if (item != null)
        {
          return item.GetChanges(this);
        }
        return string.Empty;
      }
      else
      {
        throw new NotSupportedException(ResX.Ids_Ex_noChangeListenerInstalled);
      }
    }
    /// <summary>
    /// Unlike GetChanges, this includes every listener whatever its LoggingEnabled setting.
    /// </summary>
    public List<Tuple<string, string, string>> GetChangesAsList()
    {
      if (this.changeListeners.Count > 0)
      {
        List<Tuple<string, string, string>> result = new List<Tuple<string, string, string>>();
        foreach (ATVisualParamChangeListener changeListener in changeListeners)
        {
          result.AddRange(changeListener.GetChangesAsList(this));
        }
        return result;
      }
      else
      {
        throw new NotSupportedException(ResX.Ids_Ex_noChangeListenerInstalled);
      }
    }
    /// <summary>
    /// Returns the custom attributes of a given field or property
    /// </summary>
    /// <param name="paramName"></param>
    public T GetParamCustomAttribute<T>(string paramName) where T : System.Attribute
    {
      // Fields are searched before properties, case-insensitively, including non-public members.
      // An unknown name throws, while a null or blank name returns null.
      if (!string.IsNullOrWhiteSpace(paramName))
      {
        FieldInfo fi = null;
        PropertyInfo pi = null;

        // Get visualization data
        Type t = this.GetType();

        // First try with field parameter
        fi = t.GetField(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (fi != null)
        {
          return fi.GetCustomAttribute<T>(true);
  
        }

        // Ok, so we have no field parameter. So let's try if it's a property...
        pi = t.GetProperty(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (pi != null)
        {
          return pi.GetCustomAttribute<T>(true);          
        }

        // Ok, so we don't have field or properties with the given name, so the name is not valid
        if ((fi == null) && (pi == null))	// invalid name?
        {
          throw new Exception(ResX.Ids_Ex_cantFindParameter(paramName));
        }
      }
      return null;
    }

    /// <summary>
    /// Fields win over properties when both match the name. A null string member is returned as an
    /// empty string, so JSON callers get "" in place of null.
    /// </summary>
    public virtual object GetParamValue(string paramName)
    {
      if (!string.IsNullOrWhiteSpace(paramName))
      {
        FieldInfo fi = null;
        PropertyInfo pi = null;
        object result = null;

        // Get visualization data
        Type t = this.GetType();

        // First try with field parameter
        fi = t.GetField(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (fi != null)
        {
          result = fi.GetValue(this);
          // ok - so json can gen NULL for empty string...
          if (fi.FieldType == typeof(string) && result == null)
          {
            result = "";
          }
        }
        else
        {
          // Ok, so we have no field parameter. So let's try if it's a property...
          pi = t.GetProperty(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if (pi != null)
          {
            result = pi.GetValue(this, null);
            // ok - so json can gen NULL for empty string...
            if (pi.PropertyType == typeof(string) && result == null)
            {
              result = "";
            }
          }
        }

        // Ok, so we don't have field or properties with the given name, so the name is not valid
        if ((fi == null) && (pi == null))	// invalid name?
        {
          throw new Exception(ResX.Ids_Ex_cantFindParameter(paramName));
        }

        return result;
      }
      else return null;
    }

    /// <summary>
    /// True as soon as any listener reports a change. Throws NotSupportedException when no listener
    /// is installed.
    /// </summary>
    public virtual bool HasChanged()
    {
      if (this.changeListeners.Count > 0)
      {
        foreach (ATVisualParamChangeListener item in this.changeListeners)
        {
          if (item.HasChanged(this))
          {
            return true;
          }
        }
        return false;
      }
      else
      {
        throw new NotSupportedException(ResX.Ids_Ex_noChangeListenerInstalled);
      }
    }
    public bool HasChanged(string name)
    {
      if (this.changeListeners.Count > 0)
      {
        foreach (ATVisualParamChangeListener item in this.changeListeners)
        {
          if (item.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase) && item.HasChanged(this))
          {
            return true;
          }
        }
        return false;
      }
      else
      {
        throw new NotSupportedException(ResX.Ids_Ex_noChangeListenerInstalled);
      }
    }
    public bool HasChangeListener()
    {
      return this.changeListeners.Count > 0;
    }
    public bool HasChangeListener(string name)
    {
      return this.changeListeners.Exists(l => l.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
    }
    /// <summary>
    /// Lookup order is the reverse of GetParamValue: properties come before fields. A null or blank
    /// name is silently ignored.
    /// </summary>
    public virtual void SetParamValue(string paramName, object paramvalue)
    {
      if (!string.IsNullOrWhiteSpace(paramName))
      {
        FieldInfo fi = null;
        PropertyInfo pi = null;

        // Get visualization data
        Type t = this.GetType();

        // First try with property parameter
        pi = t.GetProperty(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (pi != null)                                     // found parameter ?
        {
          // The value passes through ConvertTo first, so client input such as strings and
          // ArrayLists is coerced to the member type.
          pi.SetValue(this, ConvertTo(pi.PropertyType, paramvalue), null);
        }
        else
        {
          // Ok, so we have no property with the name given. So let's see if it's a field...
          fi = t.GetField(paramName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if (fi != null)
          {
            fi.SetValue(this, ConvertTo(fi.FieldType, paramvalue));
          }
        }
        // Ok, so we don't have field or properties with the given name, so the name is not valid
        if ((fi == null) && (pi == null))	// invalid name?
        {
          throw new Exception(ResX.Ids_Ex_cantFindParameter(paramName));
        }
      }
    }

    public void SetParameterInfo(ATVisualParameterInfo info)
    {
      if (info == null)
      {
        throw new ArgumentNullException();
      }
      lock (parameterInfosLock)
      {
        // Replaces any earlier info with the same name, compared case-insensitively.
        parameterInfos[info.Name] = info;
      }
    }

    public void SetParamInfoVisualInfo(ATVisualServices.EnVisualInfo visualInfo)
    {
      parameterInfos.SetParameterInfoVisualInfo(visualInfo);
    }

    /// <summary>
    /// Calls Init on every listener again, taking the current state as the new baseline for later
    /// change checks.
    /// </summary>
    public void UpdateChangeListeners()
    {
      foreach (ATVisualParamChangeListener item in this.changeListeners)
      {
        item.Init(this);
      }
    }

    #region ToString
    /// <summary>
    /// Returns the name of the param object, is mostly used for logging purpose
    /// </summary>
    /// <returns></returns>
    public abstract override string ToString();
    #endregion
    #endregion
    #endregion

    #region PRIVATE

    #region Methods

    #region CALBEREL

    #region Change Listener

    /// <summary>
    /// The listener is initialised before it is registered, so it never sees a state older than the
    /// moment it was added.
    /// </summary>
    protected void AddChangeListener(ATVisualParamChangeListener changeListener)
    {
      changeListener.Init(this);
      this.changeListeners.Add(changeListener);
    }
    #endregion

    #region Parameter Infos
    public ATVisualParameterInfo GetParamInfo(string parameterName)
    {
      lock (parameterInfosLock)
      {
        return parameterInfos[parameterName];
      }
    }

    #endregion

    #endregion

    #region Private

    /// <summary>
    /// Enum input may be an ArrayList of names, which are OR-ed together, a bool, which becomes 0
    /// or 1, or a single name; names match case-insensitively. Example: ["A","B"] with A=1 and B=4
    /// gives 5. For any other type an ArrayList gives its first element, or stays unchanged when
    /// empty.
    /// </summary>
    private object ConvertTo(Type type, object paramvalue)
    {
      object result = paramvalue;

      if (type.IsEnum)
      {
        int enumvalue = 0;

        if (paramvalue is ArrayList)
        {
          foreach (string s in (ArrayList)paramvalue)
          {
            enumvalue |= Convert.ToInt32(Enum.Parse(type, s, true));
          }
        }
        else if (paramvalue is bool)
        {
          enumvalue = Convert.ToInt32(paramvalue);
        }
        else
        {
          enumvalue = Convert.ToInt32(Enum.Parse(type, Convert.ToString(paramvalue), true));
        }

        // Returned as a boxed int rather than the enum type. The reflection setter accepts this
        // for int-based enums only.
        result = enumvalue;
      }
      else if (paramvalue is ArrayList)
      {
        ArrayList l = (ArrayList)paramvalue;
        if (l != null)
        {
          if (l.Count > 0)
          {
            result = ((ArrayList)paramvalue)[0];
          }
        }
      }
      else
      {
        result = paramvalue;
      }

      if (type.Equals(typeof(ATGuid)))   // guid type
      {
        // The cast throws InvalidCastException when result is not a string. An invalid string
        // gives EmptyGuid.
        if (ATGuid.IsValidGuid((string)result))
        {
          result = new ATGuid(result.ToString());
        }
        else
        {
          result = ATGuid.EmptyGuid();
        }
      }
      else if (type.Equals(typeof(bool)))
      {
        bool temp = false;
        // bool, byte and int fall back to false or 0 when the value is null or does not parse, so
        // bad input never throws here.
        if (result != null && bool.TryParse(result.ToString(), out temp))
        {
          result = temp;
        }
        else
        {
          result = false;
        }
      }
      else if (type.Equals(typeof(byte)))
      {
        byte temp = 0;
        if (result != null && byte.TryParse(result.ToString(), out temp))
        {
          result = temp;
        }
        else
        {
          result = (byte)0;
        }
      }
      else if (type.Equals(typeof(DateTime)))
      {
        if (result == null)
        {
          result = DateTime.MinValue;
        }
        else
        {
          // Convert.ToDateTime parses strings with the current culture and throws on bad input.
          // Null becomes DateTime.MinValue.
          result = Convert.ToDateTime(result);
        }
      }
      else if (type.Equals(typeof(int)))
      {
        int temp = 0;
        if (result != null && int.TryParse(result.ToString(), out temp))
        {
          result = temp;
        }
        else
        {
          result = 0;
        }
      }

      return result;
    }
    #endregion

    #endregion

    #endregion
  }
}
