using System;
using System.Linq;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.NetInterfacesTests
{
    public class EnumLabelTests
    {
        [Fact]
        public void LabelComesFromTheResourceKey()
        {
            Assert.Equal(Resources.ReceiverBusyString, ReceiverState.Busy.GetLocalizedDescription());
            Assert.Equal(Resources.Other, Periods.Custom.GetLocalizedDescription());
            Assert.Equal(Resources.Saving, ReceiverAction.Saving.GetLocalizedDescription());
        }

        [Fact]
        public void EveryNameOfAValueGivesTheSameLabel()
        {
            Assert.Equal(Resources.ErrorString, OperationResult.Error.GetLocalizedDescription());
            Assert.Equal(Resources.ErrorString, OperationResult.Fail.GetLocalizedDescription());
            Assert.Equal(Resources.ErrorString, OperationResult.Failed.GetLocalizedDescription());
            Assert.Equal(Resources.CanceledString, OperationResult.Cancel.GetLocalizedDescription());
            Assert.Equal(Resources.CanceledString, OperationResult.Cancelled.GetLocalizedDescription());
            Assert.Equal(string.Empty, OperationResult.Ok.GetLocalizedDescription());
            Assert.Equal(Resources.LoadConfigurationString, RcParameterAction.LoadingConf.GetLocalizedDescription());
            Assert.Equal("None", SetType.None.GetLocalizedDescription());
        }

        [Fact]
        public void PeriodPickerListsEachPeriodOnce()
        {
            var values = Enum.GetValues(typeof(Periods)).Cast<Periods>().ToArray();

            Assert.Equal(values.Length, values.Distinct().Count());
            Assert.Contains(Periods.Custom, values);
        }
    }
}
