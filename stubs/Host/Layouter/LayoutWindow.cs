// Stand-in for the host framework: a layout window that holds instruments, creates, lays out and paints
// them, and hands them mouse, keyboard, window messages, drag & drop, commands and save/load.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using torneTec.Common.Keyboard;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.MFCDeserialization;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.UIAutomation;

namespace torneTec.Visualization.Layouter
{
    public class LayoutWindow : Form, IInstrumentContainer, IContainerWindow, ILayoutContext, IMessageFilter
    {
        private const int WindowMessageKillFocus = 0x0008;
        private const int WindowMessageCancelMode = 0x001F;
        private const int WindowMessageContextMenu = 0x007B;
        private const int WindowMessageKeyDown = 0x0100;
        private const int WindowMessageKeyUp = 0x0101;
        private const int WindowMessageChar = 0x0102;
        private const int WindowMessageSysKeyDown = 0x0104;
        private const int WindowMessageMouseWheel = 0x020A;
        private const int WindowMessageMouseMove = 0x0200;
        private const int WindowMessageLButtonDown = 0x0201;
        private const int WindowMessageRButtonDown = 0x0204;

        /// <summary>The instruments, bottom first (the last one is painted on top).</summary>
        private readonly List<ConnectableInstrument> instruments = new List<ConnectableInstrument>();

        private ConnectableInstrument mouseInstrument;
        private ConnectableInstrument hoverInstrument;
        private ConnectableInstrument dragInstrument;
        private bool forwardingMessage;
        private Point? dragStart;
        private ContextMenuStrip shownMenu;

        public LayoutWindow()
            : this("Layout1")
        {
        }

        public LayoutWindow(string layoutName)
        {
            this.LayoutName = layoutName;
            this.Text = layoutName;
            this.AllowDrop = true;
            this.DoubleBuffered = true;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(640, 400);
            this.ClientComponents.Register<IWin32Window>(this);
            Application.AddMessageFilter(this);
        }

        public string LayoutName { get; set; }

        public IReadOnlyList<ConnectableInstrument> Instruments => this.instruments;

        public LayoutGlobalSettings GlobalSettings { get; } = new LayoutGlobalSettings();

        /// <summary>The host services the instruments look up with GetClientComponent.</summary>
        public ClientComponentAccessProvider ClientComponents { get; } = new ClientComponentAccessProvider();

        public bool IsLayoutLocked { get; set; }

        /// <summary>Raised with the instrument when it has left the layout (it was deleted).</summary>
        public event EventHandler InstrumentRemoved;

        /// <summary>True when an instrument reported a modification since the last save.</summary>
        public bool IsModified { get; set; }

        /// <summary>The main item of the selection (it gets the keyboard and the commands).</summary>
        public ConnectableInstrument MainInstrument => this.instruments.FirstOrDefault(i => i.IsMainItem()) ?? this.instruments.FirstOrDefault(i => i.IsSelected());

        IContainerWindow IInstrumentContainer.ContainerWindow => this;

        ILayoutContext IInstrumentContainer.LayoutContext => this;

        string ILayoutContext.Name => this.LayoutName;

        /// <summary>
        /// Adds an instrument that the caller has constructed and runs the host's creation steps:
        /// OnStartCreating, OnEndCreating, then SetExtent with the bounds.
        /// </summary>
        public void AddInstrument(ConnectableInstrument instrument, Rectangle bounds)
        {
            if (instrument is null)
            {
                throw new ArgumentNullException(nameof(instrument));
            }

            if (instrument.Name == instrument.GetType().Name)
            {
                // A new instrument gets a name that is unique in the layout, as the host names it.
                int number = 1;

                while (this.instruments.Any(i => i.Name == instrument.GetType().Name + "_" + number))
                {
                    number++;
                }

                instrument.Name = instrument.GetType().Name + "_" + number;
            }

            this.instruments.Add(instrument);
            instrument.Modified += this.Instrument_Modified;
            instrument.PerformCreate(this, bounds);
            this.Invalidate(bounds);
        }

