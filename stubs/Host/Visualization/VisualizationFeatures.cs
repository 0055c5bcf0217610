// Stand-in for the host framework: the product edition's feature level. The full feature set comes
// with a licence, which the stand-in does not have: Full is false and nothing can turn it on.
namespace torneTec.Visualization
{
    public static class VisualizationFeatures
    {
        public static bool Full
        {
            get { return false; }
        }
    }
}
