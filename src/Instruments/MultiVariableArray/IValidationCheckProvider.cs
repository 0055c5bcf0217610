/*
 * Exposes one read-only flag by which an implementer reports its validity.
 */
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IValidationCheckProvider 
    {
        bool IsValid { get; }
    }
}
