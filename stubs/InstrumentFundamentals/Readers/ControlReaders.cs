// Stand-in of the host framework: readers of the control and op-element records of a legacy stream (encoding: BaseTypeReader.cs).
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    public abstract class BaseControlReader
    {
    }

    public class WindowlessControlReader : BaseControlReader
    {
        private readonly uint m_ArchiveVersion;
        private readonly List<OpEltCollectionSubsetReader> m_SubsetCollectionReader = new List<OpEltCollectionSubsetReader>();

        public WindowlessControlReader(IStream s)
        {
            m_ArchiveVersion = (uint)BaseTypeReader.ReadInt32(s);
        }

        public uint ArchiveVersion
        {
            get { return m_ArchiveVersion; }
        }

        public List<OpEltCollectionSubsetReader> SubsetCollectionReader
        {
            get { return m_SubsetCollectionReader; }
        }

        // Reads the control's own data; the op-element records follow it, read by the instrument
        // through one CreateOpEltReader() per subset collection reader.
        public virtual void DoPropExchange(IStream s)
        {
            GetValueReader().DoPropExchange(s, m_ArchiveVersion);
        }

        public virtual void InitializeInstrumentElementReaders()
        {
            m_SubsetCollectionReader.Clear();
        }

        public virtual ValueReader GetValueReader()
        {
            return new ValueReader();
        }
    }

    public abstract class OpEltCollectionSubsetReader
    {
        private readonly uint m_ArchiveVersion;

        protected OpEltCollectionSubsetReader(uint archiveVersion)
        {
            m_ArchiveVersion = archiveVersion;
        }

        public uint ArchiveVersion
        {
            get { return m_ArchiveVersion; }
        }

        public abstract OpEltReader CreateOpEltReader();
    }

    public class OpEltReader
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public virtual void DoPropExchange(IStream s)
        {
            X = BaseTypeReader.ReadInt32(s);
            Y = BaseTypeReader.ReadInt32(s);
            Width = BaseTypeReader.ReadInt32(s);
            Height = BaseTypeReader.ReadInt32(s);
        }
    }

    // The value block of a control: the last value, read past.
    public class ValueReader
    {
        public virtual void DoPropExchange(IStream s, uint archiveVersion)
        {
            new VariantReader(s, archiveVersion);
        }
    }

    public class ValueModeDataRecyclerReader : ValueReader
    {
    }
}
