/*
 * Immutable record of a pattern's name, its Guid id and a material name.
 */
using System;

namespace Workflow.ProductCreate.Interfaces
{
    public class PatternInfo
    {
        public PatternInfo(string name, Guid id, string materialName)
        {
            Name = name;
            Id = id;
            MaterialName = materialName;
        }

        public string Name { get; }
        public Guid Id { get; }
        public string MaterialName { get; }
    }
}
