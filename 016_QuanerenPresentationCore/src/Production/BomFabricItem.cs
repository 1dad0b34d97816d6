using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// Represents a <see cref="MaterialTemplate"/> used in a <see cref="Automation.Layout"/>s.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BomFabricItem : ObservableObject
    {
        #region Variables

        private readonly MaterialTemplate _materialTemplate;

        private double _quantity;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// A null template throws, so Pattern and TotalCost can read the template without checks.
        /// </summary>
        public BomFabricItem(MaterialTemplate materialTemplate)
        {
            if (materialTemplate == null)
            {
                throw new ArgumentNullException("materialTemplate");
            }

            _materialTemplate = materialTemplate;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="MaterialTemplate"/> this item is based on.
        /// </summary>
        public MaterialTemplate MaterialTemplate
        {
            get { return _materialTemplate; }
        }

        /// <summary>
        /// Gets or sets the quantity of this item needed.
        /// </summary>
        public double Quantity
        {
            get { return _quantity; }
            set
            {
                Set(() => Quantity, ref _quantity, value);
            }
        }

        /// <summary>
        /// Gets the total cost, pre-processed, for this item in its current state.
        /// </summary>
        public double TotalCost
        {
            // Worked out on each read and not raised on change; for example 2.5 at 4.00 each gives
            // 10.00.
            get { return _quantity * _materialTemplate.Cost; }
        }

        /// <summary>
        /// Gets a string describing the pattern, if any.
        /// </summary>
        public string Pattern
        {
            get
            {
                // Only roll templates carry a pattern; any other template shows "none".
                var template = _materialTemplate as RollTemplate;
                if (template == null)
                {
                    return Resources.None;
                }

                if (template.Pattern is SolidMaterialPattern)
                {
                    return Resources.MaterialPatternSolid;
                }

                if (template.Pattern is SingleStripeMaterialPattern)
                {
                    return Resources.MaterialPatternSingleStripes;
                }

                if (template.Pattern is AlternatingStripeMaterialPattern)
                {
                    return Resources.MaterialPatternAlternatingStripes;
                } 
                
                // Each pattern type is tested in turn and the first match wins, so a subtype must
                // come before its base type.
                if (template.Pattern is VerticalStripeMaterialPattern)
                {
                    return Resources.MaterialPatternVerticalStripes;
                }

                if (template.Pattern is PlaidMaterialPattern)
                {
                    return Resources.MaterialPatternPlaids;
                }

                // A roll pattern of a type not listed here shows "unknown" instead of throwing.
                return Resources.Unknown;
            }
        }

        #endregion
    }
}
