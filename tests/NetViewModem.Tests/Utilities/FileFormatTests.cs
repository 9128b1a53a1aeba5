using System;
using System.Collections.Generic;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class FileFormatTests
    {
        public class Band
        {
            public string Name { get; set; }
            public double Frequency { get; set; }
            public int[] Channels { get; set; }
            public string Note { get; set; }
        }

        [Fact]
        public void JsonFileRoundTrip()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.File("band.json");
                var band = new Band { Name = "L1", Frequency = 1575.42, Channels = new[] { 1, 2, 3 } };

                band.JsonSerializeToFile(path);
                var read = (Band)ConvertUtils.JsonDeserializeFromFile(typeof(Band), path);

                Assert.Equal("L1", read.Name);
                Assert.Equal(1575.42, read.Frequency);
                Assert.Equal(new[] { 1, 2, 3 }, read.Channels);
                Assert.Null(read.Note);
                Assert.DoesNotContain("Note", System.IO.File.ReadAllText(path));
            }
        }

        [Fact]
        public void XmlTextRoundTripOfLists()
        {
            var commands = new List<string> { "print,/par/rcv/ver", "set,/par/pos/mode,\"cur\"" };
            var xml = XmlUtilities.ObjectToXml(typeof(List<string>), commands);
            Assert.Equal(commands, (List<string>)XmlUtilities.GetObjectFromXml(typeof(List<string>), xml));

            var bands = new List<Band> { new Band { Name = "L2", Frequency = 1227.6, Channels = new[] { 7 } } };
            xml = XmlUtilities.ObjectToXml(typeof(List<Band>), bands);
            var read = (List<Band>)XmlUtilities.GetObjectFromXml(typeof(List<Band>), xml);
            Assert.Single(read);
            Assert.Equal("L2", read[0].Name);
            Assert.Equal(new[] { 7 }, read[0].Channels);
        }

        [Fact]
        public void XmlFileRoundTrip()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.File("band.xml");
                ConvertUtils.XmlSerializeToFile(new Band { Name = "E5a", Frequency = 1176.45 }, path);
                var read = (Band)ConvertUtils.XmlDeserializeFromFile(typeof(Band), path);
                Assert.Equal("E5a", read.Name);
                Assert.Equal(1176.45, read.Frequency);
            }
        }

        [Fact]
        public void TextThatIsNotXmlOfTheTypeIsRefused()
        {
            Assert.Throws<InvalidOperationException>(() => XmlUtilities.GetObjectFromXml(typeof(List<string>), "not xml"));
            var xml = XmlUtilities.ObjectToXml(typeof(List<string>), new List<string> { "a" });
            Assert.Throws<InvalidOperationException>(() => XmlUtilities.GetObjectFromXml(typeof(Band), xml));
        }
    }
}
