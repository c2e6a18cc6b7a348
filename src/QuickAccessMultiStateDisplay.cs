using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// Special class containing all properties which shall be shown in the Quick Access Toolbox.
    /// </summary>
    [TypeConverter(typeof(QuickAccessMultiStateDisplayConverter))]
    public class QuickAccessMultiStateDisplay : QuickAccessCommonProperties
    {
        /// <summary>
        /// Creates the quick access of the given instrument
        /// </summary>
        /// <param name="owner">owner</param>
        public QuickAccessMultiStateDisplay(InstrumentRoot owner)
            : base(owner)
        {
            // A missing OpElt or DefaultState throws NullReferenceException here, which is
            // swallowed. The panel is still built, but it will not refresh DefaultText or
            // DefaultColor when the default state changes.
            try
            {
                OpElt.DefaultState.Message.PropertyChanged +=
                    new PropertyChangedEventHandler(this.OnMessagePropertyChanged);
                OpElt.DefaultState.Led.PropertyChanged +=
                    new PropertyChangedEventHandler(this.OnLedPropertyChanged);
            }
            catch (NullReferenceException)
            {
            }
        }
        /// <summary>
        /// Called when a property of DefaultState.Message was changed (Message object does not have a Text Property Changed)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Args which should be of type PropertyChangedEventArgs</param>
        private void OnMessagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the Message raises "DefaultText" under this class's own
            // property name, so a panel bound to this object refreshes. The string must match the
            // DefaultText property name.
            OnNotifyPropertyChanged("DefaultText");
        }
        /// <summary>
        /// Called when a property of DefaultState.Led was changed (to detect color changes)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Args which should be of type PropertyChangedEventArgs</param>
        private void OnLedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the Led raises "DefaultColor" under this class's own property
            // name. The string must match the DefaultColor property name.
            OnNotifyPropertyChanged("DefaultColor");
        }
        /// <summary>
        /// Specifies display mode of multi state display. With this mode you 
        /// can specify whether the object shows its color, its message or both.
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_MODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503423045)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_MODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(69)]
        public MultiStateDisplayModeConstants DisplayMode
        {
            // This passes straight through to OpElt with no null check, unlike the other
            // properties, so it throws when there is no element. The converter reads it to decide
            // which entries to hide.
            get { return OpElt.DisplayMode; }
            set { OpElt.DisplayMode = value; }
        }
        /// <summary>
        /// Default Color of the default state of the MultiStateDisplay
        /// </summary>
        [SortOrder(68)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [AlphaChannelSupported]
        [HelpID(503423046)]
        public Color DefaultColor
        {
            get
            {
                // Black is shown while there is no element or no default state.
                Color color = Color.Black;
                if ((OpElt != null) && (OpElt.DefaultState != null))
                {
                    color = OpElt.DefaultState.Led.Color;
                }
                return color;
            }
            set
            {
                // Without an element or default state, the assignment is dropped silently.
                if ((OpElt != null) && (OpElt.DefaultState != null))
                {
                    OpElt.DefaultState.Led.Color = value;
                }
            }
        }

        /// <summary>
        /// Default Text of the DefaultState of the MultiStateDisplay
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTTEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTTEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(67)]
        [HelpID(503423047)]
        public string DefaultText
        {
            get
            {
                // An empty string is shown while there is no element or no default state.
                string text = "";
                if ((OpElt != null) && (OpElt.DefaultState != null))
                {
                    text = OpElt.DefaultState.Message.Text;
                }
                return text;
            }
            set
            {
                // Without an element or default state, the assignment is dropped silently.
                if ((OpElt != null) && (OpElt.DefaultState != null))
                {
                    OpElt.DefaultState.Message.Text = value;
                }
            }
        }

        /// <summary>
        /// Gets the DefaultState of Multi State Display Op Element
        /// </summary>
        [ExtendedPropertyGrid()]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTSTATE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503422996)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTSTATE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(66)]
        public MultiStateIntervalBase DefaultState
        {
            get
            {
                // Null is returned when no element or default state exists. The grid has to
                // tolerate a null value here.
                MultiStateIntervalBase state = null;
                if (OpElt != null && OpElt.DefaultState != null)
                {
                    state = OpElt.DefaultState;
                }
                return state;
            }
        }
        /// <summary>
        /// Gets the States of Multi State Display Op Element
        /// </summary>
        [HelpID(503423048)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_STATES", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_STATES", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(65)]
        public MultiStateIntervals States
        {
            get
            {
                // Null is returned when there is no element behind the instrument.
                MultiStateIntervals intervals = null;
                if (OpElt != null)
                {
                    intervals = OpElt.States;
                }
                return intervals;
            }
        }

        /// <summary>
        /// Gets the MultiStateDisplayOpElt
        /// </summary>
        private MultiStateDisplayOpElt OpElt
        {
            get
            {
                MultiStateDisplayOpElt multiStateDisplayOpElt = null;
                if (Instrument != null)
                {
                    // This cast throws InvalidCastException if the owner's Instrument is not a
                    // MultiStateDisplayInstrument.
                    multiStateDisplayOpElt = ((MultiStateDisplayInstrument)Instrument).OpElt;
                }
                return multiStateDisplayOpElt;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            try
            {
                // A new delegate instance still removes the handler added in the constructor,
                // because delegates compare equal by target and method. Null references are
                // ignored, as in the constructor.
                OpElt.DefaultState.Message.PropertyChanged -=
                    new PropertyChangedEventHandler(this.OnMessagePropertyChanged);
                OpElt.DefaultState.Led.PropertyChanged -=
                    new PropertyChangedEventHandler(this.OnLedPropertyChanged);
            }
            catch (NullReferenceException)
            {
            }
        }
    }


    /// <summary>
    /// A converter for QuickAccessMultiStateDisplay which hides unused properties
    /// </summary>
    public class QuickAccessMultiStateDisplayConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Overwrite of GetProperties
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="value">value</param>
        /// <param name="attributes">attributes</param>
        /// <returns>The property descriptor collection</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
            object value, 
            Attribute[] attributes)
        {
            // Only the descriptors added to pd are returned, never pc itself. If value is not a
            // QuickAccessMultiStateDisplay, the grid therefore gets an empty collection.
            PropertyDescriptorCollection pc = base.GetProperties(context, value, attributes);
            QuickAccessMultiStateDisplay quickAccess = value as QuickAccessMultiStateDisplay;
            List<PropertyDescriptor> pd = new List<PropertyDescriptor>();
            if (quickAccess != null)
            {
                MultiStateDisplayModeConstants mode = quickAccess.DisplayMode;
                foreach (PropertyDescriptor p in pc)
                {
                    // The mode is read once before the loop. A mode value without a case here adds
                    // nothing, so every property is hidden.
                    switch (mode)
                    {
                        // In LED mode, DefaultText and DefaultState are left out and
                        // DefaultColor stays visible.
                        case MultiStateDisplayModeConstants.MultiStateDisplayModeLed:
                            // These names must match the property names of
                            // QuickAccessMultiStateDisplay exactly. A renamed property would stop
                            // being filtered.
                            if (p.Name != "DefaultText" && p.Name != "DefaultState")
                            {
                                pd.Add(p);
                            }
                            break;

                        // In text mode, DefaultColor and DefaultState are left out and
                        // DefaultText stays visible.
                        case MultiStateDisplayModeConstants.MultiStateDisplayModeText:
                            if (p.Name != "DefaultColor" && p.Name != "DefaultState")
                            {
                                pd.Add(p);
                            }
                            break;
                        // In LED-and-text mode, both DefaultColor and DefaultText are shown
                        // and only DefaultState is left out.
                        case MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText:
                            if (p.Name != "DefaultState")
                            {
                                pd.Add(p);
                            }
                            break;
                        // In custom mode, DefaultState stays visible and both DefaultColor and
                        // DefaultText are left out.
                        case MultiStateDisplayModeConstants.MultiStateDisplayModeCustom:
                            if (p.Name != "DefaultColor" && p.Name != "DefaultText")
                            {
                                pd.Add(p);
                            }
                            break;
                    }
                }
            }
            return new PropertyDescriptorCollection(pd.ToArray());
        }
    }
}
