using System.Drawing;
using System.Runtime.Serialization;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Provides the colors that should be used to paint the control.
/// </summary>
[Serializable]
public class ColorProvider : ISerializable, IDeserializationCallback, IDisposable
{
    /// <summary>
    /// Not owned here; only the event subscription on it is released in Dispose.
    /// </summary>
    private readonly IControlColorProvider outerColProv;

    /// <remarks>The argument outerColProv must not be null.</remarks>
    public ColorProvider(IControlColorProvider outerColProv)
    {
        // Must be set before subscribing, since the subscription casts this field.
        this.outerColProv = outerColProv;
        InitColorProvider();
    }

    /// <summary>
    /// The event subscription is not made here; OnDeserialization adds it once the whole graph is
    /// restored.
    /// </summary>
    protected ColorProvider(SerializationInfo info, StreamingContext context)
    {
        // Read under the same name GetObjectData stores it with.
        outerColProv = info.GetValue<IControlColorProvider>(nameof(IControlColorProvider));
    }

    /// <summary>
    /// Raised whenever the outer provider signals a color change; listeners rebuild their brushes
    /// and pens from it.
    /// </summary>
    public event EventHandler ColorsChanged;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for "high" list cell bits in a selected cell.
    /// </summary>
    public Color BitHighSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for "high" list cell bits in an unselected cell.
    /// </summary>
    public Color BitHighUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for "low" list cell bits in a selected cell.
    /// </summary>
    public Color BitLowSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for "low" list cell bits in an unselected cell.
    /// </summary>
    public Color BitLowUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for text in list cells bits in a selected cell.
    /// </summary>
    public Color BitTextSelected => outerColProv.ForegroundSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for text in list cells bits in an unselected cell.
    /// </summary>
    public Color BitTextUnselected => outerColProv.Foreground;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for cell borders.
    /// </summary>
    public Color CellBorder => outerColProv.ControlDark;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the control's background.
    /// </summary>
    public Color ControlBackground => outerColProv.Background;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the disabled area in selected cells.
    /// </summary>
    public Color DisabledBackgroundSelected => outerColProv.BackgroundDisabledSel;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the disabled area in unselected cells.
    /// </summary>
    public Color DisabledBackgroundUnselected => outerColProv.BackgroundDisabledUnsel;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the disabled area in selected cells left up.
    /// </summary>
    public Color DisabledLeftUp => outerColProv.ForegroundDisabledLeftUpSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the disabled area in unselected cells left up.
    /// </summary>
    public Color DisabledLeftUpUnSelected => outerColProv.ForegroundDisabledLeftUpUnSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the disabled area in unselected cells right down.
    /// </summary>
    public Color DisabledRightDown => outerColProv.ForegroundDisabledRightDown;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for focus borders.
    /// </summary>
    public Color FocusBorder => outerColProv.FocusBorder;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the beginning part of header gradients.
    /// </summary>
    public Color HeaderGradientBegin => outerColProv.BackgroundLight;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ending part of header gradients.
    /// </summary>
    public Color HeaderGradientEnd => outerColProv.Background;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the middle part of header gradients.
    /// </summary>
    public Color HeaderGradientMiddle => outerColProv.Background;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for dark header separators.
    /// </summary>
    public Color HeaderSeparatorDark => outerColProv.ControlDark;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for light header separators.
    /// </summary>
    public Color HeaderSeparatorLight => outerColProv.ControlLight;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for header text.
    /// </summary>
    public Color HeaderText => outerColProv.Foreground;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the beginning part of header hot tracking border gradients.
    /// </summary>
    public Color HotTrackingBorderBegin => outerColProv.HotTracking;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ending part of header hot tracking border gradients.
    /// </summary>
    public Color HotTrackingBorderEnd => outerColProv.HotTracking;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the overflow separator in a selected cell.
    /// </summary>
    public Color OverflowSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the overflow separator in an unselected cell.
    /// </summary>
    public Color OverflowUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the preselection area in selected cells.
    /// </summary>
    public Color PreSelectionSelected => outerColProv.BackgroundPreselectionSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the preselection area in unselected cells.
    /// </summary>
    public Color PreSelectionUnselected => outerColProv.BackgroundPreselectionUnselected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the proposed active indicator area in a selected cell.
    /// </summary>
    public Color ProposedActiveSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the proposed active indicator area in an unselected cell.
    /// </summary>
    public Color ProposedActiveUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the proposed changed indicator area in a selected cell.
    /// </summary>
    public Color ProposedChangedSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the proposed changed indicator area in an unselected cell.
    /// </summary>
    public Color ProposedChangedUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for readonly text in a selected cell.
    /// </summary>
    public Color ReadOnlySelected => outerColProv.ForegroundReadonly;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for readonly text in an unselected cell.
    /// </summary>
    public Color ReadOnlyUnselected => outerColProv.ForegroundReadonly;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ref page active indicator area in a selected cell.
    /// </summary>
    public Color RefPageActiveSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ref page active indicator area in an unselected cell.
    /// </summary>
    public Color RefPageActiveUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ref page forced indicator area in a selected cell.
    /// </summary>
    public Color RefPageForcedSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ref page forced indicator area in an unselected cell.
    /// </summary>
    public Color RefPageForcedUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the beginning part of cell selection gradients.
    /// </summary>
    public Color SelectionGradientBegin => outerColProv.BackgroundSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the ending part of cell selection gradients.
    /// </summary>
    public Color SelectionGradientEnd => outerColProv.BackgroundSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency down indicator area in a selected cell.
    /// </summary>
    public Color TendencyDownSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency down indicator area in an unselected cell.
    /// </summary>
    public Color TendencyDownUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency equal indicator area in a selected cell.
    /// </summary>
    public Color TendencyEqualSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency equal indicator area in an unselected cell.
    /// </summary>
    public Color TendencyEqualUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency not equal indicator area in a selected cell.
    /// </summary>
    public Color TendencyNotEqualSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency not equal indicator area in an unselected cell.
    /// </summary>
    public Color TendencyNotEqualUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency up indicator area in a selected cell.
    /// </summary>
    public Color TendencyUpSelected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the tendency up indicator area in an unselected cell.
    /// </summary>
    public Color TendencyUpUnselected => outerColProv.HighSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for text in a selected cell.
    /// </summary>
    public Color TextSelected => outerColProv.ForegroundSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for text in an unselected cell.
    /// </summary>
    public Color TextUnselected => outerColProv.Foreground;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the underflow separator in a selected cell.
    /// </summary>
    public Color UnderflowSelected => outerColProv.LowSelected;

