/*
 * Pairs the pieces produced by splitting a continuous entity with a classification of the split
 * that GetSplitType derives from its parameter values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Entities
{
    public class EntitySplitResult
    {
        public enum SplitType
        {
            None,
            Normal,
            End
        }

        public SplitType Type { get; private set; }

        public IEnumerable<ContinuousEntity> Result { get; private set; }

        public EntitySplitResult(SplitType type, IList<ContinuousEntity> result)
        {
            Result = result;
            Type = type;
        }

        /// <summary>
        /// Rules: no values gives None; exactly one value that isEndType accepts gives End; any
        /// other non-empty array gives Normal. Example: {0.5} with a test that rejects 0.5 gives
        /// Normal. A null array throws at Any.
        /// </summary>
        public static SplitType GetSplitType(double[] tvals, Func<double, bool> isEndType)
        {
            var type = SplitType.None;
            if (tvals.Any())
            {
                type = SplitType.Normal;
                if (tvals.Length == 1 && isEndType(tvals[0]))
                {
                    type = SplitType.End;
                }
            }
            return type;
        }
    }
}
