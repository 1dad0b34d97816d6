/*
 * Record of one project in the recovery table, serialized by DataContractSerializer through its
 * private readonly fields under fixed member names, so renaming a field keeps the XML unchanged
 * but changing a Name value does not. It holds the original path, the recovery copy path, two
 * flags that choose which file to load, the index of the pattern open in the editor (-1 for none)
 * and a snapshot of per-pattern cut counts.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Quaneren.PatternSmith.Crashing
{
    [DataContract(Name = "ProjectRecoveryEntity")]
    public class ProjectRecoveryEntity
    {
        [DataMember(Name = "OriginalFile")]
        private readonly string _originalFile;
        [DataMember(Name = "RecoveryFile")]
        private readonly string _recoveryFile;
        [DataMember(Name = "LoadOriginal")]
        private readonly bool _loadOriginal;
        [DataMember(Name = "FailedRecovery")]
        private readonly bool _failedRecovery;
        [DataMember(Name = "PatternBeingEditedIndex")]
        private readonly int _patternBeingEditedIndex;
        [DataMember(Name = "PatternCutCounts")]
        private readonly ReadOnlyDictionary<System.Guid, int> _patternCutCounts;

        public ProjectRecoveryEntity(string originalFile,
                                     string recoveryFile,
                                     bool loadOriginal,
                                     bool failedRecovery,
                                     int patternBeingEditedIndex,
                                     ReadOnlyDictionary<System.Guid, int> patternCutCounts)
        {
            _originalFile             = originalFile;
            _recoveryFile             = recoveryFile;
            _loadOriginal             = loadOriginal;
            _failedRecovery           = failedRecovery;
            _patternBeingEditedIndex  = patternBeingEditedIndex;
            _patternCutCounts         = patternCutCounts;
        }

        public string OriginalFile              => _originalFile;
        public string RecoveryFile              => _recoveryFile;
        public bool LoadOriginal                => _loadOriginal;
        public bool FailedRecovery              => _failedRecovery;
        public int PatternBeingEditedIndex      => _patternBeingEditedIndex;
        public ReadOnlyDictionary<System.Guid, int> PatternCutCounts => _patternCutCounts;
        /// <summary>
        /// The original is chosen when either flag is set and the recovery copy otherwise, the same
        /// choice RecoverProjectsCore makes on its first load attempt.
        /// </summary>
        public string RecoverFromFile           => LoadOriginal || FailedRecovery ? OriginalFile : RecoveryFile;
    }
}
