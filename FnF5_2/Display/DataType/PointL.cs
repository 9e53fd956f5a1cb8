/*
 * Integer x/y pair with value equality and a hand-written XML form made of child elements X and Y.
 * Outside code can only read the coordinates; the constructor and ReadXml are the two places that
 * set them. Equality, hashing and ToString all work from the two fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.DataType
{
	/// <summary>Point x, y 構造体</summary>
	[Serializable()]
	public struct PointL : System.Xml.Serialization.IXmlSerializable
	{
		#region Fields
		private int _x;
		private int _y;
		#endregion

		#region Arributes
		public int X { get { return _x; } }

		public int Y { get { return _y; } }
		#endregion

		#region Constructors
		public PointL(int xx, int yy) { _x = xx; _y = yy; }
		#endregion


		#region Operetoers
		/// <summary>等しい演算子を拒否する</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool op_Inequality(ValueType a, ValueType b) { return !(ValueType.Equals(a, b)); }

		public static bool operator ==(PointL a, PointL b) { return a._x == b._x && a._y == b._y; }

		public static bool operator !=(PointL a, PointL b) { return !(a == b); }

		/// <summary>
		/// Gives false for null or for any other type, including boxed values that are not PointL.
		/// </summary>
		public override bool Equals(object obj) { return obj is PointL && this == (PointL)obj; }

		/// <summary>
		/// Shifts y into the upper bits before the xor, so (1, 2) gives 1 ^ 131072 = 131073 while
		/// (2, 1) gives 65538.
		/// </summary>
		public override int GetHashCode() { return _x ^ (_y << 16); }
		#endregion

		#region Method Overide
		public override String ToString()
		{
			// Puts a plus sign before each coordinate, so (10, 20) becomes "+10+20".
			return String.Format("+{0}+{1}", _x, _y);
		}
		#endregion

		#region IXmlSerializable Methods
		/// <summary>Writes the XML.</summary>
		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer valueSerializer =
				new XmlSerializer(typeof(int));
			writer.WriteStartElement("X");
			valueSerializer.Serialize(writer, this._x);
			writer.WriteEndElement();
			writer.WriteStartElement("Y");
			valueSerializer.Serialize(writer, this._y);
			writer.WriteEndElement();
		}

		/// <summary>Reads the XML.</summary>
		public void ReadXml(XmlReader reader)
		{
			// An empty element is consumed and leaves both coordinates unchanged.
			if (reader.IsEmptyElement) { reader.Read(); return; }

			XmlSerializer valueSerializer =
				new XmlSerializer(typeof(int));
			// Steps into the first child; X has to come before Y, the order that WriteXml writes
			// them in.
			if (!reader.Read()) { throw new System.Xml.XmlException("Error in Deserialization"); }
			this._x = ValueSerializeTool<int>.Deserialize(reader, "X", valueSerializer);
			this._y = ValueSerializeTool<int>.Deserialize(reader, "Y", valueSerializer);
			reader.ReadEndElement();
		}

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}
		#endregion
	}
}
