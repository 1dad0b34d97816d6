namespace Plugin.Templates.UI.Tools.Measuring
{
	/// <summary>
	/// What the measuring tool measures: the distance between two template points, the angle
	/// between two lines, or the length of one entity.
	/// </summary>
	public enum MeasureMode
	{
		Length,
		Angle,
		Entity
	}
}
