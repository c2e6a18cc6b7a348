/*
 * Tests how a multi-state display instrument draws per-state pictures and plays per-state sounds.
 * Each test builds an instrument on a panel whose environment supplies a working root, switches it
 * to custom mode with two value ranges, and writes its PNG and WAV fixtures into a fresh temp
 * directory. Values are set through the main variable, then the results are checked by painting
 * through TestPanel and reading pixels, and by reading private fields of MultiStateDisplayOpElt
 * through reflection. Reopen round-trips an instrument through BinaryFormatter and ends loading on
 * a new panel, so tests can check what survives saving.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class PictureSoundTests : IDisposable
    {
        /// <summary>
        /// Minimal IEnvironmentInfo registered on each panel; inside this class the name hides
        /// System.Environment.
        /// </summary>
        private class Environment : IEnvironmentInfo
        {
            public string WorkingRoot { get; set; }
        }

        /// <summary>
        /// Covers both instance and static members, so the same flags read the instance field
        /// m_SoundPlayer and the static field s_InstrumentPlayingSound.
        /// </summary>
        private static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private readonly string m_Root;

        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own root and Dispose removes
        /// it afterwards.
        /// </summary>
        public PictureSoundTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so every test gets a distinct
            // folder name.
            m_Root = Path.Combine(Path.GetTempPath(), "msd-" + Guid.NewGuid().ToString("N"));
            // Creating "sub" also creates the root itself; PathsAreSavedRelativeToTheWorkingRoot
            // writes its files into "sub".
            Directory.CreateDirectory(Path.Combine(m_Root, "sub"));
        }

        public void Dispose()
        {
            // Deletes recursively, removing fixtures, exports and the folder together.
            Directory.Delete(m_Root, true);
        }

        // Placed by the host on a panel that gives the working root, custom mode, variable connected, state 0 = [0, 1), state 1 = [1, 2).
        private MultiStateDisplayInstrument NewCustom(string root = null)
        {
            // The instrument is on the panel, with the environment already registered, before
            // Create runs.
            var instrument = Place(new MultiStateDisplayInstrument(), root);
            instrument.Create();
            var automation = (IViMultiStateDisplayInstrument)instrument;
            automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            instrument.MainVariableManager.Connect("Signal");
            // With i = 0 the range is [0, 1) and with i = 1 it is [1, 2): 0.5 selects state 0,
            // both 1 and 1.5 select state 1, and 5 matches neither, so the default state applies.
            for (int i = 0; i < 2; i++)
            {
                var state = automation.States.Add();
                state.RangeMinSource = i;
                state.RangeMaxSource = i + 1;
                state.IncludeMin = true;
                state.IncludeMax = false;
            }
            return instrument;
        }

        private MultiStateDisplayInstrument Place(MultiStateDisplayInstrument instrument, string root = null)
        {
            var panel = new InstrumentContainer();
            // A null root means the test's own folder; Reopen relies on this by passing none.
            panel.RegisterClientComponent<IEnvironmentInfo>(new Environment { WorkingRoot = root ?? m_Root });
            panel.Add(instrument);
            return instrument;
        }

        /// <summary>
        /// Index 0 is the first state NewCustom added and index 1 the second.
        /// </summary>
        private static IViMultiStateInterval State(MultiStateDisplayInstrument instrument, int index) => ((IViMultiStateDisplayInstrument)instrument).States.Item(index);

        private string Png(string name)
        {
            string path = Path.Combine(m_Root, name);
            // A small solid red picture, so the Pop-up and Center styles leave some corners of the
            // element uncovered while Stretch covers them all.
            using (var bitmap = new Bitmap(10, 8))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Red);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        // PCM, mono, 8000 Hz, 8 bit: a 400 Hz square wave of 50 ms (400 bytes).
        private string Wav(string name)
        {
            string path = Path.Combine(m_Root, name);
            byte[] header = { 0x52, 0x49, 0x46, 0x46, 0xB4, 1, 0, 0, 0x57, 0x41, 0x56, 0x45, 0x66, 0x6D, 0x74, 0x20, 16, 0, 0, 0, 1, 0, 1, 0,
                0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0, 0x64, 0x61, 0x74, 0x61, 0x90, 1, 0, 0 };
            // Each 20-sample period is 10 samples at 168 followed by 10 at 88, an equal swing
            // either side of 128, the midpoint of unsigned 8-bit samples.
            File.WriteAllBytes(path, header.Concat(Enumerable.Range(0, 400).Select(i => (byte)(i % 20 < 10 ? 168 : 88))).ToArray());
            return path;
        }

        private MultiStateDisplayInstrument Reopen(MultiStateDisplayInstrument instrument)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, instrument);
                stream.Position = 0;
                // The copy goes onto a new panel with the test root before EndLoading, so loading
                // finishes with a working root in place.
                var copy = Place((MultiStateDisplayInstrument)formatter.Deserialize(stream));
                copy.EndLoading();
                return copy;
            }
        }

        // Pixels near the element's top right and bottom right corners (the LED takes the left side).
        private static Color[] Corners(MultiStateDisplayInstrument instrument)
        {
            // Reads the element bounds, while TestPanel.Paint sizes the bitmap from the instrument
            // bounds.
            var bounds = instrument.OpElt.Bounds;
            using (var bitmap = TestPanel.Paint(instrument))
            {
                // Index 0 is the top right pixel and index 1 the bottom right pixel, each 4 pixels
                // inside the edges.
                return new[] { bitmap.GetPixel(bounds.Right - 4, bounds.Top + 4), bitmap.GetPixel(bounds.Right - 4, bounds.Bottom - 4) };
            }
        }

        /// <summary>
        /// Loose thresholds accept a blended red, but any grey below 200 fails.
        /// </summary>
        private static bool IsRed(Color color) => color.R > 200 && color.G < 128 && color.B < 128;

        // The element's player and the instrument it records as playing (none = null).
        private static SoundPlayer Player(MultiStateDisplayInstrument instrument) => (SoundPlayer)typeof(MultiStateDisplayOpElt).GetField("m_SoundPlayer", Private).GetValue(instrument.OpElt);

        /// <summary>
        /// Static, so it records at most one playing instrument across all instruments; null means
        /// nothing is playing.
        /// </summary>
        private static object PlayingInstrument() => typeof(MultiStateDisplayOpElt).GetField("s_InstrumentPlayingSound", Private).GetValue(null);

        [Fact]
        public void EmbeddedPictureOfActiveStateIsDrawnAfterFileDeletionAndReopen()
        {
            var instrument = NewCustom();
            var picture = State(instrument, 0).Picture;
            picture.Enabled = true;
            picture.Path = Png("p.png");
            picture.Embedded = true;
            picture.Style = PictureStyleConstants.vicStylePopUp;
            picture.Alignment = AlignmentConstants.vicRightBottom;
            // The source file is gone before any drawing, so the picture can only come from the
            // embedded data.
            File.Delete(Path.Combine(m_Root, "p.png"));

            instrument.MainVariableManager.RawValue = 0.5;
            // At 0.5 state 0 is active; with bottom right alignment only the lower corner shows
            // red.
            Assert.Equal(new[] { false, true }, Array.ConvertAll(Corners(instrument), IsRed));
            instrument.MainVariableManager.RawValue = 5;
            // 5 lies outside both ranges, so state 0's picture is no longer drawn.
            Assert.False(IsRed(Corners(instrument)[1]));

            var copy = Reopen(instrument);
            copy.MainVariableManager.RawValue = 0.5;
            Assert.True(IsRed(Corners(copy)[1]));
        }

        /// <summary>
        /// Pop-up keeps the picture's size at the chosen corner, Stretch fills the element whatever
        /// the alignment, and Center leaves both right corners uncovered.
        /// </summary>
        [Theory]
        [InlineData(PictureStyleConstants.vicStylePopUp, AlignmentConstants.vicRightTop, true, false)]
        [InlineData(PictureStyleConstants.vicStyleStretch, AlignmentConstants.vicLeftTop, true, true)]
        [InlineData(PictureStyleConstants.vicStyleCenter, AlignmentConstants.vicRightTop, false, false)]
        public void StyleAndAlignmentPlaceThePicture(PictureStyleConstants style, AlignmentConstants alignment, bool topRightRed, bool bottomRightRed)
        {
            var instrument = NewCustom();
            var picture = State(instrument, 1).Picture;
            picture.Enabled = true;
            picture.Path = Png("p.png");
            picture.Style = style;
            picture.Alignment = alignment;
            // 1 selects state 1 because IncludeMin is true for [1, 2).
            instrument.MainVariableManager.RawValue = 1;

            Assert.Equal(new[] { topRightRed, bottomRightRed }, Array.ConvertAll(Corners(instrument), IsRed));
        }

        [Fact]
        public void PictureIsDrawnGreyWithoutValue()
        {
            var instrument = NewCustom();
            var picture = ((IViMultiStateDisplayInstrument)instrument).DefaultState.Picture;
            picture.Enabled = true;
            picture.Path = Png("p.png");

            // No value has been set yet, so the default picture is drawn grey: equal channels,
            // darker than the red.
            Color grey = Corners(instrument)[1];
            Assert.True(grey.R == grey.G && grey.G == grey.B && grey.R < 200, grey.ToString());
            // 5 falls in no range, so the default state is drawn in full colour.
            instrument.MainVariableManager.RawValue = 5;
            Assert.True(IsRed(Corners(instrument)[1]));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EmbeddedSoundPlaysInItsStateOnlyAndAfterReopen(bool continuous)
        {
            var instrument = NewCustom();
            var sound = State(instrument, 1).Sound;
            sound.Enabled = true;
            sound.ContinuousPlay = continuous;
            string wav = Wav("s.wav");
            sound.Path = wav;
            byte[] bytes = File.ReadAllBytes(wav);

            // Embedded is left unset, so the test relies on sounds being embedded by default: the
            // player uses a separate file with the same bytes as the source.
            instrument.MainVariableManager.RawValue = 1.5;
            string location = Player(instrument).SoundLocation;
            Assert.Same(instrument, PlayingInstrument());
            Assert.NotEqual(wav, location);
            Assert.Equal(bytes, File.ReadAllBytes(location));
            // Leaving state 1 stops the sound and clears the static record.
            instrument.MainVariableManager.RawValue = 0.5;
            Assert.Null(PlayingInstrument());
            instrument.MainVariableManager.RawValue = 1.5;
            Assert.Same(instrument, PlayingInstrument());
            var automation = (IViMultiStateDisplayInstrument)instrument;
            // Leaving custom mode stops the sound; returning to it with the value still at 1.5
            // starts it again.
            automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText;
            Assert.Null(PlayingInstrument());
            automation.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            Assert.Same(instrument, PlayingInstrument());
            instrument.Deactivate();
            Assert.Null(PlayingInstrument());

            // With both files deleted, the copy can play only by writing the serialized sound out
            // again.
            File.Delete(wav);
            File.Delete(location);
            var copy = Reopen(instrument);
            Assert.Same(copy, PlayingInstrument());
            Assert.Equal(bytes, File.ReadAllBytes(Player(copy).SoundLocation));
            // The stored path is relative to the working root, where s.wav was written.
            Assert.Equal("s.wav", State(copy, 1).Sound.Path);
            // Stops the copy so the static record does not carry over into later tests.
            copy.Deactivate();
        }

        // A file that is missing plays nothing (not even the one set before) and reports nothing.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MissingSoundFilePlaysNothingAndReportsNothing(bool embedded)
        {
            var instrument = NewCustom();
            var sound = State(instrument, 1).Sound;
            sound.Enabled = true;
            // A valid file is set first, so the test also proves that the earlier sound is dropped
            // once the path changes.
            sound.Path = Wav("s.wav");
            sound.Embedded = embedded;
            sound.Path = Path.Combine(m_Root, "missing.wav");
            int errors = instrument.VisualizationErrorManager.Errors.Count;

            instrument.MainVariableManager.RawValue = 1.5;
            Assert.Null(PlayingInstrument());
            // Either a null or an empty location is accepted.
            Assert.Equal("", Player(instrument).SoundLocation ?? "");
            Assert.Equal(errors, instrument.VisualizationErrorManager.Errors.Count);
        }

        [Fact]
        public void PathsAreSavedRelativeToTheWorkingRoot()
        {
            // Another panel of the host with its own working root comes first.
            Assert.Equal(Path.GetTempPath(), NewCustom(Path.GetTempPath()).OpElt.WorkingRoot);
            // The first panel above uses the temp folder as its root; this instrument must resolve
            // paths against its own root, not that one.
            var instrument = NewCustom();
            var state = State(instrument, 0);
            state.Picture.Path = Png(Path.Combine("sub", "p.png"));
            state.Sound.Embedded = false;
            state.Sound.Path = Wav(Path.Combine("sub", "s.wav"));

            string export = Path.Combine(m_Root, "states.txt");
            ((IViMultiStateDisplayInstrument)instrument).States.Export(export);
            // The first exported line belongs to state 0, whose fields are separated by commas.
            string line = File.ReadAllLines(export)[0];
            Assert.Contains("," + Path.Combine("sub", "p.png") + ",", line);
            Assert.Contains("," + Path.Combine("sub", "s.wav") + ",", line);

            var copy = Reopen(instrument);
            string sound = Path.Combine("sub", "s.wav");
            // The expected sound path passes through Register, which may rewrite it by ref; the
            // non-embedded sound path of the copy must equal the result.
            InstrumentRelatedFileManagerAccess.Register(ref sound);
            Assert.Equal(sound, State(copy, 0).Sound.Path);
            Assert.Equal(Path.Combine("sub", "p.png"), State(copy, 0).Picture.Path);
        }
    }
}
