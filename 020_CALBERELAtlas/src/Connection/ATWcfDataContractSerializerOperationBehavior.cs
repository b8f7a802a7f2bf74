/*
 * Data contract serializer behavior whose serializers know both the types WCF supplies for an
 * operation and a fixed list given at construction. Both CreateSerializer overloads build a plain
 * DataContractSerializer with the same merged list. They differ only in how the name and namespace
 * are passed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Provides generic code to generate <see cref="XmlObjectSerializer"/> objects.
  /// </summary>
  public class ATWcfDataContractSerializerOperationBehavior : DataContractSerializerOperationBehavior
  {
    /// <summary>
    /// Null when an explicit null is passed; CreateListOfKnownTypes then adds nothing from it.
    /// </summary>
    private readonly Type[] m_additionalKnownTypes;

    public ATWcfDataContractSerializerOperationBehavior(OperationDescription a_operationDescription, params Type[] a_additionalKnownTypes)
      : base(a_operationDescription)
    {
      m_additionalKnownTypes = a_additionalKnownTypes;
    }

    /// <summary>
    /// Create a Serializer with the specified settings.
    /// </summary>
    public override XmlObjectSerializer CreateSerializer(Type a_type, string a_name, string a_ns, IList<Type> a_knownTypes)
    {
      return new DataContractSerializer(a_type, a_name, a_ns, CreateListOfKnownTypes(a_knownTypes));
    }

    /// <summary>
    /// Create a Serializer with the specified settings.
    /// </summary>
    public override XmlObjectSerializer CreateSerializer(Type a_type, XmlDictionaryString a_name, XmlDictionaryString a_ns, IList<Type> a_knownTypes)
    {
      return new DataContractSerializer(a_type, a_name, a_ns, CreateListOfKnownTypes(a_knownTypes));
    }

    /// <summary>
    /// Builds a new list on each call, WCF types first and extra types after, without removing
    /// duplicates. For example, WCF types [A] with extra types [B, A] give [A, B, A], and two nulls
    /// give an empty list.
    /// </summary>
    private IList<Type> CreateListOfKnownTypes(IList<Type> a_knownTypes)
    {
      List<Type> knownTypes = new List<Type>();
      if (a_knownTypes != null)
      {
        knownTypes.AddRange(a_knownTypes);
      }
      if (m_additionalKnownTypes != null)
      {
        knownTypes.AddRange(m_additionalKnownTypes);
      }
      return knownTypes;
    }
  }
}
