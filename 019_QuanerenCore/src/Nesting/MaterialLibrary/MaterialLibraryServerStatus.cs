/*
 * Snapshot of the server and library state, carried as a data contract through the named-pipe
 * serializable base. Every value is passed in once through the constructor and never checked. The
 * private setters leave room for the data contract serializer to fill the members when reading.
 * Blank supplies a placeholder before real data arrives, and ToString extends the base text with
 * one "name: value" line per member.
 */
using System;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    [DataContract]
    public class MaterialLibraryServerStatus : NamedPipeSerializableData
    {
        /// <summary>
        /// Values are stored exactly as given; counts and sizes are not checked for range.
        /// </summary>
        public MaterialLibraryServerStatus(string discoveryDescription, int serverCount,
            string runtime, DateTime startedOn,
            double librarySizeKb, int libraryGroupCount, int libraryMaterialCount, int libraryTextureCount,
            int libraryThumbnailCount, DateTime lastSaveTime, string lastBackupDateString, int backupCount)
        {
            DiscoveryDescription = discoveryDescription;
            ServerCount = serverCount;
            Runtime = runtime;
            StartedOn = startedOn;
            LibrarySizeKb = librarySizeKb;
            LibraryGroupCount = libraryGroupCount;
            LibraryMaterialCount = libraryMaterialCount;
            LibraryTextureCount = libraryTextureCount;
            LibraryThumbnailCount = libraryThumbnailCount;
            LastSaveTime = lastSaveTime;
            LastBackupDateString = lastBackupDateString;
            BackupCount = backupCount;
        }


        /// <summary>
        /// Each DataMember here is part of the serialized shape, so renaming a property changes
        /// what the other end of the pipe can read.
        /// </summary>
        [DataMember]
        public string DiscoveryDescription { get; private set; }

        [DataMember]
        public int ServerCount { get; private set; }
        
        [DataMember]
        public string Runtime { get; private set; }

        [DataMember]
        public DateTime StartedOn { get; private set; }
        
        /// <summary>
        /// Size in kilobytes, kept as a double, so fractional sizes survive.
        /// </summary>
        [DataMember]
        public double LibrarySizeKb { get; private set; }
        
        [DataMember]
        public int LibraryGroupCount { get; private set; }
        
        [DataMember]
        public int LibraryMaterialCount { get; private set; }
        
        [DataMember]
        public int LibraryTextureCount { get; private set; }
        
        [DataMember]
        public int LibraryThumbnailCount { get; private set; }

        /// <summary>
        /// Blank sets this to DateTime.MinValue, which marks that no save time is known yet.
        /// </summary>
        [DataMember]
        public DateTime LastSaveTime { get; private set; }
        
        /// <summary>
        /// Kept as ready text, not a DateTime, so any formatting is done by whoever builds the
        /// status.
        /// </summary>
        [DataMember]
        public string LastBackupDateString { get; private set; }
        
        [DataMember]
        public int BackupCount { get; private set; }


        /// <summary>
        /// Placeholder status: the three text members show the waiting message, the counts and size
        /// are zero, and StartedOn is the current time. A new instance is built on each access, so
        /// StartedOn differs between reads.
        /// </summary>
        public static MaterialLibraryServerStatus Blank =>
            new MaterialLibraryServerStatus(Resources.WaitingOnDataFromServer, 0, Resources.WaitingOnDataFromServer,
                DateTime.Now,
                0, 0, 0, 0,
                0, DateTime.MinValue, Resources.WaitingOnDataFromServer, 0);


        /// <summary>
        /// Begins with the base text and a newline. The three string members use literal labels
        /// instead of nameof, and a null string prints as empty after its label.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() +
                "\nDiscoveryDescription: " + DiscoveryDescription + "\n" +
                $"{nameof(this.ServerCount)}: {this.ServerCount}\n" +
                "Runtime: " + Runtime + "\n" +
                $"{nameof(this.StartedOn)}: {this.StartedOn}\n" +
                $"{nameof(this.LibrarySizeKb)}: {this.LibrarySizeKb}\n" +
                $"{nameof(this.LibraryGroupCount)}: {this.LibraryGroupCount}\n" +
                $"{nameof(this.LibraryMaterialCount)}: {this.LibraryMaterialCount}\n" +
                $"{nameof(this.LibraryTextureCount)}: {this.LibraryTextureCount}\n" +
                $"{nameof(this.LibraryThumbnailCount)}: {this.LibraryThumbnailCount}\n" +
                $"{nameof(this.LastSaveTime)}: {this.LastSaveTime}\n" +
                "LastBackupDateString: " + LastBackupDateString + "\n" +
                $"{nameof(this.BackupCount)}: {this.BackupCount}";
        }
    }
}
