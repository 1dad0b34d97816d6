/*
 * Describes one part in a fixed form: ID, text, cost, vendor data, units, element constraint,
 * measurements and seam settings, saved through data contract members. Every field is set once by
 * the constructor. With builds a new instance that copies each field not overridden, so an edit
 * yields a new template and leaves the existing one unchanged. IsReference on the contract makes
 * the serializer write a shared instance once and restore later references to that same object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Entities.Parts
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/entities/parts", IsReference = true)]
    public class PartTemplate
    {
        [DataMember(Name = "UniqueId")]
        private readonly string _uniqueId;
        [DataMember(Name = "Description")]
        private readonly string _description;
        [DataMember(Name = "Cost")]
        private readonly double _cost;
        [DataMember(Name = "Vendor")]
        private readonly string _vendor;
        [DataMember(Name = "VendorStockNumber")]
        private readonly string _vendorStockNumber;
        [DataMember(Name = "UnitOfMeasure")]
        private readonly PartUnitOfMeasure _unitOfMeasure;
        [DataMember(Name = "LengthUnits")]
        private readonly LengthUnits _lengthUnits;
        [DataMember(Name = "ElementTypeConstraint")]
        private readonly PartElementTypeConstraint _elementTypeConstraint;
        /// <summary>
        /// Saved under the name Dimensions but exposed as Measurements. Saved data is matched by
        /// that Name, so changing it would stop existing data from filling this field.
        /// </summary>
        [DataMember(Name = "Dimensions")]
        private readonly ReadOnlyDictionary<string, double> _measurements;
	    [DataMember(Name = "IsSeamEnabled")]
	    private bool _isSeamEnabled;
	    [DataMember(Name = "SeamWidth")]
	    private double _seamWidth;

        /// <summary>
        /// A null measurements argument becomes an empty read-only dictionary, so Measurements is
        /// never null for instances built here.
        /// </summary>
        public PartTemplate(string uniqueId,
                            string description,
                            double cost,
                            string vendor,
                            string vendorStockNumber,
                            PartUnitOfMeasure unitOfMeasure,
                            LengthUnits lengthUnits,
                            ReadOnlyDictionary<string, double> measurements       = null,
                            PartElementTypeConstraint elementTypeConstraint       = PartElementTypeConstraint.All,
                            bool isSeamEnabled                                    = false,
                            double seamWidth                                      = 0.0)
        {
            _uniqueId              = uniqueId;
            _description           = description;
            _cost                  = cost;
            _vendor                = vendor;
            _vendorStockNumber     = vendorStockNumber;
            _unitOfMeasure         = unitOfMeasure;
            _lengthUnits           = lengthUnits;
            _measurements          = measurements ?? new ReadOnlyDictionary<string, double>(new Dictionary<string, double>());
            _elementTypeConstraint = elementTypeConstraint;
	        _isSeamEnabled         = isSeamEnabled;
	        _seamWidth             = seamWidth;
        }

        public string UniqueId => _uniqueId;

        public string Description => _description;

        public double Cost => _cost;

        public string Vendor => _vendor;

        public string VendorStockNumber => _vendorStockNumber;

        public PartUnitOfMeasure UnitOfMeasure => _unitOfMeasure;

        public LengthUnits LengthUnits => _lengthUnits;

        public PartElementTypeConstraint ElementTypeConstraint => _elementTypeConstraint;

        public ReadOnlyDictionary<string, double> Measurements => _measurements;

	    public bool IsSeamEnabled => _isSeamEnabled;

	    public double SeamWidth => _seamWidth;

	    /// <summary>
	    /// Strings that are null, empty or whitespace keep the current value, so With can't set a
	    /// string to blank. Nullable values and measurements replace the current value only when
	    /// given. Example: t.With(cost: 12.5) returns a copy that differs only in Cost, and
	    /// t.With(vendor: " ") keeps the vendor.
	    /// </summary>
	    public PartTemplate With(string uniqueId                                  = null,
                               string description                               = null,
                               double? cost                                     = null,
                               string vendor                                    = null,
                               string vendorStockNumber                         = null,
                               PartUnitOfMeasure? unitOfMeasure                 = null,
                               LengthUnits? lengthUnits                         = null,
                               PartElementTypeConstraint? elementTypeConstraint = null,
                               ReadOnlyDictionary<string, double> measurements  = null,
                               bool? isSeamEnabled = null,
                                double? seamWidth = null)
        {
            // Arguments follow the constructor's order, where measurements comes before
            // elementTypeConstraint, the reverse of With's own parameter order.
            return new PartTemplate(string.IsNullOrWhiteSpace(uniqueId) ? _uniqueId : uniqueId,
                                    string.IsNullOrWhiteSpace(description) ? _description : description,
                                    cost.HasValue ? cost.GetValueOrDefault() : _cost,
                                    string.IsNullOrWhiteSpace(vendor) ? _vendor : vendor,
                                    string.IsNullOrWhiteSpace(vendorStockNumber) ? _vendorStockNumber : vendorStockNumber,
                                    unitOfMeasure.HasValue ? unitOfMeasure.GetValueOrDefault() : _unitOfMeasure,
                                    lengthUnits.HasValue ? lengthUnits.GetValueOrDefault() : _lengthUnits,
                                    measurements ?? _measurements,
                                    elementTypeConstraint.HasValue ? elementTypeConstraint.GetValueOrDefault() : _elementTypeConstraint,
                                    isSeamEnabled.HasValue ? isSeamEnabled.GetValueOrDefault() : _isSeamEnabled,
                seamWidth.HasValue ? seamWidth.GetValueOrDefault() : _seamWidth);
        }
    }
}
