/*
 * Immutable record of a nest's name, its Guid id and a material name.
 */
using System;

namespace Workflow.ProductCreate.Interfaces
{
    public class NestInfo
    {
        public NestInfo(string name, Guid nestId, string materialName)
        {
            Name = name;
            NestId = nestId;
            MaterialName = materialName;
        }

        public string Name { get; }
        public Guid NestId { get; }
        public string MaterialName { get; }
    }
}
