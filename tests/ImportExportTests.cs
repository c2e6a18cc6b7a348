/*
 * Checks reading and writing a multi-state display's states as comma-separated text, through the
 * OpElt's import and export commands and through the automation States list. Each test runs in its
 * own temporary folder and collects every message raised by
 * VisualizationErrorManager.ErrorNotified, so a test can demand no error or exactly one. Imported
 * states are judged by setting values and reading the active state's text. Exports are compared
 * line by line with what was imported.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// An opening [ includes the lower bound and ( excludes it, and a closing ] includes the
        /// upper bound, so 4 belongs to Low and 8 to Mid. The second row's colour field is read
        /// back as yellow, and that row also names a picture and a sound.
        /// </summary>
        private const string ThreeStates =
            "[,0,0,4,4,],1,-16711936,1,Low,-16777216,0,,0,4,0,,0\n" +
            "(,4,4,8,8,],1,-256,1,Mid,-16777216,1,mid.png,2,4,1,mid.wav,1\n" +
            "(,8,8,12,12,],1,-65536,1,High,-16777216,0,,0,4,0,,0\n";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder from a new
        /// Guid.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly List<string> m_Errors = new List<string>();

        public ImportExportTests()
        {
            Directory.CreateDirectory(m_Folder);
            // The event is static, so Dispose removes the handler; otherwise this list would keep
            // collecting errors from later tests.
            VisualizationErrorManager.ErrorNotified += m_Errors.Add;
        }

        public void Dispose()
        {
            VisualizationErrorManager.ErrorNotified -= m_Errors.Add;
            Directory.Delete(m_Folder, true);
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(m_Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static MultiStateDisplayInstrument Instrument(out IViMultiStateDisplayInstrument automation)
        {
            var instrument = TestPanel.NewInstrument();
            instrument.MainVariableManager.Connect("Signal");
            automation = instrument;
            return instrument;
        }

        private static string ActiveText(MultiStateDisplayInstrument instrument, double value)
        {
            instrument.MainVariableManager.RawValue = value;
            var active = ((IViMultiStateDisplayInstrument)instrument).ActiveState;
            return active == null ? null : active.Message.Text;
        }

        [Fact]
        public void HostImportsThreeStatesAndValuesSelectThem()
        {
            var instrument = Instrument(out var automation);
            // Import through the OpElt command also switches the display mode to custom.
            instrument.OpElt.ImportStates.Import(WriteFile("three.csv", ThreeStates));

            Assert.Equal(3, automation.States.Count);
            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeCustom, automation.DisplayMode);
            // 0 and 4 lie in Low [0, 4], 6 in Mid (4, 8], 12 in High (8, 12], and 13 in none.
            Assert.Equal(new[] { "Low", "Low", "Mid", "High", null },
                new[] { 0.0, 4, 6, 12, 13 }.Select(v => ActiveText(instrument, v)).ToArray());
            Assert.Equal(ColorTranslator.ToOle(Color.Yellow), automation.States.Item(1).Led.Color);
            Assert.True(instrument.OpElt.IsExportPossible);
            Assert.Empty(m_Errors);
        }

        [Fact]
        public void AutomationImportsFiveFieldLines()
        {
            var instrument = Instrument(out var automation);
            // Short lines carry only the brackets, the two bounds and the text.
            automation.States.Import(WriteFile("five.csv", "[,0,4,],Low\n(,4,9,],High\n"));

            Assert.Equal(2, automation.States.Count);
            var high = automation.States.Item(1);
            Assert.Equal(new object[] { "Low", "High", false, 4.0, 9.0, true },
                new object[] { automation.States.Item(0).Message.Text, high.Message.Text, high.IncludeMin, high.RangeMinSource, high.RangeMaxSource, high.IncludeMax });
            // 4 is kept out of High by its ( and falls to Low, while 9 is High's included upper
            // bound.
            Assert.Equal(new[] { "Low", "Low", "High" }, new[] { 0.0, 4, 9 }.Select(v => ActiveText(instrument, v)).ToArray());
        }

        [Fact]
        public void ExportWritesOneLinePerStateAndReimportsEveryState()
        {
            var instrument = Instrument(out var automation);
            automation.States.Import(WriteFile("three.csv", ThreeStates));
            // A value is set first, so the expected output shows the export does not depend on
            // which state is active.
            ActiveText(instrument, 1);
            string exported = Path.Combine(m_Folder, "export.csv");
            instrument.OpElt.ExportStates.Export(exported);

            string[] lines = File.ReadAllLines(exported);
            // The export must reproduce the imported text exactly, field by field.
            Assert.Equal(ThreeStates.TrimEnd('\n').Split('\n'), lines);

            var other = Instrument(out var otherAutomation);
            otherAutomation.States.Import(exported);
            string again = Path.Combine(m_Folder, "again.csv");
            // A second import and export gives the same lines again.
            otherAutomation.States.Export(again);
            Assert.Equal(lines, File.ReadAllLines(again));
            var mid = otherAutomation.States.Item(1);
            Assert.True(mid.Picture.Enabled && mid.Sound.Enabled && mid.Sound.ContinuousPlay);
            Assert.Equal(new object[] { PictureStyleConstants.vicStyleTile, "mid.png", "mid.wav" }, new object[] { mid.Picture.Style, mid.Picture.Path, mid.Sound.Path });
            Assert.Empty(m_Errors);
        }

        // The file reads and writes a decimal point whatever the user's culture.
        [Fact]
        public void FractionalBoundsRoundTripUnderACommaCulture()
        {
            const string Half = "[,0.5,0.5,2.5,2.5,],1,-256,1,Half,-16777216,0,,0,4,0,,0";
            var culture = CultureInfo.CurrentCulture;
            // This culture writes a comma as the decimal separator, so culture-dependent number
            // text would break the file.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var instrument = Instrument(out var automation);
                automation.States.Import(WriteFile("half.csv", Half + "\n"));
                string exported = Path.Combine(m_Folder, "export.csv");
                automation.States.Export(exported);

                Assert.Equal(new[] { Half }, File.ReadAllLines(exported));
                // 0.4 lies below the included lower bound 0.5, which itself selects Half.
                Assert.Equal(new[] { null, "Half" }, new[] { 0.4, 0.5 }.Select(v => ActiveText(instrument, v)).ToArray());
                Assert.Empty(m_Errors);
            }
            finally
            {
                // Restores the thread's culture even when an assertion fails, so later tests keep
                // their usual formatting.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("[,0,4,],A\nnot a state\n[,5,6,],B\n", "line 2")]
        [InlineData("[,0,4,],A\n[,x,6,],B\n", "line 2")]
        [InlineData("", "The file is empty.")]
        [InlineData(null, "missing.csv")]
        public void RejectedFileKeepsStatesAndMode(string text, string error)
        {
            var instrument = Instrument(out var automation);
            automation.States.Import(WriteFile("three.csv", ThreeStates));
            // The mode is moved off custom after the good import, so a rejected file can be seen
            // not to switch it again.
            automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText;
            string before = Path.Combine(m_Folder, "before.csv");
            automation.States.Export(before);

            string path = text == null ? Path.Combine(m_Folder, "missing.csv") : WriteFile("bad.csv", text);
            // The cases are an unparsable line, a non-numeric bound, an empty file and a file that
            // does not exist. The message names the line for the first two and the file for the
            // last.
            instrument.OpElt.ImportStates.Import(path);

            Assert.Single(m_Errors);
            Assert.Contains(error, m_Errors[0]);
            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText, automation.DisplayMode);
            // 2, 6 and 10 still select Low, Mid and High (8, 12], so the earlier states survived.
            Assert.Equal(new[] { "Low", "Mid", "High" }, new[] { 2.0, 6, 10 }.Select(v => ActiveText(instrument, v)).ToArray());
            string after = Path.Combine(m_Folder, "after.csv");
            automation.States.Export(after);
            Assert.Equal(File.ReadAllLines(before), File.ReadAllLines(after));
        }

        [Fact]
        public void ExportWithoutStatesReportsErrorAndWritesNoFile()
        {
            var instrument = Instrument(out var automation);
            string path = Path.Combine(m_Folder, "none.csv");
            automation.States.Export(path);

            // With no states, export is reported as impossible, and calling it anyway yields one
            // message and no file.
            Assert.False(instrument.OpElt.IsExportPossible);
            Assert.Equal(new[] { "There are no states to export." }, m_Errors);
            Assert.False(File.Exists(path));
        }
    }
}
