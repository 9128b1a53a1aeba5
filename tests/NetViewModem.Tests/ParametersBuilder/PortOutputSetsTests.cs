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

        [Fact]
        public void DgpsSetsSendTheMessagesTheirNamesList()
        {
            Assert.Equal("{/msg/rtcm/9:1,/msg/rtcm/34:1,/msg/rtcm/3:10}", new OutMsgSet(SetType.dgps_rtcm_9_34_3).BuildCustomRequest("1"));
            Assert.Equal("{/msg/rtcm/41:1,/msg/rtcm/3:10}", new OutMsgSet(SetType.dgps_rtcm_41_3).BuildCustomRequest("1"));
        }
    }
}
