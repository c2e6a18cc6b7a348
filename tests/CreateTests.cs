/*
 * Creates a multi-state display instrument and checks its starting state through the automation
 * interface. It expects LED-and-text mode, no states, no active state, a non-empty default text,
 * and a text-right layout that gives 70 % to the text. It then paints the instrument with a
 * connected value to confirm that the default state is drawn.
 */
using System.Drawing;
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
            Assert.Equal(70, automation.GlobalSettings.TextAndLedAlignment.PercentageTextToLedRatio);

            // Connected and with a value outside every state: the default LED (left 30 %) beside the default text, caption above.
            instrument.MainVariableManager.Connect("Signal");
            instrument.MainVariableManager.RawValue = 1;
            var bitmap = TestPanel.Paint(instrument);
            // (22, 42) lies in the LED body and (47, 42) just past its right edge, which stays
            // white. With no states, any value falls to the default colour.
            Assert.Equal(instrument.OpElt.DefaultColor.ToArgb(), bitmap.GetPixel(22, 42).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(47, 42).ToArgb());
            Assert.True(DisplayTests.Ink(bitmap, new Rectangle(46, 16, 100, 33)), "default text right of the LED");
            Assert.True(DisplayTests.Ink(bitmap, new Rectangle(0, 0, 150, 14)), "caption above");
        }
    }
}
