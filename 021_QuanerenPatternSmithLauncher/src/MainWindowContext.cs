/*
 * Launcher context that picks the splash view for the chosen theme and gives the base
 * LauncherContext PatternSmith's executable and application names.
 */
using System;
using Quaneren.Common.UI.LauncherFramework;

namespace Quaneren.PatternSmith.Launcher
{
public class MainWindowContext : LauncherContext
{
    public MainWindowContext(SplashTheme splashTheme) : base(splashTheme)
    {
    }

    public override object SplashView
    {
        get
        {
            switch (SplashTheme)
            {
                case SplashTheme.Light:
                    return new LightSplashView();
                case SplashTheme.Dark:
                    return new DarkSplashView();
                default:
                    // Any SplashTheme other than Light or Dark throws, and each read of SplashView
                    // builds a new view.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    protected override string ExeName => "PatternSmith.exe";

    protected override string ApplicationName => "PatternSmith";
}
}
