// Stand-in for WPF's PresentationFramework under Mono, for the tests only (see the project file):
// the types the tested assemblies name, holding nothing WPF would show.
namespace System.Windows
{
    public class FrameworkElement { }
    public class Window : FrameworkElement { }
    public class Application { }
    public enum MessageBoxButton { OK, OKCancel, YesNoCancel, YesNo }
    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
    public static class MessageBox { }
    public class ExitEventArgs : EventArgs { }
    public delegate void ExitEventHandler(object sender, ExitEventArgs e);
    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }
}
namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement { }
    public class StackPanel : FrameworkElement { }
    public class ComboBox : FrameworkElement { }
    public enum Dock { Left, Top, Right, Bottom }
}
namespace System.Windows.Controls.Primitives { public class ButtonBase : FrameworkElement { } }
namespace System.Windows.Controls { public class Button : System.Windows.Controls.Primitives.ButtonBase { } }
