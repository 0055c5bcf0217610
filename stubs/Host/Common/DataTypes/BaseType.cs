// Stand-in for the host framework: the data type of a variable.
namespace torneTec.Common.DataTypes
{
    public enum BaseType
    {
        Double = 0,
        Single = 1,
        Col = 2,
        VarArray = 3,
    }
}
