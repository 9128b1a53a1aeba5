using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NetFwBase;
using Xunit;

namespace NetViewModem.Tests.NetFwBaseTests
{
    public class FwBaseBuilderTests
    {
        // First child of the root: the replace rules; second child: the parameter description.
        private const string FwBase =
            "<FwBase>" +
            "<Rules>" +
            "<ReplaceParameter Name=\"bat\" SearchString=\"[n]\">" +
            "<Parameter Name=\"2\" /><Parameter Name=\"10\" /><Parameter Name=\"1\" />" +
            "</ReplaceParameter>" +
            "<ReplacePath Name=\"ports\" SearchString=\"[p]\">" +
            "<Path Name=\"a\" ReplaceString=\"a\" /><Path Name=\"b\" ReplaceString=\"b\" />" +
            "</ReplacePath>" +
            "</Rules>" +
            "<Description>" +
            "<Path Name=\"par\">" +
            "<Path Name=\"pwr\">" +
            "<Parameter Name=\"/par/pwr/bat/[n]/v\" PathName=\"v\" ReplaceRule=\"bat\">" +
            "<Description>Battery voltage</Description><Type>float</Type>" +
            "<Access Read=\"true\" Write=\"false\" />" +
            "</Parameter>" +
            "</Path>" +
            "<Path Name=\"port\">" +
            "<Path Name=\"[p]\" ReplaceRule=\"ports\">" +
            "<Parameter Name=\"/par/port/[p]/rate\" PathName=\"rate\"><Type>integer</Type><DefaultValue>115200</DefaultValue></Parameter>" +
            "</Path>" +
            "</Path>" +
            "</Path>" +
            "</Description>" +
            "</FwBase>";

        [Fact]
        public void CommentsInTheDescriptionFileAreSkipped()
        {
            var commented = "<!-- parameters -->" + FwBase
                .Replace("<Rules>", "<Rules><!-- rules -->")
                .Replace("<Parameter Name=\"2\" />", "<!-- two --><Parameter Name=\"2\" />")
                .Replace("<Path Name=\"pwr\">", "<Path Name=\"pwr\"><!-- power -->");

            Func<string, IEnumerable<string>> names = xml => Flatten(new FwBaseBuilder(XDocument.Parse(xml)).FullTree.Items);
            Assert.Equal(names(FwBase), names(commented));
        }

        private static IEnumerable<string> Flatten(IEnumerable<object> items) =>
            items.SelectMany(i => i is FwPath path ? Flatten(path.Items) : new[] { ((FwParameter)i).Name });

        [Fact]
        public void TemplatesAreExpandedIntoASortedTree()
        {
            var tree = new FwBaseBuilder(XDocument.Parse(FwBase)).FullTree;

            var par = Assert.IsType<FwPath>(Assert.Single(tree.Items));
            Assert.Equal("par", par.Name);
            var pwr = par.Items.OfType<FwPath>().Single(p => p.Title == "pwr");
            var bat = pwr.Items.Cast<FwParameter>().ToList();
            // Titles are the rule items, in numeric order.
            Assert.Equal(new[] { "1", "2", "10" }, bat.Select(p => p.Title));
            Assert.Equal("/par/pwr/bat/10/v", bat[2].Name);
            // Battery descriptions get the number appended.
            Assert.Equal("Battery voltage 10", bat[2].Description);
            Assert.True(bat[0].AccessRead);
            Assert.False(bat[0].AccessWrite);

            var port = par.Items.OfType<FwPath>().Single(p => p.Title == "port");
            var ports = port.Items.Cast<FwPath>().ToList();
            Assert.Equal(new[] { "a", "b" }, ports.Select(p => p.Title));
            var rate = Assert.IsType<FwParameter>(Assert.Single(ports[1].Items));
            Assert.Equal("/par/port/b/rate", rate.Name);
            Assert.Equal("115200", rate.DefaultValue);
        }

        [Theory]
        [InlineData("ReplaceRule")]
        [InlineData("ReplaseRule")]
        public void PathRuleItemAppliesItsNestedRule(string attribute)
        {
            var xml =
                "<FwBase>" +
                "<Rules>" +
                "<ReplacePath Name=\"ports\" SearchString=\"[p]\">" +
                "<Path Name=\"a\" ReplaceString=\"a\" " + attribute + "=\"chans\" />" +
                "</ReplacePath>" +
                "<ReplacePath Name=\"chans\" SearchString=\"[c]\">" +
                "<Path Name=\"x\" ReplaceString=\"x\" /><Path Name=\"y\" ReplaceString=\"y\" />" +
                "</ReplacePath>" +
                "</Rules>" +
                "<Description>" +
                "<Path Name=\"link\">" +
                "<Path Name=\"[p]\" ReplaceRule=\"ports\">" +
                "<Parameter Name=\"/par/link/[p]/[c]/on\" PathName=\"on\" />" +
                "</Path>" +
                "</Path>" +
                "</Description>" +
                "</FwBase>";

            var tree = new FwBaseBuilder(XDocument.Parse(xml)).FullTree;

            var names = Flatten(tree).Select(p => p.Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "/par/link/a/x/on", "/par/link/a/y/on" }, names);
        }

        [Fact]
        public void AccessWithoutWriteIsRefused()
        {
            var xml = "<FwBase><Rules /><Description>" +
                      "<Parameter Name=\"/par/x\" PathName=\"x\"><Access Read=\"true\" /></Parameter>" +
                      "</Description></FwBase>";

            Assert.Throws<FormatException>(() => new FwBaseBuilder(XDocument.Parse(xml)).FullTree);
        }

        private static IEnumerable<FwParameter> Flatten(FwPath path)
        {
            foreach (var item in path.Items)
            {
                if (item is FwParameter parameter)
                    yield return parameter;
                else
                    foreach (var p in Flatten((FwPath)item))
                        yield return p;
            }
        }
    }
}
