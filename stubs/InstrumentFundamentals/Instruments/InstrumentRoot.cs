// Stand-in of the host framework: services an instrument gets from the host (container, errors, colours, global settings).
using System.ComponentModel;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments
{
    public abstract class InstrumentRoot : InstrumentCore
    {
        private static readonly GlobalProperties s_GlobalProperties = new GlobalProperties();
        private static readonly VisualizationErrorManager s_ErrorManager = new VisualizationErrorManager();
        private static readonly ColorProvider s_ColorProvider = new ColorProvider();

        private InstrumentContainer m_InstrumentContainer;
        private bool m_Modified;

        // Shared by all instruments.
        [Browsable(false)]
        public GlobalProperties GlobalProperties
        {
            get { return s_GlobalProperties; }
        }

        [Browsable(false)]
        public VisualizationErrorManager VisualizationErrorManager
        {
            get { return s_ErrorManager; }
        }

        [Browsable(false)]
        public ColorProvider ColorProvider
        {
            get { return s_ColorProvider; }
        }

        // The panel the instrument is on; set by InstrumentContainer.Add.
        [Browsable(false)]
        public InstrumentContainer InstrumentContainer
        {
            get { return m_InstrumentContainer; }
            internal set { m_InstrumentContainer = value; }
        }

        public T GetClientComponent<T>()
        {
            return m_InstrumentContainer != null ? m_InstrumentContainer.GetClientComponent<T>() : default(T);
        }

        // Set by any change of the instrument; the host clears it after saving.
        [Browsable(false)]
        public bool Modified
        {
            get { return m_Modified; }
            set { m_Modified = value; }
        }

        public void SetModified()
        {
            m_Modified = true;
        }
    }
}
