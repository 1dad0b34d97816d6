using System;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    /// <summary>
    /// Pairs a material with the group that directly holds it. The constructor refuses a material
    /// that is not in that group.
    /// </summary>
    public class MaterialGroupMember
    {
        private readonly MaterialGroup _group;
        private readonly MaterialTemplate _template;

        public MaterialGroupMember(MaterialGroup group, MaterialTemplate template)
        {
            if (group == null || template == null)
                throw new NullReferenceException("A required dependency was null.");

            if (!group.Materials.Contains(template))
                throw new InvalidOperationException("Group does not contain the item!");

            _group = group;
            _template = template;
        }

        public MaterialGroup Group => _group;

        public MaterialTemplate Template => _template;
    }
}
