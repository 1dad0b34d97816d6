/*
 * Pairs a nest with the name and persistent id used to serialize it. Two static element
 * descriptors declare how those two values are read and written for format version 1. The name and
 * id are fixed at construction, and the Nest property can later be set without changing them.
 */
using System;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class WorkflowNest
    {
        /// <summary>
        /// Each descriptor is keyed by the backing field's name through nameof, so renaming
        /// _nestName or _nestId changes that key.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(nameof(_nestName), "", new[]
        {
            new AtomicVersion<string>(1, WorkflowNestXmlConstants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs),
        });

        public static readonly AtomicElement<Guid> NestIdElement = new AtomicElement<Guid>(nameof(_nestId), null, new[]
        {
            new AtomicVersion<Guid>(1, WorkflowNestXmlConstants.V0001.NestId, AtomicReader.ReadAsGuid, AtomicBuilder.BuildAsIs),
        });

        private readonly string _nestName;
        private readonly Guid _nestId;
        private Nest _nest;

        public WorkflowNest()
        {
        }

        public WorkflowNest(string nestName, Guid id)
        {
            _nestName = nestName;
            _nestId = id;
        }

        /// <summary>
        /// A null nest gives an empty name and Guid.Empty, so Name and NestId are never null on
        /// this path.
        /// </summary>
        public WorkflowNest(Nest nest)
        {
            _nest = nest;
            _nestName = _nest == null ? "" : _nest.Name;
            _nestId = _nest == null ? Guid.Empty : _nest.PersistentId;
        }

        public string Name => _nestName;
        public Guid NestId => _nestId;

        public Nest Nest
        {
            set => _nest = value;
            get => _nest;
        }
    }
}
