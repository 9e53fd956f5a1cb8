/*
 * Keeps a rectangle as four signed edges plus a cached width and height, each the absolute
 * distance between opposite edges. Every edge setter recomputes the matching cached size. Width
 * and Height have no setters, so they change only when an edge moves. The XML form stores Left,
 * Top and a signed Width and Height, and ReadXml rebuilds Right and Bottom from them.
 */
using System;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.DataType
{
    [Serializable]
    public partial struct Rect : IXmlSerializable
    {
        private int _left;
        private int _right;
        private int _top;
        private int _bottom;
        /// <summary>
        /// Cached sizes; calcWidth and calcHeight must run after any change to the edges they
        /// depend on, or Width, Height, MidX and MidY go stale.
        /// </summary>
        private int _width;
        private int _height;

        private void calcWidth()
        {
            // The absolute value keeps the width non-negative even when Right lies left of Left;
            // Left 10 and Right 4 give 6.
            _width = Math.Abs(_right - _left);
        }
        private void calcHeight()
        {
            _height = Math.Abs(_bottom - _top);
        }

        /// <summary>
        /// X and Left read and write the same edge; Y and Top do the same below.
        /// </summary>
        public int X
        {
            get { return this._left; }
            set { _left = value; calcWidth(); }
        }

        public int MidX
        {
            // Uses integer division on the cached width; Left 10 and Right 21 give width 11 and
            // MidX 15.
            get { return _width / 2 + _left; }
        }

        public int Left
        {
            get { return this._left; }
            set { _left = value; calcWidth(); }
        }
        public int Right
        {
            get { return this._right; }
            set { _right = value; calcWidth(); }
        }
        public int Width
        {
            get { return this._width; }            
        }

        public int Y
        {
            get { return this._top; }
            set { _top = value; calcHeight(); }
        }

        public int MidY
        {
            get { return _height / 2 + _top; }
        }

        public int Top
        {
            get { return this._top; }
            set { _top = value; calcHeight(); }
        }
        public int Bottom
        {
            get { return this._bottom; }
            set { _bottom = value; calcHeight(); }
        }
        public int Height
        {
            get { return this._height; }            
        }

        public Rect(int xx, int yy, int width, int height)
        {
            _left = xx;
            _top = yy;
            // Right and Bottom come from the given sizes, so a negative size puts the edge before
            // the origin: (10, 20, -5, 8) gives Right 5 and Width 5.
            _right = xx + width;
            _bottom = yy + height;
            calcWidth();
            calcHeight();
        }

        /// <summary>
        /// Inequality check
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        #region IXmlSerializable メンバ

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer sz = new XmlSerializer(typeof(int));
            writer.WriteStartElement("Left");
            sz.Serialize(writer, _left);
            writer.WriteEndElement();
            writer.WriteStartElement("Top");
            sz.Serialize(writer, _top);
            writer.WriteEndElement();
            // Width and Height are saved in place of Right and Bottom, signed so that an edge left
            // of or above its opposite one comes back there, and ReadXml rebuilds the edges.
            writer.WriteStartElement("Width");
            sz.Serialize(writer, _right - _left);
            writer.WriteEndElement();
            writer.WriteStartElement("Height");
            sz.Serialize(writer, _bottom - _top);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");
            XmlSerializer sz = new XmlSerializer(typeof(int));
            _left = ValueSerializeTool<int>.Deserialize(reader, "Left", sz);
            _top = ValueSerializeTool<int>.Deserialize(reader, "Top", sz);
            _width = ValueSerializeTool<int>.Deserialize(reader, "Width", sz);
            _height = ValueSerializeTool<int>.Deserialize(reader, "Height", sz);
            // The stored width is signed, so adding it to Left restores Right exactly, and
            // calcWidth then turns the cached value back into a magnitude; Left 10 and Width -4
            // give Right 6 and Width 4.
            _right = _width + _left;
            _bottom = _top + _height;
            calcWidth();
            calcHeight();
            // Consumes the closing tag so the reader ends after this rectangle; an empty element
            // instead returns early and leaves all fields unchanged.
            reader.ReadEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
