using System;
using System.IO;
using System.IO.Compression;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// The open zip file of a material library. It is opened for reading, and reopened for
    /// updating at the first change; changes reach the file when it is closed.
    /// </summary>
    public class MaterialLibraryArchive : IDisposable
    {
        private ZipArchive _zipArchive;
        private bool _isUpdating;

        public MaterialLibraryArchive(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>
        /// The archive to read from: the updating one while changes are pending, so they are seen.
        /// </summary>
        public ZipArchive Reader
        {
            get
            {
                if (_zipArchive == null)
                {
                    _zipArchive = new ZipArchive(new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read), ZipArchiveMode.Read, false);
                }

                return _zipArchive;
            }
        }

        /// <summary>
        /// The archive to change; the file is created when it does not exist.
        /// </summary>
        public ZipArchive Writer
        {
            get
            {
                if (!_isUpdating)
                {
                    Close();
                    _zipArchive = new ZipArchive(new FileStream(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read), ZipArchiveMode.Update, false);
                    _isUpdating = true;
                }

                return _zipArchive;
            }
        }

        /// <summary>
        /// Writes pending changes to the file and releases it; the next use opens it again.
        /// </summary>
        public void Close()
        {
            _zipArchive?.Dispose();
            _zipArchive = null;
            _isUpdating = false;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
