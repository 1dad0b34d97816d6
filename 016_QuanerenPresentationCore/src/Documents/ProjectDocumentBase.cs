/*
 * Adds a project model to the document base and leaves auto-save, rendering to an archive or file,
 * and importing one or several projects to subclasses.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Documents
{
	public abstract class ProjectDocumentBase : Document
	{
		protected ProjectDocumentBase(string fileName) : base(fileName)
		{
		}
		
		public abstract PresentationProject Project { get; }
		public abstract bool AutoSave(string autoSaveFileName);
		public abstract void RenderToArchive();
		public abstract void RenderToFile(string fileName);
		public abstract void Import(PresentationProject project);
		public abstract void Import(IReadOnlyList<PresentationProject> projects);
	}
}
