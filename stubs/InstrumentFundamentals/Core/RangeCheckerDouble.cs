// Stand-in of the host framework: keeps a min/max pair inside limits and in order.
using System;

namespace torneTec.Visualization
{
    public class RangeCheckerDouble
    {
        private readonly double m_LowerLimit;
        private readonly double m_UpperLimit;
        private double m_MinRange;
        private double m_MaxRange;

        public RangeCheckerDouble(double lowerLimit, double upperLimit, double minRange, double maxRange)
        {
            m_LowerLimit = lowerLimit;
            m_UpperLimit = upperLimit;
            m_MinRange = Clamp(minRange);
            m_MaxRange = Clamp(maxRange);
        }

        public double MinRange
        {
            get { return m_MinRange; }
            set
            {
                m_MinRange = Clamp(value);
                if (m_MaxRange < m_MinRange)
                {
                    m_MaxRange = m_MinRange;
                }
            }
        }

        public double MaxRange
        {
            get { return m_MaxRange; }
            set
            {
                m_MaxRange = Clamp(value);
                if (m_MinRange > m_MaxRange)
                {
                    m_MinRange = m_MaxRange;
                }
            }
        }

        private double Clamp(double value)
        {
            return Math.Min(m_UpperLimit, Math.Max(m_LowerLimit, value));
        }
    }
}
