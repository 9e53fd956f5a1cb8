/*
 * Stores an unsigned X and Y length in pixels. They are set by the constructor and afterwards
 * replaced only through ReadXml. The type also has an ordering operator, a compact text form and
 * an XML form holding X then Y.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// 2-Dimensional region
    /// </summary>        
    [Serializable]
    public partial struct Region2D : IComparable, IXmlSerializable
    {
        private UInt32 _x;
        private UInt32 _y;

        /// <summary>
        /// X Length [pixel]
        /// </summary>
        public UInt32 X
        {
            get { return this._x; }
        }

        /// <summary>
        /// Y Length [pixel]
        /// </summary>
        public UInt32 Y
        {
            get { return this._y; }
        }

        public Region2D(uint xx, uint yy)
        {
            _x = xx;
            _y = yy;
        }

        /// <summary>
        /// Inequality check
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(Region2D a, Region2D b)
        {
            return !(a == b);
        }

        public static bool operator <(Region2D a, Region2D b)
        {
            // Equal values are never less than each other. For unequal values the result is the
            // negation of a > b, so for any pair that differs, < and > give opposite answers.
            if (a == b)
            {
                return false;
            }
            return !(a > b);
        }

        #region Overrides

        /// <summary>
        /// Override ToString() method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Both lengths print with a leading plus sign, so (1920, 1080) gives "+1920+1080".
            return String.Format("+{0}+{1}", _x, _y);
        }

        #endregion

        #region IXmlSerializable メンバ

        /// <summary>
        /// Impliment serializing process (Save)
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // One uint serializer serves both elements because X and Y share a type.
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            writer.WriteStartElement("X");
            sz.Serialize(writer, _x);
            writer.WriteEndElement();
            writer.WriteStartElement("Y");
            sz.Serialize(writer, _y);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Impliment serializing process (Load)
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // An empty element leaves both lengths as they were; otherwise Read steps onto the X
            // child.
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            _x = ValueSerializeTool<UInt32>.Deserialize(reader, "X", sz);
            _y = ValueSerializeTool<UInt32>.Deserialize(reader, "Y", sz);
            // Consumes the wrapper's closing tag after both children have been read.
            reader.ReadEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
