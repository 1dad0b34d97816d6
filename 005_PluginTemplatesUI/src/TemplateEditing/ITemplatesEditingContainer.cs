using System;

namespace Plugin.Templates.UI.TemplateEditing
{
	/// <summary>
	/// A templates editing session as the host sees it: it reports how the session ended and is
	/// cleaned up when its window closes.
	/// </summary>
	public interface ITemplatesEditingContainer
	{
		event EventHandler<TemplatesClosedEventArgs> Accepted;

		event EventHandler<TemplatesClosedEventArgs> Cancelled;

		void Cleanup();
	}
}
