// Stand-in of the host program: places Multi-State Display instruments on a panel, connects them to stand-in
// signals, paints them, edits them in property grids, imports/exports their states, saves and opens layouts
// (also layouts of the older program) and shows the errors the plug-in reports.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Host
{
    public class HostForm : Form, IEnvironmentInfo
    {
        // A stand-in measured signal: how an instrument connects to it, and its current value (NaN = no value).
        private class Signal
        {
            public string Name;
            public Action<VariableManager> Connect;
            public double Value = double.NaN;
        }

        // Shows an item of a list through the properties of the list's item type only (the host grid's columns).
        private class ListItemView : CustomTypeDescriptor
        {
            private readonly object m_Item;
            private readonly Type m_ItemType;

            /// <summary>
            /// Members that are not overridden fall back to CustomTypeDescriptor's parentless
            /// defaults (no attributes, no events, a plain TypeConverter), not to the item's own
            /// type.
            /// </summary>
            public ListItemView(object item, Type itemType)
            {
                m_Item = item;
                m_ItemType = itemType;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return TypeDescriptor.GetProperties(m_ItemType);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return TypeDescriptor.GetProperties(m_ItemType, attributes);
            }

            public override object GetPropertyOwner(PropertyDescriptor pd)
            {
                return m_Item;
            }

            public override string GetClassName()
            {
                return m_Item.ToString();
            }
        }

        // A read-only property with an editor, which the host's grid opens too: the editor changes the value in place.
        private class InPlaceEditedProperty : PropertyDescriptor
        {
            private readonly PropertyDescriptor m_Inner;

            public InPlaceEditedProperty(PropertyDescriptor inner)
                : base(inner)
            {
                m_Inner = inner;
            }

            public override Type ComponentType { get { return m_Inner.ComponentType; } }
            /// <summary>
            /// Reports the property as writable although the wrapped one is read-only, so the
            /// PropertyGrid runs the row's editor instead of locking the row.
            /// </summary>
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return m_Inner.PropertyType; } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return m_Inner.GetValue(component); }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            /// <summary>
            /// Unlike a reflected property descriptor, this drops the value and never sets the
            /// wrapped property; it only raises ValueChanged. An edit therefore takes effect only
            /// if the editor already changed the object it was given.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                OnValueChanged(component, EventArgs.Empty);
            }
        }

        private class InPlaceEditProvider : TypeDescriptionProvider
        {
            private class Descriptor : CustomTypeDescriptor
            {
                public Descriptor(ICustomTypeDescriptor parent)
                    : base(parent)
                {
                }

                public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
                {
                    return new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>()
                        .Select(p => p.IsReadOnly && p.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) != null ? new InPlaceEditedProperty(p) : p).ToArray());
                }

                public override PropertyDescriptorCollection GetProperties()
                {
                    return GetProperties(null);
                }
            }

            public InPlaceEditProvider(TypeDescriptionProvider parent)
                : base(parent)
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new Descriptor(base.GetTypeDescriptor(objectType, instance));
            }
        }

        private class Canvas : Panel
        {
            public Canvas()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
                BackColor = Color.White;
            }
        }

        public const string NoSignal = "(none)";
        private const string ResourceBaseName = "torneTec.Visualization.Instruments.Properties.Resources";

        private readonly InstrumentContainer m_Panel = new InstrumentContainer();
        private readonly Dictionary<string, Signal> m_Signals = new Dictionary<string, Signal>();
        private readonly List<string> m_Errors = new List<string>();
        private string m_WorkingRoot = Environment.CurrentDirectory;
        private bool m_Running;
        private bool m_UpdatingControls;
        private INotifyListChanged m_ListenedList;
        private INotifyPropertyChanged m_ListenedQuickAccess;
        private INotifyPropertyChanged m_ListenedGlobalSettings;

        private readonly Canvas m_Canvas = new Canvas();
        private readonly ComboBox m_SignalBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        private readonly TextBox m_ValueBox = new TextBox { Width = 90 };
        private readonly Label m_RunLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        // Alphabetical: Mono's grid drops a property whose label equals its category's name (OpElt, "Multi-state display").
        private readonly System.Windows.Forms.PropertyGrid m_Grid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill, PropertySort = PropertySort.Alphabetical };
        private readonly ListBox m_StatesList = new ListBox { Dock = DockStyle.Top, Height = 140, IntegralHeight = false };
        private readonly System.Windows.Forms.PropertyGrid m_StateGrid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private readonly System.Windows.Forms.PropertyGrid m_QuickAccessGrid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill };
        private readonly Button m_ImportButton = new Button { Text = "Import...", AutoSize = true };
        private readonly Button m_ExportButton = new Button { Text = "Export...", AutoSize = true };
        private readonly ToolStripMenuItem m_StartItem = new ToolStripMenuItem("Start");
        private readonly ToolStripMenuItem m_StopItem = new ToolStripMenuItem("Stop");

        public HostForm()
        {
            Text = "Multi-State Display host (stand-in)";
            Size = new Size(1150, 720);
            m_Panel.Client = this;
            m_Panel.RegisterClientComponent<IEnvironmentInfo>(this);
            InstrumentRelatedFileManagerAccess.RootDirectory = m_WorkingRoot;
            AddSignal("Speed", vm => vm.Connect("Speed"));
            AddSignal("Status", vm => vm.ConnectValueTable("Status", new[]
            {
                new KeyValuePair<double, string>(0, "Off"), new KeyValuePair<double, string>(1, "On"), new KeyValuePair<double, string>(2, "Error")
            }));
            AddSignal("Temperature", vm => vm.ConnectValueRanges("Temperature", new[]
            {
                Tuple.Create(-40.0, 0.0, "Cold"), Tuple.Create(0.0, 60.0, "Normal"), Tuple.Create(60.0, 150.0, "Hot")
            }));
            ShowExtendedPropertiesExpanded(typeof(MultiStateDisplayInstrument).Assembly);
            BuildControls();
            VisualizationErrorManager.ErrorNotified += OnErrorNotified;
            UpdateControls();
        }

        #region What tests and the UI call

        // Every error reported by the plug-in or met by the host, in order.
        public List<string> Errors
        {
            get { return m_Errors; }
        }

        // Off for unattended runs: errors are then only collected in Errors.
        public bool ShowErrorDialogs { get; set; } = true;

        public string[] SignalNames
        {
            get { return m_Signals.Keys.ToArray(); }
        }

        public IList<MultiStateDisplayInstrument> Instruments
        {
            get { return m_Panel.Instruments.OfType<MultiStateDisplayInstrument>().ToList(); }
        }

        public IList<MultiStateDisplayInstrument> SelectedInstruments
        {
            get { return Instruments.Where(i => i.Selected).ToList(); }
        }

        // The instrument whose states, import/export and quick access are shown: the first selected one.
        public MultiStateDisplayInstrument SelectedInstrument
        {
            get { return Instruments.FirstOrDefault(i => i.Selected); }
        }

        public string WorkingRoot
        {
            get { return m_WorkingRoot; }
        }

        public static string InstrumentDisplayName
        {
            get
            {
                InstrumentAttributesAttribute attributes = GetInstrumentAttributes();
                return new ResourceManager(ResourceBaseName, typeof(MultiStateDisplayInstrument).Assembly).GetString(attributes.DisplayNameResourceKey) ?? attributes.Name;
            }
        }

        public static Image GetInstrumentIcon()
        {
            using (IInstrumentIcon icon = (IInstrumentIcon)Activator.CreateInstance(GetInstrumentAttributes().Icon, true))
            {
                return icon.Icon.ToBitmap();
            }
        }

        // Places a new instrument with its default size, runs its creation and selects it.
        public MultiStateDisplayInstrument AddInstrument()
        {
            MultiStateDisplayInstrument instrument = new MultiStateDisplayInstrument();
            instrument.Bounds = new Rectangle(NextPosition(), instrument.Bounds.Size);
            Place(instrument);
            instrument.Create();
            StartLife(instrument);
            instrument.Select();
            OnSelectionChanged();
            return instrument;
        }

        public void Select(MultiStateDisplayInstrument instrument, bool addToSelection)
        {
            if (addToSelection)
            {
                instrument.SelectMulti();
            }
            else
            {
                instrument.Select();
            }
            OnSelectionChanged();
        }

        // A click: the top-most instrument under the point; Ctrl adds or removes it, empty space clears.
        public void SelectAt(Point point, bool control)
        {
            MultiStateDisplayInstrument hit = Instruments.LastOrDefault(i => i.Bounds.Contains(point));
            if (hit == null)
            {
                if (!control)
                {
                    DeselectAll();
                }
            }
            else if (control && hit.Selected)
            {
                hit.Deselect();
            }
            else if (control)
            {
                hit.SelectMulti();
            }
            else
            {
                hit.Select();
            }
            OnSelectionChanged();
        }

        public void DeselectAll()
        {
            foreach (MultiStateDisplayInstrument instrument in Instruments)
            {
                instrument.Deselect();
            }
            OnSelectionChanged();
        }

        public void DeleteSelected()
        {
            IList<MultiStateDisplayInstrument> selected = SelectedInstruments;
            ShowSelection(new MultiStateDisplayInstrument[0]);
            foreach (MultiStateDisplayInstrument instrument in selected)
            {
                Remove(instrument);
            }
            OnSelectionChanged();
        }

        // Connects the selected instruments to the named signal; null or NoSignal disconnects them.
        public void SetSignal(string signalName)
        {
            Signal signal = null;
            if (signalName != null && signalName != NoSignal && !m_Signals.TryGetValue(signalName, out signal))
            {
                throw new ArgumentException("Unknown signal " + signalName, "signalName");
            }
            foreach (MultiStateDisplayInstrument instrument in SelectedInstruments)
            {
                if (signal == null)
                {
                    instrument.MainVariableManager.Disconnect();
                    instrument.MainVariableManager.RawValue = double.NaN;
                }
                else
                {
                    signal.Connect(instrument.MainVariableManager);
                    instrument.MainVariableManager.RawValue = signal.Value;
                }
                instrument.SetModified();
                instrument.Invalidate();
            }
            OnSelectionChanged();
        }

        public string GetSignal(MultiStateDisplayInstrument instrument)
        {
            IVaVariableInfo variable = instrument.MainVariableManager.GetVariableInfo();
            return variable != null ? variable.UniqueName : null;
        }

        // Sets the value of the selected instrument's signal (NaN = no value); every instrument on it follows.
        public void SetValue(double value)
        {
            MultiStateDisplayInstrument instrument = SelectedInstrument;
            string signal = instrument != null ? GetSignal(instrument) : null;
            if (signal == null)
            {
                ReportError("The selected instrument is not connected to a signal.");
                return;
            }
            SetSignalValue(signal, value);
        }

        public void SetNoValue()
        {
            SetValue(double.NaN);
        }

        public void SetSignalValue(string signalName, double value)
        {
            m_Signals[signalName].Value = value;
            foreach (MultiStateDisplayInstrument instrument in Instruments)
            {
                if (GetSignal(instrument) == signalName)
                {
                    instrument.MainVariableManager.RawValue = value;
                }
            }
            UpdateControls();
        }

        public void StartMeasurement()
        {
            m_Running = true;
            foreach (MultiStateDisplayInstrument instrument in Instruments)
            {
                instrument.Activate();
                // The first sample: the signal's current value, which the host keeps in each manager on it.
                instrument.MainVariableManager.RawValue = instrument.MainVariableManager.RawValue;
            }
            UpdateControls();
        }

        public void StopMeasurement()
        {
            m_Running = false;
            foreach (MultiStateDisplayInstrument instrument in Instruments)
            {
                instrument.Deactivate();
            }
            UpdateControls();
        }

        // The States list of the selected instrument, as the host's grid sees it.
        public IPropertyGridBaseList SelectedStates
        {
            get
            {
                MultiStateDisplayInstrument instrument = SelectedInstrument;
                return instrument != null ? instrument.OpElt.States : null;
            }
        }

        public void AddState()
        {
            IProvideAdd list = SelectedStates as IProvideAdd;
            if (list != null)
            {
                list.Add();
                m_StatesList.SelectedIndex = m_StatesList.Items.Count - 1;
            }
        }

        public void RemoveState()
        {
            IProvideRemove list = SelectedStates as IProvideRemove;
            int index = m_StatesList.SelectedIndex;
            if (list != null && index >= 0)
            {
                list.Remove(index);
                m_StatesList.SelectedIndex = Math.Min(index, m_StatesList.Items.Count - 1);
            }
        }

        public void MoveStateUp()
        {
            IPropertyGridSortableList list = SelectedStates as IPropertyGridSortableList;
            int index = m_StatesList.SelectedIndex;
            if (list != null && index > 0)
            {
                list.MoveUp(index);
                m_StatesList.SelectedIndex = index - 1;
            }
        }

        public void MoveStateDown()
        {
            IPropertyGridSortableList list = SelectedStates as IPropertyGridSortableList;
            int index = m_StatesList.SelectedIndex;
            if (list != null && index >= 0 && index < m_StatesList.Items.Count - 1)
            {
                list.MoveDown(index);
                m_StatesList.SelectedIndex = index + 1;
            }
        }

        public IImportExportProvider ImportProvider
        {
            get
            {
                MultiStateDisplayInstrument instrument = SelectedInstrument;
                return instrument != null ? instrument.OpElt.ImportStates : null;
            }
        }

        // Export is offered only while the instrument says it is possible (IsExportPossible).
        public IImportExportProvider ExportProvider
        {
            get
            {
                MultiStateDisplayInstrument instrument = SelectedInstrument;
                return instrument != null && instrument.OpElt.IsExportPossible ? instrument.OpElt.ExportStates : null;
            }
        }

        public void ImportStates(string path)
        {
            IImportExportProvider provider = ImportProvider;
            if (provider != null)
            {
                Run(() => provider.Import(path));
                RefreshSelection();
            }
        }

        public void ExportStates(string path)
        {
            IImportExportProvider provider = ExportProvider;
            if (provider != null)
            {
                Run(() => provider.Export(path));
            }
        }

        // Binary serialization of the working root, relative to the layout's folder (the paths in the layout are
        // relative to it; saving leaves it as it is), then of the panel's instruments, in paint order.
        public void SaveLayout(string path)
        {
            Run(() =>
            {
                InstrumentRoot[] instruments = m_Panel.Instruments.ToArray();
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                string root = Uri.UnescapeDataString(new Uri(folder + "/").MakeRelativeUri(new Uri(m_WorkingRoot + "/")).ToString()).TrimEnd('/');
                using (FileStream stream = File.Create(path))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, root);
                    // An object[]: Mono's formatter refuses an array whose element type (InstrumentRoot) is not serializable.
                    formatter.Serialize(stream, instruments.Cast<object>().ToArray());
                }
                foreach (InstrumentRoot instrument in instruments)
                {
                    instrument.Modified = false;
                }
            });
        }

        // Replaces the working root by the layout's and the panel's instruments by those of the saved layout.
        public void OpenLayout(string path)
        {
            Run(() =>
            {
                object[] instruments;
                string oldRoot = m_WorkingRoot;
                using (FileStream stream = File.OpenRead(path))
                {
                    var formatter = new BinaryFormatter();
                    SetWorkingRoot(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), (string)formatter.Deserialize(stream))));
                    try
                    {
                        instruments = (object[])formatter.Deserialize(stream);
                    }
                    catch
                    {
                        SetWorkingRoot(oldRoot);
                        throw;
                    }
                }
                ClearPanel();
                foreach (MultiStateDisplayInstrument instrument in instruments.OfType<MultiStateDisplayInstrument>())
                {
                    Place(instrument);
                    instrument.EndLoading();
                    StartLife(instrument);
                    string signal = GetSignal(instrument);
                    instrument.MainVariableManager.RawValue = signal != null && m_Signals.ContainsKey(signal) ? m_Signals[signal].Value : double.NaN;
                }
            });
            OnSelectionChanged();
        }

        // A layout of the older program: the instrument type GUID (16 bytes) and the archive bytes (see README).
        public void OpenLegacyLayout(string path)
        {
            Run(() =>
            {
                byte[] bytes = File.ReadAllBytes(path);
                if (bytes.Length < 16)
                {
                    throw new InvalidDataException(path + " is not a layout of the older program.");
                }
                byte[] guid = new byte[16];
                Array.Copy(bytes, guid, 16);
                IList<MultiStateDisplayInstrument> old = Instruments;
                string oldRoot = m_WorkingRoot;
                SetWorkingRoot(Path.GetDirectoryName(Path.GetFullPath(path)));
                MultiStateDisplayInstrument instrument = new MultiStateDisplayInstrument();
                instrument.Bounds = new Rectangle(new Point(20, 20), instrument.Bounds.Size);
                Place(instrument);
                try
                {
                    instrument.LoadFromLegacy(new Guid(guid), new LegacyStream(new MemoryStream(bytes, 16, bytes.Length - 16, false)));
                }
                catch
                {
                    instrument.Invalidated -= Instrument_Invalidated;
                    m_Panel.Remove(instrument);
                    SetWorkingRoot(oldRoot);
                    throw;
                }
                ShowSelection(new MultiStateDisplayInstrument[0]);
                foreach (MultiStateDisplayInstrument oldInstrument in old)
                {
                    Remove(oldInstrument);
                }
                StartLife(instrument);
            });
            OnSelectionChanged();
        }

        public void ReportError(string message)
        {
            m_Errors.Add(message);
            if (ShowErrorDialogs)
            {
                MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Instrument life

        private static InstrumentAttributesAttribute GetInstrumentAttributes()
        {
            return (InstrumentAttributesAttribute)Attribute.GetCustomAttribute(typeof(MultiStateDisplayInstrument), typeof(InstrumentAttributesAttribute));
        }

        // The host's grid shows the value of an [ExtendedPropertyGrid] property with its own properties and opens the
        // editor of a read-only property.
        private static void ShowExtendedPropertiesExpanded(System.Reflection.Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                foreach (System.Reflection.PropertyInfo property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
                {
                    if (property.IsDefined(typeof(ExtendedPropertyGridAttribute), true) && !TypeDescriptor.GetConverter(property.PropertyType).GetPropertiesSupported())
                    {
                        TypeDescriptor.AddAttributes(property.PropertyType, new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
                    }
                }
                if (type.GetProperties().Any(p => !p.CanWrite && p.IsDefined(typeof(EditorAttribute), true)))
                {
                    TypeDescriptor.AddProvider(new InPlaceEditProvider(TypeDescriptor.GetProvider(type)), type);
                }
            }
        }

        private void AddSignal(string name, Action<VariableManager> connect)
        {
            m_Signals.Add(name, new Signal { Name = name, Connect = connect });
        }

        private Point NextPosition()
        {
            int step = m_Panel.Instruments.Count % 10;
            return new Point(20 + step * 30, 20 + step * 70);
        }

        private void Place(MultiStateDisplayInstrument instrument)
        {
            instrument.Invalidated += Instrument_Invalidated;
            m_Panel.Add(instrument);
        }

        // Once created or loaded, an instrument is active only while the measurement runs.
        private void StartLife(MultiStateDisplayInstrument instrument)
        {
            instrument.Deactivate();
            if (m_Running)
            {
                instrument.Activate();
            }
            instrument.Invalidate();
        }

        private void Remove(MultiStateDisplayInstrument instrument)
        {
            instrument.Delete();
            instrument.Invalidated -= Instrument_Invalidated;
            m_Canvas.Invalidate();
        }

        private void ClearPanel()
        {
            ShowSelection(new MultiStateDisplayInstrument[0]);
            foreach (MultiStateDisplayInstrument instrument in Instruments)
            {
                Remove(instrument);
            }
        }

        private void SetWorkingRoot(string directory)
        {
            m_WorkingRoot = directory;
            InstrumentRelatedFileManagerAccess.RootDirectory = directory;
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportError(ex.Message);
            }
        }

        private void Instrument_Invalidated(object sender, InvalidateEventArgs e)
        {
            if (m_Canvas.InvokeRequired)
            {
                m_Canvas.BeginInvoke(new Action(() => m_Canvas.Invalidate(Rectangle.Inflate(e.InvalidRect, 1, 1))));
            }
            else
            {
                m_Canvas.Invalidate(Rectangle.Inflate(e.InvalidRect, 1, 1));
            }
        }

        private void OnErrorNotified(string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ReportError(message)));
            }
            else
            {
                ReportError(message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            VisualizationErrorManager.ErrorNotified -= OnErrorNotified;
            base.Dispose(disposing);
        }

        #endregion

        #region Window

        private void BuildControls()
        {
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open layout...", null, (s, e) => AskPath(new OpenFileDialog(), LayoutFilter, null, OpenLayout));
            file.DropDownItems.Add("Save layout...", null, (s, e) => AskPath(new SaveFileDialog(), LayoutFilter, "Layout.msdlayout", SaveLayout));
            file.DropDownItems.Add("Open older layout...", null, (s, e) => AskPath(new OpenFileDialog(), "Older layouts (*.olay)|*.olay|All files (*.*)|*.*", null, OpenLegacyLayout));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            ToolStripMenuItem instrumentMenu = new ToolStripMenuItem("Instrument");
            instrumentMenu.DropDownItems.Add("Add " + InstrumentDisplayName, GetInstrumentIcon(), (s, e) => AddInstrument());
            instrumentMenu.DropDownItems.Add(new ToolStripMenuItem("Delete", null, (s, e) => DeleteSelected(), Keys.Delete));
            ToolStripMenuItem measurement = new ToolStripMenuItem("Measurement");
            m_StartItem.Click += (s, e) => StartMeasurement();
            m_StopItem.Click += (s, e) => StopMeasurement();
            measurement.DropDownItems.AddRange(new ToolStripItem[] { m_StartItem, m_StopItem });
            menu.Items.AddRange(new ToolStripItem[] { file, instrumentMenu, measurement });

            FlowLayoutPanel signalBar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            m_SignalBox.Items.Add(NoSignal);
            m_SignalBox.Items.AddRange(SignalNames);
            m_SignalBox.SelectedIndexChanged += (s, e) =>
            {
                if (!m_UpdatingControls)
                {
                    SetSignal((string)m_SignalBox.SelectedItem);
                }
            };
            Button setButton = new Button { Text = "Set value", AutoSize = true };
            setButton.Click += (s, e) => SetValueFromBox();
            m_ValueBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SetValueFromBox();
                }
            };
            Button noValueButton = new Button { Text = "No value", AutoSize = true };
            noValueButton.Click += (s, e) => SetNoValue();
            signalBar.Controls.AddRange(new Control[]
            {
                new Label { Text = "Signal:", AutoSize = true, Anchor = AnchorStyles.Left }, m_SignalBox,
                new Label { Text = "Value:", AutoSize = true, Anchor = AnchorStyles.Left }, m_ValueBox, setButton, noValueButton, m_RunLabel
            });

            m_Canvas.Dock = DockStyle.Fill;
            m_Canvas.Paint += Canvas_Paint;
            m_Canvas.MouseDown += (s, e) => SelectAt(e.Location, (ModifierKeys & Keys.Control) != 0);

            Button addButton = new Button { Text = "Add", AutoSize = true };
            addButton.Click += (s, e) => AddState();
            Button removeButton = new Button { Text = "Remove", AutoSize = true };
            removeButton.Click += (s, e) => RemoveState();
            Button upButton = new Button { Text = "Move up", AutoSize = true };
            upButton.Click += (s, e) => MoveStateUp();
            Button downButton = new Button { Text = "Move down", AutoSize = true };
            downButton.Click += (s, e) => MoveStateDown();
            m_ImportButton.Click += (s, e) => AskImportExport(ImportProvider, new OpenFileDialog(), ImportStates);
            m_ExportButton.Click += (s, e) => AskImportExport(ExportProvider, new SaveFileDialog(), ExportStates);
            FlowLayoutPanel stateButtons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            stateButtons.Controls.AddRange(new Control[] { addButton, removeButton, upButton, downButton, m_ImportButton, m_ExportButton });
            m_StatesList.SelectedIndexChanged += (s, e) => ShowSelectedState();
            // Mono's grid refreshes when a dialog disables or enables the form, and then shows the state's own properties.
            m_StateGrid.EnabledChanged += (s, e) => ShowSelectedState();
            m_StateGrid.PropertyValueChanged += (s, e) =>
            {
                m_Grid.Refresh();
                m_QuickAccessGrid.Refresh();
            };

            m_Grid.PropertyValueChanged += (s, e) => RefreshSelection();
            m_QuickAccessGrid.PropertyValueChanged += (s, e) => RefreshSelection();

            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(new TabPage("Properties"));
            tabs.TabPages[0].Controls.Add(m_Grid);
            tabs.TabPages.Add(new TabPage("States"));
            tabs.TabPages[1].Controls.Add(m_StateGrid);
            tabs.TabPages[1].Controls.Add(m_StatesList);
            tabs.TabPages[1].Controls.Add(stateButtons);
            tabs.TabPages.Add(new TabPage("Quick access"));
            tabs.TabPages[2].Controls.Add(m_QuickAccessGrid);

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2 };
            split.Panel1.Controls.Add(m_Canvas);
            split.Panel1.Controls.Add(signalBar);
            split.Panel2.Controls.Add(tabs);
            Controls.Add(split);
            Controls.Add(menu);
            MainMenuStrip = menu;
            split.SplitterDistance = ClientSize.Width - 440;
        }

        private const string LayoutFilter = "Layouts (*.msdlayout)|*.msdlayout|All files (*.*)|*.*";

        private void AskPath(FileDialog dialog, string filter, string fileName, Action<string> action)
        {
            using (dialog)
            {
                dialog.Filter = filter;
                dialog.FileName = fileName;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    action(dialog.FileName);
                }
            }
        }

        private void AskImportExport(IImportExportProvider provider, FileDialog dialog, Action<string> action)
        {
            if (provider != null)
            {
                dialog.Title = provider.Description;
                AskPath(dialog, provider.FileFormat, provider.DefaultFileName, action);
            }
        }

        private void SetValueFromBox()
        {
            double value;
            if (double.TryParse(m_ValueBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(m_ValueBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                SetValue(value);
            }
            else
            {
                ReportError("'" + m_ValueBox.Text + "' is not a number.");
            }
        }

        private void Canvas_Paint(object sender, PaintEventArgs e)
        {
            foreach (InstrumentRoot root in m_Panel.Instruments.ToArray())
            {
                SingleConnectionInstrument instrument = root as SingleConnectionInstrument;
                if (instrument != null && instrument.Bounds.IntersectsWith(e.ClipRectangle))
                {
                    instrument.Paint(e);
                }
            }
        }

        private void OnSelectionChanged()
        {
            ShowSelection(SelectedInstruments);
        }

        // Grids follow the selection; the states list and quick access show the first selected instrument.
        private void ShowSelection(IList<MultiStateDisplayInstrument> selected)
        {
            m_Grid.SelectedObjects = selected.Cast<object>().ToArray();
            MultiStateDisplayInstrument first = selected.FirstOrDefault();
            INotifyListChanged list = first != null ? first.OpElt.States : null;
            if (m_ListenedList != list)
            {
                if (m_ListenedList != null)
                {
                    m_ListenedList.ListChanged -= States_ListChanged;
                }
                m_ListenedList = list;
                if (list != null)
                {
                    list.ListChanged += States_ListChanged;
                }
            }
            Listen(ref m_ListenedQuickAccess, first != null ? first.QuickAccess as INotifyPropertyChanged : null, QuickAccess_PropertyChanged);
            Listen(ref m_ListenedGlobalSettings, first != null ? first.OpElt.GlobalSettings : null, GlobalSettings_PropertyChanged);
            m_QuickAccessGrid.SelectedObject = first != null ? first.QuickAccess : null;
            FillStatesList(first != null ? first.OpElt.States : null);
            UpdateControls();
        }

        private void RefreshSelection()
        {
            m_Grid.Refresh();
            m_QuickAccessGrid.Refresh();
            FillStatesList(SelectedStates);
            UpdateControls();
        }

        private void States_ListChanged(object sender, EventArgs e)
        {
            FillStatesList(SelectedStates);
            m_Grid.Refresh();
            UpdateControls();
        }

        private void QuickAccess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_QuickAccessGrid.Refresh();
        }

        // An editor that changes the layout in place hands Mono's grid the same object, so the grid keeps the rows' old
        // text: repaint them, and select the selected row anew to refresh its text box.
        private void GlobalSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_Grid.Invalidate(true);
            GridItem item = m_Grid.SelectedGridItem;
            if (item != null && item.Parent != null)
            {
                m_Grid.SelectedGridItem = item.Parent;
                m_Grid.SelectedGridItem = item;
            }
        }

        // Moves a handler from the object listened to so far to the given one.
        private static void Listen(ref INotifyPropertyChanged listened, INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (listened != source)
            {
                if (listened != null)
                {
                    listened.PropertyChanged -= handler;
                }
                listened = source;
                if (source != null)
                {
                    source.PropertyChanged += handler;
                }
            }
        }

        private void FillStatesList(IPropertyGridBaseList list)
        {
            int index = m_StatesList.SelectedIndex;
            m_StatesList.BeginUpdate();
            m_StatesList.Items.Clear();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                m_StatesList.Items.Add(list.Item(i).ToString());
            }
            m_StatesList.EndUpdate();
            m_StatesList.SelectedIndex = Math.Min(index, m_StatesList.Items.Count - 1);
            ShowSelectedState();
        }

        // The selected state is edited through the properties of the list's item type (they follow the display mode).
        private void ShowSelectedState()
        {
            IPropertyGridBaseList list = SelectedStates;
            int index = m_StatesList.SelectedIndex;
            m_StateGrid.SelectedObject = list != null && index >= 0 && index < list.Count ? new ListItemView(list.Item(index), list.ListItemType) : null;
        }

        private void UpdateControls()
        {
            m_UpdatingControls = true;
            MultiStateDisplayInstrument instrument = SelectedInstrument;
            string signal = instrument != null ? GetSignal(instrument) : null;
            m_SignalBox.Enabled = instrument != null;
            m_SignalBox.SelectedItem = signal != null && m_Signals.ContainsKey(signal) ? signal : NoSignal;
            if (signal != null && m_Signals.ContainsKey(signal) && !m_ValueBox.Focused)
            {
                double value = m_Signals[signal].Value;
                m_ValueBox.Text = double.IsNaN(value) ? string.Empty : value.ToString(CultureInfo.CurrentCulture);
            }
            m_ImportButton.Enabled = ImportProvider != null;
            m_ExportButton.Enabled = ExportProvider != null;
            m_StartItem.Enabled = !m_Running;
            m_StopItem.Enabled = m_Running;
            Text = "Multi-State Display host (stand-in) - measurement " + (m_Running ? "running" : "stopped");
            // Instruments follow values, and build states from a value table when connected, only while active.
            m_RunLabel.Text = m_Running ? "Measurement running" : "Stopped: Measurement > Start";
            m_UpdatingControls = false;
        }

        #endregion
    }
}
