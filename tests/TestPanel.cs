using System.Drawing;
using torneTec.Visualization.Instruments;

// The framework keeps one error list for all instruments: tests that count errors must not interleave.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.Visualization.Instruments.Tests
{
    // Places instruments as the host does: on a panel, created through the framework lifecycle.
    internal static class TestPanel
    {
        public static MultiStateDisplayInstrument NewInstrument()
        {
            var panel = new InstrumentContainer();
            var instrument = new MultiStateDisplayInstrument();
            panel.Add(instrument);
            instrument.Create();
            return instrument;
        }

        // Paints the instrument at its bounds into a bitmap and returns it.
        public static Bitmap Paint(MultiStateDisplayInstrument instrument)
        {
            var bounds = instrument.Bounds;
            var bitmap = new Bitmap(bounds.Right + 1, bounds.Bottom + 1);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                instrument.Paint(graphics);
            }
            return bitmap;
        }
    }
}
