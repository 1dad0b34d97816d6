/*
 * Unsealed marker state that keeps every default of the State base.
 */
namespace Quaneren.Presentation.Core.Editors.States
{
	public class Rebuilding : State
	{
		public Rebuilding() { }
	}
}
