/*
 * Holds a three-dimensional color lookup table flattened into one byte array, with depth entries
 * per axis and colorcount bytes per entry. MakeLUT allocates the table and records its shape.
 * GetIndex maps an (R, G, B) grid position to the first byte of its entry, and SetValue and
 * GetValue read or write three bytes there after a bounds check. Equality and XML work on the byte
 * array alone, so depth and color count are neither compared nor serialized, though Clone copies
 * them.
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
    public class GammaArray3D : ICloneable, IEquatable<GammaArray3D>, IXmlSerializable
    {
        private byte[] _LUT;
        /// <summary>
        /// Excluded from XML, so after ReadXml the shape stays whatever this instance already had.
        /// </summary>
        [XmlIgnore]
        private int _depth;
        [XmlIgnore]
        private int _colorcount;

        object ICloneable.Clone()
        { return this.Clone(); }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((GammaArray3D)obj);
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        public virtual bool Equals(GammaArray3D other)
        {
            if ((object)other == null)
                return false;

            // Only the table bytes are compared, so two instances with equal bytes but different
            // Depth or ColorCount are equal.
            byte[] otherred = other._LUT;
            byte[] red = this._LUT;
            return Equals(red, otherred);
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        private bool Equals(byte[] a, byte[] b)
        {
            if (a == null)
                return b == null;
            if (b == null)
                return false;

            int al=a.Length;
            if (al != b.Length)
                return false;
            for (int i = 0, aend = al; i < aend; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        public byte[] LUT
        {
            get { return _LUT; }
            set { _LUT = value; }
        }

        [XmlIgnore]
        public int Depth
        {
            get { return _depth; }
            private set { _depth = value; }
        }
        [XmlIgnore]
        public int ColorCount
        {
            get { return _colorcount; }
            private set { _colorcount = value; }
        }

        public GammaArray3D Clone()
        {
            // Depth and color count are copied by MemberwiseClone; only the array needs an
            // explicit copy to avoid sharing.
            GammaArray3D ga = (GammaArray3D)MemberwiseClone();
            if (_LUT != null)
            {
                byte[] nLUT = (byte[])_LUT.Clone();
                ga._LUT = nLUT;
            }
            return ga;
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public GammaArray3D(int depth, int colorcount)
        {
            MakeLUT(depth, colorcount);
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public GammaArray3D()
        {
            _LUT = null;
            _depth = 0;
            // Without MakeLUT the table is null, so SetValue does nothing and GetValue returns
            // zeros.
            _colorcount = 4;
        }

        public void MakeLUT(int depth, int colorcount)
        {
            // The table is newly allocated and zero-filled, and any previous contents are dropped;
            // depth 33 with 4 bytes per entry gives 33*33*33*4 = 143748 bytes.
            byte[] LUT = new byte[depth * depth * depth * colorcount];
            _LUT = LUT;
            _depth = depth;
            _colorcount = colorcount;
        }

        public int GetIndex(int iR, int iG, int iB)
        {
            int depth = _depth;
            int colorcount = _colorcount;
            // Red varies fastest, then green, then blue; with depth 17 and colorcount 4, (iR 1, iG
            // 2, iB 3) gives ((17*3+2)*17+1)*4 = 3608.
            return ((depth * iB + iG) * depth + iR) * colorcount;
        }

        public void SetValue(int iR, int iG, int iB, byte r , byte g , byte b)
        {
            if (_LUT != null)
            {
                int idx = GetIndex(iR, iG, iB);
                byte[] LUT = _LUT;
                // The whole entry must fit inside the array; only its first three bytes are
                // written, so with colorcount 4 the fourth byte of each entry is left untouched.
                if (_colorcount + idx <= LUT.Length)
                {
                    LUT[idx] = r;
                    _LUT[idx + 1] = g;
                    _LUT[idx + 2] = b;
                }
            }
        }

        public void GetValue(int iR, int iG, int iB, out byte r, out byte g, out byte b)
        {
            // Outputs start at 0, so a null table or an out-of-range index yields 0, 0, 0.
            r = 0;
            g = 0;
            b = 0;
            if (_LUT != null)
            {
                int idx = GetIndex(iR, iG, iB);
                byte[] LUT = _LUT;
                if (_colorcount + idx <= LUT.Length)
                {
                    r = LUT[idx];
                    g = _LUT[idx + 1];
                    b = _LUT[idx + 2];
                }
            }
        }

        public static bool operator ==(GammaArray3D a, GammaArray3D b)
        {
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(GammaArray3D a, GammaArray3D b)
        {
            return !(a == b);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(byte[]));
            // XmlSerializer writes a byte array as base64 text inside the LUT element.
            ValueSerializeTool<byte[]>.Serialize(writer, "LUT", _LUT, serializer);
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                if (!reader.Read())
                    throw new XmlException("Error in Deserialization");

                XmlSerializer serializer = new XmlSerializer(typeof(byte[]));
                // A missing LUT element leaves the table null.
                _LUT = ValueSerializeTool<byte[]>.Deserialize(reader, "LUT", serializer);
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }

        public virtual XmlSchema GetSchema()
        { return null; }
    }
}
