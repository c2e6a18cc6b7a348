// Stand-in of the host framework: collects errors of instruments and reports them to the host.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace torneTec.Visualization
{
    public class VisualizationErrorManager
    {
        // Raised for every error of any manager, so that the host can show it (e.g. in a message box).
        public static event Action<string> ErrorNotified;

        private readonly List<string> m_Errors = new List<string>();

        public List<string> Errors
        {
            get { return m_Errors; }
        }

        public void NotifyError(Exception exception)
        {
            NotifyError(exception.Message);
        }

        public void NotifyError(string message)
        {
            m_Errors.Add(message);
            Trace.WriteLine(message, "VisualizationError");
            ErrorNotified?.Invoke(message);
        }
    }
}
