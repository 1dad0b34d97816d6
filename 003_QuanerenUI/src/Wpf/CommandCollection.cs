/*
 * Maps command names to WPF commands and attaches their bindings to a WpfUISet. When UISet is
 * assigned, the class scans its own public methods for UISetBinding, UISetCommand and
 * UISetEnumCommand attributes and turns each into a CommandBinding. Each binding is remembered in
 * a list, so it can be detached and reattached later. Shortcut strings can add key gestures to
 * routed commands, and UI definitions are loaded through the UISet from the stored root paths,
 * either all at once or step by step with progress values.
 */
namespace Quaneren.UI.Wpf {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Input;

    public class CommandCollection : ICommandCollection {
        /// <summary>
        /// Suffix that marks the dictionary key of a can-execute handler, so "Save" pairs with
        /// "Save$can".
        /// </summary>
        private readonly string _canName = "$can";

        private Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        /// <summary>
        /// Every binding created is kept here so RemoveCommandBindings and AddCommandBindings can
        /// detach and reattach the same objects.
        /// </summary>
        private List<CommandBinding> _bindings = new List<CommandBinding>();
        private WpfUISet _uiSet;
        /// <summary>
        /// Remembered so the parameterless LoadUI can load the same roots again.
        /// </summary>
        private string[] _loadedPaths;
        private bool delayBinding;

        /// <summary>
        /// When true, AddBinding only records bindings and leaves attaching them to
        /// AddCommandBindings.
        /// </summary>
        public bool DelayBinding {
            get { return delayBinding; }
            set { delayBinding = value; }
        }

        public WpfUISet UISet {
            get { return _uiSet; }
            // The field is assigned before InitializeCommands runs because AddBinding writes into
            // _uiSet.CommandBindings.
            set {
                _uiSet = value;
                if (_uiSet != null) InitializeCommands();
                else ClearCommands();
            }
        }

        public ICommand FindCommand(string commandName) {
            ICommand cmd;
            // Returns null for an unknown name instead of throwing.
            if (_commands.TryGetValue(commandName, out cmd)) {
                return cmd;
            }
            return null;
        }

        public string FindCommandName(ICommand command) {
            // Linear search comparing by reference; gives the first matching key in dictionary
            // order, or null when the command is not registered.
            return _commands
                .Where(p => p.Value == command)
                .Select(p => p.Key)
                .FirstOrDefault();
        }

        public void AddCommandShortcuts(ICommand command, string shortcuts) {

            // Several alternative gestures are separated by '|', for example "CtrlS|F12".
            string[] groups = shortcuts.Split('|');
            foreach (var group in groups) {

                // parse the gesture ourselves, the converter doesn't like anything but singles like: (Alt)(Ctrl)(+/-)A
                KeyGesture gesture = null;
                // Up to three modifier words may come before the key. For "CtrlShiftS", groups c
                // and s succeed and k captures "S", giving Control|Shift with Key.S.
                Regex re = new Regex(@"^((?<c>Ctrl)|(?<a>Alt)|(?<s>Shift)){0,3}(?<k>.*)$");
                Match m = re.Match(group);
                if (m != null) {
                    ModifierKeys modifiers = ModifierKeys.None;

                    Group a = m.Groups["a"];
                    if (a != null && a.Success) modifiers |= ModifierKeys.Alt;

                    Group c = m.Groups["c"];
                    if (c != null && c.Success) modifiers |= ModifierKeys.Control;

                    Group s = m.Groups["s"];
                    if (s != null && s.Success) modifiers |= ModifierKeys.Shift;

                    Group k = m.Groups["k"];
                    if (k != null && k.Success) {

                        Key key;
                        try {
                            // A group with no key text, such as "Ctrl" alone, leaves k empty, and
                            // Enum.Parse throws ArgumentException. An unknown key name does the
                            // same, and that alternative is skipped.
                            key = (Key)Enum.Parse(typeof(Key), k.Captures[0].Value);
                            gesture = new KeyGesture(key, modifiers);
                        } catch (ArgumentException) {
                            continue;
                        }
                    }
                }

                if (gesture != null) {
                    RoutedCommand rc = command as RoutedCommand;
                    // Gestures can only be stored on a RoutedCommand; any other ICommand silently
                    // receives none.
                    if (rc != null) {
                        rc.InputGestures.Add(gesture);
                    }
                }
            }
        }

        public void RemoveCommandBindings() {
            // Removes only the bindings this collection created, leaving others on the UISet
            // untouched.
            foreach (var cb in _bindings) {
                _uiSet.CommandBindings.Remove(cb);
            }
        }

