/*
 * Holds one interval of a multi-state display as a pair of bounds kept in two units, source and
 * converted, plus a flag per end that says whether that end is included. The four range setters
 * clamp to ±1E+300 and call a RangeCheckerDouble when a new bound would cross the other one. They
 * then recompute the other unit through the VariableManager reached via m_Owner.Owner.Owner,
 * notify the owner and mark it modified. Grid editors work on four config providers: their change
 * events feed back into the public properties, while UpdateProviders copies the fields out
 * whenever MinProvider or MaxProvider is read. Serialization stores the fields through
 * ISerializable and hooks the providers only in OnDeserialization, and a comma-separated text form
 * is written by GetPropertiesAsString and parsed by SetPropertiesAsString.
 */
namespace torneTec.Visualization.Instruments
{
    using torneTec.Visualization;
    using torneTec.Visualization.Automation.Internal;
    using torneTec.Visualization.Instruments.MFCDeserialization;
    using torneTec.Visualization.Instruments.Properties;
    using torneTec.Visualization.PropertyGrid;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand an instance into its public properties
    /// instead of showing it as one text value.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public class IntervalRange : ISerializable, IRangeIncludeMinMaxInternal, IRangeBaseInternal, IDeserializationCallback
    {
        /// <summary>
        /// Bounds in converted and source units; each setter recomputes the partner of the same end
        /// from the value written, unless the variable is CompuTab, in which case the two units are
        /// edited independently.
        /// </summary>
        private double m_RangeMaxConverted;
        private double m_RangeMaxSource;
        private double m_RangeMinConverted;
        private double m_RangeMinSource;
        /// <summary>
        /// Both ends start inclusive, so a fresh interval is closed on both sides.
        /// </summary>
        private bool m_IncludeMax = true;
        private bool m_IncludeMin = true;
        /// <summary>
        /// Parent interval; three Owner hops from it reach the object that supplies
        /// VariableManager, VariableIsCompuTab, VariableIsTabVerbal, SetModified and
        /// UpdateActiveState.
        /// </summary>
        private MultiStateInterval m_Owner;
        private ValuePairConfigProvider m_MinRangeProvider = new ValuePairConfigProvider();
        private ValuePairConfigProvider m_MaxRangeProvider = new ValuePairConfigProvider();
        private IncludeExcludeMinProvider m_IncludeMinProvider = new IncludeExcludeMinProvider();
        private IncludeExcludeMaxProvider m_IncludeMaxProvider = new IncludeExcludeMaxProvider();
        /// <summary>
        /// Set when a variable change arrives while the manager is connected but disabled;
        /// OnVariableManagerVariableChanged clears it again at the end of every call.
        /// </summary>
        private bool ignoreNextVariableManagerChanged;

        /// <summary>
        /// The owner is stored before InitProviders because that method reads VariableManager
        /// through the owner chain.
        /// </summary>
        public IntervalRange(MultiStateInterval owner)
        {
            this.m_Owner = owner;
            this.InitProviders();
        }

        /// <summary>
        /// Field initializers still create the four providers here, but their events stay unhooked
        /// until OnDeserialization calls InitProviders; the keys read here must match those written
        /// in GetObjectData.
        /// </summary>
        protected IntervalRange(SerializationInfo info, StreamingContext context)
        {
            this.m_IncludeMax = info.GetBoolean("IncludeMax");
            this.m_IncludeMin = info.GetBoolean("IncludeMin");
            this.m_RangeMaxConverted = info.GetDouble("RangeMaxConverted");
            this.m_RangeMaxSource = info.GetDouble("RangeMaxSource");
            this.m_RangeMinConverted = info.GetDouble("RangeMinConverted");
            this.m_RangeMinSource = info.GetDouble("RangeMinSource");
            this.m_Owner = (MultiStateInterval) info.GetValue("Owner", typeof(MultiStateInterval));
        }

        private void InitProviders()
        {
            // The conversion mode is copied only when a manager exists; otherwise the providers
            // keep their default mode until OnValueConversionModeChanged sets it.
            if (this.VariableManager != null)
            {
                this.m_MaxRangeProvider.ConversionMode = this.VariableManager.ValueConversionMode;
                this.m_MinRangeProvider.ConversionMode = this.VariableManager.ValueConversionMode;
            }
            // Provider edits are routed to the private handlers, which assign the public
            // properties so that clamping, conversion and notifications run just as for
            // assignments from code.
            this.m_IncludeMinProvider.IncludeValueChanged += new BooleanPropertyChangedEventHandler(this.OnIncludeMinChanged);
            this.m_IncludeMaxProvider.IncludeValueChanged += new BooleanPropertyChangedEventHandler(this.OnIncludeMaxChanged);
            // Seeds the include toggles with the current flags; the bound providers are not seeded
            // here but on each read of MinProvider or MaxProvider.
            this.m_IncludeMinProvider.IncludeValue = this.IncludeMin;
            this.m_IncludeMaxProvider.IncludeValue = this.IncludeMax;
            this.m_MinRangeProvider.ConvertedValueChanged += new ValuePairConfigProvider.ValueChangedEventHandler(this.OnMinRangeConvertedValueChange);
            this.m_MinRangeProvider.SourceValueChanged += new ValuePairConfigProvider.ValueChangedEventHandler(this.OnMinRangeSourceValueChange);
            this.m_MaxRangeProvider.ConvertedValueChanged += new ValuePairConfigProvider.ValueChangedEventHandler(this.OnMaxRangeConvertedValueChange);
            this.m_MaxRangeProvider.SourceValueChanged += new ValuePairConfigProvider.ValueChangedEventHandler(this.OnMaxRangeSourceValueChange);
        }

        /// <summary>
        /// Enables or disables all four editors together according to the owner's active state.
        /// </summary>
        internal void OnActiveStateChanged(ActiveStateChangedEventArgs e)
        {
            this.m_IncludeMinProvider.Active = e.IsActive;
            this.m_IncludeMaxProvider.Active = e.IsActive;
            this.m_MaxRangeProvider.Active = e.IsActive;
            this.m_MinRangeProvider.Active = e.IsActive;
        }

        private void OnIncludeMinChanged(bool newValue)
        {
            this.IncludeMin = newValue;
        }

        private void OnIncludeMaxChanged(bool newValue)
        {
            this.IncludeMax = newValue;
        }

        /// <summary>
        /// Like the other handlers, this goes through the property setter, so an unchanged value is
        /// ignored there and a changed one is clamped, converted and reported.
        /// </summary>
        private void OnMinRangeConvertedValueChange(double value)
        {
            this.RangeMinConverted = value;
        }

        private void OnMinRangeSourceValueChange(double value)
        {
            this.RangeMinSource = value;
        }

        private void OnMaxRangeConvertedValueChange(double value)
        {
            this.RangeMaxConverted = value;
        }

        private void OnMaxRangeSourceValueChange(double value)
        {
            this.RangeMaxSource = value;
        }

        /// <summary>
        /// Copies all four stored bounds out to the providers; if a provider raises its change
        /// event on these assignments, the handler hands back the same value and the setter's
        /// equality check stops it there.
        /// </summary>
        private void UpdateProviders()
        {
            this.m_MaxRangeProvider.ConvertedValue = this.m_RangeMaxConverted;
            this.m_MaxRangeProvider.SourceValue = this.m_RangeMaxSource;
            this.m_MinRangeProvider.ConvertedValue = this.m_RangeMinConverted;
            this.m_MinRangeProvider.SourceValue = this.m_RangeMinSource;
        }

        internal void UnRegisterEvents()
        {
        }

        /// <summary>
        /// A change seen while the manager is connected but disabled sets a flag that skips only
        /// this same change. Source values are recomputed from the converted ones
        /// only when the manager is enabled and no skip is pending. The flag is always cleared at
        /// the end.
        /// </summary>
        internal void OnVariableManagerVariableChanged(object sender, EventArgs e)
        {
            if (this.VariableManager.IsConnected && !this.VariableManager.Enabled)
            {
                this.ignoreNextVariableManagerChanged = true;
            }
            if ((this.VariableManager != null) && (this.VariableManager.Enabled && !this.ignoreNextVariableManagerChanged))
            {
                // The values to convert are read from the min and max providers, not from the
                // fields, and CalculateSourceValues writes its results back into the same array
                // slots.
                double[] values = new double[] { this.m_MinRangeProvider.ConvertedValue, this.m_MaxRangeProvider.ConvertedValue };
                this.VariableManager.CalculateSourceValues(values);
                // This method does not assign the fields itself; they follow only through the
                // providers' SourceValueChanged handlers, if those events are raised.
                this.m_MinRangeProvider.SourceValue = values[0];
                this.m_MaxRangeProvider.SourceValue = values[1];
            }
            this.ignoreNextVariableManagerChanged = false;
        }

        /// <summary>
        /// Only the providers learn the new mode; the stored bounds are not recomputed here, which
        /// is what CalculateRangeValues does.
        /// </summary>
        internal void OnValueConversionModeChanged(ValueConversionMode newMode)
        {
            this.m_MaxRangeProvider.ConversionMode = newMode;
            this.m_MinRangeProvider.ConversionMode = newMode;
        }

        /// <summary>
        /// Builds a display string with a bracket for each end, "[" or "]" when included and "(" or
        /// ")" when excluded; e.g. IncludeMin true, IncludeMax false and source bounds 0 and 10
        /// give the source label followed by " [0 - 10)". Numbers use the current culture, unlike
        /// GetPropertiesAsString.
        /// </summary>
        public override string ToString()
        {
            string text = Resources.MULTISTATEDISPLAY_SOURCE;
            text = text + (this.IncludeMin ? " [" : " (");
            text = text + this.m_RangeMinSource.ToString();
            text = text + " - " + this.m_RangeMaxSource.ToString();
            text = text + (this.IncludeMax ? "]" : ")");
            // The converted part, with the same brackets, is appended only when the variable is
            // not TabVerbal; this check needs the full owner chain.
            if (!this.m_Owner.Owner.Owner.VariableIsTabVerbal)
            {
                text = ((text + " ; ") + Resources.MULTISTATEDISPLAY_CONVERTED) + (this.IncludeMin ? " [" : " (");
                text = text + this.m_RangeMinConverted.ToString();
                text = text + " - " + this.m_RangeMaxConverted.ToString();
                text = text + (this.IncludeMax ? "]" : ")");
            }
            return text;
        }

        /// <summary>
        /// Does nothing if any link of the owner chain is missing, so it can run on a detached
        /// interval.
        /// </summary>
        private void SetModified()
        {
            if (((this.m_Owner != null) && (this.m_Owner.Owner != null)) && (this.m_Owner.Owner.Owner != null))
            {
                this.m_Owner.Owner.Owner.SetModified();
            }
        }

        /// <summary>
        /// Any exception, including one from a missing owner chain, is swallowed, so the calling
        /// setter continues with its notifications.
        /// </summary>
        private void UpdateActiveState()
        {
            try
            {
                this.m_Owner.Owner.Owner.UpdateActiveState();
            }
            catch
            {
            }
        }

        public double RangeMaxConverted
        {
            get
            {
                return this.m_RangeMaxConverted;
            }
            set
            {
                // Equal values return at once, with no conversion, notification or modification
                // mark. A NaN never compares equal and fails every range test below, so it is
                // stored as is.
                if (this.m_RangeMaxConverted != value)
                {
                    // A max below the current min goes through a RangeCheckerDouble built with the
                    // ±1E+300 limits and the current pair; both of its bounds are taken back, the
                    // min through the RangeMinConverted setter so that its own conversion and
                    // notification run.
                    if (value < this.m_RangeMinConverted)
                    {
                        RangeCheckerDouble checker = new RangeCheckerDouble(-1E+300, 1E+300, this.m_RangeMinConverted, this.m_RangeMaxConverted);
                        checker.MaxRange = value;
                        this.RangeMinConverted = checker.MinRange;
                        this.m_RangeMaxConverted = checker.MaxRange;
                    }
                    else if (value < -1E+300)
                    {
                        this.m_RangeMaxConverted = -1E+300;
                    }
                    else if (value > 1E+300)
                    {
                        // Out-of-range values are clamped, e.g. 5E+300 with a min of 0 is stored
                        // as 1E+300.
                        this.m_RangeMaxConverted = 1E+300;
                    }
                    else
                    {
                        this.m_RangeMaxConverted = value;
                    }
                    // For a CompuTab variable the source bound is left as it was; otherwise it is
                    // recomputed from the new converted bound, or kept if the manager cannot
                    // calculate source values.
                    if (!this.m_Owner.Owner.Owner.VariableIsCompuTab)
                    {
                        this.m_RangeMaxSource = this.GetSourceValue(this.m_RangeMaxConverted, this.m_RangeMaxSource);
                    }
                    this.UpdateActiveState();
                    if (this.m_Owner != null)
                    {
                        // Both unit setters of the upper end report the same "RangeMax" name, so
                        // listeners cannot tell which unit changed.
                        this.m_Owner.OnPropertyChanged("RangeMax");
                    }
                    this.SetModified();
                }
            }
        }

        public double RangeMaxSource
        {
            get
            {
                return this.m_RangeMaxSource;
            }
            set
            {
                // Mirrors RangeMaxConverted in source units, with the same equality guard,
                // crossing handling and ±1E+300 clamp.
                if (this.m_RangeMaxSource != value)
                {
                    if (value < this.m_RangeMinSource)
                    {
                        RangeCheckerDouble checker = new RangeCheckerDouble(-1E+300, 1E+300, this.m_RangeMinSource, this.m_RangeMaxSource);
                        checker.MaxRange = value;
                        this.RangeMinSource = checker.MinRange;
                        this.m_RangeMaxSource = checker.MaxRange;
                    }
                    else if (value < -1E+300)
                    {
                        this.m_RangeMaxSource = -1E+300;
                    }
                    else if (value > 1E+300)
                    {
                        this.m_RangeMaxSource = 1E+300;
                    }
                    else
                    {
                        this.m_RangeMaxSource = value;
                    }
                    if (!this.m_Owner.Owner.Owner.VariableIsCompuTab)
                    {
                        // Here the converted bound follows the source one, unless the variable is
                        // CompuTab.
                        this.m_RangeMaxConverted = this.GetConvertedValue(this.m_RangeMaxSource, this.m_RangeMaxConverted);
                    }
                    this.UpdateActiveState();
                    if (this.m_Owner != null)
                    {
                        this.m_Owner.OnPropertyChanged("RangeMax");
                    }
                    this.SetModified();
                }
            }
        }

        public double RangeMinConverted
        {
            get
            {
                return this.m_RangeMinConverted;
            }
            set
            {
                if (this.m_RangeMinConverted != value)
                {
                    // A min above the current max uses the checker the other way round: the min is
                    // stored directly and the max goes through the RangeMaxConverted setter.
                    if (value > this.m_RangeMaxConverted)
                    {
                        RangeCheckerDouble checker = new RangeCheckerDouble(-1E+300, 1E+300, this.m_RangeMinConverted, this.m_RangeMaxConverted);
                        checker.MinRange = value;
                        this.m_RangeMinConverted = checker.MinRange;
                        this.RangeMaxConverted = checker.MaxRange;
                    }
                    else if (value < -1E+300)
                    {
                        this.m_RangeMinConverted = -1E+300;
                    }
                    else if (value > 1E+300)
                    {
                        this.m_RangeMinConverted = 1E+300;
                    }
                    else
                    {
                        this.m_RangeMinConverted = value;
                    }
                    if (!this.m_Owner.Owner.Owner.VariableIsCompuTab)
                    {
                        this.m_RangeMinSource = this.GetSourceValue(this.m_RangeMinConverted, this.m_RangeMinSource);
                    }
                    this.UpdateActiveState();
                    if (this.m_Owner != null)
                    {
                        this.m_Owner.OnPropertyChanged("RangeMin");
                    }
                    this.SetModified();
                }
            }
        }

        public double RangeMinSource
        {
            get
            {
                return this.m_RangeMinSource;
            }
            set
            {
                if (this.m_RangeMinSource != value)
                {
                    // Same as RangeMinConverted in source units; the adjusted max goes through the
                    // RangeMaxSource setter, which also recomputes the converted max when the
                    // variable is not CompuTab.
                    if (value > this.m_RangeMaxSource)
                    {
                        RangeCheckerDouble checker = new RangeCheckerDouble(-1E+300, 1E+300, this.m_RangeMinSource, this.m_RangeMaxSource);
                        checker.MinRange = value;
                        this.m_RangeMinSource = checker.MinRange;
                        this.RangeMaxSource = checker.MaxRange;
                    }
                    else if (value < -1E+300)
                    {
                        this.m_RangeMinSource = -1E+300;
                    }
                    else if (value > 1E+300)
                    {
                        this.m_RangeMinSource = 1E+300;
                    }
                    else
                    {
                        this.m_RangeMinSource = value;
                    }
                    if (!this.m_Owner.Owner.Owner.VariableIsCompuTab)
                    {
                        this.m_RangeMinConverted = this.GetConvertedValue(this.m_RangeMinSource, this.m_RangeMinConverted);
                    }
                    this.UpdateActiveState();
                    if (this.m_Owner != null)
                    {
                        this.m_Owner.OnPropertyChanged("RangeMin");
                    }
                    this.SetModified();
                }
            }
        }

        /// <summary>
        /// Tests a value against one unit of bounds: when mode is SourceValue the converted bounds
        /// are used, otherwise the source bounds. The interior test is strict; an end counts only
        /// if its include flag is set and the value equals that bound exactly.
        /// </summary>
        internal bool IsValueInRange(double value, ValueConversionMode mode)
        {
            bool inRange = false;
            double max = (mode == ValueConversionMode.SourceValue) ? this.m_RangeMaxConverted : this.m_RangeMaxSource;
            double min = (mode == ValueConversionMode.SourceValue) ? this.m_RangeMinConverted : this.m_RangeMinSource;
            // Example with min 0, max 10 and IncludeMax false: 5 is in, 10 is out, and 0 is in
            // only if IncludeMin is true.
            if (((min <= max) && (value < max)) && (value > min))
            {
                inRange = true;
            }
            else if (((min > max) && (value < min)) && (value > max))
            {
                // Inverted bounds still form an interval: with min 10 and max 0, the value 5 is
                // in. The include flags stay tied to the min and max fields, so IncludeMin then
                // governs the larger number.
                inRange = true;
            }
            else if (this.m_IncludeMax && (max == value))
            {
                inRange = true;
            }
            else if (this.m_IncludeMin && (min == value))
            {
                inRange = true;
            }
            return inRange;
        }

        public void CalculateRangeValues(ValueConversionMode mode)
        {
            // Automatic recomputes the source bounds from the converted ones; any other mode
            // recomputes converted from source. The fields are written directly, with no clamping,
            // crossing check, provider update, notification or modification mark, and a bound
            // keeps its value when the manager cannot convert.
            if (mode == ValueConversionMode.Automatic)
            {
                this.m_RangeMinSource = this.GetSourceValue(this.m_RangeMinConverted, this.m_RangeMinSource);
                this.m_RangeMaxSource = this.GetSourceValue(this.m_RangeMaxConverted, this.m_RangeMaxSource);
            }
            else
            {
                this.m_RangeMinConverted = this.GetConvertedValue(this.m_RangeMinSource, this.m_RangeMinConverted);
                this.m_RangeMaxConverted = this.GetConvertedValue(this.m_RangeMaxSource, this.m_RangeMaxConverted);
            }
        }

        /// <summary>
        /// If the manager cannot calculate a source value, the fallback, the current value of the
        /// bound, is returned instead of a value derived from the argument.
        /// </summary>
        private double GetSourceValue(double convertedValue, double fallback)
        {
            double result = fallback;
            if (this.VariableManager.IsCalculateSourceValuesPossible)
            {
                // CalculateSourceValues converts the array in place; the one-element array carries
                // a single value in and its result out.
                double[] values = new double[] { convertedValue };
                this.VariableManager.CalculateSourceValues(values);
                result = values[0];
            }
            return result;
        }

        /// <summary>
        /// If no conversion is possible, the fallback, the current value of the bound, is returned.
        /// </summary>
        private double GetConvertedValue(double sourceValue, double fallback)
        {
            double result = fallback;
            if (this.VariableManager.IsCalculateConvertedValuesPossible)
            {
                double[] values = new double[] { sourceValue };
                this.VariableManager.CalculateConvertedValues(values);
                result = values[0];
            }
            return result;
        }

        /// <summary>
        /// Needs the full owner chain, since any null link throws a NullReferenceException;
        /// GetSourceValue, GetConvertedValue and OnVariableManagerVariableChanged therefore need a
        /// fully attached interval.
        /// </summary>
        private VariableManager VariableManager
        {
            get
            {
                return this.m_Owner.Owner.Owner.VariableManager;
            }
        }

        /// <summary>
        /// Accepts two token layouts from tokens that are already split. Four tokens are bracket,
        /// source min, source max, bracket; six tokens follow GetPropertiesAsString's order. Any
        /// other count returns false without changes.
        /// </summary>
        internal bool SetPropertiesAsString(string[] tokens)
        {
            bool success = false;
            try
            {
                if (tokens.Length == 4)
                {
                    // Only an exact "[" (or "]" for the last token) includes the end; any other
                    // token excludes it.
                    this.IncludeMin = tokens[0] == "[";
                    // Numbers are parsed with the invariant culture; a parse error is caught below
                    // and yields false, but assignments made before it stay in effect.
                    this.RangeMinSource = Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
                    this.RangeMaxSource = Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture);
                    this.IncludeMax = tokens[3] == "]";
                    return true;
                }
                if (tokens.Length == 6)
                {
                    this.IncludeMin = tokens[0] == "[";
                    this.RangeMinSource = Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
                    // Each assignment runs through a setter, so a converted value written here can
                    // recompute the source bound just set when the variable is not CompuTab, and
                    // crossing bounds are adjusted; the final pair may differ from the tokens.
                    this.RangeMinConverted = Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture);
                    this.RangeMaxSource = Convert.ToDouble(tokens[3], CultureInfo.InvariantCulture);
                    this.RangeMaxConverted = Convert.ToDouble(tokens[4], CultureInfo.InvariantCulture);
                    this.IncludeMax = tokens[5] == "]";
                    success = true;
                }
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Writes six comma-separated fields with invariant-culture numbers, e.g. "[,1,2,3,4,)" for
        /// IncludeMin true, source 1 to 3, converted 2 to 4 and IncludeMax false.
        /// SetPropertiesAsString reads this as its six-token form once it is split at the commas.
        /// </summary>
        internal string GetPropertiesAsString()
        {
            string text = this.IncludeMin ? "[" : "(";
            text = text + "," + this.m_RangeMinSource.ToString(CultureInfo.InvariantCulture);
            text = text + "," + this.m_RangeMinConverted.ToString(CultureInfo.InvariantCulture);
            text = text + "," + this.m_RangeMaxSource.ToString(CultureInfo.InvariantCulture);
            text = text + "," + this.m_RangeMaxConverted.ToString(CultureInfo.InvariantCulture);
            return (text + "," + (this.IncludeMax ? "]" : ")"));
        }

        /// <summary>
        /// Only source bounds are read, and the converted bounds follow via the setters unless the
        /// variable is CompuTab. The max is assigned first, so it is checked against the min still
        /// held from before.
        /// </summary>
        internal void InitializeFromReader(RangeReader rangeReader)
        {
            this.RangeMaxSource = (double) rangeReader.Max.Value;
            this.RangeMinSource = (double) rangeReader.Min.Value;
            this.IncludeMax = rangeReader.MaxInclude;
            this.IncludeMin = rangeReader.MinInclude;
        }

        /// <summary>
        /// Each read refreshes both bound providers, all four values, from the fields before
        /// returning one.
        /// </summary>
        internal ValuePairConfigProvider MinProvider
        {
            get
            {
                this.UpdateProviders();
                return this.m_MinRangeProvider;
            }
        }

        internal ValuePairConfigProvider MaxProvider
        {
            get
            {
                this.UpdateProviders();
                return this.m_MaxRangeProvider;
            }
        }

        /// <summary>
        /// The include providers need no refresh here, because the IncludeMin and IncludeMax
        /// setters keep them current.
        /// </summary>
        internal ButtonCellConfigProvider IncludeMinProvider
        {
            get
            {
                return this.m_IncludeMinProvider;
            }
        }

        internal ButtonCellConfigProvider IncludeMaxProvider
        {
            get
            {
                return this.m_IncludeMaxProvider;
            }
        }

        /// <summary>
        /// Writes the fields under the keys the deserialization constructor reads, together with
        /// the owner.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes a format version number. The deserialization constructor does not read
            // it.
            info.AddValue("IntervalRangeVersion", 1, typeof(int));
            info.AddValue("IncludeMax", this.m_IncludeMax);
            info.AddValue("IncludeMin", this.m_IncludeMin);
            info.AddValue("RangeMaxConverted", this.m_RangeMaxConverted);
            info.AddValue("RangeMaxSource", this.m_RangeMaxSource);
            info.AddValue("RangeMinConverted", this.m_RangeMinConverted);
            info.AddValue("RangeMinSource", this.m_RangeMinSource);
            info.AddValue("Owner", this.m_Owner, typeof(MultiStateInterval));
        }

        public bool IncludeMax
        {
            get
            {
                return this.m_IncludeMax;
            }
            // No equality check, unlike the range setters: every assignment updates the provider,
            // calls UpdateActiveState and notifies the owner, but it does not call SetModified.
            set
            {
                this.m_IncludeMax = value;
                this.m_IncludeMaxProvider.IncludeValue = this.m_IncludeMax;
                this.UpdateActiveState();
                if (this.m_Owner != null)
                {
                    this.m_Owner.OnPropertyChanged("IncludeMax");
                }
            }
        }

        public bool IncludeMin
        {
            get
            {
                return this.m_IncludeMin;
            }
            set
            {
                this.m_IncludeMin = value;
                this.m_IncludeMinProvider.IncludeValue = this.m_IncludeMin;
                this.UpdateActiveState();
                if (this.m_Owner != null)
                {
                    this.m_Owner.OnPropertyChanged("IncludeMin");
                }
            }
        }
        /// <summary>
        /// Runs after the whole object graph is deserialized. It also hooks the provider events and
        /// seeds the include toggles, which the deserialization constructor skipped.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            //Reinit, because before loading the project, we don't know
            //the conversion mode.
            InitProviders();
        }
    }
}
