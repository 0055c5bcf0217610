using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Provides the needed pens.
/// </summary>
public class PenProvider : IDisposable
{
    private readonly ColorProvider colors;

    /// <summary>Initializes a new instance of the <see cref="PenProvider"/> class.</summary>
    public PenProvider(ColorProvider colors)
    {
        this.colors = colors;
        Init();
    }

    /// <summary>
    /// Gets the pen used for cell borders.
    /// </summary>
    public Pen CellBorder { get; private set; }

    /// <summary>
    /// Gets the pen used for the pattern for the disabled signs with the color <see cref="CellBorder"/>.
    /// </summary>
    public Pen DisabledCross { get; private set; }

    /// <summary>
    /// Gets the pen used for focus borders.
    /// </summary>
    public Pen FocusBorder { get; private set; }

    /// <summary>
    /// Gets the pen used for dark header separators.
    /// </summary>
    public Pen HeaderSeparatorDark { get; private set; }

    /// <summary>
    /// Gets the pen used for light header separators.
    /// </summary>
    public Pen HeaderSeparatorLight { get; private set; }

    /// <summary>
    /// Initialize the brushes using <see cref="ColorProvider"/> interface.
    /// </summary>
    /// <remarks>
    /// Call this method when you have updated the colors using the <see cref="ColorProvider"/>
    /// interface.
    /// </remarks>
    public void Init()
    {
        // Old pens are released first so repeated calls do not leak GDI handles.
        DisposeAllPens();

        HeaderSeparatorLight = new(colors.HeaderSeparatorLight);
        HeaderSeparatorDark = new(colors.HeaderSeparatorDark);
        CellBorder = new(colors.CellBorder);
        FocusBorder = new(colors.FocusBorder);
        // Same color as the cell border but a separate pen, so it can be styled without changing
        // the cell border.
        DisabledCross = new(colors.CellBorder);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        DisposeAllPens();
    }

    /// <summary>Disposes all pens.</summary>
    private void DisposeAllPens()
    {
        HeaderSeparatorLight?.Dispose();
        HeaderSeparatorDark?.Dispose();
        CellBorder?.Dispose();
        FocusBorder?.Dispose();
        DisabledCross?.Dispose();
    }
}
