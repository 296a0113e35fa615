/*
 * Turns objects into XML strings and back with XmlSerializer, building a new serializer for the
 * requested type on each call.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Galbenix.Utils
{
    /// <summary>
    /// XmlSerializer text both ways; the text declares UTF-8, the encoding it is posted and stored in.
    /// </summary>
    public static class ObjectSerializer
    {
        public static string SerializeObject<T>(T obj)
        {
            // A plain StringWriter reports UTF-16, so the XML declaration would name utf-16; this
            // writer makes it name utf-8.
            using (StringWriter writer = new Utf8StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                // Text that is not valid XML for T throws InvalidOperationException.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
