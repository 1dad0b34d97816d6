namespace Quaneren.MaterialLibrary.Server.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quaneren.MaterialLibrary.Server.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Added material.
        /// </summary>
        public static string AddedMaterialEventMessage {
            get {
                return ResourceManager.GetString("AddedMaterialEventMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Added new group.
        /// </summary>
        public static string AddedNewGroup {
            get {
                return ResourceManager.GetString("AddedNewGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Added new material.
        /// </summary>
        public static string AddedNewMaterial {
            get {
                return ResourceManager.GetString("AddedNewMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Administrator.
        /// </summary>
        public static string Administrator {
            get {
                return ResourceManager.GetString("Administrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All thumbnail images were generated..
        /// </summary>
        public static string AllThumbnailImagesGenerated {
            get {
                return ResourceManager.GetString("AllThumbnailImagesGenerated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another library was opened..
        /// </summary>
        public static string AnotherLibraryOpened {
            get {
                return ResourceManager.GetString("AnotherLibraryOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one day must be enabled..
        /// </summary>
        public static string AtLeastOneDayEnabled {
            get {
                return ResourceManager.GetString("AtLeastOneDayEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup location changed to the default location..
        /// </summary>
        public static string BackupLocationChangedToDefault {
            get {
                return ResourceManager.GetString("BackupLocationChangedToDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup location no longer exists. The default backup location is used instead..
        /// </summary>
        public static string BackupLocationNoLongerExists {
            get {
                return ResourceManager.GetString("BackupLocationNoLongerExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup location was changed..
        /// </summary>
        public static string BackupLocationWasChanged {
            get {
                return ResourceManager.GetString("BackupLocationWasChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup moved to the recycle bin..
        /// </summary>
        public static string BackupMovedToRecycleBin {
            get {
                return ResourceManager.GetString("BackupMovedToRecycleBin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backups.
        /// </summary>
        public static string Backups {
            get {
                return ResourceManager.GetString("Backups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canceled generating thumbnail images..
        /// </summary>
        public static string CanceledGeneratingThumbnailImages {
            get {
                return ResourceManager.GetString("CanceledGeneratingThumbnailImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canceled optimizing material colors..
        /// </summary>
        public static string CanceledOptimizingMaterialColors {
            get {
                return ResourceManager.GetString("CanceledOptimizingMaterialColors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canceled running the optimization routines..
        /// </summary>
        public static string CanceledRunningOptimizationRoutines {
            get {
                return ResourceManager.GetString("CanceledRunningOptimizationRoutines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check the operation log for details..
        /// </summary>
        public static string CheckOperationLogForDetails {
            get {
                return ResourceManager.GetString("CheckOperationLogForDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name "{0}" is already used in "{1}". Please choose a different group name..
        /// </summary>
        public static string ChooseDifferentGroupName {
            get {
                return ResourceManager.GetString("ChooseDifferentGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a location for backups.
        /// </summary>
        public static string ChooseLocationForBackups {
            get {
                return ResourceManager.GetString("ChooseLocationForBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to clear all permissions?.
        /// </summary>
        public static string ClearAllPermissionsConfirmation {
            get {
                return ResourceManager.GetString("ClearAllPermissionsConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to clear the log?.
        /// </summary>
        public static string ClearLogConfirmationQuestion {
            get {
                return ResourceManager.GetString("ClearLogConfirmationQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to clear the default material group of every computer?.
        /// </summary>
        public static string ClearMaterialGroupsConfirmation {
            get {
                return ResourceManager.GetString("ClearMaterialGroupsConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The client API is not associated with the server pipe..
        /// </summary>
        public static string ClientApiNotAssociatedToServerPipe {
            get {
                return ResourceManager.GetString("ClientApiNotAssociatedToServerPipe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The client information is not available..
        /// </summary>
        public static string ClientInformationNotAvailable {
            get {
                return ResourceManager.GetString("ClientInformationNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client {0} was disconnected..
        /// </summary>
        public static string ClientWasDisconnected {
            get {
                return ResourceManager.GetString("ClientWasDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material colors now match the predominant texture colors:.
        /// </summary>
        public static string ColorsMatchPredominantTextureColors {
            get {
                return ResourceManager.GetString("ColorsMatchPredominantTextureColors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computers.
        /// </summary>
        public static string Computers {
            get {
                return ResourceManager.GetString("Computers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirmation.
        /// </summary>
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copied material.
        /// </summary>
        public static string CopiedMaterial {
            get {
                return ResourceManager.GetString("CopiedMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data received, but the pipe is not associated with a client..
        /// </summary>
        public static string DataReceivedButPipeNotAssociated {
            get {
                return ResourceManager.GetString("DataReceivedButPipeNotAssociated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to days.
        /// </summary>
        public static string DaysLowercase {
            get {
                return ResourceManager.GetString("DaysLowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material.
        /// </summary>
        public static string DefaultMaterialLibraryFileName {
            get {
                return ResourceManager.GetString("DefaultMaterialLibraryFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to move all unlocked backups to the recycle bin?.
        /// </summary>
        public static string DeleteAllBackups {
            get {
                return ResourceManager.GetString("DeleteAllBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to move the selected backups to the recycle bin?.
        /// </summary>
        public static string DeleteSelectedBackups {
            get {
                return ResourceManager.GetString("DeleteSelectedBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to move the backup "{0}" to the recycle bin?.
        /// </summary>
        public static string DeleteSingleBackup {
            get {
                return ResourceManager.GetString("DeleteSingleBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleted old backup {0}..
        /// </summary>
        public static string DeletedOldBackup {
            get {
                return ResourceManager.GetString("DeletedOldBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory "{0}" was not found..
        /// </summary>
        public static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnected all {0} clients..
        /// </summary>
        public static string DisconnectedAllClients {
            get {
                return ResourceManager.GetString("DisconnectedAllClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} empty groups were removed..
        /// </summary>
        public static string EmptyGroupsWereRemoved {
            get {
                return ResourceManager.GetString("EmptyGroupsWereRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while optimizing the library..
        /// </summary>
        public static string ErrorOptimizingLibrary {
            get {
                return ResourceManager.GetString("ErrorOptimizingLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Everyone.
        /// </summary>
        public static string Everyone {
            get {
                return ResourceManager.GetString("Everyone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed deleting old backup {0}..
        /// </summary>
        public static string ExceptionDeletingOldBackup {
            get {
                return ResourceManager.GetString("ExceptionDeletingOldBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The exception message reads: {0}.
        /// </summary>
        public static string ExceptionMessageReads {
            get {
                return ResourceManager.GetString("ExceptionMessageReads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expected data was not provided..
        /// </summary>
        public static string ExpectedDataNotProvided {
            get {
                return ResourceManager.GetString("ExpectedDataNotProvided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed adding the material group to the workspace..
        /// </summary>
        public static string FailedAddingMaterialGroupToWorkspace {
            get {
                return ResourceManager.GetString("FailedAddingMaterialGroupToWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed adding materials to the library from the project..
        /// </summary>
        public static string FailedAddingMaterialsToLibraryFromProject {
            get {
                return ResourceManager.GetString("FailedAddingMaterialsToLibraryFromProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed adding a new group..
        /// </summary>
        public static string FailedAddingNewGroup {
            get {
                return ResourceManager.GetString("FailedAddingNewGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed adding a new material..
        /// </summary>
        public static string FailedAddingNewMaterial {
            get {
                return ResourceManager.GetString("FailedAddingNewMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed deserializing the material templates..
        /// </summary>
        public static string FailedDeserializingMaterialTemplates {
            get {
                return ResourceManager.GetString("FailedDeserializingMaterialTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed loading the library file..
        /// </summary>
        public static string FailedLoadingLibraryFile {
            get {
                return ResourceManager.GetString("FailedLoadingLibraryFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed loading or creating the library file .
        /// </summary>
        public static string FailedLoadingOrCreatingLibraryFile {
            get {
                return ResourceManager.GetString("FailedLoadingOrCreatingLibraryFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed moving the group..
        /// </summary>
        public static string FailedMovingGroup {
            get {
                return ResourceManager.GetString("FailedMovingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed moving the group to the root..
        /// </summary>
        public static string FailedMovingGroupToRoot {
            get {
                return ResourceManager.GetString("FailedMovingGroupToRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed moving material {0} to group "{1}"..
        /// </summary>
        public static string FailedMovingMaterial {
            get {
                return ResourceManager.GetString("FailedMovingMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed removing the group..
        /// </summary>
        public static string FailedRemovingGroup {
            get {
                return ResourceManager.GetString("FailedRemovingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed removing the texture of material {0}..
        /// </summary>
        public static string FailedRemovingTexture {
            get {
                return ResourceManager.GetString("FailedRemovingTexture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed renaming the group..
        /// </summary>
        public static string FailedRenamingGroup {
            get {
                return ResourceManager.GetString("FailedRenamingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed setting the group as default..
        /// </summary>
        public static string FailedSettingGroupAsDefault {
            get {
                return ResourceManager.GetString("FailedSettingGroupAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to copy the materials to group "{0}"..
        /// </summary>
        public static string FailedToCloneMaterials {
            get {
                return ResourceManager.GetString("FailedToCloneMaterials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to get group "{0}"..
        /// </summary>
        public static string FailedToGetGroup {
            get {
                return ResourceManager.GetString("FailedToGetGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to get the material with id {0}..
        /// </summary>
        public static string FailedToGetMaterialWithId {
            get {
                return ResourceManager.GetString("FailedToGetMaterialWithId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load backup..
        /// </summary>
        public static string FailedToLoadBackup {
            get {
                return ResourceManager.GetString("FailedToLoadBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to move the library: {0}.
        /// </summary>
        public static string FailedToMoveLibrary {
            get {
                return ResourceManager.GetString("FailedToMoveLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to move {0} materials to group "{1}"..
        /// </summary>
        public static string FailedToMoveMaterialTemplates {
            get {
                return ResourceManager.GetString("FailedToMoveMaterialTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update the texture of material {0}..
        /// </summary>
        public static string FailedToUpdateMaterialTexture {
            get {
                return ResourceManager.GetString("FailedToUpdateMaterialTexture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed updating the texture: {0}.
        /// </summary>
        public static string FailedUpdatingTextureWithException {
            get {
                return ResourceManager.GetString("FailedUpdatingTextureWithException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed adding workspace material {0} to the library..
        /// </summary>
        public static string FailedWorkspaceMaterialToLibrary {
            get {
                return ResourceManager.GetString("FailedWorkspaceMaterialToLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file "{0}" was not found..
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finished running the optimization routines..
        /// </summary>
        public static string FinishedRunningOptimizationRoutines {
            get {
                return ResourceManager.GetString("FinishedRunningOptimizationRoutines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnails are being generated. Please wait until this has finished..
        /// </summary>
        public static string GeneratingThumbnailsWarning {
            get {
                return ResourceManager.GetString("GeneratingThumbnailsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generating thumbnails....
        /// </summary>
        public static string GeneratingThumbnailsWithEllipsis {
            get {
                return ResourceManager.GetString("GeneratingThumbnailsWithEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hours.
        /// </summary>
        public static string HoursLowercase {
            get {
                return ResourceManager.GetString("HoursLowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The computer "{0}" is already in the list..
        /// </summary>
        public static string IdenticalComputerName {
            get {
                return ResourceManager.GetString("IdenticalComputerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This computer is always an administrator and can't be added..
        /// </summary>
        public static string IdenticalComputerNameToThisWarning {
            get {
                return ResourceManager.GetString("IdenticalComputerNameToThisWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An identical material template is already in the workspace..
        /// </summary>
        public static string IdenticalMaterialTemplateInWorkspace {
            get {
                return ResourceManager.GetString("IdenticalMaterialTemplateInWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Library.
        /// </summary>
        public static string ImportLibrary {
            get {
                return ResourceManager.GetString("ImportLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing material groups....
        /// </summary>
        public static string ImportingMaterialGroups {
            get {
                return ResourceManager.GetString("ImportingMaterialGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The importing process was canceled..
        /// </summary>
        public static string ImportingProcessCanceled {
            get {
                return ResourceManager.GetString("ImportingProcessCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible client. Server API version: {0}, client API version: {1}..
        /// </summary>
        public static string IncompatibleClientWarningMessage {
            get {
                return ResourceManager.GetString("IncompatibleClientWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This material library server is newer than {0}. Please update {0}..
        /// </summary>
        public static string IncompatibleNewerVersionMessage {
            get {
                return ResourceManager.GetString("IncompatibleNewerVersionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This material library server is older than {0}. Please update the material library server..
        /// </summary>
        public static string IncompatibleOlderVersionMessage {
            get {
                return ResourceManager.GetString("IncompatibleOlderVersionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library backed up..
        /// </summary>
        public static string LibraryBackedUp {
            get {
                return ResourceManager.GetString("LibraryBackedUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library backed up, but its details could not be read..
        /// </summary>
        public static string LibraryBackedUpWithoutDetails {
            get {
                return ResourceManager.GetString("LibraryBackedUpWithoutDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library Error.
        /// </summary>
        public static string LibraryError {
            get {
                return ResourceManager.GetString("LibraryError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The library file is corrupted..
        /// </summary>
        public static string LibraryFileCorrupted {
            get {
                return ResourceManager.GetString("LibraryFileCorrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The library file is missing..
        /// </summary>
        public static string LibraryFileMissing {
            get {
                return ResourceManager.GetString("LibraryFileMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library location changed..
        /// </summary>
        public static string LibraryLocationChanged {
            get {
                return ResourceManager.GetString("LibraryLocationChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A library can only be opened from the computer that runs the material library server..
        /// </summary>
        public static string LibraryOpenLocalWarning {
            get {
                return ResourceManager.GetString("LibraryOpenLocalWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library optimization was canceled..
        /// </summary>
        public static string LibraryOptimizeCanceled {
            get {
                return ResourceManager.GetString("LibraryOptimizeCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The library can only be reset from the computer that runs the material library server..
        /// </summary>
        public static string LibraryResetLocalWarning {
            get {
                return ResourceManager.GetString("LibraryResetLocalWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library reset to default..
        /// </summary>
        public static string LibraryResetToDefault {
            get {
                return ResourceManager.GetString("LibraryResetToDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The library can only be restored from the computer that runs the material library server..
        /// </summary>
        public static string LibraryRestoreLocalWarning {
            get {
                return ResourceManager.GetString("LibraryRestoreLocalWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library restored from backup..
        /// </summary>
        public static string LibraryRestoredFromBackup {
            get {
                return ResourceManager.GetString("LibraryRestoredFromBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The library was successfully restored..
        /// </summary>
        public static string LibrarySuccessfullyRestored {
            get {
                return ResourceManager.GetString("LibrarySuccessfullyRestored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library was optimized..
        /// </summary>
        public static string LibraryWasOptimized {
            get {
                return ResourceManager.GetString("LibraryWasOptimized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library was saved..
        /// </summary>
        public static string LibraryWasSaved {
            get {
                return ResourceManager.GetString("LibraryWasSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to from.
        /// </summary>
        public static string LowercaseFrom {
            get {
                return ResourceManager.GetString("LowercaseFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to in.
        /// </summary>
        public static string LowercaseIn {
            get {
                return ResourceManager.GetString("LowercaseIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to.
        /// </summary>
        public static string LowercaseTo {
            get {
                return ResourceManager.GetString("LowercaseTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detecting computers ({0:F0}%).
        /// </summary>
        public static string MachineDetection {
            get {
                return ResourceManager.GetString("MachineDetection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material group "{0}" does not exist..
        /// </summary>
        public static string MaterialGroupDoesNotExist {
            get {
                return ResourceManager.GetString("MaterialGroupDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Material group "{0}" does not exist..
        /// </summary>
        public static string MaterialGroupDoesNotExists {
            get {
                return ResourceManager.GetString("MaterialGroupDoesNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A material with this id already exists..
        /// </summary>
        public static string MaterialIdExists {
            get {
                return ResourceManager.GetString("MaterialIdExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Library.
        /// </summary>
        public static string MaterialLibraryFileFilterHeader {
            get {
                return ResourceManager.GetString("MaterialLibraryFileFilterHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Library Server.
        /// </summary>
        public static string MaterialLibraryServer {
            get {
                return ResourceManager.GetString("MaterialLibraryServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material {0} no longer exists in group "{1}"..
        /// </summary>
        public static string MaterialNoLongerExists {
            get {
                return ResourceManager.GetString("MaterialNoLongerExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Some materials could not be replaced. Check the operation log for details..
        /// </summary>
        public static string MaterialReplaceFailMessage {
            get {
                return ResourceManager.GetString("MaterialReplaceFailMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to minutes.
        /// </summary>
        public static string MinutesLowercase {
            get {
                return ResourceManager.GetString("MinutesLowercase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to in direction {0}.
        /// </summary>
        public static string MoveGroup2InDirection {
            get {
                return ResourceManager.GetString("MoveGroup2InDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Library.
        /// </summary>
        public static string MoveLibrary {
            get {
                return ResourceManager.GetString("MoveLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moved group "{0}" to.
        /// </summary>
        public static string MovedGroup {
            get {
                return ResourceManager.GetString("MovedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moved group.
        /// </summary>
        public static string MovedGroup2 {
            get {
                return ResourceManager.GetString("MovedGroup2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moved material.
        /// </summary>
        public static string MovedMaterial {
            get {
                return ResourceManager.GetString("MovedMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Location.
        /// </summary>
        public static string MyLocation {
            get {
                return ResourceManager.GetString("MyLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Never.
        /// </summary>
        public static string Never {
            get {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Computer.
        /// </summary>
        public static string NewComputer {
            get {
                return ResourceManager.GetString("NewComputer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Role.
        /// </summary>
        public static string NewRole {
            get {
                return ResourceManager.GetString("NewRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No changes were made during the import..
        /// </summary>
        public static string NoChangesMadeDuringImport {
            get {
                return ResourceManager.GetString("NoChangesMadeDuringImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No empty groups were found..
        /// </summary>
        public static string NoEmptyGroupsWereFound {
            get {
                return ResourceManager.GetString("NoEmptyGroupsWereFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You don't have permission to perform this action..
        /// </summary>
        public static string NoPermissionToPerformAction {
            get {
                return ResourceManager.GetString("NoPermissionToPerformAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Material Library.
        /// </summary>
        public static string OpenMaterialLibrary {
            get {
                return ResourceManager.GetString("OpenMaterialLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimizing material colors....
        /// </summary>
        public static string OptimizingMaterialColorsWithEllipsis {
            get {
                return ResourceManager.GetString("OptimizingMaterialColorsWithEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PatternSmith 7 Library.
        /// </summary>
        public static string PatternSmith7LibraryFilterHeader {
            get {
                return ResourceManager.GetString("PatternSmith7LibraryFilterHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The pipe is no longer associated with a client..
        /// </summary>
        public static string PipeNoLongerAssociated {
            get {
                return ResourceManager.GetString("PipeNoLongerAssociated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The pipe is no longer available..
        /// </summary>
        public static string PipeNoLongerAvailable {
            get {
                return ResourceManager.GetString("PipeNoLongerAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to . Please contact the developers..
        /// </summary>
        public static string PleaseContactDevelopers {
            get {
                return ResourceManager.GetString("PleaseContactDevelopers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove all computers?.
        /// </summary>
        public static string RemoveAllComputersConfirmation {
            get {
                return ResourceManager.GetString("RemoveAllComputersConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove all roles?.
        /// </summary>
        public static string RemoveAllRoles {
            get {
                return ResourceManager.GetString("RemoveAllRoles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the computer "{0}"?.
        /// </summary>
        public static string RemoveComputerConfirmation {
            get {
                return ResourceManager.GetString("RemoveComputerConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removed material {0}: {1}.
        /// </summary>
        public static string RemoveMaterialTemplate {
            get {
                return ResourceManager.GetString("RemoveMaterialTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the role "{0}"?.
        /// </summary>
        public static string RemoveRoleMessage {
            get {
                return ResourceManager.GetString("RemoveRoleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the selected computers?.
        /// </summary>
        public static string RemoveSelectedComputersConfirmation {
            get {
                return ResourceManager.GetString("RemoveSelectedComputersConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the selected permissions?.
        /// </summary>
        public static string RemoveSelectedPermissionsConfirmation {
            get {
                return ResourceManager.GetString("RemoveSelectedPermissionsConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the selected roles?.
        /// </summary>
        public static string RemoveSelectedRoles {
            get {
                return ResourceManager.GetString("RemoveSelectedRoles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removed texture from material.
        /// </summary>
        public static string RemoveTextureFromMaterial {
            get {
                return ResourceManager.GetString("RemoveTextureFromMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removed group "{0}" with {1} materials.
        /// </summary>
        public static string RemovedGroup {
            get {
                return ResourceManager.GetString("RemovedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing empty groups....
        /// </summary>
        public static string RemovingEmptyGroupsWithEllipsis {
            get {
                return ResourceManager.GetString("RemovingEmptyGroupsWithEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renamed group "{0}" to.
        /// </summary>
        public static string RenamedGroup {
            get {
                return ResourceManager.GetString("RenamedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to reset the library? All groups and materials will be replaced by the default[rest of string was truncated].
        /// </summary>
        public static string ResetLibraryMessage {
            get {
                return ResourceManager.GetString("ResetLibraryMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to restore the library from the backup of {0}?.
        /// </summary>
        public static string RestoreFromBackupMessage {
            get {
                return ResourceManager.GetString("RestoreFromBackupMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The role "{0}" already exists..
        /// </summary>
        public static string RoleAlreadyExists {
            get {
                return ResourceManager.GetString("RoleAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saved successfully..
        /// </summary>
        public static string SavedSuccessfully {
            get {
                return ResourceManager.GetString("SavedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving library....
        /// </summary>
        public static string SavingLibraryWithEllipsis {
            get {
                return ResourceManager.GetString("SavingLibraryWithEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Security Issue.
        /// </summary>
        public static string SecurityIssue {
            get {
                return ResourceManager.GetString("SecurityIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The security role no longer exists; its permission was removed..
        /// </summary>
        public static string SecurityRoleNoLongerExists {
            get {
                return ResourceManager.GetString("SecurityRoleNoLongerExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected.
        /// </summary>
        public static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server failed to export the groups..
        /// </summary>
        public static string ServerFailedToExportGroupsMessage {
            get {
                return ResourceManager.GetString("ServerFailedToExportGroupsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clients are connected to the server. Are you sure you want to shut down the server?.
        /// </summary>
        public static string ShutdownServerConfirmation {
            get {
                return ResourceManager.GetString("ShutdownServerConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully imported the library..
        /// </summary>
        public static string SuccessfullyImportedLibrary {
            get {
                return ResourceManager.GetString("SuccessfullyImportedLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully loaded the library file..
        /// </summary>
        public static string SuccessfullyLoadedLibraryFile {
            get {
                return ResourceManager.GetString("SuccessfullyLoadedLibraryFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following empty groups were removed: {0}.
        /// </summary>
        public static string TheFollowingEmptyGroupsRemoved {
            get {
                return ResourceManager.GetString("TheFollowingEmptyGroupsRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnail is up to date..
        /// </summary>
        public static string ThumbnailUpToDateEvent {
            get {
                return ResourceManager.GetString("ThumbnailUpToDateEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updated properties for material.
        /// </summary>
        public static string UpdatedPropertiesForMaterial {
            get {
                return ResourceManager.GetString("UpdatedPropertiesForMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updated texture for material.
        /// </summary>
        public static string UpdatedTextureForMaterial {
            get {
                return ResourceManager.GetString("UpdatedTextureForMaterial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The workspace id no longer exists..
        /// </summary>
        public static string WorkspaceIdNoLongerExists {
            get {
                return ResourceManager.GetString("WorkspaceIdNoLongerExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The workspace source no longer exists..
        /// </summary>
        public static string WorkspaceSourceNoLongerExists {
            get {
                return ResourceManager.GetString("WorkspaceSourceNoLongerExists", resourceCulture);
            }
        }
    }
}
