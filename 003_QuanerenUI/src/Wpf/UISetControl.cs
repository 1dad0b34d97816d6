/*
 * Hosts named sets of menus, toolbars, tool bins and status bar content inside a templated content
 * control, and switches between them. Each set pairs a WpfUISet built on this control's input and
 * command bindings with an ICommandCollection that fills it, and finished sets are cached by name
 * in _data. LoadUISet with a handler builds a set at once, while LoadUISetBackground queues it and
 * ContinueBackgroundLoading steps the handler's loading enumerator once per idle dispatcher pass,
 * showing progress in the status bar. Switching moves command bindings from the old handler to the
 * new one, then re-runs OnApplyTemplate so the active set fills the current template parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;

namespace Quaneren.UI.Wpf
{
    [TemplatePart(Name = "PART_Menu", Type = typeof(Menu))]
    [TemplatePart(Name = "PART_StatusBar", Type = typeof(StatusBar))]
    [TemplatePart(Name = "PART_ToolBarTray", Type = typeof(ToolBarTray))]
    [TemplatePart(Name = "PART_ToolBin", Type = typeof(ToolBin))]
    public class UISetControl : ContentControl
    {
        static UISetControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UISetControl), new FrameworkPropertyMetadata(typeof(UISetControl)));
        }

        /// <summary>
        /// Finished sets keyed by name; a background set enters here only once its loading
        /// enumerator is exhausted.
        /// </summary>
        Dictionary<string, SetData> _data = new Dictionary<string, SetData>();
        /// <summary>
        /// Name of the set last made active; ReloadUISet uses it to find the stored handler and
        /// paths.
        /// </summary>
        private string _currentName;
        private ICommandCollection _handler;
        private WpfUISet _uiSet;
        public WpfUISet UISet
        {
            get
            {
                // Built on first read; LoadUISet(name, handler, ...) sets the field to null so the
                // next read builds a fresh set and hands it to the template's ToolBin.
                if (_uiSet == null)
                {
                    _uiSet = new WpfUISet(InputBindings, CommandBindings);
                    if (ToolBin != null)
                        ToolBin.UISet = _uiSet;
                }
                return _uiSet;
            }
        }
        public Panel StackBars
        {
            get
            {
                if (ToolBin != null)
                    return ToolBin.StackBars;
                return null;
            }
        }
        /// <summary>
        /// These template part getters return null before the template is applied or when it lacks
        /// the part, so every caller checks for null.
        /// </summary>
        public Menu Menu
        {
            get
            {
                return GetTemplateChild("PART_Menu") as Menu;
            }
        }
        public ToolBarTray ToolBarTray
        {
            get
            {
                return GetTemplateChild("PART_ToolBarTray") as ToolBarTray;
            }
        }
        public ToolBin ToolBin
        {
            get
            {
                return GetTemplateChild("PART_ToolBin") as ToolBin;
            }
        }
        public StatusBar StatusBar
        {
            get
            {
                return GetTemplateChild("PART_StatusBar") as StatusBar;
            }
        }


        /// <summary>
        /// Returns if load was successful
        /// </summary>
        public bool LoadUISet(string name)
        {
            // Cached set: swap command bindings from the previous handler to the cached one, queue
            // a requery at idle priority so CanExecute states refresh, then re-apply the template
            // so its controls show this set.
            if (_data.ContainsKey(name))
            {
                SetData uiSet = _data[name];
                if (_handler != null)
                    _handler.RemoveCommandBindings();
                _uiSet = uiSet.UISet;
                _handler = uiSet.CommandHandler;
                _handler.AddCommandBindings();
                Thread.Sleep(500);
                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                }));
                _currentName = name;
                OnApplyTemplate();
                return true;
            }
            // A set still waiting in the background queue is finished synchronously: each
            // ContinueBackgroundLoading call advances loading by one step, and the loop gives up
            // only when nothing remains to load and the set never arrived. The recursive call then
            // takes the cached branch.
            if (BackgroundQueueContains(name))
            {
                while (!_data.ContainsKey(name))
                {
                    if (!ContinueBackgroundLoading() && !_data.ContainsKey(name))
                        return false;
                }
                return LoadUISet(name);
            }
            return false;
        }

        private bool BackgroundQueueContains(string name)
        {
            return _backgroundLoadQueue.Count(s => s.Name == name) > 0;
        }

        private Stopwatch _sw = new Stopwatch();
        ProgressBar _progressBar = null;

        Queue<SetData> _backgroundLoadQueue = new Queue<SetData>();
        /// <summary>
        /// Enumerator of the queue head's load steps, null between sets; each yielded value is
        /// shown on the 0-to-1 progress bar.
        /// </summary>
        IEnumerator<double> _currentLoadSet = null;

        private delegate bool LoadHandler();
        /// <summary>
        /// Drives the queue head: starts its handler's LoadUIBackground enumerator, then on each
        /// call advances it once, shows Current as progress and reschedules itself at
        /// ApplicationIdle. When the enumerator ends, the head is dequeued into _data, progress is
        /// hidden, and the next queued set starts in the same call. Returns false only when no load
        /// is running and the queue is empty.
        /// </summary>
        private bool ContinueBackgroundLoading()
        {
            if (_currentLoadSet != null)
            {
                _sw.Start();
                if (!_currentLoadSet.MoveNext())
                {
                    SetData sd = _backgroundLoadQueue.Dequeue();
                    _data[sd.Name] = sd;
                    _currentLoadSet = null;
                    SetProgress(0);
                    _sw.Stop();
                }
                else
                {
                    SetProgress(_currentLoadSet.Current);
                    _sw.Stop();
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new LoadHandler(ContinueBackgroundLoading));
                    return true;
                }
            }
            if (_backgroundLoadQueue.Count > 0)
            {
                SetData sd = _backgroundLoadQueue.Peek();
                IEnumerable<double> q = sd.CommandHandler.LoadUIBackground(sd.Paths);
                _currentLoadSet = q.GetEnumerator();
                SetProgress(0);
                _sw.Reset();
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new LoadHandler(ContinueBackgroundLoading));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Creates the progress bar on first use and does nothing while the template has no status
        /// bar. Exactly 0 collapses the bar, so 0 means idle; any other value, e.g. 0.4, shows it
        /// 40% filled.
        /// </summary>
        private void SetProgress(double d)
        {
            if (_progressBar == null)
            {
                if (StatusBar == null)
                    return;
                _progressBar = new ProgressBar();
                _progressBar.Width = 100;
                _progressBar.Height = 15;
                _progressBar.Maximum = 1;
                _progressBar.Minimum = 0;
                StatusBar.Items.Add(_progressBar);
            }
            _progressBar.Value = d;
            if (d == 0)
                _progressBar.Visibility = System.Windows.Visibility.Collapsed;
            else
                _progressBar.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Updates every status bar element whose Name equals name, whether added directly or as a
        /// StatusBarItem's content; TextBox and TextBlock get Text, Label gets Content, and other
        /// element types are left unchanged.
        /// </summary>
        public void SetStatusText(string name, string text)
        {
            var v = StatusBar;
            if (v != null)
            {
                foreach (var item in v.Items)
                {
                    FrameworkElement child = null;
                    if (item is StatusBarItem)
                    {
                        StatusBarItem sItem = item as StatusBarItem;
                        child = sItem.Content as FrameworkElement;
                    }
                    else if (item is FrameworkElement)
                    {
                        child = item as FrameworkElement;
                    }

                    if (child != null && child.Name == name)
                    {
                        if (child is TextBox)
                            (child as TextBox).Text = text;
                        else if (child is Label)
                            (child as Label).Content = text;
                        else if (child is TextBlock)
                            (child as TextBlock).Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Names already in _data are ignored. The new WpfUISet and handler are linked both ways
        /// before queuing; the call then starts this set if nothing is loading, or otherwise
        /// advances the running load one step while this set waits its turn.
        /// </summary>
        public void LoadUISetBackground(string name, ICommandCollection commandHandler, params string[] paths)
        {
            if (!_data.ContainsKey(name))
            {
                SetData sd = new SetData()
                {
                    Name = name,
                    CommandHandler = commandHandler,
                    Paths = paths,
                    UISet = new WpfUISet(InputBindings, CommandBindings)
                };
                commandHandler.UISet = sd.UISet;
                sd.UISet.CommandCollection = commandHandler;
                _backgroundLoadQueue.Enqueue(sd);
                ContinueBackgroundLoading();
            }
        }

        /// <summary>
        /// Builds the set from paths synchronously unless full is false and a cached or queued set
        /// of this name can be loaded instead. The UISet getter creates a fresh WpfUISet after the
        /// field is cleared, and handler and set are linked before LoadUI fills it; the result
        /// replaces any cached entry under name.
        /// </summary>
        public void LoadUISet(string name, ICommandCollection commandHandler, bool full, params string[] paths)
        {
            if (full || !LoadUISet(name))
            {
                if (_handler != null)
                    _handler.RemoveCommandBindings();
                _uiSet = null;
                _handler = commandHandler;
                UISet.Clear();
                _handler.UISet = UISet;
                UISet.CommandCollection = _handler;
                _handler.LoadUI(paths);
                SetData uiSet = new SetData()
                {
                    CommandHandler = commandHandler,
                    Paths = paths,
                    UISet = UISet
                };
                _data[name] = uiSet;
                _currentName = name;
                OnApplyTemplate();
            }
        }

        /// <summary>
        /// Forces a full rebuild of the active set from its stored handler and paths; does nothing
        /// when no set is active.
        /// </summary>
        public void ReloadUISet()
        {
            if (string.IsNullOrEmpty(_currentName) || !_data.ContainsKey(_currentName))
                return;
            SetData uiSet = _data[_currentName];
            LoadUISet(_currentName, uiSet.CommandHandler, true, uiSet.Paths);
        }

        /// <summary>
        /// Template parts the active set was last written into; OnApplyTemplate compares them with
        /// the current parts to detect a template change.
        /// </summary>
        Panel _currentStackBars = null;
        ToolBarTray _currentToolBarTray = null;
        Menu _currentMenu = null;
        ToolBin _currentToolBin = null;
        public ICommandCollection CurrentCommandHandler
        {
            get { return _handler; }
        }

        /// <summary>
        /// When a part has been replaced, the old one is emptied, or the old ToolBin detached, so
        /// it drops the previous set's items; then the active set, if any, writes its controls into
        /// the current parts. When LoadUISet calls this the parts are unchanged, so only
        /// UpdateSetControls does work.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_currentStackBars != null && StackBars != _currentStackBars)
                _currentStackBars.Children.Clear();
            _currentStackBars = StackBars;

            if (_currentToolBarTray != null && ToolBarTray != _currentToolBarTray)
                _currentToolBarTray.ToolBars.Clear();
            _currentToolBarTray = ToolBarTray;

            if (_currentMenu != null && Menu != _currentMenu)
                _currentMenu.Items.Clear();
            _currentMenu = Menu;

            if (_currentToolBin != null && ToolBin != _currentToolBin)
                _currentToolBin.UISet = null;
            _currentToolBin = ToolBin;

            if (_uiSet == null)
                return;
            _uiSet.UpdateSetControls(_currentToolBarTray, _currentStackBars, _currentMenu, _currentToolBin);
        }

        /// <summary>
        /// Cache entry for one named set: the handler that fills it, the paths it loads from and
        /// the WpfUISet it fills. Name is set only on background entries, where the queue lookup
        /// matches on it.
        /// </summary>
        class SetData
        {
            public string Name { get; set; }
            public ICommandCollection CommandHandler { get; set; }
            public string[] Paths { get; set; }
            public WpfUISet UISet { get; set; }
        }
    }
}
