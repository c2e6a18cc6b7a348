// Stand-in of the host framework: value providers behind the range cells of the property grid.
using System;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    public class ActiveStateChangedEventArgs : EventArgs
    {
        public ActiveStateChangedEventArgs(bool isActive)
        {
            IsActive = isActive;
        }

        public bool IsActive { get; }
    }

    public delegate void BooleanPropertyChangedEventHandler(bool newValue);

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ButtonCellConfigProvider
    {
        private bool m_IncludeValue;

        [Browsable(false)]
        public bool Active { get; set; }

        public bool IncludeValue
        {
            get { return m_IncludeValue; }
            set
            {
                if (m_IncludeValue != value)
                {
                    m_IncludeValue = value;
                    IncludeValueChanged?.Invoke(value);
                }
            }
        }

        public event BooleanPropertyChangedEventHandler IncludeValueChanged;

        public override string ToString()
        {
            return m_IncludeValue.ToString();
        }
    }

    public class IncludeExcludeMinProvider : ButtonCellConfigProvider
    {
    }

    public class IncludeExcludeMaxProvider : ButtonCellConfigProvider
    {
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ValuePairConfigProvider
    {
        public delegate void ValueChangedEventHandler(double value);

        private double m_SourceValue;
        private double m_ConvertedValue;

        [Browsable(false)]
        public bool Active { get; set; }

        [Browsable(false)]
        public ValueConversionMode ConversionMode { get; set; }

        public double SourceValue
        {
            get { return m_SourceValue; }
            set
            {
                if (m_SourceValue != value)
                {
                    m_SourceValue = value;
                    SourceValueChanged?.Invoke(value);
                }
            }
        }

        public double ConvertedValue
        {
            get { return m_ConvertedValue; }
            set
            {
                if (m_ConvertedValue != value)
                {
                    m_ConvertedValue = value;
                    ConvertedValueChanged?.Invoke(value);
                }
            }
        }

        public event ValueChangedEventHandler SourceValueChanged;
        public event ValueChangedEventHandler ConvertedValueChanged;

        public override string ToString()
        {
            return ConversionMode == ValueConversionMode.valueConversionModeNone ? m_SourceValue.ToString() : m_ConvertedValue.ToString();
        }
    }
}
