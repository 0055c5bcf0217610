/*
 * Declares a single parameterless Reset call for implementers to provide.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IResetProvider
    {
        void Reset();
    }
}
