namespace Plugin.Templates.UI.Presentation.Editor
{
	/// <summary>
	/// Keys of the common and control brushes of the templates editor; see
	/// <see cref="TemplateBrushes"/>.
	/// </summary>
	public enum TemplateBrush
	{
		Transparent,
		Background,
		Centermark,
		BoxPerimeter,
		SpatialGridLine,
		Original,
		MeasureLineStroke,
		TemplatePointFree,
		TemplatePointPartial,
		TemplatePointSpecified,
		TemplatePointFreeDisabled,
		TemplatePointPartialDisabled,
		TemplatePointSpecifiedDisabled,
		DescriptionPointUsed,
		DescriptionPointUsedDisabled,
		DescriptionPointUnused,
		DescriptionPointUnusedDisabled,
		DescriptionPointUnusedPartially,
		DescriptionPointUnusedPartiallyDisabled,
		Extender,
		DistanceExtender,
		DirectionExtender,
		ConstrainingDirectionExtender,
		UndeterminedDirectionExtender,
		Adjuster,
		Enhancer,
		Modifier,
		DirectionalConstraint,
		AngleConstraint,
		Expander
	}
}
