/*
 * Base for the discovery wizard pages. Each page keeps the state manager it was built with. Unless
 * overridden, a page has no title, Back, Next and Finish are disabled, the commands are null, and
 * Activate and Deactivate do nothing.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
    public abstract class State : ObservableObject, INavigationContext
    {

        protected readonly IStateManager StateManager;

        protected State(IStateManager stateManager) {
            // A null manager is rejected at construction, so derived pages can use StateManager
            // without checks.
            StateManager = stateManager ?? throw new System.NullReferenceException(nameof(stateManager));
        }

        public virtual void Activate() {
        }

        public virtual void Deactivate() {
        }

        public virtual string Title => "";
        public virtual bool CanBack => false;
        public virtual bool CanNext => false;
        public virtual bool CanFinish => false;
        public virtual RelayCommand BackCommand => null;
        public virtual RelayCommand NextCommand => null;
        public virtual RelayCommand FinishCommand => null;
    }
}
