/*
 * Reads the settings of a multi-state LED from an archive stream. DoPropExchange pulls the style,
 * frame color, reflection color, reflection flag and then the interval list, in that fixed order.
 * The properties expose those values only after DoPropExchange has run.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Drawing;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    internal class MultiStateLEDSettingsReader
    {
        /// <summary>
        /// Passed on to both the variant reader and the interval reader, so all of them read
        /// against the same archive format.
        /// </summary>
        private uint m_ArchiveVersion;
        private int m_LedStyle;
        private Color m_FrameColor;
        private Color m_ReflectionColor;
        private bool m_ReflectionEnabled;
        private LEDIntervalsReader m_LedIntervalsReader;

        internal MultiStateLEDSettingsReader(uint archiveVersion)
        {
            m_ArchiveVersion = archiveVersion;
        }

        internal void DoPropExchange(IStream streamToRead)
        {
            new VariantReader(streamToRead, m_ArchiveVersion);
            // The read order must match the stream layout exactly, because each read consumes
            // bytes for the next one.
            m_LedStyle = BaseTypeReader.ReadInt32(streamToRead);
            m_FrameColor = BaseTypeReader.ReadColor(streamToRead);
            m_ReflectionColor = BaseTypeReader.ReadColor(streamToRead);
            m_ReflectionEnabled = BaseTypeReader.ReadBool(streamToRead);

            m_LedIntervalsReader = new LEDIntervalsReader(m_ArchiveVersion);
            m_LedIntervalsReader.DoPropExchange(streamToRead);
        }

        internal LedStyleConstants LedStyle
        {
            get
            {
                // Only a stored 0 maps to F3DStyle; any other value, such as 1 or -5, gives Plain.
                if (m_LedStyle == 0)
                {
                    return LedStyleConstants.F3DStyle;
                }
                return LedStyleConstants.Plain;
            }
        }

        internal Color FrameColor
        {
            get
            {
                return m_FrameColor;
            }
        }

        internal Color ReflectionColor
        {
            get
            {
                return m_ReflectionColor;
            }
        }

        internal bool ReflectionEnabled
        {
            get
            {
                return m_ReflectionEnabled;
            }
        }

        internal LEDIntervalsReader Intervals
        {
            get
            {
                // This is null until DoPropExchange has created and run the interval reader.
                return m_LedIntervalsReader;
            }
        }
    }
}
