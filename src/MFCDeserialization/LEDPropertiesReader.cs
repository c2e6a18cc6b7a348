using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Drawing;

using torneTec.Visualization.Instruments.MFCDeserialization;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    internal class LEDPropertiesReader
    {
        #region Fields
        private Color m_LedColor;
        #endregion

        #region Internal Property
        /// <summary>
        /// Returns the color property of the led element
        /// </summary>
        internal Color Color { get { return m_LedColor; } }
        #endregion

        #region Internal Method New
        /// <summary>
        /// Deserializes the properties of the led object
        /// </summary>
        /// <param name="streamToRead">The stream to read from.</param>
        internal void DoPropExchange(IStream streamToRead)
        {  
            // Only format (0, 2) is read. Any other version consumes just this Int32, so the reads
            // that follow start mid-record and the colour stays at its default.
            int version = BaseTypeReader.ReadInt32(streamToRead);
            if (version == BaseTypeReader.MakeLong((short)0, (short)2))
            {
                // The bool, the first colour and the trailing Int32 are read only to move the
                // stream forward; only the second colour is kept.
                BaseTypeReader.ReadBool(streamToRead);
                BaseTypeReader.ReadColor(streamToRead);
                m_LedColor = BaseTypeReader.ReadColor(streamToRead);           
                BaseTypeReader.ReadInt32(streamToRead);
            }
        }
        #endregion
    }
}
