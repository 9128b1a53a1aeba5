using Gnss.Messages;
using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.ParametersBuilderTests
{
    /// <summary>
    /// The port output picker lists the empty set by its OutMsgSet name and tests the chosen
    /// name against Gnss.Constants.OutputNone to show the port's plain tooltip.
    /// </summary>
    public class PortOutputSetsTests
    {
        [Fact]
        public void EmptySetIsListedUnderTheNameThePickerTestsFor()
        {
            var none = new OutMsgSet(SetType.None);

            Assert.Equal(Gnss.Constants.OutputNone, none.Name);
            Assert.Equal(0, none.SetMaxLength);
        }
    }
}
