/*
 * Defines one state interval of a multi-state display: a value range held in an IntervalRange,
 * plus the Led, Message, Picture and Sound parts inherited from MultiStateIntervalBase. The class
 * owns its IntervalRange and forwards every range-related member to it, whether reached through
 * internal interfaces, property-grid interfaces or the COM interface. It saves and restores itself
 * in two ways: through ISerializable, and through a comma-separated text line whose field order
 * GetIntervalAsString writes and SetIntervalAsString reads back. Reordering and removal go through
 * the owning MultiStateIntervals collection, using this interval's index in it. Each COM member
 * either replays itself through the per-instance STAInvoker or, on the direct path, checks
 * Owner.IsValid before touching state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.PropertyGrid;
using System.Drawing;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Automation;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using torneTec.Visualization.Instruments.Properties;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// One interval entry inside a MultiStateIntervals owner. The range part lives in
    /// m_IntervalRange; everything else comes from the base class. The many interfaces are views
    /// onto the same state: internal ones used by the library, property-grid ones that each expose
    /// the same range providers, and IViMultiStateInterval as the COM default interface.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(IViMultiStateInterval))]
    [ComVisible(true)]
    public class MultiStateInterval : MultiStateIntervalBase, IMultiStateIntervalInternal, IZOrderInternal, IRangeBaseInternal, IRangeIncludeMinMaxInternal, IPropertyGridIntervalCustom, IPropertyGridIntervalLedAndText, IPropertyGridIntervalLed, IPropertyGridIntervalText, ISerializable, INotifyPropertyChanged, IViMultiStateInterval
    {
        /// <summary>
        /// Shared by every instance and used only to split a text line on each literal comma. There
        /// is no quoting, so every comma in the line starts a new field.
        /// </summary>
        private static Regex regexComma = new Regex(",");
        /// <summary>
        /// A static initializer, so the resource string is read once when the type is first
        /// initialized; ToString uses it as the label prefix.
        /// </summary>
        private static string stateString = Resources.MULTISTATEDISPLAY_STATE;

        /// <summary>
        /// Holds the min/max values, include flags and property-grid providers for this interval.
        /// The public constructor creates it; the deserialization constructor reads it back from
        /// the stream.
        /// </summary>
        private IntervalRange m_IntervalRange;
        /// <summary>
        /// A field initializer, so it runs in both constructors and deserialized instances also get
        /// an invoker. Every IViMultiStateInterval member asks it whether to re-dispatch the call.
        /// </summary>
        private torneTec.Common.Automation.STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();

        /// <summary>
        /// Builds the range with this interval as its argument before RegisterEvents runs, so the
        /// range already exists when the event hookup happens.
        /// </summary>
        public MultiStateInterval(MultiStateIntervals owner)
            : base(owner)
        {
            m_IntervalRange = new IntervalRange(this);
            RegisterEvents();
        }

        /// <summary>
        /// Restores state stored by GetObjectData; the "IntervalRange" key must match the one
        /// written there. Unlike the public constructor, this one does not call RegisterEvents.
        /// </summary>
        protected MultiStateInterval(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            m_IntervalRange = (IntervalRange)info.GetValue("IntervalRange", typeof(IntervalRange));
        }

        /// <summary>
        /// Disposes the base first, then unhooks the range's events through the null-checked
        /// UnRegisterEvents.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            UnRegisterEvents();
        }

        /// <summary>
        /// Hidden from the property grid. Callers get the live range object, not a copy of its
        /// values.
        /// </summary>
        [Browsable(false)]
        public IntervalRange Range { get { return this.m_IntervalRange; } }

        /// <summary>
        /// Forwards the grid's active-state notification to the range only; the Led, Message,
        /// Picture and Sound parts are not told here.
        /// </summary>
        internal void OnActiveStateChanged(PropertyGrid.ActiveStateChangedEventArgs e)
        {
            this.m_IntervalRange.OnActiveStateChanged(e);
        }

        /// <summary>
        /// Builds a label from the resource prefix and this interval's position in the owner. For
        /// example, at index 2 the result is the prefix followed by "[2]".
        /// </summary>
        public override string ToString()
        {
            string result = stateString + "[";
            result += Owner.GetIndex(this);
            result += "]";
            return result;
        }

        /// <summary>
        /// Joins five parts with commas in this fixed order: range, Led, Message, Picture, Sound.
        /// SetIntervalAsString's 18-field branch slices the line in the same order, so changing
        /// this order means changing the slice offsets there too.
        /// </summary>
        internal string GetIntervalAsString()
        {
            string result = m_IntervalRange.GetPropertiesAsString();
            result += "," + this.Led.GetPropertiesAsString();
            result += "," + this.Message.GetPropertiesAsString();
            result += "," + this.Picture.GetPropertiesAsString();
            result += "," + this.Sound.GetPropertiesAsString();
            return result;
        }

        /// <summary>
        /// Accepts two line shapes, chosen by field count. A 5-field line carries four range fields
        /// and a message text. An 18-field line carries all five parts. Any other count returns
        /// false and changes nothing.
        /// </summary>
        internal bool SetIntervalAsString(string intervalTextRead)
        {
            bool valid = false;
            // A line with 4 commas yields 5 fields and one with 17 commas yields 18. Empty fields
            // between adjacent commas still count.
            string[] actualLineSplit = regexComma.Split(intervalTextRead);

            // Short form: fields 0 to 3 go to the range and field 4 becomes the message text.
            if (actualLineSplit.Length == 5)
            {
                string[] rangeSplit = new string[4];
                // ConstrainedCopy either copies all four elements or none; here the source length
                // is already known to be 5, so the copy cannot run past it.
                Array.ConstrainedCopy(actualLineSplit, 0, rangeSplit, 0, 4);

                valid = m_IntervalRange.SetPropertiesAsString(rangeSplit);
                // Runs whether or not the range parse succeeded, so the message text is replaced
                // even when the method returns false.
                this.Message.Text = actualLineSplit[4];
            }
            // Full form, sliced by offset: 0 to 5 range (6), 6 to 7 Led (2), 8 to 10 Message (3),
            // 11 to 14 Picture (4), 15 to 17 Sound (3). These sum to 18.
            if (actualLineSplit.Length == 18)
            {
                string[] rangeSplit = new string[6];
                Array.ConstrainedCopy(actualLineSplit, 0, rangeSplit, 0, 6);
                string[] ledSplit = new string[2];
                Array.ConstrainedCopy(actualLineSplit, 6, ledSplit, 0, 2);
                string[] messageSplit = new string[3];
                Array.ConstrainedCopy(actualLineSplit, 8, messageSplit, 0, 3);
                string[] pictureSplit = new string[4];
                Array.ConstrainedCopy(actualLineSplit, 11, pictureSplit, 0, 4);
                string[] soundSplit = new string[3];
                Array.ConstrainedCopy(actualLineSplit, 15, soundSplit, 0, 3);

                // Parts are applied in the order Message, Led, Picture, Sound, and then the range.
                // The chain stops at the first part that returns false, but the parts already
                // applied keep their new values.
                valid = this.Message.SetPropertiesAsString(messageSplit);
                if (valid)
                {
                    valid = this.Led.SetPropertiesAsString(ledSplit);
                }
                if (valid)
                {
                    valid = this.Picture.SetPropertiesAsString(pictureSplit);
                }
                if (valid)
                {
                    valid = this.Sound.SetPropertiesAsString(soundSplit);
                }
                if (valid)
                {
                    // The range is parsed last, so it stays unchanged whenever any of the display
                    // parts rejected its fields.
                    valid = m_IntervalRange.SetPropertiesAsString(rangeSplit);
                }
            }
            // False for unsupported field counts or any failed part; otherwise the result of the
            // last parse that ran.
            return valid;
        }

        /// <summary>
        /// Adds nothing to the base registration. The range's own events are undone separately in
        /// UnRegisterEvents.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        #region public functions

        /// <summary>
        /// Delegates the recalculation entirely to the range with the given conversion mode; no
        /// other part of the interval is touched.
        /// </summary>
        public void CalculateRangeValues(ValueConversionMode mode)
        {
            m_IntervalRange.CalculateRangeValues(mode);
        }

        #endregion

        #region private meths

        /// <summary>
        /// Null-checked because the range comes from the stream in the deserialization constructor,
        /// and this is reached from both Dispose and Remove.
        /// </summary>
        private void UnRegisterEvents()
        {
            if (m_IntervalRange != null)
            {
                m_IntervalRange.UnRegisterEvents();
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// The base part is initialized before the range, and the range reads only the reader's
        /// Range sub-reader.
        /// </summary>
        internal override void InitializeFromReader(IntervalReader intervalReader)
        {
            base.InitializeFromReader(intervalReader);
            m_IntervalRange.InitializeFromReader(intervalReader.Range);
        }

        #endregion

        #region IZOrderInternal Members

        /// <summary>
        /// Moving down means a higher index. No bounds check happens here: for the last interval
        /// the target is Count, and Owner.MoveInterval receives it as is.
        /// </summary>
        void IZOrderInternal.MoveDown()
        {
            int index = Owner.GetIndex(this);
            Owner.MoveInterval(index, index + 1);
        }
        /// <summary>
        /// Targets the last index. For example, with 4 intervals and this one at index 1, it moves
        /// from 1 to 3.
        /// </summary>
        void IZOrderInternal.MoveToBottom()
        {
            int index = Owner.GetIndex(this);
            Owner.MoveInterval(index, Owner.Count - 1);
        }
        /// <summary>
        /// Targets index 0, the top of the order.
        /// </summary>
        void IZOrderInternal.MoveToTop()
        {
            int index = Owner.GetIndex(this);
            Owner.MoveInterval(index, 0);
        }
        /// <summary>
        /// Moving up means a lower index; for the first interval the target passed on is -1.
        /// </summary>
        void IZOrderInternal.MoveUp()
        {
            int index = Owner.GetIndex(this);
            Owner.MoveInterval(index, index - 1);
        }

        #endregion

		/// <summary>
		/// Writes the base data, a version number of 1 and the range under "IntervalRange". The
		/// deserialization constructor reads only the range key back.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("MultiStateIntervalVersion", 1, typeof(int));
			info.AddValue("IntervalRange", m_IntervalRange, typeof(IntervalRange));
		}

        /// <summary>
        /// Unhooks the range's events before the owner drops this interval, then raises the owner's
        /// change notification. It returns true in every case that reaches the end.
        /// </summary>
        bool IMultiStateIntervalInternal.Remove()
        {
            UnRegisterEvents();
            Owner.RemoveInterval(this);
            Owner.FirePropertyChanged();
            return true;
        }

        #region IRangeBaseInternal

        /// <summary>
        /// The four range values below forward straight to m_IntervalRange with no validation or
        /// conversion of their own.
        /// </summary>
        double IRangeBaseInternal.RangeMaxConverted
        {
            get { return m_IntervalRange.RangeMaxConverted; }
            set { m_IntervalRange.RangeMaxConverted = value; }
        }

        double IRangeBaseInternal.RangeMaxSource
        {
            get { return m_IntervalRange.RangeMaxSource; }
            set { m_IntervalRange.RangeMaxSource = value; }
        }

        double IRangeBaseInternal.RangeMinConverted
        {
            get { return m_IntervalRange.RangeMinConverted; }
            set { m_IntervalRange.RangeMinConverted = value; }
        }

        double IRangeBaseInternal.RangeMinSource
        {
            get { return m_IntervalRange.RangeMinSource; }
            set { m_IntervalRange.RangeMinSource = value; }
        }

        /// <summary>
        /// The include flags likewise read and write the range's flags directly.
        /// </summary>
        bool IRangeIncludeMinMaxInternal.IncludeMax
        {
            get { return m_IntervalRange.IncludeMax; }
            set { m_IntervalRange.IncludeMax = value; }
        }

        bool IRangeIncludeMinMaxInternal.IncludeMin
        {
            get { return m_IntervalRange.IncludeMin; }
            set { m_IntervalRange.IncludeMin = value; }
        }

        #endregion


        #region custom provider implementations

        /// <summary>
        /// The range's provider is exposed for the custom grid. The setter discards the value, so
        /// the getter always returns the range's current provider.
        /// </summary>
        [Browsable(false)]
        public ButtonCellConfigProvider IncludeMin
        {
            get { return m_IntervalRange.IncludeMinProvider; }
            set { }
        }

        /// <summary>
        /// Same pattern as IncludeMin: the range's max provider is returned and assignments are
        /// ignored.
        /// </summary>
        [Browsable(false)]
        public ValuePairConfigProvider RangeMax
        {
            get { return m_IntervalRange.MaxProvider; }
            set { }
        }

        /// <summary>
        /// Returns the range's min provider; the empty setter ignores assignments.
        /// </summary>
        [Browsable(false)]
        public ValuePairConfigProvider RangeMin
        {
            get { return m_IntervalRange.MinProvider; }
            set { }
        }
        /// <summary>
        /// Returns the range's include-max provider; assignments are ignored like the other three.
        /// </summary>
        [Browsable(false)]
        public ButtonCellConfigProvider IncludeMax
        {
            get { return m_IntervalRange.IncludeMaxProvider; }
            set { }
        }
        /// <summary>
        /// Every property-grid interface below routes its IncludeMin, RangeMin, RangeMax and
        /// IncludeMax to the four public properties above. Assigning through any of these
        /// interfaces therefore has no effect.
        /// </summary>
        ButtonCellConfigProvider IPropertyGridIntervalCustom.IncludeMin
        {
            get
            {
                return IncludeMin;
            }
            set
            {
                IncludeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalCustom.RangeMin
        {
            get
            {
                return RangeMin;
            }
            set
            {
                RangeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalCustom.RangeMax
        {
            get
            {
                return RangeMax;
            }
            set
            {
                RangeMax = value;
            }
        }

        ButtonCellConfigProvider IPropertyGridIntervalCustom.IncludeMax
        {
            get
            {
                return IncludeMax;
            }
            set
            {
                IncludeMax = value;
            }
        }

        /// <summary>
        /// Gives the custom grid this same object as the source of the shared interval properties.
        /// </summary>
        MultiStateIntervalBase IPropertyGridIntervalCustom.IntervalProperties
        {
            get { return this; }
        }

        /// <summary>
        /// The LED-only grid view exposes the same four range providers, plus the LED color.
        /// </summary>
        ButtonCellConfigProvider IPropertyGridIntervalLed.IncludeMin
        {
            get
            {
                return IncludeMin;
            }
            set
            {
                IncludeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalLed.RangeMin
        {
            get
            {
                return RangeMin;
            }
            set
            {
                RangeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalLed.RangeMax
        {
            get
            {
                return RangeMax;
            }
            set
            {
                RangeMax = value;
            }
        }

        ButtonCellConfigProvider IPropertyGridIntervalLed.IncludeMax
        {
            get
            {
                return IncludeMax;
            }
            set
            {
                IncludeMax = value;
            }
        }

        /// <summary>
        /// Reads and writes the inherited Led part's color directly.
        /// </summary>
        Color IPropertyGridIntervalLed.LedColor
        {
            get
            {
                return Led.Color;
            }
            set
            {
                Led.Color = value;
            }
        }

        /// <summary>
        /// The LED-and-text view repeats the range providers and adds both the LED color and the
        /// message text.
        /// </summary>
        ButtonCellConfigProvider IPropertyGridIntervalLedAndText.IncludeMin
        {
            get
            {
                return IncludeMin;
            }
            set
            {
                IncludeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalLedAndText.RangeMin
        {
            get
            {
                return RangeMin;
            }
            set
            {
                RangeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalLedAndText.RangeMax
        {
            get
            {
                return RangeMax;
            }
            set
            {
                RangeMax = value;
            }
        }

        ButtonCellConfigProvider IPropertyGridIntervalLedAndText.IncludeMax
        {
            get
            {
                return IncludeMax;
            }
            set
            {
                IncludeMax = value;
            }
        }

        Color IPropertyGridIntervalLedAndText.LedColor
        {
            get
            {
                return Led.Color;
            }
            set
            {
                Led.Color = value;
            }
        }

        /// <summary>
        /// Maps the grid's text column onto the inherited Message part.
        /// </summary>
        string IPropertyGridIntervalLedAndText.Text
        {
            get
            {
                return Message.Text;
            }
            set
            {
                Message.Text = value;
            }
        }

        /// <summary>
        /// The text-only view exposes the range providers and the message text, without any LED
        /// member.
        /// </summary>
        ButtonCellConfigProvider IPropertyGridIntervalText.IncludeMin
        {
            get
            {
                return IncludeMin;
            }
            set
            {
                IncludeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalText.RangeMin
        {
            get
            {
                return RangeMin;
            }
            set
            {
                RangeMin = value;
            }
        }

        ValuePairConfigProvider IPropertyGridIntervalText.RangeMax
        {
            get
            {
                return RangeMax;
            }
            set
            {
                RangeMax = value;
            }
        }

        ButtonCellConfigProvider IPropertyGridIntervalText.IncludeMax
        {
            get
            {
                return IncludeMax;
            }
            set
            {
                IncludeMax = value;
            }
        }

        string IPropertyGridIntervalText.Text
        {
            get
            {
                return Message.Text;
            }
            set
            {
                Message.Text = value;
            }
        }

        #endregion

        #region IViMultiStateInterval Members

        /// <summary>
        /// Every COM member here follows the same pattern. If the invoker says a re-dispatch is
        /// needed, it builds a delegate to this same explicit member and runs it through the
        /// invoker. Otherwise it does the work directly, inside an AutomationFlag scope and behind
        /// an Owner.IsValid check.
        /// </summary>
        IViSound IViMultiStateInterval.Sound
        {
            get
            {
                // On this branch no state is read directly; the result comes back from
                // m_STAInvoker.Call.
                if (m_STAInvoker.InvokeRequired)
                {
                    // CreateDelegate binds by the explicit-implementation method name, which
                    // includes the interface's full namespace. Renaming the interface, its
                    // namespace or this accessor makes CreateDelegate throw ArgumentException at
                    // run time.
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<IViSound> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<IViSound>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<IViSound>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_Sound");
                    return m_STAInvoker.Call<IViSound>(callWrapper);
                }
                else
                {
                    // The flag object is disposed when the block exits, including when the
                    // COMException below is thrown.
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        // When the owner collection is no longer valid, COM callers get a
                        // COMException instead of data.
                        if (Owner.IsValid)
                        {
                            // Goes through the internal interface to the Sound part held by the
                            // base class.
                            return ((IMultiStateIntervalBaseInternal)this).Sound;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern as Sound, returning the base class's Picture part.
        /// </summary>
        IViMultiStatePicture IViMultiStateInterval.Picture
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The method name string must match this accessor's explicit-implementation
                    // name exactly.
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMultiStatePicture> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMultiStatePicture>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMultiStatePicture>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_Picture");
                    return m_STAInvoker.Call<IViMultiStatePicture>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IMultiStateIntervalBaseInternal)this).Picture;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern, returning the base class's Led part.
        /// </summary>
        IViLed IViMultiStateInterval.Led
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<IViLed> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<IViLed>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<IViLed>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_Led");
                    return m_STAInvoker.Call<IViLed>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IMultiStateIntervalBaseInternal)this).Led;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern, returning the base class's Message part.
        /// </summary>
        IViMessage IViMultiStateInterval.Message
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMessage> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMessage>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<IViMessage>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_Message");
                    return m_STAInvoker.Call<IViMessage>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IMultiStateIntervalBaseInternal)this).Message;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the range's IncludeMax flag through IRangeIncludeMinMaxInternal, which
        /// in turn forwards to m_IntervalRange.
        /// </summary>
        bool IViMultiStateInterval.IncludeMax
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_IncludeMax");
                    return m_STAInvoker.Call<bool>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeIncludeMinMaxInternal)this).IncludeMax;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // The setter uses the void wrapper type and passes the value on to the re-dispatched
            // call, so the same set accessor runs again with the same argument.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_IncludeMax");
                    m_STAInvoker.Call<bool>(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeIncludeMinMaxInternal)this).IncludeMax = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors IncludeMax for the range's IncludeMin flag, using the same getter and setter
        /// dispatch.
        /// </summary>
        bool IViMultiStateInterval.IncludeMin
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_IncludeMin");
                    return m_STAInvoker.Call<bool>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeIncludeMinMaxInternal)this).IncludeMin;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_IncludeMin");
                    m_STAInvoker.Call<bool>(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeIncludeMinMaxInternal)this).IncludeMin = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chain on the direct path: COM accessor, then IRangeBaseInternal, then m_IntervalRange.
        /// Each hop passes the value unchanged.
        /// </summary>
        double IViMultiStateInterval.RangeMinSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_RangeMinSource");
                    return m_STAInvoker.Call<double>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeBaseInternal)this).RangeMinSource;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // The setter re-dispatches with the value when needed. On the direct path it writes
            // only after the validity check passes.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_RangeMinSource");
                    m_STAInvoker.Call<double>(callWrapper, value);
                }
                else
                {
                    using(new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeBaseInternal)this).RangeMinSource = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same chain as RangeMinSource, for the upper source bound.
        /// </summary>
        double IViMultiStateInterval.RangeMaxSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_RangeMaxSource");
                    return m_STAInvoker.Call<double>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeBaseInternal)this).RangeMaxSource;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_RangeMaxSource");
                    m_STAInvoker.Call<double>(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeBaseInternal)this).RangeMaxSource = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same chain for the converted lower bound.
        /// </summary>
        double IViMultiStateInterval.RangeMinConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_RangeMinConverted");
                    return m_STAInvoker.Call<double>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeBaseInternal)this).RangeMinConverted;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_RangeMinConverted");
                    m_STAInvoker.Call<double>(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeBaseInternal)this).RangeMinConverted = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same chain for the converted upper bound.
        /// </summary>
        double IViMultiStateInterval.RangeMaxConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.get_RangeMaxConverted");
                    return m_STAInvoker.Call<double>(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            return ((IRangeBaseInternal)this).RangeMaxConverted;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.set_RangeMaxConverted");
                    m_STAInvoker.Call<double>(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid)
                        {
                            ((IRangeBaseInternal)this).RangeMaxConverted = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once the owner check passes, the result comes from the internal Remove, which unhooks
        /// events, detaches this interval from the owner and returns true.
        /// </summary>
        bool IViMultiStateInterval.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViMultiStateInterval.Remove");
                return m_STAInvoker.Call<bool>(callWrapper);
            }
            else
            {
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateIntervalInternal)this).Remove();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The void wrapper takes no arguments; on the direct path the call ends in
        /// Owner.MoveInterval with index plus one.
        /// </summary>
        void IViMultiStateInterval.MoveDown()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViMultiStateInterval.MoveDown");
                m_STAInvoker.Call(callWrapper);
            }
            else
            {
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        ((IZOrderInternal)this).MoveDown();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Ends in Owner.MoveInterval with index minus one after the validity check.
        /// </summary>
        void IViMultiStateInterval.MoveUp()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViMultiStateInterval.MoveUp");
                m_STAInvoker.Call(callWrapper);
            }
            else
            {
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        ((IZOrderInternal)this).MoveUp();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Ends in a move to index 0 after the validity check.
        /// </summary>
        void IViMultiStateInterval.MoveToTop()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViMultiStateInterval.MoveToTop");
                m_STAInvoker.Call(callWrapper);
            }
            else
            {
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        ((IZOrderInternal)this).MoveToTop();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Ends in a move to the owner's last index after the validity check.
        /// </summary>
        void IViMultiStateInterval.MoveToBottom()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid callWrapper = (torneTec.Common.Automation.STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViMultiStateInterval.MoveToBottom");
                m_STAInvoker.Call(callWrapper);
            }
            else
            {
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        ((IZOrderInternal)this).MoveToBottom();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion
    }
}
