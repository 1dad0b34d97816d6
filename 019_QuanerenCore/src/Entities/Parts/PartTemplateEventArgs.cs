/*
 * Carries a part template for an event; the constructor rejects null, so Template is never null.
 */
using System;

namespace Quaneren.Core.Entities.Parts
{
	public class PartTemplateEventArgs : EventArgs
	{
		private readonly PartTemplate _template;

		public PartTemplateEventArgs(PartTemplate template)
		{
			if (template == null) throw new NullReferenceException("A required dependency was null.");
			_template = template;
		}

		public PartTemplate Template => _template;
	}
}
