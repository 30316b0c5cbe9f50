/*
 * Lets a Dictionary round-trip through XmlSerializer by implementing IXmlSerializable. WriteXml
 * writes one item element per entry, and ReadXml walks the same layout back, adding each entry.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Common.Utils
{
    /// <summary>
    /// A dictionary the XmlSerializer can write and read: one "item" element per entry, holding a
    /// "key" and a "value" element serialized as TKey and TValue.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // IsEmptyElement has to be read before Read moves past the wrapper element. An empty
            // wrapper has no end tag to consume, so the method returns with no entries added.
            var isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }

            // MoveToContent skips whitespace and comments, so the loop test sees either the next
            // item or the wrapper's end tag.
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a key that was already read, so duplicate keys stop the read
                // partway, with the earlier entries still added.
                Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, which leaves the reader just past this element.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // Only the items are written here, inside the wrapper element. An empty dictionary
            // writes no items, and ReadXml handles both an empty wrapper element and one with no
            // children.
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                // The key is serialized with its own root element inside key, which is the form
                // Deserialize expects in ReadXml.
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
