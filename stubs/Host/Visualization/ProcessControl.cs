// Stand-in for the host framework: the host's user input processing and the instrumentation
// process control that decides whether instrument elements may be deleted.
namespace torneTec.Visualization
{
    public interface IInstrumentationProcessControl
    {
        bool IsInstrumentElementDeletingAllowed();
    }

    public interface IUserInputProcessor
    {
        /// <summary>The process control of the running instrumentation, if any.</summary>
        object InstrumentationProcessControl { get; }
    }
}
