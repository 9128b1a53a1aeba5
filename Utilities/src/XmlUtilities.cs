using System;
using System.IO;
using System.Xml.Serialization;

namespace Utilities
{
    /// <summary>
    /// Object to XML text and back with XmlSerializer, so the type needs a public parameterless
    /// constructor and public read-write members.
    /// </summary>
    public static class XmlUtilities
    {
        public static string ObjectToXml(Type type, object obj)
        {
            if (type == null) throw new ArgumentNullException("type");
            var serializer = new XmlSerializer(type);
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Text that is not XML of this type throws InvalidOperationException.
        /// </summary>
        public static object GetObjectFromXml(Type type, string xml)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (xml == null) throw new ArgumentNullException("xml");
            var serializer = new XmlSerializer(type);
            using (var reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader);
            }
        }
    }
}
