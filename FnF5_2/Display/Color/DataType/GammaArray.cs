/*
 * Stores three per-channel tables of 16-bit entries (red, green, blue) as arrays, with value
 * equality, deep cloning and XML round-tripping. Equality and Clone treat each channel alike: null
 * matches only null, non-null arrays are compared element by element, and Clone copies each
 * non-null array whole. The properties hand out and accept the arrays themselves, so only Clone
 * produces an independent copy. WriteXml and ReadXml use ValueSerializeTool to wrap each array in
 * a Red, Green or Blue element, in that order.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{
    /// <summary>
    /// Gamma 데이터 어레이
    /// </summary>
    [Serializable]
    public class GammaArray : ICloneable, IEquatable<GammaArray>, IXmlSerializable
    {
        private UInt16[] _red;
        private UInt16[] _green;
        private UInt16[] _blue;

        /// <summary>
        /// Returns the deep copy from Clone, not a memberwise one.
        /// </summary>
        object ICloneable.Clone()
        { return this.Clone(); }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((GammaArray)obj);
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        public virtual bool Equals(GammaArray other)
        {
            if ((object)other == null)
                return false;

            UInt16[] otherred = other._red;
            UInt16[] red = this._red;
            // This calls the private array overload; each channel must match in both length and
            // content.
            if (!this.Equals(red, otherred))
                return false;

            UInt16[] othergreen = other._green;
            UInt16[] green = this._green;
            if (!this.Equals(green, othergreen))
                return false;

            UInt16[] otherblue = other._blue;
            UInt16[] blue = this._blue;
            if (!this.Equals(blue, otherblue))
                return false;

            return true;
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        private bool Equals(UInt16[] a, UInt16[] b)
        {
            // Two null arrays count as equal; a null array and a non-null array never do.
            if (a == null)
                return b == null;
            if (b == null)
                return false;

            int al=a.Length;
            // Length is checked first, so arrays of different lengths are unequal without a scan.
            if (al != b.Length)
                return false;
            for (int i = 0, aend = al; i < aend; i++)
                if (a[i] != b[i])
                    return false;

            return true;
        }

        /// <summary>
        /// R
        /// </summary>
        public UInt16[] Red
        {
            // Returns the stored array itself, so writing into it changes this instance.
            get { return _red; }
            // Stores the caller's array reference without copying, so later changes by the caller
            // show up here.
            set { _red = value; }
        }

        /// <summary>
        /// G
        /// </summary>
        public UInt16[] Green
        {
            get { return _green; }
            set { _green = value; }
        }

        /// <summary>
        /// B
        /// </summary>
        public UInt16[] Blue
        {
            get { return _blue; }
            set { _blue = value; }
        }

        /// <summary>
        /// 클래스 깊은 복사본 생성
        /// </summary>
        public GammaArray Clone()
        {
            // MemberwiseClone copies array references; each non-null array is then replaced by its
            // own copy so the clone shares no channel data.
            GammaArray ga = (GammaArray)MemberwiseClone();
            UInt16[] red = _red;
            if (red != null)
            {
                UInt16[] nred = (UInt16[])red.Clone();
                ga._red = nred;
            }
            UInt16[] green = _green;
            if (green != null)
            {
                UInt16[] ngreen = (UInt16[])green.Clone();
                ga._green = ngreen;
            }
            UInt16[] blue = _blue;
            if (blue != null)
            {
                UInt16[] nblue = (UInt16[])blue.Clone();
                ga._blue = nblue;
            }
            return ga;
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public GammaArray()
        {
            // All channels start null, so a new instance equals any other new instance.
            _red = null;
            _green = null;
            _blue = null;
        }

        public static bool operator ==(GammaArray a, GammaArray b)
        {
            // The object casts keep the null checks from re-entering this operator.
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(GammaArray a, GammaArray b)
        {
            return !(a == b);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(UInt16[]));
            // Element names and their order here must match ReadXml.
            ValueSerializeTool<UInt16[]>.Serialize(writer, "Red", _red, serializer);
            ValueSerializeTool<UInt16[]>.Serialize(writer, "Green", _green, serializer);
            ValueSerializeTool<UInt16[]>.Serialize(writer, "Blue", _blue, serializer);
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                if (!reader.Read())
                    throw new XmlException("Error in Deserialization");

                XmlSerializer serializer = new XmlSerializer(typeof(UInt16[]));
                // A channel whose element is absent reads as null, because Deserialize then
                // returns default without consuming anything.
                _red = ValueSerializeTool<UInt16[]>.Deserialize(reader, "Red", serializer);
                _green = ValueSerializeTool<UInt16[]>.Deserialize(reader, "Green", serializer);
                _blue = ValueSerializeTool<UInt16[]>.Deserialize(reader, "Blue", serializer);
                // Consumes the wrapper's end tag.
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }

        public virtual XmlSchema GetSchema()
        { return null; }
    }
}
