using System.Collections.Generic;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class UuidTests
    {
        [Fact]
        public void EqualValuesFindTheSameDictionaryEntry()
        {
            var uuid = UUID.Random();
            var names = new Dictionary<UUID, string> { { uuid, "Base" }, { new UUID(), "Rover" } };

            var sameValue = new UUID(uuid.ToString());

            Assert.Equal("Base", names[sameValue]);
            Assert.True(sameValue == uuid);
            Assert.False(sameValue != uuid);
            Assert.Equal(2, names.Count);
        }

        [Fact]
        public void NewUuidsDifferAndTheDefaultIsNone()
        {
            Assert.NotEqual(new UUID(), new UUID());

            UUID none = default;
            Assert.True(none == default);
            Assert.False(UUID.Random() == default);
        }

        [Fact]
        public void TextThatIsNotAUuidIsRefused()
        {
            Assert.Throws<System.FormatException>(() => new UUID("1234"));
        }
    }
}
