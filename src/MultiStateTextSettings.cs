/*
 * Holds the text options of a multi-state display instrument: alignment, value display, word wrap
 * and font. Automation accessors that are called off the apartment thread are re-dispatched
 * through STAInvoker to themselves, then checked against Owner.IsValid and forwarded through the
 * internal interface to the public setters. Those setters store the value, invalidate the owner
 * and raise PropertyChanged. The font lives in a TextFontWrapper that is subscribed to together
 * with the instrument's EndDeleting and is released on deletion. After binary deserialization,
 * OnDeserialization must run before the font wrapper and the event subscriptions exist.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments;
using System.ComponentModel;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Settings for text which can be displayed on the MultiState display instrument.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(torneTec.Visualization.Automation.IViMultiStateTextSettings))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MultiStateTextSettings : IViMultiStateTextSettings, IMultiStateTextSettingsInternal, ISerializable, INotifyPropertyChanged, IDeserializationCallback
    {
        /// <summary>
        /// Decides per call whether the caller is on the required thread. Each automation accessor
        /// below checks InvokeRequired and, if it is set, re-enters itself through Call with a
        /// delegate bound by its full explicit-interface method name.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// This is the default for new settings; the serialization constructor overwrites it from
        /// the archive.
        /// </summary>
        private AlignmentConstants m_AlignmentConstants = AlignmentConstants.vicMiddleMiddle;
        private Boolean m_DisplayValue;
        /// <summary>
        /// Wraps the displayed font. It is created in the constructor or in OnDeserialization and
        /// is the source of the FontChanged subscription, so replacing it without unregistering
        /// would leave the old handler attached.
        /// </summary>
        private TextFontWrapper m_Font;
        private Boolean m_WordWrap;
        /// <summary>
        /// Owner.Owner is what gets invalidated and marked modified, and Owner.Owner.Owner is the
        /// instrument whose text font and EndDeleting event are used.
        /// </summary>
        private MultiStateGlobalSettings m_Owner;

        // We have to keep these two since it is required by the InstrumentSerializer to read the
        // archives. We aren't allowed to create custom settings from MFC archives.
        private Rectangle m_Bounds;
        /// <summary>
        /// Holds the font read by the serialization constructor only until OnDeserialization wraps
        /// it into m_Font and sets this back to null.
        /// </summary>
        private Font m_FontFromArchive;

        //-------------------------------------------------------------------------
        // Description: IViMultiStateTextSettings::Font
        // Create Date: 1/23/2006 4:23:15 PM
        IFontWrapper IViMultiStateTextSettings.Font
        {
            get
            {
                // The method name string must match the interface namespace and accessor name
                // exactly, otherwise CreateDelegate throws instead of marshalling the call.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IFontWrapper> d = (STAInvoker.STACallWrapper<IFontWrapper>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IFontWrapper>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.get_Font");
                    return m_STAInvoker.Call(d);
                }

                // The using block disposes the flag on every exit, including when the COMException
                // below is thrown.
                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        // Returns the wrapper itself through the internal interface, not the Font
                        // value that the public property returns.
                        return ((IMultiStateTextSettingsInternal)this).Font;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        //-------------------------------------------------------------------------
        // Description: IViMultiStateTextSettings::DisplayValue
        // Create Date: 1/23/2006 4:23:15 PM
        bool IViMultiStateTextSettings.DisplayValue
        {
            get
            {
                // Follows the same marshal, then validate, then forward pattern as Font, reading
                // the public DisplayValue through the internal interface.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Boolean> d = (STAInvoker.STACallWrapper<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.get_DisplayValue");
                    return this.m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateTextSettingsInternal)this).DisplayValue;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                // The else branch makes sure the local path does not run a second time on the
                // calling thread after the invoker has already performed the assignment.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<Boolean> d = (STAInvoker.STACallWrapperVoid<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.set_DisplayValue");
                    this.m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The assignment goes through the internal interface to the public setter,
                        // which does the invalidation, the modified flag and the PropertyChanged
                        // work.
                        if (Owner.IsValid)
                        {
                            ((IMultiStateTextSettingsInternal)this).DisplayValue = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------------------------
        // Description: IViMultiStateTextSettings::WordWrap
        // Create Date: 1/23/2006 4:23:15 PM
        bool IViMultiStateTextSettings.WordWrap
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Boolean> d = (STAInvoker.STACallWrapper<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.get_WordWrap");
                    return this.m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateTextSettingsInternal)this).WordWrap;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<Boolean> d = (STAInvoker.STACallWrapperVoid<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.set_WordWrap");
                    this.m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The public WordWrap setter has no equality check, so each automation
                        // assignment here, even of the current value, marks the instrument
                        // modified.
                        if (Owner.IsValid)
                        {
                            ((IMultiStateTextSettingsInternal)this).WordWrap = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------------------------
        // Description: IViMultiStateTextSettings::Alignment
        // Create Date: 1/23/2006 4:23:15 PM
        AlignmentConstants IViMultiStateTextSettings.Alignment
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<AlignmentConstants> d = (STAInvoker.STACallWrapper<AlignmentConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<AlignmentConstants>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.get_Alignment");
                    return this.m_STAInvoker.Call(d);
                }

                using (new AutomationFlag(true))
                {
                    if (Owner.IsValid)
                    {
                        return ((IMultiStateTextSettingsInternal)this).Alignment;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<AlignmentConstants> d = (STAInvoker.STACallWrapperVoid<AlignmentConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<AlignmentConstants>), this, "torneTec.Visualization.Automation.IViMultiStateTextSettings.set_Alignment");
                    this.m_STAInvoker.Call(d, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The public setter ignores values that are not defined in
                        // AlignmentConstants, so such an automation write ends without a
                        // COMException and without any change.
                        if (Owner.IsValid)
                        {
                            ((IMultiStateTextSettingsInternal)this).Alignment = value;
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
        /// The owner chain down to the instrument must be non-null, because the constructor reads
        /// the instrument's global text font and subscribes to its EndDeleting event right away.
        /// </summary>
        internal MultiStateTextSettings(MultiStateGlobalSettings owner)
        {
            m_Owner = owner;

            // m_Bounds stays empty here, because it will be set by MultiStateGlobalSettings.CalculateBounds

            m_Font = new TextFontWrapper(m_Owner.Owner.Owner, m_Owner.Owner.Owner.GlobalProperties.TextFont);
            // This must come after the wrapper is created, because RegisterEvents subscribes to
            // m_Font's FontChanged.
            RegisterEvents();
        }

        // !!!! Keep this only for Serialization and NOTHING else !!!!
        // Has to be used by binary formatter
        //-------------------------------------------------------------------------
        // Description: protected constructor for serialization
        // Create Date: 1/20/2006 6:14:51 PM
        protected MultiStateTextSettings(SerializationInfo info, StreamingContext context)
        {
            // Don't use properties here!
            m_AlignmentConstants = (AlignmentConstants)info.GetValue("AlignmentConstants", typeof(AlignmentConstants));
            // These keys match the names written in GetObjectData; renaming one side alone breaks
            // reading streams written by the other.
            m_DisplayValue = info.GetBoolean("DisplayValue");
            // The font is kept raw here, and m_Font stays null with no events registered until
            // OnDeserialization builds the wrapper.
            m_FontFromArchive = (Font)info.GetValue("Font", typeof(Font));
            m_WordWrap = info.GetBoolean("WordWrap");
            // The owner chain is only dereferenced later, in OnDeserialization, and not inside
            // this constructor.
            m_Owner = (MultiStateGlobalSettings)info.GetValue("Owner", typeof(MultiStateGlobalSettings));
        }

        //-------------------------------------------------------------------------
        // Description: RegisterEvents
        // Create Date: 1/20/2006 6:14:36 PM
        private void RegisterEvents()
        {
            ((VisualizationFontWrapper)m_Font).FontChanged += OnFontChanged;
            ((InstrumentCore)m_Owner.Owner.Owner).EndDeleting += OnInstrumentDeleted;
        }

        //-------------------------------------------------------------------------
        // Description: Unregister from all events (called by OnInstrumentDelete)
        // Create Date: 1/20/2006 6:29:17 PM
        private void UnRegisterEvents()
        {
            ((VisualizationFontWrapper)m_Font).FontChanged -= OnFontChanged;
            ((InstrumentCore)m_Owner.Owner.Owner).EndDeleting -= OnInstrumentDeleted;
        }

        //-------------------------------------------------------------------------
        // Description: OnFontChanged
        // Create Date: 1/20/2006 6:36:21 PM
        private void OnFontChanged(object sender, EventArgs e)
        {
            // A font change from the wrapper redraws and notifies but, unlike Alignment,
            // DisplayValue and WordWrap, does not call SetModified.
            m_Owner.Owner.Invalidate();
            FirePropertyChanged("Font");
        }

        //-------------------------------------------------------------------------
        // Description: OnInstrumentDeleted
        // Create Date: 1/20/2006 6:36:53 PM
        private void OnInstrumentDeleted(object sender, EventArgs e)
        {
            // Removing both handlers first means neither the instrument nor the font wrapper keeps
            // a delegate pointing at this object.
            UnRegisterEvents();

            // m_Font stays assigned after disposal; nothing here resets it, so later reads of Font
            // go to a disposed wrapper.
            m_Font.Dispose();
        }

        internal MultiStateGlobalSettings Owner
        {
            get
            {
                return m_Owner;
            }
        }

        /// <summary>
        /// This is plain storage with no invalidation. GetObjectData does not write it, so after
        /// deserialization it is empty until it is set again.
        /// </summary>
        internal Rectangle Bounds
        {
            get
            {
                return m_Bounds;
            }
            set
            {
                m_Bounds = value;
            }
        }

        // Kept for serialization
        //-------------------------------------------------------------------------
        // Description: Gets the object data.
        // Create Date: 1/20/2006 6:50:08 PM
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A version marker written with the data; the serialization constructor does not read
            // it back.
            info.AddValue("MultiStateTextSettingsVersion", 1);

            info.AddValue("Owner", m_Owner, typeof(MultiStateGlobalSettings));
            info.AddValue("AlignmentConstants", m_AlignmentConstants);
            info.AddValue("DisplayValue", m_DisplayValue);
            // Writes the wrapper's underlying Font through the serialization-only interface. On
            // reading, it lands in m_FontFromArchive rather than in m_Font.
            info.AddValue("Font", ((ICustomFontAccessOnlyForSerialization)m_Font).Font);
            info.AddValue("WordWrap", m_WordWrap);
        }

        /// <summary>
        /// Values go through the public setters, so each one invalidates the owner and raises
        /// PropertyChanged; Alignment, DisplayValue and WordWrap also mark it modified.
        /// </summary>
        internal void InitializeFromReader(MessagePropertiesReader textPropertiesReader)
        {
            // If the reader supplies an alignment that is undefined or equal to the current one,
            // the setting stays unchanged and no error is raised.
            Alignment = textPropertiesReader.Alignment;
            DisplayValue = textPropertiesReader.DisplayValue;
            Font = textPropertiesReader.Font;
            WordWrap = textPropertiesReader.WordWrapEnabled;
        }

        [Editor(typeof(CaptionAllignmentUIEditor), typeof(UITypeEditor))]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXT_ALIGNMENT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXT_ALIGNMENT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503423004)]
        [SortOrder(100)]
        public AlignmentConstants Alignment
        {
            get
            {
                return m_AlignmentConstants;
            }
            set
            {
                // Both conditions must hold. Assigning the current value does nothing, and a cast
                // such as (AlignmentConstants)999 is ignored if 999 is not a defined member. Only
                // a defined new value redraws, marks the owner modified and notifies.
                if (((m_AlignmentConstants != value) && Enum.IsDefined(typeof(AlignmentConstants), value)))
                {
                    m_AlignmentConstants = value;

                    // The value is already stored before the redraw request and the event, so
                    // listeners that read Alignment see the new value.
                    m_Owner.Owner.Invalidate();
                    m_Owner.Owner.SetModified();

                    FirePropertyChanged("Alignment");
                }
            }
        }

        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DISPLAYVALUE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DISPLAYVALUE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503423005)]
        [SortOrder(90)]
        public Boolean DisplayValue
        {
            get
            {
                return m_DisplayValue;
            }
            set
            {
                // Assigning the same value raises no event and leaves the modified state
                // untouched.
                if (m_DisplayValue != value)
                {
                    m_DisplayValue = value;
                    m_Owner.Owner.Invalidate();
                    m_Owner.Owner.SetModified();

                    FirePropertyChanged("DisplayValue");
                }
            }
        }

        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_WORDWRAP", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_WORDWRAP", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503423006)]
        [SortOrder(80)]
        public Boolean WordWrap
        {
            get
            {
                return m_WordWrap;
            }
            // Unlike Alignment and DisplayValue, this setter has no equality check, so every
            // assignment redraws, marks the owner modified and raises an event.
            set
            {
                m_WordWrap = value;

                m_Owner.Owner.Invalidate();
                m_Owner.Owner.SetModified();
                FirePropertyChanged("WordWrap");
            }
        }

        //-------------------------------------------------------------------------
        // Description: Instrument (read only)
        // Create Date: 1/20/2006 6:45:02 PM
        private MultiStateDisplayInstrument Instrument
        {
            // Walks from the global settings to its owner and then to the instrument. It yields
            // null when either link is missing or the instrument is not a
            // MultiStateDisplayInstrument, which makes UseGlobalFont read false and ignore writes.
            get
            {
                if (Owner != null && Owner.Owner != null)
                {
                    return Owner.Owner.Owner as MultiStateDisplayInstrument;
                }
                return null;
            }
        }

        //-------------------------------------------------------------------------
        // Description: must be here to control if the fonts are used from VisualDesktop or this instrument
        //	type:		Boolean
        //
        // Create Date: 1/20/2006 6:46:55 PM
        [Browsable(false)]
        public bool UseGlobalFont // Named this. Always reverse it to UseCustomFonts of the instrument.
        {
            get
            {
                if (Instrument != null)
                {
                    return Instrument.UseCustomFonts == false;
                }
                return false;
            }
            set
            {
                if (Instrument != null)
                {
                    Instrument.UseCustomFonts = (value == false);
                }
            }
        }

        /// <summary>
        /// Backed entirely by m_Font, so it only works once the constructor or OnDeserialization
        /// has created the wrapper.
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_FONT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_FONT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503423007)]
        [UseGlobalSettings("UseGlobalFont")]
        [SortOrder(70)]
        public Font Font
        {
            get
            {
                return m_Font.Font;
            }
            set
            {
                // Unlike the other setters, there is no equality check and no SetModified call
                // here; every assignment redraws and notifies.
                m_Font.Font = value;

                m_Owner.Owner.Invalidate();
                FirePropertyChanged("Font");
            }
        }

        //-------------------------------------------------------------------------
        // Create Date: 1/23/2006 4:21:22 PM
        protected void FirePropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised. The sender is always this object, and the
            // name given is the public property's name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region IMultiStateTextSettingsInternal Members

        /// <summary>
        /// These internal members forward to the public properties, so automation writes get the
        /// same validation, invalidation and events as direct writes.
        /// </summary>
        AlignmentConstants IMultiStateTextSettingsInternal.Alignment
        {
            get
            {
                return Alignment;
            }
            set
            {
                Alignment = value;
            }
        }

        bool IMultiStateTextSettingsInternal.DisplayValue
        {
            get
            {
                return DisplayValue;
            }
            set
            {
                DisplayValue = value;
            }
        }

        /// <summary>
        /// Exposes the wrapper itself as read-only; the internal interface has no setter for the
        /// font.
        /// </summary>
        IFontWrapper IMultiStateTextSettingsInternal.Font
        {
            get
            {
                return m_Font;
            }
        }

        bool IMultiStateTextSettingsInternal.WordWrap
        {
            get
            {
                return WordWrap;
            }
            set
            {
                WordWrap = value;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised through FirePropertyChanged by the Alignment, DisplayValue, WordWrap and Font
        /// setters and by OnFontChanged, but not by UseGlobalFont.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        //-------------------------------------------------------------------------
        // Description: OnDeserialization
        // Create Date: 1/20/2006 6:14:40 PM
        public void OnDeserialization(object sender)
        {
            // Runs after the object graph has been restored. The wrapper is rebuilt from the
            // restored owner chain only when the archive supplied a font; with a null font, m_Font
            // stays null and no events are registered.
            if(m_FontFromArchive != null)
            {
                m_Font = new TextFontWrapper(Owner.Owner.Owner, m_FontFromArchive);
                // Clearing the raw font makes a repeated call do nothing, which avoids a second
                // wrapper and a double subscription.
                m_FontFromArchive = null;
                // This comes after the wrapper exists, because registration subscribes to m_Font's
                // FontChanged.
                RegisterEvents();
            }
        }
    }
}
