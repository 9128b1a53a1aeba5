/*
 * Converts a list of CAN id records (four string fields each) to and from an XML string.
 * SerializeToXmlString creates an IdSettings root and calls SerializePropertiesToXml once per
 * record, which builds a CanId element whose four children each hold their value in a Value
 * attribute, via buildNode. DeserializePropertiesFromXml reads the same layout back from the
 * document's first child. A round trip of one record gives, in outline, <IdSettings><CanId><InId
 * Value=".."/><InCount Value=".."/><OutId Value=".."/><OutCount Value=".."/></CanId></IdSettings>.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace NetInterfaces
{
    public class CanXmlUtilities
    {
        public class CanIdContent
        {
            public string InId { get; set; }
            public string InCount { get; set; }
            public string OutId { get; set; }
            public string OutCount { get; set; }
        }
        public static void SerializePropertiesToXml(XmlDocument xml, CanIdContent content)
        {
            XmlElement node = xml.CreateElement("CanId");
            node.AppendChild(buildNode(xml, "InId", content.InId));
            node.AppendChild(buildNode(xml, "InCount", content.InCount));
            node.AppendChild(buildNode(xml, "OutId", content.OutId));
            node.AppendChild(buildNode(xml, "OutCount", content.OutCount));
            // The new CanId goes under xml.FirstChild, so the document must already hold its root
            // element as the first node before this is called.
            xml.FirstChild.AppendChild(node);
        }
        
        internal static XmlNode buildNode(XmlDocument xml, string key, string val)
        {
            XmlElement node = xml.CreateElement(key);
            XmlAttribute att = xml.CreateAttribute("Value");
            att.Value = val;
            node.Attributes.Append(att);
            return node;
        }
        
        public static List<CanIdContent> DeserializePropertiesFromXml(string xmlString)
        {
            var properties = new List<CanIdContent>();
            XmlDocument xml = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            xml.LoadXml(xmlString);
            // A child is skipped unless all four InId, InCount, OutId and OutCount elements are
            // present. If the text starts with an XML declaration, FirstChild is that declaration,
            // so the list comes back empty.
            properties.AddRange(
                        from XmlNode node in xml.FirstChild.ChildNodes
                        let inId = node["InId"]
                        where inId != null
                        let inCount = node["InCount"]
                        where inCount != null
                        let outId = node["OutId"]
                        where outId != null
                        let outCount = node["OutCount"]
                        where outCount != null
                        select new CanIdContent { InId = inId.GetAttribute("Value"), InCount = inCount.GetAttribute("Value"), OutId = outId.GetAttribute("Value"), OutCount = outCount.GetAttribute("Value") });
            return properties;
        }
        
        public static string SerializeToXmlString(CanIdContent[] canIdContentIds)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement node = xml.CreateElement("IdSettings");
            xml.AppendChild(node);
            foreach (CanIdContent content in canIdContentIds)
            {
                SerializePropertiesToXml(xml, content);
            }
            // InnerXml has no XML declaration, so DeserializePropertiesFromXml finds IdSettings as
            // FirstChild when it reads this string back.
            return xml.InnerXml;
        }
    }
}
