/*
 * Presents one notch of a continuous entity to the view: its number, icon, process tool,
 * placement, distances from each reference point, selection state and remove requests. The item
 * keeps the entity id and a fixed Notch object, and each read looks the entity up again through
 * Editor. Changing placement or distance builds a new Notch, swaps it into a copy of the entity's
 * dynamic entity list, and passes the rebuilt entity to Editor.ReplaceEntity together with a
 * report. The constructor subscribes to the settings source's length-unit event, so Cleanup must
 * be called to detach it.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Position = Quaneren.Core.Entities.Notches.Position;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	[Obfuscation(Exclude = true)]
	public class NotchItem : ObservableObject, IContextWithBindImage
	{
		public NotchItem(IPatternEditor editor, Guid entityId, Notch notch)
		{
			// Every later entity lookup uses this id, so an empty one is rejected here.
			if (entityId == Guid.Empty) throw new ArgumentException(nameof(entityId));

			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
			Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;

			EntityId = entityId;
			Notch = notch ?? throw new ArgumentNullException(nameof(notch));
			// Seeded from the notch so that the Distance setter's tolerance check compares against
			// the notch's current value.
			_distance = Notch.Position.Distance;
		}

		private void SettingsSource_LengthUnitsChanged(object sender, EventArgs eventArgs)
		{
			// Forwards the length-unit change as a PropertyChanged notification from this item.
			RaisePropertyChanged();
		}

		public override void Cleanup()
		{
			// Without this unsubscription the settings source would keep referencing the item
			// after it is discarded.
			Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
			base.Cleanup();
		}

		public IPatternEditor Editor { get; }
		public IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;

		public Guid EntityId { get; }
		public Notch Notch { get; }
		/// <summary>
		/// One-based position among the entity's Notch-typed dynamic entities; when the entity is
		/// not found, the null chain falls through to 0.
		/// </summary>
		public int NotchNumber => Editor.GetEntity<ContinuousEntity>(EntityId)?.DynamicEntities
			.OfType<Notch>().IndexOf(Notch) + 1 ?? 0;

		/// <summary>
		/// Builds the replacement entity from a copy of the dynamic entity list, putting the new
		/// notch at the old one's index so order is kept; returns null if the entity or the old
		/// notch is not found.
		/// </summary>
		private Entity MakeEntityWithNotch(Notch oldNotch, Notch newNotch)
		{
            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);
			if (entity == null) return null;

			var dynamicEntities = entity.DynamicEntities.ToList();
			var index = dynamicEntities.IndexOf(oldNotch);
			if (index == -1 || index >= dynamicEntities.Count) return null;

			dynamicEntities[index] = newNotch;

			return entity.With(dynamicEntities: dynamicEntities.AsReadOnly());
		}

		/// <summary>
		/// ImageName indexes this map directly, so a notch style missing from it throws
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<Style, string> ImageNames = new Dictionary<Style, string>
		{
            { Style.V, "NotchVeeFill" },
            { Style.Slit, "NotchSlitFill" },
            { Style.T, "NotchTeeFill" },
            { Style.Castle, "NotchCastleFill" }
		};

		public string ImageName => ImageNames[Notch.Style];
		public int ImageWidth => 16;
		public int ImageHeight => 16;

		public Tool ProcessTool
		{
			get
            {
				// With no tool map there is no tool to show.
				if (Editor.EditingSource.ToolMap == null) return null;

				// A layer without its own tool falls back to the first Mark tool; First throws if
				// the map holds none.
				return Editor.EditingSource.ToolMap.TryGetValue(Notch.Layer, out Tool tool)
					? tool
					: Editor.EditingSource.ToolMap.First(p => p.Value.ProcessType == ProcessType.Mark).Value;
			}
		}

		/// <summary>
		/// Leaves the notch at the same spot and changes only the reference point its distance is
		/// measured from; units and side are carried over.
		/// </summary>
		private void ChangeNotchPlacement(Placement placement)
		{
			var entity = Editor.GetEntity<ContinuousEntity>(EntityId);
			if (entity == null) return;

			var position = new Position(
				GetDistanceFrom(placement),
				placement,
				Notch.Position.DistanceUnits,
				Notch.Position.Side 
			);

			var oldNotch = Notch;
			var newNotch = Notch.WithPosition(position);
			var newEntity = MakeEntityWithNotch(oldNotch, Notch.WithPosition(position));

			Editor.ReplaceEntity(entity, newEntity, new Features.Notches.ChangeNotchPlacementReport(entity, newNotch));
		}

		public Placement SelectedPlacement
		{
			get => Notch.Position.Placement;
			set => ChangeNotchPlacement(value);
		}

		public double ElementLength
		{
			// Full element length in the notch's own units: the arc length in native units, 1 for
			// fractional and 100 for percentage.
			get
			{
				var entity = Editor.GetEntity<ContinuousEntity>(EntityId);
				if (entity == null) return 0;

				switch (Notch.Position.DistanceUnits)
				{
					case DistanceUnits.Native: return entity.GetArcLength();
					case DistanceUnits.Fractional: return 1;
					case DistanceUnits.Percentage: return 100;

					default: throw new ArgumentOutOfRangeException(nameof(DistanceUnits), Notch.Position.DistanceUnits, null);
				}
			}
		}

		/// <summary>
		/// Converts a distance measured from the start. With length 100 and distance 30, Middle
		/// gives 30 - 50 = -20 and End gives 100 - 30 = 70.
		/// </summary>
		private double GetDistanceFromStart(Placement placement)
		{
			switch (placement)
			{
				case Placement.Start: return Notch.Position.Distance;
				case Placement.Middle: return Notch.Position.Distance - ElementLength / 2;
				case Placement.End: return ElementLength - Notch.Position.Distance;

				default: throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
			}
		}

		/// <summary>
		/// Converts a distance measured from the middle. With length 100 and distance 10, Start
		/// gives 50 + 10 = 60 and End gives 100 - 60 = 40.
		/// </summary>
		private double GetDistanceFromMiddle(Placement placement)
		{
			switch (placement)
			{
				case Placement.Start: return (ElementLength / 2) + Notch.Position.Distance;
				case Placement.Middle: return Notch.Position.Distance;
				case Placement.End: return ElementLength - ((ElementLength / 2) + Notch.Position.Distance);

				default: throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
			}
		}

		/// <summary>
		/// Converts a distance measured from the end. With length 100 and distance 30, Start gives
		/// 70 and Middle gives 100 - 30 - 50 = 20.
		/// </summary>
		private double GetDistanceFromEnd(Placement placement)
		{
			switch (placement)
			{
				case Placement.Start: return ElementLength - Notch.Position.Distance;
				case Placement.Middle: return ElementLength - Notch.Position.Distance - ElementLength / 2;
				case Placement.End: return Notch.Position.Distance;

				default: throw new ArgumentOutOfRangeException(nameof(placement), placement, null);
			}
		}

		/// <summary>
		/// The notch's current placement selects the converter, and the target placement selects
		/// the case inside it.
		/// </summary>
		private double GetDistanceFrom(Placement placement)
		{
			switch (Notch.Position.Placement)
			{
				case Placement.Start: return GetDistanceFromStart(placement);
				case Placement.Middle: return GetDistanceFromMiddle(placement);
				case Placement.End: return GetDistanceFromEnd(placement);
			}

			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Each of these three properties returns the stored distance when it already uses that
		/// reference point, and converts it otherwise.
		/// </summary>
		public double StartDistance => Notch.Position.Placement == Placement.Start
			? Notch.Position.Distance
			: GetDistanceFrom(Placement.Start);

		public double MiddleDistance => Notch.Position.Placement == Placement.Middle
			? Notch.Position.Distance
			: GetDistanceFrom(Placement.Middle);

		public double EndDistance => Notch.Position.Placement == Placement.End
			? Notch.Position.Distance
			: GetDistanceFrom(Placement.End);

		/// <summary>
		/// Keeps placement, units and side, and passes ElementLength to the new Position along with
		/// the new distance.
		/// </summary>
		private void ChangeNotchDistance(double distance)
		{
            var entity = Editor.GetEntity<ContinuousEntity>(EntityId);
			if (entity == null) return;

			var position = new Position(distance, Notch.Position.Placement, Notch.Position.DistanceUnits, Notch.Position.Side, ElementLength);

			var oldNotch = Notch;
			var newNotch = Notch.WithPosition(position);
			var newEntity = MakeEntityWithNotch(oldNotch, Notch.WithPosition(position));

			Editor.ReplaceEntity(entity, newEntity, new Features.Notches.ChangeNotchDistanceReport(entity, newNotch));
		}

		private double _distance;
		public double Distance
		{
			get => _distance;
			set
			{
                // Changes smaller than the native length tolerance are ignored and produce no
                // entity replacement.
                if (Math.Abs(_distance - value) < Editor.EditingSource.SettingsSource.NativeLengthUnitsTolerance) return;

                // The field is updated before the entity is replaced, so the bound value does not
                // wait for the editor.
                Set(() => Distance, ref _distance, value);
                ChangeNotchDistance(value);                
			}
		}

		public bool IsDistanceUnitsPercentage => Notch.Position.DistanceUnits == DistanceUnits.Percentage;

		private bool _isSelected;
		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				Set(() => IsSelected, ref _isSelected, value);
				// Raised on every set, even when the value did not change.
				IsSelectedChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public event EventHandler IsSelectedChanged;

		public event EventHandler RemoveRequested;

		private RelayCommand _removeCommand;
		public RelayCommand RemoveCommand
		{
			// The command is created on first access and reused afterwards.
			get { return _removeCommand ?? (_removeCommand = new RelayCommand(Remove)); }
		}
		private void Remove()
		{
			// Removal itself is left to whoever handles this event.
			RemoveRequested?.Invoke(this, EventArgs.Empty);
		}
	}
}
