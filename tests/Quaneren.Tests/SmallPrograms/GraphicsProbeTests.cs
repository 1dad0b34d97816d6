/*
 * Invokes the GraphicsProbe program's entry point in process and checks its exit code when the
 * minimum argument is absent or not numeric.
 */
using Xunit;

namespace Quaneren.Tests.SmallPrograms
{
    public class GraphicsProbeTests
    {
        private static int Run(params string[] args) =>
            (int)typeof(GraphicsProbe.GraphicsProbe).Assembly.EntryPoint.Invoke(null, new object[] { args });

        [Fact]
        public void MissingOrNonNumericMinimumExitsWithTwo()
        {
            Assert.Equal(2, Run());
            Assert.Equal(2, Run("abc"));
        }
    }
}
