// Stand-in for the host framework: the elements (icon, texts) that a navigator entry shows.
using System.Drawing;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Navigator
{
    /// <summary>One part of a navigator entry's line.</summary>
    public abstract class NavigatorItemElement
    {
        public string ToolTipText { get; set; } = string.Empty;

        /// <summary>Re-reads what the element shows from its source.</summary>
        public virtual void UpdateContent()
        {
        }
    }

    /// <summary>An image; with EnableAlertOverlay the view draws the entry's alert over it.</summary>
    public class NavigatorItemImageElement : NavigatorItemElement
    {
        public NavigatorItemImageElement()
        {
        }

        public NavigatorItemImageElement(Image image, string toolTipText)
        {
            Image = image;
            ToolTipText = toolTipText ?? string.Empty;
        }

        public Image Image { get; set; }

        public bool EnableAlertOverlay { get; set; }
    }

    /// <summary>A text.</summary>
    public class NavigatorItemTextElement : NavigatorItemElement
    {
        public NavigatorItemTextElement(string text, string toolTipText)
        {
            Text = text ?? string.Empty;
            ToolTipText = toolTipText ?? string.Empty;
        }

        public string Text { get; set; }

        public override string ToString() => Text;
    }

    /// <summary>The name of a variable manager's main variable (empty while unconnected).</summary>
    public class VariableNameElement : NavigatorItemTextElement
    {
        private readonly VariableManagerBase variableManager;

        public VariableNameElement(VariableManagerBase variableManager)
            : base(string.Empty, string.Empty)
        {
            this.variableManager = variableManager;
            UpdateContent();
        }

        public override void UpdateContent()
        {
            var connected = variableManager != null && variableManager.IsConnected;
            Text = connected ? variableManager.MainVariable.DisplayName : string.Empty;
            ToolTipText = connected ? variableManager.MainVariable.UniqueName : string.Empty;
        }
    }

    /// <summary>The data type of a variable manager's main variable (empty while unconnected).</summary>
    public class VariableTypeElement : NavigatorItemTextElement
    {
        private readonly VariableManagerBase variableManager;

        public VariableTypeElement(VariableManagerBase variableManager)
            : base(string.Empty, string.Empty)
        {
            this.variableManager = variableManager;
            UpdateContent();
        }

        public override void UpdateContent()
        {
            var connected = variableManager != null && variableManager.IsConnected;
            Text = connected ? variableManager.DataType.ToString() : string.Empty;
            ToolTipText = Text;
        }
    }
}
