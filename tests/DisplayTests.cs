using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class DisplayTests
    {
        // Default layout (150 x 50, caption above y 15, LED left 30 %): a point in the LED body and one in the text area.
        private static readonly Point LedLeft = new Point(22, 42), RightSide = new Point(125, 42);

        // Adds a state through the States list as the property grid does (add button, then the row's cells).
        internal static void AddState(MultiStateDisplayInstrument instrument, double min, double max, bool includeMax, Color color, string text)
        {
            var list = (IPropertyGridBaseList)instrument.OpElt.States;
            ((IProvideAdd)list).Add();
            var row = (IPropertyGridIntervalLedAndText)list.Item(list.Count - 1);
            row.RangeMax.SourceValue = max;
            row.RangeMin.SourceValue = min;
            row.IncludeMax.IncludeValue = includeMax;
            row.LedColor = color;
            row.Text = text;
        }

        private static MultiStateDisplayInstrument ThreeStates()
        {
            var instrument = TestPanel.NewInstrument();
            instrument.MainVariableManager.Connect("Signal");
            AddState(instrument, 0, 4, true, Color.Lime, "Low");
            AddState(instrument, 5, 10, false, Color.Yellow, "Mid");
            AddState(instrument, 10, 20, true, Color.Red, "High");
            return instrument;
        }

        private static Color Pixel(MultiStateDisplayInstrument instrument, Point point)
        {
            return TestPanel.Paint(instrument).GetPixel(point.X, point.Y);
        }

        private static string ActiveText(MultiStateDisplayInstrument instrument)
        {
            var active = ((IViMultiStateDisplayInstrument)instrument).ActiveState;
            return active == null ? null : active.Message.Text;
        }

        [Fact]
        public void ValueDrawsItsStateAndRaisesActiveStateChangedWithOldState()
        {
            var instrument = ThreeStates();
            instrument.MainVariableManager.RawValue = 25;
            var oldStates = new List<string>();
            instrument.ActiveStateChanged += (sender, old) => oldStates.Add(old == null ? null : old.Message.Text);

            var seen = new List<Color>();
            foreach (double value in new[] { 0, 5, 10, 25, double.NaN })
            {
                instrument.MainVariableManager.RawValue = value;
                seen.Add(Pixel(instrument, LedLeft));
            }

            Assert.Equal(new[] { Color.Lime.ToArgb(), Color.Yellow.ToArgb(), Color.Red.ToArgb(), Color.Black.ToArgb() }, seen.Take(4).Select(c => c.ToArgb()));
            Color noValue = seen[4];
            Assert.True(noValue.R == noValue.G && noValue.G == noValue.B && noValue.R > 64, "no value draws the LED greyed: " + noValue);
            Assert.Equal(new[] { null, "Low", "Mid", "High" }, oldStates);
        }

        [Theory]
        [InlineData(4, "Low")]
        [InlineData(4.5, null)]
        [InlineData(5, "Mid")]
        [InlineData(9.99, "Mid")]
        [InlineData(10, "High")]
        [InlineData(20, "High")]
        [InlineData(-0.01, null)]
        public void RangesHonourTheirIncludeFlags(double value, string expected)
        {
            var instrument = ThreeStates();
            instrument.MainVariableManager.RawValue = value;
            Assert.Equal(expected, ActiveText(instrument));
        }

        [Fact]
        public void FirstMatchInListOrderWinsWhenStatesAreMovedOrRemoved()
        {
            var instrument = TestPanel.NewInstrument();
            instrument.MainVariableManager.Connect("Signal");
            AddState(instrument, 0, 10, true, Color.Lime, "Wide");
            AddState(instrument, 5, 6, true, Color.Red, "Narrow");
            instrument.MainVariableManager.RawValue = 5;
            Assert.Equal("Wide", ActiveText(instrument));

            ((IPropertyGridSortableList)instrument.OpElt.States).MoveDown(0);
            Assert.Equal("Narrow", ActiveText(instrument));
            Assert.Equal(Color.Red.ToArgb(), Pixel(instrument, LedLeft).ToArgb());

            ((IProvideRemove)instrument.OpElt.States).Remove(0);
            Assert.Equal("Wide", ActiveText(instrument));
            Assert.Equal(Color.Lime.ToArgb(), Pixel(instrument, LedLeft).ToArgb());
        }

        [Fact]
        public void VerbalTableVariableBuildsOneStatePerEntry()
        {
            var instrument = TestPanel.NewInstrument();
            instrument.MainVariableManager.ConnectValueTable("Switch", new Dictionary<double, string> { { 0, "Off" }, { 1, "On" }, { 2, "Error" } });
            var states = ((IViMultiStateDisplayInstrument)instrument).States;

            Assert.Equal(new[] { "Off", "On", "Error" }, Enumerable.Range(0, states.Count).Select(i => states.Item(i).Message.Text));
            Assert.Equal(new[] { 0.0, 1, 2 }, Enumerable.Range(0, states.Count).Select(i => states.Item(i).RangeMinSource));
            Assert.Equal(new[] { 0.0, 1, 2 }, Enumerable.Range(0, states.Count).Select(i => states.Item(i).RangeMaxSource));
            Assert.Equal(3, Enumerable.Range(0, states.Count).Select(i => states.Item(i).Led.Color).Distinct().Count());

            instrument.MainVariableManager.RawValue = 1;
            Assert.Equal("On", ActiveText(instrument));
            Assert.Equal(states.Item(1).Led.Color, ColorTranslator.ToOle(Pixel(instrument, LedLeft)));
        }

        [Theory]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeLed, "LedSettings,DefaultColor", "LedColor", true, true)]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeText, "TextSettings,DefaultText", "Text", false, false)]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText, "GlobalSettings,DefaultColor,DefaultText", "LedColor,Text", true, false)]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeCustom, "GlobalSettings,DefaultState", "IntervalProperties", true, false)]
        public void DisplayModeFiltersGridAndDrawing(MultiStateDisplayModeConstants mode, string settings, string columns, bool ledLeft, bool ledRight)
        {
            var instrument = ThreeStates();
            instrument.MainVariableManager.RawValue = 0;
            ((IViMultiStateDisplayInstrument)instrument).DisplayMode = mode;
            var opElt = instrument.OpElt;

            var names = TypeDescriptor.GetConverter(opElt).GetProperties(null, opElt, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name);
            var filtered = new[] { "GlobalSettings", "LedSettings", "TextSettings", "DefaultState", "DefaultColor", "DefaultText" };
            Assert.Equal(settings, string.Join(",", names.Where(filtered.Contains)));
            var rowNames = TypeDescriptor.GetProperties(opElt.States.ListItemType).Cast<PropertyDescriptor>().Select(p => p.Name);
            Assert.Equal("IncludeMax,IncludeMin,RangeMax,RangeMin," + columns, string.Join(",", rowNames.OrderBy(n => n.StartsWith("Include") || n.StartsWith("Range") ? 0 : 1).ThenBy(n => n)));
            Assert.Equal(ledLeft, Pixel(instrument, LedLeft).ToArgb() == Color.Lime.ToArgb());
            Assert.Equal(ledRight, Pixel(instrument, RightSide).ToArgb() == Color.Lime.ToArgb());
        }

        [Fact]
        public void CustomModeStateCanSwitchOffLedAndText()
        {
            var instrument = ThreeStates();
            instrument.MainVariableManager.RawValue = 0;
            instrument.OpElt.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            var state = ((IPropertyGridIntervalCustom)((IPropertyGridBaseList)instrument.OpElt.States).Item(0)).IntervalProperties;
            var textArea = new Rectangle(46, 16, 100, 33);
            Assert.True(Ink(TestPanel.Paint(instrument), textArea));

            state.Led.Enabled = false;
            state.Message.Enabled = false;

            var bitmap = TestPanel.Paint(instrument);
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(LedLeft.X, LedLeft.Y).ToArgb());
            Assert.False(Ink(bitmap, textArea));
        }

        private static bool Ink(Bitmap bitmap, Rectangle area)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            return false;
        }
    }
}
