// Stand-in for the host framework: the host's navigator and properties windows beside a layout.
// The navigator shows the entries of the layout's instruments; the properties window shows the
// selected instruments in a plain property grid and, below it, the main instrument's quick-access
// objects.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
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
    }

    public class PropertiesWindow : Form
    {
        private readonly LayoutWindow layout;
        private readonly System.Windows.Forms.PropertyGrid instrumentGrid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill };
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
    }
}
