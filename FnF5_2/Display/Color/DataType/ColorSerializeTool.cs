/*
 * Reads one value inside a named wrapper element, consuming its start and end tags around the
 * serializer's parse.
 */
using System.Xml;
using System.Xml.Serialization;
namespace Solvimex.Display.Color.DataType
{
    class ColorSerializeTool<T>
    {
        /// <summary>
        /// リストを劣化させないためのデシリアライズ処理
        /// </summary>
        public static T Deserialize(XmlReader reader, string element, XmlSerializer serializer)
        {
            T result = default(T);
            // At an end tag, nothing is read and default(T) is returned.
            if (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(element);

                result = (T)serializer.Deserialize(reader);

                reader.ReadEndElement();    
            }
            return result;
        }
    }
}
