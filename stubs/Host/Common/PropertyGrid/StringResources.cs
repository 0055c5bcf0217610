// Stand-in for the host framework: names of the resource categories of the host's instruments.
namespace torneTec.Common.PropertyGrid
{
    public static class StringResources
    {
        public const string VariableArray = "VariableArray";
    }
}
