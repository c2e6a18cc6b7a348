/*
 * Reads a multi-state LED element from a COM stream. It keeps the windowless control reader's
 * element readers and adds a collection reader for the LED states, and it supplies a value-mode
 * value reader.
 */
using System.Runtime.InteropServices.ComTypes;
using torneTec.Visualization.Layouter;


namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    internal class MultiStateLEDReader: WindowlessControlReader
    {
        public MultiStateLEDReader(IStream streamToRead)
            : base(streamToRead)
        {
            InitializeInstrumentElementReaders();
        }

        public override void InitializeInstrumentElementReaders()
        {
            base.InitializeInstrumentElementReaders();

            // This reader is added after the base class's readers and is given this reader's
            // archive version.
            SubsetCollectionReader.Add(new MultiStateLEDCollectionReader(this.ArchiveVersion));
        }

        public override ValueReader GetValueReader()
        {
            return new ValueModeDataRecyclerReader();
        }
    }
}
