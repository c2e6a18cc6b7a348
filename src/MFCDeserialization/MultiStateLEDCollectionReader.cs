/*
 * Supplies the collection-subset reader with a per-element reader for multi-state LEDs, passing
 * along the archive version it was constructed with.
 */
using System.Runtime.InteropServices.ComTypes;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    internal class MultiStateLEDCollectionReader : OpEltCollectionSubsetReader
    {
        internal MultiStateLEDCollectionReader(uint archiveVersion) : base (archiveVersion) {}
        public override OpEltReader CreateOpEltReader()
        { 
            return new MultiStateLedOpEltReader(base.ArchiveVersion);
        }
    }
}
