using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Quaneren.Presentation.Core.Behaviors;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// Supervises the lazy population of the element's ILazyPopulationSource DataContext (the
    /// ElementExplorer): hands itself to the source, lets it add a first batch at once and then
    /// asks it for further batches whenever the dispatcher is idle, until it reports that none
    /// are left.
    /// </summary>
    public class LazyPopulationSupervisor : Behavior<FrameworkElement>, ILazyPopulationSupervisor
    {
        /// <summary>
        /// The number of OnInitialPopulating calls made before handing over to the dispatcher.
        /// </summary>
        private const int InitialPopulatingCount = 25;

        private ILazyPopulationSource _source;
        private bool _isPopulating;
        private int _run;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            SetSource(AssociatedObject.DataContext as ILazyPopulationSource);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
            SetSource(null);
            base.OnDetaching();
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetSource(e.NewValue as ILazyPopulationSource);
        }

        private void SetSource(ILazyPopulationSource source)
        {
            if (_source != null && ReferenceEquals(_source.PopulationSupervisor, this))
            {
                _source.PopulationSupervisor = null;
            }

            ResetForPopulatingCollection();
            _source = source;

            // The source requests population as soon as it gets its supervisor.
            if (_source != null)
            {
                _source.PopulationSupervisor = this;
            }
        }

        /// <inheritdoc />
        public void ResetForPopulatingCollection()
        {
            // Batches already queued belong to the old run and stop when they see the new one.
            _run++;
            _isPopulating = false;
        }

        /// <inheritdoc />
        public void RequestPopulatingCollection()
        {
            if (_source == null || _isPopulating)
            {
                return;
            }

            _isPopulating = true;

            for (int i = 0; i < InitialPopulatingCount && _source.OnInitialPopulating(); i++)
            {
            }

            _source.OnInitialPopulatingEnded();
            QueueBatch(_source, _run);
        }

        private void QueueBatch(ILazyPopulationSource source, int run)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                if (run != _run || !ReferenceEquals(source, _source))
                {
                    return;
                }

                if (source.PopulateBatch())
                {
                    QueueBatch(source, run);
                }
                else
                {
                    _isPopulating = false;
                }
            }));
        }
    }
}
