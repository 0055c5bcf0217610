using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Provides the needed color brushes.
/// </summary>
public class BrushProvider : IDisposable
{
	private readonly ColorProvider colorProvider;

	/// <summary>Initializes a new instance of the <see cref="BrushProvider"/> class.</summary>
	public BrushProvider(ColorProvider colorProvider)
	{
		this.colorProvider = colorProvider;
		Init();
	}

	/// <summary>A solid brush colored with BitHighSelected.</summary>
	public Brush BitHighSelected { get; private set; }

	/// <summary>A solid brush colored with BitHighUnselected.</summary>
	public Brush BitHighUnselected { get; private set; }

	/// <summary>A solid brush colored with BitLowSelected.</summary>
	public Brush BitLowSelected { get; private set; }

	/// <summary>A solid brush colored with BitLowUnselected.</summary>
	public Brush BitLowUnselected { get; private set; }

	/// <summary>A solid brush colored with BitTextSelected.</summary>
	public Brush BitTextSelected { get; private set; }

	/// <summary>A solid brush colored with BitTextUnselected.</summary>
	public Brush BitTextUnselected { get; private set; }

	/// <summary>A solid brush colored with ControlBackground.</summary>
	public Brush ControlBackground { get; private set; }

	/// <summary>A solid brush colored with DisabledBackgroundSelected.</summary>
	public Brush DisabledBackgroundSelected { get; private set; }

	/// <summary>A solid brush colored with DisabledBackgroundUnselected.</summary>
	public Brush DisabledBackgroundUnselected { get; private set; }

	/// <summary>A solid brush colored with DisabledLeftUp.</summary>
	public Brush DisabledLeftUp { get; private set; }

	/// <summary>A solid brush colored with DisabledRightDown.</summary>
	public Brush DisabledRightDown { get; private set; }

	/// <summary>A solid brush colored with HeaderGradientBegin.</summary>
	public Brush HeaderGradientBegin { get; private set; }

	/// <summary>A solid brush colored with HeaderText.</summary>
	public Brush HeaderText { get; private set; }

	/// <summary>A solid brush colored with ReadOnlySelected.</summary>
	public Brush ReadOnlySelected { get; private set; }

	/// <summary>A solid brush colored with ReadOnlyUnselected.</summary>
	public Brush ReadOnlyUnselected { get; private set; }

	/// <summary>A solid brush colored with TextSelected.</summary>
	public Brush TextSelected { get; private set; }

	/// <summary>A solid brush colored with TextUnselected.</summary>
	public Brush TextUnselected { get; private set; }

	/// <summary>
	/// Initialize the brushes using <see cref="ColorProvider"/> interface.
	/// </summary>
	/// <remarks>
	/// Call this method when you have updated the colors using the <see cref="ColorProvider"/>
	/// interface.
	/// </remarks>
	public void Init()
	{
		// Old brushes are released first so repeated calls do not leak GDI handles.
		DisposeAllBrushes();
		BitLowSelected = new SolidBrush(colorProvider.BitLowSelected);
		BitHighSelected = new SolidBrush(colorProvider.BitHighSelected);
		BitTextSelected = new SolidBrush(colorProvider.BitTextSelected);
		BitLowUnselected = new SolidBrush(colorProvider.BitLowUnselected);
		BitHighUnselected = new SolidBrush(colorProvider.BitHighUnselected);
		BitTextUnselected = new SolidBrush(colorProvider.BitTextUnselected);
		HeaderGradientBegin = new SolidBrush(colorProvider.HeaderGradientBegin);
		TextSelected = new SolidBrush(colorProvider.TextSelected);
		TextUnselected = new SolidBrush(colorProvider.TextUnselected);
		HeaderText = new SolidBrush(colorProvider.HeaderText);
		ReadOnlySelected = new SolidBrush(colorProvider.ReadOnlySelected);
		ReadOnlyUnselected = new SolidBrush(colorProvider.ReadOnlyUnselected);
		DisabledLeftUp = new SolidBrush(colorProvider.DisabledLeftUp);
		DisabledRightDown = new SolidBrush(colorProvider.DisabledRightDown);
		DisabledBackgroundSelected = new SolidBrush(colorProvider.DisabledBackgroundSelected);
		DisabledBackgroundUnselected = new SolidBrush(colorProvider.DisabledBackgroundUnselected);
		// Only the colors listed here get a brush; other ColorProvider colors are drawn without
		// one from this class.
		ControlBackground = new SolidBrush(colorProvider.ControlBackground);
	}

	/// <inheritdoc/>
	public void Dispose()
	{
		// Brushes are disposed but the properties keep their references, so they must not be used
		// after disposal.
		DisposeAllBrushes();
	}

	/// <summary>Disposes all brushes.</summary>
	private void DisposeAllBrushes()
	{
		// Null checks cover the first Init, when no brush exists yet.
		BitLowSelected?.Dispose();
		BitHighSelected?.Dispose();
		BitTextSelected?.Dispose();
		BitLowUnselected?.Dispose();
		BitHighUnselected?.Dispose();
		BitTextUnselected?.Dispose();
		HeaderGradientBegin?.Dispose();
		TextSelected?.Dispose();
		TextUnselected?.Dispose();
		HeaderText?.Dispose();
		ReadOnlySelected?.Dispose();
		ReadOnlyUnselected?.Dispose();
		DisabledLeftUp?.Dispose();
		DisabledRightDown?.Dispose();
		DisabledBackgroundSelected?.Dispose();
		DisabledBackgroundUnselected?.Dispose();
		ControlBackground?.Dispose();
	}
}
