/*
 * Base for parameter types that carry visual building dependencies. The constructor rejects null
 * with ArgumentNullException, so the property is never null.
 */
using Quaneren.Core.Nesting;
using System;

namespace Quaneren.Presentation.Nesting
{
    public abstract class Parameter
    {
        protected Parameter(VisualBuildingDependencies visualBuildingDependencies)
        {
            VisualBuildingDependencies = visualBuildingDependencies ?? throw new ArgumentNullException(nameof(visualBuildingDependencies));
        }

        public VisualBuildingDependencies VisualBuildingDependencies { get; }
    }
}
