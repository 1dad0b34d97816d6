/*
 * Creates a VisualResource run by a new FictitiousResourceLifetimeManager.
 */
namespace Quaneren.Presentation.Core.Rendering {
    public class FictitiousVisual : VisualResource {
        public FictitiousVisual() : base(new FictitiousResourceLifetimeManager()) {
        }
    }
}
