using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class CreateTests
    {
        [Fact]
        public void NewInstrumentShowsDefaultStateInLedAndTextMode()
        {
            var instrument = TestPanel.NewInstrument();
            var automation = (IViMultiStateDisplayInstrument)instrument;

            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText, automation.DisplayMode);
            Assert.Equal(0, automation.States.Count);
            Assert.Null(automation.ActiveState);
            Assert.False(string.IsNullOrEmpty(automation.DefaultState.Message.Text));
            Assert.Equal(MultiStateLayoutConstants.msstMultiStateLayoutTextRight, automation.GlobalSettings.TextAndLedAlignment.Mode);
        }
    }
}
