using System;
using System.Drawing;
using System.Linq;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Layouter;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// Does the host's part for a test, as the example does: a layout window with one variable
    /// array instrument, whose rows are connected to in-memory platform variables.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public TestHost(params string[] paths)
        {
            this.Platform = new VariablePlatform();
            this.Window = new LayoutWindow { Width = 640, Height = 400 };
            this.Window.ClientComponents.Register<IVaVariableAccessManager>(new VariableAccessManager(this.Platform));
            this.Window.Show();
            this.Instrument = new VariableArrayInstrument();
            this.Window.AddInstrument(this.Instrument, new Rectangle(10, 10, 500, 300));

            if (paths.Length > 0)
            {
                this.Connect(paths.Select(p => this.Platform.GetVariable(p) ?? this.Platform.AddVariable(p, min: 0, max: 100, unit: "V")).ToArray());
            }
        }

        public VariablePlatform Platform { get; }

        public LayoutWindow Window { get; }

        public VariableArrayInstrument Instrument { get; }

        public VariableArrayConnectionObject ConnectionObject => (VariableArrayConnectionObject)this.Instrument.ConnectionObject;

        /// <summary>Connects the variables as rows, as a drop from the host's variable browser does.</summary>
        public void Connect(params IVaVariableInfo[] variables)
        {
            this.ConnectionObject.ConnectWithVariables(variables.ToVariableInfos());
        }

        public VariableRow Row(int index) => (VariableRow)this.Instrument.Rows[index];

        public void Dispose()
        {
            this.Window.Dispose();
        }
    }
}
