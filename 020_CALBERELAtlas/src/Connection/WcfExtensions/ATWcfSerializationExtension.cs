using CALBEREL.Atlas.Log;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  /// <summary>
  /// Marker class which shows the DataContractResolver that a normal Enumeration
  /// should be used and then serialized as Enum.
  /// Normally Enums which are not s.Enum.IsDefined-able -> e.g. SysFieldID 65535
  /// -> you need this Attribute.
  /// </summary>
  public class ATDefaultEnumValueAttribute : Attribute
  {
  }

  /// <summary>
  /// Marker class which shows the DataContractResolver that a enumeration
  /// should ignore default value, but use number (use Enum.ToObject(...)) as values
  /// </summary>
  public class ATIgnoreDefaultEnumValueUseNumberAttribute : Attribute
  {
  }

  /// <summary>
  /// Gets the information regarding the enumeration.
  /// </summary>
  public class ATEnumInfo
  {
    /// <summary>
    /// Gets a value indicating whether this instance is a enum flag.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is flag; otherwise, <c>false</c>.
    /// </value>
    public bool IsFlag { get; private set; }

    /// <summary>
    /// Gets the default value.
    /// </summary>
    /// <value>
    /// The default value.
    /// </value>
    public object DefaultValue { get; private set; }

    /// <summary>
    /// Gets the type of the enum.
    /// </summary>
    /// <value>
    /// The type of the enum.
    /// </value>
    public Type EnumType { get; private set; }

    /// <summary>
    /// Gets the type of the underlying.
    /// </summary>
    /// <value>
    /// The type of the underlying.
    /// </value>
    public Type UnderlyingType { get; private set; }

    /// <summary>
    /// Gets a value indicatin whether this instance is nullable enumeration.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is nullable; otherwise, <c>false</c>.
    /// </value>
    public bool IsNullable { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the values are used as number.
    /// </summary>
    /// <value>
    ///   <c>true</c> to use the number; otherwise, <c>false</c>.
    /// </value>
    public bool IgnoreDefaultValueUseNumber { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ATEnumInfo"/> class.
    /// </summary>
    /// <param name="a_isFlag">if set to <c>true</c> [is flag].</param>
    /// <param name="a_defaultValue">The default value.</param>
    /// <param name="a_enumType">Type of the enum.</param>
    /// <param name="a_underlyingType">Type of the underlying.</param>
    /// <param name="a_isNullable">if set to <c>true</c> [is nullable].</param>
    /// <param name="a_ignoreDefaultValueUseNumber">if set to <c>true</c> use the number instead of the value.</param>
    public ATEnumInfo(bool a_isFlag, object a_defaultValue, Type a_enumType, Type a_underlyingType, bool a_isNullable, bool a_ignoreDefaultValueUseNumber)
    {
      IsFlag = a_isFlag;
      DefaultValue = a_defaultValue;
      EnumType = a_enumType;
      UnderlyingType = a_underlyingType;
      IsNullable = a_isNullable;
      IgnoreDefaultValueUseNumber = a_ignoreDefaultValueUseNumber;
    }
  }

  /// <summary>
  /// A container class for holding and generating the enumeration Metainformation.
  /// </summary>
  public static class ATEnumInfoContainer
  {
    /// <summary>
    /// Enum metadata comes from reflection and is cached per type. GetOrAdd may run the factory
    /// more than once under contention, but it has no side effects so that is harmless.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, ATEnumInfo> s_enumInfos = new ConcurrentDictionary<Type, ATEnumInfo>();

    /// <summary>
    /// Gets the <see cref="ATEnumInfo"/> by the specified a_enumType.
    /// </summary>
    /// <param name="a_enumType">Type of the enum.</param>
    /// <returns>The <see cref="ATEnumInfo"/>.</returns>
    public static ATEnumInfo GetInfo(Type a_enumType)
    {
      return s_enumInfos.GetOrAdd(a_enumType, CreateEnumInfo);
    }

    private static ATEnumInfo CreateEnumInfo(Type a_enumType)
    {
      // Nullable enums are cached under the nullable type but described by their inner enum, with
      // IsNullable set.
      Type underlyingType = Nullable.GetUnderlyingType(a_enumType);
      bool isNullable = underlyingType != null;

      var realType = isNullable ? underlyingType : a_enumType;

      var isFlag = HasEnumFlag(realType);
      var defaultEnumValue = GetDefaultEnumValue(realType);
      var underlyingType2 = Enum.GetUnderlyingType(realType);
      var ignoreDefaultValueUseNumber = IsIgnoreDefaultAndUseNumber(realType);

      return new ATEnumInfo(isFlag, defaultEnumValue, realType, underlyingType2, isNullable, ignoreDefaultValueUseNumber);
    }

    private static bool HasEnumFlag(Type a_enumType)
    {
      var customAttributes = a_enumType.GetCustomAttributes(typeof(FlagsAttribute), false);
      return customAttributes.Length > 0;
    }

    private static object GetDefaultEnumValue(Type a_enumType)
    {
      string[] names = Enum.GetNames(a_enumType);
      // A member marked with ATDefaultEnumValueAttribute wins over every other default rule.
      var result = Array.Find(names, n => IsDefaultValue(a_enumType, n));

      if (result != null)
      {
        return Enum.Parse(a_enumType, result);
      }

      const int valueZero = 0;

      // Checks the name "0", which Enum.IsDefined looks up as a member name; the value returned is
      // a boxed int, not an enum value.
      if (Enum.IsDefined(a_enumType, valueZero.ToString()))
      {
        return valueZero;
      }

      Array values = Enum.GetValues(a_enumType);

      if (values.Length > 0)
      {
        // Enum.GetValues sorts by unsigned magnitude, so this is the smallest value rather than
        // the first one declared.
        return values.GetValue(0);
      }

      // An enum with no members falls back to a boxed int zero.
      return valueZero;
    }

    private static bool IsDefaultValue(Type a_enumType, object a_enumValue)
    {
      MemberInfo[] memInfo = a_enumType.GetMember(a_enumValue.ToString());
      // Members sharing one value can make the name lookup hit the other member, because the name
      // comes from the parsed value.
      object[] attributes = memInfo[0].GetCustomAttributes(typeof(ATDefaultEnumValueAttribute), false);
      return attributes.Length > 0;
    }

    private static bool IsIgnoreDefaultAndUseNumber(Type a_enumType)
    {
      object[] attributes = a_enumType.GetCustomAttributes(typeof(ATIgnoreDefaultEnumValueUseNumberAttribute), false);
      return attributes.Length > 0;
    }
  }

  /// <summary>
  /// A wrapper class to transport Enums.
  /// Enums can't be de/serialized and contain no typeinformations.
  /// </summary>
  [DataContract]
  public class ATEnumWrapper : IExtensibleDataObject
  {
    /// <summary>
    /// Gets or sets the enum value.
    /// </summary>
    /// <value>
    /// The enum value.
    /// </value>
    [DataMember]
    public object EnumValue { get; set; }

    /// <summary>
    /// Gets or sets the extension data.
    /// </summary>
    /// <value>
    /// The extension data.
    /// </value>
    public ExtensionDataObject ExtensionData { get; set; }
  }

  /// <summary>
  /// Static class for serialization extensions
  /// </summary>
  public static class ATWcfSerializationExtension
  {
    /// <summary>
    /// One surrogate instance serves all endpoints; it holds no state.
    /// </summary>
    private static readonly IDataContractSurrogate s_dataContractSurrogate = new ATEnumSurrogator();

    /// <summary>
    /// Defines the surrogate.
    /// </summary>
    /// <param name="a_serviceEndpointCollection">The service endpoint collection.</param>
    /// <param name="a_includeEnumSurrogate">if set to <c>true</c> [include enum surrogate].</param>
    public static void DefineSurrogate(ServiceEndpointCollection a_serviceEndpointCollection, bool a_includeEnumSurrogate)
    {
      DefineSurrogate(a_serviceEndpointCollection, a_includeEnumSurrogate, null);
    }

    /// <summary>
    /// Defines the surrogate.
    /// </summary>
    /// <param name="a_serviceEndpointCollection">The service endpoint collection.</param>
    /// <param name="a_includeEnumSurrogate">if set to <c>true</c> [include enum surrogate].</param>
    /// <param name="a_log">The log instance.</param>
    public static void DefineSurrogate(ServiceEndpointCollection a_serviceEndpointCollection, bool a_includeEnumSurrogate, IATLog a_log)
    {
      try
      {
        foreach (ServiceEndpoint serviceEndpoint in a_serviceEndpointCollection)
        {
          DefineSurrogate(serviceEndpoint, a_includeEnumSurrogate, a_log);
        }
      }
      catch (Exception ex)
      {
        // Logged here and rethrown, while the per-endpoint overload below only logs, so an error
        // stops the whole collection only if it escapes that overload.
        a_log?.ERROR(ex, null, ATLogLevel.Error);
        throw;
      }
    }

    /// <summary>
    /// Defines the surrogate.
    /// </summary>
    /// <param name="a_endpoint">The endpoint.</param>
    /// <param name="a_includeEnumSurrogate">if set to <c>true</c> [include enum surrogate].</param>
    public static void DefineSurrogate(ServiceEndpoint a_endpoint, bool a_includeEnumSurrogate)
    {
      DefineSurrogate(a_endpoint, a_includeEnumSurrogate, null);
    }

    /// <summary>
    /// A DataContractSurrogator implementation that replaces Enums with EnumWrapperTypes and vice versa
    /// to allow to (de)serialize Enums. The Problem is that Enums don't contain type information and
    /// (by the time this was written) can't be declared (de)serializable.
    /// PROBLEM: enums without a 0 value are invalid and throws an exception. Workaround to add an
    /// empty value or change the constant values to range from 1..n. See StartupMode
    /// </summary>
    /// <param name="a_endpoint">The a_endpoint.</param>
    /// <param name="a_includeEnumSurrogate">if set to <c>true</c> [a_include enum surrogate].</param>
    /// <param name="a_log">A log instance.</param>
    public static void DefineSurrogate(ServiceEndpoint a_endpoint, bool a_includeEnumSurrogate, IATLog a_log)
    {
      try
      {
        foreach (OperationDescription operation in a_endpoint.Contract.Operations)
        {
          a_log?.TRACE(() => string.Format("Define Surrogate: Endpoint: {0} Operation {1}", a_endpoint.Address, operation.Name));

          DataContractSerializerOperationBehavior dataContractSerializerOperationBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();

          // With the flag off, existing behaviors are left unchanged, and operations without a
          // DataContract serializer behavior are skipped.
          if (a_includeEnumSurrogate && (dataContractSerializerOperationBehavior != null))
          {
            dataContractSerializerOperationBehavior.DataContractSurrogate = s_dataContractSurrogate;
            // The resolver maps unknown wire types to a placeholder, which the surrogate then
            // turns into null.
            dataContractSerializerOperationBehavior.DataContractResolver = new ATDataContractResolver();
          }
        }
      }
      catch (Exception ex)
      {
        // Errors are logged but swallowed, so some operations may be left without the surrogate.
        a_log?.ERROR(ex, null, ATLogLevel.Error);
      }
    }
  }

  /// <summary>
  /// A DataContractSurrogator implementation that replaces Enums with EnumWrapperTypes and vice versa
  /// to allow to (de)serialize Enums. The Problem is that Enums don't contain type information and
  /// (by the time this was written) can't be declared (de)serializable.
  /// PROBLEM: enums without a 0 value are invalid and throws an exception. Workaround to add an
  /// empty value or change the constant values to range from 1..n. See StartupMode
  /// </summary>
  public class ATEnumSurrogator : IDataContractSurrogate
  {
    #region IDataContractSurrogate Members

    /// <summary>
    /// Get the data contract type for the type specified.
    /// </summary>
    /// <param name="a_type">The type.</param>
    /// <returns>Specifies version of the type</returns>
    public Type GetDataContractType(Type a_type)
    {
      // Every enum, including nullable enums seen as the enum type, goes on the wire as the
      // wrapper, whose object member keeps the numeric type.
      if (a_type.IsEnum)
      {
        return typeof(ATEnumWrapper);
      }

      return a_type;
    }

    /// <summary>
    /// Get the object after deserialization using the specified target type.
    /// </summary>
    /// <param name="a_obj">The object to be deserialized.</param>
    /// <param name="a_targetType">The type being deserialized.</param>
    /// <returns>Returns the new enumeration</returns>
    public object GetDeserializedObject(object a_obj, Type a_targetType)
    {
      try
      {
        ATEnumWrapper enumWrapper;
        if ((enumWrapper = a_obj as ATEnumWrapper) != null)
        {
          var wrapper = enumWrapper;
          var info = ATEnumInfoContainer.GetInfo(a_targetType);

          try
          {
            if (info.IsNullable == false)
            {
              // Flags and number-mode enums accept any number, for example 3 for a combination of
              // 1 and 2; other enums need a defined value or they get the default.
              if (info.IsFlag || info.IgnoreDefaultValueUseNumber || Enum.IsDefined(info.EnumType, wrapper.EnumValue))
              {
                return Enum.ToObject(info.EnumType, wrapper.EnumValue);
              }
            }
            else
            {
              if (enumWrapper.EnumValue == null)
              {
                return null;
              }

              if (info.IsFlag || info.IgnoreDefaultValueUseNumber || Enum.IsDefined(info.EnumType, wrapper.EnumValue))
              {
                return Enum.ToObject(info.EnumType, wrapper.EnumValue);
              }
            }
          }
          catch (Exception)
          {
            // Ignore Exception and use default value
          }

          // Undefined values and conversion failures all become the cached default instead of
          // failing the message.
          return info.DefaultValue;
        }

        // A wire type unknown to the resolver is deserialized as the placeholder, and the value is
        // replaced by null here.
        if (a_obj is ATDataContractResolver.ATPlaceholderClass)
        {
          // if enums are changed nor yet deserializable, then swap ATPlaceholderClass with null
          return null;
        }
      }
      catch (Exception ex)
      {
        string msg = "";
        try
        {
          msg = ex.Message;
          msg += Environment.NewLine;
          // The rebuilt message keeps the original text and stack trace, but the new exception has
          // no inner exception.
          msg += (a_targetType == null) ? "a_targetType is Null" : "a_targetType: " + a_targetType.FullName;
          msg += Environment.NewLine;
          msg += ex.StackTrace;
        }
        catch
        {
          throw ex;
        }

        throw new Exception(msg);
      }
      return a_obj;
    }

    /// <summary>
    /// Get the object to be serialized using the specified target type
    /// </summary>
    /// <param name="a_obj">The object to be serialized</param>
    /// <param name="a_targetType">The type being serialized.</param>
    /// <returns>An Enumeration </returns>
    public object GetObjectToSerialize(object a_obj, Type a_targetType)
    {
      if (a_targetType == typeof(ATEnumWrapper))
      {
        long longValue;
        try
        {
          // Enum values box to their enum type, never as Nullable, so this cached info is normally
          // the non-nullable one.
          var info = ATEnumInfoContainer.GetInfo(a_obj.GetType());

          if (info.IsNullable)
          {
            return new ATEnumWrapper
            {
              EnumValue = null
            };
          }

          // if unsigned enum types, so map to corresponding unsigned type
          if (info.UnderlyingType == typeof(byte))
          {
            return new ATEnumWrapper
            {
              EnumValue = (byte)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(sbyte))
          {
            return new ATEnumWrapper
            {
              EnumValue = (sbyte)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(short))
          {
            return new ATEnumWrapper
            {
              EnumValue = (short)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(ushort))
          {
            return new ATEnumWrapper
            {
              EnumValue = (ushort)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(int))
          {
            return new ATEnumWrapper
            {
              EnumValue = (int)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(uint))
          {
            return new ATEnumWrapper
            {
              EnumValue = (uint)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(long))
          {
            return new ATEnumWrapper
            {
              EnumValue = (long)a_obj
            };
          }
          else if (info.UnderlyingType == typeof(ulong))
          {
            return new ATEnumWrapper
            {
              EnumValue = (ulong)a_obj
            };
          }

          // Finally unbox to long and assign this value to the wrapper
          longValue = (long)a_obj;
        }
        catch (Exception)
        {
          longValue = 0;
        }

        return new ATEnumWrapper
        {
          EnumValue = longValue
        };
      }

      return a_obj;
    }

    /// <summary>
    /// Get the non-standard known data type collection from custom attribute providers.
    /// </summary>
    /// <param name="a_customDataTypes">The custom data type.</param>
    public void GetKnownCustomDataTypes(Collection<Type> a_customDataTypes)
    {
      // These members belong to schema import and export, which these endpoints never reach at
      // runtime.
      throw new NotSupportedException("unused");
    }

    /// <summary>
    /// Get the custom data to export.
    /// </summary>
    /// <param name="a_clrType">The type of enum.</param>
    /// <param name="a_dataContractType">Type of the data contract.</param>
    /// <returns>Null object</returns>
    public object GetCustomDataToExport(Type a_clrType, Type a_dataContractType)
    {
      throw new NotSupportedException("unused");
    }

    /// <summary>
    /// Get the custom data to export.
    /// </summary>
    /// <param name="a_memberInfo">Information about the member.</param>
    /// <param name="a_dataContractType">Type of the data contract.</param>
    /// <returns>Null object</returns>
    public object GetCustomDataToExport(MemberInfo a_memberInfo, Type a_dataContractType)
    {
      throw new NotSupportedException("unused");
    }

    /// <summary>
    /// Get the referenced type on import.
    /// </summary>
    /// <param name="a_typeName">The type name.</param>
    /// <param name="a_typeNamespace">The type namespace.</param>
    /// <param name="a_customData">The custom data.</param>
    /// <returns>Nothing.</returns>
    public Type GetReferencedTypeOnImport(string a_typeName, string a_typeNamespace, object a_customData)
    {
      throw new NotSupportedException("unused");
    }

    /// <summary>
    /// Get the processed imported type.
    /// </summary>
    /// <param name="a_typeDeclaration">The type declaration.</param>
    /// <param name="a_compileUnit">The compile unit.</param>
    /// <returns>Nothing.</returns>
    public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration a_typeDeclaration, CodeCompileUnit a_compileUnit)
    {
      throw new NotSupportedException("unused");
    }

    #endregion
  }

  /// <summary>
  /// Siehe "ATEnumSurrogator" -> Beschreibung dort.
  /// Hier wird versucht einen gültigen Typ zu finden.
  /// </summary>
  public class ATDataContractResolver : DataContractResolver
  {
    /// <summary>
    /// Tries to resolve a type to a name and namespace.
    /// Used by generated proxy code.
    /// </summary>
    /// <param name="a_type">Type being referenced.</param>
    /// <param name="a_declaredType">Type that declares the member referencing the specified type.</param>
    /// <param name="a_knownTypeResolver">A DataContractResolver that is specified knownType values are resolved.</param>
    /// <param name="a_typeName">Resulting XML local name for.</param>
    /// <param name="a_typeNamespace">Resulting XML namespace for.</param>
    /// <returns>
    /// Returns true if type was resolved, otherwise false.
    /// </returns>
    public override bool TryResolveType(Type a_type, Type a_declaredType, DataContractResolver a_knownTypeResolver, out XmlDictionaryString a_typeName, out XmlDictionaryString a_typeNamespace)
    {
      // Passing null as the resolver stops the known-type resolver from calling back into this
      // one.
      if (a_knownTypeResolver.TryResolveType(a_type, a_declaredType, null, out a_typeName, out a_typeNamespace))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Resolves the name, namespace pair in XML to a CLR type.
    /// Used by generated proxy code.
    /// </summary>
    /// <param name="a_typeName">XML local name of the name/namespace pair.</param>
    /// <param name="a_typeNamespace">XML namespace of the name/namespace pair.</param>
    /// <param name="a_declaredType">Type declared within a data contract.</param>
    /// <param name="a_knownTypeResolver">A data contract resolver that specified knownTypes are resolved.</param>
    /// <returns>
    /// A CLR type that corresponds to the type, namespace and given XML name  specified.
    /// </returns>
    public override Type ResolveName(string a_typeName, string a_typeNamespace, Type a_declaredType, DataContractResolver a_knownTypeResolver)
    {
      var resolvedType = a_knownTypeResolver.ResolveName(a_typeName, a_typeNamespace, a_declaredType, null);

      if (resolvedType != null)
      {
        return resolvedType;
      }

      // An unresolvable name is logged with the current stack and replaced by the placeholder
      // instead of failing the whole message.
      AtlasCltLog.Common.ERROR("ATEnumSurrogator: Unknown TypeName: {0} Namespace: {1} StackTrace: {2}", new[] {a_typeName, a_typeNamespace, Environment.StackTrace});

      return typeof(ATPlaceholderClass);
    }

    [DataContract]
    internal class ATPlaceholderClass
    {
    }
  }
}
