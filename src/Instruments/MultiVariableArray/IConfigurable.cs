/*
 * Lets an item report whether it is configurable, name itself, and open configuration.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IConfigurable
    {
        void Configure();
        string GetDisplayName();
        bool IsConfigurable();
    }
}
