
/*
 * Reads a message control's saved data from a COM stream in a fixed order: first the base
 * windowless-control data, then the message properties, then the message map. After the map has
 * been read, it is given the text color from the properties. Construction also adds a message
 * collection reader to the subset readers. Callers reach both readers through MessageProperties
 * and Intervals.
 */
namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    // CDxProp_MessageControl_Wrapper
    internal class MessageReader : WindowlessControlReader
    {
        private MessageMapReader m_MessageMapReader = null;
        private MessagePropertiesReader m_MessagePropertiesReader = new MessagePropertiesReader();

        /// <summary>
        /// The map reader is created after the base constructor has run because it needs
        /// base.ArchiveVersion. InitializeInstrumentElementReaders is virtual, so an override runs
        /// here before the map reader exists.
        /// </summary>
        public MessageReader(System.Runtime.InteropServices.ComTypes.IStream streamToRead) : base(streamToRead)
        {
            this.InitializeInstrumentElementReaders();

            m_MessageMapReader = new MessageMapReader(base.ArchiveVersion);
        }

        public override void DoPropExchange(System.Runtime.InteropServices.ComTypes.IStream streamToRead)
        {
            // CDxProp_MessageControl::DoPropExchange

            base.DoPropExchange(streamToRead);

            // The properties come before the map in the stream, so these two reads must keep this
            // order. The text color used below also comes from this read.
            m_MessagePropertiesReader.DoPropExchange(streamToRead, base.ArchiveVersion);

            m_MessageMapReader.DoPropExchange(streamToRead);
            // This must follow the map's own exchange, because the map entries exist only after
            // it.
            m_MessageMapReader.UpdateTextColor(m_MessagePropertiesReader.TextColor);
        }

        public override void InitializeInstrumentElementReaders()
        {
            base.InitializeInstrumentElementReaders();

            // Add the message collection reader to SubsetCollectionReader
            base.SubsetCollectionReader.Add(new MessageCollectionReader(base.ArchiveVersion));
        }

        public override ValueReader GetValueReader()
        {
            // Each call returns a new reader instance.
            return new ValueModeDataRecyclerReader();
        }

        internal MessagePropertiesReader MessageProperties
        {
            get
            {
                return m_MessagePropertiesReader;
            }
        }
        internal MessageMapReader Intervals
        {
            get
            {
                return m_MessageMapReader;
            }
        }
    }
}
