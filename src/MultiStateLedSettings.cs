/*
 * Keeps the LED look of a multi-state display: frame color, frame style, reflection and LED shape.
 * Each public setter ignores a value that has not changed, and the two enum setters also ignore
 * values outside their enums. An accepted change repaints Bounds and marks the owning display
 * modified through m_Owner.Owner. IMultiStateLedSettingsInternal wraps these setters, converts the
 * frame color to and from an integer with ConversionHelper, and raises PropertyChanged. The COM
 * interface IViMultiStateLedSettings forwards calls through STAInvoker when needed, rejects access
 * while the owner is invalid and then calls the internal interface. The serialization code stores
 * every setting except Bounds.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.Serialization;
using torneTec.Visualization.PropertyGrid;
using System.Diagnostics.CodeAnalysis;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.Properties;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Instruments.MFCDeserialization;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Uses custom serialization through ISerializable. ExpandableObjectConverter lets the settings
    /// expand as a nested object in the property grid, and COM clients see only
    /// IViMultiStateLedSettings because no class interface is generated.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViMultiStateLedSettings))]
    [ClassInterface(ClassInterfaceType.None)]
    public class MultiStateLedSettings : IMultiStateLedSettingsInternal, ISerializable, INotifyPropertyChanged, IViMultiStateLedSettings
    {
        #region private members
        /// <summary>
        /// Every accepted setter change goes through m_Owner.Owner to repaint and mark modified,
        /// and the COM accessors check m_Owner.IsValid, so the owner must be set before any
        /// property changes.
        /// </summary>
        private MultiStateGlobalSettings m_Owner;
        /// <summary>
        /// Defaults for a new instance: a gray flat frame, reflection shown and a rectangular LED.
        /// </summary>
        private Color m_FrameColor = Color.Gray;
        private FrameStyleConstants m_FrameStyle = FrameStyleConstants.Flat;
        private bool m_ReflectionVisible = true;
        private LedStyleConstants m_LedStyle = LedStyleConstants.Rect;
        /// <summary>
        /// Decides whether a COM call must be forwarded. It is created by the field initializer,
        /// which also runs for the deserialization constructor.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// The area repainted after a change. It is not serialized and starts empty, so a change
        /// made before it is set invalidates an empty rectangle.
        /// </summary>
        private Rectangle m_Bounds;
        #endregion

        #region constructors
        internal MultiStateLedSettings(MultiStateGlobalSettings owner)
        {
            m_Owner = owner;
            m_Bounds = Rectangle.Empty;
        }
        #endregion

        #region protected members
        /// <summary>
        /// Reads back the entries written by GetObjectData under the same names and ignores the
        /// version entry. Fields are assigned directly, so nothing is repainted, marked modified or
        /// announced, and Bounds keeps its default.
        /// </summary>
        protected MultiStateLedSettings(SerializationInfo info, StreamingContext context)
        {
            m_FrameColor = (Color)info.GetValue("FrameColor", typeof(Color));
            m_FrameStyle = (FrameStyleConstants)info.GetValue("FrameStyle", typeof(FrameStyleConstants));
            m_LedStyle = (LedStyleConstants)info.GetValue("LedStyle", typeof(LedStyleConstants));
            m_ReflectionVisible = info.GetBoolean("ReflectionVisible");
            m_Owner = (MultiStateGlobalSettings)info.GetValue("Owner", typeof(MultiStateGlobalSettings));
        }
        #endregion

        #region private members
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region internal members
        internal MultiStateGlobalSettings Owner
        {
            get { return m_Owner; }
        }

        /// <summary>
        /// The setters pass this rectangle to Invalidate; the owner code has to set it to the LED
        /// area.
        /// </summary>
        internal Rectangle Bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        /// <summary>
        /// Copies frame color, reflection and LED style through the public setters, so each changed
        /// value repaints and marks the owner modified; the frame style is always set to Flat,
        /// whatever the reader holds.
        /// </summary>
        internal void InitializeFromReader(MultiStateLEDSettingsReader ledSettingsReader)
        {
            FrameColor = ledSettingsReader.FrameColor;
            ReflectionVisible = ledSettingsReader.ReflectionEnabled;
            Style = ledSettingsReader.LedStyle;
            FrameStyle = FrameStyleConstants.Flat;
        }
        #endregion

        #region IMultiStateLedSettingsInternal Members

        /// <summary>
        /// Integer form of the frame color, converted by ConversionHelper. Setting it goes through
        /// the public FrameColor setter, which raises PropertyChanged itself when the color
        /// changes.
        /// </summary>
        Int32 IMultiStateLedSettingsInternal.FrameColor
        {
            get { return ConversionHelper.ConvertColorToOBGR(FrameColor); }
            set { FrameColor = ConversionHelper.ConvertOBGRToColor(value); }
        }

        /// <summary>
        /// Raises PropertyChanged for FrameStyle after every set, even when the public setter
        /// ignored the value as unchanged or undefined; ReflectionVisible and Style below work the
        /// same way.
        /// </summary>
        FrameStyleConstants IMultiStateLedSettingsInternal.FrameStyle
        {
            get { return FrameStyle; }
            set
            {
                FrameStyle = value;
                FirePropertyChanged("FrameStyle");
            }
        }

        Boolean IMultiStateLedSettingsInternal.ReflectionVisible
        {
            get { return ReflectionVisible; }
            set
            {
                ReflectionVisible = value;
                FirePropertyChanged("ReflectionVisible");
            }
        }

        LedStyleConstants IMultiStateLedSettingsInternal.Style
        {
            get { return Style; }
            set
            {
                Style = value;
                FirePropertyChanged("Style");
            }
        }

        #endregion

        /// <summary>
        /// Sort orders put Style (100) first, then ReflectionVisible (90), FrameStyle (80) and
        /// FrameColor (70).
        /// </summary>
        [torneTec.Visualization.HelpIDAttribute(503422988)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDSTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDSTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(100)]
        public LedStyleConstants Style
        {
            get { return m_LedStyle; }
            set
            {
                // Example: assigning the current style again, or an integer cast to
                // LedStyleConstants that names no member, leaves m_LedStyle as it is and skips the
                // repaint, without an exception.
                if (m_LedStyle != value && Enum.IsDefined(typeof(LedStyleConstants), value))
                {
                    m_LedStyle = value;
                    // Both calls dereference m_Owner.Owner, so an accepted change needs an owner
                    // that is already set.
                    m_Owner.Owner.Invalidate(Bounds);
                    m_Owner.Owner.SetModified();
                }
            }
        }
        #region public members
        [SortOrder(90)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_REFLECTIONVISIBLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_REFLECTIONVISIBLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpIDAttribute(503422989)]
        public Boolean ReflectionVisible
        {
            get { return m_ReflectionVisible; }
            set
            { 
                // Only a real change repaints and marks modified; this setter raises no
                // PropertyChanged, unlike FrameColor.
                if (m_ReflectionVisible != value)
                {
                    m_ReflectionVisible = value;
                    m_Owner.Owner.Invalidate(Bounds);
                    m_Owner.Owner.SetModified();
                }
            }
        }

        [HelpIDAttribute(503422990)]
        [SortOrder(80)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_FRAMESTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_FRAMESTYLE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        public FrameStyleConstants FrameStyle
        {
            get { return m_FrameStyle; }
            set
            {
                // Same rule as Style: unchanged or undefined values are ignored without an
                // exception.
                if (m_FrameStyle != value && Enum.IsDefined(typeof(FrameStyleConstants), value))
                {
                    m_FrameStyle = value;
                    m_Owner.Owner.Invalidate(Bounds);
                    m_Owner.Owner.SetModified();
                }
            }
        }

        [SortOrder(70)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_FRAMECOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_FRAMECOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpIDAttribute(503422991)]
        public Color FrameColor
        {
            get { return m_FrameColor; }
            set
            {
                // Color equality also compares the name and known-color state, so moving from
                // Color.Gray to an unnamed color with the same ARGB value counts as a change and
                // repaints.
                if (m_FrameColor != value)
                {
                    m_FrameColor = value;
                    m_Owner.Owner.Invalidate(Bounds);
                    m_Owner.Owner.SetModified();
                    // Only this public setter raises PropertyChanged itself; the others rely on
                    // the internal interface to do it.
                    FirePropertyChanged("FrameColor");
                }
            }
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes version 1, the owner and the four look values, under the names read by the
        /// protected constructor; Bounds is left out.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MultiStateLedSettingsVersion", 1);
            info.AddValue("Owner", m_Owner, typeof(MultiStateGlobalSettings));
            info.AddValue("FrameColor", m_FrameColor, typeof(Color));
            info.AddValue("FrameStyle", m_FrameStyle, typeof(FrameStyleConstants));
            info.AddValue("LedStyle", m_LedStyle, typeof(LedStyleConstants));
            info.AddValue("ReflectionVisible", m_ReflectionVisible);
        }

        #endregion

        /// <summary>
        /// Raised by FirePropertyChanged with the name of the changed property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region IViMultiStateLedSettings Members

        /// <summary>
        /// COM access to Style. Each accessor in this region follows the same pattern: a thread
        /// check, then an owner check, then a call into the internal interface.
        /// </summary>
        LedStyleConstants IViMultiStateLedSettings.Style
        {
            get
            {
                // When forwarding is needed, a delegate to this same accessor is built and run
                // through the invoker, and its result is returned.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The method is found by its full explicit-implementation name, so renaming
                    // the interface or its namespace makes CreateDelegate fail at run time, not at
                    // compile time.
                    STAInvoker.STACallWrapper<LedStyleConstants> method = (STAInvoker.STACallWrapper<LedStyleConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<LedStyleConstants>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.get_Style");
                    return m_STAInvoker.Call(method);
                }

                // The AutomationFlag is disposed when the block ends, including when the
                // COMException below leaves it.
                using (new AutomationFlag(true))
                {
                    // An invalid owner reaches the COM caller as a COMException instead of a
                    // value.
                    if(m_Owner.IsValid)
                    {
                        return ((IMultiStateLedSettingsInternal)this).Style;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                // The setter forwards the value the same way and returns at once, so the
                // assignment below runs only on the direct path.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<LedStyleConstants> method = (STAInvoker.STACallWrapperVoid<LedStyleConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<LedStyleConstants>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.set_Style");
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Setting through the internal interface also raises PropertyChanged for
                    // Style, even if the value is ignored.
                    if (m_Owner.IsValid)
                    {
                        ((IMultiStateLedSettingsInternal)this).Style = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Same forwarding and owner checks as Style, applied to the reflection flag.
        /// </summary>
        Boolean IViMultiStateLedSettings.ReflectionVisible
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Boolean> method = (STAInvoker.STACallWrapper<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.get_ReflectionVisible");
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (m_Owner.IsValid)
                    {
                        return ((IMultiStateLedSettingsInternal)this).ReflectionVisible;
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
                    STAInvoker.STACallWrapperVoid<Boolean> method = (STAInvoker.STACallWrapperVoid<Boolean>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<Boolean>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.set_ReflectionVisible");
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (m_Owner.IsValid)
                    {
                        ((IMultiStateLedSettingsInternal)this).ReflectionVisible = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }


        /// <summary>
        /// COM clients pass the frame color as an integer; the internal interface converts it with
        /// ConversionHelper in both directions.
        /// </summary>
        int IViMultiStateLedSettings.FrameColor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Int32> method = (STAInvoker.STACallWrapper<Int32>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Int32>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.get_FrameColor");
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (m_Owner.IsValid)
                    {
                        return ((IMultiStateLedSettingsInternal)this).FrameColor;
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
                    STAInvoker.STACallWrapperVoid<Int32> method = (STAInvoker.STACallWrapperVoid<Int32>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<Int32>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.set_FrameColor");
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // A set here reaches the public FrameColor setter after conversion, so an
                    // unchanged color causes no repaint and no event.
                    if (m_Owner.IsValid)
                    {
                        ((IMultiStateLedSettingsInternal)this).FrameColor = value;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for the frame style. A value outside FrameStyleConstants gets through the
        /// COM layer and is then ignored by the public setter, while the internal setter still
        /// raises PropertyChanged.
        /// </summary>
        FrameStyleConstants IViMultiStateLedSettings.FrameStyle
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<FrameStyleConstants> method = (STAInvoker.STACallWrapper<FrameStyleConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<FrameStyleConstants>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.get_FrameStyle");
                    return m_STAInvoker.Call(method);
                }

                using (new AutomationFlag(true))
                {
                    if (m_Owner.IsValid)
                    {
                        return ((IMultiStateLedSettingsInternal)this).FrameStyle;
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
                    STAInvoker.STACallWrapperVoid<FrameStyleConstants> method = (STAInvoker.STACallWrapperVoid<FrameStyleConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<FrameStyleConstants>), this, "torneTec.Visualization.Automation.IViMultiStateLedSettings.set_FrameStyle");
                    m_STAInvoker.Call(method, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (m_Owner.IsValid)
                    {
                        ((IMultiStateLedSettingsInternal)this).FrameStyle = value;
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
