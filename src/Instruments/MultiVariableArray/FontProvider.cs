using System.Drawing;
using System.Runtime.Serialization;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Provides the fonts that should be used to paint the control.
/// </summary>
[Serializable]
public class FontProvider : ISerializable, IDeserializationCallback, IDisposable
{
    private readonly IGlobalFontAccess globalFonts;
    /// <summary>
    /// Fixed size, not scaled with the global fonts; owned here.
    /// </summary>
    private readonly Font bitFont = new Font("Arial", 6.5f, FontStyle.Regular);

    /// <remarks>The argument globalFonts must not be null.</remarks>
    public FontProvider(IGlobalFontAccess globalFonts)
    {
        this.globalFonts = globalFonts;
        InitFontProvider();
    }

    /// <summary>
    /// The event subscription and caption font are not set up here.
    /// </summary>
    protected FontProvider(SerializationInfo info, StreamingContext context)
    {
        // Read under the same name GetObjectData stores it with.
        globalFonts = info.GetValue<IGlobalFontAccess>("GlobalFonts");
    }

    internal event EventHandler FontChanged;

    /// <summary>
    /// Informs the subscriber that the font change ist completed and the control should be resizied.
    /// </summary>
    internal event EventHandler FontChangedCompleted;

    internal event EventHandler Initialized;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for cell bits.
    /// </summary>
    public Font BitFont => bitFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for header text.
    /// </summary>
    public Font ColHeaderFont => globalFonts.TextFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for the control caption.
    /// </summary>
    public Font ControlCaptionFont { get; private set; }

    /// <summary>
    /// Gets the <see cref="Font"/> to use for label text.
    /// </summary>
    public Font LabelFont => globalFonts.TextFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for numeric in-place editing.
    /// </summary>
    public Font NumericInputFont => globalFonts.NumericOutputFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for numeric in-place output.
    /// </summary>
    public Font NumericOutputFont => globalFonts.NumericOutputFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for row text.
    /// </summary>
    public Font RowHeaderFont => globalFonts.TextFont;

    /// <summary>
    /// Gets the <see cref="Font"/> to use for scale text.
    /// </summary>
    public Font ScaleFont => ControlCaptionFont;

    public void Dispose()
    {
        if (globalFonts != null)
        {
            globalFonts.GlobalFontChanged -= GlobalFonts_FontChanged;
        }

        // The caption font is created and owned here; the global fonts are not disposed.
        ControlCaptionFont?.Dispose();
    }

    /// <summary>
    /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
    /// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
    /// <formalPara>
    /// <legacyBold>Version 1:</legacyBold>
    /// This version adds save "1" an as integer and the current <see cref="IGlobalFontAccess"/> object to the serialized <see cref="FontProvider"/> instance.
    /// </formalPara>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("FontProviderVersion", 1);
        info.AddValue("GlobalFonts", globalFonts);
    }

    /// <inheritdoc />
    public void OnDeserialization(object sender)
    {
        // Only the caption font is rebuilt after deserialization; the global font change
        // subscription is added through OnInitialized.
        UpdateControlCaptionFont();
    }

    /// <summary>
    /// The subscription is added on each call, so calling this twice handles each global font
    /// change twice.
    /// </summary>
    internal void OnInitialized()
    {
        InitFontProvider();
        Initialized?.Invoke(this, EventArgs.Empty);
    }

    internal void Update()
    {
        UpdateControlCaptionFont();
        // Size dependent consumers run on FontChangedCompleted, after every FontChanged handler
        // has seen the new fonts.
        FontChanged?.Invoke(this, EventArgs.Empty);
        FontChangedCompleted?.Invoke(this, EventArgs.Empty);
    }

    internal void UpdateControlCaptionFont()
    {
        // The previous caption font is released before it is replaced.
        ControlCaptionFont?.Dispose();

        // Two points smaller than the text font but never below 2; for example a 9 point text font
        // gives a 7 point caption, a 3 point one gives 2.
        ControlCaptionFont = new Font(globalFonts.TextFont.FontFamily, Math.Max(2, globalFonts.TextFont.Size - 2), globalFonts.TextFont.Style, globalFonts.TextFont.Unit, globalFonts.TextFont.GdiCharSet, globalFonts.TextFont.GdiVerticalFont);
    }

    /// <summary>
    /// Handles the change of the global font at runtime.
    /// </summary>
    private void GlobalFonts_FontChanged(object sender, EventArgs e)
    {
        // Update already raises both events, so each global font change notifies subscribers
        // twice.
        Update();
        FontChanged?.Invoke(this, EventArgs.Empty);
        FontChangedCompleted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Subscribes to events of the <see cref="IGlobalFontAccess"/> instance.
    /// </summary>
    private void InitFontProvider()
    {
        globalFonts.GlobalFontChanged += GlobalFonts_FontChanged;
        UpdateControlCaptionFont();
    }
}
