using System.Collections.Generic;
using Quaneren.Presentation.Core.Data;

namespace Workflow.Data.Product
{
	/// <summary>
	/// Class used to cache loaded project files to reduce the overhead of repeatedly loading large files when most workflow fields are the same.
	/// </summary>
	public static class WorkflowProjectFileCache
	{
		/// <summary>
		/// Gets or sets a value indicating if the cache should be used.
		/// </summary>
		public static bool IsEnabled { get; set; }

		/// <summary>
		/// Gets a project from the cache if one has been cached with the specified path.  Returns null if the project has not been loaded.
		/// </summary>
		public static PresentationProject GetProject(string path)
		{
			// When the cache is disabled, every lookup misses, even for projects added while it
			// was enabled.
			if (!IsEnabled) return null;

			// The lock keeps the dictionary consistent when threads read and write at once. Keys
			// use the default case-sensitive comparer, so "C:\a.prj" and "c:\a.prj" are separate
			// entries.
			lock (_cachedProjectsLock)
				return _cachedProjects.ContainsKey(path) ? _cachedProjects[path] : null;
		}

		/// <summary>
		/// Adds a project to the cache.  Note that the cache should be cleared before workflow execution since the files may be edited while they are loaded from cache.
		/// </summary>
		public static void AddProject(string path, PresentationProject project)
		{
			// While disabled, additions are dropped rather than stored for later.
			if (!IsEnabled) return;

			lock (_cachedProjectsLock)
			{
				// Adding a path that is already cached replaces the old project instead of
				// throwing.
				if (_cachedProjects.ContainsKey(path))
					_cachedProjects[path] = project;
				else
					_cachedProjects.Add(path, project);
			}
		}

		/// <summary>
		/// Clears all cached projects.
		/// </summary>
		public static void Clear()
		{
			// This runs even while the cache is disabled, so stale entries can be removed before
			// it is enabled again.
			lock (_cachedProjectsLock)
				_cachedProjects.Clear();
		}


		// Key: Path to the project file
		// Value: Associated project
		private static readonly Dictionary<string, PresentationProject> _cachedProjects = new Dictionary<string, PresentationProject>();
		private static readonly object _cachedProjectsLock = new object();
	}
}
