using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Threading;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class SqLiteTests
    {
        public class Receiver
        {
            [Db]
            public UUID Uuid { get; set; }

            [Db]
            public string Name { get; set; }

            [Db]
            public int Port { get; set; }

            [Db]
            public string[] Bands { get; set; }

            [Db]
            [XmlField]
            public List<string> Commands { get; set; }

            public string NotStored { get; set; }
        }

        public class Unreadable
        {
            [Db]
            public string Name => throw new System.InvalidOperationException("not loaded");
        }

        private static readonly Collection<Field> ReceiverFields = new Collection<Field>
        {
            new Field("Uuid", "TEXT", true, true, false),
            new Field("Name", "TEXT", false, false, false),
            new Field("Port", "INTEGER", false, false, false),
            new Field("Bands", "TEXT", false, false, false),
            new Field("Commands", "TEXT", false, false, false),
        };

        private static void Insert(SQLiteConnection connection, object obj, string table = "Receivers")
        {
            var fields = HubDbUtilities.GetDbFieldsFromProperties(obj);
            var query = string.Format(CultureInfo.InvariantCulture, "INSERT INTO [{2}] ({0}) VALUES ({1})",
                string.Join(",", System.Array.ConvertAll(fields, f => f.Name)),
                string.Join(",", System.Array.ConvertAll(fields, f => "@" + f.Name)), table);
            HubDbUtilities.ExecuteParamQuery(connection, query, System.Array.ConvertAll(fields, f => new FieldValue("@" + f.Name, f.Value)));
        }

        [Fact]
        public void ObjectsAreStoredAndReadBack()
        {
            using (var temp = new TempFolder())
            {
                var dbPath = temp.File("test.db3");
                HubDbUtilities.CreateDb(dbPath);

                using (var connection = new SQLiteConnection(string.Format(CultureInfo.InvariantCulture, Constants.SqLiteConnectString, dbPath)))
                {
                    Assert.False(HubDbUtilities.IsTableExists(connection, "Receivers"));
                    HubDbUtilities.AddTable(connection, "Receivers", ReceiverFields);
                    Assert.True(HubDbUtilities.IsTableExists(connection, "Receivers"));

                    var first = new Receiver { Uuid = UUID.Random(), Name = "Base", Port = 8002, Bands = new[] { "L1", "L2" }, Commands = new List<string> { "em,,def" }, NotStored = "x" };
                    var second = new Receiver { Uuid = UUID.Random(), Name = "Rover", Port = 8003, Bands = new string[0], Commands = new List<string>() };
                    Insert(connection, first);
                    Insert(connection, second);

                    Assert.Equal(2L, HubDbUtilities.ExecuteCountQuery(connection, "Receivers", ""));
                    Assert.Equal(1L, HubDbUtilities.ExecuteCountQuery(connection, "Receivers", "WHERE Port > 8002"));

                    var table = HubDbUtilities.SelectRecordsFromTable(connection, "SELECT * FROM [Receivers] ORDER BY Port", "Receivers");
                    var read = (List<Receiver>)HubDbUtilities.GetObjectsFromTable(typeof(Receiver), table);

                    Assert.Equal(2, read.Count);
                    Assert.Equal(first.Uuid, read[0].Uuid);
                    Assert.Equal("Base", read[0].Name);
                    Assert.Equal(8002, read[0].Port);
                    Assert.Equal(new[] { "L1", "L2" }, read[0].Bands);
                    Assert.Equal(new[] { "em,,def" }, read[0].Commands);
                    Assert.Null(read[0].NotStored);
                    Assert.Equal(second.Uuid, read[1].Uuid);
                    Assert.Empty(read[1].Bands);

                    HubDbUtilities.DeleteRecord(connection, "Receivers", "Name = 'Base'");
                    Assert.Equal(1L, HubDbUtilities.ExecuteCountQuery(connection, "Receivers", ""));
                    HubDbUtilities.DeleteTable(connection, "Receivers");
                    Assert.False(HubDbUtilities.IsTableExists(connection, "Receivers"));
                }
            }
        }

        /// <summary>
        /// Numbers go into the database and come back in the invariant culture, whatever the
        /// user's decimal mark: an antenna's REAL columns and a number array alike.
        /// </summary>
        [Fact]
        public void NumbersReadBackAlikeUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var temp = new TempFolder())
                {
                    var dbPath = temp.File("antennas.db3");
                    HubDbUtilities.CreateDb(dbPath);
                    using (var connection = new SQLiteConnection(string.Format(CultureInfo.InvariantCulture, Constants.SqLiteConnectString, dbPath)))
                    {
                        HubDbUtilities.AddTable(connection, "tab_Antennas", new Collection<Field>
                        {
                            new Field("Id", "TEXT", true, true, false),
                            new Field("Radius", "REAL", false, false, false),
                            new Field("MeasurePointHeight", "REAL", false, false, false),
                        });
                        Insert(connection, new Antenna { Id = "A1", Radius = 0.5, MeasurePointHeight = 1.25 }, "tab_Antennas");
                    }

                    var antenna = Assert.Single(HubDbUtilities.GetAntennas(dbPath));
                    Assert.Equal(0.5, antenna.Radius);
                    Assert.Equal(1.25, antenna.MeasurePointHeight);
                }

                var values = HubDbUtilities.ArrayToString(new[] { 1.5, -0.25 });
                Assert.Equal(new[] { 1.5, -0.25 }, HubDbUtilities.StringToArray(values, typeof(double), "|\r\n".ToCharArray()));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BadSqlIsReportedAsDravirixNetException()
        {
            using (var temp = new TempFolder())
            {
                var dbPath = temp.File("bad.db3");
                HubDbUtilities.CreateDb(dbPath);
                using (var connection = new SQLiteConnection(string.Format(CultureInfo.InvariantCulture, Constants.SqLiteConnectString, dbPath)))
                {
                    Assert.Throws<DravirixNetException>(() => HubDbUtilities.ExecuteNonQuery(connection, "CREATE TABLE"));
                    Assert.Throws<DravirixNetException>(() => HubDbUtilities.SelectRecordsFromTable(connection, "SELECT * FROM [Missing]", "Missing"));
                }
            }
        }

        [Fact]
        public void CreateParameterKeepsTheGivenTypeAndLength()
        {
            var parameter = HubDbUtilities.CreateParameter("Port", DbType.Int32, 4);

            Assert.Equal("@Port", parameter.ParameterName);
            Assert.Equal(DbType.Int32, parameter.DbType);
            Assert.Equal(4, parameter.Size);
            Assert.Equal("Port", parameter.SourceColumn);
        }

        [Fact]
        public void AFieldThatCannotBeReadIsReportedNotLeftOut()
        {
            Assert.Throws<DravirixNetException>(() => HubDbUtilities.GetDbFieldsFromProperties(new Unreadable()));
        }

        [Fact]
        public void AValueThatDoesNotFitTheTypeIsRefused()
        {
            Assert.Throws<DravirixNetException>(() => HubDbUtilities.StringToObject("12a", typeof(int)));
            Assert.Throws<DravirixNetException>(() => HubDbUtilities.StringToObject("not-a-uuid", typeof(UUID)));
        }
    }
}
