/*
 * Holds the guide visuals for undoing or redoing their addition or removal.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System.Collections.Generic;
	using System.Linq;
	using Visuals;

	public class AddRemoveGuidesUndoData
	{
		public AddRemoveGuidesUndoData(IEnumerable<GuideVisual> visuals)
		{
			// ToList enumerates the sequence once, so the stored list stays fixed even if the
			// source changes later.
			Visuals = visuals.ToList().AsReadOnly();
		}

		public IReadOnlyCollection<GuideVisual> Visuals { get; }
	}
}
