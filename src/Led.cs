/*
 * Led holds the on/off state and color of one LED inside a multi-state display interval; it draws
 * the LED, saves and restores it through serialization and a short comma-separated string, and
 * exposes it to COM automation. Its color is tracked by a DefaultColorManager reached through
 * Owner.Owner.Owner: the constructor and OnDeserialization add the current color, and SetColor
 * releases the old color before adding the new one. Enabled follows the DisplayMode of that same
 * ancestor, and automation calls pass through IViLed, which marshals to an STA thread when needed,
 * checks Owner.IsValid and then forwards to ILedInternal and the public properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Visualization;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Automation;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// The class which holds the properties of the Led.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IViLed))]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class Led : MultiStateDisplayElement, ILedInternal, IDeserializationCallback, IViLed
    {
        #region construction / destruction

        /// <summary>
        /// Creates a Led.
        /// </summary>
        /// <param name="owner">The owner for this element.</param>
        public Led(MultiStateIntervalBase owner)
            : base(owner)
        {
            DefaultColorManager dcm;

            // The three-argument FromArgb gives opaque black, which is registered right away so
            // the first SetColor has a matching color to release.
            dcm = this.Owner.Owner.Owner.DefaultColorManager;
            m_LedColor = Color.FromArgb(0, 0, 0);
            dcm.AddColor(m_LedColor);
        }

        /// <summary>
        /// Sets up a new instance of the LED class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        protected Led(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The color is not registered with the color manager here; OnDeserialization does that
            // once the object graph has been restored. The LedVersion value written by
            // GetObjectData is not read back in this constructor.
            m_LedColor = (Color)info.GetValue("LedColor", typeof(Color));
            m_Enabled = info.GetBoolean("Enabled");
        }

        #endregion

        #region private

        private void SetColor(Color color)
        {
            DefaultColorManager dcm;

            dcm = this.Owner.Owner.Owner.DefaultColorManager;
            // The release has to come before the assignment, because once m_LedColor is
            // overwritten the old color can no longer be handed back to the manager.
            dcm.ReleaseColor(m_LedColor);

            m_LedColor = color;
            dcm.AddColor(m_LedColor);
        }

        internal string GetPropertiesAsString()
        {
            string rc;

            // The format is "enabled,argb"; for example, enabled with opaque red (ARGB -65536)
            // gives "1,-65536".
            rc = m_Enabled ? "1" : "0";
            rc += ("," + this.m_LedColor.ToArgb().ToString());
            return rc;
        }

        internal bool SetPropertiesAsString(string[] tokens)
        {
            bool rc = false;

            try
            {
                // Any nonzero integer counts as true. Both values go through the public
                // properties, so Enabled changes only in Custom mode and the color passes through
                // SetColor. A missing or malformed token makes the method return false, and an
                // Enabled value that was already applied is not undone.
                Enabled = Convert.ToBoolean(Convert.ToInt32(tokens[0]));
                Color = Color.FromArgb(Convert.ToInt32(tokens[1]));
                rc = true;
            }
            catch (Exception) {}
            return rc;
        }

        /// <summary>
        /// Main draw function.
        /// </summary>
        /// <param name="e"></param>
        internal void Draw(PaintEventArgs e)
        {
            // The color's alpha is handed to the transparency wrapper, while DrawLed itself paints
            // with alpha forced to 255.
            ShadedDrawer.DrawTransparent(e, DrawLed, GlobalSettings.Led.Bounds, m_LedColor.A);
        }

        private void DrawLed(PaintEventArgs e)
        {
            Rectangle alloc;
            MultiStateLedSettings ledSettings;
            Color frameColor;
            Color ledColor;

            // When the LED is disabled, nothing is drawn at all.
            if (Enabled == true)
            {
                ledSettings = GlobalSettings.Led;
                alloc = ledSettings.Bounds;
                frameColor = Color.FromArgb(255, ledSettings.FrameColor);
                ledColor = Color.FromArgb(255, m_LedColor);
                // The bounds are inset by one pixel on the top and left and shrink by three in
                // size; for example, 0,0,20,20 becomes 1,1,17,17.
                alloc = new Rectangle(alloc.X + 1, alloc.Y + 1, alloc.Width - 3, alloc.Height - 3);
                
                // The last renderer argument is false only when the variable manager is enabled,
                // the top-level owner is active and a value is present. If any of these fails, the
                // else branch passes true.
                if ((Owner.Owner.Owner.VariableManager.Enabled == true) && (Owner.Owner.Owner.Owner.IsActive == true) && (Owner.Owner.Owner.VariableManagerHasNoValue == false))
                {
                    Common.Types.Renderer.LedRenderer.Draw(e.Graphics, alloc, ledColor, ledSettings.Style, frameColor, ledSettings.FrameStyle, ledSettings.ReflectionVisible, Owner.Owner.Owner.VariableManagerHasNoValue, false);
                }
                else
                {
                    Common.Types.Renderer.LedRenderer.Draw(e.Graphics, alloc, ledColor, ledSettings.Style, frameColor, ledSettings.FrameStyle, ledSettings.ReflectionVisible, Owner.Owner.Owner.VariableManagerHasNoValue, true);
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// The property Enabled as a bool.
        /// </summary>
        [HelpID(503423020)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDENABLED", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [DependencyMaster("93A75956-E63C-4aa2-AD9D-B4931F5182A2")]
        [SortOrder(100)]
        public bool Enabled
        {
            get
            {
                bool rc = m_Enabled;

                // Led and LedAndText modes force the LED on and Text mode forces it off; Custom
                // and any other mode return the stored m_Enabled.
                switch (Owner.Owner.Owner.DisplayMode)
                {
                    case Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeLed:
                    case Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText:
                        rc = true;
                        break;
                    case Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeText:
                        rc = false;
                        break;
                }
                return rc;
            }
            set
            {
                // Writes are silently ignored in every mode except Custom, so a stored value set
                // in Custom mode comes back when the display returns to that mode.
                switch (Owner.Owner.Owner.DisplayMode)
                {
                    case Common.Automation.Enums.MultiStateDisplayModeConstants.MultiStateDisplayModeCustom:
                        if (m_Enabled != value)
                        {
                            m_Enabled = value;
                            SetModified();
                            Invalidate(GlobalSettings.Led.Bounds);
                            OnPropertyChanged("Enabled");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the LED.
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(90)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [DependencyBinding("93A75956-E63C-4aa2-AD9D-B4931F5182A2", true)]
        [HelpID(503423021)]
        public Color Color
        {
            get
            {
                return m_LedColor;
            }
            set
            {
                // Color equality also tells named colors apart from unnamed ones, so a value with
                // the same ARGB in a different form still counts as a change and goes through
                // SetColor.
                if (m_LedColor != value)
                {
                    SetColor(value);
                    SetModified();
                    Invalidate(GlobalSettings.Led.Bounds);
                    OnPropertyChanged("Color");
                }
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Called automatically for serialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The "LedColor" and "Enabled" keys must match the names read in the serialization
            // constructor.
            base.GetObjectData(info, context);

            // insert an Led version
            info.AddValue("LedVersion", 1, typeof(int));

            // insert other values
            info.AddValue("LedColor", m_LedColor, typeof(Color));
            info.AddValue("Enabled", m_Enabled);
        }

        #endregion

        #region ILedInternal members

        int ILedInternal.Color
        {
            get
            {
                // Automation sees the color as an int converted by ConversionHelper; the setter
                // goes through Color, so change detection and color-manager bookkeeping still
                // apply.
                return ConversionHelper.ConvertColorToOBGR(this.Color);
            }
            set
            {
                this.Color = ConversionHelper.ConvertOBGRToColor(value);
            }
        }

        bool ILedInternal.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                // Forwarding to Enabled means automation writes follow the same display-mode rules
                // as the property grid.
                this.Enabled = value;
            }
        }

        #endregion
        #region IDeserializationCallback Members

        public void OnDeserialization(object sender)
        {
            DefaultColorManager dcm;

            dcm = this.Owner.Owner.Owner.DefaultColorManager;
            // This mirrors the registration the regular constructor does, for the color restored
            // by the serialization constructor.
            dcm.AddColor(m_LedColor);
        }

        #endregion

        #region IViLed members

        bool IViLed.Enabled
        {
            get
            {
                // On a thread that needs marshalling, a delegate to this same explicit accessor is
                // built from its method name and run by the STAInvoker; the name string must match
                // the explicit interface implementation exactly, or CreateDelegate fails.
                if (m_STAInvoker.InvokeRequired == true)
                {
                    STAInvoker.STACallWrapper<bool> stac =
                        (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>),
                        this, "torneTec.Visualization.Automation.IViLed.get_Enabled");
                    return m_STAInvoker.Call<bool>(stac);
                }
                else
                {
                    // The AutomationFlag stays in place only for the duration of this block, and
                    // an invalid owner raises a COMException to the automation caller.
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid == true)
                        {
                            return (this as ILedInternal).Enabled;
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
                if (m_STAInvoker.InvokeRequired == true)
                {
                    // This works the same way as the getter, using the void wrapper that takes the
                    // new value as its argument.
                    STAInvoker.STACallWrapperVoid<bool> stac =
                        (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>),
                        this, "torneTec.Visualization.Automation.IViLed.set_Enabled");
                    m_STAInvoker.Call<bool>(stac, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid == true)
                        {
                            (this as ILedInternal).Enabled = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        int IViLed.Color
        {
            get
            {
                // Color follows the same marshal, flag and validity pattern as Enabled, working on
                // the int form.
                if (m_STAInvoker.InvokeRequired == true)
                {
                    STAInvoker.STACallWrapper<int> stac =
                        (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>),
                        this, "torneTec.Visualization.Automation.IViLed.get_Color");
                    return m_STAInvoker.Call<int>(stac);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid == true)
                        {
                            return (this as ILedInternal).Color;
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
                if (m_STAInvoker.InvokeRequired == true)
                {
                    // The value passed to the invoker is the raw int; the conversion to Color
                    // happens in ILedInternal.Color once the call runs on the right thread.
                    STAInvoker.STACallWrapperVoid<int> stac =
                        (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>),
                        this, "torneTec.Visualization.Automation.IViLed.set_Color");
                    m_STAInvoker.Call<int>(stac, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (Owner.IsValid == true)
                        {
                            (this as ILedInternal).Color = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        #endregion

        #region private

        /// <summary>
        /// This field must only be reassigned through SetColor, except during deserialization, so
        /// that every color added to the manager is later released.
        /// </summary>
        private Color m_LedColor;
        /// <summary>
        /// A new LED starts enabled; in Custom mode this is the value that takes effect until it is
        /// changed.
        /// </summary>
        private bool m_Enabled = true;
        /// <summary>
        /// The field initializer also runs for the serialization constructor, so deserialized
        /// instances get their own invoker too.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion
    }
}
