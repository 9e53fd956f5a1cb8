/*
 * Holds an unsigned 32-bit high part and a signed 32-bit low part, and turns the pair into hex
 * text and XML. The fields are set by the constructor and afterwards change only through ReadXml.
 * WriteXml and ReadXml use the same element names in the same order, High then Low, so a value
 * written by one can be read back by the other.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Solvimex.Display.DataType
{
    [Serializable]
    public partial struct Luid : IXmlSerializable
    {
        private UInt32 _highPart;
        private int _lowPart;

        public UInt32 HighPart
        {
            get { return this._highPart; }
        }

        public int LowPart
        {
            get { return this._lowPart; }
        }

        public Luid(uint h, int l)
        {
            _highPart = h;
            _lowPart = l;
        }

        /// <summary>
        /// Inequality check
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(Luid a, Luid b)
        {
            return !(a == b);
        }

        #region Overrides

        /// <summary>
        /// Override ToString() method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Both parts print in hex with no padding, and a negative low part shows its
            // two's-complement bits, so new Luid(1, -1) gives "1,FFFFFFFF" and new Luid(0x1, 0x2A)
            // gives "1,2A".
            return String.Format("{0},{1}", _highPart.ToString("X"), _lowPart.ToString("X"));
        }

        #endregion

        #region IXmlSerializable メンバ

        public void WriteXml(XmlWriter writer)
        {
            // Each part goes inside its own wrapper element, and a serializer matched to that
            // part's type writes the value within it.
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            writer.WriteStartElement("High");
            sz.Serialize(writer, _highPart);
            writer.WriteEndElement();
            XmlSerializer sz2 = new XmlSerializer(typeof(int));
            writer.WriteStartElement("Low");
            sz2.Serialize(writer, _lowPart);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element such as <Luid/> is consumed and leaves both fields as they were;
            // otherwise Read steps past the start tag onto the first child element.
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            _highPart = ValueSerializeTool<uint>.Deserialize(reader, "High", sz);
            XmlSerializer sz2 = new XmlSerializer(typeof(int));
            _lowPart = ValueSerializeTool<int>.Deserialize(reader, "Low", sz2);
            // Consumes the closing tag of the wrapper element, which leaves the reader positioned
            // just after this value.
            reader.ReadEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