        public void AddCommandBindings() {
            _uiSet.CommandBindings.AddRange(_bindings);
        }

        public void LoadUI(params string[] paths) {
            _loadedPaths = paths;
            LoadUI();
        }

        public virtual void LoadUI() {
            if (_loadedPaths != null) {
                foreach (var s in _loadedPaths) {
                    // Roots are loaded in the order given.
                    UISet.LoadUISetFromRoot(s);
                }
            }
        }

        public IEnumerable<double> LoadUIBackground(string[] paths) {
            _loadedPaths = paths;
            for (int i = 0; i < paths.Length; ++i) {
                var s = _loadedPaths[i];
                foreach (var d in UISet.LoadUISetFromRootBackground(s)) {
                    // Scales each step's progress into its share of the whole. With 2 paths, a
                    // value of 0.5 from the second path (i = 1) gives (0.5 + 1) / 2 = 0.75.
                    yield return (d + i) / paths.Length;
                }
            }
        }

        protected virtual void InitializeCommands() {
            // Empties the name map before reflection fills it again, since Dictionary.Add in
            // AddBinding throws on a name that already exists.
            ClearCommands();
            LoadReflectedCommands();
        }

        protected void AddCommand(string name, ExecutedRoutedEventHandler handler) {
            // Each call creates a new RoutedCommand, so the command object belongs to this
            // collection.
            AddBinding(name, new RoutedCommand(), handler);
        }

        protected void AddCommand(string name, ExecutedRoutedEventHandler handler, CanExecuteRoutedEventHandler handlerCan) {
            AddBinding(name, new RoutedCommand(), handler, handlerCan);
        }

        protected void AddBinding(string name, ICommand cmd, ExecutedRoutedEventHandler handler) {
            AddBinding(name, new CommandBinding(cmd, handler));
        }

        protected void AddBinding(string name, ICommand cmd, ExecutedRoutedEventHandler handler, CanExecuteRoutedEventHandler handlerCan) {
            AddBinding(name, new CommandBinding(cmd, handler, handlerCan));
        }

        protected void AddBinding(string name, CommandBinding cb) {
            _bindings.Add(cb);
            if (!DelayBinding) {
                // Attached immediately unless binding is delayed; it is recorded in _bindings
                // either way.
                _uiSet.CommandBindings.Add(cb);
            }
            // Throws ArgumentException if the name is already registered, which includes enum
            // member names that repeat across enums.
            _commands.Add(name, cb.Command);
        }

        protected virtual void ClearCommands() {
            _commands.Clear();
        }


        private static T GetSingleAttribute<T>(MethodInfo m) where T : Attribute {
            object[] attributes = m.GetCustomAttributes(typeof(T), false);
            if (attributes != null && attributes.Length == 1) return attributes[0] as T;
            return null;
        }

        private static IEnumerable<T> GetAttributes<T>(MethodInfo m) where T : Attribute {
            var attributes = m.GetCustomAttributes(typeof(T), false);
            if (attributes != null)
                foreach (object a in attributes)
                    yield return a as T;
        }

        private string BuildName(string name, bool isExecuted, bool isCanExecute) {
            // A method must match exactly one handler signature; one matching neither signature
            // fails here instead of being ignored.
            if (!(isExecuted ^ isCanExecute)) {
                throw new InvalidOperationException("UISet binding attribute " + name + " placed on a method with an invalid signature.");
            }

            if (isCanExecute) name += _canName;
            return name;
        }

        private ExecutedRoutedEventHandler MakeExecuted(MethodInfo m) {
            return (ExecutedRoutedEventHandler)Delegate.CreateDelegate(typeof(ExecutedRoutedEventHandler), this, m);
        }

        private CanExecuteRoutedEventHandler MakeCanExecute(MethodInfo m) {
            return (CanExecuteRoutedEventHandler)Delegate.CreateDelegate(typeof(CanExecuteRoutedEventHandler), this, m);
        }

