/*
 * Empty, continuously rendered state; its type alone marks it, with no data.
 */
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class Measuring : State, IContinuousRenderState
	{
	}
}
