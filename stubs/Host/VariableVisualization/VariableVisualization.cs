// Stand-in for the host framework: the visualization a value cell hosts. It draws the variable's
// display string, opens an editing control for input and writes the entered value through the
// variable manager, raising the begin / value / end events of a user's value change.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Common;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.VariableVisualization
{
    public class VariableVisualization : IVariableVisualization, IInstrumentMouseInputReceiver, IMouseInputReceiver, IDisposable
    {
        private readonly VariableManagerBase variableManager;
        private Rectangle position;
        private RangeCheckState rangeCheckState;
        private Font font;
        private readonly Func<IEnumerable<string>> choicesProvider;
        private readonly VariableManagerBase.ValueConversionModeChangedEventHandler conversionModeChanged;
        private bool disposed;

        /// <summary>
        /// Creates the visualization of a variable. With <paramref name="choices"/> (the texts of an
        /// enumeration variable) it is a combo box, otherwise a text box with a spin button.
        /// </summary>
        public VariableVisualization(VariableManagerBase variableManager, IEnumerable<string> choices = null)
        {
            this.variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            CurrentControlRenderer = CreateRenderer(choices?.ToList());
            variableManager.DisplayStringChanged += OnDisplayStringChanged;
        }

        /// <summary>
        /// Creates the visualization of a variable whose choices are asked for again whenever the
        /// variable or the conversion mode changes (combo box while there are choices, otherwise a
        /// text box with a spin button).
        /// </summary>
        public VariableVisualization(VariableManagerBase variableManager, Func<IEnumerable<string>> choicesProvider)
            : this(variableManager, choicesProvider?.Invoke())
        {
            this.choicesProvider = choicesProvider;
            if (choicesProvider != null)
            {
                conversionModeChanged = mode => UpdateRenderer();
                variableManager.VariableChanged += OnVariableChanged;
                variableManager.ValueConversionModeChanged += conversionModeChanged;
            }
        }

        public event EventHandler BeginValueChangeByUserInput;

        public event EventHandler ValueChangedByUserInput;

        public event EventHandler EndValueChangeByUserInput;

        /// <summary>The renderer of the visualization: text box with spin button, or combo box.</summary>
        public ControlRenderer CurrentControlRenderer { get; private set; }

        /// <summary>The host window (the cell), which also parents the editing controls.</summary>
        public IParentWindow ParentWindow { get; set; }

        /// <summary>The open editing control, or null.</summary>
        public Control EditingControl { get; private set; }

        public Rectangle Position
        {
            get => position;
            set => position = value;
        }

        public Font Font
        {
            get => font ?? Control.DefaultFont;
            set
            {
                font = value;
                if (EditingControl != null && value != null)
                {
                    EditingControl.Font = value;
                }

                Invalidate();
            }
        }

        public Color OverflowColor { get; set; } = Color.Red;

        public Color UnderflowColor { get; set; } = Color.Red;

        public Color HotTrackColorBegin { get; set; } = SystemColors.HotTrack;

        public Color HotTrackColorEnd { get; set; } = SystemColors.Highlight;

        public Color ForegroundLeftUp { get; set; } = SystemColors.ControlLightLight;

        public Color ForegroundRightDown { get; set; } = SystemColors.ControlDark;

        public RangeCheckState RangeCheckState
        {
            get => rangeCheckState;
            set
            {
                if (rangeCheckState != value)
                {
                    rangeCheckState = value;
                    Invalidate();
                }
            }
        }

        public int PreferredHeight => TextRenderer.MeasureText("0", Font).Height + 4;

        public int PreferredWidth => TextRenderer.MeasureText(DisplayString.Length > 0 ? DisplayString : "0", Font).Width + CurrentControlRenderer.ButtonWidth + 8;

        /// <summary>The display string of the variable (its value as text in the current format).</summary>
        internal string DisplayString => ((IValueAccessAsString)variableManager).Value ?? string.Empty;

        internal bool IsReadOnly => variableManager.ReadOnly;

        internal bool IsHot { get; private set; }

        public void Draw(PaintEventArgs e)
        {
            CurrentControlRenderer.Draw(e);
        }

        /// <summary>Opens the editor with the current value.</summary>
        public IEditingControl StartEditing()
        {
            return CurrentControlRenderer.OpenEditor(DisplayString, dropDown: false, selectAll: true);
        }

        /// <summary>Opens the editor with the typed character as the start of the new value.</summary>
        public IEditingControl StartEditingByKey(int key, Keys modifier)
        {
            return CurrentControlRenderer.OpenEditor(((char)key).ToString(), dropDown: false, selectAll: false);
        }

        /// <summary>Opens the editor with its list dropped down (for a combo box).</summary>
        public IEditingControl StartEditingExtended()
        {
            return CurrentControlRenderer.OpenEditor(DisplayString, dropDown: true, selectAll: true);
        }

        public void OnLButtonDown(MouseEventArgs e)
        {
            CurrentControlRenderer.OnLButtonDown(e.Location);
        }

        public void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (position.Contains(e.Location) && !CurrentControlRenderer.IsOnButton(e.Location))
            {
                // An editor opened by the mouse is handed to the parent window through
                // IEditingControlCreatedReceiver.ControlCreated.
                StartEditing();
            }
        }

        public void OnMouseEnter(EventArgs e)
        {
            IsHot = true;
            Invalidate();
        }

        public void OnMouseLeave(EventArgs e)
        {
            IsHot = false;
            Invalidate();
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            CurrentControlRenderer.OnMouseMove(e.Location);
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            CurrentControlRenderer.OnMouseUp(e.Location);
        }

        public void OnRButtonDown(MouseEventArgs e)
        {
            CurrentControlRenderer.CancelPress();
        }

        public InstrRegionType QueryHitPointEx(Point point)
        {
            if (!position.Contains(point))
            {
                return InstrRegionType.None;
            }

            return CurrentControlRenderer.IsOnButton(point) ? InstrRegionType.Widget : InstrRegionType.Content;
        }

        public Point TransformMouseCoordinates(Point point)
        {
            return point;
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            CurrentControlRenderer.CancelPress();
            (EditingControl as IEditingControl)?.DeleteControl();
            variableManager.DisplayStringChanged -= OnDisplayStringChanged;
            if (choicesProvider != null)
            {
                variableManager.VariableChanged -= OnVariableChanged;
                variableManager.ValueConversionModeChanged -= conversionModeChanged;
            }
        }

        /// <summary>Writes a text entered by the user, as one value change with begin and end; a text the variable cannot take raises none.</summary>
        internal bool WriteText(string text)
        {
            if (IsReadOnly || variableManager.ParseText(text) == null)
            {
                return false;
            }

            BeginValueChangeByUserInput?.Invoke(this, EventArgs.Empty);
            try
            {
                ((IValueAccessAsString)variableManager).Value = text;
                ValueChangedByUserInput?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            finally
            {
                EndValueChangeByUserInput?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void BeginUserChange()
        {
            BeginValueChangeByUserInput?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>One small increment or decrement within a begun user change.</summary>
        internal void StepValue(bool up)
        {
            if (up)
            {
                variableManager.IncrementSmall();
            }
            else
            {
                variableManager.DecrementSmall();
            }

            ValueChangedByUserInput?.Invoke(this, EventArgs.Empty);
        }

        internal void EndUserChange()
        {
            EndValueChangeByUserInput?.Invoke(this, EventArgs.Empty);
        }

        internal void OnEditorOpened(Control editor)
        {
            EditingControl = editor;
            ((IEditingControl)editor).ControlDeleted += OnEditorDeleted;
            if (ParentWindow is IEditingControlCreatedReceiver receiver)
            {
                receiver.ControlCreated((IEditingControl)editor);
            }
            else
            {
                editor.Visible = true;
                editor.Focus();
            }
        }

        internal void Invalidate()
        {
            ParentWindow?.Invalidate(position);
        }

        private void OnEditorDeleted(object sender, EventArgs e)
        {
            ((IEditingControl)sender).ControlDeleted -= OnEditorDeleted;
            if (ReferenceEquals(EditingControl, sender))
            {
                EditingControl = null;
            }

            Invalidate();
        }

        private ControlRenderer CreateRenderer(IReadOnlyList<string> choices)
        {
            if (choices != null && choices.Count > 0)
            {
                return new ComboBoxVisualization(this, choices);
            }

            return new AlphaNumericTextBoxVisualization(this);
        }

        /// <summary>Switches between combo box and text box when the choices of the variable change.</summary>
        private void UpdateRenderer()
        {
            var choices = choicesProvider()?.ToList();
            bool sameKind = choices != null && choices.Count > 0
                ? CurrentControlRenderer is ComboBoxVisualization combo && combo.Choices.SequenceEqual(choices)
                : CurrentControlRenderer is AlphaNumericTextBoxVisualization;
            if (sameKind)
            {
                return;
            }

            CurrentControlRenderer.CancelPress();
            (EditingControl as IEditingControl)?.DeleteControl();
            var alignment = CurrentControlRenderer.TextAlignment;
            CurrentControlRenderer = CreateRenderer(choices);
            CurrentControlRenderer.TextAlignment = alignment;
            Invalidate();
        }

        private void OnVariableChanged(object sender, EventArgs e)
        {
            UpdateRenderer();
        }

        private void OnDisplayStringChanged(string newString)
        {
            Invalidate();
        }
    }
}