    /// <summary>
    /// Gets the <see cref="Color"/> to use for the underflow separator in an unselected cell.
    /// </summary>
    public Color UnderflowUnselected => outerColProv.LowSelected;

    /// <summary>
    /// Unsubscribing keeps the outer provider from holding this instance alive through its event.
    /// </summary>
    public void Dispose()
    {
        if (outerColProv != null)
        {
            ((IControlColorProviderEvents)outerColProv).ColorChanged -= OuterColorsChanged;
        }
    }

    /// <summary>
    /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
    /// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
    /// <formalPara>
    /// <legacyBold>Version 1:</legacyBold>
    /// This version adds save "1" an as integer and the current <see cref="IControlColorProvider"/> object to the serialized <see cref="ColorProvider"/> instance.
    /// </formalPara>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Version mark for the stored layout; the outer provider follows it.
        info.AddValue("ColorProviderVersion", 1);
        info.AddValue(nameof(IControlColorProvider), outerColProv);
    }

    /// <inheritdoc />
    public void OnDeserialization(object sender)
    {
        // Restores the event subscription the deserializing constructor skipped.
        InitColorProvider();
    }

    /// <summary>
    /// Subscribes to events of the <see cref="IControlColorProvider"/> instance.
    /// </summary>
    private void InitColorProvider()
    {
        ((IControlColorProviderEvents)outerColProv).ColorChanged += OuterColorsChanged;
    }

    /// <summary>
    /// Handles the change of the colors from outside the component.
    /// </summary>
    private void OuterColorsChanged(object sender, EventArgs e)
    {
        // The sender is replaced by this instance, so subscribers never see the outer provider.
        ColorsChanged?.Invoke(this, EventArgs.Empty);
    }
}
