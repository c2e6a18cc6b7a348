/*
 * Loads the multi-state display icon from the resources when constructed and exposes it through
 * Icon. Dispose destroys the native handle with User32.DestroyIcon, disposes the managed Icon and
 * clears the field, so Icon returns null afterwards.
 */
using torneTec.Common.Interop.Win32Native;
using torneTec.Visualization.Instruments.Properties;
using System.Drawing;

namespace torneTec.Visualization.Instruments
{
    internal class MultiStateDisplayIcon : IInstrumentIcon
	{
        #region Member variables

        private Icon m_Icon;

        #endregion

        #region Constructors

        public MultiStateDisplayIcon()
        {
            m_Icon = Resources.MultiStateDisplayIcon_16;
        }

        #endregion

        #region Other Methods and Properties
        public Icon Icon
        {
            get
            {
                return m_Icon;
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            User32.DestroyIcon(m_Icon.Handle);

            m_Icon.Dispose();
            m_Icon = null;
        }
        #endregion
    }
}
