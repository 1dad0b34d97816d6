/*
 * A list of FrameContainer frames that adds no members of its own.
 */
using System.Collections.Generic;

namespace Quaneren.Plotting.Sorting
{
	public class TimelineFrames : List<FrameContainer>
	{
	}
}