        /// <summary>The instrument, not deleted, that owns the window, or null.</summary>
        private ConnectableInstrument InstrumentOwning(IntPtr hwnd) => this.instruments.FirstOrDefault(i => !i.IsDeleted && i.IsChild(hwnd));

        /// <summary>The topmost instrument whose hit test finds the point, or null.</summary>
        public ConnectableInstrument InstrumentAt(Point point)
        {
            for (int i = this.instruments.Count - 1; i >= 0; i--)
            {
                ConnectableInstrument instrument = this.instruments[i];

                if (instrument.Visible && instrument.QueryHitPointEx(point) != InstrRegionType.TestUnknown)
                {
                    return instrument;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends a command string (as the host's key bindings and menus do) to the main instrument,
        /// if it supports it. Returns whether it was handled.
        /// </summary>
        public bool SendCommand(string command)
        {
            return this.SendCommand(this.MainInstrument, command);
        }

        public bool SendCommand(ConnectableInstrument instrument, string command)
        {
            if (instrument is null || instrument.IsCommandIDSupported(command) != CommandIDSupportedType.CommandIDIsSupported)
            {
                return false;
            }

            return instrument.PerformCommand(command);
        }

        /// <summary>The instrument's navigator entry (made by its CreateNavigatorInfo once).</summary>
        public INavigatorInfo GetNavigatorInfo(ConnectableInstrument instrument)
        {
            return instrument?.NavigatorInfo;
        }

        /// <summary>
        /// The quick-access objects that the property grid shows beside the instrument's own
        /// properties: one of each QuickAccessBase type of the instrument's assembly, made for it.
        /// </summary>
        public IList<QuickAccessBase> CreateQuickAccess(ConnectableInstrument instrument)
        {
            return instrument.GetType().Assembly.GetTypes()
                .Where(t => typeof(QuickAccessBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(InstrumentRoot) }) != null)
                .Select(t => (QuickAccessBase)Activator.CreateInstance(t, instrument))
                .ToList();
        }

        /// <summary>Asks the instrument for its UI Automation provider, as the layout's root asks.</summary>
        public InstrumentCoreProvider GetUIAutomationProvider(ConnectableInstrument instrument)
        {
            return instrument?.GetUIAutomationProvider(null);
        }

        /// <summary>Shows the instrument's context menu for the point (window coordinates); returns the menu.</summary>
        public ContextMenuStrip ShowContextMenu(ConnectableInstrument instrument, Point point)
        {
            ContextMenuStrip menu = instrument?.GetContextMenu(point);

            if (menu is not null && menu.Items.Count > 0)
            {
                this.shownMenu = menu;
                menu.Show(this, point);
            }

            return menu;
        }

        /// <summary>
        /// Saves the instrument with the BinaryFormatter (GetObjectData), after its connection object
        /// saved its connections.
        /// </summary>
        public byte[] SaveInstrument(ConnectableInstrument instrument)
        {
            instrument.ConnectionObject?.SaveConnections();

            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, instrument);
                this.IsModified = false;
                instrument.ResetModified();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads an instrument saved by SaveInstrument (serialization constructor, then OnDeserialization by the
        /// formatter) without adding it to a layout.
        /// </summary>
        public static ConnectableInstrument Deserialize(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return (ConnectableInstrument)new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// Loads an instrument saved by SaveInstrument, adds it at its saved position, then lets its
        /// connection object load the connections from this layout's variables.
        /// </summary>
        public ConnectableInstrument LoadInstrument(byte[] data)
        {
            // The connections are loaded before the deserialized instrument is used.
            ConnectableInstrument instrument = Deserialize(data);
            instrument.AttachContainer(this);
            instrument.ConnectionObject?.LoadConnections();
            instrument.ConnectionStateBorder.UpdateVisibility();
            this.AddInstrument(instrument, instrument.ClientPosition);
            return instrument;
        }

        /// <summary>
        /// Imports a layout of the old matrix array control into the instrument, as the host's old-layout
        /// reader does: the instrument's old-format reader (its COleControlReader taking the stream and the
        /// instrument) reads the control header; then, per sub-instrument, the host reads the GUID, position
        /// and name and hands them to LoadRow, which reads the sub-instrument block; then LoadFinished.
        /// Stream layout: see MfcReaders.cs.
        /// </summary>
        public void ImportOldFormat(Stream stream, ConnectableInstrument instrument)
        {
            var comStream = new ComStreamAdapter(stream);
            Type readerType = instrument.GetType().Assembly.GetTypes().First(t =>
                typeof(COleControlReader).IsAssignableFrom(t)
                && t.GetConstructor(new[] { typeof(IStream), instrument.GetType() }) != null);
            object reader = readerType.GetConstructor(new[] { typeof(IStream), instrument.GetType() }).Invoke(new object[] { comStream, instrument });

            int count = BaseTypeReader.ReadInt32(comStream);
            for (int i = 0; i < count; i++)
            {
                var guid = new Guid(BaseTypeReader.ReadBytes(comStream, 16));
                int left = BaseTypeReader.ReadInt32(comStream);
                int top = BaseTypeReader.ReadInt32(comStream);
                int width = BaseTypeReader.ReadInt32(comStream);
                int height = BaseTypeReader.ReadInt32(comStream);
                string name = Encoding.Unicode.GetString(BaseTypeReader.ReadBytes(comStream, 2 * BaseTypeReader.ReadInt32(comStream)));
                readerType.GetMethod("LoadRow").Invoke(reader, new object[] { guid, left, top, width, height, name, comStream });
            }

            readerType.GetMethod("LoadFinished", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(reader, null);
            this.IsModified = true;
            instrument.Invalidate();
        }

        public Cursor GetCursor()
        {
            return this.Cursor;
        }

        public void SetCursor(Cursor cursor)
        {
            this.Cursor = cursor ?? Cursors.Default;
        }

        /// <summary>
        /// Key messages go first to the main instrument's PreFilterMessage. The instrument passes
        /// key-down and character messages on to its windows itself, so those are taken here. While a
        /// menu that the layout has shown is open, keys pass on to it.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            IntPtr hwnd = m.HWnd;

            if (m.Msg == WindowMessageLButtonDown || m.Msg == WindowMessageRButtonDown)
            {
                // A press in an instrument's windows selects it, as a press on its surface does.
                SelectByPress(this.InstrumentOwning(hwnd));
            }

            if (m.Msg == WindowMessageLButtonDown || m.Msg == WindowMessageMouseMove)
            {
                return this.DetectDrag(m);
            }

            if ((m.Msg != WindowMessageKeyDown && m.Msg != WindowMessageKeyUp && m.Msg != WindowMessageChar && m.Msg != WindowMessageSysKeyDown)
                || this.shownMenu?.Visible == true)
            {
                // Keys pass on to an open menu that the layout has shown.
                return false;
            }

            ConnectableInstrument instrument = this.InstrumentOwning(hwnd) ?? this.MainInstrument;

            if (instrument is null || instrument.IsDeleted || !this.IsMessageForThisLayout(m.HWnd, instrument))
            {
                return false;
            }

            bool terminate = false;
            instrument.PerformPreFilterMessage(m, ref terminate);

            if (!terminate && (m.Msg == WindowMessageKeyDown || m.Msg == WindowMessageSysKeyDown))
            {
                // The host's key bindings: the first context of the instrument's chain that binds
                // the key with the current modifiers gives the command.
                Keys key = (Keys)(int)m.WParam | Control.ModifierKeys;

                for (IKeyboardContext context = instrument.KeyboardContext; context is not null; context = context.Parent)
                {
                    if (KeyBindings.TryGetValue(context.Name + ":" + key, out string command))
                    {
                        this.SendCommand(instrument, command);
                        break;
                    }
                }

                if (key == Keys.Apps || key == (Keys.F10 | Keys.Shift))
                {
                    // The keyboard's context menu, shown where the instrument places it.
                    this.shownMenu = instrument.GetContextMenuAndPosition(out Point point);
                    this.shownMenu?.Show(this, point);
                }
            }

            return terminate || m.Msg != WindowMessageKeyUp;
        }

        /// <summary>The host's default key bindings, by keyboard context and key.</summary>
        private static readonly Dictionary<string, string> KeyBindings = new Dictionary<string, string>
        {
            ["VariableArray_Selection:" + Keys.Up] = "Visualization.VariableArray.SelectionOneUp",
            ["VariableArray_Selection:" + Keys.Down] = "Visualization.VariableArray.SelectionOneDown",
            ["VariableArray_Selection:" + Keys.Left] = "Visualization.VariableArray.SelectionOneLeft",
            ["VariableArray_Selection:" + Keys.Right] = "Visualization.VariableArray.SelectionOneRight",
            ["VariableArray_Selection:" + (Keys.Up | Keys.Shift)] = "Visualization.VariableArray.SelectionAddOneUp",
            ["VariableArray_Selection:" + (Keys.Down | Keys.Shift)] = "Visualization.VariableArray.SelectionAddOneDown",
            ["VariableArray_Selection:" + (Keys.Up | Keys.Control)] = "Visualization.VariableArray.SelectionPreOneUp",
            ["VariableArray_Selection:" + (Keys.Down | Keys.Control)] = "Visualization.VariableArray.SelectionPreOneDown",
            ["VariableArray_Selection:" + (Keys.Space | Keys.Control)] = "Visualization.VariableArray.SelectionPreSelect",
            ["VariableArray_Selection:" + Keys.Home] = "Visualization.VariableArray.SelectionCellFirst",
            ["VariableArray_Selection:" + Keys.End] = "Visualization.VariableArray.SelectionCellLast",
            ["VariableArray_Selection:" + (Keys.Home | Keys.Control)] = "Visualization.VariableArray.SelectionHome",
            ["VariableArray_Selection:" + (Keys.End | Keys.Control)] = "Visualization.VariableArray.SelectionEnd",
            ["VariableArray_Selection:" + Keys.PageUp] = "Visualization.VariableArray.SelectionPageUp",
            ["VariableArray_Selection:" + Keys.PageDown] = "Visualization.VariableArray.SelectionPageDown",
            ["VariableArray_Selection:" + (Keys.A | Keys.Control)] = "Visualization.VariableArray.SelectionAllRows",
            ["VariableArray_Selection:" + (Keys.Up | Keys.Alt)] = "Visualization.VariableArray.SelectionMoveRowUp",
            ["VariableArray_Selection:" + (Keys.Down | Keys.Alt)] = "Visualization.VariableArray.SelectionMoveRowDown",
            ["VariableArray_Selection:" + Keys.Delete] = "Visualization.VariableArray.RowDelete",
            ["VariableArray_Selection:" + Keys.F2] = "Visualization.VariableArray.EditingStart",
            ["VariableArray_Selection:" + Keys.F4] = "Visualization.VariableArray.ComboboxDropdown",
            ["VariableArray_Selection:" + Keys.Space] = "Visualization.VariableArray.ButtonPress",
            ["VariableArray_Selection:" + (Keys.B | Keys.Control)] = "Visualization.VariableArray.BitsToggle",
            ["VariableArray_Selection:" + (Keys.V | Keys.Control)] = "Visualization.VariableArray.PasteValue",
            ["VariableArray_Selection:" + (Keys.Enter | Keys.Alt)] = "Visualization.VariableArray.ConfigureCell",
            ["VariableArray_Selection:" + (Keys.T | Keys.Control)] = "Visualization.VariableArray.ToggleValueCellType",
            ["VariableArray_Selection:" + (Keys.Up | Keys.Control | Keys.Shift)] = "Visualization.VariableArray.SortByCurColUp",
            ["VariableArray_Selection:" + (Keys.Down | Keys.Control | Keys.Shift)] = "Visualization.VariableArray.SortByCurColDown",
            ["VariableArray_Selection:" + (Keys.R | Keys.Control)] = "Visualization.VariableArray.IndicatorReset",
            ["VariableArray_Selection:" + Keys.Add] = "Visualization.Instruments.IncrementSmall",
            ["VariableArray_Selection:" + (Keys.Subtract | Keys.Alt)] = "Visualization.Instruments.DecrementSmall",
            ["VariableArray_Selection:" + (Keys.Add | Keys.Control)] = "Visualization.Instruments.IncrementBig",
            ["VariableArray_Selection:" + (Keys.Subtract | Keys.Control)] = "Visualization.Instruments.DecrementBig",
            ["VariableArray_Misc:" + (Keys.L | Keys.Control)] = "Visualization.VariableArray.ConfigureColumns",
        };

        void IInstrumentContainer.ReleaseCapturedInstrument(InstrumentRoot instrument)
        {
            if (this.mouseInstrument == instrument)
            {
                this.mouseInstrument = null;
                this.Capture = false;
            }
        }

        void IInstrumentContainer.SelectInstrument(InstrumentCore instrument, bool multiSelection)
        {
            if (!multiSelection)
            {
                foreach (ConnectableInstrument other in this.instruments.Where(i => i != instrument).ToList())
                {
                    other.SetMainItemState(false);
                    other.SetSelectionState(false);
                }
            }

            instrument.SetSelectionState(true);

            if (!multiSelection || !this.instruments.Any(i => i.IsMainItem()))
            {
                foreach (ConnectableInstrument other in this.instruments.Where(i => i != instrument))
                {
                    other.SetMainItemState(false);
                }

                instrument.SetMainItemState(true);
            }
        }

        void IInstrumentContainer.DeselectInstrument(InstrumentCore instrument)
        {
            bool wasMain = instrument.IsMainItem();
            instrument.SetMainItemState(false);
            instrument.SetSelectionState(false);

            if (wasMain)
            {
                this.instruments.FirstOrDefault(i => i.IsSelected())?.SetMainItemState(true);
            }
        }

        void IInstrumentContainer.RemoveInstrument(InstrumentCore instrument)
        {
            if (instrument is ConnectableInstrument connectable && this.instruments.Remove(connectable))
            {
                connectable.Modified -= this.Instrument_Modified;
                this.mouseInstrument = this.mouseInstrument == connectable ? null : this.mouseInstrument;
                this.hoverInstrument = this.hoverInstrument == connectable ? null : this.hoverInstrument;
                this.dragInstrument = this.dragInstrument == connectable ? null : this.dragInstrument;
                this.IsModified = true;
                this.Invalidate();
                this.InstrumentRemoved?.Invoke(connectable, EventArgs.Empty);
            }
        }

        void IInstrumentContainer.ChangeZOrder(InstrumentCore instrument, ZOrderChange change)
        {
            if (!(instrument is ConnectableInstrument connectable))
            {
                return;
            }

            int index = this.instruments.IndexOf(connectable);

            if (index < 0)
            {
                return;
            }

            this.instruments.RemoveAt(index);

            int newIndex = change switch
            {
                ZOrderChange.Up => Math.Min(index + 1, this.instruments.Count),
                ZOrderChange.Down => Math.Max(index - 1, 0),
                ZOrderChange.ToTop => this.instruments.Count,
                _ => 0,
            };

            this.instruments.Insert(newIndex, connectable);
            this.IsModified = true;
            this.Invalidate(connectable.Bounds);
        }

        void IInstrumentContainer.OnChildWindowsChanged(InstrumentCore instrument)
        {
            instrument.RefreshExtent();
        }

        void IInstrumentContainer.OnInstrumentModified(InstrumentRoot instrument)
        {
            this.IsModified = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Application.RemoveMessageFilter(this);
            }

            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            foreach (ConnectableInstrument instrument in this.instruments.ToList())
            {
                if (!instrument.Visible || !instrument.Bounds.IntersectsWith(e.ClipRectangle))
                {
                    continue;
                }

                System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
                e.Graphics.SetClip(instrument.Bounds, System.Drawing.Drawing2D.CombineMode.Intersect);
                instrument.PerformDraw(new PaintEventArgs(e.Graphics, Rectangle.Intersect(e.ClipRectangle, instrument.Bounds)));
                e.Graphics.Restore(state);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ConnectableInstrument instrument = this.InstrumentAt(e.Location);

            if (instrument is null)
            {
                foreach (ConnectableInstrument selected in this.instruments.Where(i => i.IsSelected()).ToList())
                {
                    selected.Deselect();
                }

                return;
            }

            SelectByPress(instrument);
            this.mouseInstrument = instrument;
            this.Capture = true;
            instrument.PerformMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ConnectableInstrument instrument = this.mouseInstrument ?? this.InstrumentAt(e.Location);

            if (instrument != this.hoverInstrument)
            {
                this.hoverInstrument?.PerformMouseLeave(EventArgs.Empty);
                this.hoverInstrument = instrument;
                this.hoverInstrument?.PerformMouseEnter(EventArgs.Empty);
                this.ResetMouseEventArgs();
            }

            if (instrument is null)
            {
                this.Cursor = Cursors.Default;
                return;
            }

            this.Cursor = instrument.GetCursor(e.Location, instrument.QueryHitPointEx(e.Location)) ?? Cursors.Default;
            instrument.PerformMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ConnectableInstrument instrument = this.mouseInstrument ?? this.InstrumentAt(e.Location);
            this.mouseInstrument = null;
            this.Capture = false;

            if (instrument is null || instrument.IsDeleted)
            {
                return;
            }

            instrument.PerformMouseUp(e);

            if (e.Button == MouseButtons.Right && !instrument.IsDeleted)
            {
                this.ShowContextMenu(instrument, e.Location);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            this.InstrumentAt(e.Location)?.PerformMouseDoubleClick(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            this.hoverInstrument?.PerformMouseHover(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.hoverInstrument?.PerformMouseLeave(e);
            this.hoverInstrument = null;
        }

        /// <summary>The wheel goes to the instrument under the mouse if it takes it, as a window message.</summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ConnectableInstrument instrument = this.InstrumentAt(e.Location);

            if (instrument is not null && instrument.HandleMouseWheel(e.Location))
            {
                IntPtr wParam = new IntPtr(unchecked((int)((uint)(short)e.Delta << 16)));
                IntPtr lParam = new IntPtr(unchecked((e.Y << 16) | (e.X & 0xFFFF)));
                this.ForwardWindowMessage(instrument, Message.Create(IntPtr.Zero, WindowMessageMouseWheel, wParam, lParam));
            }
        }

        /// <summary>
        /// Focus loss and cancel-mode messages of the layout go to the main instrument; the context-menu
        /// message that a right click in an instrument's window sends up (screen point) shows that instrument's menu.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WindowMessageKillFocus || m.Msg == WindowMessageCancelMode)
            {
                ConnectableInstrument instrument = this.MainInstrument;

                if (instrument is not null)
                {
                    this.ForwardWindowMessage(instrument, Message.Create(IntPtr.Zero, m.Msg, m.WParam, m.LParam));
                }
            }
            else if (m.Msg == WindowMessageContextMenu)
            {
                ConnectableInstrument instrument = this.InstrumentOwning(m.WParam);

                if (instrument is not null)
                {
                    this.ShowContextMenu(instrument, this.PointToClient(new Point(InstrumentManager.ReadLowWord(m.LParam), InstrumentManager.ReadHighWord(m.LParam))));
                }
            }
        }

        /// <summary>A press selects the instrument and makes it the main item; with Ctrl it joins the selection.</summary>
        private static void SelectByPress(ConnectableInstrument instrument)
        {
            bool multiSelection = (ModifierKeys & Keys.Control) != 0;

            if (instrument is not null && (!instrument.IsSelected() || (!multiSelection && !instrument.IsMainItem())))
            {
                instrument.Select(multiSelection);
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            this.dragInstrument = null;
            this.OnDragOver(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            ConnectableInstrument instrument = this.InstrumentAt(this.PointToClient(new Point(e.X, e.Y)));
            DragEventArgs args = WithKeyState(e);

            if (instrument != this.dragInstrument)
            {
                this.dragInstrument?.ConnectionObject?.DragLeave(EventArgs.Empty);
                this.dragInstrument = instrument;
                this.dragInstrument?.ConnectionObject?.DragEnter(args);
            }

            if (instrument?.ConnectionObject is null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            instrument.ConnectionObject.DragOver(args);
            e.Effect = args.Effect;
        }

        /// <summary>
        /// The drag's key state as the host's drop target gets it (buttons 1/2/16, Shift 4, Ctrl 8,
        /// Alt 32); read from the mouse and keys now where the toolkit's drag gives none (Mono's X11 drag).
        /// </summary>
        private static DragEventArgs WithKeyState(DragEventArgs e)
        {
            if (e.KeyState != 0)
            {
                return e;
            }

            MouseButtons buttons = Control.MouseButtons;
            Keys keys = Control.ModifierKeys;
            int keyState = ((buttons & MouseButtons.Left) != 0 ? 1 : 0) | ((buttons & MouseButtons.Right) != 0 ? 2 : 0) | ((buttons & MouseButtons.Middle) != 0 ? 16 : 0)
                | ((keys & Keys.Shift) != 0 ? 4 : 0) | ((keys & Keys.Control) != 0 ? 8 : 0) | ((keys & Keys.Alt) != 0 ? 32 : 0);
            return new DragEventArgs(e.Data, keyState, e.X, e.Y, e.AllowedEffect, e.Effect);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            this.dragInstrument?.ConnectionObject?.DragLeave(e);
            this.dragInstrument = null;
        }

        /// <summary>The drop goes to the connection object of the instrument under it (a right-button drop shows its menu there).</summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            ConnectableInstrument instrument = this.dragInstrument ?? this.InstrumentAt(this.PointToClient(new Point(e.X, e.Y)));
            this.dragInstrument = null;

            if (instrument?.ConnectionObject is null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            instrument.ConnectionObject.DragDrop(e);
            this.Invalidate(instrument.Bounds);
        }

        /// <summary>
        /// The host's drag detection on instrument windows: a left press on a variable label, then a move
        /// beyond the system drag size, drags what the instrument's providers give for the press point;
        /// then the sources are told the drop effect. Returns true when the move started a drag.
        /// </summary>
        private bool DetectDrag(Message m)
        {
            ConnectableInstrument instrument = this.InstrumentOwning(m.HWnd);
            Control window = Control.FromHandle(m.HWnd);

            if (instrument is null || window is null || (m.Msg == WindowMessageMouseMove && (m.WParam.ToInt64() & 1) == 0))
            {
                this.dragStart = null;
                return false;
            }

            Point point = this.PointToClient(window.PointToScreen(new Point(InstrumentManager.ReadLowWord(m.LParam), InstrumentManager.ReadHighWord(m.LParam))));

            if (m.Msg == WindowMessageLButtonDown)
            {
                this.dragStart = instrument.QueryHitPointEx(point) == InstrRegionType.VariableLabel ? point : (Point?)null;
                return false;
            }

            Size size = SystemInformation.DragSize;
            if (this.dragStart is null || new Rectangle(this.dragStart.Value.X - size.Width / 2, this.dragStart.Value.Y - size.Height / 2, size.Width, size.Height).Contains(point))
            {
                return false;
            }

            Point start = this.dragStart.Value;
            this.dragStart = null;
            instrument.QueryHitPointEx(start);
            ClipboardDataContainer data = ClipboardDataContainer.FromProvider(instrument.GetContextRelatedDragDataProvider(start));
            data.NotifyDropEffect(window.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link));
            return true;
        }

        private void ForwardWindowMessage(ConnectableInstrument instrument, Message message)
        {
            if (this.forwardingMessage)
            {
                return;
            }

            this.forwardingMessage = true;

            try
            {
                instrument.PerformWindowMessage(message);
            }
            finally
            {
                this.forwardingMessage = false;
            }
        }

        private bool IsMessageForThisLayout(IntPtr hwnd, ConnectableInstrument instrument)
        {
            if (!this.IsHandleCreated)
            {
                return false;
            }

            if (hwnd == this.Handle || instrument.IsChild(hwnd))
            {
                return true;
            }

            for (Control control = Control.FromHandle(hwnd); control is not null; control = control.Parent)
            {
                if (control == this)
                {
                    return true;
                }
            }

            return false;
        }

        private void Instrument_Modified(object sender, EventArgs e)
        {
            this.IsModified = true;
        }
    }
}
