using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Controllers.Receiver;
using Gnss.Greis;
using NetFwBase;
using NetViewModem.Tests.GnssTests;
using ReceiverControls.ManualConsole;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.ResourcesTests
{
    /// <summary>
    /// The data files shipped under Resources (ReceiverControls/Resources), read from the
    /// program's output folder by the readers the screens use.
    /// </summary>
    public class ShippedResourcesTests
    {
        private static string Shipped(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", name);

        private static readonly FwPath Tree = new FwBaseBuilder(XDocument.Load(Shipped("FwBase.xml"))).FullTree;

        private static IEnumerable<FwParameter> Parameters(FwPath path) =>
            path.Items.OfType<FwParameter>().Concat(path.Items.OfType<FwPath>().SelectMany(Parameters));

        /// <summary>
        /// The stand-in's parameter lines as (path, read-only).
        /// </summary>
        private static IEnumerable<(string Path, bool ReadOnly)> StandInParams() =>
            File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "params.txt"))
                .Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.StartsWith("ro ") ? (l.Substring(3).Split(' ')[0], true) : (l.Split(' ')[0], false));

        /// <summary>
        /// Parameters a markup path stands for, looked up as MarkupBuilder.FindNodeByPath does: a
        /// trailing "/" names a folder, otherwise the last token is a parameter title.
        /// </summary>
        private static IEnumerable<FwParameter> Resolve(string path, bool recursively)
        {
            object node = Tree;
            foreach (var token in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                node = ((FwPath)node).Items.FirstOrDefault(i => (i as FwPath)?.Name == token || (i as FwParameter)?.Title == token);
            if (node is FwParameter parameter)
                return new[] { parameter };
            var folder = Assert.IsType<FwPath>(node);
            return recursively ? Parameters(folder) : folder.Items.OfType<FwParameter>();
        }

        /// <summary>
        /// Every receiver parameter the stand-in holds (but the reference position, which the
        /// program keeps under ref/pos/gps) is described, writable exactly when the stand-in
        /// lets it be set.
        /// </summary>
        [Fact]
        public void FwBaseDescribesTheStandInParameters()
        {
            var described = Parameters(Tree).ToDictionary(p => p.Name);

            var held = StandInParams().Where(p => (p.Path.StartsWith("/par/") || p.Path.StartsWith("/cur/")) && p.Path != "/par/ref/pos//geo").ToList();
            Assert.NotEmpty(held);
            foreach (var (path, readOnly) in held)
            {
                Assert.True(described.ContainsKey(path), path);
                Assert.True(described[path].AccessRead, path);
                Assert.Equal(!readOnly, described[path].AccessWrite);
            }
        }

        /// <summary>
        /// The parameters a layout's tab shows, as MarkupBuilder builds its controls.
        /// </summary>
        private static IEnumerable<string> Shown(string file, string tab)
        {
            // MarkupBuilder reads the categories of the document's first node.
            var root = (XContainer)XDocument.Load(Shipped(file)).Nodes().First();
            var category = new XmlMarkupReader(root).GetCategories().OfType<Category>().Single(c => c.Name == tab);

            var names = new List<string>();
            foreach (var group in category.Items.OfType<Group>())
            {
                if (!string.IsNullOrEmpty(group.Path))
                    names.AddRange(Resolve(group.Path, group.GetRecursively).Select(p => p.Name));
                // As in MarkupBuilder, an item with a handler of its own (PortOut) builds no parameter control.
                foreach (var item in group.Items.OfType<NetFwBase.GroupItem>().Where(i => string.IsNullOrEmpty(i.Handler) || i.Handler.EndsWith("Handler")))
                    names.Add(Assert.Single(Resolve(item.Path, false)).Name);
            }
            return names.OrderBy(n => n, StringComparer.Ordinal);
        }

        /// <summary>
        /// Each screen layout's tab has groups and items that all resolve in FwBase.xml, so
        /// MarkupBuilder finds a control for each of them.
        /// </summary>
        [Theory]
        [InlineData("ParamsMarkup.xml", "Receiver", "/par/imu/mode,/par/imu/msint,/par/log/a/append,/par/log/a/epochs,/par/log/a/name,/par/log/b/append,/par/log/b/epochs,/par/log/b/name,/par/raw/msint,/par/rcv/id,/par/rcv/model,/par/rcv/sn,/par/rcv/vendor,/par/rcv/ver/board,/par/rcv/ver/main")]
        [InlineData("ModemsMarkup.xml", "Modem", "/par/modem/c/id,/par/modem/c/mode,/par/modem/c/model,/par/modem/c/port,/par/modem/c/state")]
        public void MarkupTabsAreOfDescribedParameters(string file, string tab, string shown)
        {
            Assert.Equal(shown.Split(','), Shown(file, tab));
        }

        /// <summary>
        /// The Wi-Fi ad hoc preset (Parameters.SetWiFiAdHoc) fills the WLAN tab, and its save
        /// (ControlBase.GetSaveCommand through GetParams) sets the receiver.
        /// </summary>
        [Fact]
        public async Task WiFiAdHocPresetIsSetThroughTheWlanTab()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var model = new GnssViewModel(rig.Receiver);
                var preset = new Dictionary<string, string>
                {
                    ["/par/net/wlan/ap/ssid"] = "\"WIFI " + model.Model + " " + model.Serial + "\"",
                    ["/par/net/wlan/ap/id"] = "\"00:00:00:00:00:00\"",
                    ["/par/net/dhcp/server/mode"] = "on",
                    ["/par/net/dhcp/client/mode"] = "off",
                    ["/par/net/wlan/ap/mode"] = "wpa",
                    ["/par/net/wlan/ip/addr"] = "192.168.0.1",
                    ["/par/net/wlan/ip/gw"] = "192.168.0.1",
                    ["/par/net/wlan/ip/mask"] = "255.255.255.192",
                    ["/par/net/wlan/mode"] = "adhoc",
                    ["/par/net/passwd"] = "\"1234\"",
                    ["/par/dev/tcp/a/imode"] = "cmd",
                    ["/par/dev/tcp/b/imode"] = "cmd"
                };
                Assert.Equal(preset.Keys.OrderBy(n => n, StringComparer.Ordinal), Shown("ParamsMarkup.xml", "WLAN"));

                await model.GetParams(preset.Select(p => (IGreisCommand)new GreisCommand(GreisCommandType.set, p.Key, p.Key, p.Value, "")).ToArray());

                foreach (var p in preset)
                    Assert.Equal(p.Value.Trim('"'), rig.Param(p.Key));
            }
        }

        /// <summary>
        /// The antenna list opens through HubDbUtilities (table tab_Antennas with the columns the
        /// query selects) and names no antenna.
        /// </summary>
        [Fact]
        public void AntennaDbOpensAndIsEmpty()
        {
            // SQLite would make an empty file in place of a missing one.
            Assert.True(File.Exists(Shipped("antennas.db3")));
            Assert.Empty(HubDbUtilities.GetAntennasType(Shipped("antennas.db3")));
        }

        private sealed class Lines : IReplyOutput
        {
            public readonly List<string> Printed = new List<string>();

            public void Output(string[] replies) => Printed.AddRange(replies);
        }

        /// <summary>
        /// A configuration script as Parameters saves it (the header with BOARD filled in, then a
        /// tab block) runs through TclExcecuter and sets the receiver.
        /// </summary>
        [Fact]
        public async Task SavedConfigurationScriptRunsWithTheShippedHeader()
        {
            var rig = await ReceiverRig.OpenAsync();
            var script = Path.GetTempFileName();
            try
            {
                var model = new GnssViewModel(rig.Receiver);

                // Parameters.FinishConfigurationScript and SaveConfigurationToScript.
                var command = new GreisCommand(GreisCommandType.Sso, "/par/raw/msint", "/par/raw/msint", "200", "").GetCommand.TrimStart();
                File.WriteAllText(script, File.ReadAllText(Shipped("ReceiverConfig.tcl")).Replace(" BOARD ", " \"TRG2\" ")
                    + "\r\nputs \"Setup Receiver...\"\r\nset commands \"\r\n" + command + "\"\r\nputs [sendBlock $commands]\r\n"
                    + "\r\nputs \"Script finished\"\r\n");
                var output = new Lines();

                // Off the caller's thread, as Parameters.LoadConfig runs it.
                Assert.Equal(0, await Task.Run(() => new TclExcecuter(model, output).ExecuteScript(script)));

                Assert.Equal("Setup Receiver...", output.Printed.First());
                Assert.Contains("{none} {} {/par/raw/msint}", output.Printed);
                Assert.Equal("Script finished", output.Printed.Last());
                Assert.Equal("200", rig.Param("/par/raw/msint"));
            }
            finally
            {
                File.Delete(script);
                rig.Dispose();
            }
        }
    }
}
