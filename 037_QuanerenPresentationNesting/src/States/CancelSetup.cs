/*
 * Editor state type that adds no members of its own.
 */
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.States
{
	public class CancelSetup : State
	{
	}
}
