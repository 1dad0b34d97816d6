/*
 * Event payload carrying the project, the completed numbered copies, the job start point, an X
 * position and a frame width, all fixed at construction.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using System;

namespace Quaneren.Plotting.UI
{
	public class ConveyorProjectorEventArgs : EventArgs
	{
		/// <summary>
		/// No argument is checked, so null project or list values pass straight through to
		/// handlers.
		/// </summary>
		public ConveyorProjectorEventArgs(ProjectDefinition projectDefinition, PresentationProject project, ConcurrentList<NumberedCopyId> completedPatterns, Point2d jobStartPoint, double xPosition, double frameWidth)
		{
			this.ProjectDefinition = projectDefinition;
			this.Project = project;
			this.CompletedPatterns = completedPatterns;
			this.JobStartPoint = jobStartPoint;
			this.XPosition = xPosition;
			this.FrameWidth = frameWidth;
		}

		public ProjectDefinition ProjectDefinition { get; }
		public PresentationProject Project { get; }
		public ConcurrentList<NumberedCopyId> CompletedPatterns { get; }
		public Point2d JobStartPoint { get; }
		public double XPosition { get; }
		public double FrameWidth { get; }
	}
}
