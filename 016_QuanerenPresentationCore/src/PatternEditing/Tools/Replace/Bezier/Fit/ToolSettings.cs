/*
 * Holds the Bezier fit tool's settings: a maximum tolerance limited to the range 0.01 to 1, and a
 * boolean flag for updating it. Each setting has a default and a static serialization element. The
 * element ties the backing field's name to its version-1 XML name and to the read and build
 * functions used by the generated XML reader and builder.
 */
using Quaneren.Presentation.Core.Properties;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit;

[Obfuscation(Exclude = true)]
public class ToolSettings : ToolSettingsBase
{
    #region Static Stuff

    public static readonly double MaximumToleranceDefault = 0.01;
    /// <summary>
    /// Keyed by the backing field name through nameof, so renaming _maximumTolerance changes the
    /// key the serializer uses.
    /// </summary>
    public static readonly Quaneren.Core.Serialization.AtomicElement<double> MaximumToleranceElement = new(nameof(_maximumTolerance), MaximumToleranceDefault, new Quaneren.Core.Serialization.AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.MaximumTolerance, Quaneren.Core.Serialization.AtomicReader.ReadAsDouble, Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs<double>));

    public static readonly bool MaximumToleranceUpdateDefault = true;
    public static readonly Quaneren.Core.Serialization.AtomicElement<bool> MaximumToleranceUpdateElement = new(nameof(_maximumToleranceUpdate), MaximumToleranceUpdateDefault, new Quaneren.Core.Serialization.AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.MaximumToleranceUpdate, Quaneren.Core.Serialization.AtomicReader.ReadAsBoolean, Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs<bool>));

    #endregion Static Stuff

    #region Title / Category

    public override string Title => Resources.BezierFit;
    public override Type ToolType => typeof(Tool);
    public override string Category => Resources.ReplaceLabel;

    #endregion Title / Category

    #region Maximum Tolerance

    private double _maximumTolerance = MaximumToleranceDefault;

    /// <summary>
    /// Lower and upper bounds the MaximumTolerance setter clamps against.
    /// </summary>
    public double MinimumMaximumTolerance => 0.01;
    public double MaximumMaximumTolerance => 1;

    public double MaximumTolerance
    {
        get => _maximumTolerance;
        set
        {
            // Out-of-range values are clamped, not rejected: 2 becomes 1, 0.001 becomes 0.01, and
            // 0.5 is kept.
            double boundedValue = value;
            if (value < MinimumMaximumTolerance)
            {
                boundedValue = MinimumMaximumTolerance;
            }
            else if (value > MaximumMaximumTolerance)
            {
                boundedValue = MaximumMaximumTolerance;
            }

            Set(() => MaximumTolerance, ref _maximumTolerance, boundedValue);
        }
    }

    #endregion Maximum Tolerance

    #region Maximum Tolerance Update

    private bool _maximumToleranceUpdate = MaximumToleranceUpdateDefault;

    public bool MaximumToleranceUpdate
    {
        get => _maximumToleranceUpdate;
        set => Set(() => MaximumToleranceUpdate, ref _maximumToleranceUpdate, value);
    }

    #endregion Maximum Tolerance Update
}
