namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;

    using Quaneren.Core;
    using Quaneren.Presentation.Core.Actions;

    using GalaSoft.MvvmLight.CommandWpf;

    /// <summary>The xaml namespace alias dialog.</summary>
    [Obfuscation(Exclude = true)]
    public class XamlNamespaceAliasDialog : ObservableObject
    {
        /// <summary>The current namespaces.</summary>
        private readonly XamlNamespaces _namespaces;

        /// <summary>The _namespaces view.</summary>
        private ICollectionView _namespacesView;

        /// <summary>The selected namespace.</summary>
        private readonly string _namespace;

        /// <summary>The selected alias.</summary>
        private string _alias;

        /// <summary>Initializes a new instance of the <see cref="XamlNamespaceAliasDialog"/> class.</summary>
        /// <param name="namespaces">The namespaces.</param>
        /// <param name="path">The path.</param>
        /// <exception cref="ArgumentNullException">Throws <see cref="ArgumentNullException"/> when namespaces or path is null or empty.</exception>
        public XamlNamespaceAliasDialog(XamlNamespaces namespaces, string path)
        {
            // Both arguments are required, which lets the other members use _namespaces without
            // null checks.
            if (namespaces == null)
            {
                throw new ArgumentNullException(nameof(namespaces));
            }

            // A whitespace-only path is rejected as well, and it is reported as
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            this._namespaces = namespaces;
            this._namespace = path;
        }

        /// <summary>The show dialog.</summary>
        /// <param name="namespaces">The namespaces.</param>
        /// <param name="path">The path.</param>
        /// <returns>The <see cref="XamlNamespaceAliasDialog"/>.</returns>
        public static XamlNamespaceAliasDialog ShowDialog(XamlNamespaces namespaces, string path)
        {
            var vm = new XamlNamespaceAliasDialog(namespaces, path);

            // The owner is the first open XamlProcessorWindow, or none if no such window is open.
            var dialogResult = new XamlNamespaceAliasWindow
                                   {
                                       DataContext = vm,
                                       Owner = Application.Current.Windows.OfType<XamlProcessorWindow>()
                                           .FirstOrDefault()
                                   }.ShowDialog();

            // A closed or cancelled dialog returns null, not a view model.
            if (dialogResult != true)
            {
                return null;
            }

            return vm;
        }

        /// <summary>Gets the current namespaces.</summary>
        public XamlNamespaces Namespaces => this._namespaces;

        /// <summary>The build namespaces view.</summary>
        /// <returns>The <see cref="ICollectionView"/>.</returns>
        private ICollectionView BuildNamespacesView()
        {
            // This is always false after construction, because the constructor rejects null.
            if (this._namespaces == null)
            {
                return null;
            }

            // The default view is shared, so this filter applies to every binding to the same
            // collection.
            var view = CollectionViewSource.GetDefaultView(this._namespaces);

            // Filter as we type a alias name.
            view.Filter = i =>
                {
                    // An empty alias shows all namespaces.
                    if (string.IsNullOrWhiteSpace(this._alias))
                    {
                        return true;
                    }

                    // The filter does a case-insensitive substring match on the alias key. For
                    // example, "Lo" matches "local".
                    return ((KeyValuePair<string, string>)i).Key.ToLower().Contains(this._alias.ToLower());
                };

            return view;
        }

        /// <summary>Gets the current namespaces view.</summary>
        public ICollectionView NamespacesView => this._namespacesView ?? (this._namespacesView = this.BuildNamespacesView());

        /// <summary>Gets the selected namespace.</summary>
        public string Namespace => this._namespace;

        /// <summary>Gets or sets the selected alias.</summary>
        public string Alias
        {
            // The alias may be null until the user types.
            get => this._alias;

            set
            {
                // The field must be updated before the refresh, because the filter reads _alias.
                this.Set(() => this.Alias, ref this._alias, value);

                // Make sure we filter our list of namespaces.
                this.NamespacesView.Refresh();

                // Re-check the accepted command.
                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>The accept.</summary>
        private void Accept()
        {
            // This repeats the CanExecute check, so calling the method directly cannot close with
            // an invalid alias.
            if (!this.CanAccept())
            {
                return;
            }

            // True signals acceptance; ShowDialog then returns this view model.
            this.OnCloseRequested(true);
        }

        /// <summary>The can accept.</summary>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool CanAccept()
        {
            // An alias is accepted only if it is not blank and no existing key has the same
            // case-sensitive match.
            return !string.IsNullOrWhiteSpace(this._alias) && !this._namespaces.ContainsKey(this._alias);
        }

        /// <summary>Gets the accept command.</summary>
        public RelayCommand AcceptCommand => this._acceptCommand ?? (this._acceptCommand = new RelayCommand(this.Accept, this.CanAccept, false));

        /// <summary>The _accept command.</summary>
        private RelayCommand _acceptCommand;

        /// <summary>The cancel.</summary>
        private void Cancel()
        {
            // False closes the dialog, and ShowDialog returns null.
            this.OnCloseRequested(false);
        }

        /// <summary>Gets the cancel command.</summary>
        public RelayCommand CancelCommand => this._cancelCommand ?? (this._cancelCommand = new RelayCommand(this.Cancel, false));

        /// <summary>The _cancel command.</summary>
        private RelayCommand _cancelCommand;

        /// <summary>Occurs when close requested.</summary>
        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        /// <summary>The on close requested.</summary>
        /// <param name="result">The result.</param>
        private void OnCloseRequested(bool result)
        {
            // Nothing happens when no window has subscribed.
            this.CloseRequested?.Invoke(this, new CloseWindowEventArgs(result));
        }
    }
}
