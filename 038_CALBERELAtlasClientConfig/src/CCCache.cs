/*
 * A thread-safe string-to-string dictionary that can serialize itself to XML and compare itself by
 * contents. WriteXml emits one E element per key, sorted by key, with attributes K and V, and
 * ReadXml reads those elements back until the end tag of the enclosing element. A null value is
 * written by leaving out V and is read back as null.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.ClientConfig
{
  public class CCCache: ConcurrentDictionary<string, string>, IXmlSerializable
  {
    public CCCache()
    {
    }

    public CCCache(CCCache aOther) : base(aOther)
    {
    }

    public System.Xml.Schema.XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      // Reads until the end tag of the element wrapping the cache, whatever that element is named.
      var depth = reader.Depth;
      // An empty wrapping element has no children and no end tag, so it is consumed here;
      // otherwise the loop below would read past it into the following nodes.
      if (reader.IsEmptyElement)
      {
        reader.Read();
        return;
      }

      while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Depth != depth))
      {
        // Mono's settings reader hands on the indentation of user.config as whitespace nodes.
        if (reader.NodeType == XmlNodeType.Whitespace)
        {
          continue;
        }

        // Each child that is not whitespace must carry K; a node without it, such as text, throws
        // FormatException.
        var k = reader["K"];
        if (k == null)
        {
          throw new System.FormatException();
        }

        var v = reader["V"];
        if (v == null)
        {
          this[k] = null;
        }
        else
        {
          this[k] = v;
        }
      }

      // Consumes the wrapping end tag so that the caller's reader stands on the next node.
      reader.Read();
    }

    public void WriteXml(XmlWriter writer)
    {
      // Sorting the keys makes the output the same for equal contents, whatever the insertion
      // order.
      foreach (var k in Keys.OrderBy(k => k))
      {
        writer.WriteStartElement("E");
        writer.WriteAttributeString("K", k);
        if (this[k] != null)
        {
          writer.WriteAttributeString("V", this[k]);
        }

        writer.WriteEndElement();
      }
    }

    public override bool Equals(object a_other)
    {
      if (null == a_other)
      {
        return false;
      }

      if (ReferenceEquals(this, a_other))
      {
        return true;
      }

      var other = a_other as CCCache;
      if (null == other)
      {
        return false;
      }

      if (Count != other.Count)
      {
        return false;
      }

      // With equal counts, checking every key of this cache against the other is enough. The keys
      // are copied first, so a key removed concurrently is checked again on both sides.
      foreach (var k in Keys.ToArray())
      {
        string otherV;
        var otherHasKey = other.TryGetValue(k, out otherV);
        string v;
        bool hasKey = this.TryGetValue(k, out v);
        if (hasKey != otherHasKey)
        {
          return false;
        }

        if (v != otherV)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Equal caches have equal counts, so they always get equal hash codes.
    /// </summary>
    public override int GetHashCode()
    {
// ReSharper disable once UseMethodAny.3
      return Count;
    }
  }
}
