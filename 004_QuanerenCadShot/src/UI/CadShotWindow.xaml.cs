using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

using Quaneren.CadShot.Properties;
using Quaneren.Core;
using Quaneren.Mathematics;
using Quaneren.UI.Wpf;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// CadShot's main window: the CadShot view with the menus and toolbars of the UISets found in
    /// the UISet folder beside this assembly, whose commands the event processor carries out. It
    /// closes when the processor finishes or cancels; Project holds the patterns found.
    /// </summary>
    public partial class CadShotWindow : Window
    {
        private readonly CadShotEventProcessor _processor;
        private readonly WpfUISet _uiSet;
        private bool _closing;

        public CadShotWindow()
        {
            InitializeComponent();

            Units.Current.LengthUnits = Settings.Default.LengthUnits;
            Units.Current.AngleUnits = Settings.Default.AngleUnits;

            _processor = new CadShotEventProcessor(view);
            _uiSet = new WpfUISet(InputBindings, CommandBindings);
            _uiSet.CommandCollection = _processor;
            _processor.UISet = _uiSet;
            view.UISet = _uiSet;

            // Beside this assembly, where the build puts them: under the COM server the process is the client's.
            string uiSets = Path.Combine(Path.GetDirectoryName(typeof(CadShotWindow).Assembly.Location), "UISet");
            if (Directory.Exists(uiSets))
                _processor.LoadUI(uiSets);
            _uiSet.UpdateSetControls(toolBarTray, sidePanel, menu, null);

            _processor.Close += (s, e) =>
            {
                if (!_closing)
                {
                    _closing = true;
                    Close();
                }
            };
        }

        /// <summary>The patterns found so far, as a project.</summary>
        public Project Project
        {
            get { return view.Project; }
        }

        /// <summary>True when the window was closed without finishing.</summary>
        public bool WasCanceled
        {
            get { return _processor.WasCanceled; }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing the window by its frame counts as a cancel, as the Cancel command does.
            if (!e.Cancel && !_closing)
            {
                _closing = true;
                _processor.Cancel();
            }
        }
    }
}
