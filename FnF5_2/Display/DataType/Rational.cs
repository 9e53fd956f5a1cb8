/*
 * Stores a ratio as two unsigned integers, and can build one from a float or double by searching
 * for a denominator that makes the value nearly whole. Read-only accessors turn the ratio back
 * into a refresh rate, and a zero denominator gives 0 instead of a division. The XML form writes
 * Numerator then Denominator, and ReadXml reads them in that order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// Rational class
    /// </summary>    
    [Serializable]
    public partial struct Rational : IXmlSerializable
    {
        private uint _numerator;
        private uint _denominator;

        /// <summary>
        /// Numeretor [?] 
        /// </summary>
        public UInt32 Numerator
        {
            get { return this._numerator; }
        }

        /// <summary>
        /// Denominator [?]
        /// </summary>
        public UInt32 Denominator
        {
            get { return this._denominator; }
        }

        public Rational(float v)
        {
            // 小数部が0.00001未満の誤差となるように計算
            double d = GetDenominator(v);
            // The denominator is found first, and the numerator is then the value scaled by it and
            // rounded; for 0.75 the denominator is 4 and the numerator is Math.Round(3.0) = 3.
            _numerator = (uint)(int)(Math.Round((v * d)));
            _denominator = (uint)(int)(Math.Round(d));
        }

        public Rational(double v)
        {
            double d = GetDenominator(v);
            _numerator = (uint)(int)(Math.Round(d * v));
            _denominator = (uint)(int)(Math.Round(d));
        }

        public Rational(uint n, uint d)
        {
            _numerator = n;
            _denominator = d;
        }

        #region Methods

        static public float GetDenominator(float v)
        {
            // Works like a continued fraction. It takes the fractional part and stops with 1 once
            // that part is under 0.00001; otherwise it recurses on the reciprocal and multiplies
            // the result by that reciprocal. For 2.5 the fraction is 0.5, the reciprocal 2 has no
            // fraction, so the result is 1 * 2 = 2. Casting to Int32 truncates toward zero, so a
            // negative value gives a negative fraction, which Math.Abs covers.
            float d = (float)((double)v - (Int32)v);
            if (Math.Abs(d) < 0.00001) return 1;
            v = (float)((double)1 / d);
            return (float)((double)GetDenominator(v) * v);
        }

        static public double GetDenominator(double v)
        {
            // Same steps as the float overload but in double precision; for 0.75 the chain is
            // 0.75, 1.333…, 3.0, so the result is 1 * 3 * 1.333…, about 4.
            double d = v - (Int32)v;
            if (Math.Abs(d) < 0.00001) return 1;
            v = (double)1 / d;
            return (double)(GetDenominator(v) * v);
        }

        /// <summary>
        /// Inequality check
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator !=(Rational a, Rational b)
        {
            return !(a == b);
        }

        #endregion

        #region Properties       

        /// <summary>
        /// Refresh rate[Hz](float)
        /// </summary>
        public float RefreshRateF
        {
            get
            {
                uint d = this.Denominator;
                // A zero denominator returns 0 rather than dividing, in this property and in
                // RefreshRate below.
                if (d == 0) return 0;
                return (float)((float)Numerator / (float)d);
            }
        }

        /// <summary>
        /// Refresh rate[Hz](Double)
        /// </summary>
        public double RefreshRate
        {
            get
            {
                uint d = this.Denominator;
                if (d == 0) return 0;
                return (double)Numerator / (double)d;
            }
        }

        /// <summary>
        /// Refresh rate[Hz](Round Double to Integer)
        /// </summary>
        public uint RefreshRateRounded
        {
            get
            {
                // Midpoints round away from zero, so 60000/1001 (59.94) gives 60 and 119.5 gives
                // 120.
                return (uint)Math.Round(RefreshRate, 0, MidpointRounding.AwayFromZero);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Override ToString() method
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            uint denomi = this.Denominator;
            if (denomi != 0)
            {
                uint denomi2 = denomi;
                uint nume2 = Numerator;
                // The first field is the whole-number part from integer division, so 60000/1001
                // prints "59,(60000/1001)".
                return String.Format("{0},({1}/{2})", nume2 / denomi, nume2, denomi2);}
            else
            {
                uint nume = Numerator;
                // A zero denominator prints a dash for the whole part, for example "-,(5/0)".
                return String.Format("-,({0}/{1})", nume, 0);
            }
        }

        #endregion

        #region IXmlSerializable メンバ

        public void WriteXml(XmlWriter writer)
        {
            // One uint serializer is reused for both elements because both fields are uint.
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            writer.WriteStartElement("Numerator");
            sz.Serialize(writer, _numerator);
            writer.WriteEndElement();
            writer.WriteStartElement("Denominator");
            sz.Serialize(writer, _denominator);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element leaves numerator and denominator unchanged; otherwise Read moves
            // onto the Numerator child, and ReadEndElement below consumes the closing tag.
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");
            XmlSerializer sz = new XmlSerializer(typeof(uint));
            _numerator = ValueSerializeTool<UInt32>.Deserialize(reader, "Numerator", sz);
            _denominator = ValueSerializeTool<UInt32>.Deserialize(reader, "Denominator", sz);
            reader.ReadEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
