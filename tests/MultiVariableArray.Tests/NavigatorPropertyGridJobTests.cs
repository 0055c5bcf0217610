/*
 * Exercises a variable-array instrument hosted by TestHost through its navigator tree, search
 * criteria, quick-access object, property-grid converter and configuration dialogs. Each test
 * builds its own host from a list of variable paths, which yields one connected row per path, and
 * disposes it through using. Many tests root a NavigatorView at the window's navigator info for
 * the instrument so row changes can be checked against view.Nodes[0] and its child nodes. Shared
 * helpers build that view, reach a row's navigator entry, load a table with broken connections,
 * walk a properties window's grid and drive the Rows editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Instruments.MultiVariableArray.Navigator;
using torneTec.Visualization.Instruments.MultiVariableArray.Navigator.Elements;
using torneTec.Visualization.Instruments.Navigator.Commands;
using torneTec.Visualization.Instruments.VarArray.Navigator;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.PropertyGrid.Dialogs;
using torneTec.Visualization.Searching;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>Navigator and search, quick access, property-grid support.</summary>
    public class NavigatorPropertyGridJobTests
    {
        /// <summary>
        /// Builds a navigator view whose only root is the host instrument's info, so Nodes[0] is
        /// the instrument and Nodes[0].Nodes are its rows in row order. CreateControl is called
        /// before AddRoot so the view already has its window handle when the root is added. The
        /// caller owns the returned view and disposes it.
        /// </summary>
        private static NavigatorView ShowNavigator(TestHost host)
        {
            NavigatorView view = new NavigatorView();
            view.CreateControl();
            view.AddRoot(host.Window.GetNavigatorInfo(host.Instrument));
            return view;
        }

        /// <summary>
        /// Reads a row's navigator entry through INavigatorInfoAccess. The cast throws if the entry
        /// is not a RowNavigatorInfo. Tests call this again after deletes or moves rather than
        /// keeping the result, because row indices shift.
        /// </summary>
        private static RowNavigatorInfo Entry(TestHost host, int row) => (RowNavigatorInfo)((INavigatorInfoAccess)host.Row(row)).NavigatorInfo;

        [Fact]
        public void NavigatorShowsOneEntryPerRowWithIconConnectionAndName()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                // Appends an unconnected third row at index 2, so the instrument entry has three
                // children.
                host.Instrument.Rows.Add();

                INavigatorInfo info = host.Window.GetNavigatorInfo(host.Instrument);

                Assert.IsType<VariableArrayNavigatorInfo>(info);
                Assert.Equal(3, info.Children.Count);
                RowNavigatorInfo first = Assert.IsType<RowNavigatorInfo>(info.Children[0]);
                // The row's image element must allow an alert overlay. This is what lets a lost
                // variable be marked on the entry.
                Assert.True(first.Elements.OfType<NavigatorItemImageElement>().First().EnableAlertOverlay);
                RowConnectionElement connection = first.Elements.OfType<RowConnectionElement>().Single();
                Assert.Equal("Model/Engine/Speed", connection.ToolTipText);
                Assert.Equal("Speed", first.Elements.OfType<VariableNameElement>().Single().Text);
                // Row 2 has no variable. Its connection element must use a different image from a
                // connected row and must show an empty tooltip rather than a path.
                RowConnectionElement emptyConnection = info.Children[2].Elements.OfType<RowConnectionElement>().Single();
                Assert.NotSame(connection.Image, emptyConnection.Image);
                Assert.Equal(string.Empty, emptyConnection.ToolTipText);

                using (NavigatorView view = ShowNavigator(host))
                {
                    // The tree must mirror the navigator info: one child node per row, with the
                    // row's variable name in the node text.
                    Assert.Equal(3, view.Nodes[0].Nodes.Count);
                    Assert.Contains("Torque", view.Nodes[0].Nodes[1].Text);
                }
            }
        }

        [Fact]
        public void NavigatorFollowsRowsAddedAndDeleted()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            using (NavigatorView view = ShowNavigator(host))
            {
                // The view is built before these changes, so it must follow the row collection
                // live rather than only reflect the state when it was built.
                host.Instrument.Rows.Add();
                Assert.Equal(2, view.Nodes[0].Nodes.Count);

                // After deleting row 0, the former row 1 becomes row 0. The single remaining node
                // must be tagged with that row's entry.
                host.Row(0).Delete();
                Assert.Single(view.Nodes[0].Nodes);
                Assert.Same(Entry(host, 0), view.Nodes[0].Nodes[0].Tag);
            }
        }

        [Fact]
        public void NavigatorDeleteCommandNeedsFullFeatures()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                DeleteCommand delete = Entry(host, 0).Commands.OfType<DeleteCommand>().Single();

                // Precondition of the test. With full features off, the delete command reports
                // itself disabled.
                Assert.False(VisualizationFeatures.Full);
                Assert.False(delete.IsEnabled);
                // Executing a disabled command anyway must leave both rows in place.
                delete.Execute();

                Assert.Equal(2, host.Instrument.Rows.Count);
            }
        }

        [Fact]
        public void NavigatorVariableCommandsActOnTheRow()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            using (NavigatorView view = ShowNavigator(host))
            {
                // Adds an empty third row to serve later as the target for the add command.
                host.Instrument.Rows.Add();
                RowNavigatorInfo entry = Entry(host, 0);

                // Disconnecting row 0 must clear the connection tooltip and drop the variable name
                // from the tree node text.
                entry.Commands.OfType<VariableDeleteCommand>().Single().Execute();

                Assert.False(host.Row(0).VariableManager.IsConnected);
                Assert.Equal(string.Empty, entry.Elements.OfType<RowConnectionElement>().Single().ToolTipText);
                Assert.DoesNotContain("Speed", view.Nodes[0].Nodes[0].Text);

                // The add command takes its variable from SelectedVariable, which must be set
                // before Execute. Here it connects the empty row 2 to Speed.
                VariableAddCommand add = Entry(host, 2).Commands.OfType<VariableAddCommand>().Single();
                add.SelectedVariable = host.Platform.GetVariable("Model/Engine/Speed");
                add.Execute();

                Assert.Equal("Model/Engine/Speed", host.Row(2).VariableManager.GetVariableInfo().Path);
                Assert.Contains("Speed", view.Nodes[0].Nodes[2].Text);
            }
        }

        [Fact]
        public void NavigatorEntryOffersTheRowVariableAsDragData()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IDragDataProvider provider = Entry(host, 1).DragDataProvider;
                // The entry is expected to offer exactly one drag format. Single throws if it
                // offers none or several.
                string format = provider.GetSupportedDragFormats().Single();
                DragDataMergerVariables merger = (DragDataMergerVariables)provider.CreateDragDataMerger(format);

                // Filling the merger with the entry's data yields row 1's variable, Torque, as the
                // only variable.
                provider.InsertDragData(merger);

                Assert.Equal("Model/Engine/Torque", merger.Variables.Single().Path);
            }
        }

        [Fact]
        public void NavigatorDropOnRowEntryNeedsFullFeatures()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                host.Platform.AddVariable("Model/Engine/Torque");
                // Builds drop data in the variable-access format naming Torque. Torque is added to
                // the platform first so the path can be resolved.
                DataObject data = new DataObject(VariableAccessManager.VariableFormat, new[] { "Model/Engine/Torque" });
                // Allowed effects are All and the current effect starts at None, so any acceptance
                // during enter or over would show up as a changed Effect.
                DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                RowNavigatorInfo entry = Entry(host, 0);

                // Runs the whole enter, over, drop sequence on the row entry, in the order a real
                // drag would.
                entry.OnDragEnter(e);
                entry.OnDragOver(e);
                entry.OnDragDrop(e);

                // With full features off, the drop is refused: Effect stays None and row 0 keeps
                // Speed.
                Assert.Equal(DragDropEffects.None, e.Effect);
                Assert.Equal("Model/Engine/Speed", host.Row(0).VariableManager.GetVariableInfo().Path);
            }
        }

        [Fact]
        public void SearchResultSelectsAndScrollsToTheRow()
        {
            // Thirty connected rows, Model/Signal0 through Model/Signal29, so the instrument holds
            // more rows than a search result at index 25 can rely on being visible.
            string[] paths = Enumerable.Range(0, 30).Select(i => "Model/Signal" + i).ToArray();
            using (TestHost host = new TestHost(paths))
            {
                // A search hit is reported by the row variable manager's Guid.
                host.Instrument.HandleSearchResultCallback(host.Row(25).VariableManager.Guid);

                // The callback must select the instrument, make row 25 the only selected row,
                // focus its header and scroll so that 25 lies between the first and last visible
                // row indices.
                Assert.True(host.Instrument.IsSelected());
                Assert.Equal(new[] { host.Row(25) }, host.Instrument.SelectedRows);
                Assert.True(host.Row(25).Header.IsFocused);
                host.Instrument.VariableRowArray.GetIndicesOfFirstAndLastVisibleRow(out int first, out int last);
                Assert.InRange(25, first, last);
            }
        }

        /// <summary>
        /// A table as a user finds it after loading a layout: row 0 connected, row 1 empty, row 2
        /// connected to a variable the platform no longer has, rows 3 and 4 connected to mapping
        /// items, the first not yet resolved, the second broken.
        /// </summary>
        private static VariableArrayInstrument LoadSearchTable(TestHost host)
        {
            // Given the host's single connected row 0, this appends the empty row 1.
            host.Instrument.Rows.Add();
            // The pending mapping has no mapped variable set. The broken one is marked invalid
            // although it maps to Speed.
            PlatformVariable pending = host.Platform.Add(new PlatformVariable("Map/Pending") { IsMapping = true });
            PlatformVariable broken = host.Platform.Add(new PlatformVariable("Map/Broken") { IsMapping = true, IsMappingValid = false, MappedVariable = host.Platform.GetVariable("Model/Engine/Speed") });
            // Connects the lost variable and both mapping items after the existing rows, giving
            // rows 2, 3 and 4.
            host.Connect(host.Platform.AddVariable("Model/Engine/Lost"), pending, broken);
            // Saves while Lost still exists so the stored layout refers to it. Removing it
            // afterwards means the reload finds the variable missing.
            byte[] saved = host.Window.SaveInstrument(host.Instrument);
            host.Platform.Remove("Model/Engine/Lost");
            // Returns the reloaded instrument, a separate instance from host.Instrument. Tests
            // must query this one.
            return (VariableArrayInstrument)host.Window.LoadInstrument(saved);
        }

        /// <summary>
        /// Expected row indices refer to the LoadSearchTable layout. A lowercase phrase still finds
        /// row 0's Speed, and row 4's mapping to Speed is not a full-text hit. Rows 1 and 2 count
        /// as unconnected, rows 2 and 4 as invalid, and only row 3 as unresolved.
        /// </summary>
        [Theory]
        [InlineData("FullText", "speed", new[] { 0 })]
        [InlineData("VariableName", "^Sp.*d$", new[] { 0 })]
        [InlineData("Unconnected", null, new[] { 1, 2 })]
        [InlineData("InvalidConnection", null, new[] { 2, 4 })]
        [InlineData("UnresolvedMapping", null, new[] { 3 })]
        public void SearchFindsTheRowsItShould(string criterion, string phrase, int[] expectedRows)
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                VariableArrayInstrument loaded = LoadSearchTable(host);
                // The default arm covers "UnresolvedMapping" and any other string.
                SearchCriterion search = criterion switch
                {
                    "FullText" => new SearchCriterionFullText(phrase, false),
                    "VariableName" => new SearchCriterionVariableName(phrase, true),
                    "Unconnected" => new SearchCriterionUnconnected(),
                    "InvalidConnection" => new SearchCriterionInvalidConnection(),
                    _ => new SearchCriterionUnresolvedMapping(),
                };
                // The instrument type must list this criterion in its SupportedSearchCriteria
                // attribute. Single fails if the attribute is missing or repeated.
                Assert.Contains(search.GetType(), loaded.GetType().GetCustomAttributes(typeof(SupportedSearchCriteriaAttribute), true).Cast<SupportedSearchCriteriaAttribute>().Single().Criteria);

                // Unlike ShowNavigator, no control handle is created here. Search works on the
                // navigator infos added as root.
                using (NavigatorView view = new NavigatorView())
                {
                    view.AddRoot(host.Window.GetNavigatorInfo(loaded));
                    IList<INavigatorInfo> found = view.Search(search);

                    // The comparison is ordered, so search results must come back in row order.
                    Assert.Equal(expectedRows.Select(i => ((INavigatorInfoAccess)loaded.Rows[i]).NavigatorInfo), found);
                }
            }
        }

        [Fact]
        public void UnconnectedSearchFindsAnInstrumentWithoutRows()
        {
            // A host without paths gives an instrument with no rows.
            using (TestHost host = new TestHost())
            using (NavigatorView view = ShowNavigator(host))
            {
                // With no rows, the unconnected search reports the instrument entry itself.
                Assert.Same(host.Window.GetNavigatorInfo(host.Instrument), view.Search(new SearchCriterionUnconnected()).Single());

                host.Instrument.Rows.Add();

                // Once an empty row exists, only that row's entry is reported and the instrument
                // entry no longer matches.
                Assert.IsType<RowNavigatorInfo>(view.Search(new SearchCriterionUnconnected()).Single());
            }
        }

        [Fact]
        public void QuickAccessHeaderVisibleActsOnTheHeaderWhileCustomVisibilityIsOn()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                // The instrument is expected to create exactly one quick-access object.
                QuickAccessBase quickAccess = host.Window.CreateQuickAccess(host.Instrument).Single();
                PropertyDescriptor headerVisible = TypeDescriptor.GetProperties(quickAccess)["HeaderVisible"];
                DependencyInvokeBindingAttribute binding = headerVisible.Attributes.OfType<DependencyInvokeBindingAttribute>().Single();
                List<string> changed = new List<string>();
                quickAccess.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

                // Display name and description must be resolved texts, not the raw resource keys.
                Assert.NotEqual("VARIABLEARRAY_DISPLAYNAME_HEADERVISIBLE", headerVisible.DisplayName);
                Assert.NotEqual("VARIABLEARRAY_DESCRIPTION_HEADERVISIBLE", headerVisible.Description);
                // Whether HeaderVisible is editable depends on HeaderSettings. It is disabled
                // under global settings and enabled with variable settings.
                host.Instrument.HeaderSettings = HeaderSettings.UseGlobalSettings;
                Assert.False(binding.IsEnabled(quickAccess));

                host.Instrument.HeaderSettings = HeaderSettings.VisibleWithVariableSettings;
                Assert.True(binding.IsEnabled(quickAccess));
                // Setting the value through the descriptor, as a grid would, must hide the header
                // and switch HeaderSettings to Unvisible. The last PropertyChanged raised must be
                // for HeaderVisible.
                headerVisible.SetValue(quickAccess, false);

                Assert.False(host.Instrument.Header.Configuration.Visible);
                Assert.Equal(HeaderSettings.Unvisible, host.Instrument.HeaderSettings);
                Assert.Equal("HeaderVisible", changed.Last());
            }
        }

        [Fact]
        public void QuickAccessCellPropertiesFollowTheFocusedCell()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                QuickAccessBase quickAccess = host.Window.CreateQuickAccess(host.Instrument).Single();
                PropertyDescriptor cellProperties = TypeDescriptor.GetProperties(quickAccess)["CellProperties"];
                DependencyInvokeBindingAttribute binding = cellProperties.Attributes.OfType<DependencyInvokeBindingAttribute>().Single();
                List<string> changed = new List<string>();
                quickAccess.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                // Column 2 is the value column, which is cast to ValueColumn below.
                GridCell valueCell = host.Row(1)[2];

                // Focusing a cell must raise exactly one change, for CellProperties. The holder
                // then exposes that cell, and editing is enabled.
                valueCell.IsFocused = true;

                Assert.Equal(new[] { "CellProperties" }, changed);
                Assert.Same(valueCell, ((CellHolder)cellProperties.GetValue(quickAccess)).FocusedCell);
                Assert.True(binding.IsEnabled(quickAccess));

                // Keeps the holder to check that it survives a cell-type change and follows the
                // new cell.
                CellHolder holder = (CellHolder)cellProperties.GetValue(quickAccess);
                int holderChanges = 0;
                holder.ObjectChanged += (s, e) => holderChanges++;
                ((ValueColumn)host.Instrument.VariableRowArray.Columns[2]).ChangeCellType(ValueCellTypes.LED, false);

                // Switching column 2 to LED replaces the cell object. The holder must now point at
                // the new LedValueCell, which is what Row(1)[2] returns afresh, and must have
                // raised ObjectChanged at least once.
                Assert.IsType<LedValueCell>(holder.FocusedCell);
                Assert.Same(host.Row(1)[2], holder.FocusedCell);
                Assert.NotEqual(0, holderChanges);

                // Column 0 holds an IndicatorCell. Focusing it moves the holder there and disables
                // the binding.
                host.Row(1)[0].IsFocused = true;

                Assert.IsType<IndicatorCell>(((CellHolder)cellProperties.GetValue(quickAccess)).FocusedCell);
                Assert.False(binding.IsEnabled(quickAccess));
            }
        }

        /// <summary>
        /// Asks the instrument's type converter for its browsable properties with a null context,
        /// which is the list a property grid would show, and returns their names.
        /// </summary>
        private static string[] GridPropertyNames(VariableArrayInstrument instrument)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(instrument);
            return converter.GetProperties(null, instrument, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void PropertyGridHidesEmptySelections()
        {
            // Kept in alphabetical order so it can be compared with the sorted intersection below.
            string[] selections = { "SelectedCells", "SelectedColumn", "SelectedRows", "SelectedVariableManager" };
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                // The instrument's converter decides which properties appear.
                Assert.IsType<VariableArrayTypeConverter>(TypeDescriptor.GetConverter(host.Instrument));
                // With no row selected, none of the four selection properties may appear, while
                // Rows stays visible.
                host.Instrument.Rows.DeselectAllRows();
                Assert.Empty(GridPropertyNames(host.Instrument).Intersect(selections));
                Assert.Contains("Rows", GridPropertyNames(host.Instrument));

                // A selected row plus a focused value cell makes all four selection properties
                // appear.
                host.Row(1).Select();
                host.Row(1)[2].IsFocused = true;
                Assert.Equal(selections, GridPropertyNames(host.Instrument).Intersect(selections).OrderBy(n => n));

                // Focusing the indicator cell in column 0 hides SelectedCells but keeps
                // SelectedColumn.
                host.Row(1)[0].IsFocused = true;
                Assert.DoesNotContain("SelectedCells", GridPropertyNames(host.Instrument));
                Assert.Contains("SelectedColumn", GridPropertyNames(host.Instrument));
            }
        }

        [Fact]
        public void PropertyGridShowsTheResourceTexts()
        {
            using (TestHost host = new TestHost())
            {
                // Reads the Rows descriptor straight from TypeDescriptor, without any selection.
                PropertyDescriptor rows = TypeDescriptor.GetProperties(host.Instrument)["Rows"];

                Assert.Equal(torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.VARIABLEARRAY_DISPLAYNAME_ROWCOLLECTION, rows.DisplayName);
                Assert.Equal(torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.VARIABLEARRAY_DESCRIPTION_ROWCOLLECTION, rows.Description);
                Assert.Equal(torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.CATEGORY_VARARRAY, rows.Category);
                // The Rows editor opens a modal dialog, which matches the grid's "…" button. The
                // edit style is queried with a null context.
                Assert.Equal(UITypeEditorEditStyle.Modal, ((UITypeEditor)rows.GetEditor(typeof(UITypeEditor))).GetEditStyle(null));
            }
        }

        /// <summary>
        /// The null-conditional makes a row without variable info show as null, which is how
        /// appended empty rows appear in the expected arrays.
        /// </summary>
        private static string[] RowPaths(VariableArrayInstrument instrument) => instrument.Rows.Cast<VariableRow>().Select(r => r.VariableManager.GetVariableInfo()?.Path).ToArray();

        [Fact]
        public void RowsDialogAddsDeletesAndMovesRows()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            using (NavigatorView view = ShowNavigator(host))
            using (ConfigurationDialog dialog = new ConfigurationDialog { Items = new RowCollectionConfigurationDescriptor(host.Instrument.Rows) })
            {
                // The dialog lists one item per connected row.
                Assert.Equal(3, dialog.Items.Items.Count());

                // Appends an empty row at the end, shown as null in RowPaths.
                dialog.AddElement();
                // Items are built fresh around the row. Moving C up gives A, C, B, null, and the
                // dialog selection stays on C, now at index 1.
                dialog.SelectElement(new RowConfigurationItem(host.Row(2)));
                dialog.MoveElement(up: true);
                Assert.Equal(new[] { "A", "C", "B", null }, RowPaths(host.Instrument));
                Assert.Equal(host.Row(1), ((RowConfigurationItem)dialog.SelectedDescriptor.Instance).Row);
                // The navigator must reorder too, so node 1 is tagged with C's entry.
                Assert.Same(Entry(host, 1), view.Nodes[0].Nodes[1].Tag);

                // Moving the first row up changes nothing.
                dialog.SelectElement(new RowConfigurationItem(host.Row(0)));
                dialog.MoveElement(up: true);
                Assert.Equal(new[] { "A", "C", "B", null }, RowPaths(host.Instrument));
                dialog.SelectElement(new RowConfigurationItem(host.Row(1)));

                // Moves C down again, giving A, B, C, null, before deleting A.
                dialog.MoveElement(up: false);
                dialog.SelectElement(new RowConfigurationItem(host.Row(0)));
                VariableRow deleted = host.Row(0);
                dialog.DeleteElement();

                // Deleting A leaves B, C and the empty row. The deleted row's variable manager is
                // disconnected and the dialog shows three items.
                Assert.Equal(new[] { "B", "C", null }, RowPaths(host.Instrument));
                Assert.False(deleted.VariableManager.IsConnected);
                Assert.Equal(3, dialog.Items.Items.Count());
            }
        }

        [Fact]
        public void RowsDialogForSeveralInstrumentsListsTheRowsOfEach()
        {
            using (TestHost host = new TestHost("A"))
            {
                VariableArrayInstrument second = new VariableArrayInstrument();
                // Adds a second, unconnected instrument to the same window.
                host.Window.AddInstrument(second, new System.Drawing.Rectangle(10, 320, 300, 60));
                // Connects the second instrument to B and C, giving it two rows.
                second.ConnectionObject.ConnectWithVariables(new IVaVariableInfo[] { host.Platform.AddVariable("B"), host.Platform.AddVariable("C") }.ToVariableInfos());

                // One descriptor per instrument. The top nodes are the instruments, named as such,
                // and each one's rows are its sub-elements.
                using (ConfigurationDialog dialog = new ConfigurationDialog { Items = new ConfigurationCollectionDescriptor(new[] { host.Instrument, second }.Select(i => new VariableArrayConfigurationDescriptor(i))) })
                {
                    Assert.Equal(new[] { host.Instrument.Name, second.Name }, dialog.Items.Items.Select(d => d.Text));
                    Assert.Equal(2, dialog.Items.Items.Last().SubElements.Items.Count());

                    dialog.SelectElement(new RowConfigurationItem((VariableRow)second.Rows[1]));
                    // Deleting row 1 of the second instrument removes C there and leaves the host
                    // instrument's rows unchanged.
                    dialog.DeleteElement();

                    Assert.Equal(new[] { "B" }, RowPaths(second));
                    Assert.Equal(new[] { "A" }, RowPaths(host.Instrument));
                }
            }
        }

        /// <summary>All entries of the properties window's instrument grid.</summary>
        private static IEnumerable<GridItem> GridItems(PropertiesWindow properties)
        {
            // Starts from the grid's selected item, taken from the first child control, and climbs
            // Parent links up to the root.
            GridItem root = ((System.Windows.Forms.PropertyGrid)properties.Controls[0]).SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            // Local recursive walk in pre-order: each item comes before its descendants, and the
            // root itself is left out.
            IEnumerable<GridItem> Below(GridItem item) => item.GridItems.Cast<GridItem>().SelectMany(i => Below(i).Prepend(i));
            return Below(root);
        }

        /// <summary>Edits the Rows entry as the grid's "…" button does; gives the top nodes of the dialog it opens.</summary>
        private static string[] EditRows(PropertiesWindow properties)
        {
            // Exactly one grid entry may describe Rows. Single throws otherwise.
            GridItem rows = GridItems(properties).Single(i => i.PropertyDescriptor?.Name == "Rows");
            string[] nodes = null;
            // EditValue blocks while the modal dialog runs. The idle handler fires from that
            // dialog's message loop, records the dialog's top node texts and closes it so
            // EditValue can return.
            EventHandler idle = (s, e) =>
            {
                foreach (ConfigurationDialog dialog in Application.OpenForms.OfType<ConfigurationDialog>().ToList())
                {
                    nodes = dialog.Items.Items.Select(d => d.Text).ToArray();
                    dialog.Close();
                }
            };
            // The handler is attached only for the duration of the edit, so later idle events
            // close no dialogs.
            Application.Idle += idle;
            ((UITypeEditor)rows.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue((ITypeDescriptorContext)rows, (IServiceProvider)rows, rows.Value);
            Application.Idle -= idle;
            // Stays null if no configuration dialog was open during an idle event.
            return nodes;
        }

        [Fact]
        public void PropertiesWindowListsTheSelectionAndEditsTheRowsOfTheSelectedInstruments()
        {
            using (TestHost host = new TestHost("A", "B"))
            using (PropertiesWindow properties = new PropertiesWindow(host.Window))
            {
                VariableArrayInstrument second = new VariableArrayInstrument();
                host.Window.AddInstrument(second, new System.Drawing.Rectangle(10, 320, 300, 60));
                host.Instrument.Select();
                properties.Show();
                // Selecting row 1 and focusing its value cell fills the four selection properties
                // in the grid.
                host.Row(1).Select();
                host.Row(1)[2].IsFocused = true;

                // Subset checks that the four selection names all appear among the grid's property
                // names.
                Assert.Subset(new HashSet<string>(GridItems(properties).Select(i => i.PropertyDescriptor?.Name)), new HashSet<string> { "SelectedCells", "SelectedColumn", "SelectedRows", "SelectedVariableManager" });
                // With one instrument selected, the dialog lists that instrument's rows, A and B,
                // as top nodes.
                Assert.Equal(new[] { "A", "B" }, EditRows(properties));

                // Adding the second instrument to the selection switches the dialog to one top
                // node per instrument.
                second.Select(multiSelection: true);

                Assert.Equal(new[] { host.Instrument.Name, second.Name }, EditRows(properties));
            }
        }

        [Fact]
        public void DeletingTheInstrumentDropsItFromTheNavigatorAndPropertiesWindows()
        {
            using (TestHost host = new TestHost("A", "B"))
            using (NavigatorWindow navigator = new NavigatorWindow(host.Window))
            using (PropertiesWindow properties = new PropertiesWindow(host.Window))
            {
                host.Instrument.Select();
                navigator.Show();
                properties.Show();

                // Deletes through the instrument's context menu item, located by its text, rather
                // than by calling a removal method.
                host.Instrument.GetContextMenu(new System.Drawing.Point(20, 20)).Items.Cast<ToolStripItem>().Single(i => i.Text == "Delete instrument").PerformClick();

                // Both windows must let go of the deleted instrument: the navigator has no nodes
                // and no property grid keeps a selected object.
                Assert.Empty(navigator.View.Nodes);
                Assert.All(properties.Controls.OfType<System.Windows.Forms.PropertyGrid>(), g => Assert.Empty(g.SelectedObjects));
                properties.Close();
            }
        }

        [Fact]
        public void LedStatesEditorAddsDeletesAndMovesStatesBelowTheDefault()
        {
            using (TestHost host = new TestHost("A"))
            {
                ((ValueColumn)host.Instrument.VariableRowArray.Columns[2]).ChangeCellType(ValueCellTypes.LED, false);
                // Column 2 was just switched to LED, so row 0's value cell is a LedValueCell.
                LedValueCell led = (LedValueCell)host.Row(0)[2];
                PropertyDescriptor property = TypeDescriptor.GetProperties(led)["LedStates"];
                // LedStates is edited with a CollectionEditor, and CreateDialog gives the dialog
                // it would open.
                CollectionEditor editor = Assert.IsType<CollectionEditor>(property.GetEditor(typeof(UITypeEditor)));

                using (ConfigurationDialog dialog = editor.CreateDialog(property.GetValue(led), property.DisplayName))
                {
                    Assert.IsType<LedStatesConfigurationDescriptor>(dialog.Items);
                    // Two additions create two states. The dialog lists the default state first
                    // and then the states in collection order.
                    dialog.AddElement();
                    dialog.AddElement();
                    LedState first = led.LedStates[0];
                    LedState second = led.LedStates[1];
                    Assert.Equal(new object[] { led.DefaultState, first, second }, dialog.Items.Items.Select(d => d.Instance));

                    // Moving the second state up swaps it with the first.
                    dialog.SelectElement(second);
                    dialog.MoveElement(up: true);
                    Assert.Equal(new[] { second, first }, led.LedStates);

                    // It is already first among the states. Moving it up again leaves it at index
                    // 0 and never places it above the default.
                    dialog.MoveElement(up: true);
                    Assert.Same(second, led.LedStates[0]);

                    // Deleting the default state removes nothing. Deleting the first state leaves
                    // only the second, with the default still listed first in the dialog.
                    dialog.SelectElement(led.DefaultState);
                    dialog.DeleteElement();
                    dialog.SelectElement(first);
                    dialog.DeleteElement();

                    Assert.Equal(new[] { second }, led.LedStates);
                    Assert.Equal(new object[] { led.DefaultState, second }, dialog.Items.Items.Select(d => d.Instance));
                }
            }
        }

        [Fact]
        public void AssignPropertiesCopiesTheColumnWidths()
        {
            using (TestHost host = new TestHost("A"))
            {
                // The target is a separate, unconnected instrument in the same window.
                VariableArrayInstrument target = new VariableArrayInstrument();
                host.Window.AddInstrument(target, new System.Drawing.Rectangle(10, 320, 300, 60));
                host.Instrument.VariableRowArray.Columns[1].Width = 120;
                host.Instrument.VariableRowArray.Columns[3].Width = 90;
                host.Instrument.SeperatorColor = System.Drawing.Color.Red;
                // The target loses column 3, so it has one column fewer than the source.
                target.VariableRowArray.Columns.RemoveAt(3);
                // The target type names its assign-properties descriptor through an attribute.
                // Activator needs that type to have a parameterless constructor.
                AssignPropertiesDescriptorAttribute attribute = (AssignPropertiesDescriptorAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(AssignPropertiesDescriptorAttribute));
                ConnectableInstrumentAssignPropertiesDescriptor descriptor = (ConnectableInstrumentAssignPropertiesDescriptor)Activator.CreateInstance(attribute.DescriptorType);

                descriptor.AssignProperty(new AssignPropertyInfo(host.Instrument, target));

                // Only the first three widths have matching target columns, so 120 lands on column
                // 1 and the 90 of source column 3 is dropped. The separator color is copied too.
                Assert.Equal(host.Instrument.VariableRowArray.Columns.Cast<ColumnBase>().Take(3).Select(c => c.Width), target.VariableRowArray.Columns.Cast<ColumnBase>().Select(c => c.Width));
                Assert.Equal(120, target.VariableRowArray.Columns[1].Width);
                Assert.Equal(System.Drawing.Color.Red, target.SeperatorColor);
            }
        }

        [Fact]
        public void NavigatorMarksTheRowWhoseVariableIsLostOnLoad()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                VariableArrayInstrument loaded = LoadSearchTable(host);

                // After the reload, only row 2, whose variable is gone, is flagged. The pending
                // and broken mapping rows are not alerts.
                Assert.Equal(new[] { false, false, true, false, false }, loaded.Rows.Select(r => ((INavigatorInfoAccess)r).NavigatorInfo.IsAlert));
            }
        }

        [Fact]
        public void SelectingARowEntrySelectsTheRowAndItsInstrument()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            using (NavigatorView view = ShowNavigator(host))
            {
                // Starts from an unselected instrument so the selection seen next must come from
                // the tree.
                host.Instrument.Deselect();

                // Selecting a row node must select its instrument and only that row, and mark its
                // entry as selected.
                view.SelectedNode = view.Nodes[0].Nodes[1];

                Assert.True(host.Instrument.IsSelected(), "instrument");
                Assert.Equal(new[] { host.Row(1) }, host.Instrument.SelectedRows);
                Assert.True(Entry(host, 1).IsSelected, "entry");

                // Adding entry 2 to the selection extends the row selection to rows 1 and 2, and
                // the tree sets a font on node 2.
                Entry(host, 2).AddToSelection();

                Assert.Equal(new[] { host.Row(1), host.Row(2) }, host.Instrument.SelectedRows);
                Assert.NotNull(view.Nodes[0].Nodes[2].NodeFont);
            }
        }

        [Fact]
        public void SearchResultOnAnAdditionalWriteVariableSelectsItsRow()
        {
            using (TestHost host = new TestHost("A", "B"))
            using (NavigatorView view = ShowNavigator(host))
            {
                // Adds A2 as an additional write variable on row 0's variable manager. This gives
                // row 0's entry exactly one child, shown as the only subnode.
                host.ConnectionObject.ConnectAsAdditionalWriteVariables(new IVaVariableInfo[] { host.Platform.AddVariable("A2") }.ToVariableInfos(), host.Row(0).VariableManager);
                INavigatorInfo child = Entry(host, 0).Children.Single();
                Assert.Same(child, view.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single().Tag);

                // A search hit on the adapter's Guid must resolve to the owning row: row 0 alone
                // is selected and its header is focused.
                host.Instrument.HandleSearchResultCallback(((AdditionalWriteConnectionNavigatorInfo)child).Adapter.Guid);

                Assert.Equal(new[] { host.Row(0) }, host.Instrument.SelectedRows);
                Assert.True(host.Row(0).Header.IsFocused);
            }
        }

        [Fact]
        public void GenericDialogListsRowsInTheRowDescriptor()
        {
            // A generic collection descriptor over the row collection, without the row-specific
            // wrapper items.
            using (TestHost host = new TestHost("A", "B"))
            using (ConfigurationDialog dialog = new ConfigurationDialog { Items = new ConfigurationCollectionDescriptor(host.Instrument.Rows) })
            {
                // Here the row itself is the item instance, so selection takes the row object
                // directly.
                dialog.SelectElement(host.Row(1));

                // Item texts are the rows' ToString values, in row order.
                Assert.Equal(host.Instrument.Rows.Select(r => r.ToString()), dialog.Items.Items.Select(d => d.Text));
                Assert.Same(host.Row(1), dialog.SelectedDescriptor.Instance);
            }
        }

        [Fact]
        public void SelectingTheInstrumentEntryReturnsToTheFocusedRowEntry()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            using (NavigatorView view = ShowNavigator(host))
            {
                // Focusing a cell in row 2 makes that row the one to return to.
                host.Row(2)[2].IsFocused = true;

                // Selecting the instrument node selects the instrument, and the tree selection
                // then moves to row 2's node.
                view.SelectedNode = view.Nodes[0];

                Assert.True(host.Instrument.IsSelected());
                Assert.Same(view.Nodes[0].Nodes[2], view.SelectedNode);
            }
        }

        [Fact]
        public void NavigatorClipboardCommandsMoveTheVariableBetweenRows()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                // Writes a value so the copied display string is not empty.
                host.Platform.Write("Model/Engine/Speed", 12.5);
                host.Instrument.Rows.Add();
                RowNavigatorInfo source = Entry(host, 0);

                // Copy puts the variable manager's display string on the clipboard as text.
                source.Commands.OfType<CopyValueCommand>().Single().Execute();
                Assert.Equal(host.Row(0).VariableManager.DisplayString, Clipboard.GetText());

                // Cut disconnects the row, which must leave the variable available for the paste.
                source.Commands.OfType<VariableCutCommand>().Single().Execute();
                Assert.False(host.Row(0).VariableManager.IsConnected);

                // Paste on the empty row 1 is enabled after the cut, and executing it connects row
                // 1 to Speed.
                VariablePasteCommand paste = Entry(host, 1).Commands.OfType<VariablePasteCommand>().Single();
                Assert.True(paste.IsEnabled);
                paste.Execute();

                Assert.Equal("Model/Engine/Speed", host.Row(1).VariableManager.GetVariableInfo().Path);
            }
        }
    }
}
