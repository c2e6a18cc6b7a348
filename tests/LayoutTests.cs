/*
 * Runs a host window with multi-state display instruments through three kinds of round trip:
 * saving and reopening layouts, opening an older program's binary layouts, and reading files saved
 * in earlier versions of the current format. Older program files are built in memory by Archive.
 * Earlier-format files are written by BinaryFormatter through the OlderFormat surrogate. Each test
 * gets its own temporary root. Dispose closes the host and restores the file manager's root and
 * the current directory, which some tests change. Look turns instrument settings and painted
 * panels into strings, so a whole layout can be compared before and after a round trip.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Host;
using Xunit;

namespace torneTec.Visualization.Instruments.Tests
{
    public class LayoutTests : IDisposable
    {
        /// <summary>
        /// Version 2.0 as stored in these archives: major version in the upper 16 bits, minor in
        /// the lower, so 0x20001 is 2.1.
        /// </summary>
        private const int V2 = 0x20000;
        /// <summary>
        /// A small wave file built in memory. It is written to disk wherever a test needs a sound
        /// file, and its bytes are compared with the file the player ends up using.
        /// </summary>
        private static readonly byte[] Wav = Encoding.ASCII.GetBytes("RIFF,\0\0\0WAVEfmt ").Concat(new byte[] { 16, 0, 0, 0, 1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0 })
            .Concat(Encoding.ASCII.GetBytes("data\b\0\0\0")).Concat(Enumerable.Repeat((byte)128, 8)).ToArray();
        /// <summary>
        /// Written in front of LED layouts by Archive.Bytes. Message layouts get a random Guid
        /// instead.
        /// </summary>
        private static readonly Guid LedKind = new Guid("457A7C63-DA8D-11D1-9263-00609711E6EF");
        private readonly string m_Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "msd-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Captured before any test changes them and put back in Dispose.
        /// </summary>
        private readonly string m_OldRoot = InstrumentRelatedFileManagerAccess.RootDirectory;
        private readonly string m_OldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// Not readonly, because the subfolder test replaces the host with one started in another
        /// current directory. Errors are read from m_Host.Errors.
        /// </summary>
        private HostForm m_Host = new HostForm { ShowErrorDialogs = false };

        public void Dispose()
        {
            CloseHost();
            InstrumentRelatedFileManagerAccess.RootDirectory = m_OldRoot;
            Environment.CurrentDirectory = m_OldDirectory;
            Directory.Delete(m_Root, true);
        }

        // Closed as a user closes the host: no instrument keeps playing, listening or a working root.
        private void CloseHost()
        {
            // Measurement is stopped first, then every instrument is selected and deleted before
            // the form is disposed.
            m_Host.StopMeasurement();
            m_Host.Instruments.ToList().ForEach(i => m_Host.Select(i, true));
            m_Host.DeleteSelected();
            m_Host.Dispose();
        }

        // An older program's layout in the encoding of BaseTypeReader (README "Older program's layout file").
        private class Archive : BinaryWriter
        {
            public Archive() : base(new MemoryStream()) { }
            /// <summary>
            /// Each helper writes through BinaryWriter, which is little-endian, and returns the
            /// writer so calls chain.
            /// </summary>
            public Archive I(params int[] values) { Array.ForEach(values, Write); return this; }
            public Archive H(params short[] values) { Array.ForEach(values, Write); return this; }
            public Archive F(float value) { Write(value); return this; }
            /// <summary>
            /// A string is an Int32 count of characters followed by its UTF-16 bytes, so "Off"
            /// takes 4 + 6 bytes.
            /// </summary>
            public Archive S(string text) { Write(text.Length); Write(Encoding.Unicode.GetBytes(text)); return this; }
            public Archive Empty() => H(0);
            /// <summary>
            /// Each bound follows an Int16 5 and is written as a double. Two Int32 values follow,
            /// the second being the include-max flag.
            /// </summary>
            public Archive Range(double min, double max, bool includeMax) { H(5); Write(min); H(5); Write(max); return I(1, includeMax ? 1 : 0); }
            /// <summary>
            /// Writes a part only when the condition holds, which is how fields from later versions
            /// are left out.
            /// </summary>
            public Archive If(bool condition, Func<Archive, Archive> then) => condition ? then(this) : this;
            /// <summary>
            /// Prepends the 16 bytes of the kind Guid to everything written so far.
            /// </summary>
            public byte[] Bytes(Guid kind) => kind.ToByteArray().Concat(((MemoryStream)BaseStream).ToArray()).ToArray();
        }

        // LED kind: 3D style, frame colour 0x112233, reflection on; per state [min, max) a sound (from schema 2.1), LED colour, tiled picture.
        private static byte[] LedLayout(int schema, params (double Min, double Max, int Color, string Picture)[] states)
        {
            // Header values, then the LED settings block, ending with the number of states that
            // follow.
            var a = new Archive().I(V2).Empty().I(V2, 0, 300, 1000, 700).Empty().I(0, 0x112233, 0xFFFFFF, 1, states.Length);
            foreach (var s in states)
            {
                // Each state has the schema and, from 2.1, a sound block whose path is "s" plus
                // the colour in decimal (0xFF0000 gives s16711680.wav). Then come the colour, the
                // picture flag and path (empty when none), tiled style, and a range that excludes
                // its upper bound.
                a.I(0, schema).If(schema >= 0x20001, x => x.I(0, 1).S("s" + s.Color + ".wav").I(1)).I(V2, 1, 0, s.Color, 0)
                    .I(s.Picture != null ? 1 : 0).S(s.Picture ?? "").I((int)PictureStyleConstants.vicStyleTile).Range(s.Min, s.Max, false).I(0, 0);
            }
            return a.Bytes(LedKind);
        }

        // Message kind, archive version A, properties saved as S: generic serif 12 bold, text colour red, right/bottom,
        // display value on, off text "Off", word wrap on; states "Low" [0, 5), "High" [5, 10].
        private static byte[] MessageLayout(int archive, int saved)
        {
            bool v2 = archive >= V2;
            // Each If writes a field only in the versions that have it. Without v2 the saved
            // version is not written and the alignment is two Int16 values.
            var a = new Archive().I(archive).Empty().If(v2, x => x.I(saved)).S(FontFamily.GenericSerif.Name).F(12).I((int)FontStyle.Bold, 0x0000FF)
                .If(v2, x => x.I(2, 2)).If(!v2, x => x.H(2, 2)).If(saved >= 0x20001, x => x.I(1).S("Off")).If(saved >= 0x20002, x => x.I(1)).Empty()
                .If(v2, x => x.I(0)).I(2);
            // Two states follow their count: Low, excluding 5, then High, including 10.
            a.I(0).If(v2, x => x.I(0)).S("Low").Range(0, 5, false).I(0).If(v2, x => x.I(0)).S("High").Range(5, 10, true);
            // Four Int32 values end the layout. The kind is a random Guid rather than LedKind.
            return a.I(0, 300, 1000, 700).Bytes(Guid.NewGuid());
        }

        private MultiStateDisplayInstrument OpenLegacy(byte[] bytes)
        {
            string path = Path.Combine(m_Root, "old.olay");
            File.WriteAllBytes(path, bytes);
            m_Host.OpenLegacyLayout(path);
            // Single throws unless the file produced exactly one instrument.
            return m_Host.Instruments.Single();
        }

        private static void SavePng(string path, Color color)
        {
            using (var bitmap = new Bitmap(10, 8))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        private static IViMultiStateInterval[] States(object instrument)
        {
            var states = ((IViMultiStateDisplayInstrument)instrument).States;
            return Enumerable.Range(0, states.Count).Select(states.Item).ToArray();
        }

        private static string Parts(IViLed l, IViMessage m, IViMultiStatePicture p, IViSound s) =>
            $"|{l.Enabled} {l.Color} {m.Enabled} {m.Text} {m.Color} {p.Enabled} {p.Embedded} {p.Path} {p.Style} {s.Enabled} {s.Path} {s.Embedded} {s.ContinuousPlay}";

        // What a user sees of each instrument (settings, default state, states) and of the panel painted at some values (none plays the sound).
        private string[] Look()
        {
            // Each instrument becomes one string of its mode, layout, ratio, text alignment, LED
            // style, default state, and every state's parts and range, so any lost setting changes
            // the string.
            var looks = m_Host.Instruments.Cast<IViMultiStateDisplayInstrument>().Select(i =>
            {
                var g = i.GlobalSettings;
                var d = i.DefaultState;
                return $"{i.DisplayMode} {g.TextAndLedAlignment.Mode} {g.TextAndLedAlignment.PercentageTextToLedRatio} {g.Text.Alignment} {g.Led.Style}" + Parts(d.Led, d.Message, d.Picture, d.Sound)
                    + string.Concat(States(i).Select(s => Parts(s.Led, s.Message, s.Picture, s.Sound) + $" {s.IncludeMin} {s.RangeMinSource} {s.RangeMaxSource} {s.IncludeMax}"));
            });
            // At 0, 1, 9 and NaN both signals are set and every instrument is painted onto one
            // bitmap. The bitmap is saved as BMP and Base64-encoded, so pixels compare as strings.
            return looks.Concat(new[] { 0.0, 1, 9, double.NaN }.Select(v =>
            {
                m_Host.SetSignalValue("Status", v);
                m_Host.SetSignalValue("Speed", v);
                using (var bitmap = new Bitmap(400, 300))
                using (var stream = new MemoryStream())
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        m_Host.Instruments.ToList().ForEach(i => i.Paint(graphics));
                    }
                    bitmap.Save(stream, ImageFormat.Bmp);
                    return Convert.ToBase64String(stream.ToArray());
                }
            })).ToArray();
        }

        [Fact]
        public void SavedLayoutReopensWithEverythingInIt()
        {
            string png = Path.Combine(m_Root, "p.png"), wav = Path.Combine(m_Root, "s.wav");
            SavePng(png, Color.Red);
            File.WriteAllBytes(wav, Wav);
            m_Host.StartMeasurement();
            var custom = (IViMultiStateDisplayInstrument)m_Host.AddInstrument();
            m_Host.SetSignal("Status");
            custom.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            // Indexes 0 to 2 are used, so the instrument is expected to hold at least three states
            // after SetSignal("Status").
            var states = States(custom);
            states[0].Led.Color = 0x0000FF;
            states[1].Picture.Enabled = true;
            states[1].Picture.Path = png;
            // The picture is embedded, so the deleted PNG below must not change the reopened
            // panel.
            states[1].Picture.Embedded = true;
            states[1].Picture.Style = PictureStyleConstants.vicStyleStretch;
            states[2].Sound.Enabled = true;
            states[2].Sound.Path = wav;
            states[2].IncludeMax = false;
            states[2].RangeMaxSource = 7;
            custom.DefaultState.Led.Color = 0x00FFFF;
            var text = (IViMultiStateDisplayInstrument)m_Host.AddInstrument();
            m_Host.SetSignal("Speed");
            text.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeText;
            text.GlobalSettings.TextAndLedAlignment.Mode = MultiStateLayoutConstants.msstMultiStateLayoutTextTop;
            text.GlobalSettings.TextAndLedAlignment.PercentageTextToLedRatio = 40;
            text.DefaultState.Message.Text = "Idle";
            var run = text.States.Add();
            // A single-point range at 1, so among the painted values only 1 shows Run.
            run.RangeMinSource = run.RangeMaxSource = 1;
            run.Message.Text = "Run";
            run.Message.Color = 0x00FF00;
            m_Host.DeselectAll();
            var before = Look();

            string layout = Path.Combine(m_Root, "l.msdlayout");
            m_Host.SaveLayout(layout);
            // With the PNG gone, the reopened picture can come only from the layout itself.
            File.Delete(png);
            m_Host.OpenLayout(layout);
            Assert.Equal(before, Look());
            m_Host.Select(m_Host.Instruments[0], false);
            // Assigning the same signal again must leave the reopened instrument's states and
            // settings as they were.
            m_Host.SetSignal("Status");
            Assert.Equal(before[0], Look()[0]);
            Assert.Empty(m_Host.Errors);

            // An edit after saving marks the instrument as not saved.
            m_Host.SaveLayout(layout);
            ((IViMultiStateDisplayInstrument)m_Host.Instruments[1]).GlobalSettings.Text.WordWrap = true;
            Assert.True(m_Host.Instruments[1].Modified);
        }

        [Fact]
        public void OlderLedLayoutOpensInCustomModeWithItsStates()
        {
            // States are written as 10..30, 1..5, -5..-1 and come back reversed. Only the state
            // with a picture returns with its LED disabled, and schema 2.1 gives each a continuous
            // sound.
            var msd = (IViMultiStateDisplayInstrument)OpenLegacy(LedLayout(0x20001, (10, 30, 0x0000FF, "p.png"), (1, 5, 0x00FF00, null), (-5, -1, 0xFF0000, null)));
            Assert.Empty(m_Host.Errors);
            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeCustom, msd.DisplayMode);
            var led = msd.GlobalSettings.Led;
            Assert.Equal($"{LedStyleConstants.F3DStyle} {0x112233} True", $"{led.Style} {led.FrameColor} {led.ReflectionVisible}");
            // The code takes the states from the last in the file to the first.
            Assert.Equal(new[] { "-5 -1 16711680 True  True s16711680.wav", "1 5 65280 True  True s65280.wav", "10 30 255 False p.png True s255.wav" },
                States(msd).Select(s => $"{s.RangeMinSource} {s.RangeMaxSource} {s.Led.Color} {s.Led.Enabled} {s.Picture.Path} {s.IncludeMin && !s.IncludeMax && s.Sound.Enabled && s.Sound.ContinuousPlay} {s.Sound.Path}"));
            // No state holds 0: the default copies the widest (10..30) with its picture, grey LED.
            var d = msd.DefaultState;
            Assert.Equal($"False {0x808080} True p.png {PictureStyleConstants.vicStyleTile} False", $"{d.Led.Enabled} {d.Led.Color} {d.Picture.Enabled} {d.Picture.Path} {d.Picture.Style} {d.Sound.Enabled}");
        }

        [Fact]
        public void OlderMessageLayoutOpensInTextMode()
        {
            var msd = (IViMultiStateDisplayInstrument)OpenLegacy(MessageLayout(V2, 0x20002));
            Assert.Empty(m_Host.Errors);
            Assert.Equal(MultiStateDisplayModeConstants.MultiStateDisplayModeText, msd.DisplayMode);
            var text = msd.GlobalSettings.Text;
            Assert.Equal($"{FontFamily.GenericSerif.Name} 12 True {AlignmentConstants.vicRightBottom} True True", $"{text.Font.Font.Name} {text.Font.Font.Size} {text.Font.Font.Bold} {text.Alignment} {text.DisplayValue} {text.WordWrap}");
            // States come back reversed, each with colour 255, the OLE value of the red written in
            // the file.
            Assert.Equal(new[] { "High 255 5 10 True", "Low 255 0 5 False" }, States(msd).Select(s => $"{s.Message.Text} {s.Message.Color} {s.RangeMinSource} {s.RangeMaxSource} {s.IncludeMax}"));
            Assert.Equal("Off 255", $"{msd.DefaultState.Message.Text} {msd.DefaultState.Message.Color}");
        }

        // Schema 2.0 has no sound; the default copies the state holding 0, else the only one, else shows neither LED nor picture.
        [Theory]
        [InlineData(0x20000, 2, "True False", false)]
        [InlineData(0x20001, 1, "False True", true)]
        [InlineData(0x20001, 0, "False False", true)]
        public void OlderLedSchemaAndStatesGiveSoundAndDefault(int schema, int count, string defaultLedAndPicture, bool sound)
        {
            // Take(count) keeps both states, the first, or none. With both, -3..3 holds 0, so the
            // default has its LED on and no picture. With only 10..30, the default copies it: LED
            // off, picture on.
            var msd = (IViMultiStateDisplayInstrument)OpenLegacy(LedLayout(schema, new[] { (10.0, 30.0, 0x0000FF, "p.png"), (-3.0, 3.0, 0x00FF00, (string)null) }.Take(count).ToArray()));
            Assert.Equal(defaultLedAndPicture, $"{msd.DefaultState.Led.Enabled} {msd.DefaultState.Picture.Enabled}");
            Assert.Equal(Enumerable.Repeat(sound, count), States(msd).Select(s => s.Sound.Enabled));
        }

        // Archive 1.0 stores the alignment as Int16 and no saved version; saved versions 2.1 and 2.2 add display value and off text, word wrap.
        [Theory]
        [InlineData(V2, 0x20000, "False  False")]
        [InlineData(V2, 0x20001, "True Off False")]
        [InlineData(0x10000, 0, "False  False")]
        public void OlderMessageVersionsGateTheirFields(int archive, int saved, string displayOffTextWrap)
        {
            // Archive 1.0 with saved version 0 writes neither display value, off text nor word
            // wrap, yet the alignment still reads as right/bottom.
            var msd = (IViMultiStateDisplayInstrument)OpenLegacy(MessageLayout(archive, saved));
            var text = msd.GlobalSettings.Text;
            Assert.Equal(displayOffTextWrap, $"{text.DisplayValue} {msd.DefaultState.Message.Text} {text.WordWrap}");
            Assert.Equal(AlignmentConstants.vicRightBottom, text.Alignment);
            Assert.Equal(new[] { "High", "Low" }, States(msd).Select(s => s.Message.Text));
        }

        // Saves an object as an older version of its format: the version under its key, without the entries added later.
        private class OlderFormat : ISerializationSurrogate
        {
            public string VersionKey;
            public int Version;
            public string[] Later;

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                // The object's own GetObjectData fills a full SerializationInfo, which requires
                // the object to implement ISerializable. Its entries are then filtered into info.
                var current = new SerializationInfo(obj.GetType(), new FormatterConverter());
                ((ISerializable)obj).GetObjectData(current, context);
                foreach (var entry in current)
                {
                    // Drops the current version entry and every later entry; the version is then
                    // written back with the older value.
                    if (entry.Name != VersionKey && !Later.Contains(entry.Name))
                    {
                        info.AddValue(entry.Name, entry.Value, entry.ObjectType);
                    }
                }
                info.AddValue(VersionKey, Version);
            }

            /// <summary>
            /// Only writing goes through this surrogate.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) => throw new NotSupportedException();
        }

        private static void SaveOlder(string layout, object instrument, Type type, OlderFormat format)
        {
            var selector = new SurrogateSelector();
            // The surrogate is registered for one type, so only objects of that type in the graph
            // are written in the older shape.
            selector.AddSurrogate(type, new StreamingContext(StreamingContextStates.All), format);
            using (var stream = File.Create(layout))
            {
                var formatter = new BinaryFormatter { SurrogateSelector = selector };
                // An empty string is serialized ahead of the instrument array; OpenLayout is
                // expected to read the two objects in this order.
                formatter.Serialize(stream, "");
                formatter.Serialize(stream, new object[] { instrument });
            }
        }

        [Theory]
        [InlineData(1, MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText)]
        [InlineData(2, MultiStateDisplayModeConstants.MultiStateDisplayModeCustom)]
        public void SavedElementVersionGatesTheDisplayMode(int version, MultiStateDisplayModeConstants mode)
        {
            var msd = (IViMultiStateDisplayInstrument)m_Host.AddInstrument();
            msd.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            msd.States.Add().Message.Text = "Kept";
            string layout = Path.Combine(m_Root, "v.msdlayout");
            // Version 1 also drops DisplayMode, so the instrument reopens in LED-and-text mode,
            // while version 2 keeps custom. The state text survives either way.
            SaveOlder(layout, msd, typeof(MultiStateDisplayOpElt), new OlderFormat { VersionKey = "MultiStateDisplayOpEltVersion", Version = version, Later = version >= 2 ? new string[0] : new[] { "DisplayMode" } });
            m_Host.OpenLayout(layout);
            msd = m_Host.Instruments.Single();
            Assert.Equal(mode, msd.DisplayMode);
            Assert.Equal("Kept", msd.States.Item(0).Message.Text);
        }

        // A layout in a subfolder of the working root, opened by this host and by one started in another folder,
        // finds the picture and the sound that is not embedded, saved relative to that root.
        [Fact]
        public void LayoutInASubfolderFindsItsPictureAndSoundFiles()
        {
            // The host is started again, in m_Root, as a user starts it in a folder.
            m_Host.Dispose();
            // Setting the current directory before the host is created makes m_Root the folder the
            // host starts in.
            Environment.CurrentDirectory = m_Root;
            m_Host = new HostForm { ShowErrorDialogs = false };
            string pics = Directory.CreateDirectory(Path.Combine(m_Root, "pics")).FullName;
            string png = Path.Combine(pics, "blue.png"), wav = Path.Combine(pics, "beep.wav"), states = Path.Combine(pics, "states.txt");
            SavePng(png, Color.Blue);
            File.WriteAllBytes(wav, Wav);
            // One state [0, 4] whose picture is given by its full path and whose sound path is
            // empty.
            File.WriteAllText(states, $"[,0,0,4,4,],1,-16711936,1,Cool,-16777216,1,{png},1,4,1,,0\n");
            m_Host.StartMeasurement();
            m_Host.AddInstrument();
            m_Host.SetSignal("Speed");
            m_Host.ImportStates(states);
            var sound = States(m_Host.Instruments.Single())[0].Sound;
            // The sound becomes a file reference, so the layout stores its path rather than its
            // data.
            sound.Embedded = false;
            sound.Path = wav;
            // The export output is not inspected; the final Errors check covers it.
            m_Host.ExportStates(Path.Combine(m_Root, "out.txt"));
            string layout = Path.Combine(pics, "x.msdlayout");
            m_Host.SaveLayout(layout);
            m_Host.OpenLayout(layout);
            // Reopened by the same host, the sound path comes back as the full path it was given.
            Assert.Equal(wav, States(m_Host.Instruments.Single())[0].Sound.Path);

            // The same layout opened by a host started again in another folder.
            CloseHost();
            // A host started in another folder must resolve the saved paths to the same files.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(m_Root, "other")).FullName;
            m_Host = new HostForm { ShowErrorDialogs = false };
            m_Host.StartMeasurement();
            m_Host.OpenLayout(layout);

            // 2 lies in the Cool state [0, 4], so its picture is painted.
            m_Host.SetSignalValue("Speed", 2);
            Assert.Equal(wav, States(m_Host.Instruments.Single())[0].Sound.Path);
            using (var bitmap = new Bitmap(400, 300))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    m_Host.Instruments.Single().Paint(graphics);
                }
                // The picture fills the state's area right of the LED.
                Rectangle bounds = m_Host.Instruments.Single().Bounds;
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(bounds.Right - 20, bounds.Bottom - 10).ToArgb());
            }
            Assert.Empty(m_Host.Errors);
        }

        // A sound of the first format (its path only) is embedded at the next save and plays once its file is gone.
        [Fact]
        public void FirstFormatSoundIsEmbeddedAtTheNextSave()
        {
            string wav = Path.Combine(m_Root, "s.wav");
            File.WriteAllBytes(wav, Wav);
            m_Host.StartMeasurement();
            var msd = (IViMultiStateDisplayInstrument)m_Host.AddInstrument();
            m_Host.SetSignal("Speed");
            msd.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
            var sound = msd.States.Add().Sound;
            sound.Enabled = true;
            sound.Embedded = false;
            sound.Path = wav;
            string layout = Path.Combine(m_Root, "v.msdlayout");
            // Version 1 of Sound keeps only the path, so this layout holds no embedded sound data.
            SaveOlder(layout, msd, typeof(Sound), new OlderFormat { VersionKey = "SoundVersion", Version = 1, Later = new[] { "BinarySoundStream", "EmbeddedFileName", "Embedded" } });
            m_Host.OpenLayout(layout);
            // Saving the reopened layout again is expected to embed the sound. The file is then
            // deleted, so only that copy remains.
            m_Host.SaveLayout(layout);
            File.Delete(wav);
            m_Host.OpenLayout(layout);

            m_Host.SetSignalValue("Speed", 0);
            // The player is a private field read by reflection. After the value is set, its
            // location must hold exactly the original bytes.
            var player = (SoundPlayer)typeof(MultiStateDisplayOpElt).GetField("m_SoundPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Host.Instruments.Single().OpElt);
            Assert.Equal(Wav, File.ReadAllBytes(player.SoundLocation));
        }

        // A file cut short reports an error and leaves the panel, and the root its paths are taken against, as it was.
        [Theory]
        [InlineData("led")]
        [InlineData("message")]
        [InlineData("saved")]
        public void CutShortFileReportsAnError(string kind)
        {
            var instrument = m_Host.AddInstrument();
            string path = Path.Combine(m_Root, "cut");
            m_Host.SaveLayout(path);
            // The saved case writes the host's own layout and reads it back; the other cases build
            // a legacy layout in memory.
            byte[] bytes = kind == "led" ? LedLayout(0x20001, (0, 1, 0, null)) : kind == "message" ? MessageLayout(V2, 0x20002) : File.ReadAllBytes(path);
            // Keeping only the first half makes the reader run out of data partway.
            File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
            (kind == "saved" ? (Action<string>)m_Host.OpenLayout : m_Host.OpenLegacyLayout)(path);
            // Either reader reports one error, leaves the earlier instrument as the only one, and
            // keeps the working root at the original current directory.
            Assert.Single(m_Host.Errors);
            Assert.Same(instrument, m_Host.Instruments.Single());
            Assert.Equal(m_OldDirectory, m_Host.WorkingRoot);
        }
    }
}
