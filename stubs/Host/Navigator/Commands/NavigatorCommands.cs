// Stand-in for the host framework: the commands that the host's navigator offers on an
// instrument element's entry. They act through the entry or its variable manager; the
// clipboard carries variables as paths in the variable information format.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Instruments.Navigator.Commands
{
    /// <summary>Deletes the entry's element (Deleting, Delete, Deleted).</summary>
    public class DeleteCommand : NavigatorCommand
    {
        private readonly INavigatorDeleteSupport target;

        public DeleteCommand(INavigatorDeleteSupport target)
            : base("Delete")
        {
            this.target = target;
        }

        public override bool IsEnabled => target != null && target.IsDeletingPossible;

        public override void Execute()
        {
            if (!IsEnabled)
            {
                return;
            }
            target.Deleting();
            target.Delete();
            target.Deleted();
        }
    }

    /// <summary>A command on the variable of a variable manager.</summary>
    public abstract class VariableCommandBase : NavigatorCommand
    {
        protected VariableCommandBase(string text, VariableManagerBase variableManager)
            : base(text)
        {
            VariableManager = variableManager;
        }

        public VariableManagerBase VariableManager { get; }

        /// <summary>The entry the command belongs to; its content is updated after a change.</summary>
        public INavigatorInfo NavigatorInfo { get; set; }

        protected bool IsConnected => VariableManager != null && VariableManager.IsConnected;

        protected IVaVariableAccessManager AccessManager => VariableManager?.ConnectionObject?.VarAccessManager ?? VariableAccessManager.Default;

        /// <summary>Connects the variable as the manager's main variable.</summary>
        protected void Connect(IVaVariableInfo variable)
        {
            VariableManager.ConnectMainVariable(AccessManager.GetVariableAccessor(variable, VaVariableAccessType.WriteValue));
            NavigatorInfo?.UpdateContent();
        }

        /// <summary>Disconnects the manager's variables.</summary>
        protected void Disconnect()
        {
            if (VariableManager.ConnectionObject != null)
            {
                VariableManager.ConnectionObject.DisconnectAllVariables(VariableManager);
            }
            else
            {
                VariableManager.ConnectMainVariable(null);
            }
            NavigatorInfo?.UpdateContent();
        }

        /// <summary>Puts the manager's variable on the clipboard.</summary>
        protected void CopyVariable()
        {
            var info = VariableManager.GetVariableInfo();
            Clipboard.SetDataObject(new DataObject(VariableAccessManager.VariableFormat, new[] { info.Path }), false);
        }
    }

    /// <summary>
    /// Connects the variable chosen in the host's variable browser (SelectedVariable), if its
    /// characteristics are supported.
    /// </summary>
    public class VariableAddCommand : VariableCommandBase
    {
        public VariableAddCommand(VariableManagerBase variableManager)
            : base("Add variable", variableManager)
        {
        }

        public SupportsMultiConnection SupportsMultiConnection { get; set; }

        public SupportedVariableCharacteristicsMode SupportedVariableCharacteristicsMode { get; set; }

        public List<VaVariableCharacteristicsConstants> CustomVariableCharacteristics { get; set; } = new List<VaVariableCharacteristicsConstants>();

        /// <summary>The variable the host's variable browser has chosen.</summary>
        public IVaVariableInfo SelectedVariable { get; set; }

        public override bool IsEnabled => VariableManager != null && IsSupported(SelectedVariable);

        public bool IsSupported(IVaVariableInfo variable)
        {
            if (variable == null)
            {
                return false;
            }
            if (!VariableManager.VariableIsSupported(variable))
            {
                return false;
            }
            if (SupportedVariableCharacteristicsMode != SupportedVariableCharacteristicsMode.CustomVariableCharacteristics)
            {
                return true;
            }
            // The list names kinds, and the capabilities "readable" (every variable) and
            // "writeable" (every variable that is not read-only).
            var list = CustomVariableCharacteristics;
            return list.Contains(variable.VariableCharacteristics)
                || list.Contains(VaVariableCharacteristicsConstants.vcReadable)
                || (list.Contains(VaVariableCharacteristicsConstants.vcWriteable) && !variable.Readonly);
        }

        public override void Execute()
        {
            if (IsEnabled)
            {
                Connect(SelectedVariable);
            }
        }
    }

    /// <summary>Copies the variable to the clipboard and disconnects it.</summary>
    public class VariableCutCommand : VariableCommandBase
    {
        public VariableCutCommand(VariableManagerBase variableManager)
            : base("Cut variable", variableManager)
        {
        }

        public override bool IsEnabled => IsConnected;

        public override void Execute()
        {
            if (IsEnabled)
            {
                CopyVariable();
                Disconnect();
            }
        }
    }

    /// <summary>Copies the variable to the clipboard.</summary>
    public class VariableCopyCommand : VariableCommandBase
    {
        public VariableCopyCommand(VariableManagerBase variableManager)
            : base("Copy variable", variableManager)
        {
        }

        public override bool IsEnabled => IsConnected;

        public override void Execute()
        {
            if (IsEnabled)
            {
                CopyVariable();
            }
        }
    }

    /// <summary>Connects the first variable on the clipboard.</summary>
    public class VariablePasteCommand : VariableCommandBase
    {
        public VariablePasteCommand(VariableManagerBase variableManager)
            : base("Paste variable", variableManager)
        {
        }

        public override bool IsEnabled => VariableManager != null && ClipboardVariable != null;

        private IVaVariableInfo ClipboardVariable
        {
            get
            {
                var infos = AccessManager.GetVariableDataObject(Clipboard.GetDataObject())?.VariableInfos;
                return infos == null || infos.Count == 0 ? null : infos.Item(0);
            }
        }

        public override void Execute()
        {
            var variable = VariableManager == null ? null : ClipboardVariable;
            if (variable != null && VariableManager.VariableIsSupported(variable))
            {
                Connect(variable);
            }
        }
    }

    /// <summary>Disconnects the variable.</summary>
    public class VariableDeleteCommand : VariableCommandBase
    {
        public VariableDeleteCommand(VariableManagerBase variableManager)
            : base("Delete variable", variableManager)
        {
        }

        public override bool IsEnabled => IsConnected;

        public override void Execute()
        {
            if (IsEnabled)
            {
                Disconnect();
            }
        }
    }

    /// <summary>Copies the variable's value, as shown, to the clipboard as text.</summary>
    public class CopyValueCommand : VariableCommandBase
    {
        public CopyValueCommand(VariableManagerBase variableManager)
            : base("Copy value", variableManager)
        {
        }

        public override bool IsEnabled => IsConnected && VariableManager.ValueAvailable;

        public override void Execute()
        {
            if (IsEnabled)
            {
                Clipboard.SetText(VariableManager.DisplayString);
            }
        }
    }

    /// <summary>Shows the variable in the host's variable browser (raises VariableSelected for it).</summary>
    public class SelectInVariableBrowserCommand : VariableCommandBase
    {
        public SelectInVariableBrowserCommand(VariableManagerBase variableManager)
            : base("Select in variable browser", variableManager)
        {
        }

        /// <summary>Raised with the variable to select; the host's variable browser subscribes.</summary>
        public static event System.Action<IVaVariableInfo> VariableSelected;

        public override bool IsEnabled => IsConnected;

        public override void Execute()
        {
            if (IsEnabled)
            {
                VariableSelected?.Invoke(VariableManager.GetVariableInfo());
            }
        }
    }

    /// <summary>Shows the variable's properties in a message box.</summary>
    public class ShowVariableInfoCommand : VariableCommandBase
    {
        public ShowVariableInfoCommand(VariableManagerBase variableManager)
            : base("Show variable info", variableManager)
        {
        }

        public override bool IsEnabled => IsConnected;

        /// <summary>The text the command shows.</summary>
        public string InfoText
        {
            get
            {
                var info = VariableManager?.GetVariableInfo();
                return info == null
                    ? string.Empty
                    : string.Format(CultureInfo.CurrentCulture, "{0}\nType: {1}\nRange: {2} .. {3} {4}\n{5}", info.Path, info.DataType, info.Min, info.Max, info.Unit, info.Description);
            }
        }

        public override void Execute()
        {
            if (IsEnabled)
            {
                MessageBox.Show(InfoText, VariableManager.DisplayName);
            }
        }
    }
}
