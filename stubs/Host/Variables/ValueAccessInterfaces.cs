// Stand-in for the host framework: internal value and range interfaces (implemented by the variable
// manager, the range check object and the instrument's range cells).
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Automation.Internal
{
    public interface IValueAccessAsDouble
    {
        bool IsSupported { get; }
        bool IsSourceSupported { get; }
        double SourceValue { get; }
        double Value { get; set; }
    }

    public interface IValueAccessAsString
    {
        string Value { get; set; }
    }

    public interface IValueAccessAsObject
    {
        object Value { get; set; }
        object WorkPageValue { get; }
    }

    public interface IValueAccessAsBitmask
    {
        bool IsSupported { get; }
        ulong Value { get; set; }
    }

    public interface IRangeCheckOwner
    {
        VariableManagerBase VariableManager { get; }
        void RangeCheckStateChanged();
    }

    public interface IRangeBaseInternal
    {
        double RangeMaxConverted { get; set; }
        double RangeMaxSource { get; set; }
        double RangeMinConverted { get; set; }
        double RangeMinSource { get; set; }
    }

    public interface IRangeBaseVariableDependentInternal
    {
        bool UseVariableRange { get; set; }
    }

    public interface IRangeIncludeMinMaxInternal
    {
        bool IncludeMax { get; set; }
        bool IncludeMin { get; set; }
    }
}
