using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
#if(!UNITTEST_VIS_INSTR_INT)
	internal
#else
		public
#endif
	class MultiStateLedOpEltReader : OpEltReader
	{
        private uint m_ArchiveVersion;
        private MultiStateLEDSettingsReader m_LedSettingsReader = null;


        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="archiveVersion"></param>
        internal MultiStateLedOpEltReader(uint archiveVersion)
            : base()
        {
            m_ArchiveVersion = archiveVersion;

            m_LedSettingsReader = new MultiStateLEDSettingsReader(m_ArchiveVersion);
        }
        #region member functions

        /// <summary>
        /// DoPropExchange
        /// </summary>
        /// <param name="streamToRead"></param>
        public override void DoPropExchange(System.Runtime.InteropServices.ComTypes.IStream streamToRead)
		{
			int iVersionInfo = BaseTypeReader.ReadInt32(streamToRead);
			if (iVersionInfo == BaseTypeReader.MakeLong(0, 2))
			{
                base.DoPropExchange(streamToRead);
				// handle m_LedSettingsReader
                m_LedSettingsReader.DoPropExchange(streamToRead);
			}
		}

        #endregion
        #region properties

        internal MultiStateLEDSettingsReader LedSettingsReader
        {
            get { return m_LedSettingsReader; }
        }
        #endregion
	}
}
