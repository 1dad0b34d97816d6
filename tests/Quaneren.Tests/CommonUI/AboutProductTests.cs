using Quaneren.Common.UI.About;
using Xunit;

namespace Quaneren.Tests.CommonUI
{
    public class AboutProductTests
    {
        [Fact]
        public void AboutPageOfAProgramNamesItsProductAndCopyright()
        {
            // As Workflow's help builds it (its own assembly, no DirectX).
            var about = new AboutProduct(typeof(global::Workflow.Data.Configuration.Config).Assembly, false);

            Assert.Equal("Workflow", about.Product);
            Assert.False(string.IsNullOrEmpty(about.Copyright));
            Assert.Contains("Workflow", about.Title);
        }
    }
}
