using System.IO;
using Controllers;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    public class ModemDescriptionTests
    {
        private const string Uuid1 = "11111111-2222-3333-4444-555555555555";
        private const string Uuid2 = "66666666-7777-8888-9999-000000000000";

        private static string WriteList(string json)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, json);
            return path;
        }

        [Fact]
        public void GsmLookupMatchesAllFourFieldsIgnoringCase()
        {
            var path = WriteList("[{\"model\":\"TRIUMPH-LS\",\"gsmModel\":\"LE910\",\"vendor\":\"verizon\",\"operator\":\"unknown\",\"uuid\":\"" + Uuid1 + "\"}]");
            try
            {
                Assert.Equal(new UUID(Uuid1), ModemDescription.GetGsmUpdateUuid(path, "triumph-ls", "LE910", "verizon", "unknown"));
                // Same modem, other vendor: no firmware.
                Assert.Null(ModemDescription.GetGsmUpdateUuid(path, "TRIUMPH-LS", "LE910", "generic", "unknown"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RadioLookupByModelSkipsEntriesForOneRadio()
        {
            var path = WriteList("[{\"model\":\"TRIUMPH-2\",\"radioId\":7,\"uuid\":\"" + Uuid2 + "\"}," +
                                 "{\"model\":\"TRIUMPH-2\",\"uuid\":\"" + Uuid1 + "\"}]");
            try
            {
                Assert.Equal(new UUID(Uuid1), ModemDescription.GetRadioUpdateUuid(path, "TRIUMPH-2"));
                Assert.Null(ModemDescription.GetRadioUpdateUuid(path, "TRIUMPH-3"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ShippedListsSitInTheProgramFolderAndAreEmpty()
        {
            Assert.Null(ModemDescription.GetModemUuidForReceiver(7, "TRIUMPH-2"));
            Assert.Null(ModemDescription.GetGsmUpdateUuid(ModemDescription.GetInResourcePath("Resources\\gsm_updates.json"),
                "TRIUMPH-LS", "LE910", "verizon", "unknown"));
        }
    }
}
