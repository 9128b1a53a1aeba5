using System.Xml;
using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.NetInterfacesTests
{
    public class CanXmlTests
    {
        [Fact]
        public void IdsReadBackFromTheStoredXml()
        {
            var ids = new[]
            {
                new CanXmlUtilities.CanIdContent { InId = "0x100", InCount = "2", OutId = "0x200", OutCount = "3" },
                new CanXmlUtilities.CanIdContent { InId = "0x101", InCount = "1", OutId = "0x201", OutCount = "1" }
            };

            var xml = CanXmlUtilities.SerializeToXmlString(ids);
            var back = CanXmlUtilities.DeserializePropertiesFromXml(xml);

            Assert.StartsWith("<IdSettings>", xml);
            Assert.Equal(2, back.Count);
            Assert.Equal("0x100", back[0].InId);
            Assert.Equal("2", back[0].InCount);
            Assert.Equal("0x200", back[0].OutId);
            Assert.Equal("3", back[0].OutCount);
            Assert.Equal("0x201", back[1].OutId);
        }

        [Fact]
        public void EntryMissingAFieldIsSkipped()
        {
            var xml = "<IdSettings>" +
                      "<CanId><InId Value=\"1\" /><InCount Value=\"1\" /><OutId Value=\"2\" /></CanId>" +
                      "<CanId><InId Value=\"3\" /><InCount Value=\"1\" /><OutId Value=\"4\" /><OutCount Value=\"1\" /></CanId>" +
                      "</IdSettings>";

            var back = CanXmlUtilities.DeserializePropertiesFromXml(xml);

            Assert.Single(back);
            Assert.Equal("3", back[0].InId);
        }

        [Fact]
        public void MalformedXmlIsRefused()
        {
            Assert.Throws<XmlException>(() => CanXmlUtilities.DeserializePropertiesFromXml("<IdSettings><CanId>"));
        }
    }
}
