using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// The supervisor of a lazily populated list: it hands itself to the view's ILazyPopulationSource
	/// data context, fills the first items at once, then the rest in batches on the dispatcher at
	/// background priority, so a long list doesn't hold up the window.
	/// </summary>
	public class LazyPopulation : Behavior<FrameworkElement>, ILazyPopulationSupervisor
	{
		/// <summary>How long the first items may be added at once before the batches take over.</summary>
		private const int InitialPopulatingMilliseconds = 50;

		private ILazyPopulationSource _source;
		private DispatcherOperation _batch;

		public void ResetForPopulatingCollection()
		{
			_batch?.Abort();
			_batch = null;
		}

		public void RequestPopulatingCollection()
		{
			ResetForPopulatingCollection();
			if (_source == null)
			{
				return;
			}

			var watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < InitialPopulatingMilliseconds && _source.OnInitialPopulating())
			{
			}

			_source.OnInitialPopulatingEnded();
			ScheduleBatch();
		}

		private void ScheduleBatch()
		{
			_batch = AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				_batch = null;
				if (_source != null && _source.PopulateBatch())
				{
					ScheduleBatch();
				}
			}));
		}

		private void Supervise(object dataContext)
		{
			ResetForPopulatingCollection();
			if (_source != null)
			{
				_source.PopulationSupervisor = null;
			}

			_source = dataContext as ILazyPopulationSource;
			if (_source != null)
			{
				// The source starts its population when it gets its supervisor.
				_source.PopulationSupervisor = this;
			}
		}

		private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Supervise(e.NewValue);
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
			Supervise(AssociatedObject.DataContext);
		}

		protected override void OnDetaching()
		{
			AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
			Supervise(null);
			base.OnDetaching();
		}
	}
}
