using System.Linq;
using ParametersBuilder;
using Xunit;

namespace NetViewModem.Tests.ParametersBuilderTests
{
    /// <summary>
    /// Terrastar station and beam lists as the station and beam grids read them. The grids keep
    /// the rows of entries that are read again (List.Contains), so equality decides whether a row
    /// and its stream marks survive a refresh.
    /// </summary>
    public class TerrastarListsTests
    {
        private const string Stations = "{IOR, 0001, valid},{AOR,0002,invalid}";

        [Fact]
        public void StationListIsParsedInOrder()
        {
            var stations = TerStation.ParseStationList(Stations);

            Assert.Equal(new[] { "00", "01" }, stations.Select(s => s.Num));
            Assert.Equal(new[] { "IOR", "AOR" }, stations.Select(s => s.Type));
            Assert.Equal(new[] { "0001", "0002" }, stations.Select(s => s.Id));
            Assert.Equal(new[] { "valid", "invalid" }, stations.Select(s => s.Status));
        }

        [Fact]
        public void StationReadAgainKeepsItsRowUnlessItsStatusChanged()
        {
            var shown = TerStation.ParseStationList(Stations).ToList();
            shown[0].Stream1 = true;

            var again = TerStation.ParseStationList(Stations);
            var changed = TerStation.ParseStationList("{IOR,0001,invalid},{AOR,0002,invalid}");

            Assert.All(again, s => Assert.Contains(s, shown));
            Assert.DoesNotContain(changed[0], shown);
            Assert.Contains(changed[1], shown);
        }

        [Fact]
        public void BeamListIsParsedOneBeamPerLine()
        {
            var beams = TerBeam.ParseBeamList("{1545, 2400, AORE, A, 15.5E, 1,}\r\n{1539,1200,IOR,B,98E,2,30}");

            Assert.Equal(2, beams.Length);
            Assert.Equal(new[] { "00", "01" }, beams.Select(b => b.Num));
            Assert.Equal(new[] { "AORE", "IOR" }, beams.Select(b => b.Name));
            Assert.Equal(new[] { "1545", "1539" }, beams.Select(b => b.Freq));
            Assert.Equal(new[] { "2400", "1200" }, beams.Select(b => b.Rate));
            Assert.Equal(new[] { "A", "B" }, beams.Select(b => b.Reg));
            Assert.Equal(new[] { "15.5E", "98E" }, beams.Select(b => b.SVLong));
            Assert.Equal(new[] { "1", "2" }, beams.Select(b => b.Access));
            Assert.Equal(new[] { "", "30" }, beams.Select(b => b.Elev));
        }

        [Fact]
        public void BeamReadAgainKeepsItsRowWhateverTheCurrentMark()
        {
            const string list = "{1545,2400,AORE,A,15.5E,1,}\r\n{1539,1200,IOR,B,98E,2,30}";
            var shown = TerBeam.ParseBeamList(list).ToList();
            shown[1].Current = true;

            var again = TerBeam.ParseBeamList(list);
            var moved = TerBeam.ParseBeamList("{1539,1200,IOR,B,98E,2,35}");

            Assert.All(again, b => Assert.Contains(b, shown));
            Assert.DoesNotContain(moved[0], shown);
        }

        [Fact]
        public void EmptyReplyGivesNoEntries()
        {
            Assert.Empty(TerStation.ParseStationList(""));
            Assert.Empty(TerBeam.ParseBeamList(""));
        }
    }
}
