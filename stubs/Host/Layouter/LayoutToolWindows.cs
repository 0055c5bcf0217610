// Stand-in for the host framework: the host's navigator and properties windows beside a layout.
// The navigator shows the entries of the layout's instruments; the properties window shows the
// selected instruments in a property grid as the host's (the properties their converter gives, by
// name; editors get the selected instruments) and, below it, the main instrument's quick-access objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Layouter
{
    public class NavigatorWindow : Form
    {
        private readonly LayoutWindow layout;

        public NavigatorWindow(LayoutWindow layout)
        {
            this.layout = layout;
            this.Text = "Navigator";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ClientSize = new Size(260, 400);
            this.Controls.Add(this.View);
            layout.InstrumentRemoved += this.Layout_InstrumentRemoved;
        }

        public NavigatorView View { get; } = new NavigatorView { Dock = DockStyle.Fill };

        /// <summary>Shows an entry for each instrument of the layout.</summary>
        public void ShowInstruments()
        {
            this.View.Nodes.Clear();
            foreach (ConnectableInstrument instrument in this.layout.Instruments)
            {
                INavigatorInfo info = this.layout.GetNavigatorInfo(instrument);
                if (info != null)
                {
                    this.View.AddRoot(info);
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.ShowInstruments();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.layout.InstrumentRemoved -= this.Layout_InstrumentRemoved;
            }

            base.Dispose(disposing);
        }

        /// <summary>A deleted instrument's entry leaves the navigator.</summary>
        private void Layout_InstrumentRemoved(object sender, EventArgs e)
        {
            this.ShowInstruments();
        }
    }

    public class PropertiesWindow : Form
    {
        private readonly LayoutWindow layout;
        private readonly System.Windows.Forms.PropertyGrid instrumentGrid = new InstrumentPropertyGrid { Dock = DockStyle.Fill, PropertySort = PropertySort.Alphabetical };
        private readonly System.Windows.Forms.PropertyGrid quickAccessGrid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Bottom, Height = 150, ToolbarVisible = false };
        private IList<QuickAccessBase> quickAccess = new List<QuickAccessBase>();
        private ConnectableInstrument quickAccessInstrument;

        public PropertiesWindow(LayoutWindow layout)
        {
            this.layout = layout;
            this.Text = "Properties";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ClientSize = new Size(320, 560);
            this.Controls.Add(this.instrumentGrid);
            this.Controls.Add(this.quickAccessGrid);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (ConnectableInstrument instrument in this.layout.Instruments)
            {
                instrument.SelectionChanged += this.Instrument_SelectionChanged;
                instrument.ObjectChanged += this.Instrument_ObjectChanged;
            }

            this.ShowSelection();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ConnectableInstrument instrument in this.layout.Instruments)
                {
                    instrument.SelectionChanged -= this.Instrument_SelectionChanged;
                    instrument.ObjectChanged -= this.Instrument_ObjectChanged;
                }

                this.DisposeQuickAccess();
            }

            base.Dispose(disposing);
        }

        /// <summary>The selected instruments in the grid; the main instrument's quick access below.</summary>
        private void ShowSelection()
        {
            this.instrumentGrid.SelectedObjects = this.layout.Instruments.Where(i => i.IsSelected()).Cast<object>().ToArray();
            ConnectableInstrument main = this.layout.MainInstrument;
            if (main != this.quickAccessInstrument)
            {
                this.DisposeQuickAccess();
                this.quickAccessInstrument = main;
                this.quickAccess = main == null ? new List<QuickAccessBase>() : this.layout.CreateQuickAccess(main);
                foreach (QuickAccessBase item in this.quickAccess)
                {
                    item.PropertyChanged += (s, e) => this.quickAccessGrid.Refresh();
                }

                this.quickAccessGrid.SelectedObjects = this.quickAccess.Cast<object>().ToArray();
            }
        }

        private void DisposeQuickAccess()
        {
            this.quickAccessGrid.SelectedObjects = new object[0];
            foreach (QuickAccessBase item in this.quickAccess)
            {
                item.Dispose();
            }

            this.quickAccess = new List<QuickAccessBase>();
            this.quickAccessInstrument = null;
        }

        private void Instrument_SelectionChanged(object sender, EventArgs e)
        {
            this.ShowSelection();
        }

        private void Instrument_ObjectChanged(object sender, EventArgs e)
        {
            this.instrumentGrid.Refresh();
            this.quickAccessGrid.Refresh();
        }

        /// <summary>
        /// The host's grid, sorted by name (the plain grid's categories drop a property named like its
        /// category), whose editors get the selected instruments, an object[], as the context instance.
        /// </summary>
        private sealed class InstrumentPropertyGrid : System.Windows.Forms.PropertyGrid
        {
            /// <summary>
            /// The tab type asked for is ignored, so every tab the grid creates through this method
            /// is a SelectionTab.
            /// </summary>
            protected override PropertyTab CreatePropertyTab(Type tabType) => new SelectionTab(this);
        }

        /// <summary>The properties that the instrument's converter gives, each handing its editor the selection.</summary>
        private sealed class SelectionTab : System.Windows.Forms.PropertyGridInternal.PropertiesTab
        {
            private readonly System.Windows.Forms.PropertyGrid grid;

            public SelectionTab(System.Windows.Forms.PropertyGrid grid)
            {
                this.grid = grid;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
            {
                return new PropertyDescriptorCollection(base.GetProperties(context, component, attributes).Cast<PropertyDescriptor>().Select(p => new SelectionProperty(p, this.grid)).ToArray());
            }
        }

        /// <summary>The instrument's property as it is, but for its editor.</summary>
        private sealed class SelectionProperty : PropertyDescriptor
        {
            private readonly PropertyDescriptor property;
            private readonly System.Windows.Forms.PropertyGrid grid;

            public SelectionProperty(PropertyDescriptor property, System.Windows.Forms.PropertyGrid grid)
                : base(property)
            {
                this.property = property;
                this.grid = grid;
            }

            public override Type ComponentType => this.property.ComponentType;

            public override bool IsReadOnly => this.property.IsReadOnly;

            public override Type PropertyType => this.property.PropertyType;

            public override TypeConverter Converter => this.property.Converter;

            public override bool CanResetValue(object component) => this.property.CanResetValue(component);

            public override object GetValue(object component) => this.property.GetValue(component);

            public override void ResetValue(object component) => this.property.ResetValue(component);

            public override void SetValue(object component, object value) => this.property.SetValue(component, value);

            public override bool ShouldSerializeValue(object component) => this.property.ShouldSerializeValue(component);

            public override object GetEditor(Type editorBaseType) => this.property.GetEditor(editorBaseType) is UITypeEditor editor ? new SelectionEditor(editor, this.grid) : null;
        }

        /// <summary>Runs the property's editor with the grid's selected objects as the context instance.</summary>
        private sealed class SelectionEditor : UITypeEditor, ITypeDescriptorContext
        {
            private readonly UITypeEditor editor;
            private readonly System.Windows.Forms.PropertyGrid grid;
            private ITypeDescriptorContext context;

            public SelectionEditor(UITypeEditor editor, System.Windows.Forms.PropertyGrid grid)
            {
                this.editor = editor;
                this.grid = grid;
            }

            public IContainer Container => this.context.Container;

            /// <summary>
            /// With no instrument selected this is an empty array, and with one it is an array of
            /// length one rather than the instrument itself.
            /// </summary>
            public object Instance => this.grid.SelectedObjects;

            public PropertyDescriptor PropertyDescriptor => this.context.PropertyDescriptor;

            /// <summary>
            /// Only EditValue hands the wrapped editor this object as its context; the edit style,
            /// paint support and painting calls pass the grid's own context on unchanged.
            /// </summary>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => this.editor.GetEditStyle(context);

            public override bool GetPaintValueSupported(ITypeDescriptorContext context) => this.editor.GetPaintValueSupported(context);

            public override void PaintValue(PaintValueEventArgs e) => this.editor.PaintValue(e);

            /// <summary>
            /// The grid's context is kept so that Container, PropertyDescriptor, the change
            /// notifications and GetService can forward to it; until the first EditValue call it is
            /// null, so those members throw a NullReferenceException.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                this.context = context;
                return this.editor.EditValue(this, provider, value);
            }

            public bool OnComponentChanging() => this.context.OnComponentChanging();

            public void OnComponentChanged() => this.context.OnComponentChanged();

            public object GetService(Type serviceType) => this.context.GetService(serviceType);
        }
    }
}
