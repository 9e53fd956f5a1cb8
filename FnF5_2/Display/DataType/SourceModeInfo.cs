/*
 * Describes a source display mode as width, height, pixel format, position and grid. Equality
 * compares all five fields, Clone returns a field-by-field copy, and the class has an XML form.
 * The == and != operators handle null on either side before deferring to Equals, so callers need
 * no null check of their own. WriteXml and ReadXml handle the same five elements in the same
 * order: PixelFormat, Width, Height, Position, Grid.
 */
using System;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// Source mode
    /// </summary>
    [Serializable]
    public class SourceModeInfo : ICloneable, IEquatable<SourceModeInfo>, IXmlSerializable
    {
        private uint width;
        private uint height;
        private ColorFormat pixelFormat;
        private PointL position;
        private PointL grid;

        #region ICloneable メンバ

        Object ICloneable.Clone()
        {
            // The explicit ICloneable member forwards to the typed Clone, so both paths give the
            // same result.
            return Clone();
        }

        #endregion

        public SourceModeInfo Clone()
        {
            // MemberwiseClone makes a new instance with each field copied as it stands; no field
            // is replaced afterwards.
            return (SourceModeInfo)MemberwiseClone();
        }

        #region Properties

        /// <summary>
        /// Width
        /// </summary>
        public UInt32 Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        /// <summary>
        /// Height
        /// </summary>
        public UInt32 Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// Color
        /// </summary>
        public ColorFormat PixelFormat
        {
            get { return this.pixelFormat; }
            set { this.pixelFormat = value; }
        }

        /// <summary>
        /// Position
        /// </summary>
        public PointL Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>
        /// Grid
        /// </summary>
        public PointL Grid
        {
            get { return this.grid; }
            set { this.grid = value; }
        }

        #endregion

        public SourceModeInfo(uint w, uint h, ColorFormat c, PointL p, PointL g)
        {
            this.width = w;
            this.height = h;
            this.pixelFormat = c;
            this.position = p;
            this.grid = g;
        }

        public SourceModeInfo(uint w, uint h, ColorFormat c, PointL p)
        {
            this.width = w;
            this.height = h;
            this.pixelFormat = c;
            this.position = p;
            // The four-argument form sets Grid explicitly to (0, 0).
            this.grid = new PointL(0, 0);
        }

        /// <summary>
        /// Fields keep their default values until they are set through the properties or ReadXml.
        /// </summary>
        public SourceModeInfo()
        {

        }

        #region Operator Overload

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(SourceModeInfo a, SourceModeInfo b)
        {
            // The casts to object make these reference checks, so the operator does not call
            // itself; two nulls are equal, and null against non-null is not.
            if ((object)a == null) return (object)b == null;
            if ((object)b == null) return false;
            return (a.Equals(b));
        }

        /// <summary>
        /// Inequality test
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(SourceModeInfo a, SourceModeInfo b)
        {
            return !(a == b);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // Requires exactly the same runtime type, so a derived-class instance never equals a
            // base instance here, even when all five fields match.
            if (obj == null || GetType() != obj.GetType()) return false;
            return Equals((SourceModeInfo)obj);
        }

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool Equals(SourceModeInfo other)
        {
            // This null test goes through the overloaded ==, which reduces to a reference test
            // when the right side is null, so it does not recurse into Equals.
            if (other == null) return false;
            if (
                this.width == other.width &&
                this.height == other.height &&
                this.pixelFormat == other.pixelFormat &&
              this.position == other.position &&
              this.grid == other.grid
                ) return true;
            return false;
        }

        /// <summary>
        /// Color name
        /// </summary>
        public string ColorName
        {
            get
            {
                return OutputType.GetColorString(this.pixelFormat);
            }
        }

        public override string ToString()
        {
            // Grid is not part of the text, so two modes that differ only in grid print the same.
            return string.Format("({0}x{1}x{2}{3})", width, height, OutputType.GetColorString(this.pixelFormat), this.position.ToString());
        }

        #endregion

        #region IXmlSerializable メンバ

        /// <summary>
        /// Impliment serializing process (Save)
        /// </summary>
        /// <param name="writer"></param>
        virtual public void WriteXml(XmlWriter writer)
        {
            XmlSerializer sz2;
            XmlSerializer sz;

            XmlSerializer sz1 = new XmlSerializer(typeof(ColorFormat));

            sz2 = new XmlSerializer(typeof(uint));
            sz = new XmlSerializer(typeof(PointL));

            // Each value is written as a named element through ValueSerializeTool; the uint
            // serializer is reused for Width and Height, and the PointL one for Position and Grid.
            ValueSerializeTool<ColorFormat>.Serialize(writer, "PixelFormat", this.pixelFormat, sz1);
            ValueSerializeTool<uint>.Serialize(writer, "Width", this.width, sz2);
            ValueSerializeTool<uint>.Serialize(writer, "Height", this.height, sz2);

            ValueSerializeTool<PointL>.Serialize(writer, "Position", this.position, sz);
            ValueSerializeTool<PointL>.Serialize(writer, "Grid", this.grid, sz);
        
        }

        /// <summary>
        /// Impliment serializing process (Load)
        /// </summary>
        /// <param name="reader"></param>
        virtual public void ReadXml(XmlReader reader)
        {
            // An empty element leaves all five fields unchanged; otherwise Read moves onto the
            // first child.
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");

            XmlSerializer sz2;
            XmlSerializer sz;

            XmlSerializer sz1 = new XmlSerializer(typeof(ColorFormat));

            sz2 = new XmlSerializer(typeof(uint));
            sz = new XmlSerializer(typeof(PointL));

            // Reads in the same order WriteXml writes, then ReadEndElement below consumes the
            // wrapper's closing tag.
            this.pixelFormat = ValueSerializeTool<ColorFormat>.Deserialize(reader, "PixelFormat", sz1);
            this.width = ValueSerializeTool<uint>.Deserialize(reader, "Width", sz2);
            this.height = ValueSerializeTool<uint>.Deserialize(reader, "Height", sz2);

            this.position = ValueSerializeTool<PointL>.Deserialize(reader, "Position", sz);
            this.grid = ValueSerializeTool<PointL>.Deserialize(reader, "Grid", sz);

            reader.ReadEndElement();
        }

        /// <summary>
        /// Impliment serializing process (grammatical rule definition)
        /// </summary>
        /// <returns></returns>
        virtual public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
