// Stand-in for the host framework: small service interfaces of the instrument base.
namespace torneTec.Visualization.Instruments
{
    /// <summary>Receives the notice that something of an instrument was modified.</summary>
    public interface IModifiedReciever
    {
        void SetModified();
    }

    /// <summary>Services that the host offers to an instrument's own parts.</summary>
    public interface IInternalInstrumentServices
    {
        void OnVariableSelectionChanged();
    }
}
