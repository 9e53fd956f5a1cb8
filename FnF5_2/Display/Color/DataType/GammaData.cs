/*
 * Groups three ColorData settings (gamma, brightness and contrast) and gives them value equality,
 * deep cloning, reset and XML round-tripping. The constructors clone the ColorData they receive,
 * but the properties and the indexer store and return references, so changes made through them are
 * shared with the caller. Equality compares each member with ColorData's == operator, and Clone
 * copies each non-null member with ColorData.Clone. WriteXml nests each member's own XML inside a
 * Gamma, Brightness or Contrast element, and ReadXml reads them back in that order.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{

    /// <summary>
    /// Gamma data 클래스
    /// </summary>
    [Serializable]
    public class GammaData : IXmlSerializable, IEquatable<GammaData>, ICloneable
    {
        private ColorData _gamma;
        private ColorData _brightness;
        private ColorData _contrast;

        /// <summary>
        /// Stores the given references as they are, without cloning.
        /// </summary>
        private void set(ColorData gamma, ColorData brightness, ColorData contrast)
        {
            _gamma = gamma;
            _brightness = brightness;
            _contrast = contrast;
        }

        object ICloneable.Clone()
        { return this.Clone(); }

        public GammaData Clone()
        {
            // A shallow copy comes first; each non-null member is then replaced by its own
            // ColorData copy so edits to the clone do not reach this instance.
            GammaData gd = (GammaData)MemberwiseClone();
            if (_gamma != null)
                gd._gamma = _gamma.Clone();
            if (_brightness != null)
                gd._brightness = _brightness.Clone();
            if (_contrast != null)
                gd._contrast = _contrast.Clone();
            return gd;
        }

        [XmlIgnore]
        public ColorData Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }

        [XmlIgnore]
        public ColorData Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        [XmlIgnore]
        public ColorData Contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="gamma">gamma</param>
        /// <param name="brightness">brightness</param>
        /// <param name="contrast">contrast</param>
        public GammaData(ColorData gamma, ColorData brightness, ColorData contrast)
        {
            // Cloning detaches this object from the caller's instances; a null argument throws
            // here.
            _gamma = gamma.Clone();
            _brightness = brightness.Clone();
            _contrast = contrast.Clone();
        }
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="gamma">gamma</param>
        public GammaData(ColorData gamma)
        {
            _gamma = gamma.Clone();
            // Brightness and contrast start from the FromColorParam presets, with value equal to
            // default.
            _brightness = Color.DataType.ColorData.FromColorParam(ColorParam.Brightness);
            _contrast = Color.DataType.ColorData.FromColorParam(ColorParam.Contrast);
        }
        /// <summary>
        /// 생성자
        /// </summary>
        public GammaData()
        {
            // Unlike the one-argument constructor, this one makes every member an empty ColorData
            // with all fields 0.
            _gamma = new ColorData();
            _brightness = new ColorData();
            _contrast = new ColorData();
        }

        #region ResetToDefault
        public void ResetToDefault()
        {
            // Each assignment passes through the ColorData Value range check; a null member
            // throws.
            _gamma.Value = _gamma.Default;
            _brightness.Value = _brightness.Default;
            _contrast.Value = _contrast.Default;
        }
        #endregion

        #region static function
        public static GammaData CaluclateWhite(GammaData r, GammaData g, GammaData b, bool isok)
        {
            // The == operator compares by value, so three distinct but equal objects match; r
            // itself is returned, not a copy.
            if (r == g && r == b)
            {
                return r;
            }
            // Otherwise the result has an all-zero gamma and preset brightness and contrast.
            return new GammaData(new ColorData(0));
        }
        #endregion

        #region public mode
        /// <summary>
        /// Param에 따른 ColorData 반환
        /// </summary>
        [XmlIgnore]
        public virtual ColorData this[ColorParam index]
        {
            get
            {
                switch (index)
                {
                    case ColorParam.Gamma:
                        return _gamma;
                    case ColorParam.Brightness:
                        return _brightness;
                    case ColorParam.Contrast:
                        return _contrast;
                }

                // Parameters other than gamma, brightness and contrast get a fresh all-zero
                // ColorData that is not stored, so any change made to it is lost.
                return new ColorData(0);
            }
            set
            {
                // Setting any other parameter is ignored.
                switch (index)
                {
                    case ColorParam.Gamma:
                        _gamma = value;
                        break;
                    case ColorParam.Brightness:
                        _brightness = value;
                        break;
                    case ColorParam.Contrast:
                        _contrast = value;
                        break;
                }
            }
        }
        #endregion

        #region equalable, operator
        public static bool operator ==(GammaData a, GammaData b)
        {
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(GammaData a, GammaData b)
        {
            return !(a == b);
        }

        /// <summary>
        /// 스레드 안정성 보장 안함
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((GammaData)obj);
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        public virtual bool Equals(GammaData other)
        {
            if ((object)other == null)
                return false;

            ColorData othergamma = other._gamma;
            // ColorData's == treats two null members as equal and compares non-null ones field by
            // field.
            if (_gamma != othergamma)
                return false;
            ColorData otherbrightness = other._brightness;
            if (_brightness != otherbrightness)
                return false;
            ColorData othercontrast = other._contrast;
            if (_contrast != othercontrast)
                return false;
            return true;
        }
        #endregion
        #region 스트림

        public virtual void WriteXml(XmlWriter writer)
        {
            // Inside each named element, the ColorData serializer writes its own root element,
            // whose content comes from ColorData.WriteXml.
            XmlSerializer serializer = new XmlSerializer(typeof(ColorData));
            
            writer.WriteStartElement("Gamma");
            serializer.Serialize(writer, _gamma);
            writer.WriteEndElement();

            writer.WriteStartElement("Brightness");
            serializer.Serialize(writer, _brightness);
            writer.WriteEndElement();

            writer.WriteStartElement("Contrast");
            serializer.Serialize(writer, _contrast);
            writer.WriteEndElement();
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ColorData));

                if (!reader.Read()) 
                    throw new XmlException("Error in Deserialization");

                // Members must be read in the order WriteXml writes them; a missing element leaves
                // that member null.
                _gamma = ValueSerializeTool<ColorData>.Deserialize(reader, "Gamma", serializer);
                _brightness = ValueSerializeTool<ColorData>.Deserialize(reader, "Brightness", serializer);
                _contrast = ValueSerializeTool<ColorData>.Deserialize(reader, "Contrast", serializer);
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }

        public virtual XmlSchema GetSchema()
        { return null; }
        #endregion
    }
}
