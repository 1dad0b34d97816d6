using System.IO;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Properties;
using System.Diagnostics;
using System.Windows;
using System.Linq;

namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    ///  <para>Represents an on-screen recent item.</para>
    /// </summary>
    /// <seealso cref="Quaneren.Core.ObservableObject" />
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.PatternSmith.FileSystem")]
    public class RecentItem : ObservableObject, IContextWithBindImage
    {
        #region Private Fields

        private string _imageName;

        /// <summary>
        /// IsPinned is persisted through the field, not the property, so loading a file skips the
        /// CanPin check in the setter.
        /// </summary>
        [DataMember(Name = "IsPinned")]
        private bool _isPinned;
        private bool _isProgressVisible;
        private RelayCommand<RecentItem> _hoverCommand;
        private RelayCommand<RecentItem> _openCommand;
        private RelayCommand<RecentItem> _importCommand;
        private RelayCommand<RecentItem> _pinCommand;
        private RelayCommand<RecentItem> _removeCommand;
        private RelayCommand _removeAllCommand;
        private RelayCommand<RecentItem> _removeAllButThisCommand;
        private RelayCommand _exploreCommand;
        private RelayCommand _mouseOverCommand;
        private RelayCommand _mouseLeaveCommand;
        private bool _isHovering;

        #endregion

        #region Public Constructors

        /// <summary>
        /// <para>Initializes a new instance of a <see cref="RecentItem"/> class with the
        /// specified recent item name.</para>
        /// </summary>
        /// <param name="name">
        /// <para>The name of the recent item.</para>
        /// </param>
        public RecentItem(string imageName, string name, string description, bool isPinned)
        {
            // The field is set directly, so no change notification is raised during construction.
            this._imageName = imageName;
            this.Name = name;
            this.Description = description;
            // Goes through the setter, so constructing with isPinned true on a type whose CanPin
            // is false throws.
            this.IsPinned = isPinned;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// <para>Gets and sets the image name.</para>
        /// </summary>
        public string ImageName
        {
            get { return this._imageName; }
            set { Set(() => this.ImageName, ref this._imageName, value); }
        }

        /// <summary>
        /// Gets the image width.
        /// </summary>
        public int ImageWidth => 32;

        /// <summary>
        /// Gets the image height.
        /// </summary>
        public int ImageHeight => 32;

        /// <summary>
        /// <para>The name of the recent item.</para>
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Gets and sets detailed descriptive text about the recent item including,
        /// but not limited to, the file path, creation date and last modified date.
        /// </summary>
        /// <remarks>
        /// Used for tool tips. 
        /// </remarks>
        [DataMember]
        public string Description { get; private set; }

        /// <summary>
        /// <para>The filename of the recent item</para>
        /// </summary>
        public string FileName
        {
            get
            {
                // A null or empty Description means Name is taken as the whole file name.
                if (this.Description == null || this.Description.Length == 0)
                {
                    return this.Name;
                }
                else if (this.Description.Last() != ':')
                {
                    // Description is treated as the folder that holds the file, for example
                    // "C:\\Designs" plus "a.pat" gives "C:\\Designs\\a.pat".
                    return Path.Combine(this.Description, this.Name);
                }

                // A bare drive such as "C:" gets a trailing separator so the result is
                // "C:\\a.pat"; Path.Combine alone would give the drive-relative "C:a.pat".
                return Path.Combine(this.Description + "\\", this.Name);
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this object is pinnable</para>
        /// </summary>
        /// <seealso cref="IsPinned"/>
        public virtual bool CanPin => true;

        /// <summary>
        /// <para>Gets and sets a bool indicating whether this object is pinned.</para>
        /// </summary>
        /// <seealso cref="CanPin"/>
        public bool IsPinned
        {
            get { return this._isPinned; }
            set
            {
                // Only pinning is blocked; unpinning is always allowed, even when CanPin is false.
                if (value && !this.CanPin)
                {
                    throw new InvalidOperationException("Pinning is not enabled.");
                }

                this.Set(() => this.IsPinned, ref this._isPinned, value);
                // PinHeader is computed from the field, so it needs its own notification after the
                // value changes.
                this.RaisePropertyChanged(() => this.PinHeader);
            }
        }

        /// <summary>
        /// <para>Gets the header for the <see cref="PinHeader"/> context menu item.</para>
        /// </summary>
        /// <seealso cref="IsPinned"/>
        public string PinHeader => this._isPinned ? Resources.UnpinHeader : Resources.PinHeader;

        /// <summary>
        /// <para>Gets and sets a  bool indicating whether the progress bar is visible.</para>
        /// </summary>
        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set { Set(() => this.IsProgressVisible, ref this._isProgressVisible, value); }
        }

        /// <summary>
        /// <para>Gets and sets the preview file path.</para>
        /// </summary>
        [DataMember]
        public string PreviewFilePath { get; set; }

        /// <summary>
        /// <para>Gets and sets the command that is executed when the
        /// mouse hovers over this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> HoverCommand
        {
            get { return this._hoverCommand; }
            set { Set(() => this.HoverCommand, ref this._hoverCommand, value); }
        }

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "open" is requested of this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> OpenCommand
        {
            get { return this._openCommand; }
            set { this.Set(() => this.OpenCommand, ref this._openCommand, value); }
        }

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "import" is requested of this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> ImportCommand
        {
            get { return this._importCommand; }
            set { Set(() => this.ImportCommand, ref this._importCommand, value); }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this object is importable</para>
        /// </summary>
        public virtual bool CanImport => true;

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "pin" is requested of this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> PinCommand
        {
            get { return this._pinCommand; }
            set { this.Set(() => this.PinCommand, ref this._pinCommand, value); }
        }

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "remove" is requested of this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> RemoveCommand
        {
            get { return this._removeCommand; }
            set { this.Set(() => this.RemoveCommand, ref this._removeCommand, value); }
        }

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "remove all" is requested of this object.</para>
        /// </summary>
        public RelayCommand RemoveAllCommand
        {
            get { return this._removeAllCommand; }
            set { this.Set(() => this.RemoveAllCommand, ref this._removeAllCommand, value); }
        }

        /// <summary>
        /// <para>Gets and sets the command that is executed when
        /// the "remove all but this" is requested of this object.</para>
        /// </summary>
        public RelayCommand<RecentItem> RemoveAllButThisCommand
        {
            get { return this._removeAllButThisCommand; }
            set { this.Set(() => this.RemoveAllButThisCommand, ref this._removeAllButThisCommand, value); }
        }

        /// <summary>
        /// <para>Gets the command that is executed when the expore is requested of this object.</para>
        /// </summary>
        public RelayCommand ExploreCommand => this._exploreCommand ?? (this._exploreCommand = new RelayCommand(ExploreLocal));

        private void ExploreLocal()
        {
            try
            {
                // Description is started as a process, which opens the folder in the shell; any
                // failure, including a null Description, shows the error box.
                Process.Start(this.Description);
            }
            catch
            {
                UniformMessageBox.ShowError(Application.Current.MainWindow, Resources.RecentItemOpenFolderErrorText);
            }
        }

        /// <summary>
        /// <para>Gets the command that is executed when the mouse is over this object.</para>
        /// </summary>
        public RelayCommand MouseOverCommand => this._mouseOverCommand ?? (this._mouseOverCommand = new RelayCommand(OnMouseOver));

        private void OnMouseOver() => this.IsHovering = true;

        /// <summary>
        /// <para>Gets the command that is executed when the mouse is leaves this object.</para>
        /// </summary>
        public RelayCommand MouseLeaveCommand => this._mouseLeaveCommand ?? (this._mouseLeaveCommand = new RelayCommand(OnMouseLeave));

        private void OnMouseLeave() => this.IsHovering = false;

        /// <summary>
        /// <para>Gets and sets a value indicating whether the mouse is hovering over this object.</para>
        /// </summary>
        public bool IsHovering
        {
            get { return this._isHovering; }
            set
            {
                this.Set(() => this.IsHovering, ref this._isHovering, value);
                // IsUnpinnedAndHovering is computed, so it must be raised here; a change to
                // IsPinned does not raise it.
                this.RaisePropertyChanged(() => this.IsUnpinnedAndHovering);
            }
        }
        /// <summary>
        /// Gets a value indicating whether the mouse is hovering over this object and this object is unpinned.
        /// </summary>
        public bool IsUnpinnedAndHovering => this.CanPin && this._isHovering && !this.IsPinned;

        /// <summary>
        /// Removes the preview cache for this item.
        /// </summary>
        /// <param name="validationPath">The expected starting folder that this preview file
        /// path should be in.</param>
        public void RemovePreviewCache(string validationPath)
        {
            // File.Exists is false for a null path, so an item without a preview returns here
            // before StartsWith can throw.
            if (!File.Exists(this.PreviewFilePath))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(validationPath))
            {
                // StartsWith uses a culture-sensitive, case-sensitive text comparison; the path is
                // not normalised, so a differently cased but equal folder is not deleted.
                if (!this.PreviewFilePath.StartsWith(validationPath))
                {
                    return;
                }
            }

            // When validationPath is null or whitespace, the preview is deleted wherever it is.
            FileUtilities.DeleteFile(this.PreviewFilePath);
        }

        #endregion
    }
}
