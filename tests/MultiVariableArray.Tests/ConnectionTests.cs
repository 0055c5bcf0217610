using System.Linq;
using torneTec.Visualization.Automation.Internal;
using Xunit;

namespace MultiVariableArray.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectedRowsWriteThroughToThePlatform()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                Assert.Equal(2, host.Instrument.Rows.Count);

                ((IValueAccessAsDouble)host.Row(1).VariableManager).Value = 42.5;

                Assert.Equal(42.5, host.Platform.Read("Model/Engine/Torque"));
                Assert.Null(host.Platform.Read("Model/Engine/Speed"));
            }
        }
    }
}
