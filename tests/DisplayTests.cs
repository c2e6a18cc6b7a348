/*
 * Drives a multi-state display instrument the way a user and the property grid do, and checks what
 * it draws and reports. States are added through the grid's list interfaces and values are pushed
 * through MainVariableManager.RawValue. Each check paints the instrument with TestPanel.Paint,
 * then reads single pixels or looks for dark pixels with Ink, which CreateTests also uses. Later
 * tests open the Layout drop-down editor inside EditorHost, which plays the property grid's part.
 * Others compare the browsable properties the type converters expose for each display mode, and
 * check the quick-access object and the menu icon.
 */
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
            // The list is reached through the grid interfaces, so the row that IProvideAdd.Add
            // appends is read back as the last item, at list.Count - 1.
            var list = (IPropertyGridBaseList)instrument.OpElt.States;
            ((IProvideAdd)list).Add();
            var row = (IPropertyGridIntervalLedAndText)list.Item(list.Count - 1);
            // Only the upper bound gets an include flag here. The lower bound keeps whatever the
            // new row starts with, which the range tests expect to include its value.
            row.RangeMax.SourceValue = max;
            row.RangeMin.SourceValue = min;
            row.IncludeMax.IncludeValue = includeMax;
            row.LedColor = color;
            row.Text = text;
        }

        /// <summary>
        /// Low [0, 4], Mid [5, 10) and High [10, 20]. Values between 4 and 5, and values outside
        /// 0..20, match no state.
        /// </summary>
        private static MultiStateDisplayInstrument ThreeStates()
        {
            var instrument = TestPanel.NewInstrument();
            instrument.MainVariableManager.Connect("Signal");
            AddState(instrument, 0, 4, true, Color.Lime, "Low");
            AddState(instrument, 5, 10, false, Color.Yellow, "Mid");
            AddState(instrument, 10, 20, true, Color.Red, "High");
            return instrument;
        }

        /// <summary>
        /// Paints anew on every call, so a pixel read after a value change reflects that value.
        /// </summary>
        private static Color Pixel(MultiStateDisplayInstrument instrument, Point point) => TestPanel.Paint(instrument).GetPixel(point.X, point.Y);

        /// <summary>
        /// Null when no state matches, which the range theory expects for gaps.
        /// </summary>
        private static string ActiveText(MultiStateDisplayInstrument instrument) => ((IViMultiStateDisplayInstrument)instrument).ActiveState?.Message.Text;

        [Fact]
        public void ValueDrawsItsStateAndRaisesActiveStateChangedWithOldState()
        {
            var instrument = ThreeStates();
            // 25 is set before the handler is attached. The first change inside the loop then
            // starts from no active state and reports null as the old state.
            instrument.MainVariableManager.RawValue = 25;
            var oldStates = new List<string>();
            // The handler receives the state being left, not the new one, and records only its
            // text.
            instrument.ActiveStateChanged += (sender, old) => oldStates.Add(old == null ? null : old.Message.Text);

            var seen = new List<Color>();
            // 0, 5 and 10 each hit a different state, 25 lies outside all three, and NaN gives no
            // value.
            foreach (double value in new[] { 0, 5, 10, 25, double.NaN })
            {
                instrument.MainVariableManager.RawValue = value;
                seen.Add(Pixel(instrument, LedLeft));
            }

            // Only the first four reads are compared exactly. 25 draws the default LED colour,
            // which is expected to be black here.
            Assert.Equal(new[] { Color.Lime.ToArgb(), Color.Yellow.ToArgb(), Color.Red.ToArgb(), Color.Black.ToArgb() }, seen.Take(4).Select(c => c.ToArgb()));
            Color noValue = seen[4];
            // NaN must give a grey with equal channels above 64, so neither black nor a state
            // colour passes.
            Assert.True(noValue.R == noValue.G && noValue.G == noValue.B && noValue.R > 64, "no value draws the LED greyed: " + noValue);
            // Four changes raise the event: 25 to 0, 0 to 5, 5 to 10 and 10 to 25. Going from 25
            // to NaN keeps the active state null and adds nothing.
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
            // Lower bounds include their value and upper bounds follow IncludeMax. So 4 stays in
            // Low, 10 leaves Mid for High, and 4.5 and -0.01 lie in no state.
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
            // 5 lies in both ranges, so the result shows which of two matching states wins.
            instrument.MainVariableManager.RawValue = 5;
            Assert.Equal("Wide", ActiveText(instrument));

            ((IPropertyGridSortableList)instrument.OpElt.States).MoveDown(0);
            // MoveDown(0) swapped the rows, putting Narrow first. The active state follows the new
            // order without the value being set again.
            Assert.Equal("Narrow", ActiveText(instrument));
            Assert.Equal(Color.Red.ToArgb(), Pixel(instrument, LedLeft).ToArgb());

            ((IProvideRemove)instrument.OpElt.States).Remove(0);
            // Remove(0) dropped Narrow, so 5 falls back to Wide and the LED repaints in its
            // colour.
            Assert.Equal("Wide", ActiveText(instrument));
            Assert.Equal(Color.Lime.ToArgb(), Pixel(instrument, LedLeft).ToArgb());
        }

        [Fact]
        public void VerbalTableVariableBuildsOneStatePerEntry()
        {
            var instrument = TestPanel.NewInstrument();
            // A value-table variable yields one state per entry, each a single-point range at its
            // key, with the entry's text.
            instrument.MainVariableManager.ConnectValueTable("Switch", new Dictionary<double, string> { { 0, "Off" }, { 1, "On" }, { 2, "Error" } });
            var states = ((IViMultiStateDisplayInstrument)instrument).States;

            var all = Enumerable.Range(0, states.Count).Select(states.Item).ToList();
            Assert.Equal("Off 0..0,On 1..1,Error 2..2", string.Join(",", all.Select(st => st.Message.Text + " " + st.RangeMinSource + ".." + st.RangeMaxSource)));
            // Only distinctness of the three generated LED colours is checked, not which colours
            // they are.
            Assert.Equal(3, all.Select(st => st.Led.Color).Distinct().Count());

            instrument.MainVariableManager.RawValue = 1;
            Assert.Equal("On", ActiveText(instrument));
            // Led.Color holds an OLE colour, so the painted pixel is converted with
            // ColorTranslator.ToOle before comparing.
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
            // Value 0 makes Low, drawn in Lime, the active state before the mode is switched.
            instrument.MainVariableManager.RawValue = 0;
            ((IViMultiStateDisplayInstrument)instrument).DisplayMode = mode;
            var opElt = instrument.OpElt;

            // Only the six mode-dependent names are kept, so other browsable properties cannot
            // change the expected string.
            var names = TypeDescriptor.GetConverter(opElt).GetProperties(null, opElt, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name);
            var filtered = new[] { "GlobalSettings", "LedSettings", "TextSettings", "DefaultState", "DefaultColor", "DefaultText" };
            Assert.Equal(settings, string.Join(",", names.Where(filtered.Contains)));
            // The States list's row type depends on the display mode, so its properties are the
            // grid columns. Range and include columns are left out of the comparison.
            var rowNames = TypeDescriptor.GetProperties(opElt.States.ListItemType).Cast<PropertyDescriptor>().Select(p => p.Name);
            Assert.Equal(columns, string.Join(",", rowNames.Where(n => !n.StartsWith("Include") && !n.StartsWith("Range"))));
            // LED mode spreads the LED into the text area, text mode draws none, and the two
            // combined modes keep it on the left.
            Assert.Equal(ledLeft, Pixel(instrument, LedLeft).ToArgb() == Color.Lime.ToArgb());
            Assert.Equal(ledRight, Pixel(instrument, RightSide).ToArgb() == Color.Lime.ToArgb());
        }

        [Fact]
        public void CustomModeStateCanSwitchOffLedAndText()
        {
            var instrument = ThreeStates();
            instrument.MainVariableManager.RawValue = 0;
            instrument.OpElt.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            // In custom mode each row exposes its state as IntervalProperties, whose LED and
            // message can be switched off separately.
            var state = ((IPropertyGridIntervalCustom)((IPropertyGridBaseList)instrument.OpElt.States).Item(0)).IntervalProperties;
            var textArea = new Rectangle(46, 16, 100, 33);
            // Text is checked first, so the later false result shows the text was removed rather
            // than never drawn.
            Assert.True(Ink(TestPanel.Paint(instrument), textArea));

            state.Led.Enabled = false;
            state.Message.Enabled = false;

            var bitmap = TestPanel.Paint(instrument);
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(LedLeft.X, LedLeft.Y).ToArgb());
            Assert.False(Ink(bitmap, textArea));
        }

        // What the property grid hands the Layout drop-down editor: the context, the editor service and a window to drop into.
        private sealed class EditorHost : IWindowsFormsEditorService, ITypeDescriptorContext
        {
            private readonly Form m_Form = new Form();
            public object Instance { get; set; }
            /// <summary>
            /// Counts CloseDropDown calls. The layout editor test expects exactly one after OK or
            /// after Cancel.
            /// </summary>
            public int Closed { get; private set; }
            public void CloseDropDown() { Closed++; }
            /// <summary>
            /// Shows the form and processes pending messages before buttons are clicked or the
            /// control is drawn.
            /// </summary>
            public void DropDownControl(Control control) { m_Form.Controls.Add(control); m_Form.Show(); Application.DoEvents(); }
            /// <summary>
            /// Any attempt by the editor to open a modal dialog fails the test.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { throw new NotSupportedException(); }
            public object GetService(Type serviceType) { return null; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
        }

        // As LayoutUITypeEditor.EditValue builds and drops down the editor.
        private static MultiStateDisplayLayoutControl OpenLayoutEditor(EditorHost host, object value)
        {
            // The host serves as the type descriptor context, whose Instance names the settings
            // being edited, and as the service that shows and closes the drop-down.
            var control = new MultiStateDisplayLayoutControl(host, host, value);
            host.DropDownControl(control);
            return control;
        }

        /// <summary>
        /// Searches nested controls by name and takes the first match. A missing name throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static T Child<T>(Control control, string name) where T : Control => (T)control.Controls.Find(name, true)[0];

        // Full size keeps the text share typed for a layout whose slider runs the other way.
        [Theory]
        [InlineData("button_LedTop", "button_OK", MultiStateLayoutConstants.msstMultiStateLayoutTextBottom, 40)]
        [InlineData("button_LedTop", "button_Cancel", MultiStateLayoutConstants.msstMultiStateLayoutTextRight, 70)]
        [InlineData("button_LEDLeft", "button_FullSize,button_OK", MultiStateLayoutConstants.msstMultiStateLayoutFull, 40)]
        public void LayoutEditorChecksRatioAndAppliesItOnlyOnOk(string layoutButton, string buttons, MultiStateLayoutConstants mode, int textRatio)
        {
            var instrument = TestPanel.NewInstrument();
            var layout = instrument.OpElt.GlobalSettings.Layout;
            var host = new EditorHost { Instance = instrument.OpElt.GlobalSettings };
            var editor = OpenLayoutEditor(host, layout);
            // The error provider is private, so it is read by reflection to see the ratio box's
            // validation message.
            var errors = (ErrorProvider)typeof(MultiStateDisplayLayoutControl).GetField("m_ErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            var ratio = Child<TextBox>(editor, "textBox_Ratio");

            // The first case shows that LED top leads to the text-bottom mode once OK is pressed.
            Child<Button>(editor, layoutButton).PerformClick();
            // 150 sets an error and 40 clears it. Neither edit closes the drop-down.
            ratio.Text = "150";
            Assert.False(string.IsNullOrEmpty(errors.GetError(ratio)));
            ratio.Text = "40";
            Assert.Equal("", errors.GetError(ratio));
            Assert.Equal(0, host.Closed);
            // Buttons are clicked in list order, so the third case picks full size after LED left
            // and only then presses OK.
            Array.ForEach(buttons.Split(','), button => Child<Button>(editor, button).PerformClick());

            // After Cancel the layout keeps its starting text-right mode and 70 % ratio.
            Assert.Equal(1, host.Closed);
            Assert.Equal(mode, layout.Mode);
            Assert.Equal(textRatio, layout.PercentualTextToLedRatio);
            // The LED's body, in its upper 60 % (below the caption) or in all of it at full size, is drawn only after OK.
            Assert.Equal(textRatio == 40, Pixel(instrument, new Point(75, 30)).ToArgb() != Color.White.ToArgb());
        }

        [Theory]
        [InlineData(MultiStateLayoutConstants.msstMultiStateLayoutTextRight, true)]
        [InlineData(MultiStateLayoutConstants.msstMultiStateLayoutTextBottom, false)]
        public void LayoutEditorPreviewsOnlyAUniqueLayoutOfSeveralInstruments(MultiStateLayoutConstants secondMode, bool preview)
        {
            var first = TestPanel.NewInstrument();
            var second = TestPanel.NewInstrument();
            second.OpElt.GlobalSettings.Layout.Mode = secondMode;
            // Several instruments are edited at once, so Instance is an array and no single value
            // is passed.
            var host = new EditorHost { Instance = new object[] { first.OpElt.GlobalSettings, second.OpElt.GlobalSettings } };
            var editor = OpenLayoutEditor(host, null);

            var bitmap = new Bitmap(editor.Width, editor.Height);
            editor.DrawToBitmap(bitmap, new Rectangle(Point.Empty, editor.Size));
            // Red anywhere in the rendered editor counts as the preview; it appears only when both
            // layouts agree.
            bool red = Enumerable.Range(0, bitmap.Width).Any(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()));
            Assert.Equal(preview, red);
            Assert.True(Ink(bitmap, new Rectangle(Point.Empty, bitmap.Size)), "the preview or the not-unique message is drawn");

            // OK leaves both layouts as they were, whether or not they agree.
            Child<Button>(editor, "button_OK").PerformClick();
            Assert.Equal(secondMode, second.OpElt.GlobalSettings.Layout.Mode);
            Assert.Equal(MultiStateLayoutConstants.msstMultiStateLayoutTextRight, first.OpElt.GlobalSettings.Layout.Mode);
        }

        [Theory]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeLed, "DisplayMode,DefaultColor,States")]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeText, "DisplayMode,DefaultText,States")]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText, "DisplayMode,DefaultColor,DefaultText,States")]
        [InlineData(MultiStateDisplayModeConstants.MultiStateDisplayModeCustom, "DisplayMode,DefaultState,States")]
        public void QuickAccessShowsWhatTheModeAllowsAndEditsReachTheInstrument(MultiStateDisplayModeConstants mode, string expected)
        {
            var instrument = TestPanel.NewInstrument();
            var quickAccess = instrument.QuickAccess;
            // Properties are read anew each time, since the browsable set follows the current
            // display mode.
            Func<PropertyDescriptorCollection> properties = () => TypeDescriptor.GetConverter(quickAccess).GetProperties(null, quickAccess, new Attribute[] { BrowsableAttribute.Yes });
            properties()["DisplayMode"].SetValue(quickAccess, mode);
            Assert.Equal(mode, instrument.OpElt.DisplayMode);
            Assert.Equal(expected, string.Join(",", properties().Cast<PropertyDescriptor>().Select(p => p.Name)));

            // Changes made on the OpElt are expected to surface as PropertyChanged on the
            // quick-access object, in the order they were made.
            var changed = new List<string>();
            ((INotifyPropertyChanged)quickAccess).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            instrument.OpElt.DefaultText = "Idle";
            instrument.OpElt.DefaultColor = Color.Blue;
            Assert.Equal(new[] { "DefaultText", "DefaultColor" }, changed);
        }

        [Fact]
        public void InstrumentIconIsAvailableForTheMenu()
        {
            var attributes = (InstrumentAttributesAttribute)Attribute.GetCustomAttribute(typeof(MultiStateDisplayInstrument), typeof(InstrumentAttributesAttribute));
            // Passing true lets Activator use a non-public constructor. The icon object is
            // disposed by the using block.
            using (var icon = (IInstrumentIcon)Activator.CreateInstance(attributes.Icon, true))
            {
                Assert.NotNull(icon.Icon);
                Assert.Equal(16, icon.Icon.Width);
            }
        }

        /// <summary>
        /// Returns true at the first pixel darker than half brightness. Right and Bottom are
        /// exclusive, an empty area returns false, and pixels outside the bitmap make GetPixel
        /// throw.
        /// </summary>
        internal static bool Ink(Bitmap bitmap, Rectangle area)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            return false;
        }
    }
}
