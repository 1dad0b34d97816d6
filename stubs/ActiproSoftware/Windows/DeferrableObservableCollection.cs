// Stand-in for the Actipro deferrable collection (ActiproSoftware.Windows), which no registry
// serves: the callers use it as a plain observable collection.
using System.Collections.ObjectModel;

namespace ActiproSoftware.Windows
{
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
    }
}
