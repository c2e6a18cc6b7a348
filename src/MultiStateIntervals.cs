using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Instruments.Properties;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments;
using System.ComponentModel;

namespace torneTec.Visualization.Instruments
{
    /// <summary>
    /// COM clients reach this list through IViMultiStateIntervals only, because the class interface
    /// is None. Every member of that interface hops to the STA thread first, then raises the
    /// automation flag, then checks that the owner is still valid.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViMultiStateIntervals))]
    [LocalizableDisplayName("MULTISTATEDISPLAY_DISPLAYNAME_STATESCOLLECTION", "torneTec.Visualization.Instruments.Properties.Resources", "MultiStateDisplayInstrument")]
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MultiStateIntervals :
        IViMultiStateIntervals,
        IMultiStateIntervalsInternal,
        ISerializable,
        IPropertyGridBaseList,
        IProvideAdd,
        IProvideRemove,
        IPropertyGridSortableList,
        INotifyListChanged
    {
        #region Members

        /// <summary>
        /// Each automation entry point asks this invoker whether it is on the wrong thread. If so,
        /// the same member is re-entered through it, so the body always runs on the STA thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        private List<MultiStateInterval> m_MultiStateIntervalList = null;
        private MultiStateDisplayOpElt m_Owner = null;


        #endregion


        #region constructors

        #region public

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="owner"></param>
        public MultiStateIntervals(MultiStateDisplayOpElt owner)
        {
            // The owner must not be null. Almost every member reaches through it for the display
            // mode, the default colour manager, the active state or the error manager.
            m_Owner = owner;

            m_MultiStateIntervalList = new List<MultiStateInterval>();
        }
        #endregion
        #region protected
        /// <summary>
        /// Deserialization function
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MultiStateIntervals(SerializationInfo info, StreamingContext context)
        {
            // The key names must match those written in GetObjectData. A renamed key would make
            // old serialized data fail to load.
            m_MultiStateIntervalList = (List<MultiStateInterval>)info.GetValue("MultiStateIntervalList", typeof(List<MultiStateInterval>));
            m_Owner = (MultiStateDisplayOpElt)info.GetValue("Owner", typeof(MultiStateDisplayOpElt));
        }
        #endregion

        #endregion

        #region Interface functions IViMultiStateIntervals

        int IViMultiStateIntervals.Count
        {
            get
            {
                // The call is marshalled back into this same member, so the guard and the validity
                // check below run once, on the STA thread.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> del = delegate() { return ((IViMultiStateIntervals)this).Count; };
                    return m_STAInvoker.Call<int>(del);
                }
                // The flag is held only while the call is serviced. The using block clears it even
                // when the invalid-owner exception is thrown.
                using (new AutomationFlag(true))
                {
                    if (this.Owner.IsValid)
                    {
                        return ((IMultiStateIntervalsInternal)this).Count;
                    }
                    else
                    {
                        // A detached owner is reported to COM clients as a COMException rather
                        // than returning a stale count.
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        void IViMultiStateIntervals.Import(string FullPath)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The delegate points back at this explicit interface member, not at the internal
                // Import. That way the validity check also runs after the thread switch.
                STAInvoker.STACallWrapperVoid<string> del = new STAInvoker.STACallWrapperVoid<string>(((IViMultiStateIntervals)this).Import);
                m_STAInvoker.Call<string>(del, FullPath);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.Owner.IsValid)
                {
                    ((IMultiStateIntervalsInternal)this).Import(FullPath);
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        void IViMultiStateIntervals.Export(string FullPath)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid<string> del = new STAInvoker.STACallWrapperVoid<string>(((IViMultiStateIntervals)this).Export);
                m_STAInvoker.Call<string>(del, FullPath);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.Owner.IsValid)
                {
                    ((IMultiStateIntervalsInternal)this).Export(FullPath);
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IViMultiStateInterval IViMultiStateIntervals.Add()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IViMultiStateInterval> del = delegate() { return ((IViMultiStateIntervals)this).Add(); };
                return m_STAInvoker.Call<IViMultiStateInterval>(del);
            }
            using (new AutomationFlag(true))
            {
                if (this.Owner.IsValid)
                {
                    return ((IMultiStateIntervalsInternal)this).Add();
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IEnumerator IViMultiStateIntervals.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> del = delegate() { return ((IViMultiStateIntervals)this).GetEnumerator(); };
                return m_STAInvoker.Call<IEnumerator>(del);
            }
            using (new AutomationFlag(true))
            {
                if (this.Owner.IsValid)
                {
                    // This returns the automation enumerator, not the raw list enumerator that the
                    // public GetEnumerator hands out.
                    return ((IMultiStateIntervalsInternal)this).GetEnumerator();
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        IViMultiStateInterval IViMultiStateIntervals.Item(int Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IViMultiStateInterval, int> del = delegate(int index) { return ((IViMultiStateIntervals)this).Item(index); };
                return m_STAInvoker.Call<IViMultiStateInterval, int>(del, Index);
            }
            using (new AutomationFlag(true))
            {
                if (this.Owner.IsValid)
                {
                    // An index out of range gives null to the COM client, because the internal
                    // Item reports the error instead of throwing.
                    return ((IMultiStateIntervalsInternal)this).Item(Index);
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }
        #endregion
        #region Internal functions

        internal void InitializeFromReader(IntervalsReader intervalsReader)
        {
            var intervalReaderList = intervalsReader.IntervalList;

            // remove all intervals that were taken from Load of the instrument
            this.RemoveAll();

            // The reader list is walked from its last entry to its first. Each entry is appended,
            // so the stored order ends up reversed against the reader list. Changing the loop
            // direction would change which state wins when ranges overlap in GetStateForValue.
            for (int i = intervalReaderList.Count - 1; i >= 0; i--)
            {
                MultiStateInterval newInterval = AddInterval();
                newInterval.InitializeFromReader(intervalReaderList[i]);
            }
        }

        /// <summary>
        /// Handle ActiveStateChanged notifications
        /// </summary>
        /// <param name="e"></param>
        internal void OnActiveStateChanged(ActiveStateChangedEventArgs e)
        {
            foreach (MultiStateInterval interval in m_MultiStateIntervalList)
            {
                interval.OnActiveStateChanged(e);
            }
        }

        /// <summary>
        /// Replaces every state with one per value pair from the variable metadata. The meaning of
        /// the pair depends on the conversion type.
        /// </summary>
        internal void CreateStatesFromVariableInfo()
        {
            VariableManager manager = Owner.VariableManager;
            // delete all states 
            RemoveAll();
            ValuePairListItem[] PairList = manager.ValuePairList;
            foreach (ValuePairListItem Pair in PairList)
            {
                MultiStateInterval newInterval = AddInterval();

                // For every conversion type except verbal tables with ranges, each pair is a single
                // value, so the minimum and the maximum are set to the same number. For example, a
                // source value of 3 gives the range 3 to 3.
                if (manager.ConversionType != VaVariableConversionTypeConstants.conversionTypeTabVerbRanges)
                {
                    newInterval.Range.RangeMinSource = Convert.ToDouble(Pair.SourceItem.Value);
                    newInterval.Range.RangeMaxSource = Convert.ToDouble(Pair.SourceItem.Value);
                    // Without a verbal table, the converted side comes from the converted value.
                    // With one, the converted range mirrors the source range and the converted
                    // item only supplies the message text.
                    if (manager.ConversionType != VaVariableConversionTypeConstants.conversionTypeTabVerb)
                    {
                        newInterval.Range.RangeMinConverted = Convert.ToDouble(Pair.ConvertedItem.Value);
                        newInterval.Range.RangeMaxConverted = Convert.ToDouble(Pair.ConvertedItem.Value);
                    }
                    else if (manager.ConversionType == VaVariableConversionTypeConstants.conversionTypeTabVerb)
                    {
                        newInterval.Range.RangeMinConverted = newInterval.Range.RangeMinSource;
                        newInterval.Range.RangeMaxConverted = newInterval.Range.RangeMaxSource;
                        newInterval.Message.Text = Pair.ConvertedItem.ToString();
                    }
                }
                else
                {
                    // In verbal-range mode the source item is cast to a range item. The cast throws
                    // if an item of another type is delivered.
                    newInterval.Range.RangeMinSource = Convert.ToDouble(((ValueListItemSourceRange)Pair.SourceItem).MinValue);
                    newInterval.Range.RangeMaxSource = Convert.ToDouble(((ValueListItemSourceRange)Pair.SourceItem).MaxValue);
                    newInterval.Range.RangeMinConverted = newInterval.Range.RangeMinSource;
                    newInterval.Range.RangeMaxConverted = newInterval.Range.RangeMaxSource;
                    newInterval.Message.Text = Pair.ConvertedItem.DisplayString;
                }
            }

            // ListChanged is raised here once more, after the AddInterval calls have each raised
            // it, so the grid sees the finished list.
            if (ListChanged != null)
            {
                ListChanged(this, new EventArgs());
            }
        }

        internal void RemoveAll()
        {
            // The intervals are disposed before they are dropped, so their variable registrations
            // do not outlive them. Their colours are not handed back to the default colour manager
            // here.
            UnregisterEvents();
            m_MultiStateIntervalList.RemoveRange(0, m_MultiStateIntervalList.Count);
        }

        /// <summary>
        /// Get the multistate enumerator for this multistate list
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return m_MultiStateIntervalList.GetEnumerator();
        }

        /// <summary>
        /// Get the item of the actual list with the specified index, this used by some clients to access the elements we do not want to get enumerator
        /// this will access directly the list.
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        internal MultiStateInterval Item(int itemIndex)
        {
            MultiStateInterval retInterval = null;
            try
            {
                // Out-of-range or negative indices are caught and reported through the error
                // manager. The caller then gets null instead of an exception.
                retInterval = m_MultiStateIntervalList[itemIndex];
            }
            catch (Exception e)
            {
                Owner.Owner.VisualizationErrorManager.NotifyError(e);
            }
            return retInterval;
        }

        internal void ImportIntervals(string fullPath)
        {
            // Backup to reset the display mode in case of an error
            MultiStateDisplayModeConstants oldMode = this.Owner.DisplayMode;

            // To avoid nasty exceptions by grid usage and errors, the Property Grid widget definition is hardcoded
            m_Owner.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;

            List<MultiStateInterval> importedIntervals = new List<MultiStateInterval>();

            try
            {
                using (StreamReader reader = new StreamReader(fullPath))
                {
                    string actualImportLine;

                    bool hasOnlyIntervalLines = true;
                    // Reading stops at the first line that does not parse. The failing interval
                    // has already been added to the temporary list, so its count is the 1-based
                    // number of the bad line. For example, a bad third line gives a count of 3.
                    while (reader.Peek() >= 0 && hasOnlyIntervalLines != false)
                    {
                        actualImportLine = reader.ReadLine();

                        // Each new interval may take a default colour while parsing. Those colours
                        // are handed back in the rollback branch.
                        MultiStateInterval actualInterval = new MultiStateInterval(this);
                        hasOnlyIntervalLines = actualInterval.SetIntervalAsString(actualImportLine);
                        importedIntervals.Add(actualInterval);
                    }

                    // if all lines were consistent, add  copy all imported states into the actual list
                    if (hasOnlyIntervalLines)
                    {
                        // The live list is replaced only when at least one line was read and every
                        // line parsed. A zero-line file keeps the old list and reports the
                        // empty-file error.
                        if (importedIntervals.Count != 0)
                        {
                            // remove all interval info
                            this.RemoveAll();

                            // Move the copies into the actual list. The other temporary intervals will be removed by Garbage Collector
                            m_MultiStateIntervalList.AddRange(importedIntervals);

                            // we have them in and we do not need more
                            importedIntervals.RemoveRange(0, importedIntervals.Count);

                            // show the intervals
                            m_Owner.DisplayMode = MultiStateDisplayModeConstants.MultiStateDisplayModeCustom;
                            ((MultiStateDisplayInstrument)m_Owner.Owner).OnObjectChanged();
                        }
                        else
                        {
                            // everything was empty, so restore the mode before import
                            m_Owner.DisplayMode = oldMode;

                            ResourceManager resmanager = new ResourceManager("torneTec.Visualization.Instruments.Properties.Resources", typeof(torneTec.Visualization.Instruments.InstrumentRoot).Assembly);
                            m_Owner.Owner.VisualizationErrorManager.NotifyError(resmanager.GetString("ERRORSTRING_IMPORT_FILEEMPTY", System.Globalization.CultureInfo.CurrentUICulture));
                        }
                    }
                    else
                    {
                        // roll back and restore new Default color tracking
                        foreach (MultiStateInterval interval in importedIntervals)
                        {
                            // On a parse failure every temporary interval, including the failing
                            // one, gives its colour back, so the colour tracking matches the
                            // unchanged live list.
                            m_Owner.DefaultColorManager.ReleaseColor(interval.Led.Color);
                        }

                        // the failing line is the last one read
                        int failedLineNumber = importedIntervals.Count;

                        // just remove all intervals and get the GC to work for us
                        importedIntervals.RemoveRange(0, importedIntervals.Count);

                        m_Owner.DisplayMode = oldMode;

                        // fire an error
                        ResourceManager resmanager = new ResourceManager("torneTec.Visualization.Instruments.Properties.Resources", typeof(torneTec.Visualization.Instruments.InstrumentRoot).Assembly);
                        string error = resmanager.GetString("ERRORSTRING_IMPORT_LINENO", System.Globalization.CultureInfo.CurrentUICulture) + failedLineNumber;
                        m_Owner.Owner.VisualizationErrorManager.NotifyError(error);
                    }
                }
            }
            catch (Exception e)
            {
                // reset mode
                m_Owner.DisplayMode = oldMode;
                // Any exception while opening or reading the file restores the previous display
                // mode and is reported instead of propagated.
                m_Owner.Owner.VisualizationErrorManager.NotifyError(e);
            }

            // as we may have changed the enabled state of ranges
            m_Owner.UpdateActiveState();
        }
        /// <summary>
        /// Writes one line per interval in list order, which is the same text format
        /// ImportIntervals reads back. An empty list still creates an empty file here; the internal
        /// Export blocks that case.
        /// </summary>
        internal void ExportIntervals(string fullPath)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(fullPath))
                {
                    // add all lines
                    foreach (MultiStateInterval interval in m_MultiStateIntervalList)
                    {
                        writer.WriteLine(interval.GetIntervalAsString());
                    }
                }
            }
            catch (Exception e)
            {
                m_Owner.Owner.VisualizationErrorManager.NotifyError(e);
            }
        }

        /// <summary>
        /// Index of the specified interval, or -1 if interval not 
        /// in the collection
        /// </summary>
        /// <param name="interval">Interval to get index for.</param>
        internal int GetIndex(MultiStateInterval interval)
        {
            return m_MultiStateIntervalList.IndexOf(interval);            
        }

        /// <summary>
        /// Removes an interval from the display
        /// </summary>
        internal void RemoveInterval(int index)
        {            
            // When deleting the active state, set it to null before deleting
            // the corresponding interval.
            IViMultiStateInterval newState = Owner.ActiveState;
            // The active state is compared before removal. Removing the active interval makes
            // newState null, so the instrument is told that no state is active.
            if (m_MultiStateIntervalList[index] == m_Owner.ActiveState)
            {
                newState = null;
            }
            // Dispose takes care of unregistering variables.
            this.m_MultiStateIntervalList[index].Dispose();
            // The colour is read after Dispose and before RemoveAt, while the index still points
            // at the same interval.
            this.m_Owner.DefaultColorManager.ReleaseColor(this.m_MultiStateIntervalList[index].Led.Color);
            this.m_MultiStateIntervalList.RemoveAt(index);

            // Make sure the active state has the correct index.
            Owner.UpdateActiveState(true, true);

            // Notify PG of the data change.
            FirePropertyChanged();

            // Owners that are not a MultiStateDisplayInstrument get no active-state notification.
            // The list change itself has already been done.
            MultiStateDisplayInstrument owningInstrument = this.m_Owner.Owner as MultiStateDisplayInstrument;
            if (owningInstrument != null)
            {
                // If we have a new active state, tell the owning instrument that it changed.
                // This is independent of the changes done in the Property Grid C# frontend.
                if ((newState != Owner.ActiveState) || (newState == null))
                {
                    owningInstrument.OnActiveStateChanged(newState);
                }
            }
        }

        /// <summary>
        /// Removes an interval from the display
        /// </summary>
        internal void RemoveInterval(MultiStateInterval interval)
        {
            // When deleting the active state, set it to null before deleting
            // the corresponding interval.
            IViMultiStateInterval newState = this.Owner.ActiveState; 
            if (interval == m_Owner.ActiveState)
            {
                newState = null;
            }
            // Unlike RemoveInterval(int), this overload does not dispose the interval, so its
            // variable registrations stay as they are. If the interval is not in the list, only
            // its colour is released and the list stays unchanged.
            this.m_Owner.DefaultColorManager.ReleaseColor(interval.Led.Color);
            this.m_MultiStateIntervalList.Remove(interval);

            // Make sure the active state has the correct index.
            Owner.UpdateActiveState(true, true);

            // Notify PG of the data change.
            FirePropertyChanged();

            MultiStateDisplayInstrument owningInstrument = this.m_Owner.Owner as MultiStateDisplayInstrument;
            if (owningInstrument != null)
            {
                // If we have a new active state, tell the owning instrument that it changed.
                // This is independent of the changes done in the Property Grid C# frontend.
                if ((newState != Owner.ActiveState) || (newState == null))
                {
                    owningInstrument.OnActiveStateChanged(newState);
                }
            }
        }

        /// <summary>
        /// Adds an interval to the collection
        /// </summary>
        internal MultiStateInterval AddInterval()
        {
            MultiStateInterval theNewInterval = new MultiStateInterval(this);
            // Each new interval takes the next default colour from the owner. Removal and failed
            // imports hand it back through ReleaseColor.
            theNewInterval.Led.Color = m_Owner.DefaultColorManager.GetDefaultColor();
            this.m_MultiStateIntervalList.Add(theNewInterval);
            // Make sure the active state has the correct index.
            // Do not allow any new active states by force.
            Owner.UpdateActiveState(true, false);
            // Notify PG of the data change.
            FirePropertyChanged();
            return theNewInterval;
        }

        /// <summary>
        /// Esure that all intervals update their ranges
        /// </summary>
        internal void OnValueChanged(double value, ValueConversionMode mode)
        {
            // Notify all interval to update their ranges
            foreach (MultiStateIntervalBase interval in m_MultiStateIntervalList)
            {
                interval.OnValueChanged(value, mode);
            }
        }

        /// <summary>
        /// Returns the index of the first interval whose range holds the value, or -1 if none does.
        /// List order therefore decides between overlapping ranges.
        /// </summary>
        internal int GetStateForValue(double value, ValueConversionMode mode)
        {
            int stateIndex = -1;
            MultiStateInterval interval = null;

            for (int i = 0; i < this.m_MultiStateIntervalList.Count; i++)
            {
                interval = m_MultiStateIntervalList[i];
                if (interval.Range.IsValueInRange(value, mode))
                {
                    stateIndex = m_MultiStateIntervalList.IndexOf(interval);
                    break;
                }
            }

            return stateIndex;
        }

        internal void MoveInterval(int fromIndex, int toIndex)
        {
            // Moves with equal or out-of-range indices do nothing. MoveUp at 0 and MoveDown at the
            // last index are silently ignored.
            if ((toIndex != fromIndex) &&
                ((toIndex >= 0) && (toIndex < m_MultiStateIntervalList.Count)) &&
                ((fromIndex >= 0) && (fromIndex < m_MultiStateIntervalList.Count)))
            {
                MultiStateInterval theIntervalToMove = this.m_MultiStateIntervalList[fromIndex];
                // Remove-then-Insert uses the index as it stands after the removal. Moving 0 to 2
                // in a list of three leaves the item last.
                m_MultiStateIntervalList.Remove(theIntervalToMove);
                m_MultiStateIntervalList.Insert(toIndex, theIntervalToMove);
                // Activate the value which was active before the move.
                Owner.UpdateActiveState(true, true);
                // Repaint this instrument.
                this.Owner.Invalidate();
                // Update the PropertyGrid.
                FirePropertyChanged();
            }
        }

        internal void FirePropertyChanged()
        {
            if (ListChanged != null)
            {
                ListChanged(this, new EventArgs());
            }
        }
        internal void CalculateInvervallRanges(ValueConversionMode mode)
        {
            // Notify all interval to update their ranges
            foreach (MultiStateInterval interval in m_MultiStateIntervalList)
            {
                interval.CalculateRangeValues(mode);
            }
        }

        internal void UnRegisterEvents()
        {
            UnregisterEvents();
        }
        private void UnregisterEvents()
        {
            // unregister all variables for this
            foreach (MultiStateInterval interval in m_MultiStateIntervalList)
            {
                interval.Dispose();
            }
        }

        #endregion


        #region properties

        internal bool IsValid
        {
            get
            {
                return this.Owner.IsValid;
            }
        }

        internal MultiStateDisplayOpElt Owner
        {
            get
            {
                return this.m_Owner;
            }
        }
        #endregion

        #region Interface functions IMultiStateIntervalsInternal

        void IMultiStateIntervalsInternal.Export(string fullPath)
        {
            // Exporting an empty list is refused with an error rather than writing an empty file.
            if (m_MultiStateIntervalList.Count == 0)
            {
                // This uses a fresh error manager, not the owner's one used elsewhere.
                VisualizationErrorManager errMngr = new VisualizationErrorManager();
                errMngr.NotifyError(Resources.ERRORSTRING_EXPORT_COLLECTIONEMPTY);
                return;
            }
            ExportIntervals(fullPath);
        }

        void IMultiStateIntervalsInternal.Import(string fullPath)
        {
            ImportIntervals(fullPath);
        }

        IViMultiStateInterval IMultiStateIntervalsInternal.Add()
        {
            return AddInterval();
        }

        int IMultiStateIntervalsInternal.Count
        {
            get
            {
                return this.m_MultiStateIntervalList.Count;
            }
        }

        IEnumerator IMultiStateIntervalsInternal.GetEnumerator()
        {
            return new MutliStateIntervalsAutomationEnumerator(this);
        }

        IViMultiStateInterval IMultiStateIntervalsInternal.Item(int index)
        {
            return this.Item(index);
        }
        #endregion

        #region Interface function ISerializable

        /// <summary>
        /// Function to serialize this list
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // save version info
            info.AddValue("MultiStateIntervalsVersion", 1, typeof(int));
            // The owner is serialized together with the list, so the graph includes the owning op
            // element.
            info.AddValue("MultiStateIntervalList", m_MultiStateIntervalList, typeof(List<MultiStateInterval>));
            info.AddValue("Owner", m_Owner, typeof(MultiStateDisplayOpElt));
        }

        #endregion
        #region Interface function IProvideAdd

        /// <summary>
        /// Add one more element at the end of this list
        /// </summary>
        void IProvideAdd.Add()
        {
            AddInterval();
        }

        #endregion

        #region Interface function IProvideRemove

        /// <summary>
        /// Remove the element with the specified ID
        /// </summary>
        /// <param name="index"></param>
        public void Remove(int index)
        {
            RemoveInterval(index);
        }

        #endregion

        #region Interface functions IPropertyGridBaseList

        /// <summary>
        /// Get the actual number of possible values in this list
        /// </summary>
        public int Count
        {
            get
            {
                return this.m_MultiStateIntervalList.Count;
            }
        }

        /// <summary>
        /// The type of the list items
        /// </summary>
        [Browsable(false)]
        public Type ListItemType
        {
            get
            {
                // The grid item type follows the owner's display mode. Any mode other than the
                // three listed falls back to the custom interface.
                Type itemType = typeof(IPropertyGridIntervalCustom);
                if (Owner.DisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeLed)
                {
                    itemType = typeof(IPropertyGridIntervalLed);
                }
                else if (Owner.DisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeText)
                {
                    itemType = typeof(IPropertyGridIntervalText);
                }
                else if (Owner.DisplayMode == MultiStateDisplayModeConstants.MultiStateDisplayModeLedAndText)
                {
                    itemType = typeof(IPropertyGridIntervalLedAndText);
                }

                return itemType;
            }
        }

        /// <summary>
        /// Function to get the item at the specified position, wrapped as object, this is here so if a class derived from
        /// the multistate list needs something additional to get the item from the list.
        /// </summary>
        /// <returns></returns>
        object IPropertyGridBaseList.Item(int index)
        {
            return Item(index);
        }

        #endregion

        #region Interface functions IPropertyGridSortableList

        /// <summary>
        /// Move down the item at the specified position
        /// </summary>
        /// <param name="itemIndex"></param>
        public void MoveDown(int itemIndex)
        {
            // This may pass an index one past the end. MoveInterval ignores that.
            MoveInterval(itemIndex, itemIndex + 1);
        }
        /// <summary>
        /// Move the item from the specified source position to the specified target position
        /// </summary>
        /// <param name="itemIndexFrom"></param>
        /// <param name="itemIndexTo"></param>
        public void MoveTo(int itemIndexFrom, int itemIndexTo)
        {
            MoveInterval(itemIndexFrom, itemIndexTo);
        }

        /// <summary>
        /// Move up the item at the specified position
        /// </summary>
        /// <param name="itemIndex"></param>
        public void MoveUp(int itemIndex)
        {
            // At index 0 this passes -1, which MoveInterval ignores.
            MoveInterval(itemIndex, itemIndex - 1);
        }

        #endregion
        #region Interface INotifyListChanged

        public event EventHandler ListChanged;

        #endregion

    }
}
