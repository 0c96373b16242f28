/*
 * A Dictionary that XmlSerializer can read and write, storing each entry as an item element with
 * key and value children. Keys and values are serialized by separate XmlSerializers for their own
 * types.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;

namespace Dragonfly
{
  /// <summary>
  /// Serializable dictionary object. For instance:
  /// var nationTable = new xSerializableDictionary<string, xScoreCardItem> { { HomeNation, new xScoreCardItem() }, { AwayNation, new xScoreCardItem() } };
  /// </summary>
  [XmlRoot("dictionary")]
  public class xSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
  {
    public System.Xml.Schema.XmlSchema GetSchema() { return null; }

    public void ReadXml(System.Xml.XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      // An empty wrapper element has no end tag, so it is consumed and the method returns with no
      // entries.
      bool wasEmpty = reader.IsEmptyElement;
      reader.Read();

      if (wasEmpty) { return; }

      while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");

        reader.ReadStartElement("key");
        TKey key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("value");
        TValue value = (TValue)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();

        // Dictionary.Add throws on a duplicate key, so XML that repeats a key fails to load.
        this.Add(key, value);

        reader.ReadEndElement();
        // Skips whitespace so the loop test sees either the next item or the wrapper's end tag.
        reader.MoveToContent();
      }
      // Consumes the wrapper's end tag, which leaves the reader just after this dictionary.
      reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      // Writes only the items; XmlSerializer writes the enclosing element itself.
      foreach (TKey key in this.Keys)
      {
        writer.WriteStartElement("item");

        writer.WriteStartElement("key");
        keySerializer.Serialize(writer, key);
        writer.WriteEndElement();

        writer.WriteStartElement("value");
        TValue value = this[key];
        valueSerializer.Serialize(writer, value);
        writer.WriteEndElement();

        writer.WriteEndElement();
      }
    }
  }
}
