// Stand-in for the host framework: automation interfaces of host objects that the instrument only
// passes on (the project calls no member through them).
namespace torneTec.Visualization.Automation
{
    public interface IViBorder
    {
    }

    public interface IViCustomProperties
    {
    }

    public interface IViInstrumentScript
    {
    }

    public interface IFontWrapper
    {
    }

    public interface IRectangle
    {
    }

    public interface IViRangeCheck
    {
    }

    public interface IViAdditionalWriteConnections
    {
    }

    public interface IViAdditionalWriteVariables
    {
    }

    public interface IViConnectionAssignment
    {
    }

    public interface IViCustomValueConversion
    {
    }

    public interface IViDisplaySettingsAndFormats
    {
    }

    public interface IViValueAdjustmentAndIncrements
    {
    }
}
