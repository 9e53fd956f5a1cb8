/*
 * Holds one display colour setting: gamma curves for white, red, green and blue, hue and
 * saturation values, and two enum fields naming a colour channel and a colour parameter. Property
 * and indexer setters store the objects passed in, while the constructors and the two sync methods
 * store clones. Equality compares the six colour objects with their own == operators and ignores
 * the two enum fields. XML persistence runs only through WriteXml and ReadXml, which must keep the
 * same element order, and Clone copies the enum fields and clones each non-null colour object.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{
	/// <summary>Class ColorsData</summary>
	[Serializable()]
	public class ColorsData : System.Xml.Serialization.IXmlSerializable, IEquatable<ColorsData>, System.ICloneable
	{
	#region Fields
		/// <summary>
		/// White gamma curve; SyncWhiteToRGB copies it to the three colour channels and
		/// IsSyncAllColors compares each of them against it.
		/// </summary>
		private GammaData _white;
		private GammaData _red;
		private GammaData _green;
		private GammaData _blue;
		private ColorData _hue;
		private ColorData _saturation;
		/// <summary>
		/// Channel and parameter set by SetCapsColorChannel, SetCapsColorParam or their properties;
		/// they are written to XML and copied by Clone, but Equals does not compare them and
		/// ResetToDefault does not reset them.
		/// </summary>
		private ColorChannel _capscolorch;
		private ColorParam _capscolorparam;
	#endregion

	#region Constructor
		/// <summary>Constructor</summary>
		public ColorsData(GammaData white, GammaData red, GammaData green, GammaData blue, ColorData hue, ColorData saturation)
		{
			GammaData _w, _r, _g, _b;
			ColorData _h, _s;

			// Each argument is cloned before it is stored, so the instance holds the clones rather
			// than the caller's objects.
			_w = white.Clone();
			_r = red.Clone();
			_g = green.Clone();
			_b = blue.Clone();
			_h = hue.Clone();
			_s = saturation.Clone();

			this.set(_w, _r, _g, _b, _h, _s);
		}

		/// <summary>Constructor</summary>
		public ColorsData(GammaData white, GammaData red, GammaData green, GammaData blue)
		{
			GammaData _w, _r, _g, _b;
			ColorData _h, _s;

			// Hue and saturation are not passed in here; ColorData.FromColorParam supplies one for
			// each parameter.
			_s = ColorData.FromColorParam(ColorParam.Saturation);
			_h = ColorData.FromColorParam(ColorParam.Hue);

			_w = white.Clone();
			_r = red.Clone();
			_g = green.Clone();
			_b = blue.Clone();

			this.set(_w, _r, _g, _b, _h, _s);
		}

		/// <summary>Constructor</summary>
		public ColorsData(GammaData white)
		{
			GammaData _w, _r, _g, _b;
			ColorData _h, _s;

			_s = ColorData.FromColorParam(ColorParam.Saturation);
			_h = ColorData.FromColorParam(ColorParam.Hue);

			// All four channels start from the one white curve, and each gets its own clone rather
			// than sharing a single object.
			_w = white.Clone();
			_r = white.Clone();
			_g = white.Clone();
			_b = white.Clone();

			this.set(_w, _r, _g, _b, _h, _s);
		}

		/// <summary>Constructor</summary>
		public ColorsData()
		{
			// Parameterless constructor, which XmlSerializer requires; it gives every colour field
			// a new default object, so an empty XML element, which ReadXml skips, leaves no null
			// colour fields, and the two enum fields keep their zero value.
			_white = new GammaData();
			_red = new GammaData();
			_green = new GammaData();
			_blue = new GammaData();
			_hue = new ColorData();
			_saturation = new ColorData();
		}
	#endregion

	#region Methods
		/// <summary>
		/// Stores the objects exactly as given; each constructor clones before calling it.
		/// </summary>
		private void set(GammaData white, GammaData red, GammaData green, GammaData blue, ColorData hue, ColorData saturation)
		{
			this._white = white;
			this._red = red;
			this._green = green;
			this._blue = blue;
			this._hue = hue;
			this._saturation = saturation;
		}

		/// <summary>RGB信号を白信号に同期する</summary>
		public void SyncRGBtoWhite()
		{
			// GammaData.CaluclateWhite runs on the three colour curves first, and white then
			// becomes a clone of red as it stands after that call, not of green or blue.
			GammaData.CaluclateWhite(_red, _green, _blue, false);
			_white = _red.Clone();
		}

		/// <summary>白信号をRGB信号に同期する</summary>
		public void SyncWhiteToRGB()
		{
			// Each channel gets its own clone, so editing red afterwards does not change green or
			// blue.
			_red = _white.Clone();
			_green = _white.Clone();
			_blue = _white.Clone();
		}

		/// <summary>各色をデフォルトにリセット</summary>
		public void ResetToDefault()
		{
			// Gamma curves reset themselves, while hue and saturation take their Default value;
			// the two enum fields stay as they are.
			_white.ResetToDefault();
			_red.ResetToDefault();
			_green.ResetToDefault();
			_blue.ResetToDefault();
			_hue.Value = _hue.Default;
			_saturation.Value = _saturation.Default;
		}

		public void SetCapsColorChannel(ColorChannel param)
		{
			this._capscolorch = param;
		}

		public void SetCapsColorParam(ColorParam param)
		{
			this._capscolorparam = param;
		}
	#endregion

	#region Operator
		/// <summary>
		/// The null checks use Object.Equals because writing a == null here would call this
		/// operator again and recurse. Two nulls are equal; one null and one object are not.
		/// </summary>
		public static bool operator ==(ColorsData a, ColorsData b)
		{
			if (Object.Equals(a, null)) { return Object.Equals(b, null); }
			if (Object.Equals(b,null)) { return (false); }
			return a.Equals(b);
		}

		/// <summary>
		/// Mirrors ==: null against non-null gives true, two nulls give false, and otherwise the
		/// result is the negation of Equals.
		/// </summary>
		public static bool operator !=(ColorsData a, ColorsData b)
		{
			if (Object.Equals(a, null)) { return !Object.Equals(b, null); }
			if (Object.Equals(b, null)) { return true; }
			return(!a.Equals(b));
		}
	#endregion

	#region IEquatable Overide
		#region Object Method Overide

		public override bool Equals(Object obj)
		{
			if (obj == null) { return false; }
			// Requires exactly the same runtime type, so a derived-class instance never equals a
			// plain ColorsData holding the same values.
			if (GetType() != obj.GetType()) { return false; }
			return Equals((ColorsData)obj);			
		}
		#endregion

		#region IEquatable<ColorsData>

		public virtual bool Equals(ColorsData other)
		{
			if (Object.Equals(other, null)) { return false; }
			// Compares white, red, green, blue, hue and saturation in that order with GammaData
			// and ColorData ==, and the first mismatch falls through to false.
			if (this._white == other._white)
			{
				if (this._red == other._red)
				{
					if (this._green == other._green)
					{
						if (this._blue == other._blue)
						{
							if (this._hue == other._hue)
							{
								if (this._saturation == other._saturation)
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}
		#endregion
	#endregion

	#region Properties

		/// <summary>White Gamma</summary>
		[XmlIgnore()]
		public GammaData White
		{
			get { return this._white; }
			set { this._white = value; }
		}

		/// <summary>Red Gamma</summary>
		[XmlIgnore()]
		public GammaData Red
		{
			get { return this._red; }
			set { this._red = value; }
		}

		/// <summary>Green Gamma</summary>
		[XmlIgnore()]
		public GammaData Green
		{
			get { return this._green; }
			set { this._green = value; }
		}

		/// <summary>Blue Gamma</summary>
		[XmlIgnore()]
		public GammaData Blue
		{
			get { return this._blue; }
			set { this._blue = value; }
		}

		/// <summary>Hue</summary>
		[XmlIgnore()]
		public ColorData Hue
		{
			get { return this._hue; }
			set { this._hue = value; }
		}

		/// <summary>Saturation</summary>
		[XmlIgnore()]
		public ColorData Saturation
		{
			get { return this._saturation; }
			set { this._saturation = value; }
		}

		#region IsSyncAllColors
		/// <summary>R/G/Bガンマを白ガンマと連動させているなら真を返します。<br />
		/// <para>白／赤／緑／青ガンマが全て一致していたら真を返します</para>
		/// </summary>
		[XmlIgnore()]
		public bool IsSyncAllColors
		{
			// Marshals the result as a one-byte boolean for native callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Red, green and blue are each compared with white through GammaData ==, and any
				// mismatch gives false.
				if (this._white == this._red)
				{
					if (this._white == this._green)
					{
						if (this._white == this._blue)
						{
					
							return true;
						}
					}
				}

				return false;
			}
		}
		#endregion

		[XmlIgnore()]
		public ColorChannel CapsColorChannel
		{
			get { return _capscolorch; }
			set { _capscolorch = value; }
		}

		[XmlIgnore()]
		public ColorParam CapsColorParam
		{
			get { return _capscolorparam; }
			set { _capscolorparam = value; }
		}
	#endregion

	#region this
		#region get/set
		/// <summary>ColorDataの取得と設定</summary>
		[XmlIgnore()]
		public virtual ColorData this[ColorParam index]
		{
			// Only Hue and Saturation are mapped: any other ColorParam reads as null, and the
			// setter below ignores it without error.
			get
			{
				switch (index)
				{
					case ColorParam.Hue: return this._hue;
					case ColorParam.Saturation: return this._saturation;
					default: return null;
				}
			}
			set
			{
				switch (index)
				{
					case ColorParam.Hue: this._hue = value; break;
					case ColorParam.Saturation: this._saturation = value; break;
				}
			}
		}
		#endregion

		#region get/set
		/// <summary>GammaDataの取得と設定</summary>
		[XmlIgnore()]
		public virtual GammaData this[ColorChannel index]
		{
			get
			{
				// Maps the four channels to their curves; an unlisted value reads as null, and the
				// setter ignores it.
				switch (index)
				{
					case ColorChannel.Red: return this._red;
					case ColorChannel.Green: return this._green;
					case ColorChannel.Blue: return this._blue;
					case ColorChannel.White: return this._white;
					default: return null;
				}
			}
			set
			{
				switch (index)
				{
					case ColorChannel.Red: this._red = value; break;
					case ColorChannel.Green: this._green = value; break;
					case ColorChannel.Blue: this._blue = value; break;
					case ColorChannel.White: this._white = value; break;
				}
			}
		}
		#endregion
	#endregion

	#region IXmlSerializable Serialize Methods

		/// <summary>Xmlモデルの作成</summary>
		public virtual void WriteXml(XmlWriter writer)
		{
			// The element order here (White, Red, Green, Blue, Hue, Saturation, CapsColorChannel,
			// CapsColorParam) is the order ReadXml reads back, so the two methods must change
			// together. Each value sits inside a named wrapper element, and the serializer writes
			// the value's own element inside that wrapper.
			XmlSerializer valueSerializer1 =
				new XmlSerializer(typeof(GammaData));
			writer.WriteStartElement("White");
			valueSerializer1.Serialize(writer, this._white);
			writer.WriteEndElement();
			writer.WriteStartElement("Red");
			valueSerializer1.Serialize(writer, this._red);
			writer.WriteEndElement();
			writer.WriteStartElement("Green");
			valueSerializer1.Serialize(writer, this._green);
			writer.WriteEndElement();
			writer.WriteStartElement("Blue");
			valueSerializer1.Serialize(writer, this._blue);
			writer.WriteEndElement();

			XmlSerializer valueSerializer2 =
				new XmlSerializer(typeof(ColorData));
			writer.WriteStartElement("Hue");
			valueSerializer2.Serialize(writer, this._hue);
			writer.WriteEndElement();
			writer.WriteStartElement("Saturation");
			valueSerializer2.Serialize(writer, this._saturation);
			writer.WriteEndElement();

			XmlSerializer valueSerializer3 =
				new XmlSerializer(typeof(ColorChannel));
			writer.WriteStartElement("CapsColorChannel");
			valueSerializer3.Serialize(writer, this._capscolorch);
			writer.WriteEndElement();

			XmlSerializer valueSerializer4 =
				new XmlSerializer(typeof(ColorParam));
			writer.WriteStartElement("CapsColorParam");
			valueSerializer4.Serialize(writer, this._capscolorparam);
			writer.WriteEndElement();
		}

		/// <summary>Xmlモデルの読込</summary>
		public virtual void ReadXml(XmlReader reader)
		{
			// An empty element carries no data, so it is consumed and every field keeps its
			// current value.
			if (reader.IsEmptyElement) { reader.Read(); return; }
			{
				XmlSerializer valueSerializer1 =
					new XmlSerializer(typeof(GammaData));
				// Moves from this object's start element to its first child; if the reader cannot
				// advance, the input ends early.
				if (!reader.Read()) { throw new System.Xml.XmlException("Error in Deserialization"); }
				// Each Deserialize call takes the next named element, in the fixed order that
				// WriteXml used.
				this._white = ValueSerializeTool<GammaData>.Deserialize(reader, "White", valueSerializer1);
				this._red = ValueSerializeTool<GammaData>.Deserialize(reader, "Red", valueSerializer1);
				this._green = ValueSerializeTool<GammaData>.Deserialize(reader, "Green", valueSerializer1);
				this._blue = ValueSerializeTool<GammaData>.Deserialize(reader, "Blue", valueSerializer1);
				
				XmlSerializer valueSerializer2 =
					new XmlSerializer(typeof(ColorData));
				this._hue = ValueSerializeTool<ColorData>.Deserialize(reader, "Hue", valueSerializer2);
				this._saturation = ValueSerializeTool<ColorData>.Deserialize(reader, "Saturation", valueSerializer2);

				XmlSerializer valueSerializer3 =
					new XmlSerializer(typeof(ColorChannel));
				this._capscolorch = ValueSerializeTool<ColorChannel>.Deserialize(reader, "CapsColorChannel", valueSerializer3);

				XmlSerializer valueSerializer4 =
	new XmlSerializer(typeof(ColorParam));
				this._capscolorparam = ValueSerializeTool<ColorParam>.Deserialize(reader, "CapsColorParam", valueSerializer4);

				// Consumes this object's closing element, which leaves the caller's reader
				// positioned after it.
				reader.ReadEndElement();
			}
		}

		/// <summary>schema</summary>
		public virtual System.Xml.Schema.XmlSchema GetSchema() { return null; }
		#endregion

		#region ICloneable Members
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		public ColorsData Clone()
		{
			// MemberwiseClone copies the enum fields by value; each non-null colour field is then
			// replaced by its own Clone, and a null field stays null.
			ColorsData n = (ColorsData)MemberwiseClone();
			if (this._white != null) n._white = this._white.Clone();
			if (this._red != null) n._red = this._red.Clone();
			if (this._green != null) n._green = this._green.Clone();
			if (this._blue != null) n._blue = this._blue.Clone();
			if (this._hue != null) n._hue = this._hue.Clone();
			if (this._saturation != null) n._saturation = this._saturation.Clone();
			return n;
		}
		#endregion
	}
}
