/*
 * Reads a list of intervals from a COM IStream. IntervalsReader takes an Int32 count, then for
 * each entry gets a fresh IntervalReader from its subclass through GetIntervalReader, lets it
 * consume its own bytes and stores it in read order. Each reader must consume exactly its own
 * record, since the next one starts where it stopped. LEDIntervalReader reads optional sound, LED,
 * picture and range blocks chosen by a per-interval version, and the archive version is passed
 * down to RangeReader.
 */
namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.ComTypes;

    internal abstract class IntervalsReader
    {
        protected List<IntervalReader> m_IntervalList = new List<IntervalReader>();
        protected uint m_ArchiveVersion;

        internal IntervalsReader(uint archiveVersion)
        {
            this.m_ArchiveVersion = archiveVersion;
        }

        internal abstract IntervalReader GetIntervalReader();
        internal virtual void DoPropExchange(IStream streamToRead)
        {
            // A count of zero or below skips the loop and leaves the list empty.
            int count = BaseTypeReader.ReadInt32(streamToRead);
            for (int i = 0; i < count; i++)
            {
                IntervalReader reader = this.GetIntervalReader();
                reader.DoPropExchange(streamToRead);
                this.m_IntervalList.Add(reader);
            }
        }

        internal List<IntervalReader> IntervalList
        {
            get
            {
                return this.m_IntervalList;
            }
        }
    }

    internal class LEDIntervalsReader : IntervalsReader
    {
        internal LEDIntervalsReader(uint archiveVersion) : base(archiveVersion)
        {
        }

        internal override IntervalReader GetIntervalReader()
        {
            return new LEDIntervalReader(this.m_ArchiveVersion);
        }
    }

    internal class IntervalReader
    {
        protected RangeReader m_RangeReader;
        protected uint m_ArchiveVersion;

        internal IntervalReader(uint archiveVersion)
        {
            this.m_ArchiveVersion = archiveVersion;
        }

        /// <summary>
        /// The base record is one Int32 that is read and discarded; Range stays null unless a
        /// subclass sets it.
        /// </summary>
        internal virtual void DoPropExchange(IStream streamToRead)
        {
            BaseTypeReader.ReadInt32(streamToRead);
        }

        internal RangeReader Range
        {
            get
            {
                return this.m_RangeReader;
            }
        }
    }

    internal class LEDIntervalReader : IntervalReader
    {
        private LEDPropertiesReader m_LedReader;
        private SoundReader m_SoundReader;
        private PictureReader m_PictureReader;

        internal LEDIntervalReader(uint archiveVersion) : base(archiveVersion)
        {
            this.m_PictureReader = new PictureReader();
        }

        internal override void DoPropExchange(IStream streamToRead)
        {
            base.DoPropExchange(streamToRead);

            int version = BaseTypeReader.ReadInt32(streamToRead);
            // Which blocks follow depends on the version read just before. Below both thresholds,
            // Sound, Led and Range stay null, while Picture exists but holds nothing read.
            if (version >= BaseTypeReader.MakeLong(1, 2))
            {
                this.m_SoundReader = new SoundReader();
                this.m_SoundReader.DoPropExchange(streamToRead);
            }
            if (version >= BaseTypeReader.MakeLong(0, 2))
            {
                this.m_LedReader = new LEDPropertiesReader();
                this.m_LedReader.DoPropExchange(streamToRead);
                this.m_PictureReader.DoPropExchange(streamToRead, 131072);
                this.m_RangeReader = new RangeReader(streamToRead, this.m_ArchiveVersion);
            }
            // The trailing color and Int32 are read only to move the stream past them.
            BaseTypeReader.ReadColor(streamToRead);
            BaseTypeReader.ReadInt32(streamToRead);
        }

        internal SoundReader Sound
        {
            get
            {
                return this.m_SoundReader;
            }
        }

        internal LEDPropertiesReader Led
        {
            get
            {
                return this.m_LedReader;
            }
        }

        internal PictureReader Picture
        {
            get
            {
                return this.m_PictureReader;
            }
        }
    }

    internal class MessageIntervalReader : IntervalReader
    {
        internal MessageIntervalReader(uint archiveVersion) : base(archiveVersion)
        {
        }

        /// <summary>
        /// Reads only the base record, so Range stays null for message intervals.
        /// </summary>
        internal override void DoPropExchange(IStream streamToRead)
        {
            base.DoPropExchange(streamToRead);
        }
    }
}
