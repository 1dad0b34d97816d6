/*
 * Steps an automated job through its iterations, one pattern per iteration when several are given,
 * and derives each iteration's fiducial locations. The master fiducial is moved into the current
 * pattern's local coordinates, and user-defined fiducials are shifted left by the space taken by
 * the patterns already done. It also records the newest undo operation at construction, so the
 * document can later be rolled back to it with the redo history cleared.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Plotting.UI
{
	public class JobAutomationManager : ObservableObject
	{
		/// <summary>
		/// The object name that tags the nest editor's changes made for the automation
		/// (ChangesCompletedEventArgs.ObjectName).
		/// </summary>
		public const string NestEditorObjectName = nameof(JobAutomationManager);

		private readonly Manager _undoManager;
		private readonly Operation _startingOperation;
		private IReadOnlyList<Point2d> _userDefinedMasterFiducialLocations;
		private readonly Point2d? _patternMasterFiducialLocation;

		public JobAutomationManager(Manager undoManager, int totalIterations, IList<AutomatablePattern> patterns, PatternTypeForPrintShot patternType, Point2d? patternMasterFiducialLocation = null)
		{
			_undoManager = undoManager ?? throw new ArgumentNullException("undoManager");
			// Last() throws on an empty undo list, so at least one undo operation must exist when
			// the manager is created.
			_startingOperation = undoManager.UndoOperations.Last();
			TotalIterations = totalIterations;
			PatternType = patternType;
			Patterns = new ReadOnlyCollection<AutomatablePattern>(patterns);
			_patternMasterFiducialLocation = patternMasterFiducialLocation;

			// With two or more patterns, the pattern count replaces totalIterations; with one
			// pattern or none, the given value stands.
			if (Patterns.Count > 1)
				TotalIterations = Patterns.Count;
		}

		public int TotalIterations { get; }
		public PatternTypeForPrintShot PatternType { get; }
		public ReadOnlyCollection<AutomatablePattern> Patterns { get; }

		public int CurrentIteration { get; private set; }

		public int CurrentNumber
		{
			get
			{
				return CurrentIteration + 1;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return CurrentIteration >= TotalIterations;
			}
		}

		public void NextIteration()
		{
			CurrentIteration++;
			this.RaisePropertyChanged(() => CurrentIteration);
			this.RaisePropertyChanged(() => CurrentNumber);
		}

		public AutomatablePattern GetCurrentPattern()
		{
			if (!Patterns.Any())
				return null;

			return Patterns.ElementAtOrDefault(CurrentIteration);
		}

		public Point2d? GetCurrentPatternMasterFiducialLocation()
		{
			if (!_patternMasterFiducialLocation.HasValue)
				return null;

			return GetCurrentPattern()?.GetPointRelativeToPattern(_patternMasterFiducialLocation.Value);
		}

		public void TrySetUserDefinedMasterFiducialLocations(IReadOnlyList<Point2d> locations)
		{
			// Only the first non-null list is kept, and passing null leaves room for a later call.
			if (_userDefinedMasterFiducialLocations == null)
				_userDefinedMasterFiducialLocations = locations;
		}

		public IReadOnlyList<Point2d> GetCurrentUserDefinedMasterFiducialLocations(out double offset)
		{
			offset = 0;

			if (_userDefinedMasterFiducialLocations == null)
				return new Point2d[0];

			if (Patterns.Any())
			{
				// Adds each earlier pattern's convey distance, or its bounds width when it has
				// none. Example: pattern 0 conveys 100 and pattern 1 is 80 wide, so at iteration 2
				// the offset is 180 and a fiducial at X 250 becomes X 70.
				for (int x = 0; x < CurrentIteration; x++)
				{
					if (x >= Patterns.Count)
						break;

					if (Patterns[x].HasConveyDistance)
						offset += Patterns[x].ConveyDistance;
					else
						offset += Patterns[x].Pattern.GetBounds().Width;
				}
			}

			Point2d[] locations = new Point2d[_userDefinedMasterFiducialLocations.Count];

			for (int x = 0; x < _userDefinedMasterFiducialLocations.Count; x++)
				locations[x] = new Point2d(_userDefinedMasterFiducialLocations[x].X - offset, _userDefinedMasterFiducialLocations[x].Y);

			return locations;
		}

		public bool RestoreToStartingUndoOperation()
		{
			if (_startingOperation == null)
				return false;

			int startingIndex = _undoManager.UndoOperations.IndexOf(_startingOperation);

			if (startingIndex == -1)
				return false;

			int count = _undoManager.UndoOperations.Count - startingIndex;

			if (count <= 0)
				return false;

			// Subscribing before SelectedReport is set means the completion is caught; the handler
			// then unsubscribes and clears the redo operations, so the undone steps cannot be
			// redone.
			_undoManager.SelectedReportTaskCompleted += _undoManager_SelectedReportTaskCompleted;
			_undoManager.SelectedReport = _startingOperation.Report;

			return true;
		}

		private void _undoManager_SelectedReportTaskCompleted(object sender, EventArgs e)
		{
			_undoManager.SelectedReportTaskCompleted -= _undoManager_SelectedReportTaskCompleted;
			_undoManager.ClearRedoOperations();
		}
	}
}
