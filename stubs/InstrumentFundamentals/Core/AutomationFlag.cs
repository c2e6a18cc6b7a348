// Stand-in of the host framework: marks the current thread as running an automation call.
using System;

namespace torneTec.Common.Automation
{
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int s_Depth;

        private bool m_Counted;

        public AutomationFlag(bool automated)
        {
            if (automated)
            {
                s_Depth++;
                m_Counted = true;
            }
        }

        public static bool IsAutomated
        {
            get { return s_Depth > 0; }
        }

        public void Dispose()
        {
            if (m_Counted)
            {
                s_Depth--;
                m_Counted = false;
            }
        }
    }
}
