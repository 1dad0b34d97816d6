using System.Collections.ObjectModel;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI {
  public partial class Job {
    /// <summary>
    /// The job works on a clone of the project; copies, when given, replace the copies of the
    /// clone's current nest, so only those are plotted.
    /// </summary>
    private static PresentationProject CloneProject(PresentationProject project, ReadOnlyCollection<Copy> copies) {
      var clone = project.DeepClone();

      if (copies != null) {
        clone.ReplaceNest(clone.CurrentNest, clone.CurrentNest.With(copies: copies));
      }

      return clone;
    }
  }
}
