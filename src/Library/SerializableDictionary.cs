using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace BRADANIX.Library {
	/// <summary>
	/// Dictionary that writes itself to XML as a flat run of KeyValue elements, one per entry,
	/// inside the caller's wrapping element.
	/// </summary>
	public class SerializableDictionary<Tkey,Tvalue> : Dictionary<Tkey,Tvalue> ,IXmlSerializable {
		public XmlSchema GetSchema() { return null; }

		public class KeyValue {
			public Tkey Key { get; set; }
			public Tvalue Value { get; set; }
			public KeyValue() { }
			public KeyValue(Tkey key,Tvalue value) { Key = key; Value = value; }
		}

		/// <summary>
		/// Expects the reader on the wrapping element: the first Read steps inside, the loop
		/// consumes one KeyValue per pass until the closing tag, and the last Read steps past it. An
		/// empty wrapping element is only stepped past. A duplicate key in the stream throws from
		/// Add.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			XmlSerializer s = new XmlSerializer(typeof (SerializableDictionary<Tkey,Tvalue>.KeyValue));
			bool isEmpty = reader.IsEmptyElement;
			reader.Read();
			if( isEmpty ) { return; }
			while( reader.NodeType != XmlNodeType.EndElement ) {
				SerializableDictionary<Tkey,Tvalue>.KeyValue obj = s.Deserialize(reader) as SerializableDictionary<Tkey,Tvalue>.KeyValue;
				if( obj != null ) { Add(obj.Key,obj.Value); }
			}
			reader.Read();
		}
		/// <summary>
		/// Writes no wrapping element of its own; the serializer that calls this one supplies it.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			XmlSerializer s = new XmlSerializer(typeof(SerializableDictionary<Tkey,Tvalue>.KeyValue));
			foreach( Tkey key in Keys ) {
				s.Serialize(writer,new SerializableDictionary<Tkey,Tvalue>.KeyValue(key,this[key]));
			}
		}
	}
}
