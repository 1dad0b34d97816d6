namespace Plugin.Templates.UI.Presentation.Editor
{
	/// <summary>
	/// Keys of the common and control brushes of the templates editor; see
	/// <see cref="TemplateBrushes"/>. TemplatePointVisual and ControlVisual name some brushes
	/// otherwise than TemplateBrushes registers them: those names are aliases of the registered
	/// keys (a point with two degrees of freedom left is a free point, one is partial, none is
	/// specified; a direction extender uses the extender brush, a constraining one the distance
	/// extender brush).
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
		Extender,
		DistanceExtender,
		UndeterminedDirectionExtender,
		Adjuster,
		Enhancer,
		Modifier,
		DirectionalConstraint,
		AngleConstraint,
		Expander,

		DescriptionPointUsed = TemplatePointFree,
		DescriptionPointUsedDisabled = TemplatePointFreeDisabled,
		DescriptionPointUnusedPartially = TemplatePointPartial,
		DescriptionPointUnusedPartiallyDisabled = TemplatePointPartialDisabled,
		DescriptionPointUnused = TemplatePointSpecified,
		DescriptionPointUnusedDisabled = TemplatePointSpecifiedDisabled,
		DirectionExtender = Extender,
		ConstrainingDirectionExtender = DistanceExtender
	}
}
