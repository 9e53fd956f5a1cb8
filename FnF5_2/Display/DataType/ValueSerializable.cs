/*
 * Provides XML helpers for the data types: ValueSerializeTool wraps a single value in a named
 * element on write and unwraps it on read. ValueSerializable gives its subclasses file save and
 * load through XmlSerializer. ReadXml methods chain Deserialize calls, each consuming one named
 * wrapper and leaving the reader on the next sibling or on the parent's end tag.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Solvimex.Display.DataType
{
    /// <summary>
    /// value xml serialize 보조 클래스
    /// </summary>
    internal class ValueSerializeTool<T>
    {
        public static void Serialize(XmlWriter writer, string name, T value, XmlSerializer serializer)
        {
            writer.WriteStartElement(name);
            serializer.Serialize(writer, value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// When the reader is not on a start element, for example at the parent's end tag, this
        /// returns default(T) without reading, so absent trailing elements read as default. A start
        /// element with another name makes ReadStartElement throw.
        /// </summary>
        public static T Deserialize(XmlReader reader, string element, XmlSerializer serializer)
        {
            T r = default(T);
            if (reader.IsStartElement())
            {
                reader.ReadStartElement(element);
                bool isempty = reader.IsEmptyElement;
                r = (T)serializer.Deserialize(reader);
                // When the inner element was empty and the serializer left the reader short of the
                // wrapper's end tag, the rest is skipped so ReadEndElement lands on that tag.
                if (isempty && reader.NodeType != XmlNodeType.EndElement)
                { reader.Skip(); }
                reader.ReadEndElement();
            }
            return r;
        }
    }

    /// <summary>
    /// Value xml 클래스를 serialize 및 deserialize 하는 클래스
    /// </summary>
    /// <typeparam name="T">XML 시리얼라이징이 가능한 Value 형</typeparam>
    public abstract class ValueSerializable<T>
    {
        /// <summary>
        /// 클래스를 Xml 로 serialize하여 파일로 저장
        /// </summary>
        /// <param name="filename">저장할 파일 이름</param>
        public void SaveToXMLFile(string filename)
        {
            // The instance is serialized with a serializer built for T, so it must be a T.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineOnAttributes = true;
            settings.Encoding = System.Text.Encoding.UTF8;

            // Closing in finally flushes and releases the file even if serialization throws.
            XmlWriter xmlwriter = XmlWriter.Create(filename, settings);
            try
            {
                xmlSerializer.Serialize(xmlwriter, this);
            }
            finally
            {
                xmlwriter.Close();
            }
        }

        /// <summary>
        /// 파일에서 Xml을 읽어 deserialize하여 클래스를 복원
        /// </summary>
        /// <param name="filename">읽을 파일 이름</param>
        public static T LoadFromXMLFile(string filename)
        {
            // A missing file yields default(T), which is null for reference types, instead of an
            // exception.
            if (!File.Exists(filename)) return default(T);

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            T ret;
            try
            {
                ret = (T)xmlSerializer.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }
            return ret;
        }
    }
}
