/*
 * Converts objects to XML text and back with XmlSerializer, building a new serializer for the type
 * argument on every call, so Deserialze reads text that Serialize wrote for the same T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Commonlib
{
    /// <summary>
    /// XML text of the messages the client hands to its helper processes (WM_COPYDATA).
    /// </summary>
    public static class XmlHelper
    {
        public static string Serialize<T>(T o)
        {
            // The serializer is built for the static type T, not for the runtime type of o.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, o);
                return writer.ToString();
            }
        }

        public static T Deserialze<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
