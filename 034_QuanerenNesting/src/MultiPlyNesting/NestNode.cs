/*
 * Models a singly linked chain of nesting steps, each holding patterns, a ply and a table count,
 * and totals tables along the chain.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.Nesting.MultiPlyNesting
{
    public class NestNode
    {
        /// <summary>
        /// Each instance gets a fresh GUID with hyphens changed to underscores and an x prefix, so
        /// the id starts with a letter.
        /// </summary>
        public string Uid { get; } = $"x{Guid.NewGuid().ToString().Replace('-', '_')}";

        public NestNode(IReadOnlyCollection<Pattern> patterns, int ply, int tableCount)
        {
            Patterns = patterns;
            Ply = ply;
            TableCount = tableCount;
        }

        public NestNode Next { get; set; }
        public IReadOnlyCollection<Pattern> Patterns { get; }
        public int Ply { get; }
        public int TableCount { get; }

        /// <summary>
        /// Recurses through Next, so nodes with 2, 3 and 1 tables give 6 from the first and 4 from
        /// the second.
        /// </summary>
        public int GetTreeTableCount()
        {
            if (Next == null)
            {
                return TableCount;
            }

            return TableCount + Next.GetTreeTableCount();
        }
    }
}
