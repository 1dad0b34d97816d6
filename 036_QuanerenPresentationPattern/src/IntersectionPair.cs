/*
 * Holds two continuous entities to be tested for intersection. Neither is null-checked, and their
 * order is stored as given.
 */
using Quaneren.Core;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Properties;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern
{
    internal class IntersectionPair
    {
        #region Constructor
        /// <summary>
        /// Both references are kept as given and cannot be reassigned later.
        /// </summary>
        public IntersectionPair(Quaneren.Core.Entities.ContinuousEntity entity1, Quaneren.Core.Entities.ContinuousEntity entity2)
        {
            Entity1 = entity1;
            Entity2 = entity2;
        }
        #endregion

        #region Properties
        public Quaneren.Core.Entities.ContinuousEntity Entity1 { get; }

        public Quaneren.Core.Entities.ContinuousEntity Entity2 { get; }
        #endregion
    }
}
