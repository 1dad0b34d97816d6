/*
 * Carries an old and a new Notch, with the visual and tool host from HostSource, for replacing one
 * notch with the other.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class ReplaceNotchSource : HostSource
	{
		public ReplaceNotchSource(EntityVisual visual, IToolHost host, Notch oldNotch, Notch newNotch)
			: base(visual, host)
		{
			OldNotch = oldNotch;
			NewNotch = newNotch;
		}

		public Notch OldNotch { get; private set; }
		public Notch NewNotch { get; private set; }
	}
}
