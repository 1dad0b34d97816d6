using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Exposes the back and next RelayCommands for stepping through navigation.
    /// </summary>
    public interface INavigationContext
    {
        RelayCommand BackCommand { get; }
        RelayCommand NextCommand { get; }
    }
}
