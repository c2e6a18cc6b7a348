/*
 * Implements a multi-state display instrument that owns a single MultiStateDisplayOpElt and
 * forwards state, display-mode and lifecycle calls to it. The element is built in one of three
 * ways: by CreateOpEltsInitially for a new instrument, by AddOpEltFromReader when loading through
 * the BaseControlReader that GetReader picks, or from the serialization stream. RemoveOpElts takes
 * it out of the collection again. Lifecycle overrides call the base first and then the element,
 * and a font-change subscription is added in OnEndCreating and dropped in OnStartDeleting. The
 * IViMultiStateDisplayInstrument members form the automation surface. Each one re-enters itself
 * through an STAInvoker when InvokeRequired is true; otherwise it opens an AutomationFlag scope,
 * checks IsValid for most members and delegates to an internal interface.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Searching;
using System.Windows.Forms;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using torneTec.Visualization.Automation;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments
{
    // The attributes describe the instrument to its host: at most one connection, CanRead true and
    // CanWrite false, a default size of 150 by 50 at position 0,0, raw and converted data types,
    // bit-variable support, decimal display only, and the listed search criteria.
    // ComDefaultInterface and ClassInterfaceType.None make IViMultiStateDisplayInstrument the COM
    // face of the class. ComSourceInterfaces names the COM event interface, and
    // CLRAutomationEventInterface names the managed event interface.
    [Serializable]
    [VariableCharacteristic(VaVariableCharacteristicsConstants.monitoringVariable, VaVariableCharacteristicsConstants.calibrationVariable, VaVariableCharacteristicsConstants.monitoringAndCalibrationVariable)]
    [ComDefaultInterface(typeof(IViMultiStateDisplayInstrument))]
    [ClassInterface(ClassInterfaceType.None)]
    [SupportedDataType(DSTEnumSupportedDataType.DSTEnumSupportedDataTypeRaw, DSTEnumSupportedDataType.DSTEnumSupportedDataTypeConverted)]
    [ComSourceInterfaces(typeof(Automation.COMEvents.IViMultiStateDisplayInstrumentEvents))]
    [CLRAutomationEventInterface(typeof(IViMultiStateDisplayInstrumentEvents))]
    [InstrumentAttributes(typeof(MultiStateDisplayInstrument), CanRead = true, CanWrite = false, DefaultWidth = 150, DefaultHeight = 50,
        DefaultPositionX = 0, DefaultPositionY = 0,
        DisplayNameResourceKey = "INSTRUMENT_DISPLAYNAME_MULTISTATEDISPLAY",
        DescriptionResourceKey = "INSTRUMENT_DESCRIPTION_MULTISTATEDISPLAY",
        Hidden = false, Icon = typeof(MultiStateDisplayIcon), MaxConnections = 1, Name = "MultiStateDisplayInstrument", NeedsOwnLayout = false,
        RequiredArrayInstrument = null, SupportsBitVariables = true, SupportsIncrements = false, UniqName = "Multistate Display")]
    [SupportedSearchCriteria(typeof(SearchCriterionFullText), typeof(SearchCriterionInstrumentName), typeof(SearchCriterionVariableName),
        typeof(SearchCriterionUnconnected), typeof(SearchCriterionInvalidConnection))]
    [System.Runtime.InteropServices.ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [InstrumentSupportsConverted(SupportsConverted = true, SupportsConvertedForVerbalConversion = false)]
    [SupportedDisplayFormats(SupportsDisplayFormats = false, SupportsBin = false, SupportsDec = true, SupportsHex = false)]
    [ConversionTableSupport(SupportsSortedRepresentation = false)]
    [HelpID(0x1E01A035)]
    public class MultiStateDisplayInstrument : SingleConnectionInstrument,

                                               IViMultiStateDisplayInstrumentEvents, // events interface for the IDispatch events scenario, has to be the first interface

                                               ISerializable,
                                               IMultiStateDisplayInstrumentInternal,
                                               ISupportsOpEltsInternal,
                                               INotifyObjectChanged,
                                               IViMultiStateDisplayInstrument
    {
        #region Events interface implementation

        // the different events interface handlers

        public event  IMultiStateDisplayInstrumentEvents_ActiveStateChanged_EventHandler ActiveStateChanged;

        // callback methods

        protected internal virtual void OnActiveStateChanged(IViMultiStateInterval oldState)
        {


            // With no subscribers the event field is null and nothing is raised.
            if (ActiveStateChanged != null)
            {
                // Each subscriber is called on its own rather than through one multicast call, so
                // the handlers are isolated from each other.
                foreach (Delegate subscriber in ActiveStateChanged.GetInvocationList())
                {
                    // The cast cannot fail, because every entry in an invocation list has the
                    // delegate type of the event it came from.
                    IMultiStateDisplayInstrumentEvents_ActiveStateChanged_EventHandler evtHandler = (IMultiStateDisplayInstrumentEvents_ActiveStateChanged_EventHandler) subscriber;

                    // An exception from one handler is swallowed here, and the loop goes on to the
                    // next subscriber. A plain multicast call would stop at the first throw and
                    // skip every later handler.
                    try
                    {
                        // Handlers receive this instrument as sender and the state passed in by
                        // the caller as oldState.
                        evtHandler(this, oldState);
                    }
                    catch
                    {
                        // ignore all exceptions
                    }
                }
            }
        }

        #endregion

        // Leaves m_MultiStateDisplayOpElt null. Members that dereference it may only run after
        // CreateOpEltsInitially or AddOpEltFromReader has created the element.
        public MultiStateDisplayInstrument()
        {
        }

        // Deserialization constructor for ISerializable. The base restores its own data from info
        // first, and the field initializer for m_STAInvoker still runs, so the instance gets a
        // fresh invoker.
        protected MultiStateDisplayInstrument(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one GetObjectData writes exactly. GetValue throws
            // SerializationException when the key is missing, so renaming it on one side only
            // breaks loading of stored instruments.
            m_MultiStateDisplayOpElt = (MultiStateDisplayOpElt)info.GetValue("MultiStateDisplayOpElt", typeof(MultiStateDisplayOpElt));
        }

        // Factory override that returns a new QuickAccessMultiStateDisplay bound to this
        // instrument each time it is called.
        protected override QuickAccessBase CreateQuickAccess()
        {
            return new QuickAccessMultiStateDisplay(this);
        }

        // The base handles the change first, and then the operating element receives the same
        // event arguments. Swapping the two lines would change which side observes the new active
        // state first.
        protected override void OnActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            base.OnActiveStateChanged(sender, e);
            m_MultiStateDisplayOpElt.OnActiveStateChanged(e);
        }

        // Creation is finished in three steps. The base completes first, then the element is told,
        // and only then is the font handler attached. A font change can therefore invalidate only
        // an instrument whose element has finished creating.
        protected override void OnEndCreating()
        {
            base.OnEndCreating();
            m_MultiStateDisplayOpElt.OnEndCreating();
            GlobalProperties.GlobalTextFontChanged += GlobalProperties_GlobalTextFontChanged;
        }

        // Deletion runs in nearly the reverse order. After the base step the font handler is
        // detached before the element is notified, so no Invalidate call arrives while the element
        // is being torn down.
        protected override void OnStartDeleting()
        {
            base.OnStartDeleting();
            // If this handler were not removed, the font event would keep a reference to the
            // deleted instrument and keep invalidating it on every global font change.
            GlobalProperties.GlobalTextFontChanged -= GlobalProperties_GlobalTextFontChanged;
            m_MultiStateDisplayOpElt.OnStartDeleting();
        }

        // Adds one caption on top of whatever the base creates.
        protected override void CreateCaptionsInitially()
        {
            base.CreateCaptionsInitially();
            // Item(0) refers to the caption just added only while the base call leaves the
            // collection empty. If the base added a caption first, the text below would overwrite
            // that earlier caption and leave the new one blank.
            CaptionCollection.Add();
            // The initial caption is a template made of two placeholder tokens joined by a slash.
            CaptionCollection.Item(0).Text = "{%BLOCK%}/{%VARIABLE%}";
        }

        // Builds the operating element for a newly created instrument. Creating it, setting its
        // variable manager and adding it to the collection is also done by AddOpEltFromReader,
        // which in addition handles the case where the element already exists.
        protected override void CreateOpEltsInitially()
        {
            base.CreateOpEltsInitially();
            m_MultiStateDisplayOpElt = new MultiStateDisplayOpElt(this, OpEltCollection);
            // GetAllVariableManagersInternal()[0] takes the first variable manager, and indexing
            // an empty result throws. At least one manager on the connection object is therefore a
            // precondition. The manager is set before AddItem, so the element already has it when
            // it enters the collection.
            m_MultiStateDisplayOpElt.SetVariableManager(ConnectionObjectInternal.GetAllVariableManagersInternal()[0]);
            OpEltCollection.AddItem(m_MultiStateDisplayOpElt);
        }

        // Handler for the global text font event. It takes no arguments, matching that event's
        // delegate, and marks the instrument for redraw so the new global font takes effect.
        void GlobalProperties_GlobalTextFontChanged()
        {
            Invalidate();
        }

        protected override BaseControlReader GetReader(Guid instrumentType, ComTypes.IStream streamToRead)
        {
            // Only a stored instrument type equal to this exact GUID is read with
            // MultiStateLEDReader. Every other type GUID, unknown ones included, falls through to
            // MessageReader.
            if (instrumentType == new Guid(0x457A7C63, 0xDA8D, 0x11D1, 0x92, 0x63, 0x00, 0x60, 0x97, 0x11, 0xE6, 0xEF))
            {
                return new MultiStateLEDReader(streamToRead);
            }
            else
            {
                return new MessageReader(streamToRead);
            }
        }
        // The base removal runs first, then the element leaves OpEltCollection. The field keeps
        // its reference afterwards, so OpElt and the internal interface members still return the
        // removed element.
        protected override void RemoveOpElts()
        {
            base.RemoveOpElts();
            OpEltCollection.RemoveItem(m_MultiStateDisplayOpElt);
        }

        // Lets the base read its part of the stream before the element is touched.
        public override void InitializeInstrumentFromReader(BaseControlReader instrumentReader)
        {
            base.InitializeInstrumentFromReader(instrumentReader);

            // The as-cast yields null for readers that are not a MessageReader or derived from it.
            // Those readers skip the message-property step without an error.
            MessageReader messageControlReader = instrumentReader as MessageReader;

            if (messageControlReader != null)
            {
                // The element is dereferenced without a null check, so it must already exist when
                // a MessageReader reaches this line.
                m_MultiStateDisplayOpElt.InitializeMessageProperties(messageControlReader);
            }
        }

        public override void AddOpEltFromReader(OpEltReader opEltReader)
        {
            // The element is created only if none exists yet. A later call reuses and
            // re-initializes the same element instead of replacing it, so earlier references to it
            // stay valid.
            if (m_MultiStateDisplayOpElt == null)
            {
                m_MultiStateDisplayOpElt = new MultiStateDisplayOpElt(this, OpEltCollection);
                m_MultiStateDisplayOpElt.SetVariableManager(ConnectionObjectInternal.GetAllVariableManagersInternal()[0]);
            }

            // The reader's data is applied before AddItem, so the element is initialized by the
            // time it enters the collection. AddItem runs on every call, including when the
            // element already existed.
            m_MultiStateDisplayOpElt.InitializeFromReader(opEltReader);
            OpEltCollection.AddItem(m_MultiStateDisplayOpElt);
        }

        // Writes the base data first and the element second, matching the order in which the
        // deserialization constructor reads them back.
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // A format version for this class. The deserialization constructor does not read it back.
            info.AddValue("MultiStateDisplayInstrumentVersion", 1);

            // Only the element is written for this class. m_STAInvoker and the event subscribers
            // are not, so a loaded instrument starts with a fresh invoker and no attached
            // handlers.
            info.AddValue("MultiStateDisplayOpElt", m_MultiStateDisplayOpElt);
        }

        // The one operating element this instrument owns. It is null until one of the three
        // creation paths runs, and the internal interface members below dereference it without a
        // null check.
        private MultiStateDisplayOpElt m_MultiStateDisplayOpElt;

        // Shows the element in the property grid under a localized category, display name and
        // description, ordered by SortOrder 10. The getter just returns the field, so it yields
        // null before the element exists.
        [LocalizableCategory("CATEGORY_MULTISTATEDISPLAY", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_OPELT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [LocalizableDescription("MULTISTATEDISPLAY_DESCRIPTION_OPELT", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
        [SortOrder(10)]
        [HelpID(0x1E01A004)]
        public MultiStateDisplayOpElt OpElt
        {
            get { return m_MultiStateDisplayOpElt; }
        }

        // Explicit implementation that exposes the same element as OpElt, typed as IViOpElt. The
        // automation OperatingElement getter reaches the element through this path.
        IViOpElt ISupportsOpEltsInternal.OperatingElement
        {
            get { return OpElt; }
        }

        // The internal interface members here delegate straight to the element, with no validity
        // check or thread handling. The automation wrappers further down add both before calling
        // them.
        IViMultiStateIntervalBase IMultiStateDisplayInstrumentInternal.DefaultState
        {
            get { return m_MultiStateDisplayOpElt.DefaultState; }
        }

        IViMultiStateGlobalSettings IMultiStateDisplayInstrumentInternal.GlobalSettings
        {
            get { return m_MultiStateDisplayOpElt.GlobalSettings; }
        }

        IViMultiStateIntervals IMultiStateDisplayInstrumentInternal.States
        {
            get { return m_MultiStateDisplayOpElt.States; }
        }

        // DisplayMode is the only member of the multi-state internal interface with a setter. The
        // value is written directly into the element, with no range check in this class.
        MultiStateDisplayModeConstants IMultiStateDisplayInstrumentInternal.DisplayMode
        {
            get
            {
                return m_MultiStateDisplayOpElt.DisplayMode;
            }

            set
            {
                m_MultiStateDisplayOpElt.DisplayMode = value;
            }
        }

        // Returns the element's current active state. The automation ActiveState getter reaches
        // this only after its own checks.
        IViMultiStateInterval IMultiStateDisplayInstrumentInternal.ActiveState
        {
            get
            {
                return m_MultiStateDisplayOpElt.ActiveState;
            }
        }

        #region ObjectChanged

        /// <summary>
        /// Event that is fired when the object has changed.
        /// </summary>
        public event ObjectChangedEventHandler ObjectChanged;

        /// <summary>
        /// Raises the <see cref="ObjectChanged" /> event.
        /// </summary>
        internal void OnObjectChanged()
        {
            // Raises ObjectChanged with this instrument as sender and an empty EventArgs that
            // carries no details. With no subscribers the event is null and nothing happens.
            if (ObjectChanged != null)
            {
                // Unlike OnActiveStateChanged, the handlers run as one multicast call. An
                // exception from one of them stops the rest and propagates to the caller of
                // OnObjectChanged.
                ObjectChanged(this, new EventArgs());
            }
        }

        #endregion
        #region Implementation of IViMultiStateDisplayInstrument

        // One STAInvoker per instrument, created by the field initializer, which runs for both
        // constructors. Every automation member first asks it whether the call must be re-entered
        // through it.
        private STAInvoker m_STAInvoker = new STAInvoker();

        IViMultiStateIntervals IViMultiStateDisplayInstrument.States
        {
            get
            {
                // When InvokeRequired is true, the getter wraps a call to itself in a lambda,
                // hands it to m_STAInvoker.Call and returns whatever that yields. The real work
                // sits in the else branch, which runs on the pass where InvokeRequired is false.
                if (m_STAInvoker.InvokeRequired)
                {
                    var fnc = new STAInvoker.STACallWrapper<IViMultiStateIntervals>(() => ((IViMultiStateDisplayInstrument)this).States);
                    // The lambda casts this back to IViMultiStateDisplayInstrument, so it
                    // re-enters this explicit getter rather than some other member named States.
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    // AutomationFlag is scoped by using, so it is disposed when the block exits,
                    // whether by return or by the COMException below. The internal call runs
                    // entirely inside that scope.
                    using (new AutomationFlag(true))
                    {
                        // IsValid gates the call. An invalid instrument does not reach the element
                        // at all and throws instead.
                        if (IsValid)
                        {
                            // The cast to IMultiStateDisplayInstrumentInternal reaches the
                            // explicit internal getter above, which returns the element's States
                            // collection.
                            return ((IMultiStateDisplayInstrumentInternal)this).States;
                        }
                        else
                        {
                            // COM clients see this exception as a failed call carrying the message
                            // text, not as a null result.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // ActiveState follows the same marshal, flag and validity pattern as States, returning the
        // element's active state through the internal interface.
        IViMultiStateInterval IViMultiStateDisplayInstrument.ActiveState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The wrapper is typed STACallWrapper<IViMultiStateInterval>, so
                    // m_STAInvoker.Call hands the interval back with its own type and no cast is
                    // needed.
                    STAInvoker.STACallWrapper<IViMultiStateInterval> fnc = () => ((IViMultiStateDisplayInstrument)this).ActiveState;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IMultiStateDisplayInstrumentInternal)this).ActiveState;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Returns the element's default state. Its type is IViMultiStateIntervalBase, whereas
        // ActiveState returns IViMultiStateInterval.
        IViMultiStateIntervalBase IViMultiStateDisplayInstrument.DefaultState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViMultiStateIntervalBase> fnc = () => ((IViMultiStateDisplayInstrument)this).DefaultState;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IMultiStateDisplayInstrumentInternal)this).DefaultState;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Returns the element's global settings object. An invalid instrument throws COMException
        // before the element is read.
        IViMultiStateGlobalSettings IViMultiStateDisplayInstrument.GlobalSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViMultiStateGlobalSettings> fnc = () => ((IViMultiStateDisplayInstrument)this).GlobalSettings;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IMultiStateDisplayInstrumentInternal)this).GlobalSettings;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Read side of DisplayMode. It returns the value from the element through the internal
        // interface's getter.
        MultiStateDisplayModeConstants IViMultiStateDisplayInstrument.DisplayMode
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<MultiStateDisplayModeConstants> fnc = () => ((IViMultiStateDisplayInstrument)this).DisplayMode;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IMultiStateDisplayInstrumentInternal)this).DisplayMode;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // The write path uses STACallWrapperVoid<T>. The lambda receives the new mode as its
            // parameter v, and Call is given value separately, so the argument travels with the
            // re-entered call.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<MultiStateDisplayModeConstants> fnc = v => ((IViMultiStateDisplayInstrument)this).DisplayMode = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // An invalid instrument rejects the write with COMException, which leaves
                        // the element's mode unchanged.
                        if (IsValid)
                        {
                            ((IMultiStateDisplayInstrumentInternal)this).DisplayMode = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // A read-only value reached through ISupportsMinMaxValueInternal rather than the
        // multi-state internal interface.
        IViMinMaxValue IViMultiStateDisplayInstrument.MinMaxValue
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViMinMaxValue> fnc = () => ((IViMultiStateDisplayInstrument)this).MinMaxValue;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsMinMaxValueInternal)this).MinMaxValue;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Name is read through IInstrumentCoreInternal. TypeName, Position, UniqueID, Parent, the
        // selection members, IsMainItem, Active and Delete use the same core interface below.
        string IViMultiStateDisplayInstrument.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> fnc = () => ((IViMultiStateDisplayInstrument)this).Name;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).Name;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }

            // The new string goes to the core Name setter unchanged. This wrapper applies no check
            // of its own beyond IsValid, and on the marshalled path the string is passed as the
            // wrapper argument.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<string> fnc = v => ((IViMultiStateDisplayInstrument)this).Name = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IInstrumentCoreInternal)this).Name = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // A read-only type name from the core interface. There is no setter on this automation
        // member.
        string IViMultiStateDisplayInstrument.TypeName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> fnc = () => ((IViMultiStateDisplayInstrument)this).TypeName;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).TypeName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Position is one of the few members without an IsValid check. It returns the core
        // Position even for an invalid instrument and never throws the invalid-object COMException
        // from this wrapper.
        IRectangle IViMultiStateDisplayInstrument.Position
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IRectangle> fnc = () => ((IViMultiStateDisplayInstrument)this).Position;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ((IInstrumentCoreInternal)this).Position;
                    }
                }
            }
        }

        // Returns the integer id from the core interface. On the marshalled path the int comes
        // back through STACallWrapper<int>.
        int IViMultiStateDisplayInstrument.UniqueID
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> fnc = () => ((IViMultiStateDisplayInstrument)this).UniqueID;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).UniqueID;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Parent is typed object, so COM clients get a plain object reference. The wrapper neither
        // inspects nor converts it.
        object IViMultiStateDisplayInstrument.Parent
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> fnc = () => ((IViMultiStateDisplayInstrument)this).Parent;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).Parent;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Reads the border style shown while the instrument is selected, through the core
        // interface.
        SelectionBorderStyle IViMultiStateDisplayInstrument.SelectionBorderStyle
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<SelectionBorderStyle> fnc = () => ((IViMultiStateDisplayInstrument)this).SelectionBorderStyle;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).SelectionBorderStyle;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // Writes the style with the same STACallWrapperVoid argument passing as DisplayMode.
            // An invalid instrument throws COMException and keeps its previous style.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<SelectionBorderStyle> fnc = v => ((IViMultiStateDisplayInstrument)this).SelectionBorderStyle = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IInstrumentCoreInternal)this).SelectionBorderStyle = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }

                    }
                }
            }
        }

        // Read-only here. Selection changes only through the Select, SelectMulti and Deselect
        // methods further down.
        bool IViMultiStateDisplayInstrument.Selected
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> fnc = () => ((IViMultiStateDisplayInstrument)this).Selected;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).Selected;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Reads the main-item flag through the core interface.
        bool IViMultiStateDisplayInstrument.IsMainItem
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> fnc = () => ((IViMultiStateDisplayInstrument)this).IsMainItem;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IInstrumentCoreInternal)this).IsMainItem;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }

            // Writes the main-item flag. Validity is checked before the core setter runs, so an
            // invalid instrument throws and the flag stays as it was.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> fnc = v => ((IViMultiStateDisplayInstrument)this).IsMainItem = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IInstrumentCoreInternal)this).IsMainItem = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Active skips IsValid on both get and set. It can be read or written on an invalid
        // instrument without the COMException the other members throw.
        bool IViMultiStateDisplayInstrument.Active
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> fnc = () => ((IViMultiStateDisplayInstrument)this).Active;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ((IInstrumentCoreInternal)this).Active;
                    }
                }
            }

            // The setter forwards the flag to the core interface inside the AutomationFlag scope.
            // On the marshalled path the flag is passed as the wrapper argument.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> fnc = v => ((IViMultiStateDisplayInstrument)this).Active = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        ((IInstrumentCoreInternal)this).Active = value;
                    }
                }
            }
        }

        // Returns the transparent-background settings through
        // ISupportsBackgroundTransparentInternal, guarded by the usual validity check.
        IViBackgroundTransparent IViMultiStateDisplayInstrument.Background
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViBackgroundTransparent> fnc = () => ((IViMultiStateDisplayInstrument)this).Background;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsBackgroundTransparentInternal)this).Background;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Returns the border settings through ISupportsBorderInternal, guarded by the same
        // validity rule.
        IViBorder IViMultiStateDisplayInstrument.Border
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViBorder> fnc = () => ((IViMultiStateDisplayInstrument)this).Border;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsBorderInternal)this).Border;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Returns the caption collection through ISupportsCaptionsInternal. An invalid instrument
        // throws before the collection is returned.
        IViCaptions IViMultiStateDisplayInstrument.Captions
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViCaptions> fnc = () => ((IViMultiStateDisplayInstrument)this).Captions;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsCaptionsInternal)this).Captions;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Goes through ISupportsOpEltsInternal.OperatingElement above. Automation clients
        // therefore receive the same MultiStateDisplayOpElt object as OpElt, typed as IViOpElt.
        IViOpElt IViMultiStateDisplayInstrument.OperatingElement
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViOpElt> fnc = () => ((IViMultiStateDisplayInstrument)this).OperatingElement;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsOpEltsInternal)this).OperatingElement;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Reads the custom-font switch through ISupportsCustomFontInternal.
        bool IViMultiStateDisplayInstrument.UseCustomFonts
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> fnc = () => ((IViMultiStateDisplayInstrument)this).UseCustomFonts;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsCustomFontInternal)this).UseCustomFonts;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }

            // Writes the custom-font switch. On the marshalled path the bool is passed as the
            // wrapper argument, and an invalid instrument throws COMException.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> fnc = v => ((IViMultiStateDisplayInstrument)this).UseCustomFonts = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ISupportsCustomFontInternal)this).UseCustomFonts = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Reads the custom-color switch through ISupportsCustomColorInternal, using the same
        // pattern as UseCustomFonts.
        bool IViMultiStateDisplayInstrument.UseCustomColors
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> fnc = () => ((IViMultiStateDisplayInstrument)this).UseCustomColors;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {

                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsCustomColorInternal)this).UseCustomColors;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }

            // Writes the custom-color switch. An invalid instrument rejects the write with
            // COMException.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> fnc = v => ((IViMultiStateDisplayInstrument)this).UseCustomColors = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ISupportsCustomColorInternal)this).UseCustomColors = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // MainVariable is typed object in both directions and is read through
        // ISupportsMainVariableInternal.
        object IViMultiStateDisplayInstrument.MainVariable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> fnc = () => ((IViMultiStateDisplayInstrument)this).MainVariable;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsMainVariableInternal)this).MainVariable;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // The setter passes whatever the client supplies to ISupportsMainVariableInternal.
            // This wrapper performs no type check or conversion.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> fnc = v => ((IViMultiStateDisplayInstrument)this).MainVariable = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ISupportsMainVariableInternal)this).MainVariable = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Served by ISupportsMainVariableInternal, the same interface that owns MainVariable. The
        // property is read-only here.
        IViCustomValueConversion IViMultiStateDisplayInstrument.CustomValueConversion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViCustomValueConversion> fnc = () => ((IViMultiStateDisplayInstrument)this).CustomValueConversion;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsMainVariableInternal)this).CustomValueConversion;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Returns the display settings through ISupportsDisplaySettingsInternal, guarded by
        // IsValid.
        IViDisplaySettings IViMultiStateDisplayInstrument.DisplaySettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IViDisplaySettings> fnc = () => ((IViMultiStateDisplayInstrument)this).DisplaySettings;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsDisplaySettingsInternal)this).DisplaySettings;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Value is exchanged as a double through ISupportsValueAsDoubleInternal.
        double IViMultiStateDisplayInstrument.Value
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> fnc = () => ((IViMultiStateDisplayInstrument)this).Value;
                    return m_STAInvoker.Call(fnc);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((ISupportsValueAsDoubleInternal)this).Value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // Writes the double through the same interface. An invalid instrument throws
            // COMException and the write does not happen.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> fnc = v => ((IViMultiStateDisplayInstrument)this).Value = v;
                    m_STAInvoker.Call(fnc, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ISupportsValueAsDoubleInternal)this).Value = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        // Delete has no IsValid check. Calling it on an invalid instrument reaches the core Delete
        // instead of throwing here.
        void IViMultiStateDisplayInstrument.Delete()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The non-generic STACallWrapperVoid is used because the call has neither a result
                // nor an argument.
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).Delete();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    ((IInstrumentCoreInternal)this).Delete();
                }
            }
        }

        // Deselect, Select and SelectMulti share one shape. They differ only in the core method
        // called after the validity check.
        void IViMultiStateDisplayInstrument.Deselect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).Deselect();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IInstrumentCoreInternal)this).Deselect();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        // Select forwards to the core Select. An invalid instrument throws COMException instead.
        void IViMultiStateDisplayInstrument.Select()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).Select();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IInstrumentCoreInternal)this).Select();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        // SelectMulti forwards to the core SelectMulti, under the same marshal and validity steps
        // as Select.
        void IViMultiStateDisplayInstrument.SelectMulti()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).SelectMulti();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IInstrumentCoreInternal)this).SelectMulti();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        // The four z-order methods go through IZOrderInternal rather than the core interface. Each
        // is guarded by IsValid.
        void IViMultiStateDisplayInstrument.MoveDown()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).MoveDown();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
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

        // MoveUp forwards to IZOrderInternal.MoveUp after the usual checks.
        void IViMultiStateDisplayInstrument.MoveUp()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).MoveUp();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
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

        // MoveToTop forwards to IZOrderInternal.MoveToTop, throwing COMException for an invalid
        // instrument.
        void IViMultiStateDisplayInstrument.MoveToTop()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).MoveToTop();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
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

        // MoveToBottom forwards to IZOrderInternal.MoveToBottom, with the same marshal, flag and
        // validity steps as the other z-order methods.
        void IViMultiStateDisplayInstrument.MoveToBottom()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid fnc = () => ((IViMultiStateDisplayInstrument)this).MoveToBottom();
                m_STAInvoker.Call(fnc);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (IsValid)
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
