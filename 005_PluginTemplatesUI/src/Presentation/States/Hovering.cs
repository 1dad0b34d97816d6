/*
 * Hover states under viewer navigation. The pattern variant carries no data. The control variant
 * keeps the list of control visuals it is given and rejects null.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using System;
	using System.Collections.Generic;
	using Visuals;

	public abstract class Hovering : ViewerNavigation
	{
		protected Hovering() { }
	}

	public sealed class HoveringOnPattern : Hovering
	{
		public HoveringOnPattern()
		{
		}
	}

	public sealed class HoveringOnControl : Hovering
	{
		private readonly List<ControlVisual> _controls;

		public HoveringOnControl(List<ControlVisual> controls)
		{
			_controls = controls ?? throw new ArgumentNullException(nameof(controls));
		}

		public List<ControlVisual> Controls => _controls;
	}
}
