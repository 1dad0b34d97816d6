/*
 * Supplies the WPF resource keys under which themes define the templates editor's brushes and the
 * formula views' syntax colours. Each key is a ComponentResourceKey made of the AssetResourceKeys
 * type and a string id equal to the property name. It is created on first read and then cached in
 * a matching static field. Because such keys compare by type and id, a theme dictionary entry
 * declared with the same type and id matches them. The keys fall into two groups: template points,
 * originals, measure lines and control kinds first, then formula parts.
 */
using System.Windows;

namespace Plugin.Templates.UI.Themes
{
    /// <summary>
    /// Keys of the theme brushes the templates editor and its formula views look up; a theme may
    /// leave any of them out, and the code then uses its own default colour.
    /// </summary>
    public static class AssetResourceKeys
    {
        /// <summary>
        /// Null until TemplateBrushTemplatePointFree is first read; every field here backs the
        /// property of the same name.
        /// </summary>
        private static ComponentResourceKey _templateBrushTemplatePointFree;
        private static ComponentResourceKey _templateBrushTemplatePointPartial;
        private static ComponentResourceKey _templateBrushTemplatePointSpecified;
        private static ComponentResourceKey _templateBrushTemplatePointPartialDisabled;
        private static ComponentResourceKey _templateBrushTemplatePointSpecifiedDisabled;
        private static ComponentResourceKey _templateBrushTemplatePointFreeDisabled;
        private static ComponentResourceKey _templateBrushOriginal;
        /// <summary>
        /// The one non-formula key without the TemplateBrush prefix in its id.
        /// </summary>
        private static ComponentResourceKey _measureLineStrokeBrush;
        private static ComponentResourceKey _templateBrushExtender;
        private static ComponentResourceKey _templateBrushDistanceExtender;
        private static ComponentResourceKey _templateBrushUndeterminedDirectionExtender;
        private static ComponentResourceKey _templateBrushAdjuster;
        private static ComponentResourceKey _templateBrushEnhancer;
        private static ComponentResourceKey _templateBrushModifier;
        /// <summary>
        /// A single constraint key, while the TemplateBrush enum names DirectionalConstraint and
        /// AngleConstraint separately.
        /// </summary>
        private static ComponentResourceKey _templateBrushConstraint;
        private static ComponentResourceKey _templateBrushExpander;
        /// <summary>
        /// From here on the keys belong to the formula views, one per kind of formula part.
        /// </summary>
        private static ComponentResourceKey _formulaNumberBrush;
        private static ComponentResourceKey _formulaSymbolBrush;
        private static ComponentResourceKey _formulaVariableBrush;
        private static ComponentResourceKey _formulaParenthesisBrush;
        private static ComponentResourceKey _formulaTextBrush;
        private static ComponentResourceKey _formulaFunctionBrush;
        private static ComponentResourceKey _formulaCastBrush;

