/*
 * Immutable holder that bundles a recovery entity, its project, whether the source is a recovery
 * file, and a cancellation token, all set once in the constructor.
 */
using System.Threading;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.Crashing
{
    class ProjectRecoverHelper
    {
        public ProjectRecoverHelper(ProjectRecoveryEntity entity, PresentationProject project, bool isRecoveryFile, CancellationToken token)
        {
            Entity = entity;
            Project = project;
            IsRecoveryFile = isRecoveryFile;
            Token = token;
        }

        public ProjectRecoveryEntity Entity { get; }

        public PresentationProject Project { get; }

        public bool IsRecoveryFile { get; }

        public CancellationToken Token { get; }
    }
}
