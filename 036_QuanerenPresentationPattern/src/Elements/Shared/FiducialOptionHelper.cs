namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;


    /// <summary>
    ///     Class to determine if entities should be set as fiducial or non-fiducial based on whether or not they meet the
    ///     requirements of a fiducial entity.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:File name should match first type name", Justification = "Workaround for enum.")]
    internal class FiducialOptionHelper
    {
        /// <summary>
        /// Null stands for a mixed selection, which the checkbox shows as indeterminate.
        /// </summary>
        private readonly FiducialOption? _option;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FiducialOptionHelper" /> class.
        /// </summary>
        /// <param name="entities">The entities being checked for fiducial properties.</param>
        public FiducialOptionHelper(IEnumerable<Entity> entities)
        {
            // Only entities that can be fiducial are counted; the rest of the selection has no
            // effect on the option.
            var canBeFiducials = new List<Entity>();
            var normalFiducials = new List<Entity>();
            foreach (var entity in entities)
            {
                if (FiducialLayer.EntityCanBeFiducial(entity))
                {
                    canBeFiducials.Add(entity);

                    var isFiducial = FiducialLayer.EntityIsFiducial(entity, out var circleEntity);
                    // The master check comes first, so a master fiducial is never also added to
                    // normalFiducials; if several entities are masters, the last one seen wins.
                    if (FiducialLayer.EntityIsMasterFiducial(circleEntity))
                    {
                        MasterFiducial = entity;
                    }
                    else if (isFiducial)
                    {
                        normalFiducials.Add(entity);
                    }
                }
            }

            CanBeFiducials = canBeFiducials.AsReadOnly();
            NormalFiducials = normalFiducials.AsReadOnly();
            var fiducialCount = normalFiducials.Count + (MasterFiducial != null ? 1 : 0);
            // If nothing in the selection can be fiducial, the box shows unchecked.
            if (canBeFiducials.Count == 0)
            {
                _option = FiducialOption.No;
            }
            else if (canBeFiducials.Count != normalFiducials.Count && normalFiducials.Count == 0 && MasterFiducial == null)
            {
                _option = FiducialOption.No;
            }
            else if (canBeFiducials.Count != fiducialCount)
            {
                _option = null;
            }
            else if (canBeFiducials.Count == fiducialCount)
            {
                _option = FiducialOption.Yes;
            }
            else
            {
                _option = FiducialOption.No;
            }
        }

        /// <summary>
        ///     Gets the entities that can be set as fiducial or master fiducial.
        /// </summary>
        public ReadOnlyCollection<Entity> CanBeFiducials { get; }

        /// <summary>
        ///     Gets the entities that can be made fiducial, and are currently.
        /// </summary>
        public ReadOnlyCollection<Entity> NormalFiducials { get; }

        /// <summary>
        ///     Gets the entity that is the master fiducial, if applicable.
        /// </summary>
        public Entity MasterFiducial { get; }

        /// <summary>
        ///     Gets a value indicating whether or not the entities should be made fiducials (or not).
        /// </summary>
        public FiducialOption? Option => _option;
    }
}
