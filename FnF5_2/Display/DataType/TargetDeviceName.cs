/*
 * Describes a target display device by output technology, two EDID codes, a friendly name and a
 * device path, with equality, cloning and an XML form. The string getters never return null: a
 * null field reads as an empty string, and string.Copy hands out a separate instance. Equality
 * looks only at the two EDID codes and the friendly name, so output type and device path do not
 * affect ==, != or Equals. WriteXml and ReadXml use five named elements in the same order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// Target device name
    /// </summary>
    [Serializable]
    public class TargetDeviceName : ICloneable, IEquatable<TargetDeviceName>, IXmlSerializable
    {
        /// <summary>
        /// Starts as Unknown, both from this initializer and again in the parameterless
        /// constructor.
        /// </summary>
        private OutputTechnology outputType = OutputTechnology.Unknown;

        private uint edidManufactureId;

        private uint edidProductCodeId;

        private string monitorFriendlyDeviceName;

        private string monitorDevicePath;

        #region ICloneable メンバ

        /// <summary>
        /// Target device name
        /// </summary>
        /// <returns></returns>
        Object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Type of output
        /// </summary>
        public OutputTechnology OutputType
        {
            get { return outputType; }
            set { outputType = value; }
        }

        /// <summary>
        /// Manufacture id
        /// </summary>
        public uint EdidManufactureId
        {
            get { return edidManufactureId; }
            set { edidManufactureId = value; }
        }

        /// <summary>
        /// Product code id
        /// </summary>
        public uint EdidProductCodeId
        {
            get { return edidProductCodeId; }
            set { edidProductCodeId = value; }
        }
        
        public string MonitorFriendlyDeviceName
        {
            get
            {
                if (monitorFriendlyDeviceName == null) return "";
                // Returns a new string instance made by string.Copy, or "" when the field is null,
                // so callers never receive null or the stored instance.
                return string.Copy(monitorFriendlyDeviceName);
            }
            set 
            {
                monitorFriendlyDeviceName = value;
            }
        }

        public string MonitorDevicePath
        {
            get
            {
                if (monitorDevicePath == null) return "";
                // Same rule as the friendly name: "" for null, otherwise a fresh copy.
                return string.Copy(monitorDevicePath);
            }
            set { monitorDevicePath = value; }
        }
        #endregion        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="outputtype"></param>
        /// <param name="edidmanid"></param>
        /// <param name="edidproid"></param>
        /// <param name="monfriendname"></param>
        /// <param name="mondevpath"></param>
        public TargetDeviceName(
            OutputTechnology outputtype,
            uint edidmanid,
            uint edidproid,
            string monfriendname,
            string mondevpath)
        {
            this.outputType = outputtype;
            this.edidManufactureId = edidmanid;
            this.edidProductCodeId = edidproid;
            // A null argument leaves its field null, and the getters still report it as "".
            if (monfriendname != null) this.monitorFriendlyDeviceName = string.Copy(monfriendname);
            if (mondevpath != null) this.monitorDevicePath = string.Copy(mondevpath);
        }

        public TargetDeviceName()
        {
            outputType = OutputTechnology.Unknown;
            // This constructor starts both strings as "" rather than null, though either way they
            // read back as "".
            monitorDevicePath = "";
            monitorFriendlyDeviceName = "";
        }

        #region Operator Overload

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(TargetDeviceName a, TargetDeviceName b)
        {
            // The casts to object keep these as reference checks so the operator does not call
            // itself; two nulls compare equal.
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
        public static bool operator !=(TargetDeviceName a, TargetDeviceName b)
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
            // Exact runtime type is required, so a derived instance never equals a base one here.
            if (obj == null || GetType() != obj.GetType()) return false;
            return Equals((TargetDeviceName)obj);
        }

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool Equals(TargetDeviceName other)
        {
            // With a null right side the overloaded == reduces to a reference test, so this line
            // does not recurse into Equals.
            if (other == null) return false;
            // The friendly names are compared through the property, so a null name and an empty
            // name count as equal. Two devices with the same EDID codes and name are equal even if
            // their output type or device path differ.
            if (
                this.edidManufactureId == other.edidManufactureId &&
                this.edidProductCodeId == other.edidProductCodeId &&
                this.MonitorFriendlyDeviceName == other.MonitorFriendlyDeviceName
                ) return true;
            return false;

        }

        public override string ToString()
        {
            // The friendly name and device path are left out. The EDID codes print in unpadded
            // hex, so manufacturer 0x10AC and product 0xA0C4 give "EDID=10AC:A0C4" after the
            // output-type text.
            return String.Format("{0}:EDID={1}:{2}",
                                    Solvimex.Display.DataType.OutputType.GetOutputTypeString(this.outputType),
                                    this.edidManufactureId.ToString("X"),
                                    this.edidProductCodeId.ToString("X")
                                    );
        }

        #endregion

        public TargetDeviceName Clone()
        {
            // MemberwiseClone copies every field, and then both strings are replaced with fresh
            // copies taken through the getters. Because the getters never return null, a null name
            // or path in the original becomes "" in the clone, and the null test on the name
            // always passes.
            TargetDeviceName value = (TargetDeviceName)MemberwiseClone();
            if (MonitorFriendlyDeviceName != null) value.monitorFriendlyDeviceName = string.Copy(MonitorFriendlyDeviceName);
            value.monitorDevicePath = string.Copy(MonitorDevicePath);
            return value;
        }

        #region IXmlSerializable メンバ

        /// <summary>
        /// Impliment serializing process (Save)
        /// </summary>
        /// <param name="writer"></param>
        virtual public void WriteXml(XmlWriter writer)
        {
            XmlSerializer sz;
            XmlSerializer sz2;

            XmlSerializer sz1 = new XmlSerializer(typeof(OutputTechnology));
            sz2 = new XmlSerializer(typeof(uint));
            sz = new XmlSerializer(typeof(string));

            // Writes the raw fields rather than the properties, so a null name or path reaches
            // ValueSerializeTool as null, not "".
            ValueSerializeTool<OutputTechnology>.Serialize(writer, "OutputType", outputType, sz1);
            ValueSerializeTool<uint>.Serialize(writer, "EdidManufactureId", edidManufactureId, sz2);
            ValueSerializeTool<uint>.Serialize(writer, "EdidProductCodeId", edidProductCodeId, sz2);
            ValueSerializeTool<string>.Serialize(writer, "MonitorFriendlyDeviceName", this.monitorFriendlyDeviceName, sz);
            ValueSerializeTool<string>.Serialize(writer, "MonitorDevicePath", this.monitorDevicePath, sz);
        }

        /// <summary>
        /// Impliment serializing process (Load)
        /// </summary>
        /// <param name="reader"></param>
        virtual public void ReadXml(XmlReader reader)
        {
            // An empty element leaves every field unchanged; otherwise Read moves onto the
            // OutputType child.
            if (reader.IsEmptyElement) { reader.Read(); return; }
            if (!reader.Read()) throw new XmlException("Error in Deserialization");

            XmlSerializer sz; 
            XmlSerializer sz2;
            XmlSerializer sz1 = new XmlSerializer(typeof(OutputTechnology));
            sz2 = new XmlSerializer(typeof(uint));
            sz = new XmlSerializer(typeof(string));

            this.outputType = ValueSerializeTool<OutputTechnology>.Deserialize(reader, "OutputType", sz1);
            this.edidManufactureId = ValueSerializeTool<uint>.Deserialize(reader, "EdidManufactureId", sz2);
            this.edidProductCodeId = ValueSerializeTool<uint>.Deserialize(reader, "EdidProductCodeId", sz2);
            // The strings are assigned directly from what ValueSerializeTool returns, with no
            // copy; the getters still report a null as "".
            this.monitorFriendlyDeviceName = ValueSerializeTool<string>.Deserialize(reader, "MonitorFriendlyDeviceName", sz);
            this.monitorDevicePath = ValueSerializeTool<string>.Deserialize(reader, "MonitorDevicePath", sz); 

            // Consumes the wrapper's closing tag after all five children, leaving the reader after
            // this device.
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
