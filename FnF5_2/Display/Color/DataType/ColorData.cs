/*
 * Holds one adjustable color parameter: a current value and a default, both kept inside an
 * inclusive [min, max] range, plus a step size. Min and Max are stored directly. The Value,
 * Default and Step setters silently drop input that fails their range test, so every constructor
 * assigns min and max first. FromColorParam builds preset instances from ColorDefines, and
 * instances compare and hash by all five numbers. WriteXml and ReadXml handle the fields in one
 * fixed order, and reading restores them without the range checks.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{
    /// <summary>
    /// 색상 파라미터(Gamma, Brightness, Contrast, Hue, Saturation) 변수 클래스
    /// </summary>
    [Serializable]
    public class ColorData : IXmlSerializable, IEquatable<ColorData>, ICloneable
    {
        private double _value;
        private double _default;

        private double _min;
        private double _max;
        private double _step;

        #region method
        /// <summary>
        /// color 타입 설정 함수
        /// </summary>
        /// <param name="value">값</param>
        /// <param name="default">기본값</param>
        /// <param name="min">최소값</param>
        /// <param name="max">최대값</param>
        /// <param name="step">스텝</param>
        private void set(double value, double @default, double min, double max, double step)
        {
            // The range goes in first because the Step, Value and Default setters below test
            // against it; in the other order they would be checked against the old range.
            _min = min;
            _max = max;

            Step = step;
            Value = value;
            Default = @default;
        }

        /// <summary>
        /// A shallow copy is a full copy here because every field is a double.
        /// </summary>
        object ICloneable.Clone()
        { return (ColorData)this.MemberwiseClone(); }
        /// <summary>
        /// 클래스 복사본 생성
        /// </summary>
        public ColorData Clone()
        { return (ColorData)this.MemberwiseClone(); }

        [XmlIgnore]
        public double Value
        {
            get { return _value; }
            // Values outside the range are ignored without error; with range 0..100, setting 150
            // leaves the previous value in place.
            set { if (_min <= value && value <= _max) _value = value; }
        }
        [XmlIgnore]
        public double Default
        {
            get { return _default; }
            // This uses the same inclusive range check as Value, so this setter never stores a
            // default outside [min, max].
            set { if (_min <= value && value <= _max) _default = value; }
        }
        [XmlIgnore]
        public double Min
        {
            get { return _min; }
            // Changing Min or Max does not re-check Value, Default or Step against the new range.
            set { _min = value; }
        }
        [XmlIgnore]
        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }
        [XmlIgnore]
        public double Step
        {
            get { return _step; }
            // A step is stored only when it is strictly smaller than the range width; for range
            // 0..10 a step of 10 is dropped and the old step stays.
            set { if (value < _max - _min) _step = value; }
        }
        #endregion

        #region 생성자
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="defvalue">기본값</param>
        /// <param name="min">최소값</param>
        /// <param name="max">최대값</param>
        /// <param name="step">스텝</param>
        public ColorData(double value, double defvalue, double min, double max, double step)
        {
            // As in set, the range must exist before the checked setters run.
            _min = min;
            _max = max;

            Step = step;
            Value = value;
            Default = defvalue;
        }
        /// <summary>
        /// 생성자
        /// </summary>
        public ColorData(double value, ColorData basevalue)
        {
            // Range, step and default are taken from basevalue, and the new value is checked
            // against that range; if it falls outside, _value stays 0.
            double step = basevalue._step;
            double max = basevalue._max;
            double defaultValue = basevalue._default;

            _min = basevalue._min;
            _max = max;

            Step = step;
            Value = value;
            Default = defaultValue;
        }
        /// <summary>
        /// 생성자
        /// </summary>
        public ColorData(double value)
        {
            // Min and max both equal value, so Value and Default pass the inclusive check. Step is
            // kept only if value is negative, since the range width is 0.
            _min = value;
            _max = value;
            Step = value;
            Value = value;
            Default = value;
        }
        /// <summary>
        /// 생성자
        /// </summary>
        public ColorData()
        { }
        #endregion
        #region static construct
        public static ColorData FromColorParam(ColorParam param)
        {
            switch (param)
            {
                case ColorParam.Gamma:
                    return new ColorData(ColorDefines.GammaDefault
                        , ColorDefines.GammaDefault
                        , ColorDefines.GammaMin
                        , ColorDefines.GammaMax
                        , ColorDefines.GammaStep);
                case ColorParam.Brightness:
                    return new ColorData(ColorDefines.BrightnessDefault
                        , ColorDefines.BrightnessDefault
                        , ColorDefines.BrightnessMin
                        , ColorDefines.BrightnessMax
                        , ColorDefines.BrightnessStep);
                case ColorParam.Contrast:
                    return new ColorData(ColorDefines.ContrastDefault
                        , ColorDefines.ContrastDefault
                        , ColorDefines.ContrastMin
                        , ColorDefines.ContrastMax
                        , ColorDefines.ContrastStep);
                case ColorParam.Hue:
                    return new ColorData(ColorDefines.HueDefault
                        , ColorDefines.HueDefault
                        , ColorDefines.HueMin
                        , ColorDefines.HueMax
                        , ColorDefines.HueStep);
                case ColorParam.Saturation:
                    return new ColorData(ColorDefines.SaturationDefault
                        , ColorDefines.SaturationDefault
                        , ColorDefines.SaturationMin
                        , ColorDefines.SaturationMax
                        , ColorDefines.SaturationStep);
            }
            // Any other ColorParam gets an instance whose value, default, min, max and step are
            // all 0.
            return new ColorData(0, 0, 0, 0, 0);
        }
        #endregion

        #region equalable, operator
        /// <summary>
        /// The casts to object make the null tests compare references instead of calling this
        /// operator again.
        /// </summary>
        public static bool operator ==(ColorData a, ColorData b)
        {
            if ((object)a == null)
                return (object)b == null;
            if ((object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(ColorData a, ColorData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // An exact type match is required, so an instance of a derived type never equals a
            // base ColorData through this overload.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((ColorData)obj);
        }

        /// <summary>
        /// 스레드 안정성을 보장하지 않습니다.
        /// </summary>
        public virtual bool Equals(ColorData other)
        {
            if ((object)other == null)
                return false;

            // Fields are compared with exact floating-point equality, with no tolerance.
            if (_value != other._value)
                return false;
            if (_default != other._default)
                return false;
            if (_min != other._min)
                return false;
            if (_max != other._max)
                return false;
            if (_step != other._step)
                return false;
            return true;
        }

        /// <summary>Built from the same fields as Equals, so equal instances hash alike.</summary>
        public override int GetHashCode()
        {
            return _value.GetHashCode() ^ _default.GetHashCode() ^ _min.GetHashCode() ^ _max.GetHashCode() ^ _step.GetHashCode();
        }
        #endregion
        #region ResetToDefault
        public void ResetToDefault()
        { this.Value = Default; }
        #endregion
        #region tostring
        public override string ToString()
        {
            // Output order is value, max, min, default, step, for example "5 (Max:10 Min:0
            // Default:5 Step:1)".
            return string.Format("{0} (Max:{1} Min:{2} Default:{3} Step:{4})", _value, _max, _min, _default, _step );
        }
        #endregion

        public virtual void WriteXml(XmlWriter writer)
        {
            // Each field is written as a named element wrapping the double serializer's own
            // element; ReadXml expects exactly this order: Value, Default, Min, Max, Step.
            XmlSerializer serializer = new XmlSerializer(typeof(System.Double));

            writer.WriteStartElement("Value");
            serializer.Serialize(writer, _value);
            writer.WriteEndElement();

            writer.WriteStartElement("Default");
            serializer.Serialize(writer, _default);
            writer.WriteEndElement();

            writer.WriteStartElement("Min");
            serializer.Serialize(writer, _min);
            writer.WriteEndElement();

            writer.WriteStartElement("Max");
            serializer.Serialize(writer, _max);
            writer.WriteEndElement();

            writer.WriteStartElement("Step");
            serializer.Serialize(writer, _step);
            writer.WriteEndElement();
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // An empty element holds no fields, so the reader is just moved past it and the
            // current fields are kept.
            if (!reader.IsEmptyElement)
            {
                // Moves from the wrapper's start tag onto its first child.
                if (!reader.Read())
                    throw new XmlException("Error in Deserialization");

                XmlSerializer serializer = new XmlSerializer(typeof(System.Double));
                // Fields are assigned directly, skipping the setters' range checks, so values load
                // even though the range is read after them; a missing element yields 0 through
                // ValueSerializeTool.
                _value = ValueSerializeTool<System.Double>.Deserialize(reader, "Value", serializer);
                _default = ValueSerializeTool<System.Double>.Deserialize(reader, "Default", serializer);
                _min = ValueSerializeTool<System.Double>.Deserialize(reader, "Min", serializer);
                _max = ValueSerializeTool<System.Double>.Deserialize(reader, "Max", serializer);
                _step = ValueSerializeTool<System.Double>.Deserialize(reader, "Step", serializer);
                // Consumes the wrapper's end tag so the caller's reader is left after this object.
                reader.ReadEndElement();
            }
            else { reader.Read(); }
        }

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is provided.
        /// </summary>
        public virtual XmlSchema GetSchema()
        { return null; }
    }
}
