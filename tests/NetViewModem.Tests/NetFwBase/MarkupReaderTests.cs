using System;
using System.Linq;
using System.Xml.Linq;
using NetFwBase;
using Xunit;

namespace NetViewModem.Tests.NetFwBaseTests
{
    public class MarkupReaderTests
    {
        private const string Tab =
            "<Tab>" +
            "<!-- base settings -->" +
            "<Category Name=\"Base\" Path=\"/par/base\" Reset=\"true\" ResetExclude=\"delta\">" +
            "<Group Name=\"Power\" Path=\"/par/pwr\" Reset=\"true\" ResetExclude=\"alpha TRIUMPH-3\" GetRecursively=\"true\">" +
            "<GroupItem Path=\"/par/pwr/mode\" Label=\"Mode\" ToolTip=\"Power mode\" Row=\"1\" Column=\"2\" />" +
            "<DependentItem Path=\"/par/pwr/ext\" MainItem=\"/par/pwr/mode\" ToolTip=\"External power\" IsList=\"true\">" +
            "<ValueMap Main=\"on\" Value=\"y\" Confirmation=\"true\" />" +
            "<ValueMap Main=\"off\" Value=\"n\" />" +
            "</DependentItem>" +
            "<ConditionItem Path=\"/par/pwr/bat\" MainItem=\"/par/pwr/mode\" Condition=\"notequal\" Level=\"root\" />" +
            "<Unknown Path=\"/par/none\" />" +
            "</Group>" +
            "</Category>" +
            "</Tab>";

        [Fact]
        public void TabIsReadIntoCategoriesGroupsAndItems()
        {
            var categories = new XmlMarkupReader(XElement.Parse(Tab)).GetCategories();

            var category = Assert.IsType<Category>(Assert.Single(categories));
            Assert.Equal("Base", category.Name);
            Assert.Equal("DefaultPanel", category.Panel);
            var group = Assert.IsType<Group>(Assert.Single(category.Items));
            Assert.Equal("DefaultGroup", group.Panel);
            Assert.Equal("DefaultHandler", group.Handler);
            Assert.True(group.GetRecursively);
            Assert.Equal(3, group.Items.Count);

            var item = Assert.IsType<GroupItem>(group.Items[0]);
            Assert.Equal("Mode", item.Label);
            Assert.Equal("1", item.Row);
            Assert.Equal("2", item.Column);

            var dependent = Assert.IsType<DependentItem>(group.Items[1]);
            Assert.Equal("/par/pwr/mode", dependent.MainItem);
            Assert.True(dependent.IsList);
            Assert.Equal(2, dependent.ValueMap.Count);
            Assert.True(dependent.ValueMap[0].Confirmation);
            Assert.False(dependent.ValueMap[1].Confirmation);
            // The specialised item keeps the tooltip of the item it is built from.
            Assert.Equal("External power", dependent.ToolTip);

            var condition = Assert.IsType<ConditionItem>(group.Items[2]);
            Assert.Equal(Condition.NotEqual, condition.Condition);
            Assert.Equal(ConditionLevel.Root, condition.Level);
            Assert.Equal("\"\"", condition.MainValue);
        }

        [Theory]
        [InlineData("alpha", false)]
        [InlineData("ALPHA", false)]
        [InlineData("triumph-3", false)]
        [InlineData("sigma", true)]
        public void GroupResetIsExcludedForListedModels(string model, bool required)
        {
            var category = (Category)new XmlMarkupReader(XElement.Parse(Tab)).GetCategories()[0];
            var group = (Group)category.Items[0];

            Assert.Equal(required, group.ResetRequired(model, "unknown"));
            // The category lists its own exclusions.
            Assert.False(category.ResetRequired("Delta", "unknown"));
        }

        [Fact]
        public void ConditionWithUnknownLevelIsRefused()
        {
            var xml = "<Tab><Category Name=\"c\"><ConditionItem Path=\"/p\" Condition=\"Equal\" Level=\"Top\" /></Category></Tab>";

            Assert.Throws<ArgumentException>(() => new XmlMarkupReader(XElement.Parse(xml)).GetCategories());
        }
    }
}
