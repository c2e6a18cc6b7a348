/*
 * Implements a display element that shows one of several value-range states as an LED, text or
 * picture, with an optional sound, chosen from the current value of a connected variable. The
 * variable manager's events drive UpdateActiveState, which maps the value to a state index and
 * then repaints, updates the sound and notifies the owning instrument. When no interval matches,
 * the index is -1 and the default state is used for both drawing and sound. State survives binary
 * serialization through a versioned key set, and event handlers are hooked again in
 * OnDeserialization. A static field records which single instrument is currently playing a sound,
 * so a new sound can stop the old one.
 */
using System;
using torneTec.Visualization.Instruments;
using torneTec.Visualization;
using torneTec.Visualization.Layouter;
using System.Drawing;
using torneTec.Visualization.Automation;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.Visualization.PropertyGrid;
using System.Media;
using torneTec.Common.Automation.Enums;
using System.Runtime.Serialization;
using System.Reflection;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Instruments.Properties;
using torneTec.Common.VariableAccessLib;
using System.IO;

namespace torneTec.Visualization.Instruments
{
    #region Define Element

    /// <summary>
    /// MultiStateDisplayOpElt OpElt
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeConverter(typeof(ExpandableObjectConverterOpElt))]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViOpElt))]
    public class MultiStateDisplayOpElt : HitTestOpElt, ISerializable, IDeserializationCallback
    {
        #region Constructors
        /// <summary>
        /// Creates a new DisplayMultiState
        /// </summary>
        /// <param name="owner">Instrument owner</param>
        /// <param name="owningCollection">OpElt collection for this OpElt</param>
        public MultiStateDisplayOpElt(InstrumentRoot owner, IOpEltCollection owningCollection)
            : base(owner, owningCollection)
        {
            // The color manager is not serialized, so the deserializing constructor builds its own
            // as well.
            m_DefaultColorManager = new DefaultColorManager();
            m_MultiStateGlobalSettings = new MultiStateGlobalSettings(this);
            // The intervals must exist before the import/export provider and the default state are
            // built, because both are constructed on this collection.
            m_MultiStateIntervals = new MultiStateIntervals(this);
            m_ImportExportProvider = new MultiStateImportExportProvider(m_MultiStateIntervals);
            // Creates the default state and hooks its change handlers, which the deserialization
            // path does later in OnDeserialization instead.
            InitializeDefaultState();
            this.Y = 300;
            this.Height = 700;
            // Every live element owns its own player, and UpdateSoundToPlay hands it to each
            // state's Sound.Play call.
            m_SoundPlayer = new SoundPlayer();
            ((InstrumentCore)this.Owner).Created += new EventHandler(Owner_Created);
        }

        /// <summary>
        /// Deserializes a new DisplayMultiState
        /// </summary>
        /// <param name="info">Information to construct the object.</param>
        /// <param name="context">Context of serialization.</param>
        protected MultiStateDisplayOpElt(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // This is the only member the deserializing constructor rebuilds for every stream
            // version, because it is never written by GetObjectData.
            m_DefaultColorManager = new DefaultColorManager();
            // The version field gates which keys are read: a stream with version 1 has no
            // DisplayMode entry, so m_DisplayMode keeps its field default
            // (MultiStateDisplayModeLedAndText); a version 0 stream reads none of the state fields.
            int version = info.GetInt32("MultiStateDisplayOpEltVersion");
            //Version 2 New Mode Attribute
            if (version >= 2)
            {
                // The mode is read only for version 2 and later, so a version 1 stream keeps the
                // LED-and-text field default.
                m_DisplayMode = (MultiStateDisplayModeConstants)info.GetValue("DisplayMode", typeof(MultiStateDisplayModeConstants));
            }
            //Version 1
            if (version >= 1)
            {
                // These keys must match the names written in GetObjectData; renaming one on either
                // side makes GetValue throw while loading.
                m_MultiStateIntervals = (MultiStateIntervals)info.GetValue("Intervals", typeof(MultiStateIntervals));
                m_DefaultState = (MultiStateIntervalBase)info.GetValue("DefaultState", typeof(MultiStateIntervalBase));
                m_MultiStateGlobalSettings = (MultiStateGlobalSettings)info.GetValue("MultiStateGlobalSettings", typeof(MultiStateGlobalSettings));
                m_VariableManager = (VariableManager)info.GetValue("VariableManager", typeof(VariableManager));

                // A player is not written to the stream, so a fresh one is created for the loaded
                // element.
                m_SoundPlayer = new SoundPlayer();

                m_ImportExportProvider = (MultiStateImportExportProvider)info.GetValue("ImportExportProvider", typeof(MultiStateImportExportProvider));
            }
            ((InstrumentCore)this.Owner).Created += new EventHandler(Owner_Created);
            // Tells the first On_VariableChanged after loading to keep the loaded states instead
            // of regenerating them from the variable's info.
            m_DeserializationFlag = true;
        }
        #endregion

        #region Implementation of ISerializable

        /// <summary>
        /// Serializes this Instruments
        /// </summary>
        /// <param name="info">Information to construct the object.</param>
        /// <param name="context">Context of serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, and the version is always written as
            // c_CurrentVersion (2), so a stream written here is read back through both version
            // branches of the deserializing constructor.
            base.GetObjectData(info, context);
            info.AddValue("MultiStateDisplayOpEltVersion", MultiStateDisplayOpElt.c_CurrentVersion, typeof(int));

            // Key names and types here are the contract with the deserializing constructor; adding
            // a key needs a version increase and a matching gated read there.
            info.AddValue("Intervals", m_MultiStateIntervals, typeof(MultiStateIntervals));
            info.AddValue("DefaultState", m_DefaultState, typeof(MultiStateIntervalBase));
            info.AddValue("MultiStateGlobalSettings", m_MultiStateGlobalSettings, typeof(MultiStateGlobalSettings));
            info.AddValue("VariableManager", m_VariableManager, typeof(VariableManager));

            info.AddValue("ImportExportProvider", m_ImportExportProvider, typeof(MultiStateImportExportProvider));
            info.AddValue("DisplayMode", m_DisplayMode, typeof(MultiStateDisplayModeConstants));
        }

        #region Implementation of IDeserializationCallback

        /// <summary>
        /// Finish the deserialization
        /// </summary>
        /// <param name="sender">Sender of the callback</param>
        public void OnDeserialization(object sender)
        {
            // Runs after the whole object graph is loaded, so the owner and the loaded variable
            // manager can be queried. Value events are hooked only while the owner is active and
            // the manager is enabled; OnActiveStateChanged hooks them later otherwise.
            if (((InstrumentCore)this.Owner).IsActive && this.VariableManager.Enabled)
            {
                RegisterVariableManagerEvents();
            }
            // The deserializing constructor hooks no default-state handlers, so they are attached
            // here to make DefaultText and DefaultColor notifications work after loading.
            RegisterDefaultStateEvents();
        }

        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// The working root of this element's host, read once it is available.
        /// </summary>
        private string workingRoot = String.Empty;

        /// <summary>
        /// Returns the classname of the instrument
        /// </summary>
        /// <returns>the classname of the instrument</returns>
        public override String ToString()
        {
            // Returns the localized display name rather than the type name, so lists and the
            // property grid show a readable label.
            return Resources.MULTISTATEDISPLAY_DISPLAYNAME_OPELT;
        }

        /// <summary>
        /// Initializes the instrument from a reader object
        /// </summary>
        /// <param name="reader">Reader object that provides the instrument settings</param>
        public override void InitializeFromReader(OpEltReader reader)
        {
            base.InitializeFromReader(reader);
            // Only an LED-specific reader carries LED and interval data; other readers configure
            // just the base element.
            MultiStateLedOpEltReader multiStateLedReader = reader as MultiStateLedOpEltReader;
            if (multiStateLedReader != null)
            {
                InitializeLedProperties(multiStateLedReader);
            }
        }

        private void InitializeLedProperties(MultiStateLedOpEltReader ledReader)
        {
            // The DisplayMode setter recomputes the bounds, updates the sound, notifies the owner
            // and marks the element modified as a side effect.
            this.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;

            // A ratio of 0 gives text no share of the layout, which matches an element read from
            // LED-only settings.
            this.m_MultiStateGlobalSettings.Layout.PercentualTextToLedRatio = 0;

            this.m_MultiStateGlobalSettings.Led.InitializeFromReader(ledReader.LedSettingsReader);
            // The intervals are loaded before the default state is derived, because
            // InitializeDefaultStateFromReader copies LED and picture settings from one of them.
            this.m_MultiStateIntervals.InitializeFromReader(ledReader.LedSettingsReader.Intervals);

            this.InitializeDefaultStateFromReader(ledReader);
        }
        /// <summary>
        /// Derives the default state from a template interval: the one containing value 0,
        /// otherwise the longest. With intervals [5,10] and [20,50], 0 is in neither, lengths are 5
        /// and 30, so index 1 is copied. Strict &gt; keeps the first of equal lengths; if every
        /// length is 0 or less, nothing is copied.
        /// </summary>
        private void InitializeDefaultStateFromReader(MultiStateLedOpEltReader ledReader)
        {
            // Picture embedding, message and sound are switched off first, so the default state
            // shows only what is copied below.
            m_DefaultState.Picture.Embedded = false;
            m_DefaultState.Message.Enabled = false;
            m_DefaultState.Sound.Enabled = false;


            // With no intervals there is nothing to copy, and the else branch turns the LED and
            // picture off.
            if (m_MultiStateIntervals.Count > 0)
            {
                int copiedStateIndex = -1;
                if (m_MultiStateIntervals.Count > 1)
                {
                    //try to take value 0
                    copiedStateIndex = m_MultiStateIntervals.GetStateForValue(0, ValueConversionMode.valueConversionModeNone);
                    // -1 from GetStateForValue means no interval contains 0, so the fallback
                    // search for the longest interval runs.
                    if (copiedStateIndex == -1)
                    {
                        double longestInterval = 0;
                        for (int i = 0; i < m_MultiStateIntervals.Count; i++)
                        {
                            double intervalLength = m_MultiStateIntervals.Item(i).RangeMax.SourceValue - m_MultiStateIntervals.Item(i).RangeMin.SourceValue;
                            if (intervalLength > longestInterval)
                            {
                                longestInterval = intervalLength;
                                copiedStateIndex = i;
                            }
                        }
                    }
                }
                else
                {
                    // A single interval is used directly, whatever its range.
                    copiedStateIndex = 0;
                }

                if (copiedStateIndex > -1)
                {
                    // The LED on/off setting comes from the template, but the color is always gray
                    // so the default state looks different from the copied state.
                    m_DefaultState.Led.Enabled = m_MultiStateIntervals.Item(copiedStateIndex).Led.Enabled;
                    m_DefaultState.Led.Color = System.Drawing.Color.Gray;

                    m_DefaultState.Picture.Enabled = m_MultiStateIntervals.Item(copiedStateIndex).Picture.Enabled;
                    m_DefaultState.Picture.Style = m_MultiStateIntervals.Item(copiedStateIndex).Picture.Style;
                    m_DefaultState.Picture.Path = m_MultiStateIntervals.Item(copiedStateIndex).Picture.Path;
                }
            }
            else
            {
                m_DefaultState.Led.Enabled = false;
                m_DefaultState.Picture.Enabled = false;
            }
        }
        internal void InitializeMessageProperties(MessageReader messageReader)
        {
            // Message data always switches to text mode, with the same setter side effects as the
            // LED path.
            this.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeText;
            m_MultiStateGlobalSettings.Text.InitializeFromReader(messageReader.MessageProperties);

            // The reader's off text and text color become the default state's message, which is
            // drawn whenever no interval matches.
            m_DefaultState.Message.Text = messageReader.MessageProperties.OffText;
            m_DefaultState.Message.Color = messageReader.MessageProperties.TextColor;

            // Unlike the LED path, the default state here is not derived from the intervals.
            m_MultiStateIntervals.InitializeFromReader(messageReader.Intervals);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Sets the initial bounds of the Multistate element
        /// </summary>
        protected override void CalculateContent()
        {
            // Layout is recalculated from the current bounds whenever the base asks for content to
            // be recalculated.
            UpdateBounds();
        }

        /// <summary>
        /// Paints the Multistate element
        /// </summary>
        /// <param name="e">Paint event parameter</param>
        protected override void DrawContent(PaintEventArgs e)
        {
            // Graphics.Clip returns a copy of the current clip, so the saved region is owned here
            // and disposed once it has been restored.
            Region oldClipRegion = e.Graphics.Clip;
            Region clipRegion = new Region(this.Bounds);
            // Clipping to Bounds keeps the chosen state from painting outside the element.
            e.Graphics.Clip = clipRegion;

            // Index -1 means no interval matches the value, so the default state is drawn.
            MultiStateIntervalBase baseDrawer;
            // decide which State should be drawn
            if (ActiveIntervalIndex != -1)
            {
                baseDrawer = m_MultiStateIntervals.Item(ActiveIntervalIndex);
            }
            else
            {
                baseDrawer = m_DefaultState;
            }

            baseDrawer.Draw(e);

            // The caller's clip is restored before the regions are disposed, so later painting is
            // not limited to this element.
            e.Graphics.Clip = oldClipRegion;
            clipRegion.Dispose();
            oldClipRegion.Dispose();
        }

        /// <summary>
        /// Invalidates the Multistate element
        /// </summary>
        public override void Invalidate()
        {
            // Only this element's bounds are invalidated, not the whole instrument.
            base.Invalidate(this.Bounds);
        }

        #endregion

        #region Implementation of IViComponentInternal

        /// <summary>
        /// Releases the resources of the Multistate element
        /// </summary>
        public override void Dispose()
        {
            // The sound is stopped before the player is released, and the field is set to null so
            // the release is not repeated.
            if (m_SoundPlayer != null)
            {
                m_SoundPlayer.Stop();
                m_SoundPlayer.Dispose();
                m_SoundPlayer = null;
            }

            // Every interval and then the default state release their own resources.
            foreach (MultiStateIntervalBase interval in this.States)
            {
                interval.Dispose();
            }

            this.DefaultState.Dispose();

            environmentInfo = null;//ClientComponentManager instanz freigeben
            base.Dispose();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the display mode
        /// </summary>
        [LocalizableCategory("CATEGORY_MULTISTATEDISPLAY", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(100)]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_MODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_MODE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [HelpID(503422992)]
        public MultiStateDisplayModeConstants DisplayMode
        {
            get { return m_DisplayMode; }
            set
            {
                // Equal values and values outside the enum are ignored, so no bounds, sound or
                // change work is done for them.
                if (value != m_DisplayMode && Enum.IsDefined(typeof(MultiStateDisplayModeConstants), value))
                {
                    m_DisplayMode = value;
                    UpdateBounds();
                    // Sound plays only in custom mode, so a mode change can start or stop it.
                    UpdateSoundToPlay();
                    ((MultiStateDisplayInstrument)this.Owner).OnObjectChanged();
                    this.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets the Global settings of the multistate display
        /// </summary>
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_GLOBALSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_GLOBALSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(90)]
        [HelpID(503422993)]
        public MultiStateGlobalSettings GlobalSettings
        {
            get { return m_MultiStateGlobalSettings; }
        }

        /// <summary>
        /// Gets the Led settings of the multistate display
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_LEDSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_LEDSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(90)]
        [HelpID(503422994)]
        public MultiStateLedSettings LedSettings
        {
            // Shortcut into the global settings, shown in the grid as its own entry.
            get { return m_MultiStateGlobalSettings.Led; }
        }

        /// <summary>
        /// Gets the text settings of the multistate display 
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_TEXTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_TEXTSETTINGS", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(90)]
        [HelpID(503422995)]
        public MultiStateTextSettings TextSettings
        {
            get { return m_MultiStateGlobalSettings.Text; }
        }

        /// <summary>
        /// Gets the default state of the multistate display 
        /// </summary>
        [ExtendedPropertyGrid]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTSTATE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTSTATE", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(80)]
        [HelpID(503422996)]
        public MultiStateIntervalBase DefaultState
        {
            get { return m_DefaultState; }
        }

        /// <summary>
        /// Gets the default Color of the multistate display 
        /// </summary>
        [AlphaChannelSupported]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTCOLOR", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(80)]
        [HelpID(503422997)]
        public Color DefaultColor
        {
            // DefaultColor is the default state's LED color; LED_PropertyChanged reports a "Color"
            // change under this property's name.
            get { return m_DefaultState.Led.Color; }
            set { m_DefaultState.Led.Color = value; }
        }

        /// <summary>
        /// Gets or sets the default text of the multistate display 
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_DEFAULTTEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_DEFAULTTEXT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(80)]
        [HelpID(503422998)]
        public string DefaultText
        {
            // DefaultText is the default state's message text; Message_PropertyChanged reports a
            // "Text" change under this name.
            get { return m_DefaultState.Message.Text; }
            set { m_DefaultState.Message.Text = value; }
        }

        /// <summary>
        /// Gets the settings to import states of the multistate display 
        /// </summary>
        [OwnerDrawCell(typeof(ImportOwnerDrawButtonCell))]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_IMPORT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_IMPORT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(70)]
        [HelpID(503422999)]
        public IImportExportProvider ImportStates
        {
            // Import and export share one provider, which works on the interval collection handed
            // to it in the constructor.
            get { return m_ImportExportProvider; }
        }

        /// <summary>
        /// Gets the settings to export states of the multistate display 
        /// </summary>
        [OwnerDrawCell(typeof(ExportOwnerDrawButtonCell))]
        [DependencyInvokeBinding("IsExportPossible", true)]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_EXPORT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_EXPORT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(60)]
        [HelpID(503423000)]
        public IImportExportProvider ExportStates
        {
            // The export entry depends through its attribute on IsExportPossible, which is true
            // only when at least one state exists.
            get { return m_ImportExportProvider; }
        }

        /// <summary>
        /// Gets the states of the multistate display 
        /// </summary>
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_STATES", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_STATES", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(50)]
        [HelpID(503423001)]
        public MultiStateIntervals States
        {
            get { return m_MultiStateIntervals; }
        }

        /// <summary>
        /// Gets or sets active interval
        /// </summary>
        [Browsable(false)]
        public int ActiveIntervalIndex
        {
            get
            {
                // -1 means the default state is active; any other value indexes
                // m_MultiStateIntervals.
                return m_ActiveIntervalIndex;
            }
            set
            {
                if (m_ActiveIntervalIndex != value)
                {
                    // The setter only stores the index; repaint, active flags, sound and change
                    // events are handled by UpdateActiveState.
                    m_ActiveIntervalIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets the active state
        /// </summary>
        internal MultiStateInterval ActiveState
        {
            get
            {
                // Returns null when the default state is active, because the default state is not
                // part of the interval collection.
                MultiStateInterval activeInterval = null;
                if (ActiveIntervalIndex != -1)
                {
                    activeInterval = m_MultiStateIntervals.Item(ActiveIntervalIndex);
                }
                return activeInterval;
            }
        }

        /// <summary>
        /// Gets a bool indicating wehether the instrument is valid or not
        /// </summary>
        internal bool IsValid
        {
            // Validity is the owner's, and UpdateSoundToPlay checks it before any sound plays.
            get { return ((InstrumentCore)this.Owner).IsValid; }
        }

        /// <summary>
        /// Gets a default color manager belonging to the instrument
        /// </summary>
        internal DefaultColorManager DefaultColorManager
        {
            get { return m_DefaultColorManager; }
        }

        /// <summary>
        /// Gets the working root
        /// </summary>
        [Browsable(false)]
        public string WorkingRoot
        {
            get
            {
                // The root is cached once it is not empty; while it is empty and the environment
                // is known, it is fetched again on each read. The environment is set in
                // Owner_Created.
                if (String.IsNullOrEmpty(workingRoot) && (this.EnvironmentInfo != null))
                {
                    workingRoot = this.EnvironmentInfo.WorkingRoot;
                }
                return workingRoot;
            }
        }

        /// <summary>
        /// Gets the EnvironmentInfo
        /// </summary>
        private IEnvironmentInfo EnvironmentInfo
        {
            get
            {
                // Stays null until the owner's Created event has fired.
                return environmentInfo;
            }
        }


        /// <summary>
        /// Gets the parent instrument
        /// </summary>
        [Browsable(false)]
        public InstrumentRoot Instrument
        {
            get
            {
                // Returns the owner, which UpdateSoundToPlay compares against the static playing
                // instrument.
                return this.Owner;
            }
        }

        /// <summary>
        /// Gets the variable manger of the multistate display
        /// </summary>
        internal VariableManager VariableManager
        {
            // Null until SetVariableManager runs or a version 1 or later stream supplies one.
            get { return m_VariableManager; }
        }

        /// <summary>
        /// Gets a bool indicating wether the variable has no value at the moment or not
        /// </summary>
        internal bool VariableManagerHasNoValue
        {
            // A null value means the variable currently delivers nothing.
            get { return this.VariableManager.Value == null; }
        }

        /// <summary>
        /// Gets or sets a bool indicating wEether the variable is tabverbal or not
        /// </summary>
        [Browsable(false)]
        internal bool VariableIsTabVerbal
        {
            // Set in On_VariableChanged: true only for the two text-table conversion types.
            get { return m_VariableIsTabVerbal; }
            set { m_VariableIsTabVerbal = value; }
        }

        /// <summary>
        /// Gets or sets a bool indicating wEether the variable is compu tab or not
        /// </summary>
        [Browsable(false)]
        public bool VariableIsCompuTab
        {
            // Set in On_VariableChanged: true for the formula and text-table conversion types,
            // false for any other.
            get { return m_VariableIsCompuTab; }
            set { m_VariableIsCompuTab = value; }
        }

        /// <summary>
        /// Gets or sets a bool indicating wEether the export is possible or not
        /// </summary>
        [Browsable(false)]
        public bool IsExportPossible
        {
            // True only while at least one state exists.
            get { return m_MultiStateIntervals.Count > 0; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// One-shot handler hooked by both constructors; it fetches the environment once the owner
        /// has been created.
        /// </summary>
        void Owner_Created(object sender, EventArgs e)
        {
            //reset event handler of owners created event
            ((InstrumentCore)this.Owner).Created -= new EventHandler(Owner_Created);

            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so this handler runs only once.
            if (this.environmentInfo == null)
            {
                // The environment is fetched only if not already set, and WorkingRoot reads it
                // lazily afterwards.
                environmentInfo = this.Owner.GetClientComponent<IEnvironmentInfo>();
            }
        }

        /// <summary>
        /// Method that is called when this instrument is being deleted
        /// </summary>
        internal void OnStartDeleting()
        {
            // Re-evaluates the sound before the handlers are removed, so this instrument's sound
            // is stopped when the mode is not custom or the owner is no longer valid.
            UpdateSoundToPlay();
            UnRegisterEvents();
        }


        /// <summary>
        /// Method that is called when this instrument is being created
        /// </summary>
        internal void OnEndCreating()
        {
            // Paths of the default state and of each interval are refreshed before anything is
            // drawn.
            m_DefaultState.UpdatePathInfos();
            // The stored index starts at -1, so the default state is flagged active to match
            // before the first value is evaluated.
            m_DefaultState.IsActiveInterval = true;
            foreach (MultiStateInterval interval in m_MultiStateIntervals)
            {
                interval.UpdatePathInfos();
            }
            // Bounds are computed first so the invalidation in UpdateActiveState covers the final
            // layout.
            this.UpdateBounds();
            UpdateActiveState();
        }

        #region bound calculations

        /// <summary>
        /// Updates the bounds depending on the elements
        /// </summary>
        internal void UpdateBounds()
        {
            // The global settings lay out LED, text and picture inside the current bounds, and the
            // element then repaints itself.
            m_MultiStateGlobalSettings.CalculateBounds(this.Bounds);
            this.Invalidate();
        }

        /// <summary>
        /// Initializes the Default State
        /// </summary>
        private void InitializeDefaultState()
        {
            // The default state is built on the interval collection but is not stored in it, which
            // is why index -1 stands for it.
            m_DefaultState = new MultiStateIntervalBase(m_MultiStateIntervals);
            // Starts with the localized default text, which InitializeMessageProperties may
            // replace.
            m_DefaultState.Message.Text = Resources.DEFAULTSTATE_TEXT;
            RegisterDefaultStateEvents();
        }

        #endregion

        /// <summary>
        /// This method has to set the variable manager instance.
        /// </summary>
        /// <param name="variableManager">The variable manager instance.</param>
        internal void SetVariableManager(VariableManager variableManager)
        {
            // Stores the manager and hooks its value, conversion-mode and variable events, so
            // value changes drive UpdateActiveState from then on.
            m_VariableManager = variableManager;
            RegisterVariableManagerEvents();
        }

        /// <summary>
        /// Updates the active state
        /// </summary>
        internal void UpdateActiveState()
        {
            // Default call from value and conversion-mode events: repaints only on an index change
            // or a NaN change, and raises the owner's change event.
            UpdateActiveState(false, false);
        }

        /// <summary>
        /// Updates the active state
        /// </summary>
        /// <param name="forceInvalidation">parameter force reinvalidation</param>
        /// <param name="preventChangeEvent">parameter to avoid change event</param>
        internal void UpdateActiveState(bool forceInvalidation, bool preventChangeEvent)
        {
            // The manager's value is read as a double, and NaN is treated as "no value".
            double currentValue = ((IValueAccessAsDouble)m_VariableManager).Value;
            
            // A change between NaN and a number forces a repaint and sound update even when the state
            // index does not change, for example when the value arrives and still maps to the
            // default state.
            if (Double.IsNaN(m_LastValue) != Double.IsNaN(currentValue))
            {
                forceInvalidation = true;
            }


            // The value is kept only to detect NaN changes on the next call; it plays no part in
            // choosing the state.
            m_LastValue = currentValue;            
            int previousState = this.ActiveIntervalIndex;
            // Example: with intervals [0,10] and [20,50], a value of 25 gives index 1 and a value
            // of 15 gives -1, the default state.
            this.ActiveIntervalIndex = m_MultiStateIntervals.GetStateForValue(currentValue, m_VariableManager.ValueConversionMode);

            //Reset old ActiveState
            if ((previousState != this.ActiveIntervalIndex) && (m_MultiStateIntervals.Count > previousState))
            {
                if (previousState == -1)
                {
                    DefaultState.IsActiveInterval = false;
                }
                else
                {
                    this.m_MultiStateIntervals.Item(previousState).IsActiveInterval = false;
                }

                //Set new ActiveState
                if (this.ActiveIntervalIndex == -1)
                {
                    DefaultState.IsActiveInterval = true;
                }
                else
                {
                    this.m_MultiStateIntervals.Item(this.ActiveIntervalIndex).IsActiveInterval = true;
                }
            }

            // A repaint and a sound update run on an index change or when forced, for example by a
            // NaN change with the index unchanged.
            if (previousState != this.ActiveIntervalIndex || forceInvalidation)
            {
                this.Invalidate(this.Bounds);
                UpdateSoundToPlay();

                // The owner is told only about real index changes and only when events are
                // allowed; the old interface is null when the default state was active before.
                if (!preventChangeEvent && this.Owner != null && m_MultiStateIntervals.Count > previousState)
                {
                    IViMultiStateInterval oldIntervalInterface = null;
                    if (previousState >= 0)
                    {
                        oldIntervalInterface = m_MultiStateIntervals.Item(previousState);
                    }

                    if (previousState != this.ActiveIntervalIndex)
                    {
                        ((MultiStateDisplayInstrument)(this.Owner)).OnActiveStateChanged(oldIntervalInterface);
                    }
                }
            }
        }



        /// <summary>
        /// Updates the SoundPlayer and plays the sound file that fit ActiveState
        /// </summary>
        internal void UpdateSoundToPlay()
        {
            // plays only in custom mode and while the instrument is valid
            if (m_DisplayMode != MultiStateDisplayModeConstants.MultiStateDisplayModeCustom || !((InstrumentCore)this.Owner).IsValid)
            {
                // The static field is shared by all displays, so the sound is stopped only when
                // this instrument holds the playing slot and a sound from another display is left
                // alone.
                if (this.Instrument == s_InstrumentPlayingSound)
                {
                    m_SoundPlayer.Stop();
                    s_InstrumentPlayingSound = null;
                }
                return;
            }

            // try to stop playing sound if a new sound will be played
            if (m_SoundPlayer != null && s_InstrumentPlayingSound != null && this.Instrument == s_InstrumentPlayingSound)
            {
                m_SoundPlayer.Stop();
                s_InstrumentPlayingSound = null;
            }

            // decide which State should be played
            MultiStateIntervalBase soundInterval = m_DefaultState;

            // The same index-to-state rule as in DrawContent: -1 plays the default state's sound.
            if (ActiveIntervalIndex != -1)
            {
                soundInterval = m_MultiStateIntervals.Item(ActiveIntervalIndex);
            }

            if (soundInterval != null)
            {
                Sound sound = soundInterval.Sound;
                // Play reports whether a sound was started, and only then is this instrument
                // recorded as the one currently playing.
                if (sound.Play(m_SoundPlayer))
                {
                    s_InstrumentPlayingSound = (MultiStateDisplayInstrument)this.Instrument;
                }
            }         
        }
        /// <summary>
        /// Unregisters all events
        /// </summary>
        private void UnRegisterEvents()
        {
            // Unhooks this element's own handlers, then asks the settings and intervals to unhook
            // theirs; OnStartDeleting calls this.
            UnRegisterVariableManagerEvents();
            UnRegisterDefaultStateEvents();

            m_MultiStateGlobalSettings.UnRegisterEvents();
            this.m_MultiStateIntervals.UnRegisterEvents();
        }

        /// <summary>
        /// Hooks the three default-state parts so their changes are reported as properties of this
        /// element through the handlers below.
        /// </summary>
        private void RegisterDefaultStateEvents()
        {
            m_DefaultState.Message.PropertyChanged += new PropertyChangedEventHandler(Message_PropertyChanged);
            m_DefaultState.Led.PropertyChanged += new PropertyChangedEventHandler(LED_PropertyChanged);
            m_DefaultState.Picture.PropertyChanged += new PropertyChangedEventHandler(Picture_PropertyChanged);
        }
        private void RegisterVariableManagerEvents()
        {
            // The null check allows calls before a manager is assigned, such as from
            // OnActiveStateChanged or OnDeserialization.
            if (this.m_VariableManager != null)
            {
                this.m_VariableManager.ValueChanged += new EventHandler(OnValueChanged);
                this.m_VariableManager.ValueConversionModeChanged += new VariableManagerBase.ValueConversionModeChangedEventHandler(OnValueConversionModeChanged);
                this.m_VariableManager.VariableChanged += new EventHandler(On_VariableChanged);

            }
        }

        /// <summary>
        /// Removes the same three handlers, matched by delegate equality with the ones added in
        /// RegisterVariableManagerEvents.
        /// </summary>
        private void UnRegisterVariableManagerEvents()
        {
            if (this.m_VariableManager != null)
            {
                this.m_VariableManager.ValueChanged -= new EventHandler(OnValueChanged);
                this.m_VariableManager.ValueConversionModeChanged -= new VariableManagerBase.ValueConversionModeChangedEventHandler(OnValueConversionModeChanged);
                this.m_VariableManager.VariableChanged -= new EventHandler(On_VariableChanged);
            }
        }

        private void UnRegisterDefaultStateEvents()
        {
            m_DefaultState.Message.PropertyChanged -= new PropertyChangedEventHandler(Message_PropertyChanged);
            m_DefaultState.Led.PropertyChanged -= new PropertyChangedEventHandler(LED_PropertyChanged);
            m_DefaultState.Picture.PropertyChanged -= new PropertyChangedEventHandler(Picture_PropertyChanged);
        }

        /// <summary>
        /// Handles a new or changed variable binding: sets the formula and text-table flags, and
        /// rebuilds the states from the variable's info, recalculates their ranges, and passes the
        /// event to each interval's range.
        /// </summary>
        private void On_VariableChanged(Object sender, EventArgs e)
        {
            VaVariableConversionTypeConstants conversionType = this.m_VariableManager.ConversionType;
            if ((conversionType == VaVariableConversionTypeConstants.conversionTypeComputationFormulaLinear) ||
                (conversionType == VaVariableConversionTypeConstants.conversionTypeComputationFormula) ||
                (conversionType == VaVariableConversionTypeConstants.conversionTypeTabVerb) ||
                (conversionType == VaVariableConversionTypeConstants.conversionTypeTabVerbRanges))
            {
                VariableIsCompuTab = true;
                if ((conversionType == VaVariableConversionTypeConstants.conversionTypeTabVerb)
                        || (conversionType == VaVariableConversionTypeConstants.conversionTypeTabVerbRanges))
                {
                    VariableIsTabVerbal = true;
                }
                else
                {
                    VariableIsTabVerbal = false;
                }

                // Stays empty when the manager is disabled or has no variable info, and an empty
                // name always leads to a rebuild below.
                string newConnectedVariableName = String.Empty;

                if (this.m_VariableManager != null && this.m_VariableManager.Enabled)
                {
                    IVaVariableInfo varInfo = this.m_VariableManager.GetVariableInfo();
                    if (varInfo != null)
                        newConnectedVariableName = varInfo.UniqueName;
                }
                // A loaded element that has states keeps them on the first call after loading; a
                // loaded element with no states is rebuilt at once.
                if (!m_DeserializationFlag || m_MultiStateIntervals.Count == 0)
                {
                    bool isConversionModeVariableChanging = false;
                    // Same non-empty name as before means only the conversion changed, so the
                    // existing states are kept. Example: "A" after "A" keeps the states, while "B"
                    // after "A" rebuilds them.
                    if (!String.IsNullOrEmpty(this.lastConnectedVariableName) && !String.IsNullOrEmpty(newConnectedVariableName))
                    {
                        if (this.lastConnectedVariableName == newConnectedVariableName)
                        {
                            isConversionModeVariableChanging = true;
                        }
                    }
                    if (!isConversionModeVariableChanging)
                    {
                        m_MultiStateIntervals.CreateStatesFromVariableInfo();
                    }
                }
                // The flag is cleared only in this branch, so a first call with another conversion
                // type leaves it set for a later call.
                m_DeserializationFlag = false;
                this.lastConnectedVariableName = newConnectedVariableName; 
            }
            else
            {
                VariableIsCompuTab = false;
                VariableIsTabVerbal = false;
                // Without a formula or text table, ranges are recalculated on raw values.
                m_MultiStateIntervals.CalculateInvervallRanges(ValueConversionMode.valueConversionModeNone);
            }

            // Every interval's range is told about the variable change after the flags and states
            // have been updated.
            foreach (MultiStateInterval interval in m_MultiStateIntervals)
            {
                interval.Range.OnVariableManagerVariableChanged(sender, e);
            }
        }

        private void OnValueConversionModeChanged(ValueConversionMode mode)
        {
            // The active state is re-evaluated first, then each range is told about the new mode.
            UpdateActiveState();

            foreach (MultiStateInterval interval in m_MultiStateIntervals)
            {
                interval.Range.OnValueConversionModeChanged(mode);
            }
        }

        private void OnValueChanged(object sender, EventArgs args)
        {
            // Each value change re-evaluates the state with the defaults: no forced repaint, owner
            // change event allowed.
            UpdateActiveState();

        }
        internal void OnActiveStateChanged(ActiveStateChangedEventArgs e)
        {
            // The sound is re-evaluated before the value handlers are switched.
            UpdateSoundToPlay();

            // Value events are hooked only while active, so an inactive element does not react to
            // variable changes.
            if (e.IsActive)
            {
                RegisterVariableManagerEvents();
            }
            else
            {
                UnRegisterVariableManagerEvents();
            }
            // The intervals receive the same event after this element has updated itself.
            m_MultiStateIntervals.OnActiveStateChanged(e);
        }
        private void Message_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The message "Text" is exposed on this element as DefaultText, so that name is
            // reported; other message properties keep their own names.
            if (e.PropertyName == "Text")
            {
                FirePropertyChanged("DefaultText");
            }
            else
            {
                FirePropertyChanged(e.PropertyName);
            }
        }
        private void LED_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only the LED color is reported, as DefaultColor; other LED changes are not passed
            // on.
            if (e.PropertyName == "Color")
            {
                FirePropertyChanged("DefaultColor");
            }
        }
        private void Picture_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Picture changes are reported under their own property names.
            FirePropertyChanged(e.PropertyName);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Written as the stream version; new serialized keys need this raised and a matching gated
        /// read in the deserializing constructor.
        /// </summary>
        private const int c_CurrentVersion = 2;

        private VariableManager m_VariableManager;

        private MultiStateGlobalSettings m_MultiStateGlobalSettings = null;

        private MultiStateIntervals m_MultiStateIntervals = null;

        private MultiStateIntervalBase m_DefaultState;

        /// <summary>
        /// Static, so it records one playing instrument for all multistate displays in the process.
        /// </summary>
        private static MultiStateDisplayInstrument s_InstrumentPlayingSound;

        private SoundPlayer m_SoundPlayer = null;

        private MultiStateImportExportProvider m_ImportExportProvider = null;

        private DefaultColorManager m_DefaultColorManager;

        private IEnvironmentInfo environmentInfo = null;

        /// <summary>
        /// -1 means the default state is active, which matches a fresh element before any value is
        /// evaluated.
        /// </summary>
        private int m_ActiveIntervalIndex = -1;

        /// <summary>
        /// This is also the mode kept when a stream older than version 2 is loaded.
        /// </summary>
        private MultiStateDisplayModeConstants m_DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText;

        /// <summary>
        /// Starts as NaN, so the first real value counts as a NaN change and forces a repaint.
        /// </summary>
        private double m_LastValue = Double.NaN;
      
        private bool m_VariableIsTabVerbal = false;

        private bool m_VariableIsCompuTab = false;

        /// <summary>
        /// Set only by the deserializing constructor and cleared by On_VariableChanged in its
        /// formula and text-table branch.
        /// </summary>
        private bool m_DeserializationFlag = false;

        /// <summary>
        /// The unique name of the last connected variable, compared in On_VariableChanged to tell a
        /// conversion-only change from a new variable.
        /// </summary>
        private string lastConnectedVariableName = String.Empty;

        #endregion
    }
        #endregion
}
