using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NetFwBase;
using ReceiverControls.ManualConsole;
using Xunit;

namespace NetViewModem.Tests.ReceiverControlsTests
{
    public class AutoCompletionTests
    {
        // Rules first, then the description, as in Resources\FwBase.xml.
        private const string FwBase =
            "<FwBase>" +
            "<Rules>" +
            "<ReplaceParameter Name=\"bat\" SearchString=\"[n]\">" +
            "<Parameter Name=\"2\" /><Parameter Name=\"10\" /><Parameter Name=\"1\" />" +
            "</ReplaceParameter>" +
            "</Rules>" +
            "<Description>" +
            "<Path Name=\"par\">" +
            "<Path Name=\"pwr\">" +
            "<Parameter Name=\"/par/pwr/bat/[n]/v\" PathName=\"v\" ReplaceRule=\"bat\"><Type>float</Type></Parameter>" +
            "</Path>" +
            "<Path Name=\"pos\">" +
            "<Parameter Name=\"/par/pos/elm\" PathName=\"elm\"><Type>integer</Type><Values>0..90</Values></Parameter>" +
            "<Parameter Name=\"/par/pos/mode\" PathName=\"mode\"><Type>enumerated</Type><Values>sp, pd,rtk</Values></Parameter>" +
            "</Path>" +
            "</Path>" +
            "</Description>" +
            "</FwBase>";

        private static readonly FwPath Tree = new FwBaseBuilder(XDocument.Parse(FwBase)).FullTree;

        /// <summary>
        /// The grammar GreisParamInput.Parse builds: %% (while no prefix is typed), print and set
        /// over the firmware tree, then the other commands.
        /// </summary>
        private static DescendResult Complete(string text)
        {
            var roots = new List<object>
            {
                new PlaceItemContent("print", Tree.Items) { SepB = ",/", SendOnSelect = false },
                new PlaceItemContent("set", Tree.Items) { SepB = ",/", SendOnSelect = false, SetValues = true }
            };
            var identifier = new CmdStatementIdentifier();
            identifier.Parse(text);
            if (!identifier.IsExist)
                roots.Insert(0, new PlaceItemContent("%%", new List<object>()) { SendOnSelect = false });
            roots.AddRange(PlaceHolder.InitList);

            var start = new PlaceItem(new PlaceItemContent(string.Empty, roots), true, true)
            {
                Command = text,
                CPath = string.Empty,
                CursorPos = text.Length - 1
            };
            return new PlaceHolder(start).Descend();
        }

        [Fact]
        public void TypedPathIsCompletedFromTheFirmwareTree()
        {
            var res = Complete("print,/par/p");

            Assert.True(res.parsed);
            Assert.Equal(MatchRes.Partial, res.match);
            Assert.Equal(new[] { "print,/par/pos", "print,/par/pwr" }, res.helpTip.Select(t => t.ToString()));
            // Choosing a folder goes on with its contents instead of sending.
            Assert.All(res.helpTip, t => Assert.False(t.SendOnSelect));
        }

        [Fact]
        public void EmptyTextOffersThePrefixAndEveryCommand()
        {
            var tips = Complete(string.Empty).helpTip.Select(t => t.Replace).ToList();

            Assert.Equal("%%", tips[0]);
            Assert.Contains("print", tips);
            Assert.Contains("set", tips);
            Assert.Contains("dm", tips);
        }

        [Fact]
        public void TemplatedParametersAreOfferedByTheirFullNames()
        {
            var res = Complete("print,/par/pwr/bat/1");

            Assert.Equal(new[] { "print,/par/pwr/bat/1/v", "print,/par/pwr/bat/10/v" }, res.helpTip.Select(t => t.Replace));
            // A parameter completes a print command, so choosing it sends.
            Assert.All(res.helpTip, t => Assert.True(t.IsParameter && t.SendOnSelect));
        }

        [Theory]
        [InlineData("set,/par/pos/mode", new[] { "set,/par/pos/mode,sp", "set,/par/pos/mode,pd", "set,/par/pos/mode,rtk" })]
        [InlineData("set,/par/pos/mode,r", new[] { "set,/par/pos/mode,rtk" })]
        public void SetOffersTheListedValues(string text, string[] expected)
        {
            var res = Complete(text);

            Assert.Equal(expected, res.helpTip.Select(t => t.Replace));
            Assert.All(res.helpTip, t => Assert.True(t.IsValue && t.SendOnSelect));
        }

        [Fact]
        public void ParameterOfSetWaitsForItsValue()
        {
            var tip = Assert.Single(Complete("set,/par/pos/e").helpTip);

            Assert.Equal("set,/par/pos/elm", tip.Replace);
            Assert.True(tip.IsParameter);
            Assert.False(tip.SendOnSelect);
        }

        [Theory]
        [InlineData("%a%pr", "%a%print")]
        [InlineData("%%se", "%%set")]
        [InlineData("PRINT,/PAR/PO", "print,/par/pos")]
        public void PrefixIsKeptAndCaseIgnored(string text, string expected)
        {
            Assert.Equal(expected, Assert.Single(Complete(text).helpTip).Replace);
        }

        [Theory]
        [InlineData("print,/parx")]
        [InlineData("printx")]
        [InlineData("set,/par/pos/mode,x")]
        public void UnknownWordGivesNoTips(string text)
        {
            var res = Complete(text);

            Assert.Equal(MatchRes.NonExistentPath, res.match);
            Assert.Empty(res.helpTip);
        }

        [Theory]
        [InlineData("set,/par/pos/elm,45")]
        [InlineData("print,/par/pos/elm:{1}")]
        [InlineData("dm,/cur/term")]
        public void FreeArgumentsAreNotParsed(string text)
        {
            var res = Complete(text);

            Assert.False(res.parsed);
            Assert.Empty(res.helpTip);
        }
    }
}
