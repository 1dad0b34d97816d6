using System.IO;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Documents
{
    /// <summary>
    /// This class represents a document file.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class Document : ObservableObject, IContextWithBindImage
    {
        private string _fileName;
        private bool _isActive;

        #region Interface

        protected Document(string fileName)
		{
			_fileName = fileName;
		}

        /// <summary>
        /// Gets the title of the document, displayed in the main window title bar when active.
        /// </summary>
        public virtual string Title
		{
			// Defaults to the file name without its directory, so it is empty for an unnamed
			// document.
			get { return FileNameOnly; }
		}

        /// <summary>
        /// Gets if this document is read-only or not.
        /// </summary>
        public virtual bool IsReadOnly
		{
			get { return false; }
		}

        /// <summary>
        /// Gets/sets the file name property for the document.
        /// </summary>
        public virtual string FileName
		{
			get { return _fileName; }
			set
			{
				// Dependent properties are raised after the backing field changes, because all of
				// them are derived from _fileName.
				Set(() => FileName, ref _fileName, value);
				RaisePropertyChanged(() => FileNameOnly);
				RaisePropertyChanged(() => Title);
				RaisePropertyChanged(() => ImageName);
			}
		}

        public virtual string FileNameOnly
		{
			get
			{
				// Null or whitespace names give an empty title instead of an error from Path.
				if (string.IsNullOrWhiteSpace(_fileName))
				{
					return "";
				}
				return Path.GetFileName(_fileName);
			}
		}

        /// <summary>
        /// Gets/sets if this document is the active document.
        /// </summary>
        public bool IsActive
		{
			get { return _isActive; }
			set
			{
				// OnActivated runs on every assignment of true, including one that repeats an
				// existing true value.
				Set(() => IsActive, ref _isActive, value);
				RaisePropertyChanged(() => ImageName);
				if (_isActive)
					OnActivated();
			}
		}

        /// <summary>
        /// Gets the image files relative URI.
        /// </summary>
        public abstract string ImageName { get; }

        public virtual int ImageWidth
		{
			get { return 16; }
		}

        public virtual int ImageHeight
		{
			get { return 16; }
		}

        public virtual bool DisableImageBinding
		{
			get { return false; }
		}

        public virtual bool UseAvailableImageSize
		{
			get { return false; }
		}

        /// <summary>
        /// Determines if the document can be saved or not.
        /// </summary>
        public abstract bool CanSave();

        /// <summary>
        /// Gets what kind of document this is.
        /// </summary>
        public abstract string Description { get; }

        protected abstract void OnActivated();
		public abstract void ActivateProperties();

		#endregion
	}
}
