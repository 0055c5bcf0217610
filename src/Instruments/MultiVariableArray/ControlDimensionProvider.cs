using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Provides the necessary dimensions for controls.
/// </summary>
public class ControlDimensionProvider
{
    private readonly ComboBox combobox;
    private readonly FontProvider fontProvider;
    private readonly TextBox textbox;

    /// <remarks>The argument fontProvider must not be null.</remarks>
    public ControlDimensionProvider(FontProvider fontProvider)
    {
        this.fontProvider = fontProvider;
        // These controls are never shown; they exist only to read their preferred heights.
        textbox = new TextBox();
        combobox = new ComboBox();

        // Until the font provider signals initialization, the measured sizes use the default font.
        this.fontProvider.Initialized += FontProviderInitialized;
    }

    /// <summary>
    /// Gets the height of one glyph of the (right) arrow.
    /// </summary>
    public int ComboBoxGlyphHeight => combobox.PreferredHeight - 2 * SystemInformation.Border3DSize.Height;

    /// <summary>
    /// Gets the width of one glyph of the (right) arrow.
    /// </summary>
    public int ComboBoxGlyphWidth => SystemInformation.VerticalScrollBarWidth;

    /// <summary>
    /// Gets the height of the in-place edit text box.
    /// </summary>
    public int TextBoxHeight => textbox.PreferredHeight;

    /// <summary>
    /// Initializes the dimensions contained in this provider.
    /// </summary>
    public void Initialize()
    {
    }

    /// <summary>
    /// Handles the initialization of the provider.
    /// </summary>
    private void FontProviderInitialized(object sender, EventArgs e)
    {
        // Edits and outputs share the numeric output font, so editor heights match the displayed
        // values.
        textbox.Font = fontProvider.NumericInputFont;
        combobox.Font = fontProvider.NumericInputFont;
        // Only the first initialization is handled; later font changes do not update these
        // controls.
        fontProvider.Initialized -= FontProviderInitialized;
    }
}
