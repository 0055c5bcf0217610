/*
 * Connects the rows of the variable-array instrument to variables. Each VariableRow carries a
 * variable manager that holds one main variable and, optionally, additional write connections.
 * Variables arrive in several ways: by dropping onto the instrument or onto a single row, through
 * context menu entries built for a drop, through automation calls, or by importing connection
 * infos matched either by order or by a "Row<index>" key, which is the key that export writes. A
 * drag is spread across several calls that share state in fields: the highlight step records
 * whether to insert before or after the row under the pointer, and the drop then inserts at the
 * hit row it finds. Row changes are wrapped in start/end connection-modification notifications and
 * usually in an UpdateLock on the row array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using torneTec.Common;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments.Messages;
using torneTec.Visualization.Instruments.MultiVariableArray.Instrument;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    [Serializable]
    internal class VariableArrayConnectionObject : ConnectionObject, IVariableManagerFactory, IAutomationAdditionalWriteVariableSupport, IAutomationMainVariableSupport
    {
        /// <summary>
        /// Variables carried by a drag that entered a row, already passed through
        /// ExtractVariablesFromArrayType. OnRowDragEnter sets it and OnRowDragLeave clears it.
        /// While it is non-null, GetHitRow searches down to the last row instead of the last
        /// visible one, and the keyState overload of VariablesAreSupported skips its auto-scroll
        /// early exit.
        /// </summary>
        private IVaVariableInfos dragVariables;
        /// <summary>
        /// Rows being dragged, taken from the VariableRowFormat data in OnDragDrop before the base
        /// drop runs. The protected ConnectWithVariables reads it to pad the insertion with blank
        /// rows and resets it to null at its end.
        /// </summary>
        private List<Row> draggedRows;
        /// <summary>
        /// Written by HighlightSensitiveRegions from whether the pointer is in the upper or lower
        /// half of the row under it. The protected ConnectWithVariables reads it to choose Insert
        /// or InsertAfter.
        /// </summary>
        private bool doInsertBefore;
        /// <summary>
        /// Target row of the current drop, found at the drop point. When inserting after, it is
        /// moved onto each newly inserted row so that successive rows stay in the order they were
        /// dropped.
        /// </summary>
        private Row hitRow;
        /// <summary>
        /// Set to true in OnDragDrop after the base drop for row data. The protected
        /// ConnectWithVariables uses it to skip the append-at-end path while a hit row exists, and
        /// clears it in that path.
        /// </summary>
        private bool isDraggingRow;
        /// <summary>
        /// Mouse button read in OnRowDragEnter. Left connects exactly one variable to the row
        /// directly; right allows one or more variables and opens the drop context menu.
        /// </summary>
        private MouseButtons dragMouseButtonState = MouseButtons.Left;

        public VariableArrayConnectionObject(ConnectableInstrument owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Deserialization constructor required by the serializable base type; it adds no state of
        /// its own.
        /// </summary>
        protected VariableArrayConnectionObject(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        
        }

        /// <summary>
        /// The owner cast to VariableArrayInstrument; the explicit cast throws InvalidCastException
        /// if the owner is any other instrument type.
        /// </summary>
        public VariableArrayInstrument Instrument
        {
            get
            {
                return (VariableArrayInstrument)Owner;
            }
        }

        /// <summary>
        /// Appends one new row at the end of the array for each variable that passes
        /// VariableIsSupported and connects the variable as that row's main variable; unsupported
        /// variables get no row. Any exception inside the try is swallowed, but the finally block
        /// still sends the SetNames end notification that pairs with the start.
        /// </summary>
        public override void ConnectWithVariables(IVaVariableInfos variables)
        {
            variables = this.ExtractVariablesFromArrayType(variables);
            variables = variables.ToEnumerable().ExtractVariableInfos(true, true).ToVariableInfos();

            // deselect all rows to ensure that the operation will have no impact on them
            this.Instrument.Rows.DeselectAllRows();
            
            try
            {
                this.OnStartConnectionModification(ConnectionModificationType.SetNames);
                // The UpdateLock is disposed when the using block ends, including when adding rows
                // throws.
                using (new UpdateLock(this.Instrument.VariableRowArray))
                {
                    foreach (IVaVariableInfo variable in variables)
                    {
                        if (this.VariableIsSupported(variable))
                        {
                            var newRow = (VariableRow)this.Instrument.VariableRowArray.Rows.Add();
                            this.ConnectAsMainVariable(variable, newRow.VariableManager);
                        }
                    }

                    // All rows were deselected above, so after this the newly appended last row is
                    // selected; with no rows nothing is selected.
                    if (this.Instrument.VariableRowArray.Rows.Count > 0)
                    {
                        this.Instrument.VariableRowArray.Rows[this.Instrument.VariableRowArray.Rows.Count - 1].Select();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.OnEndConnectionModification(ConnectionModificationType.SetNames);
            }
        }

        /// <summary>
        /// Creates the manager for a new row. It is initialized with the same providers and
        /// LimitWriteValueFrequency setting that LoadConnections applies to existing rows, so new
        /// and loaded rows are set up alike.
        /// </summary>
        public VariableManagerBase CreateVariableManager()
        {
            var varManager = new VariableManagerVarArray();
            varManager.Initialize(this.ClientComponentAccessProvider, this.OwningInstrumentsAttributes, this.GlobalDisplayFormat, this.Owner);
            varManager.LimitWriteValueFrequency = true;
            return varManager;
        }

        /// <summary>
        /// Produces one ConnectionInfo per VariableRow that has a manager, keyed "Row" plus the row
        /// index in invariant culture (row 3 gives "Row3"), which is the form
        /// ImportConnectionsKeyBased parses. An empty list is returned when the instrument or its
        /// rows are null.
        /// </summary>
        public override List<ConnectionInfo> ExportConnections(bool writeWithUnconnectedObjects)
        {
            List<ConnectionInfo> result = new List<ConnectionInfo>();
            if (this.Instrument?.Rows != null)
            {
                foreach (VariableRow row in this.Instrument.Rows.OfType<VariableRow>())
                {
                    if (row.VariableManager != null)
                    {
                        // Only additional write connections that are VariableAdapter instances and
                        // return a non-null variable info are exported; others are dropped by
                        // OfType and the Where filter.
                        var varInfos = row.VariableManager.AdditionalWriteConnections.OfType<VariableAdapter>()
                            .Select((VariableAdapter a) => a.GetVariableInfo()).Where((IVaVariableInfo v) => v != null)
                            .ToList();

                        List<string> key = new List<string> { "Row" + row.Index.ToString(CultureInfo.InvariantCulture) };
                        ConnectionInfo info = new ConnectionInfo(row.VariableManager.MainVariable.GetVariableInfo(), key, varInfos);

                        // A row with no main variable and no additional writes is exported only
                        // when writeWithUnconnectedObjects is true, so row keys in the result can
                        // have gaps.
                        if (writeWithUnconnectedObjects || info.MainVariable != null || info.AdditionalWriteVariables.Count != 0)
                        {
                            result.Add(info);
                        }
                    }
                }
            }

            return result;
        }

        public override IEnumerable<IVaVariableInfo> ExtractVariablesForConnectionAssignment(IEnumerable<IVaVariableInfo> variables)
        {
            return variables.ExtractVariableInfos(true, true);
        }

        /// <summary>
        /// Builds the menu shown for a right-button drop. Append is added whenever the support
        /// check at the point passes. Insert is added when the point is over a row. Replace or
        /// Connect is added only when exactly one variable is dragged over a row. Nothing is done
        /// when toFill is null.
        /// </summary>
        public void FillContextMenuDragDrop(ref ContextMenuStrip toFill, Point point, DragEventArgs e)
        {
            if (toFill != null)
            {
                IVaVariableInfos vInfos = this.VarAccessManager.GetVariableDataObject(e.Data).VariableInfos;
                // As for a drop, only the supported variables are offered.
                vInfos = this.ExtractVariablesFromArrayType(vInfos).ToEnumerable().Where(this.VariableIsSupported).ToVariableInfos();
                // The keyState overload is called with 0; if it fails, the method returns before
                // adding any item.
                if (!this.VariablesAreSupported(0, point.X, point.Y, vInfos))
                {
                    return;
                }

                var item = new ToolStripMenuItem();
                item.Name = Resources.MenuEntry_AppendVariable;
                item.Text = Resources.MenuEntry_AppendVariable;
                item.Click += this.OnAppendVariables;
                item.Tag = vInfos;
                item.Font = new System.Drawing.Font(item.Font, FontStyle.Bold);

                // Append stays in the menu but is disabled when no supported variables remain or
                // the instrument is inactive.
                if ((vInfos.Count == 0) || !this.Instrument.IsActive)
                {
                    item.Enabled = false;
                }

                toFill.Items.Add(item);

                // if the user does NOT hit a row, return. Otherwise insert and replace has to be shown
                VariableRow hitRow = this.GetHitRow(point);
                if (hitRow == null)
                {
                    return;
                }

                var insertItem = new ToolStripMenuItem();
                insertItem.Name = Resources.MenuEntry_InsertVariable;
                insertItem.Text = Resources.MenuEntry_InsertVariable;
                insertItem.Click += this.OnInsertVariables;
                // The tag carries the variables and the target row to OnInsertVariables.
                insertItem.Tag = new ReplaceVariableDataStore(vInfos, hitRow);

                if ((vInfos.Count == 0) || !this.Instrument.IsActive)
                {
                    insertItem.Enabled = false;
                }

                toFill.Items.Add(insertItem);

                // Replace works on a single variable because OnReplaceVariable only uses Item(0).
                if (vInfos.Count != 1)
                {
                    return;
                }

                var replaceItem = new ToolStripMenuItem();

                // The text depends on whether the row already has a connected main variable; both
                // texts use the same click handler.
                if (hitRow.VariableManager.MainVariable.IsConnected)
                {
                    replaceItem.Name = Resources.MenuEntry_ReplaceVariable;
                    replaceItem.Text = Resources.MenuEntry_ReplaceVariable;
                }
                else
                {
                    replaceItem.Name = Resources.MenuEntry_ConnectVariable;
                    replaceItem.Text = Resources.MenuEntry_ConnectVariable;
                }

                replaceItem.Click += this.OnReplaceVariable;
                replaceItem.Tag = new ReplaceVariableDataStore(vInfos, hitRow);
                // The count is exactly one here, so only the active state decides whether the item
                // is enabled.
                replaceItem.Enabled = this.Instrument.IsActive;

                toFill.Items.Add(replaceItem);
            }   
        }

        /// <summary>
        /// Sets IgnoreConnectingAllowed for the whole import and clears it afterwards. Dynamic
        /// imports match by order and Keys imports by "Row&lt;n&gt;" key; any other import type
        /// only toggles the flag.
        /// </summary>
        public override void ImportConnections(List<ConnectionInfo> connectionInfos, ConnectionImportType importType, bool keepInvalidConnections)
        {
            if (this.Instrument == null)
            {
                return;
            }

            this.IgnoreConnectingAllowed = true;
            switch (importType)
            {
                case ConnectionImportType.Dynamic:
                    this.ImportConnectionsDynamic(connectionInfos, keepInvalidConnections);
                    break;
                case ConnectionImportType.Keys:
                    this.ImportConnectionsKeyBased(connectionInfos, keepInvalidConnections);
                    break;
            }

            this.IgnoreConnectingAllowed = false;
        }

        /// <summary>
        /// True only when at least one row exists and every row's manager reports IsConnected; an
        /// empty instrument counts as not connected. Cast&lt;VariableRow&gt; throws if a row of
        /// another type is present.
        /// </summary>
        public override bool IsSufficientConnected()
        {
            bool isConnected = this.Instrument.Rows.Count != 0;

            if (this.Instrument.Rows.Cast<VariableRow>().Any(row => !row.VariableManager.IsConnected))
            {
                isConnected = false;
            }

            return isConnected;
        }

        /// <summary>
        /// After the base load, re-initializes every VariableRow's manager with the current
        /// providers, exactly as CreateVariableManager does, and then loads its connections.
        /// RangeChecker.Deserialized is true only while that row's manager is initialized and
        /// loaded, and is reset straight after.
        /// </summary>
        public override void LoadConnections()
        {
            base.LoadConnections();

            int count = this.Instrument.VariableRowArray.Rows.Count;

            using (new UpdateLock(this.Instrument.VariableRowArray))
            {
                for (int i = 0; i < count; i++)
                {
                    if (this.Instrument.VariableRowArray.Rows[i] is VariableRow row)
                    {
                        if (row.RangeChecker != null)
                        {
                            row.RangeChecker.Deserialized = true;
                        }

                        var varManager = row.VariableManager;
                        if (varManager != null)
                        {
                            varManager.Initialize(this.ClientComponentAccessProvider, this.OwningInstrumentsAttributes, this.GlobalDisplayFormat, this.Owner);
                            varManager.LimitWriteValueFrequency = true;
                            varManager.LoadConnections();
                        }

                        if (row.RangeChecker != null)
                        {
                            row.RangeChecker.Deserialized = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a drag carrying rows, the list is stored before the base drop so that the drop step
        /// can read it. If a target row was hit and the rows came from this instrument, the
        /// original rows are then removed. Drags without row data go to the base drop unchanged.
        /// </summary>
        public override void OnDragDrop(DragEventArgs e)
        {
            // Rows are removed from this instrument only when the first dragged row belongs to an
            // instrument with the same name on the same layout; rows from elsewhere are left where
            // they are.
            bool IsRemovable(Row row)
            {
                return row != null && row.Instrument.Name.Equals(this.Instrument.Name) && row.Instrument.IsInstrumentOnSameLayout(this.Instrument);
            }

            this.isDraggingRow = false;
            if (e.Data != null)
            {
                if (e.Data.GetData(DragDropManager.VariableRowFormat) is List<Row> list)
                {
                    this.draggedRows = list;
                    base.OnDragDrop(e);
                    using (new UpdateLock(this.Instrument.VariableRowArray))
                    {
                        this.isDraggingRow = true;

                        if (this.hitRow != null)
                        {
                            if (list.Count > 0 && IsRemovable(list[0]))
                            {
                                // Each row is removed at the Index it has when its turn comes,
                                // after the drop has inserted the new rows.
                                foreach (Row row in list)
                                {
                                    this.Instrument.VariableRowArray.Rows.RemoveAt(row.Index);
                                }
                            }
                        }
                    }

                    this.Instrument.Invalidate();
                    return;
                }
            }

            base.OnDragDrop(e);
        }

        /// <summary>
        /// DragEventArgs gives screen coordinates, so they are converted to container-window client
        /// coordinates before hit testing. A pointer over a row forces the Move effect after the
        /// base handling.
        /// </summary>
        public override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            var clientPos = this.Instrument.InstrumentContainer.ContainerWindow.PointToClient(new Point(e.X, e.Y));
            if (this.GetHitRow(clientPos) != null)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Does nothing unless full visualization features are enabled. When auto-scroll is on and
        /// the pointer is in the top or bottom scroll area, the highlight is switched off and the
        /// vertical scroll value is moved by scrollDistance, and the base handler is not called.
        /// Bottom scrolling is clamped to Maximum minus LargeChange: Maximum 500, LargeChange 100,
        /// Value 380 and distance 50 give min(400, 430) = 400.
        /// </summary>
        public override void OnDragOver(DragEventArgs e)
        {
            if (!VisualizationFeatures.Full)
            {
                return;
            }

            if (this.Instrument.AutoScrollEnabled)
            {
                Point dragPoint = this.Instrument.InstrumentContainer.ContainerWindow.PointToClient(new Point(e.X, e.Y));
                int localDragPosY = dragPoint.Y;
                int localDragPosX = dragPoint.X;
                int scrollDistance = 0;
                // The Y position is passed relative to the top of the instrument's client area.
                VariableArrayInstrument.ScrollArea posDecision = this.Instrument.GetAutoScrollValue(localDragPosY - this.Instrument.ClientPosition.Y, ref scrollDistance);
                switch (posDecision)
                {
                    case VariableArrayInstrument.ScrollArea.Top:
                        this.Instrument.SensitiveRegion.Enabled = false;
                        // Top scrolling is clamped at zero: Value 20 with distance 50 gives max(0,
                        // -30) = 0.
                        this.Instrument.SetAutoScrollValue(new Point(localDragPosX - this.Instrument.ClientPosition.X, localDragPosY - this.Instrument.ClientPosition.Y), Math.Max(0, this.Instrument.VariableRowArray.VerticalScrollBar.Value - scrollDistance));
                        break;

                    case VariableArrayInstrument.ScrollArea.Bottom:
                        this.Instrument.SensitiveRegion.Enabled = false;
                        this.Instrument.SetAutoScrollValue(new Point(localDragPosX - this.Instrument.ClientPosition.X, localDragPosY - this.Instrument.ClientPosition.Y), Math.Max(0, Math.Min(this.Instrument.VariableRowArray.VerticalScrollBar.Maximum - this.Instrument.VariableRowArray.VerticalScrollBar.LargeChange, scrollDistance + this.Instrument.VariableRowArray.VerticalScrollBar.Value)));
                        break;

                    default:
                        base.OnDragOver(e);
                        break;
                }
            }
            else
            {
                base.OnDragOver(e);
            }
        }

        /// <summary>
        /// Saves the base connections, then each row manager's connections; a row that is not a
        /// VariableRow makes the cast throw.
        /// </summary>
        public override void SaveConnections()
        {
            base.SaveConnections();

            int count = this.Instrument.VariableRowArray.Rows.Count;

            using (new UpdateLock(this.Instrument.VariableRowArray))
            {
                for (int i = 0; i < count; i++)
                {
                    var varManager = ((VariableRow)this.Instrument.VariableRowArray.Rows[i]).VariableManager;
                    varManager?.SaveConnections();
                }
            }
        }

        /// <summary>
        /// Rejects bus, array-of-structure, structure-array and structure-element variables. A null
        /// variable info passes that test but still needs the manager to be a
        /// VariableManagerVarArray that accepts it, and the base check must pass too. Any other
        /// manager type yields false.
        /// </summary>
        public override bool VariableInfoIsSupportedForConversion(IVaVariableInfo variableInfo, VariableManagerBase variableManager)
        {
            bool baseIsSupported = base.VariableInfoIsSupportedForConversion(variableInfo, variableManager);
            bool variableManagerIsSupported = false;
            bool variableInfoIsSupported = (variableInfo == null) || ((variableInfo.VariableCharacteristics != VaVariableCharacteristicsConstants.vcBus) && (variableInfo.VariableCharacteristics != VaVariableCharacteristicsConstants.vcArrayOfStructure) && (variableInfo.VariableCharacteristics != VaVariableCharacteristicsConstants.vcStructureArray) && (variableInfo.VariableCharacteristics != VaVariableCharacteristicsConstants.vcStructureElement));
            if (variableInfoIsSupported)
            {
                var vmVarArray = variableManager as VariableManagerVarArray;
                if (vmVarArray != null)
                {
                    variableManagerIsSupported = vmVarArray.VariableIsSupported(variableInfo);
                }
            }

            return baseIsSupported && variableInfoIsSupported && variableManagerIsSupported;
        }

        /// <summary>
        /// A null or empty collection is passed to the base check as it is; otherwise the base
        /// checks the result of ExtractVariableInfos(true, true).
        /// </summary>
        public override bool VariablesAreSupported(IVaVariableInfos variables)
        {
            if ((variables == null) || (variables.Count == 0) || (!variables.ToEnumerable().Any()))
            {
                return base.VariablesAreSupported(variables);
            }

            return base.VariablesAreSupported(variables.ExtractVariableInfos(true, true));
        }

        /// <summary>
        /// Wraps the single automation object in a new variable-info collection and connects it as
        /// an additional write to the manager, cast with as to VariableManagerVarArray. Nothing is
        /// connected if the collection cannot be created.
        /// </summary>
        void IAutomationAdditionalWriteVariableSupport.ConnectAdditionalWriteVariable(object @var, AdditionalWriteConnections additionalWriteConnections)
        {
            var variables = (IVaVariableInfos)this.VarAccessManager.CreateInstance(typeof(IVaVariableInfos).GUID);
            if (variables == null)
            {
                return;
            }

            variables.Add(this.VarAccessManager.GetVariableInfo(@var));

            this.ConnectAdditionalWriteVariables(variables, additionalWriteConnections.VariableManager as VariableManagerVarArray);
        }

        /// <summary>
        /// Returns a write accessor for the variable resolved from the automation object.
        /// </summary>
        IVaVariableAccessor IAutomationAdditionalWriteVariableSupport.GetVariableAccessor(object variable)
        {
            return this.VarAccessManager.GetVariableAccessor(this.GetVariableInfoForAutomationObject(variable), VaVariableAccessType.WriteValue);
        }

        /// <summary>
        /// Throws ArgumentException for the same four variable kinds that
        /// VariableInfoIsSupportedForConversion rejects, before CheckVariableForAutomation runs.
        /// SetName is bracketed when the manager was already connected, and SetNames when a
        /// variable info was resolved. Both can be raised, and both ends are sent in the finally
        /// block even if connecting throws.
        /// </summary>
        void IAutomationMainVariableSupport.ConnectMainVariable(object @var, VariableManagerBase varManager)
        {
            var variableInfo = this.GetVariableInfoForAutomationObject(@var);

            if (variableInfo != null)
            {
                if (variableInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcBus
                    || variableInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcArrayOfStructure
                    || variableInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcStructureArray
                    || variableInfo.VariableCharacteristics == VaVariableCharacteristicsConstants.vcStructureElement)
                {
                    throw new ArgumentException("Row does not support this kind of variable.");
                }
            }

            this.CheckVariableForAutomation(@var, varManager);

            bool wasConnected = varManager.IsConnected;
            bool wasChanged = variableInfo != null;
      
            if (wasConnected)
            {
                this.OnStartConnectionModification(ConnectionModificationType.SetName);
            }

            if (wasChanged)
            {
                this.OnStartConnectionModification(ConnectionModificationType.SetNames);
            }

            try
            {
                using (new UpdateLock(this.Instrument.VariableRowArray))
                {
                    this.ConnectAsMainVariable(variableInfo, varManager);
                }
            }
            finally
            {
                if (wasConnected)
                {
                    this.OnEndConnectionModification(ConnectionModificationType.SetName);
                }

                if (wasChanged)
                {
                    this.OnEndConnectionModification(ConnectionModificationType.SetNames);
                }
            }

            this.Owner.Invalidate();
        }

        /// <summary>
        /// Handles a drop onto one row and is ignored while the owner is inactive. A left-button
        /// drop of exactly one variable replaces the row's main variable. A right-button drop opens
        /// the drop context menu at the cursor. When the property grid supports change
        /// notifications, the change is wrapped in PropertyChangeStart and PropertyChangeStop.
        /// Sensitive regions are removed whether or not the drop was valid.
        /// </summary>
        internal void OnRowDragDrop(DragEventArgs e, VariableRow row)
        {
            if (!this.Owner.IsActive)
            {
                return;
            }

            IXGridPropertyNotifyChanged xGridPropertyNotifyChanged = this.Instrument.GetClientComponent<PropertyGrid.IXGrid>() as IXGridPropertyNotifyChanged;
            xGridPropertyNotifyChanged?.PropertyChangeStart();

            if (this.IsDragOperationValid(e))
            {
                if ((this.dragVariables != null) && (this.dragVariables.Count == 1) && (this.dragMouseButtonState == MouseButtons.Left))
                {
                    IVaVariableInfo variable = this.dragVariables.Item(0);
                    if (variable != null)
                    {
                        this.ConnectAsMainVariable(variable, row.VariableManager);
                    }

                    e.Effect = DragDropEffects.Move;
                }
                else if ((this.dragVariables != null) && (this.dragVariables.Count >= 1) && (this.dragMouseButtonState == MouseButtons.Right))
                {
                    // The row's bounds are relative to the row array, so the array's origin is
                    // added to place the point in the array's parent coordinates.
                    int localX = this.Instrument.VariableRowArray.Bounds.X + row.Bounds.X;
                    int localY = this.Instrument.VariableRowArray.Bounds.Y + row.Bounds.Y;
                    Point point = new Point(localX, localY);
                    var contextMenu = this.Instrument.GetContextMenuDragDrop(point, e);
                    contextMenu.Show(Cursor.Position);
                }
            }

            this.RemoveSensitiveRegions();

            if (xGridPropertyNotifyChanged != null)
            {
                xGridPropertyNotifyChanged.PropertyChangeStop();
            }
        }

        /// <summary>
        /// Records the mouse button and the dragged variables when the drag enters a row;
        /// OnRowDragOver and OnRowDragDrop use these later.
        /// </summary>
        internal void OnRowDragEnter(DragEventArgs e, VariableRow row)
        {
            this.dragMouseButtonState = Control.MouseButtons;
            this.dragVariables = this.GetVariablesFromDropObject(e.Data);
            this.dragVariables = this.ExtractVariablesFromArrayType(this.dragVariables);
            e.Effect = this.IsDragOperationValid(e) ? DragDropEffects.Move : DragDropEffects.None;
        }

        internal void OnRowDragLeave(EventArgs e, VariableRow row)
        {
            this.dragVariables = null;
            this.RemoveSensitiveRegions();
        }

        /// <summary>
        /// For a valid drag over a visible row, highlights that row's full rectangle. Its width is
        /// the horizontal scroll value plus the array width, minus the horizontal scroll bar's
        /// height when the vertical bar is visible. Example: array Left 0 and Top 20, row Top 40,
        /// no horizontal scroll, width 300, vertical bar visible, bar height 17 gives (0, 60, 283,
        /// row height - 1) before the scroll offset is removed. An invalid drag shows the None
        /// effect.
        /// </summary>
        internal void OnRowDragOver(DragEventArgs e, VariableRow row)
        {
            if (this.IsDragOperationValid(e))
            {
                e.Effect = DragDropEffects.Move;

                // When the owner is hidden, the Move effect is still set but no highlight is
                // drawn.
                if (!this.Owner.Visible)
                {
                    return;
                }

                this.Instrument.VariableRowArray.GetIndicesOfFirstAndLastVisibleRow(out int firstVisibleRowIndex, out int lastVisibleRowIndex);
                int rowIndex = row.RowCollection.IndexOf(row);

                if (rowIndex >= firstVisibleRowIndex && rowIndex <= lastVisibleRowIndex)
                {
                    int horizValue = this.Instrument.VariableRowArray.HorizontalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Value : 0;
                    Rectangle roi = new Rectangle(this.Instrument.VariableRowArray.Left, row.Top + this.Instrument.VariableRowArray.Top, horizValue + this.Instrument.VariableRowArray.Width - (this.Instrument.VariableRowArray.VerticalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Height : 0), row.Height - 1);
                    this.Instrument.VariableRowArray.RemoveScrollOffset(ref roi);
                    Region region = new Region(roi);
                    this.Instrument.SensitiveRegion.Region = region;
                    this.Instrument.SensitiveRegion.Enabled = true;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Performs a drop at a point. Over a row that is not under the title bar, supported
        /// variables become new connected rows inserted before or after the hit row, as recorded by
        /// doInsertBefore, and each is added to the selection. Otherwise the variables are appended
        /// at the end. Exceptions during insertion are swallowed, and the end notification is still
        /// sent. draggedRows is reset and Move is returned in every case.
        /// </summary>
        protected override DragDropEffects ConnectWithVariables(int keyState, int x, int y, IVaVariableInfos variables)
        {
            variables = this.ExtractVariablesFromArrayType(variables);
            this.hitRow = this.GetHitRow(new Point(x, y));
            bool isBorderHit = this.Instrument.InstrumentBorder.QueryHitPointEx(new Point(x, y)) == InstrRegionType.Titlebar;

            // deselect all rows to ensure that the operation will have no impact on them
            this.Instrument.Rows.DeselectAllRows();

            // check if the point is within the instrument area
            if (this.Instrument.ClientPosition.Contains(x, y))
            {
                if (this.hitRow != null && !isBorderHit)
                {
                    try
                    {
                        // Repeats the expansion already done at the top of the method and, as
                        // the append does, keeps only the supported variables.
                        variables = this.ExtractVariablesFromArrayType(variables);
                        variables = variables.ToEnumerable().ExtractVariableInfos(true, true).Where(this.VariableIsSupported).ToVariableInfos();
                        this.OnStartConnectionModification(ConnectionModificationType.SetNames);
                        using (new UpdateLock(this.Instrument.VariableRowArray))
                        {
                            if ((variables != null) && (variables.Count > 0))
                            {
                                for (int i = 0; i < variables.Count; i++)
                                {
                                    var row = (VariableRow)this.Instrument.Rows.CreateRow();
                                    this.ConnectAsMainVariable(variables.Item(i), row.VariableManager);
                                    // Inserting before pushes the hit row down one place, so the
                                    // new row sits at hitRow.Index - 1, and later rows go between
                                    // it and the hit row. With the hit row at 5, A lands at 5 and
                                    // B at 6, and the hit row ends at 7.
                                    if (this.doInsertBefore)
                                    {
                                        this.Instrument.VariableRowArray.Rows.Insert(this.hitRow.Index, row);
                                        this.Instrument.VariableRowArray.Rows[this.hitRow.Index - 1].SelectMulti();
                                    }
                                    else
                                    {
                                        // Inserting after moves hitRow onto the new row, so the
                                        // next insert follows it. With the hit row at 5, A lands
                                        // at 6 and B at 7.
                                        this.Instrument.VariableRowArray.Rows.InsertAfter(this.hitRow.Index, row);
                                        this.Instrument.VariableRowArray.Rows[this.hitRow.Index + 1].SelectMulti();
                                        this.hitRow = (VariableRow)this.Instrument.VariableRowArray.Rows[this.hitRow.Index + 1];
                                    }
                                }
                            }

                            // Blank rows are added until the inserted count reaches the number of
                            // dragged rows; 3 dragged rows and 1 variable add 2 blank rows.
                            if (this.draggedRows != null && this.draggedRows.Count > 0)
                            {
                                for (int i = 0; i < this.draggedRows.Count - variables.Count; i++)
                                {
                                    var row = this.Instrument.Rows.CreateRow();
                                    if (this.doInsertBefore)
                                    {
                                        this.Instrument.VariableRowArray.Rows.Insert(this.hitRow.Index, row);
                                        this.Instrument.VariableRowArray.Rows[this.hitRow.Index - 1].SelectMulti();
                                    }
                                    else
                                    {
                                        this.Instrument.VariableRowArray.Rows.InsertAfter(this.hitRow.Index, row);
                                        this.Instrument.VariableRowArray.Rows[this.hitRow.Index + 1].SelectMulti();
                                        this.hitRow = (VariableRow)this.Instrument.VariableRowArray.Rows[this.hitRow.Index + 1];
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.OnEndConnectionModification(ConnectionModificationType.SetNames);
                    }
                }
                else
                {
                    // While a row drag with a hit row is in progress, nothing is appended here;
                    // the flag is cleared afterwards either way.
                    if (!this.isDraggingRow || this.hitRow == null)
                    {
                        this.ConnectWithVariables(variables);
                    }

                    this.isDraggingRow = false;
                }
            }

            // A drop outside the client area, such as on the border, appends the variables at the
            // end.
            if (!this.Instrument.ClientPosition.Contains(x, y))
            {
                this.ConnectWithVariables(variables);
            }

            this.draggedRows = null;
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Adds one "connect additional write variable" item and does nothing when the drag carries
        /// no data. The item is enabled only over a row whose manager can take all variables as
        /// additional writes, with a non-empty list and an active instrument. Its tag carries the
        /// manager and the variables to ContextMenuAdditionalWrite_Click.
        /// </summary>
        protected override void FillContextMenu(ref ContextMenuStrip toFill, Point point, DragEventArgs e)
        {
            if (e.Data == null)
            {
                return;
            }

            IVaVariableInfos varInfos = this.VarAccessManager.GetVariableDataObject(e.Data).VariableInfos;
            ToolStripMenuItem item = new ToolStripMenuItem 
            {
                Text = Resources.INSTRUMENTFUNDAMENTALS_CONTEXTMENU_CONNECTADDITIONALWRITEVARIABLE
            };

            var row = this.GetHitRow(point, null);
            if (row != null && this.AdditionalWriteConnectionsArePossible(varInfos, row.VariableManager))
            {
                if (varInfos.Count > 0)
                {
                    item.Click += this.ContextMenuAdditionalWrite_Click;
                    item.Tag = new KeyValuePair<VariableManagerVarArray, IVaVariableInfos>(row.VariableManager, varInfos);
                    item.Enabled = this.Instrument.IsActive;
                }
                else
                {
                    item.Enabled = false;
                }
            }
            else
            {
                item.Enabled = false;
            }

            toFill.Items.Add(item);
        }

        /// <summary>
        /// Collects the managers of all rows in row order; a row of another type makes the cast
        /// throw.
        /// </summary>
        protected override VariableManagerCollection GetAllVariableManagers()
        {
            VariableManagerCollection managers = new VariableManagerCollection();

            foreach (var row in this.Instrument.VariableRowArray.Rows)
            {
                managers.Add(((VariableRow)row).VariableManager);
            }

            return managers;
        }

        /// <summary>
        /// Like GetAllVariableManagers, but only rows whose IsSelected is true are included.
        /// </summary>
        protected override VariableManagerCollection GetSelectedVariableManagers()
        {
            VariableManagerCollection managers = new VariableManagerCollection();

            foreach (var row in this.Instrument.VariableRowArray.Rows)
            {
                if (row.IsSelected)
                {
                    managers.Add(((VariableRow)row).VariableManager);
                }
            }

            return managers;
        }

        /// <summary>
        /// Computes the region highlighted during a drag and records doInsertBefore. Bit 1 of
        /// keyState is the left mouse button and bit 2 the right button, as in Windows drag key
        /// states. Inside an auto-scroll area the highlight is switched off and the method returns.
        /// The region finally set can be null when none of the cases applies.
        /// </summary>
        protected override void HighlightSensitiveRegions(int keyState, int x, int y, IVaVariableInfos variables)
        {
            variables = this.ExtractVariablesFromArrayType(variables);
            Region region = null;

            VariableRow hitRow = this.GetHitRow(new Point(x, y));
            bool isBorderHit = this.Instrument.InstrumentBorder.QueryHitPointEx(new Point(x, y)) == InstrRegionType.Titlebar;

            int localPosY = y - this.Instrument.ClientPosition.Y;
            int scrollDistance = 0;
            if (this.Instrument.AutoScrollEnabled && this.Instrument.GetAutoScrollValue(localPosY, ref scrollDistance) != VariableArrayInstrument.ScrollArea.None)
            {
                this.Instrument.SensitiveRegion.Enabled = false;
                return;
            }

            // Over the title bar the whole client area is highlighted, and a later row rectangle
            // is unioned into it.
            if (isBorderHit)
            {
                region = new Region(this.Instrument.ClientPosition);
            }

            // With the left button over a row, a bar 5 pixels high replaces the row rectangle,
            // drawn on the row's top edge or bottom edge depending on which half holds y. Example:
            // Y 100, height 19, midpoint 109.5. At y 105 the bar starts at 96.5 and the drop
            // inserts before; at y 112 it starts at 116.5 and the drop inserts after.
            if ((hitRow != null) && ((keyState & 1) != 0))
            {
                RectangleF roi = new RectangleF(this.Instrument.VariableRowArray.Left, hitRow.Top + this.Instrument.VariableRowArray.Top, this.Instrument.VariableRowArray.Width, hitRow.Height - 1);
                this.Instrument.VariableRowArray.RemoveScrollOffset(ref roi);

                if (region == null)
                {
                    if (y <= roi.Y + roi.Height / 2)
                    {
                        roi.Y -= 3.5f;
                        roi.Height = 5;
                        roi.Width = this.Instrument.Bounds.Width + this.Instrument.VariableRowArray.HorizontalScrollValue;
                        this.doInsertBefore = true;
                    }
                    else if (y >= roi.Y + roi.Height / 2)
                    {
                        roi.Y += roi.Height - 2.5f;
                        roi.Height = 5;
                        roi.Width = this.Instrument.Bounds.Width + this.Instrument.VariableRowArray.HorizontalScrollValue;
                        this.doInsertBefore = false;
                    }

                    region = new Region(roi);
                }
                else
                {
                    region.Union(roi);
                }
            }

            // With the right button, a row under the pointer replaces any earlier region with its
            // full rectangle; doInsertBefore is not changed.
            if ((variables != null) && ((keyState & 2) != 0))
            {
                hitRow = this.GetHitRow(new Point(x, y));
                if (hitRow != null)
                {
                    int horizValue = this.Instrument.VariableRowArray.HorizontalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Value : 0;
                    Rectangle roi = new Rectangle(this.Instrument.VariableRowArray.Left, hitRow.Top + this.Instrument.VariableRowArray.Top, horizValue + this.Instrument.VariableRowArray.Width - (this.Instrument.VariableRowArray.VerticalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Height : 0), hitRow.Height - 1);
                    this.Instrument.VariableRowArray.RemoveScrollOffset(ref roi);
                    region = new Region(roi);
                }
            }

            // With no region yet and the point 2 pixels to the right inside the client area, an
            // insertion bar is drawn over a hit row, using the same halves rule as above;
            // otherwise the whole client area is highlighted.
            if (this.Instrument.ClientPosition.Contains(x + 2, y) && region == null)
            {
                if (hitRow != null)
                {
                    int horizValue = this.Instrument.VariableRowArray.HorizontalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Value : 0;
                    RectangleF roi = new RectangleF(this.Instrument.VariableRowArray.Left, hitRow.Top + this.Instrument.VariableRowArray.Top, horizValue + this.Instrument.VariableRowArray.Width - (this.Instrument.VariableRowArray.VerticalScrollBar.Visible ? this.Instrument.VariableRowArray.HorizontalScrollBar.Height : 0), hitRow.Height - 1);
                    this.Instrument.VariableRowArray.RemoveScrollOffset(ref roi);
                    if (y <= roi.Y + roi.Height / 2)
                    {
                        roi.Y -= 3.5f;
                        roi.Height = 5;
                        roi.Width = this.Instrument.Bounds.Width + this.Instrument.VariableRowArray.HorizontalScrollValue;
                        region = new Region(roi);
                        this.doInsertBefore = true;
                    }
                    else if (y >= roi.Y + roi.Height / 2)
                    {
                        roi.Y += roi.Height - 2.5f;
                        roi.Height = 5;
                        roi.Width = this.Instrument.Bounds.Width + this.Instrument.VariableRowArray.HorizontalScrollValue;
                        region = new Region(roi);
                        this.doInsertBefore = false;
                    }
                }
                else
                {
                    region = new Region(this.Instrument.ClientPosition);
                }
            }
            else if (!this.Instrument.ClientPosition.Contains(x, y))
            {
                region = new Region(this.Instrument.ClientPosition);
            }

            this.Instrument.SensitiveRegion.Region = region;
            this.Instrument.SensitiveRegion.Enabled = true;
        }

        /// <summary>
        /// After the base removal, repaints the row array and its scroll bars so that highlights
        /// drawn over them disappear. Nothing is repainted when the instrument or its row array is
        /// null.
        /// </summary>
        protected override void RemoveSensitiveRegions()
        {
            base.RemoveSensitiveRegions();

            if (this.Instrument?.VariableRowArray == null)
            {
                return;
            }

            this.Instrument.VariableRowArray.Invalidate();
            this.Instrument.VariableRowArray.VerticalScrollBar?.Invalidate();
            this.Instrument.VariableRowArray.HorizontalScrollBar?.Invalidate();
        }

        protected override void ShowToggleBits()
        {
            this.Instrument?.VariableRowArray?.ToggleBits();
        }

        protected override bool SupportsAdditionalWriteConnections()
        {
            return true;
        }

        /// <summary>
        /// Returns false inside an auto-scroll area unless a row drag has set dragVariables. Inside
        /// the client area, or outside the owner's position, the variables are checked, and a point
        /// over a row is accepted even when they fail the check. A point inside the owner but
        /// outside the client area, such as on its border, yields false.
        /// </summary>
        protected override bool VariablesAreSupported(int keyState, int x, int y, IVaVariableInfos variables)
        {
            bool result = false;
            int localPosY = y - this.Instrument.ClientPosition.Y;
            int scrollDistance = 0;

            if ((this.dragVariables == null) && this.Instrument.AutoScrollEnabled && this.Instrument.GetAutoScrollValue(localPosY, ref scrollDistance) != VariableArrayInstrument.ScrollArea.None)
            {
                return result;
            }

            if (this.Instrument.ClientPosition.Contains(x, y) || !this.Owner.Position.Contains(x, y))
            {
                result = this.VariablesAreSupported(variables);
                if (!result)
                {
                    if (this.GetHitRow(new Point(x, y)) != null)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scans forward from the row's position and returns the first VariableRow whose manager
        /// exists and is not connected. Returns null when the row is null or no such row follows.
        /// </summary>
        private static VariableRow FindNextUnconnectedRow(Row row)
        {
            VariableRow result = null;
            if (row != null)
            {
                for (int i = row.RowCollection.IndexOf(row) + 1; i < row.RowCollection.Count; i++)
                {
                    if (row.RowCollection[i] is VariableRow rowVar)
                    {
                        if (rowVar.VariableManager != null && !rowVar.VariableManager.IsConnected)
                        {
                            result = rowVar;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts any non-empty list of rows in the row format with the Move effect; all other
        /// data is left to the base check.
        /// </summary>
        public override bool IsClipboardSupported(IDataObject data, DragDropEffects allowedEffect, ref DragDropEffects effect)
        {
            List<Row> draggedRows = data.GetData(DragDropManager.VariableRowFormat) as List<Row>;
            if ((draggedRows?.Any()).GetValueOrDefault())
            {
                effect = DragDropEffects.Move;
                return true;
            }

            return base.IsClipboardSupported(data, allowedEffect, ref effect);
        }

        /// <summary>
        /// True only when the variables pass the support check and none of them is read-only or the
        /// same variable as the manager's main variable. With an empty collection the support check
        /// alone decides.
        /// </summary>
        private bool AdditionalWriteConnectionsArePossible(IVaVariableInfos variables, VariableManagerBase variableManager)
        {
            bool result = false;

            if (this.VariablesAreSupported(variables))
            {
                result = true;
                foreach (IVaVariableInfo info in variables)
                {
                    if (variableManager.IsSameVariable(info) || info.Readonly)
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// After the support check, builds one write accessor per variable and adds them to the
        /// manager's additional write connections as a single batch. Nothing is added when the
        /// check fails or the collection is null.
        /// </summary>
        private void ConnectAdditionalWriteVariables(IVaVariableInfos variables, VariableManagerAdditionalWrite variableManager)
        {
            variables = this.ExtractVariablesFromArrayType(variables);
            if ((variables == null) || !this.AdditionalWriteConnectionsArePossible(variables, variableManager))
            {
                return;
            }

            List<IVaVariableAccessor> accessors = new List<IVaVariableAccessor>();
            foreach (IVaVariableInfo info in variables)
            {
                IVaVariableAccessor varAccessor = this.VarAccessManager.GetVariableAccessor(info, VaVariableAccessType.WriteValue);
                accessors.Add(varAccessor);
            }

            variableManager.AdditionalWriteConnections.Add(accessors);
        }

        private void ContextMenuAdditionalWrite_Click(object sender, EventArgs e)
        {
            if ((sender as ToolStripMenuItem)?.Tag is KeyValuePair<VariableManagerVarArray, IVaVariableInfos> taggedData)
            {
                this.ConnectAdditionalWriteVariables(taggedData.Value, taggedData.Key);
            }
        }

        private IVaVariableInfos ExtractVariablesFromArrayType(IVaVariableInfos variables)
        {
            return variables.ExtractVariableInfos(true, true);
        }
        
        /// <summary>
        /// Returns the VariableRow whose vertical span contains point.Y, or null over the column
        /// header, over the title bar, or below the searched rows; X is not tested. Row edges are
        /// shifted by the array's Top and vertical scroll value, and the top is clamped to the
        /// header bottom. Example: row Top 40, Bottom 59, array Top 20, scroll 30 gives 30 to 49,
        /// clamped to 35 to 49 when the header ends at 35; y 48 hits and y 49 does not.
        /// </summary>
        private VariableRow GetHitRow(Point point, Row draggedRow = null)
        {
            VariableRow hitRow = null;

            MultiVarArray varRowArray = this.Instrument.VariableRowArray;
            if (draggedRow == null)
            {
                draggedRow = this.Instrument.Rows.CreateRow();
            }

            if (varRowArray.Header.ColumnHeader.Bounds.Contains(point) || this.Instrument.InstrumentBorder.QueryHitPointEx(point) == InstrRegionType.Titlebar)
            {
                return null;
            }

            varRowArray.GetIndicesOfFirstAndLastVisibleRow(out int i, out int lastRow);

            if (this.dragVariables != null)
            {
                lastRow = this.Instrument.Rows.Count - 1;
            }

            for (; i <= lastRow && hitRow == null && hitRow != draggedRow; i++)
            {
                var row = (VariableRow)varRowArray.Rows[i];
                var top = row.Top + varRowArray.Top - varRowArray.VerticalScrollValue;
                var bottom = row.Bottom + varRowArray.Top - varRowArray.VerticalScrollValue;

                if (varRowArray.Header.ColumnHeader.Bottom > top)
                {
                    top = varRowArray.Header.ColumnHeader.Bottom;
                }

                if (point.Y >= top && point.Y < bottom)
                {
                    hitRow = row;
                }
            }

            return hitRow;
        }

        /// <summary>
        /// Starting at the row under the point, which must be unconnected, collects one row per
        /// variable: the hit row, then each next unconnected row below it. If too few are found, an
        /// empty list is returned. Example: 3 variables, row 2 unconnected, row 3 connected, row 4
        /// unconnected, nothing after, yields an empty list.
        /// </summary>
        private List<VariableRow> GetUnconnectedRows(int x, int y, IVaVariableInfos variables)
        {
            List<VariableRow> rows = new List<VariableRow>();

            // if the point is in the instrument...
            VariableRow startRow = this.GetHitRow(new Point(x, y));
            if (startRow != null && !startRow.VariableManager.IsConnected)
            {
                VariableRow row = startRow;
                bool foundAll = true;

                for (int count = 0; count < variables.Count; count++)
                {
                    if (row != null)
                    {
                        rows.Add(row);
                    }
                    else
                    {
                        foundAll = false;
                        break;
                    }

                    row = FindNextUnconnectedRow(row);
                }

                if (!foundAll)
                {
                    rows = new List<VariableRow>();
                }
            }

            return rows;
        }

        /// <summary>
        /// Imports by order: connection info i goes to the i-th usable row, and rows are appended
        /// when too few exist. A null list does nothing. When invalid connections are kept, rows
        /// with invalid connections, and rows whose additional writes have mapping problems,
        /// survive the clean-up and are skipped when assigning. Otherwise every row is disconnected
        /// and the rows are trimmed to the number of infos first.
        /// </summary>
        private void ImportConnectionsDynamic(IEnumerable<ConnectionInfo> connectionInfos, bool keepInvalidConnections)
        {
            if (connectionInfos == null)
            {
                return;
            }

            if (keepInvalidConnections)
            {
                // Iterates from the last row down, so deleting a row does not shift the indices
                // still to be visited.
                for (int i = this.Instrument.VariableRowArray.Rows.Count - 1; i >= 0; i--)
                {
                    if (this.Instrument.Rows[i] is VariableRow row && !row.IsConnectionInvalid)
                    {
                        if (row.VariableManager.AdditionalWriteConnections.Count == 0)
                        {
                            row.Delete();
                        }
                        else
                        {
                            // A row with additional writes is deleted only if none of its adapters
                            // has an invalid mapping or a connected Col-typed value; otherwise it
                            // is kept.
                            bool mappingHasIssues = false;
                            foreach (VariableAdapter acc in row.VariableManager.AdditionalWriteConnections)
                            {
                                // col format info not useful here
                                if (acc != null && (acc.IsMappingVariableInfo ? !acc.IsMappingValid : (acc.IsConnected && acc.DataType == torneTec.Common.DataTypes.BaseType.Col)))
                                {
                                    mappingHasIssues = true;
                                    break;
                                }
                            }

                            if (!mappingHasIssues)
                            {
                                row.Delete();
                            }
                        }
                    }
                }

                ConnectionInfo[] cis = connectionInfos.ToArray();
                int rowNr = 0;
                foreach (ConnectionInfo ci in cis)
                {
                    if (ci != null)
                    {
                        VariableRow row = null;
                        
                        if (ci.MainVariable != null && this.VariableIsSupported(ci.MainVariable))
                        {
                            // ... is variable row available?
                            if (this.Instrument.Rows.Count > rowNr)
                            {
                                row = this.Instrument.Rows[rowNr] as VariableRow;
                            }
                            else
                            {
                                row = this.Instrument.VariableRowArray.Rows.Add() as VariableRow;
                            }

                            // Rows with invalid connections are stepped over, appending new rows
                            // as needed, so kept invalid rows are not overwritten.
                            while (row != null && row.IsConnectionInvalid)
                            {
                                // ... if the row is invalid, it should not be taken!
                                rowNr++;
                                if (this.Instrument.Rows.Count > rowNr)
                                {
                                    row = this.Instrument.Rows[rowNr] as VariableRow;
                                }
                                else
                                {
                                    row = this.Instrument.VariableRowArray.Rows.Add() as VariableRow;
                                }
                            }
                        }
                        else
                        {
                            if (ci.AdditionalWriteVariables != null && ci.AdditionalWriteVariables.Count > 0)
                            {
                                if (this.Instrument.Rows.Count > rowNr)
                                {
                                    row = this.Instrument.Rows[rowNr] as VariableRow;
                                }
                                else
                                {
                                    row = this.Instrument.VariableRowArray.Rows.Add() as VariableRow;
                                }
                            }

                            rowNr += 1;
                        }

                        if (row != null)
                        {
                            this.ConnectAsMainVariable(ci.MainVariable, row.VariableManager);
                            if (ci.AdditionalWriteVariables != null && ci.AdditionalWriteVariables.Count > 0)
                            {
                                var values = (IVaVariableInfos)this.VarAccessManager.CreateInstance(typeof(IVaVariableInfos).GUID);
                                foreach (IVaVariableInfo info in ci.AdditionalWriteVariables)
                                {
                                    values.Add(info);
                                }

                                this.ConnectAsAdditionalWriteVariables(values, row.VariableManager);
                            }
                        }

                        rowNr += 1;
                    }
                }

                // remove all remaining old rows
                if (this.Instrument.VariableRowArray.Rows.Count > cis.Length)
                {
                    for (int i = this.Instrument.VariableRowArray.Rows.Count - 1; i >= rowNr; i--)
                    {
                        if (this.Instrument.Rows[i] is VariableRow row && !row.IsConnectionInvalid)
                        {
                            if (row.VariableManager.AdditionalWriteConnections.Count == 0)
                            {
                                row.Delete();
                            }
                            else
                            {
                                bool mappingHasIssues = false;
                                foreach (VariableAdapter acc in row.VariableManager.AdditionalWriteConnections)
                                {
                                    // col format info not useful here
                                    if (acc != null && (acc.IsMappingVariableInfo ? !acc.IsMappingValid : (acc.IsConnected && acc.DataType == torneTec.Common.DataTypes.BaseType.Col)))
                                    {
                                        mappingHasIssues = true;
                                        break;
                                    }
                                }

                                if (!mappingHasIssues)
                                {
                                    row.Delete();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                this.DisconnectVariables();

                ConnectionInfo[] cis = connectionInfos.ToArray();

                int connInfosCount = cis.Length;

                // Deletes from the end until the row count equals the number of infos: 5 rows and
                // 3 infos delete rows 4 and 3.
                while (this.Instrument.Rows.Count > connInfosCount)
                {
                    this.Instrument.Rows[this.Instrument.Rows.Count - 1].Delete();
                }

                int rowNr = 0;
                foreach (ConnectionInfo ci in cis)
                {
                    // A null info leaves its row disconnected but still advances rowNr, so infos
                    // a, null, b connect rows 0 and 2.
                    if (ci != null)
                    {
                        VariableRow row;
                        if (this.Instrument.Rows.Count > rowNr)
                        {
                            row = this.Instrument.Rows[rowNr] as VariableRow;
                        }
                        else
                        {
                            row = this.Instrument.VariableRowArray.Rows.Add() as VariableRow;
                        }

                        if (row != null)
                        {
                            this.ConnectAsMainVariable(ci.MainVariable, row.VariableManager);
                            if (ci.AdditionalWriteVariables != null && ci.AdditionalWriteVariables.Count > 0)
                            {
                                var values = (IVaVariableInfos)this.VarAccessManager.CreateInstance(typeof(IVaVariableInfos).GUID);
                                foreach (IVaVariableInfo info in ci.AdditionalWriteVariables)
                                {
                                    values.Add(info);
                                }

                                this.ConnectAsAdditionalWriteVariables(values, row.VariableManager);
                            }
                        }
                    }

                    rowNr++;
                }
            }
        }

        /// <summary>
        /// Imports by key. Each key must be "Row" followed by a non-negative index of an existing
        /// VariableRow; otherwise a wrong-parameters warning is sent for that info. Splitting on
        /// "Row" with empty entries removed turns "Row12" into the single piece "12", giving index
        /// 12. "Row1Row2" yields two pieces and "Row" alone yields none; both report the key as not
        /// found. "Rowx" fails to parse.
        /// </summary>
        private void ImportConnectionsKeyBased(IEnumerable<ConnectionInfo> connectionInfos, bool keepInvalidConnections)
        {
            if (connectionInfos != null)
            {
                foreach (ConnectionInfo ci in connectionInfos)
                {
                    List<string> key = ci?.Key;
                    if (key != null && key.Count > 0)
                    {
                        // check if the key is "keyname"+number
                        string keyName = ci.Key[0];
                        if (!string.IsNullOrEmpty(keyName))
                        {
                            string[] splitted = keyName.Split(new string[] { "Row" }, StringSplitOptions.RemoveEmptyEntries);
                            if (splitted.Length == 1)
                            {
                                // ... does number exist?
                                if (int.TryParse(splitted[0], out int index))
                                {
                                    // ... does variable row exist?
                                    if (this.Instrument.Rows.Count > index && index >= 0)
                                    {
                                        var row = this.Instrument.Rows[index] as VariableRow;
                                        if (row != null)
                                        {
                                            if (row.VariableManager != null)
                                            {
                                                // When invalid connections are kept, a row with an
                                                // invalid connection is not changed. When they are
                                                // not kept, all of the row's variables are
                                                // disconnected before connecting, so old additional
                                                // writes do not remain.
                                                bool clearThisRow = !keepInvalidConnections || !row.IsConnectionInvalid;
                                                // ... main variable available?
                                                if (this.VariableIsSupported(ci.MainVariable) && clearThisRow)
                                                {
                                                    if (!keepInvalidConnections)
                                                    {
                                                        this.DisconnectAllVariables(row.VariableManager);
                                                    }

                                                    this.ConnectAsMainVariable(ci.MainVariable, row.VariableManager);
                                                }
                                                else
                                                {
                                                    // This path is also taken for a row with an invalid
                                                    // connection that is being kept, and then a warning
                                                    // is reported for it as well. A row exported
                                                    // unconnected has no main variable (no path).
                                                    var deviceVariable = ci.MainVariable as IVaDeviceVariableInfo;
                                                    MessageHandler.Instance.SubmitMessage(new WarningConnectionImportFailed(this.Owner.Name, deviceVariable?.Path));
                                                }

                                                // Additional writes are processed even when the main
                                                // variable was rejected. Unsupported ones are
                                                // reported one by one and left out, and the
                                                // remaining collection, possibly empty, is
                                                // connected.
                                                if (ci.AdditionalWriteVariables != null && ci.AdditionalWriteVariables.Count > 0)
                                                {
                                                    var values = (IVaVariableInfos)this.VarAccessManager.CreateInstance(typeof(IVaVariableInfos).GUID);
                                                    foreach (IVaVariableInfo info in ci.AdditionalWriteVariables)
                                                    {
                                                        if (this.VariableIsSupported(info))
                                                        {
                                                            values.Add(info);
                                                        }
                                                        else
                                                        {
                                                            var deviceVariable = info as IVaDeviceVariableInfo;
                                                            MessageHandler.Instance.SubmitMessage(new WarningConnectionImportFailed(this.Owner.Name, deviceVariable.Path));
                                                        }
                                                    }

                                                    this.ConnectAsAdditionalWriteVariables(values, row.VariableManager);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            this.SendConnectionImportWrongParametersInfo("Row " + index + " not found.");
                                        }
                                    }
                                    else
                                    {
                                        // ... variable row does not exist!
                                        this.SendConnectionImportWrongParametersInfo("Row " + index + " not found.");
                                    }
                                }
                                else
                                {
                                    // ... no number!
                                    this.SendConnectionImportWrongParametersInfo("Row " + splitted[0] + " not found.");
                                }
                            }
                            else
                            {
                                // .. remaining string is not "keyname"!
                                this.SendConnectionImportWrongParametersInfo("Key " + keyName + " not found.");
                            }
                        }
                        else
                        {
                            // Key does not exist!
                            this.SendConnectionImportWrongParametersInfo("Key not found.");
                        }
                    }
                    else
                    {
                        this.SendConnectionImportWrongParametersInfo(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// True only when variables were captured, the owner is active, Move is allowed and the
        /// variables are supported. In addition, either the left button carries exactly one
        /// variable or the right button carries one or more. A left drag of several variables, or a
        /// drag with any other button, is invalid.
        /// </summary>
        private bool IsDragOperationValid(DragEventArgs e)
        {
            return (this.dragVariables != null 
                && this.Owner.IsActive 
                && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move 
                && this.VariablesAreSupported(this.dragVariables) 
                && ((this.dragMouseButtonState == MouseButtons.Left && this.dragVariables.Count == 1) || (this.dragMouseButtonState == MouseButtons.Right && this.dragVariables.Count >= 1)));
        }

        /// <summary>
        /// Appends the variables stored in the Append item's tag as new rows at the end.
        /// </summary>
        private void OnAppendVariables(object sender, EventArgs e)
        {
            IVaVariableInfos dragVars = (IVaVariableInfos)((ToolStripMenuItem)sender).Tag;
            this.ConnectWithVariables(dragVars);
        }

        /// <summary>
        /// Each new row is inserted before the stored row, so the dropped order is kept: A and B
        /// before T give A, B, T. Every variable in the tag gets a row, connected as its main
        /// variable.
        /// </summary>
        private void OnInsertVariables(object sender, EventArgs e)
        {
            if (sender is ToolStripItem senderItem)
            {
                if (senderItem.Tag is ReplaceVariableDataStore dataStore)
                {
                    this.OnStartConnectionModification(ConnectionModificationType.SetNames);
                    for (int i = 0; i < dataStore.Variables.Count; i++)
                    {
                        var row = (VariableRow)this.Instrument.VariableRowArray.Rows.InsertBefore(dataStore.Row);

                        this.ConnectAsMainVariable(dataStore.Variables.Item(i), row.VariableManager);
                    }
                    this.OnEndConnectionModification(ConnectionModificationType.SetNames);
                }
            }
        }

        /// <summary>
        /// Connects only the first stored variable as the main variable of the stored row,
        /// replacing any existing one.
        /// </summary>
        private void OnReplaceVariable(object sender, EventArgs e)
        {
            if (sender is ToolStripItem senderItem)
            {
                if (senderItem.Tag is ReplaceVariableDataStore dataStore)
                {
                    this.ConnectAsMainVariable(dataStore.Variables.Item(0), dataStore.Row.VariableManager);
                }
            }
        }

        /// <summary>
        /// Turns a null text into an empty string before submitting the warning.
        /// </summary>
        private void SendConnectionImportWrongParametersInfo(string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            MessageHandler.Instance.SubmitMessage(new WarningConnectionImportWrongParameters(text));
        }

        /// <summary>
        /// Read-only pair of the dragged variables and the target row, stored in the Tag of the
        /// Insert and Replace menu items.
        /// </summary>
        internal class ReplaceVariableDataStore
        {
            public ReplaceVariableDataStore(IVaVariableInfos var, VariableRow row)
            {
                this.Variables = var;
                this.Row = row;
            }

            public VariableRow Row { get; }

            public IVaVariableInfos Variables { get; }
        }
    }
}
