// Stand-in for the host framework: events, event args and small interfaces of the variable access library.
using System;
using System.Collections.Generic;

namespace torneTec.Common.VariableAccessLib
{
    public class ConnectionChangeEventArgs : EventArgs
    {
        public ConnectionChangeEventArgs(IVaVariableInfo oldVariable, IVaVariableInfo newVariable)
        {
            this.OldVariable = oldVariable;
            this.NewVariable = newVariable;
        }

        public IVaVariableInfo OldVariable { get; }

        public IVaVariableInfo NewVariable { get; }
    }

    public delegate void MainConnectionChangeEventHandler(object sender, ConnectionChangeEventArgs e);

    /// <summary>Events of the main variable adapter of a variable manager.</summary>
    public interface IVariableAdapterEvents
    {
        event EventHandler PageChanged;
        event EventHandler StateChanged;
        event VariableManagerBase.ValueConversionModeChangedEventHandler ValueConversionModeChanged;
        event EventHandler VariableChanged;
    }

    public interface IVariableManagerEvents
    {
        event EventHandler IncrementsChanged;
    }

    /// <summary>Brackets a group of connection changes (served by the host as a client component).</summary>
    public interface IConnectionModificationNotifier
    {
        void StartConnectionModification(ConnectionModificationType type);
        void EndConnectionModification(ConnectionModificationType type);
    }

    public interface IAutomationAdditionalWriteVariableSupport
    {
        void ConnectAdditionalWriteVariable(object var, AdditionalWriteConnections connections);
        IVaVariableAccessor GetVariableAccessor(object variable);
    }

    public interface IAutomationMainVariableSupport
    {
        void ConnectMainVariable(object var, VariableManagerBase varManager);
    }

    /// <summary>One exported connection: a key, the main variable and the additional write variables.</summary>
    [Serializable]
    public class ConnectionInfo
    {
        public ConnectionInfo(IVaVariableInfo mainVariable, List<string> key, List<IVaVariableInfo> additionalWriteVariables)
        {
            this.MainVariable = mainVariable;
            this.Key = key ?? new List<string>();
            this.AdditionalWriteVariables = additionalWriteVariables ?? new List<IVaVariableInfo>();
        }

        public List<string> Key { get; }

        public IVaVariableInfo MainVariable { get; }

        public List<IVaVariableInfo> AdditionalWriteVariables { get; }
    }
}
