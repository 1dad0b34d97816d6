/*
 * Describes each kind of column a user can pick in column configuration. The abstract base gives
 * every kind a settable Enabled flag and a fixed 16×16 image size for IContextWithBindImage. Each
 * sealed-in-practice subclass pins one ColumnType value, a localized name and description read
 * from Resources, and an image name. Apart from Enabled, an instance holds no state, so two
 * instances of the same subclass differ only in that flag. Code that needs a ColumnType shown in
 * the interface can use the matching subclass to get its label and icon.
 */
using Quaneren.Core;
using Workflow.Data.Configuration;
using Workflow.Properties;

namespace Workflow.Preferences.ColumnConfiguration
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Base for underlying ColumnConfiguration types.
    /// </summary>
    public abstract class ColumnConfigType : IContextWithBindImage
    {
        /// <summary>
        /// Each subclass returns one fixed enum value. This is what links the display object back
        /// to the configuration data.
        /// </summary>
        public abstract ColumnType ColumnType { get; }
        /// <summary>
        /// This is the only mutable member. Everything else is fixed per subclass, so toggling it
        /// is the sole per-instance change.
        /// </summary>
        public bool Enabled { get; set; }

        // The name of the column config to display in interface
        public abstract  string Name { get; }

        // Short description to display in interface
        public abstract string Description { get; }

        /// <summary>
        /// The size is the same for every subclass. Only ImageName varies the icon.
        /// </summary>
        public int ImageWidth => 16;
        public int ImageHeight => 16;
        public abstract string ImageName { get; }
    }
    
    public class ProductIdColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.ProductIdColumn;

        public override string Name => Resources.ProductID;

        public override string Description => Resources.ProductIdColumnDescription;

        public override string ImageName => "Product";
    }

    public class RequiredProductPropertyColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.RequiredProductPropertyColumn;

        public override string Name => Resources.RequiredProductProperty;

        public override string Description => Resources.RequiredPropertyColumnDescription;

        public override string ImageName => "RequiredProperty";
    }

    public class ProductBinPropertyColumn : ColumnConfigType
    {
        /// <summary>
        /// This binds to the OptionalProductBinColumn member, not to a member named after the
        /// class.
        /// </summary>
        public override ColumnType ColumnType => ColumnType.OptionalProductBinColumn;

        public override string Name => Resources.ProductBin;

        public override string Description => Resources.BinIdColumnDescription;

        public override string ImageName => "BinProperty";
    }

    public class MaterialIdPropertyColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.MaterialIdColumn;

        public override string Name => Resources.MaterialId;

        public override string Description => Resources.MaterialIdColumnDescription;

        public override string ImageName => "MaterialID";
    }

    public class PatternRotationalPropertyColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.PatternRotationalParameterColumn;

        public override string Name => Resources.RotationProperty;

        public override string Description => Resources.RotationColumnDescription;

        public override string ImageName => "RotationalProperty";
    }

    public class TemplatesLengthVariableColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.TemplatesLengthVariableColumn;

        public override string Name => Resources.TemplatesLengthVariable;

        public override string Description => Resources.TemplatesLengthColumnDescription;

        /// <summary>
        /// The length, angle and text template columns all share this image. Only their ColumnType,
        /// name and description tell them apart.
        /// </summary>
        public override string ImageName => "TemplatesVariable";
    }

    public class TemplatesAngleVariableColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.TemplatesAngleVariableColumn;

        public override string Name => Resources.TemplatesAngleVariable;

        public override string Description => Resources.TemplatesAngleColumnDescription;

        public override string ImageName => "TemplatesVariable";
    }

    public class TemplatesStringVariableColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.TemplatesStringVariableColumn;

        public override string Name => Resources.TemplatesTextVariable;

        public override string Description => Resources.TemplatesTextColumnDescription;

        public override string ImageName => "TemplatesVariable";
    }

    public class TextReplacementColumn : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.TextReplacementColumn;

        public override string Name => Resources.TextReplacement;

        public override string Description => Resources.TextReplacementColumnDescription;

        public override string ImageName => "Text";
    }

    public class ColumnNotAssigned : ColumnConfigType
    {
        public override ColumnType ColumnType => ColumnType.NotAssigned;

        public override string Name => Resources.Unassigned;

        public override string Description => Resources.NotAssignedColumnDescription;

        /// <summary>
        /// An unassigned column is shown with the warning image, setting it apart from every
        /// assigned kind.
        /// </summary>
        public override string ImageName => "Warning";
    }
}
