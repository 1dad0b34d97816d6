/*
 * Wraps a part template with a needed quantity and the settings used to display it. QuantityString
 * formats the quantity according to the template's unit of measure. Each-counted parts use the "G"
 * format. Length parts treat the quantity as yards or meters, depending on whether the template's
 * length unit is imperial or metric, convert it through the native length, and show it in yards or
 * meters to three decimals, chosen by the settings' length unit family. TotalCost multiplies
 * quantity by the template's unit cost.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// Represents a <see cref="PartTemplate"/> needed for production.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BomPartItem : ObservableObject
    {
        #region Variables

        /// <summary>
        /// Stored as given; the constructor performs no null checks.
        /// </summary>
        private readonly PartTemplate _partTemplate;
        private readonly IPresentationSettingsSource _settings;

        private double _quantity;

        #endregion

        #region Constructors/Destructors

        public BomPartItem(PartTemplate partTemplate, IPresentationSettingsSource settings)
        {
            _partTemplate = partTemplate;
            _settings = settings;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="PartTemplate"/> this item is based on.
        /// </summary>
        public PartTemplate PartTemplate
        {
            get { return _partTemplate; }
        }

        /// <summary>
        /// Gets the settings used when presenting this item.
        /// </summary>
        public IPresentationSettingsSource Settings
        {
            get { return _settings; }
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
        /// Gets the quantity formatted according to the part's unit of measure and the current length units.
        /// </summary>
        public string QuantityString
        {
            get
            {
                switch (_partTemplate.UnitOfMeasure)
                {
                    case PartUnitOfMeasure.Each:
                        return _quantity.ToString("G");
                    case PartUnitOfMeasure.Length:
                    {
                        // Reads the quantity in the template's unit family and converts it to the
                        // native length so it can be shown in either family.
                        var nativeLength = new LengthConverter(GetUnitFromTemplate()).ToNative(_quantity);

                        // The settings object must implement IUnitSettings; otherwise this cast
                        // throws InvalidCastException.
                        switch (((IUnitSettings)_settings).LengthUnits)
                        {
                            case LengthUnits.Inches:
                            case LengthUnits.Feet:
                            case LengthUnits.Yards:
                                // Example: a yard-based template with quantity 2 under metric
                                // settings becomes 2 yards, expressed in meters to three decimals
                                // (1.829).
                                return new LengthConverter(LengthUnits.Yards).FromNative(nativeLength).ToString("F3");
                            case LengthUnits.Millimeters:
                            case LengthUnits.Centimeters:
                            case LengthUnits.Meters:
                                return new LengthConverter(LengthUnits.Meters).FromNative(nativeLength).ToString("F3");
                            default:
                                // Length units outside the six listed values throw.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    default:
                        // Units of measure other than Each and Length throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets the total cost for this item in its current state.
        /// </summary>
        public double TotalCost
        {
            // Uses the raw quantity, not the formatted QuantityString.
            get { return _quantity * _partTemplate.Cost; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Collapses the template's length unit into one of two families: yards for inches, feet
        /// and yards, and meters for millimeters, centimeters and meters.
        /// </summary>
        private LengthUnits GetUnitFromTemplate()
        {
            switch (_partTemplate.LengthUnits)
            {
                case LengthUnits.Inches:
                case LengthUnits.Feet:
                case LengthUnits.Yards:
                    return LengthUnits.Yards;
                case LengthUnits.Millimeters:
                case LengthUnits.Centimeters:
                case LengthUnits.Meters:
                    return LengthUnits.Meters;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
