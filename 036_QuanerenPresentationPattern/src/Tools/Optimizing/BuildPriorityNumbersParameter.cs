/*
 * Holds a fixed list of entities to pass as a parameter. The constructor copies any given sequence
 * into a new read-only list, so later changes to the caller's collection do not show through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    public class BuildPriorityNumbersParameter
    {
        public BuildPriorityNumbersParameter(IEnumerable<Entity> entities = null)
        {
            // A null argument yields an empty read-only list, so Entities is never null.
            this.Entities = entities?.ToList().AsReadOnly() ?? new List<Entity>().AsReadOnly();
        }

        public ReadOnlyCollection<Entity> Entities { get; }

    }
}