        private void LoadReflectedCommands() {
            Type cmdType = this.GetType();
            // Only public methods are returned, so attributes on non-public handlers are never
            // seen.
            MethodInfo[] methods = cmdType.GetMethods();
            // Keys come from BuildName, so one attribute name can hold both an executed and a
            // "$can" entry. The same key appearing twice makes ToDictionary throw.
            var bindings = methods.Select(m => new { m, all = GetAttributes<UISetBindingAttribute>(m) })
                                .Where(x => x.all != null)
                                .SelectMany(x => x.all, (b, a) => new { Name = a.Name, Command = a.Command, Method = b.m, IsExecuted = IsExecutedHandler(b.m), IsCanExecute = IsCanExecuteHandler(b.m) })
                                .ToDictionary(i => BuildName(i.Name, i.IsExecuted, i.IsCanExecute));
            var commands = methods.Select(m => new { m, all = GetAttributes<UISetCommandAttribute>(m) })
                                .Where(x => x.all != null)
                                .SelectMany(x => x.all, (b, a) => new { Name = a.Name, Method = b.m, IsExecuted = IsExecutedHandler(b.m), IsCanExecute = IsCanExecuteHandler(b.m) })
                                .ToDictionary(i => BuildName(i.Name, i.IsExecuted, i.IsCanExecute));
            // Enum commands are keyed by the enum type's name. GetCollection is evaluated once per
            // attribute while the dictionary is built.
            var enumcommands = methods.Select(m => new { m, all = GetAttributes<UISetEnumCommandAttribute>(m) })
                                .Where(x => x.all != null)
                                .SelectMany(x => x.all, (b, a) => new { Name = a.EnumType.Name, EnumType = a.EnumType, Method = b.m, Collection = a.GetCollection(this), IsExecuted = IsExecutedHandler(b.m), IsCanExecute = IsCanExecuteHandler(b.m) })
                                .ToDictionary(i => BuildName(i.Name, i.IsExecuted, i.IsCanExecute));

            // Only executed handlers drive binding creation; a can-execute entry is used only when
            // it has a matching executed partner and is otherwise ignored.
            foreach (var p in bindings.Where(p => !p.Key.EndsWith(_canName))) {
                var canExecuted = MakeExecuted(p.Value.Method);
                var canName = p.Key + _canName;
                if (bindings.ContainsKey(canName)) {
                    var canCanExecute = MakeCanExecute(bindings[canName].Method);
                    // Binding attributes supply their own command object, while UISetCommand
                    // entries get a new RoutedCommand through AddCommand.
                    AddBinding(p.Key, p.Value.Command, canExecuted, canCanExecute);
                } else AddBinding(p.Key, p.Value.Command, canExecuted);
            }
            foreach (var p in commands.Where(p => !p.Key.EndsWith(_canName))) {
                var canExecuted = MakeExecuted(p.Value.Method);
                var canName = p.Key + _canName;
                if (commands.ContainsKey(canName)) {
                    var canCanExecute = MakeCanExecute(commands[canName].Method);
                    AddCommand(p.Key, canExecuted, canCanExecute);
                } else AddCommand(p.Key, canExecuted);
            }
            foreach (var p in enumcommands.Where(p => !p.Key.EndsWith(_canName))) {
                var canExecuted = MakeExecuted(p.Value.Method);
                CanExecuteRoutedEventHandler canCanExecute = null;
                var canName = p.Key + _canName;
                if (enumcommands.ContainsKey(canName)) canCanExecute = MakeCanExecute(enumcommands[canName].Method);

                // Each member name of the enum becomes its own command and binding, and all of
                // them share the same handler pair.
                foreach (var s in Enum.GetNames(p.Value.EnumType)) {
                    var rc = new RoutedCommand();
                    // The command is also handed to the attribute's collection, which lets the
                    // owner reach the per-member commands in enum order.
                    if (p.Value.Collection != null) p.Value.Collection.Add(rc);
                    if (canCanExecute != null) AddBinding(s, rc, canExecuted, canCanExecute);
                    else AddBinding(s, rc, canExecuted);
                }
            }
        }

        private bool IsExecutedHandler(MethodInfo method) {
            ParameterInfo[] parameters = method.GetParameters();
            // Matches the ExecutedRoutedEventHandler shape (object, ExecutedRoutedEventArgs)
            // returning void, which CreateDelegate in MakeExecuted needs.
            if (parameters.Length == 2 &&
                parameters[0].ParameterType == typeof(object) &&
                parameters[1].ParameterType == typeof(ExecutedRoutedEventArgs)) {

                return method.ReturnType == typeof(void);
            }
            return false;
        }

        private bool IsCanExecuteHandler(MethodInfo method) {
            ParameterInfo[] parameters = method.GetParameters();
            // The same check for the CanExecuteRoutedEventHandler shape. Because the argument
            // types differ, a method can never pass both checks.
            if (parameters.Length == 2 &&
                parameters[0].ParameterType == typeof(object) &&
                parameters[1].ParameterType == typeof(CanExecuteRoutedEventArgs)) {

                return method.ReturnType == typeof(void);
            }
            return false;
        }
    }
}
