/*
 * Builds a PresentationProject with two materials, each with one roll and one empty nest, and
 * checks that clearing the other material's nests removes only that nest while CurrentNest stays
 * the first.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Data;
using Xunit;
using Copy = Quaneren.Core.Nesting.Pattern.Copy;

namespace Quaneren.Tests.PresentationCoreData
{
    public class PresentationProjectTests
    {
        /// <summary>
        /// Clearing another material's nests keeps the current nest.
        /// </summary>
        [Fact]
        public void ClearingAnotherMaterialsNestsKeepsTheCurrentNest()
        {
            var template = Library.GetDefaultMaterialTemplate();
            // A second template, built from a tab-separated description, supplies the other
            // material.
            var other = Library.GetMaterialTemplate("Other\tOther\t808080\tFalse");
            var roll = new RollInstance(template, new PositiveDouble(140));
            var otherRoll = new RollInstance(other, new PositiveDouble(140));
            var current = new Nest(roll, new Copy[0]);
            var project = new PresentationProject(new Pattern[0], new MaterialCollection(new[] { template, other }, new[] { roll, otherRoll }),
                new List<Nest> { current, new Nest(otherRoll, new Copy[0]) }, Project.DefaultToolReferenceMap, Project.SavedState.NotPersisted);

            project.ClearNests(other);

            // Same instance, not an equal copy: the current nest object itself must survive
            // ClearNests.
            Assert.Same(current, project.CurrentNest);
            Assert.Single(project.Nests);
        }
    }
}
