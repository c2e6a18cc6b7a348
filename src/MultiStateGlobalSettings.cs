using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.UITypeEditors;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Represents the global settings of the multistate display.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The global settings for the multistate display contain an instance
    /// of the <see cref="MultiStateLayoutSettings" />, an instance of the
    /// <see cref="MultiStateLedSettings" /> and an instance of the
    /// <see cref="MultiStateTextSettings" />, whereby the class
    /// MultiStateLayoutSettings contains properties for setting the
    /// arrangement of LEDs and the value of a text display element, the class
    /// MultiStateLedSettings contains properties for selecting and setting the
    /// LEDs and the class MultiStateTextSettings contains properties for
    /// setting the format of the value text.
    /// In this object model, the global settings additionally contains the
    /// owner <see cref="MultiStateDisplayOpElt" /> as an unique identifier.
    /// </para>
    /// <para>
    /// The global settings can be set up at instrument-level (to transfer them
    /// to other instruments during instrument configuration) and at
    /// MultiStateDisplayOpElt-level.
    /// </para>
    /// </remarks>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IViMultiStateGlobalSettings))]
    [ComVisible(true)]
    public class MultiStateGlobalSettings
        : IMultiStateGlobalSettingsInternal, ISerializable, IDeserializationCallback, INotifyPropertyChanged, IViMultiStateGlobalSettings
    {
        private MultiStateLayoutSettings m_MultiStateLayoutSettings;
        private MultiStateLedSettings m_MultiStateLedSettings;
        private MultiStateTextSettings m_MultiStateTextSettings;
        private MultiStateDisplayOpElt m_Owner;

        /// <summary>
        /// Initialization constructor
        /// </summary>
        internal MultiStateGlobalSettings(MultiStateDisplayOpElt owner)
        {
            // The owner is stored before the child settings are built, because each child receives
            // this instance.
            m_Owner = owner;
            m_MultiStateLayoutSettings = new MultiStateLayoutSettings(this);
            m_MultiStateLedSettings = new MultiStateLedSettings(this);
            m_MultiStateTextSettings = new MultiStateTextSettings(this);
            // Only layout changes are forwarded. LED and text settings are not subscribed here.
            RegisterEvents();
        }

        /// <overloads>
        /// Initializes a new instance of the <see cref="MultiStateGlobalSettings">MultiStateGlobalSettings</see> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiStateGlobalSettings">MultiStateGlobalSettings</see> class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MultiStateGlobalSettings(SerializationInfo info, StreamingContext context)
        {
            // The events are not hooked up here. OnDeserialization does it after the whole object
            // graph has been restored.
            m_MultiStateLayoutSettings = 
                (MultiStateLayoutSettings)info.GetValue("LayoutSettings", typeof(MultiStateLayoutSettings));
            m_MultiStateLedSettings =
                (MultiStateLedSettings)info.GetValue("LedSettings", typeof(MultiStateLedSettings));
            m_MultiStateTextSettings =
                (MultiStateTextSettings)info.GetValue("TextSettings", typeof(MultiStateTextSettings));
            m_Owner =
                (MultiStateDisplayOpElt)info.GetValue("Owner", typeof(MultiStateDisplayOpElt));
        }

        /// <summary>
        /// This depends on Owner. The deserialization constructor sets it only from the stored
        /// "Owner" value.
        /// </summary>
        internal bool IsValid
        {
            get { return Owner.IsValid; }
        }

        /// <summary>
        /// Gets the multistate display that is using the instance of this class.
        /// </summary>
        /// <value>
        /// The unique identifier of this instance of multistate display global settings.
        /// </value>
        [Browsable(false)]
        public MultiStateDisplayOpElt Owner
        {
            get { return m_Owner; }
        }

        /// <summary>
        /// Calculates the bounds of the multistate display.
        /// </summary>
        /// <param name="bounds">
        /// The overall size of the multistate display.
        /// </param>
        /// <remarks>
        /// The values calculated by this method are used by the renderer to
        /// paint the display and the text.
        /// </remarks>
        internal void CalculateBounds(Rectangle bounds)
        {
            // Only the LedAndText and Custom modes use the layout settings. The single-part
            // modes give that part the whole area and the other part Rectangle.Empty.
            switch (this.Owner.DisplayMode)
            {
                case MultiStateDisplayModeConstants.MultiStateDisplayModeLed:
                    m_MultiStateLedSettings.Bounds = bounds;
                    m_MultiStateTextSettings.Bounds = Rectangle.Empty;
                    break;

                case MultiStateDisplayModeConstants.MultiStateDisplayModeText:
                    m_MultiStateLedSettings.Bounds = Rectangle.Empty;
                    m_MultiStateTextSettings.Bounds = bounds;
                    break;

                case MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText:
                case MultiStateDisplayModeConstants.MultiStateDisplayModeCustom:
                    // The ratio is a whole-number percent for the text part. Products are divided
                    // by 100 with integer division, which truncates.
                    int ratio = m_MultiStateLayoutSettings.PercentualTextToLedRatio;
                    switch (m_MultiStateLayoutSettings.Mode)
                    {
                        // Full overlays both parts on the full bounds, and the ratio is not
                        // applied.
                        case MultiStateLayoutConstants.msstMultiStateLayoutFull:
                            this.m_MultiStateLedSettings.Bounds = bounds;
                            this.m_MultiStateTextSettings.Bounds = bounds;
                            break;

                        case MultiStateLayoutConstants.msstMultiStateLayoutTextTop:
                            // The text part must be assigned before the LED part, because the LED
                            // rectangle is placed at the text rectangle's Bottom. Example: bounds
                            // (0,0,100,200) with a ratio of 30 gives text (0,0,100,60) and LED
                            // (0,60,100,140).
                            this.m_MultiStateTextSettings.Bounds =
                                new Rectangle(
                                    bounds.Location, new Size(bounds.Width, (bounds.Height * ratio) / 100));
                            // Rectangle is a struct, so the current LED bounds are copied, edited
                            // and written back as a whole; setting X or Y on the property itself
                            // would only change a temporary copy.
                            Rectangle lowerLedBounds = this.m_MultiStateLedSettings.Bounds;
                            lowerLedBounds.X = this.m_MultiStateTextSettings.Bounds.X;
                            lowerLedBounds.Y = this.m_MultiStateTextSettings.Bounds.Bottom;
                            lowerLedBounds.Width = bounds.Width;
                            // The LED height is the remainder rather than a second percentage, so
                            // integer truncation never leaves a gap. A height of 201 at 30 gives
                            // 60 for the text and 141 for the LED.
                            lowerLedBounds.Height = bounds.Height - this.m_MultiStateTextSettings.Bounds.Height;
                            this.m_MultiStateLedSettings.Bounds = lowerLedBounds;
                            break;

                        case MultiStateLayoutConstants.msstMultiStateLayoutTextRight:
                            {
                                // Here the ratio is the text share, so the LED takes 100 minus the
                                // ratio. Width 200 at ratio 30 gives an LED width of 140 and text
                                // (140,0,60,h).
                                this.m_MultiStateLedSettings.Bounds =
                                    new Rectangle(bounds.Location, new Size((bounds.Width * (100 - ratio)) / 100, bounds.Height));
                                Rectangle rightTextBounds = this.m_MultiStateTextSettings.Bounds;
                                rightTextBounds.X = this.m_MultiStateLedSettings.Bounds.Right;
                                rightTextBounds.Y = this.m_MultiStateLedSettings.Bounds.Y;
                                // The text width is what is left of the full width, so both parts
                                // always add up to bounds.Width.
                                rightTextBounds.Width = bounds.Width - this.m_MultiStateLedSettings.Bounds.Width;
                                rightTextBounds.Height = bounds.Height;
                                this.m_MultiStateTextSettings.Bounds = rightTextBounds;
                            }
                            break;

                        case MultiStateLayoutConstants.msstMultiStateLayoutTextLeft:
                            {
                                // Width 200 at ratio 30 gives text (0,0,60,h). The LED then starts
                                // at the text's Right edge with the remaining 140.
                                this.m_MultiStateTextSettings.Bounds =
                                    new Rectangle(bounds.Location, new Size((bounds.Width * ratio) / 100, bounds.Height));
                                Rectangle rightLedBounds = this.m_MultiStateLedSettings.Bounds;
                                rightLedBounds.X = this.m_MultiStateTextSettings.Bounds.Right;
                                rightLedBounds.Y = this.m_MultiStateTextSettings.Bounds.Y;
                                rightLedBounds.Width = bounds.Width - this.m_MultiStateTextSettings.Bounds.Width;
                                rightLedBounds.Height = bounds.Height;
                                this.m_MultiStateLedSettings.Bounds = rightLedBounds;
                            }
                            break;

                        case MultiStateLayoutConstants.msstMultiStateLayoutTextBottom:
                            {
                                // The LED sits on top with (100 - ratio) percent of the height.
                                // The text below gets the rest, starting at the LED's Bottom.
                                this.m_MultiStateLedSettings.Bounds =
                                    new Rectangle(bounds.Location,
                                                  new Size(bounds.Width, ((100 - ratio) * bounds.Height) / 100));
                                Rectangle lowerTextBounds = this.m_MultiStateTextSettings.Bounds;
                                lowerTextBounds.X = this.m_MultiStateLedSettings.Bounds.X;
                                lowerTextBounds.Y = this.m_MultiStateLedSettings.Bounds.Bottom;
                                lowerTextBounds.Width = bounds.Width;
                                lowerTextBounds.Height = bounds.Height - this.m_MultiStateLedSettings.Bounds.Height;
                                this.m_MultiStateTextSettings.Bounds = lowerTextBounds;
                            }
                            break;
                    }
                    break;
            }
        }

        private void RegisterEvents()
        {
            m_MultiStateLayoutSettings.PropertyChanged += new PropertyChangedEventHandler(m_MultiStateLayoutSettings_PropertyChanged);
        }

        /// <summary>
        /// This detaches the handler added by RegisterEvents, so the layout settings no longer hold
        /// a reference back to this instance through the event.
        /// </summary>
        internal void UnRegisterEvents()
        {
            m_MultiStateLayoutSettings.PropertyChanged -= m_MultiStateLayoutSettings_PropertyChanged;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void m_MultiStateLayoutSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The layout's own property name is passed through unchanged, and the sender becomes
            // this instance.
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Gets the multistate display layout settings.
        /// </summary>
        /// <value>
        /// The multistate display layout settings.
        /// </value>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LAYOUTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), Editor(typeof(LayoutUITypeEditor), typeof(UITypeEditor)), LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LAYOUTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), HelpIDAttribute(503423026)]
        public MultiStateLayoutSettings Layout
        {
            get { return m_MultiStateLayoutSettings; }
        }

        /// <summary>
        /// Gets the multistate display led settings.
        /// </summary>
        /// <value>
        /// The multistate display led settings.
        /// </value>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpIDAttribute(503423027)]
        public MultiStateLedSettings Led
        {
            get { return m_MultiStateLedSettings; }
        }

        /// <summary>
        /// Gets the multistate display text settings.
        /// </summary>
        /// <value>
        /// The multistate display text settings.
        /// </value>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument"), LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpIDAttribute(503423028)]
        public MultiStateTextSettings Text
        {
            get { return m_MultiStateTextSettings; }
        }

        /// <summary>
        /// Serialization of the current instance
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names written here must match the ones read by the serialization
            // constructor.
            info.AddValue("MultiStateGlobalSettingsVersion", 1);
            info.AddValue("LayoutSettings", this.m_MultiStateLayoutSettings, typeof (MultiStateLayoutSettings));
            info.AddValue("LedSettings", this.m_MultiStateLedSettings, typeof(MultiStateLedSettings));
            info.AddValue("TextSettings", this.m_MultiStateTextSettings, typeof(MultiStateTextSettings));
            // The owner is serialized as part of this object's graph, and the constructor reads it
            // back under the same key.
            info.AddValue("Owner", this.m_Owner, typeof(MultiStateDisplayOpElt));
        }

        #region Interface
        /// <summary>
        /// Layout
        /// </summary>
        IViMultiStateLayoutSettings IMultiStateGlobalSettingsInternal.TextAndLedAlignment
        {
            get { return this.Layout; }
        }

        /// <summary>
        /// Led
        /// </summary>
        IViMultiStateLedSettings IMultiStateGlobalSettingsInternal.Led
        {
            get { return this.Led; }
        }

        /// <summary>
        /// Text
        /// </summary>
        IViMultiStateTextSettings IMultiStateGlobalSettingsInternal.Text
        {
            get { return this.Text; }
        }
        #endregion

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        internal void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the change is silently ignored.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <exclude />
        public void OnDeserialization(object sender)
        {
            // Event subscriptions are not serialized, so the forwarding of layout changes has to
            // be re-established after deserialization. Without this, a restored instance would
            // raise no PropertyChanged for layout edits.
            RegisterEvents();
        }

        #region Automation Interface
        /// <summary>
        /// Each instance has its own invoker. It is created by a field initializer, which also runs
        /// on the deserialization path.
        /// </summary>
        STAInvoker m_STAInvoker = new STAInvoker();

        IViMultiStateLayoutSettings IViMultiStateGlobalSettings.TextAndLedAlignment
        {
            get
            {
                // Direct Interface calls need to run on STA thread and block other threads by AutomationFlag
                if (m_STAInvoker.InvokeRequired)
                {
                    // When called off the STA thread, the same interface getter is re-entered on
                    // the STA thread through the invoker, and its result is returned.
                    return m_STAInvoker.Call(new STACallWrapper<IViMultiStateLayoutSettings>(() => ((IViMultiStateGlobalSettings)this).TextAndLedAlignment));
                }
                // The flag stays set for the rest of the call and is released by the using block,
                // even when the exception below is thrown.
                using (new AutomationFlag(true))
                {
                    if (this.Owner.IsValid)
                    {
                        // This goes through the internal interface, which returns the same Layout
                        // object that the public property exposes.
                        return ((IMultiStateGlobalSettingsInternal)this).TextAndLedAlignment;
                    }
                    // Script callers get a COMException instead of a settings object when the
                    // owner reports itself invalid.
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IViMultiStateTextSettings IViMultiStateGlobalSettings.Text
        {
            get
            {
                // Direct Interface calls need to run on STA thread and block other threads by AutomationFlag
                if (m_STAInvoker.InvokeRequired)
                {
                    // Like TextAndLedAlignment, this marshals to the STA thread first and then
                    // checks the owner under the automation flag.
                    return m_STAInvoker.Call(new STACallWrapper<IViMultiStateTextSettings>(() => ((IViMultiStateGlobalSettings)this).Text));
                }
                using (new AutomationFlag(true))
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStateGlobalSettingsInternal)this).Text;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IViMultiStateLedSettings IViMultiStateGlobalSettings.Led
        {
            get
            {
                // Direct Interface calls need to run on STA thread and block other threads by AutomationFlag
                if (m_STAInvoker.InvokeRequired)
                {
                    // Like TextAndLedAlignment, this marshals to the STA thread first and then
                    // checks the owner under the automation flag.
                    return m_STAInvoker.Call(new STACallWrapper<IViMultiStateLedSettings>(() => ((IViMultiStateGlobalSettings)this).Led));
                }
                using (new AutomationFlag(true))
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStateGlobalSettingsInternal)this).Led;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }
        #endregion
    }
}
