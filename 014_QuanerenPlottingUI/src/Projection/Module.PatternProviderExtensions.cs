using System;
using System.Linq;
using System.Windows;

using Quaneren.Presentation.Core.Editors;



namespace Quaneren.Plotting.UI.Projection
{
	/// <summary>
	/// EventArgs providing information to the StaticProjector.PatternCompleted subscribers
	/// about the original source project and start point that were used to build the
	/// completed Pattern. 
	/// </summary>
	public class StaticProjectorEventArgs : EventArgs
	{
		#region public constructors

		/// <summary>Creates a new StaticProjectorEventArgs from the inputs</summary>
		/// <param name="projectDefinition">Project configuration information</param>
		/// <param name="project">Project data being projectged</param>
		/// <param name="jobStartPoint">Start point in Machine units for the Job</param>
		/// <param name="completedPattern">the id of Pattern which just completed</param>
		public StaticProjectorEventArgs(
			ProjectDefinition projectDefinition,
			Presentation.Core.Data.PresentationProject project,
			Core.Geometry.Point2d jobStartPoint,
			Guid completedPattern)
		{
			// Values are stored exactly as given, with no null checks, so subscribers must handle
			// a null definition or project themselves.
			this.ProjectDefinition = projectDefinition;
			this.Project = project;
			this.JobStartPoint = jobStartPoint;
			// Only the id of the completed Pattern is carried, so subscribers look up the Pattern
			// itself through Project.
			this.CompletedPattern = completedPattern;
		}

		#endregion

		/// <summary>Project configuration information for the Project providing the Pattern</summary>
		public ProjectDefinition ProjectDefinition { get; }

		/// <summary>Project data providing the Pattern</summary>
		public Presentation.Core.Data.PresentationProject Project { get; }

		/// <summary>Start point for the given Project</summary>
		public Core.Geometry.Point2d JobStartPoint { get; }

		/// <summary>The id of the completed Pattern</summary>
		public Guid CompletedPattern { get; }
	}



}
