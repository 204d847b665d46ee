/*
 * Dictionary that XmlSerializer can write and read as a sequence of item elements. Each item holds
 * a key element and a value element, whose contents come from per-type serializers built on every
 * call. WriteXml emits only the items and leaves the enclosing element to the caller. ReadXml
 * consumes that enclosing element, including its end tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;

[Serializable]
[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable  {

    public XmlSchema GetSchema() {
	    return null;
    }
   
    public void ReadXml(System.Xml.XmlReader reader) {

        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        bool wasEmpty = reader.IsEmptyElement;
        // An empty wrapper element has no end tag, so after stepping past it there is nothing more
        // to read.
        reader.Read();

        if (wasEmpty)
            return;

        while (reader.NodeType != XmlNodeType.EndElement) {

        	reader.ReadStartElement("item");

			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			// Add throws if a key already appeared earlier in the XML.
			this.Add(key, value);

			reader.ReadEndElement();
			// Skips whitespace between items, so the end-element test sees the next real node.
			reader.MoveToContent();
        }

        reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer) {
         
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		foreach (TKey key in this.Keys) {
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

    public SerializableDictionary()
		: base() {
	}

	public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
		: base(dictionary) {
	}

	public SerializableDictionary(IEqualityComparer<TKey> comparer)
		: base(comparer) {
	}

	public SerializableDictionary(int capacity)
		: base(capacity) {
	}

	public SerializableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
		: base(dictionary, comparer) {
	}

	public SerializableDictionary(int capacity, IEqualityComparer<TKey> comparer)
		: base(capacity, comparer) {
	}

	/// <summary>
	/// Lets the base Dictionary's binary deserialization path construct this type.
	/// </summary>
	public SerializableDictionary(SerializationInfo info, StreamingContext context)
		: base(info, context) {
	}
}
