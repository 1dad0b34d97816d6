/*
 * Carries an uploaded library file as raw bytes with its extension, the import options and an
 * optional notification source. An import can create, remove and edit entries, so the action
 * passes all three rights to the base. GetStream exposes the bytes as a stream.
 */
using System.IO;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class ImportLibraryAction : MaterialLibraryAction
    {
        #region Constructor

        public ImportLibraryAction(MaterialLibraryClientApi clientApi, NamedPipeClientServerInformation clientServerInformation, string fileExtension, byte[] fileBytes,
            MaterialLibraryImportOptions options, IProcessNotificationSource notificationSource = null)
            : base(clientApi, SecurityRights.AllowCreating | SecurityRights.AllowRemoving | SecurityRights.AllowEditing)
        {
            ClientServerInformation = clientServerInformation;
            FileExtension = fileExtension;
            FileBytes = fileBytes;
            Options = options;
            NotificationSource = notificationSource;
        }

        #endregion

        #region Properties

        public NamedPipeClientServerInformation ClientServerInformation { get; }
        public string FileExtension { get; }
        public byte[] FileBytes { get; }

        public MaterialLibraryImportOptions Options { get; }

        public IProcessNotificationSource NotificationSource { get; } 

        #endregion

        #region Methods

        /// <summary>
        /// Each call wraps FileBytes in a new MemoryStream positioned at zero without copying the
        /// array, and the caller owns that stream. A null FileBytes makes the MemoryStream
        /// constructor throw ArgumentNullException.
        /// </summary>
        public MemoryStream GetStream()
        {
            return new MemoryStream(FileBytes);
        }

        #endregion
    }
}
