/*
 * Concrete handle drag that only moves the start or end point of a selected element. A mouse move
 * with a pressed/released button pair triggers it. The preview comes from FreeHandleMoveMutate and
 * the commit from FreeHandleMoveCommit.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    [Obfuscation(Exclude = true)]
    public class FreeHandleMove : FreeHandleMoveCommit
    {
        public FreeHandleMove(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance, PreviewManager previewManager, SnappingManager snappingManager)
            : base(host, visualInstance, handleInstance, previewManager, snappingManager)
        {
        }

        /// <summary>
        /// Only start points and end points are movable by this tool; other point types are ignored.
        /// </summary>
        private static bool IsEndPoint(GeometryHandle handle)
        {
            return handle.PointType == GeometryPointType.Start
                || handle.PointType == GeometryPointType.End;
        }

        public override void Mutate(ProfileData data)
        {
            // Both checks run before the base Mutate, so a handle that is not an end point never
            // reaches scaling or sets the drag state.
            if (!HandleInstance.CanMutate || !IsEndPoint(HandleInstance.Handle))
                return;

            base.Mutate(data);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Only FreeHandleMoveMutateId yields a profile, and that is the id the base
            // GetProfiles() asks for.
            if (id == FreeHandleMoveMutateId)
                yield return new MouseProfile(FreeHandleMoveMutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }
    }
}
