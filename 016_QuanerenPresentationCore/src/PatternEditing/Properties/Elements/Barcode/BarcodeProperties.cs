/*
 * Supplies the property panel's header text, the image key "Barcode" and a BarcodeGeometry built
 * from the host and visual kept by BaseProperties. The geometry is made on first request and then
 * cached, so every later read returns the same object.
 */
using System.Reflection;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.Converters;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeProperties : BaseProperties
    {
        #region Variables
        private BarcodeGeometry _geometry;

        #endregion

        #region Constructor
        public BarcodeProperties(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
        }

        #endregion

        #region Properties
        public override string Header
        {
            get { return Resources.BarcodePropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Barcode"; }
        }

        public override Geometry Geometry
        {
            // The cached instance keeps the values it read when it was created, so the values
            // shown do not follow later edits unless a new BarcodeProperties is built.
            get { return _geometry ?? (_geometry = new BarcodeGeometry(Host, Visual)); }
        }
        #endregion
    }
}
