/*
 * Trigger action that throws an ApplicationException each time it fires; nothing here catches it.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  public class CrashApplication : TriggerAction<FrameworkElement>
  {
    protected override void Invoke(object parameter)
    {
      throw new ApplicationException("This is a test of your emergency recovery system.");
    }
  }
}