        /// <summary>
        /// Trace: the first read finds the field null, builds the key with id
        /// TemplateBrushTemplatePointFree and stores it, and later reads return that instance. A
        /// fresh key with the same type and id would still compare equal, so the cache saves
        /// allocations rather than being needed for lookups.
        /// </summary>
        public static ResourceKey TemplateBrushTemplatePointFree => _templateBrushTemplatePointFree ?? (_templateBrushTemplatePointFree = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointFree"));
        /// <summary>
        /// Typed as the base ResourceKey, though the object is always a ComponentResourceKey.
        /// </summary>
        public static ResourceKey TemplateBrushTemplatePointPartial => _templateBrushTemplatePointPartial ?? (_templateBrushTemplatePointPartial = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointPartial"));
        public static ResourceKey TemplateBrushTemplatePointSpecified => _templateBrushTemplatePointSpecified ?? (_templateBrushTemplatePointSpecified = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointSpecified"));
        public static ResourceKey TemplateBrushTemplatePointPartialDisabled => _templateBrushTemplatePointPartialDisabled ?? (_templateBrushTemplatePointPartialDisabled = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointPartialDisabled"));
        public static ResourceKey TemplateBrushTemplatePointSpecifiedDisabled => _templateBrushTemplatePointSpecifiedDisabled ?? (_templateBrushTemplatePointSpecifiedDisabled = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointSpecifiedDisabled"));
        public static ResourceKey TemplateBrushTemplatePointFreeDisabled => _templateBrushTemplatePointFreeDisabled ?? (_templateBrushTemplatePointFreeDisabled = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushTemplatePointFreeDisabled"));
        /// <summary>
        /// The id is a literal string, not nameof, so renaming this property leaves the key and the
        /// theme entries unchanged.
        /// </summary>
        public static ResourceKey TemplateBrushOriginal => _templateBrushOriginal ?? (_templateBrushOriginal = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushOriginal"));
        /// <summary>
        /// The id is MeasureLineStrokeBrush, so a theme must declare it under that id and this
        /// type.
        /// </summary>
        public static ResourceKey MeasureLineStrokeBrush => _measureLineStrokeBrush ?? (_measureLineStrokeBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "MeasureLineStrokeBrush"));
        /// <summary>
        /// In the TemplateBrush enum, DirectionExtender aliases Extender and
        /// ConstrainingDirectionExtender aliases DistanceExtender.
        /// </summary>
        public static ResourceKey TemplateBrushExtender => _templateBrushExtender ?? (_templateBrushExtender = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushExtender"));
        public static ResourceKey TemplateBrushDistanceExtender => _templateBrushDistanceExtender ?? (_templateBrushDistanceExtender = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushDistanceExtender"));
        public static ResourceKey TemplateBrushUndeterminedDirectionExtender => _templateBrushUndeterminedDirectionExtender ?? (_templateBrushUndeterminedDirectionExtender = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushUndeterminedDirectionExtender"));
        public static ResourceKey TemplateBrushAdjuster => _templateBrushAdjuster ?? (_templateBrushAdjuster = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushAdjuster"));
        public static ResourceKey TemplateBrushEnhancer => _templateBrushEnhancer ?? (_templateBrushEnhancer = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushEnhancer"));
        public static ResourceKey TemplateBrushModifier => _templateBrushModifier ?? (_templateBrushModifier = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushModifier"));
        /// <summary>
        /// One key with id TemplateBrushConstraint, so a theme supplies a single brush for it.
        /// </summary>
        public static ResourceKey TemplateBrushConstraint => _templateBrushConstraint ?? (_templateBrushConstraint = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushConstraint"));
        public static ResourceKey TemplateBrushExpander => _templateBrushExpander ?? (_templateBrushExpander = new ComponentResourceKey(typeof(AssetResourceKeys), "TemplateBrushExpander"));
        public static ResourceKey FormulaNumberBrush => _formulaNumberBrush ?? (_formulaNumberBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaNumberBrush"));
        public static ResourceKey FormulaSymbolBrush => _formulaSymbolBrush ?? (_formulaSymbolBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaSymbolBrush"));
        public static ResourceKey FormulaVariableBrush => _formulaVariableBrush ?? (_formulaVariableBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaVariableBrush"));
        public static ResourceKey FormulaParenthesisBrush => _formulaParenthesisBrush ?? (_formulaParenthesisBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaParenthesisBrush"));
        public static ResourceKey FormulaTextBrush => _formulaTextBrush ?? (_formulaTextBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaTextBrush"));
        public static ResourceKey FormulaFunctionBrush => _formulaFunctionBrush ?? (_formulaFunctionBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaFunctionBrush"));
        /// <summary>
        /// Last key; a new brush needs a field and a property in this same pattern, with its id
        /// matching the theme entry.
        /// </summary>
        public static ResourceKey FormulaCastBrush => _formulaCastBrush ?? (_formulaCastBrush = new ComponentResourceKey(typeof(AssetResourceKeys), "FormulaCastBrush"));
    }
}
