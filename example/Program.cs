// Does the host's part: a layout window with a variable array instrument whose rows show
// in-memory platform variables. See README.md.
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Common.DataTypes;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Layouter;

internal static class Program
{
    /// <summary>
    /// Windows Forms and COM interop need the main thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        VariablePlatform platform = VariablePlatform.Default;

        // Its range is 0 to 8000, so the starting value of 2500 set below falls inside it.
        PlatformVariable speed = platform.AddVariable("Model/Engine/Speed", BaseType.Double, 0, 8000, "rpm");
        speed.Description = "Engine speed";
        PlatformVariable enabled = platform.Add(new PlatformVariable("Model/Engine/Enabled") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcBitVariable, Min = 0, Max = 1 });
        PlatformVariable flags = platform.AddVariable("Model/Engine/Flags", BaseType.Double, 0, 255);
        PlatformVariable label = platform.Add(new PlatformVariable("Model/Engine/Label") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcString });
        // The range 0 to 2 matches the three enumeration entries filled in next, one for each
        // index.
        PlatformVariable gear = platform.Add(new PlatformVariable("Model/Gearbox/Gear") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcEnumeration, Min = 0, Max = 2 });
        gear.EnumerationValues[0] = "Neutral";
        gear.EnumerationValues[1] = "First";
        gear.EnumerationValues[2] = "Second";

        // Values are set before the instrument is connected, so every row starts with a known
        // value: the gear row starts at 1, which is the "First" entry.
        speed.Value = 2500.0;
        enabled.Value = 1.0;
        flags.Value = 5.0;
        label.Value = "Test bench";
        gear.Value = 1.0;

        using (LayoutWindow window = new LayoutWindow("Example") { Text = "Variable array", ClientSize = new Size(620, 300) })
        {
            VariableArrayInstrument instrument = new VariableArrayInstrument();
            window.AddInstrument(instrument, new Rectangle(10, 10, 600, 280));
            instrument.ConnectionObject.ConnectWithVariables(new IVaVariableInfo[] { speed, enabled, flags, label, gear }.ToVariableInfos());

            // Array.IndexOf returns -1 when the switch is absent, so the flag may appear at any
            // position among the arguments.
            if (Array.IndexOf(args, "--save-load") >= 0)
            {
                // Saves the instrument with the layout and loads it back, as the host does when a
                // layout is saved and opened again.
                byte[] saved = window.SaveInstrument(instrument);
                // Deleting before loading leaves the window with only the copy rebuilt from the
                // saved bytes, not with both.
                instrument.Delete();
                window.LoadInstrument(saved);
            }

            // The host's navigator, properties and variable browser windows beside the layout.
            using (NavigatorWindow navigator = new NavigatorWindow(window))
            using (PropertiesWindow properties = new PropertiesWindow(window))
            using (VariableBrowserWindow variables = new VariableBrowserWindow(window))
            {
                // Placement waits for Shown, when the window's screen bounds are final; each tool
                // window is placed from the one before it, and passing the window as owner keeps
                // them above it.
                window.Shown += (sender, e) =>
                {
                    navigator.Location = new Point(window.Right, window.Top);
                    navigator.Show(window);
                    properties.Location = new Point(navigator.Right, window.Top);
                    properties.Show(window);
                    variables.Location = new Point(window.Left, window.Bottom);
                    variables.Show(window);
                };
                // Run blocks until the window closes; the using blocks then dispose the tool
                // windows before the layout window.
                Application.Run(window);
            }
        }
    }
}
