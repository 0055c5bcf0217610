/*
 * Represents one variable row in the navigator: icon, label, connection, type and name elements,
 * commands acting on the row's variable, and child nodes for additional write connections when
 * there are any. Selection is forwarded to the row and its instrument, drag events go to the
 * instrument's connection object, and a delete of several rows is bracketed by a static flag and
 * update lock. The search interfaces test the variable name, the text elements and the connection
 * and mapping state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments.MultiVariableArray.Navigator.Elements;
using torneTec.Visualization.Instruments.Navigator;
using torneTec.Visualization.Instruments.Navigator.Commands;
using torneTec.Visualization.Instruments.VarArray.Navigator;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.Searching;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Navigator
{
    public class RowNavigatorInfo : NavigatorInfoBase, INavigatorDeleteSupport, IDragDataProvider, ISearchByVariableName2, ISearchByInvalidConnection, ISearchByUnconnected, ISearchFullText2, ISearchByUnresolvedMapping
    {
        private readonly VariableRow row;

        public RowNavigatorInfo(VariableRow row)
        {
            this.row = row;
            NavigatorItemImageElement iconElement = new(
                Properties.Resources.RowImage,
                Properties.Resources.Row) { EnableAlertOverlay = true };
            ElementsInternal.Add(iconElement);
            ElementsInternal.Add(new NavigatorItemTextElement(Properties.Resources.Row, Properties.Resources.Row));
            ElementsInternal.Add(new RowConnectionElement(row));
            ElementsInternal.Add(new VariableTypeElement(row.VariableManager));
            ElementsInternal.Add(new VariableNameElement(row.VariableManager));

            CommandsInternal.Add(new DeleteCommand(this));
            // The add command is limited to the custom characteristic list below, and connecting
            // several variables at once is allowed only for paste actions.
            CommandsInternal.Add(
                new VariableAddCommand(row.VariableManager)
                {
                    NavigatorInfo = this, 
                    SupportsMultiConnection = SupportsMultiConnection.SupportedForPasteAction, 
                    SupportedVariableCharacteristicsMode = SupportedVariableCharacteristicsMode.CustomVariableCharacteristics,
                    CustomVariableCharacteristics =
                        new List<VaVariableCharacteristicsConstants>
                        {
                            VaVariableCharacteristicsConstants.vcReadable,
                            VaVariableCharacteristicsConstants.vcEnumeration,
                            VaVariableCharacteristicsConstants.vcMeasurable,
                            VaVariableCharacteristicsConstants.vcWriteable
                        }
            });
            CommandsInternal.Add(new VariableCutCommand(row.VariableManager) { NavigatorInfo = this});
            CommandsInternal.Add(new VariableCopyCommand(row.VariableManager) { NavigatorInfo = this});
            CommandsInternal.Add(new VariablePasteCommand(row.VariableManager) {NavigatorInfo = this});
            CommandsInternal.Add(new VariableDeleteCommand(row.VariableManager) {NavigatorInfo = this});
            CommandsInternal.Add(new CopyValueCommand(row.VariableManager));
            CommandsInternal.Add(new SelectInVariableBrowserCommand(row.VariableManager));
            CommandsInternal.Add(new ShowVariableInfoCommand(row.VariableManager));
            // Child nodes are created only when additional write connections exist; a null manager
            // also leaves Children unset.
            if (row.VariableManager?.AdditionalWriteConnections != null)
            {
                Children = new AdditionalWriteConnectionNavigatorInfos(row.VariableManager.AdditionalWriteConnections);
            }
        }

        public override IDragDataProvider DragDataProvider => this;

        public VariableArrayInstrument Instrument => row.VariableArray.Instrument;

        /// <summary>
        /// A row shows an alert if the base reports one or IsAlertInternal has been set from
        /// outside.
        /// </summary>
        public override bool IsAlert => base.IsAlert || IsAlertInternal;
        public bool IsAlertInternal { get; set; }

        public override bool IsSelected
        {
            get
            {
                // True only when the row and its instrument are both selected; the cast requires
                // the row's array to be a VariableRowArray.
                var array = (VariableRowArray)row.VariableArray;
                return row.IsSelected && array.Instrument.IsSelected();
            }
        }

        /// <summary>
        /// Static, so one multi-delete bracket and one update lock span all rows deleted in a
        /// batch.
        /// </summary>
        private static bool deletingInProgress;
        private static UpdateLock updateLock;
        bool INavigatorDeleteSupport.IsDeletingPossible => VisualizationFeatures.Full;

        /// <summary>
        /// The row joins the existing selection and its instrument is selected in multi-selection
        /// mode; if the array is not a VariableRowArray only the row changes.
        /// </summary>
        public override void AddToSelection()
        {
            row.SelectMulti();
            ((row.VariableArray as VariableRowArray)?.Instrument)?.Select(multiSelection: true);
        }

        /// <summary>
        /// Only the variable information format yields a merger, built on the instrument's variable
        /// access manager; any other format returns null.
        /// </summary>
        public IDragDataMerger CreateDragDataMerger(string format)
        {
            IDragDataMerger merger = null;
            if (format == "torneTec Variable Information")
            {
                // merge same variables
                merger = new DragDataMergerVariables(Instrument.GetClientComponent<IVaVariableAccessManager>());
            }
            return merger;
        }

        public override void DeselectInternal()
        {
            row.Deselect();
        }

        public string[] GetSupportedDragFormats() => new[] { "torneTec Variable Information" };

        public void InsertDragData(IDragDataMerger data)
        {
            if (data.Format == "torneTec Variable Information")
            {
                data.Append(row.VariableManager.GetVariableInfo());
            }
        }

        /// <summary>
        /// Each drag handler acts only with the full feature set and forwards to the instrument's
        /// connection object, which must be a VariableArrayConnectionObject, passing this row.
        /// </summary>
        public override void OnDragDrop(DragEventArgs e)
        {
            if (VisualizationFeatures.Full)
            {
                ((VariableArrayConnectionObject)Instrument.ConnectionObject).OnRowDragDrop(e, row);
            }
        }

        public override void OnDragEnter(DragEventArgs e)
        {
            if (VisualizationFeatures.Full)
            {
                ((VariableArrayConnectionObject)Instrument.ConnectionObject).OnRowDragEnter(e, row);
            }
        }

        public override void OnDragLeave(EventArgs e)
        {
            if (VisualizationFeatures.Full)
            {
                ((VariableArrayConnectionObject)Instrument.ConnectionObject).OnRowDragLeave(e, row);
            }
        }

        public override void OnDragOver(DragEventArgs e)
        {
            if (VisualizationFeatures.Full)
            {
                // While connection assignment is enabled, dropping onto a row is refused without
                // asking the connection object.
                if (Instrument.IsConnectionAssignmentEnabled())
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                ((VariableArrayConnectionObject)Instrument.ConnectionObject).OnRowDragOver(e, row);
            }
        }

        public override void OnParentContentChanged()
        {
            base.OnParentContentChanged();
            UpdateContent();
        }

        /// <summary>
        /// Does nothing when the row has no VariableRowArray, no instrument, or an invalid array;
        /// otherwise the row and its instrument are selected singly.
        /// </summary>
        public override void Select()
        {
            var array = row.VariableArray as VariableRowArray;
            if (array?.Instrument == null || !array.IsValid)
            {
                return;
            }

            row.Select();
            array.Instrument.Select(multiSelection: false);
        }

        /// <summary>
        /// The first Delete of a batch raises the multi-delete start and locks updates on the
        /// array, and every call deletes its own row; for three rows the start is raised once.
        /// Deleted closes the batch only once, raising the end event and disposing the lock.
        /// </summary>
        void INavigatorDeleteSupport.Delete()
        {
            if (!deletingInProgress)
            {
                deletingInProgress = true;
                row.VariableArray.FireMultiDeleteStarts();
                updateLock = new UpdateLock(row.VariableArray);
            }
            row.Delete();
        }

        void INavigatorDeleteSupport.Deleted()
        {
            if (deletingInProgress)
            {
                deletingInProgress = false;
                row.VariableArray.FireMultiDeleteEnded();
                if (updateLock != null)
                {
                    updateLock.Dispose();
                    updateLock = null;
                }
            }
        }

        void INavigatorDeleteSupport.Deleting()
        {
        }

        /// <summary>
        /// Matches a disabled manager, or mapping information that is not valid; a missing manager
        /// never matches.
        /// </summary>
        bool ISearchByInvalidConnection.Search()
        {
            if (row?.VariableManager is { } manager)
            {
                return !manager.Enabled || (manager.IsMappingVariableInfo && !manager.IsMappingValid);
            }
            return false;
        }

        bool ISearchByUnconnected.Search()
        {
            return !row.VariableManager.IsConnected;
        }

        bool ISearchByVariableName.Search(string searchPhrase)
        {
            return ((ISearchByVariableName2)this).Search(searchPhrase, false);
        }

        /// <summary>
        /// Matches on the main variable's display name, with removeSignalSource set for
        /// SearchHelper.
        /// </summary>
        bool ISearchByVariableName2.Search(string searchPhrase, bool withRegularExpressions)
        {
            return SearchHelper.Search(row.VariableManager.MainVariable.DisplayName, searchPhrase, withRegularExpressions, removeSignalSource: true);
        }

        bool ISearchFullText.Search(string searchPhrase)
        {
            return ((ISearchFullText2)this).Search(searchPhrase, false);
        }

        [SuppressMessage("Style", "IDE0038:Typprüfung anstelle von \"is\" mit Null-Prüfung verwenden", Justification = "<Ausstehend>")]
        bool ISearchFullText2.Search(string searchPattern, bool withRegularExpressions)
        {
            // Text elements are checked first and the variable display name second; null Elements
            // skips straight to the name.
            if ((Elements != null)
                && Elements.OfType<NavigatorItemTextElement>().Any(element => SearchHelper.Search(element.Text, searchPattern, withRegularExpressions, removeSignalSource: true)))
            {
                return true;
            }

            if (((ISearchByVariableName2)this).Search(searchPattern, withRegularExpressions))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches valid mappings not yet resolved to a variable; invalid ones are matched by the
        /// invalid connection search instead.
        /// </summary>
        bool ISearchByUnresolvedMapping.Search()
        {
            if (row?.VariableManager is { } manager)
            {
                return manager.IsMappingVariableInfo && !manager.IsMappingResolvedToVariable && manager.IsMappingValid;
            }
            return false;
        }
    }
}
