/*
 * Exposes a pattern image configuration together with a display name for its pattern.
 */
using Quaneren.Presentation.Core.Controls;
using Workflow.Properties;

namespace Workflow.ProductPackaging
{
    using Resources = global::Workflow.Properties.Resources;

    public class PackageMaterialTreePatternWrapper
    {
        public PackageMaterialTreePatternWrapper(UniformPatternImageConfiguration configuration)
        {
            Configuration = configuration;
        }
        public UniformPatternImageConfiguration Configuration { get; }

        public string PatternName
        {
            get
            {
                // A null, empty or whitespace-only name falls back to the localized NoNameLabel
                // resource.
                if (!string.IsNullOrWhiteSpace(Configuration.Pattern.Name))
                    return Configuration.Pattern.Name;
                return Resources.NoNameLabel;
            }
        }
    }
}
