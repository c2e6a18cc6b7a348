// Stand-in of the host framework: base of an instrument with one variable connection (lifecycle, paint, serialization).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace torneTec.Visualization.Instruments
{
    [Serializable]
    internal class OpEltCollection : IOpEltCollection
    {
        private readonly List<HitTestOpElt> m_Items = new List<HitTestOpElt>();

        public IList<HitTestOpElt> Items
        {
            get { return m_Items; }
        }

        public void AddItem(HitTestOpElt opElt)
        {
            if (!m_Items.Contains(opElt))
            {
                m_Items.Add(opElt);
            }
        }

        // A removed element is no longer used: it is disposed.
        public void RemoveItem(HitTestOpElt opElt)
        {
            if (m_Items.Remove(opElt))
            {
                opElt.Dispose();
            }
        }
    }

    [Serializable]
    public abstract class SingleConnectionInstrument : InstrumentRoot, ISerializable,
        IInstrumentCoreInternal, IZOrderInternal, ISupportsMinMaxValueInternal, ISupportsBackgroundTransparentInternal,
        ISupportsBorderInternal, ISupportsCaptionsInternal, ISupportsCustomFontInternal, ISupportsCustomColorInternal,
        ISupportsMainVariableInternal, ISupportsDisplaySettingsInternal, ISupportsValueAsDoubleInternal
    {
        private class Position : IRectangle
        {
            private readonly Rectangle m_Rectangle;

            public Position(Rectangle rectangle)
            {
                m_Rectangle = rectangle;
            }

            public int Left { get { return m_Rectangle.Left; } }
            public int Top { get { return m_Rectangle.Top; } }
            public int Width { get { return m_Rectangle.Width; } }
            public int Height { get { return m_Rectangle.Height; } }
        }

        private static int s_LastUniqueID;

        private string m_Name;
        private int m_UniqueID;
        private CaptionCollection m_Captions;
        private OpEltCollection m_OpElts;
        private InstrumentConnection m_Connection;
        private bool m_Selected;
        private SelectionBorderStyle m_SelectionBorderStyle = SelectionBorderStyle.selectionBorderStyleDotted;
        private bool m_IsMainItem;
        private bool m_UseCustomFonts;
        private bool m_UseCustomColors;
        private QuickAccessBase m_QuickAccess;

        protected SingleConnectionInstrument()
        {
            m_UniqueID = Interlocked.Increment(ref s_LastUniqueID);
            m_Name = TypeName + "_" + m_UniqueID;
            m_Captions = new CaptionCollection();
            m_OpElts = new OpEltCollection();
            m_Connection = new InstrumentConnection();
            InstrumentAttributesAttribute attributes = (InstrumentAttributesAttribute)Attribute.GetCustomAttribute(GetType(), typeof(InstrumentAttributesAttribute));
            if (attributes != null)
            {
                Bounds = new Rectangle(attributes.DefaultPositionX, attributes.DefaultPositionY, attributes.DefaultWidth, attributes.DefaultHeight);
            }
        }

        protected SingleConnectionInstrument(SerializationInfo info, StreamingContext context)
        {
            m_Name = info.GetString("Name");
            m_UniqueID = info.GetInt32("UniqueID");
            int last;
            while ((last = s_LastUniqueID) < m_UniqueID && Interlocked.CompareExchange(ref s_LastUniqueID, m_UniqueID, last) != last)
            {
            }
            Bounds = (Rectangle)info.GetValue("Bounds", typeof(Rectangle));
            m_Captions = (CaptionCollection)info.GetValue("Captions", typeof(CaptionCollection));
            m_OpElts = (OpEltCollection)info.GetValue("OpElts", typeof(OpEltCollection));
            m_Connection = (InstrumentConnection)info.GetValue("Connection", typeof(InstrumentConnection));
            m_SelectionBorderStyle = (SelectionBorderStyle)info.GetValue("SelectionBorderStyle", typeof(SelectionBorderStyle));
            m_IsMainItem = info.GetBoolean("IsMainItem");
            m_UseCustomFonts = info.GetBoolean("UseCustomFonts");
            m_UseCustomColors = info.GetBoolean("UseCustomColors");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", m_Name);
            info.AddValue("UniqueID", m_UniqueID);
            info.AddValue("Bounds", Bounds);
            info.AddValue("Captions", m_Captions);
            info.AddValue("OpElts", m_OpElts);
            info.AddValue("Connection", m_Connection);
            info.AddValue("SelectionBorderStyle", m_SelectionBorderStyle);
            info.AddValue("IsMainItem", m_IsMainItem);
            info.AddValue("UseCustomFonts", m_UseCustomFonts);
            info.AddValue("UseCustomColors", m_UseCustomColors);
        }

        #region Parts for derived classes

        protected CaptionCollection CaptionCollection
        {
            get { return m_Captions; }
        }

        protected IOpEltCollection OpEltCollection
        {
            get { return m_OpElts; }
        }

        protected InstrumentConnection ConnectionObjectInternal
        {
            get { return m_Connection; }
        }

        #endregion

        #region Lifecycle (host calls Create, LoadFromLegacy or EndLoading; Activate, Deactivate; Delete)

        // A new instrument placed by the host.
        public void Create()
        {
            CreateOpEltsInitially();
            CreateCaptionsInitially();
            OnEndCreating();
            RaiseCreated();
        }

        // An instrument restored by BinaryFormatter, once the whole layout is deserialized.
        public void EndLoading()
        {
            OnEndCreating();
            RaiseCreated();
        }

        // An instrument read from a layout of the older program.
        public void LoadFromLegacy(Guid instrumentType, ComTypes.IStream stream)
        {
            BaseControlReader reader = GetReader(instrumentType, stream);
            WindowlessControlReader controlReader = (WindowlessControlReader)reader;
            controlReader.DoPropExchange(stream);
            foreach (OpEltCollectionSubsetReader subsetReader in controlReader.SubsetCollectionReader)
            {
                OpEltReader opEltReader = subsetReader.CreateOpEltReader();
                opEltReader.DoPropExchange(stream);
                AddOpEltFromReader(opEltReader);
            }
            InitializeInstrumentFromReader(reader);
            OnEndCreating();
            RaiseCreated();
        }

        public void Activate()
        {
            SetActive(true);
        }

        public void Deactivate()
        {
            SetActive(false);
        }

        private void SetActive(bool active)
        {
            if (IsActive != active)
            {
                IsActive = active;
                OnActiveStateChanged(this, new ActiveStateChangedEventArgs(active));
            }
        }

        public void Delete()
        {
            if (!IsValid)
            {
                return;
            }
            OnStartDeleting();
            RemoveOpElts();
            IsValid = false;
            RaiseEndDeleting();
            if (InstrumentContainer != null)
            {
                InstrumentContainer.Remove(this);
            }
            Invalidate();
        }

        protected virtual void CreateOpEltsInitially()
        {
        }

        protected virtual void CreateCaptionsInitially()
        {
        }

        protected virtual void OnEndCreating()
        {
            Invalidate();
        }

        protected virtual void OnActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            Invalidate();
        }

        protected virtual void OnStartDeleting()
        {
            if (m_QuickAccess != null)
            {
                m_QuickAccess.Dispose();
                m_QuickAccess = null;
            }
        }

        protected virtual void RemoveOpElts()
        {
        }

        protected abstract BaseControlReader GetReader(Guid instrumentType, ComTypes.IStream streamToRead);

        public abstract void AddOpEltFromReader(OpEltReader opEltReader);

        public virtual void InitializeInstrumentFromReader(BaseControlReader instrumentReader)
        {
        }

        protected abstract QuickAccessBase CreateQuickAccess();

        // The object for the host's quick access panel, created on first use.
        [Browsable(false)]
        public QuickAccessBase QuickAccess
        {
            get
            {
                if (m_QuickAccess == null)
                {
                    m_QuickAccess = CreateQuickAccess();
                }
                return m_QuickAccess;
            }
        }

        #endregion

        #region Painting

        public void Paint(Graphics graphics)
        {
            Paint(new PaintEventArgs(graphics, Bounds));
        }

        // Caption 0 above the operating elements, then the operating elements, then the selection frame.
        public void Paint(PaintEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            Rectangle bounds = Bounds;
            int captionBottom = bounds.Bottom;
            foreach (HitTestOpElt opElt in m_OpElts.Items)
            {
                captionBottom = Math.Min(captionBottom, opElt.Bounds.Top);
            }
            if (m_Captions.Count > 0 && captionBottom > bounds.Top)
            {
                Rectangle captionBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, captionBottom - bounds.Y);
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
                using (Brush brush = new SolidBrush(IsActive ? SystemColors.ControlText : ColorProvider.ForegroundReadonly))
                {
                    e.Graphics.DrawString(ExpandCaption(m_Captions.Item(0).Text), GlobalProperties.TextFont, brush, captionBounds, format);
                }
            }
            foreach (HitTestOpElt opElt in m_OpElts.Items)
            {
                opElt.Paint(e);
            }
            if (m_Selected && m_SelectionBorderStyle != SelectionBorderStyle.selectionBorderStyleNone)
            {
                using (Pen pen = new Pen(SystemColors.Highlight))
                {
                    if (m_SelectionBorderStyle == SelectionBorderStyle.selectionBorderStyleDotted)
                    {
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    }
                    e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                }
            }
        }

        // {%BLOCK%} is the instrument name, {%VARIABLE%} the connected variable.
        private string ExpandCaption(string text)
        {
            IVaVariableInfo variable = MainVariableManager.GetVariableInfo();
            return text.Replace("{%BLOCK%}", m_Name).Replace("{%VARIABLE%}", variable != null ? variable.UniqueName : string.Empty);
        }

        #endregion

        #region Host-facing state

        [Browsable(false)]
        public VariableManager MainVariableManager
        {
            get { return m_Connection.GetAllVariableManagersInternal()[0]; }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    SetModified();
                    Invalidate();
                }
            }
        }

        [Browsable(false)]
        public string TypeName
        {
            get { return GetType().Name; }
        }

        [Browsable(false)]
        public int UniqueID
        {
            get { return m_UniqueID; }
        }

        [Browsable(false)]
        public bool Selected
        {
            get { return m_Selected; }
        }

        [Browsable(false)]
        public SelectionBorderStyle SelectionBorderStyle
        {
            get { return m_SelectionBorderStyle; }
            set
            {
                m_SelectionBorderStyle = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public bool IsMainItem
        {
            get { return m_IsMainItem; }
            set
            {
                m_IsMainItem = value;
                SetModified();
            }
        }

        [Browsable(false)]
        public bool UseCustomFonts
        {
            get { return m_UseCustomFonts; }
            set
            {
                if (m_UseCustomFonts != value)
                {
                    m_UseCustomFonts = value;
                    SetModified();
                    Invalidate();
                }
            }
        }

        [Browsable(false)]
        public bool UseCustomColors
        {
            get { return m_UseCustomColors; }
            set
            {
                if (m_UseCustomColors != value)
                {
                    m_UseCustomColors = value;
                    SetModified();
                    Invalidate();
                }
            }
        }

        // Select deselects the other instruments of the panel; SelectMulti adds this one to the selection.
        public void Select()
        {
            if (InstrumentContainer != null)
            {
                foreach (InstrumentRoot other in InstrumentContainer.Instruments)
                {
                    SingleConnectionInstrument instrument = other as SingleConnectionInstrument;
                    if (instrument != null && instrument != this)
                    {
                        instrument.Deselect();
                    }
                }
            }
            SelectMulti();
        }

        public void SelectMulti()
        {
            if (!m_Selected)
            {
                m_Selected = true;
                Invalidate();
            }
        }

        public void Deselect()
        {
            if (m_Selected)
            {
                m_Selected = false;
                Invalidate();
            }
        }

        #endregion

        #region Internal interfaces

        IRectangle IInstrumentCoreInternal.Position
        {
            get { return new Position(Bounds); }
        }

        object IInstrumentCoreInternal.Parent
        {
            get { return InstrumentContainer; }
        }

        bool IInstrumentCoreInternal.Active
        {
            get { return IsActive; }
            set { SetActive(value); }
        }

        // The z-order is the paint order of the panel's list: the last instrument is on top.
        void IZOrderInternal.MoveDown()
        {
            MoveInContainer(-1, false);
        }

        void IZOrderInternal.MoveUp()
        {
            MoveInContainer(1, false);
        }

        void IZOrderInternal.MoveToTop()
        {
            MoveInContainer(int.MaxValue, true);
        }

        void IZOrderInternal.MoveToBottom()
        {
            MoveInContainer(0, true);
        }

        private void MoveInContainer(int step, bool absolute)
        {
            if (InstrumentContainer != null)
            {
                int index = InstrumentContainer.IndexOf(this);
                if (index >= 0)
                {
                    InstrumentContainer.MoveTo(this, absolute ? step : index + step);
                    SetModified();
                    Invalidate();
                }
            }
        }

        IViMinMaxValue ISupportsMinMaxValueInternal.MinMaxValue
        {
            get { return null; }
        }

        IViBackgroundTransparent ISupportsBackgroundTransparentInternal.Background
        {
            get { return null; }
        }

        IViBorder ISupportsBorderInternal.Border
        {
            get { return null; }
        }

        IViCaptions ISupportsCaptionsInternal.Captions
        {
            get { return m_Captions; }
        }

        IViDisplaySettings ISupportsDisplaySettingsInternal.DisplaySettings
        {
            get { return null; }
        }

        IViCustomValueConversion ISupportsMainVariableInternal.CustomValueConversion
        {
            get { return null; }
        }

        // The unique name of the connected variable; setting a name connects it, null disconnects.
        object ISupportsMainVariableInternal.MainVariable
        {
            get
            {
                IVaVariableInfo variable = MainVariableManager.GetVariableInfo();
                return variable != null ? variable.UniqueName : null;
            }
            set
            {
                if (value == null)
                {
                    MainVariableManager.Disconnect();
                }
                else
                {
                    MainVariableManager.Connect(value.ToString());
                }
                SetModified();
            }
        }

        double ISupportsValueAsDoubleInternal.Value
        {
            get { return ((IValueAccessAsDouble)MainVariableManager).Value; }
            set { MainVariableManager.RawValue = value; }
        }

        #endregion
    }
}
