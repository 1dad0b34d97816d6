/*
 * Gives solid patterns a multi-item context with no editable properties beyond those
 * MultiPatternsContext supplies.
 */
using System.Collections.Generic;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
public class MultiSolidPatternsContext : MultiPatternsContext<Solid>
{
public MultiSolidPatternsContext(ITemplateItem parent, IReadOnlyList<Solid> items) : base(parent, items)
{
}

}
}
