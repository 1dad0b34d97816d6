/*
 * Lets the user set the plot order of pattern entities by clicking labels placed on them. On
 * construction, and again after every undo or redo, a label is built at the bounds center of each
 * entity not on the reference layer, holding a Sticky seeded from that entity's current order.
 * Mouse moves highlight the label under the cursor, a left click writes the running counter into
 * it, and the panel's commands reset the counter or clear every order. Nothing reaches the pattern
 * until Cleanup, which replaces each entity whose label differs from its order inside one undo
 * step.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;
using Branch = Quaneren.Presentation.Core.Inputs.Branch;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Ordering
{
	/// <summary>
	/// Interaction logic for ToolPanelView.xaml
	/// </summary>
	public partial class ToolPanelView
	{
		public ToolPanelView()
		{
			InitializeComponent();
		}
	}

	[Obfuscation(Exclude = true)]
	public class Tool : ContentTool
	{
		public static readonly string PositionTrackingId = "PositionTracking";
		public static readonly string SelectId = "Select";
		public static readonly string ResetCounterId = "ResetCounter";

		/// <summary>
		/// Sticky and visual currently under the cursor, or null; at most one label is active at a
		/// time.
		/// </summary>
		private StickyGroup _lastStickyGroup;

		/// <summary>
		/// One entry per label overlay, pairing the entity's visual with its StickyView, whose
		/// DataContext is the Sticky that Cleanup compares against the entity.
		/// </summary>
		private readonly List<EntityVisualElement> _stickyViews = new List<EntityVisualElement>();

		public Tool(IToolHost host, Branch branch)
			: base(host, branch)
		{
			BuildStickies();
			host.DeselectAll();
			// Undo and redo can change entity orders, so labels are rebuilt from the pattern and
			// label values not yet applied are discarded.
			host.UndoRedo.Undid += UndoRedo_Undid;
			host.UndoRedo.Redid += UndoRedo_Redid;
		}

		public override string Name => Resources.PlotOrderTool;

		public override string Description => Resources.PlotOrderToolDescription;

		private ToolPanelView _view;

		public override object View => _view ?? (_view = new ToolPanelView {DataContext = this});

		public override string ImageName => "InternalOrder";
		
		protected override bool CanAccept()
		{
			return false;
		}

		private void BuildStickies()
		{
			// Clearing the hover first keeps _lastStickyGroup from pointing at a Sticky whose
			// overlay is about to be removed.
			DeactivateStickyGroup();

			Host.RemoveStickyOverlays(_stickyViews.Select(v => v.Element));
			_stickyViews.Clear();

			var grouping = Host.EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.Discreet | CycleGroups.Continuous);

			// Entities from cycle paths and discrete entities are merged into one sequence, and
			// those on the reference layer get no label.
			var entities = grouping.PathsResult.SelectMany(c => c).Cast<Entity>().Concat(grouping.DiscreteEntities).Where(e => !e.Layer.References(Host.EditingSource.ReferenceLayer));

			foreach (var entity in entities.ToList())
			{
				var midPoint = entity.GetBounds().Center;

				var sticky = new StickyView
				{
					VerticalAlignment = System.Windows.VerticalAlignment.Center, // System.Windows.VerticalAlignment.Center
					HorizontalAlignment = System.Windows.HorizontalAlignment.Center, // System.Windows.HorizontalAlignment.Center
					Width = 70,
					Height = 24,
					DataContext = new Sticky(entity.Order)
				};

				Host.AddStickyOverlay(sticky, midPoint);
				
				// Expects each labelled entity to have an interactable visual; First throws if
				// none references it.
				var visual = Host.Visuals.Interactable.First(v => v.Entity.References(entity));

				_stickyViews.Add(new EntityVisualElement(visual, sticky));
			}

			Host.CanvasManager.StickyManager.TranslateStickies();
		}

		private void UndoRedo_Undid(object sender, System.EventArgs e)
		{
			BuildStickies();
			Host.DeselectAll();
		}

		private void UndoRedo_Redid(object sender, System.EventArgs e)
		{
			BuildStickies();
			Host.DeselectAll();
		}

		private void DeactivateStickyGroup()
		{
			if (_lastStickyGroup == null)
			{
				return;
			}

			_lastStickyGroup.SetActive(false);
			_lastStickyGroup = null;
		}

		/// <summary>
		/// Factory passed to PatternManager.Replace with a StickySource as state: returns null when
		/// the order is unchanged, otherwise a copy with the label's order, e.g. entity order 2 and
		/// label 5 gives order 5, and an excluded label gives -1.
		/// </summary>
		private static Entity MakeEntity(object state)
		{
			var stickySource = (StickySource) state;

			if (stickySource.Visual.Entity.Order == stickySource.Sticky.OrderAsInteger)
			{
				return null;
			}

			return stickySource.Visual.Entity.With(order: stickySource.Sticky.OrderAsInteger);
		}

		public override void Cleanup()
		{
			// Handlers go first so undo or redo after the tool ends no longer rebuilds its labels.
			Host.UndoRedo.Undid -= UndoRedo_Undid;
			Host.UndoRedo.Redid -= UndoRedo_Redid;
			
			DeactivateStickyGroup();

			// Only labels whose value differs from the entity's order are applied, so an entity at
			// order 3 with an untouched label is skipped.
			var stickedEntities = _stickyViews.Select(v => new {Visual = v.Visual, Sticky = (Sticky) v.Element.DataContext}).Where(a => a.Visual.Entity.Order != a.Sticky.OrderAsInteger).Select(a => new StickySource(a.Visual, a.Sticky)).ToList();

			if (stickedEntities.Count > 0)
			{
				// Record and Stop bracket all replacements so they undo as one step; with no
				// changes no step is recorded.
				Host.UndoRedo.Record();

				foreach (var item in stickedEntities)
				{
					Host.PatternManager.Replace(item.Visual.Entity, item, MakeEntity, AddToHost);
				}

				Host.UndoRedo.Stop(Resources.ChangedPlotOrderUndoHeader);
			}

			foreach (var item in _stickyViews)
			{
				Host.RemoveStickyOverlay(item.Element);
			}

			_stickyViews.Clear();

			base.Cleanup();
		}

		/// <summary>
		/// Staying on the same visual returns early; moving onto another labelled visual swaps the
		/// active group and shows a hand cursor; anything else resets the cursor and clears the
		/// hover.
		/// </summary>
		private void TrackPosition(ProfileData data)
		{
			var location = Host.TrackedPosition;

			var visual = FasterHitTestVisual(location);

			if (visual != null)
			{
				if (_lastStickyGroup != null)
				{
					if (_lastStickyGroup.Visual.References(visual))
					{
						return;
					}
					_lastStickyGroup.SetActive(false);
				}

				var found = _stickyViews.FirstOrDefault(o => o.Visual.References(visual));
				if (found != null)
				{
					Host.SetViewCursor(System.Windows.Input.Cursors.Hand);

					_lastStickyGroup = new StickyGroup((Sticky) found.Element.DataContext, visual);
					_lastStickyGroup.SetActive(true);
					return;
				}
			}

			Host.SetViewCursor("");

			DeactivateStickyGroup();
		}

		private void Select(ProfileData data)
		{
			if (_lastStickyGroup == null)
			{
				return;
			}

			// Assigns then advances: with Counter at 1 the hovered label gets 1 and Counter
			// becomes 2, so successive clicks number entities in click order.
			_lastStickyGroup.Sticky.OrderAsInteger = Counter++;
		}

		private void ResetCounter(ProfileData data)
		{
			ResetCounter();
		}

		private int _counter = 1;

		public int Counter
		{
			get { return _counter; }
			set { Set(() => Counter, ref _counter, value); }
		}

		private void ResetCounter()
		{
			Counter = 1;
		}

		/// <summary>
		/// Reset is offered only once at least one number has been handed out.
		/// </summary>
		private bool CanResetCounter()
		{
			return Counter > 1;
		}

		private RelayCommand _resetCounterCommand;

		public RelayCommand ResetCounterCommand => _resetCounterCommand ?? (_resetCounterCommand = new RelayCommand(ResetCounter, CanResetCounter));

		/// <summary>
		/// Sets every label to -1, meaning excluded; entities change only when Cleanup applies the
		/// labels.
		/// </summary>
		private void ResetPriorities()
		{
			var stickies = _stickyViews.Select(view => (Sticky) view.Element.DataContext);

			foreach (var item in stickies)
			{
				item.OrderAsInteger = -1;
			}
		}

		private bool CanResetPriorities()
		{
			var stickies = _stickyViews.Select(view => (Sticky) view.Element.DataContext);

			return stickies.Any(c => c.OrderAsInteger > 0);
		}

		private RelayCommand _resetPrioritiesCommand;

		public RelayCommand ResetPrioritiesCommand => _resetPrioritiesCommand ?? (_resetPrioritiesCommand = new RelayCommand(ResetPriorities, CanResetPriorities));

		[SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
		public override IEnumerable<string> ActionIds
		{
			get
			{
				yield return PositionTrackingId;
				yield return SelectId;
				yield return ResetCounterId;
			}
		}

		/// <summary>
		/// Move with both button states released tracks hover, down with the first pressed and the
		/// second released selects, and down with the states swapped is returned for the reset id.
		/// </summary>
		public override IEnumerable<Profile> GetProfiles(string id)
		{
			if (id == PositionTrackingId)
			{
				yield return new MouseProfile(PositionTrackingId, MouseEvent.MouseMove, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButtonState.Released);
			}

			if (id == SelectId)
			{
				yield return new MouseProfile(SelectId, MouseEvent.MouseDown, System.Windows.Input.MouseButtonState.Pressed, System.Windows.Input.MouseButtonState.Released);
			}

			if (id == ResetCounterId)
			{
				yield return new MouseProfile(SelectId, MouseEvent.MouseDown, System.Windows.Input.MouseButtonState.Released, System.Windows.Input.MouseButtonState.Pressed);
			}
		}

		public override System.Action<ProfileData> GetAction(string id)
		{
			if (id == PositionTrackingId)
			{
				return TrackPosition;
			}
			if (id == SelectId)
			{
				return Select;
			}
			if (id == ResetCounterId)
			{
				return ResetCounter;
			}
			return null;
		}

		protected override void KeyDown(System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Escape)
			{
				Cancel(null);
				e.Handled = true;
			}
		}
	}

	[Obfuscation(Exclude = true)]
	public class Sticky : ObservableObject
	{
		/// <summary>
		/// Orders of 0 or below mean excluded: Sticky(0) shows an empty Order and reports -1, while
		/// Sticky(4) shows "4".
		/// </summary>
		public Sticky(int order)
		{
			_isIncluded = order > 0;

			if (order > 0)
			{
				_order = order;
			}
			else
			{
				_order = null;
			}
		}

		private bool _isActive;

		public bool IsActive
		{
			get { return _isActive; }
			set { Set(() => IsActive, ref _isActive, value); }
		}

		private bool _isIncluded;

		public bool IsIncluded
		{
			get { return _isIncluded; }
			set
			{
				Set(() => IsIncluded, ref _isIncluded, value);
				// Including a label that has no positive order gives it order 1; one that already
				// has an order keeps it and returns before raising Order.
				if (value)
				{
					if (OrderAsInteger > 0)
					{
						return;
					}
					_order = 1;
				}
				else
				{
					_order = null;
				}
				RaisePropertyChanged(() => Order);
			}
		}

		private int? _order;

		public string Order
		{
			get { return _order == null ? "" : _order.Value.ToString(); }
			// Empty text clears the order, unparsable text is ignored, "-2" clears the order and
			// excludes the label, and "5" sets 5 and includes it.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					_order = null;
					return;
				}

				int result;
				var success = int.TryParse(value, out result);

				if (!success)
				{
					return;
				}

				if (result > 0)
				{
					_order = result;
				}
				else
				{
					_order = null;
				}

				RaisePropertyChanged(() => Order);
				Set(() => IsIncluded, ref _isIncluded, result > 0);
			}
		}

		public int OrderAsInteger
		{
			get
			{
				if (_order == null)
				{
					// -1 is the single value for excluded, the same value MakeEntity writes and
					// ResetPriorities sets.
					return -1;
				}

				if (_order.Value < 1)
				{
					return -1;
				}

				return _order.Value;
			}
			set
			{
				var included = value > 0;

				if (included)
				{
					_order = value;
				}
				else
				{
					_order = null;
				}

				RaisePropertyChanged(() => Order);
				// IsIncluded follows the new value, so setting 0 or less both clears the order and
				// excludes the label.
				Set(() => IsIncluded, ref _isIncluded, included);
			}
		}
	}
}
