/*
 * Holds the settings for a selection assistant as settable properties with defaults. By default
 * the mode is disabled, interactive point detection is on, the entity detection range is 20, both
 * cursors are arrows and the selected-state cursor is off. Optional members such as the point type
 * filter, entity filter and cursor override stay null unless set.
 */
using System;
using System.Windows.Input;
using JetBrains.Annotations;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern
{
    public class SelectionAssistantConfiguration
    {
        public SelectionAssistantMode AssistantMode { get; set; } = SelectionAssistantMode.Disabled;

        public bool DetectInteractivePoints { get; set; } = true;
        public double EntityDetectionRange { get; set; } = 20;

        public bool IsChangingClosestEntityStrokeWidth { get; set; } = true;
        public bool IsCursorChangesAllowed { get; set; } = true;

        [CanBeNull]
        public Type[] DetectInteractivePointTypes { get; set; }

        [CanBeNull]
        public Cursor InteractivePointCursorOverride { get; set; }

        public SelectionAssistantEntityDetectionMode EntityDetectionMode { get; set; }
        public double OriginDetectionRange { get; set; }

        [CanBeNull]
        public Func<Entity, bool> FilterFunction { get; set; }

        public Cursor DefaultCursor { get; set; } = Cursors.Arrow;
        public Cursor CursorOnEntityDetection { get; set; } = Cursors.Arrow;

        /// <summary>
        /// Unlike the other cursors, this one is a string. It goes with the enable flag and
        /// optional test function below.
        /// </summary>
        [CanBeNull]
        public string CursorOnEntityDetectionWhenSelected { get; set; }

        public bool IsCursorOnEntityDetectionWhenSelectedEnabled { get; set; } = false;

        [CanBeNull]
        public Func<bool> CursorOnEntityDetectionWhenSelectedTestFunction { get; set; }

        public bool ClearDetectionOnMouseLeavingView { get; set; } = false;
    }
}
