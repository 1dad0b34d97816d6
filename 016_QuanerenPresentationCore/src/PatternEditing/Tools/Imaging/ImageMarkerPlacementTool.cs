using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Quaneren.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
	/// <summary>
	/// Markers tool.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ImageMarkerPlacementTool : EditingTool
	{
		#region Static Fields




		public static readonly string DoDragId = "DoDrag";

		public static readonly string EndDragId = "EndDrag";




		#endregion
		#region Fields



		private ImageMarker _activeMarker;



		#endregion

		#region Constructors



		/// <summary>
		/// Creates a new <see cref="ImageMarkerPlacementTool"/> given a <see cref="IToolHost"/> and <see cref="Branch"/>.
		/// </summary>
		/// <param name="host">The <see cref="IToolHost"/> associated with this <see cref="ImageMarkerPlacementTool"/>.</param>
		/// <param name="branch">The <see cref="Branch"/> containing this <see cref="ImageMarkerPlacementTool"/>.</param>
		public ImageMarkerPlacementTool([NotNull] IToolHost host, [NotNull] Branch branch) : base(host, branch)
		{
			// Placement always starts with marker A; EndDrag moves on to marker B after A is
			// committed.
			this._activeMarker = this.Host.ImageProperties.MarkerA;

			// Markers are shown and both scale and markers are reset, so each session measures
			// from scratch rather than from an earlier scale.
			host.ImageProperties.IsMarkersVisible = true;

			host.ImageProperties.ResetScaleFactor();
			host.ImageProperties.ResetMarkers();
		}



		#endregion

		#region Methods




		/// <summary>
		/// Cleans up the tool after it is deactivated.
		/// </summary>
		public override void Cleanup()
		{
			// Restores the system cursor in case the tool is closed mid-drag while DoDrag has
			// hidden it.
			Mouse.OverrideCursor = null;

			base.Cleanup();
		}



		/// <summary>
		/// Begins the dragging process.
		/// </summary>
		/// <param name="data"><see cref="ProfileData"/> associated with the action.</param>
		[UsedImplicitly]
		private void DoDrag(ProfileData data)
		{
			// Fires on press and on every move, so the marker follows the pointer and the hidden
			// cursor leaves only the marker visible.
			this._activeMarker.Visibility = Visibility.Visible;

			// Hide regular cursor.
			Mouse.OverrideCursor = Cursors.None;

			// Move marker to mouse position.
			this.Host.ImageProperties.MoveMarker(this._activeMarker, this.Host.TrackedPosition);
		}



		/// <summary>
		/// Ends the dragging process.
		/// </summary>
		/// <param name="data"><see cref="ProfileData"/> associated with the action.</param>
		[UsedImplicitly]
		private void EndDrag(ProfileData data)
		{
			// No longer hide regular cursor.
			Mouse.OverrideCursor = null;

			// Commits at the release point rather than the last tracked position, so the final
			// spot matches where the button came up.
			this.Host.ImageProperties.CommitMarker(this._activeMarker, this.Host.ReleasedPoint);

			// The second commit finishes the pair, so the tool asks to close; after the first,
			// later drags move marker B.
			if (this._activeMarker.References(this.Host.ImageProperties.MarkerB))
			{
				this.OnCloseRequested(new CloseToolEventArgs(false));
			}
			else
			{
				this._activeMarker = this.Host.ImageProperties.MarkerB;
			}
		}



		/// <summary>
		/// Gets the list of profiles for an ID.
		/// </summary>
		/// <param name="id">The action ID.</param>
		/// <returns>The list of profiles for the action.</returns>
		public override IEnumerable<Profile> GetProfiles(string id)
		{
			if (id == ImageMarkerPlacementTool.DoDragId)
			{
				// Both a press and a move with the button held start or continue the drag, so each
				// pointer move repositions the marker.
				yield return new MouseProfile(ImageMarkerPlacementTool.DoDragId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
				yield return new MouseProfile(ImageMarkerPlacementTool.DoDragId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
			}

			if (id == ImageMarkerPlacementTool.EndDragId)
			{
				// Only a left-button release ends the drag.
				yield return new MouseProfile(ImageMarkerPlacementTool.EndDragId, MouseEvent.MouseUp, MouseButton.Left);
			}
		}



		/// <summary>
		/// Gets the action required to handle an ID.
		/// </summary>
		/// <param name="id">The action ID.</param>
		/// <returns>The action to perform given the action ID.</returns>
		public override Action<ProfileData> GetAction(string id)
		{
			if (id == ImageMarkerPlacementTool.DoDragId)
				return this.DoDrag;
			if (id == ImageMarkerPlacementTool.EndDragId)
				return this.EndDrag;

			// Unknown ids get no handler.
			return null;
		}



		#endregion
		#region Properties



		public override string Name
		{
			get
			{
				return "Image Marking Tool";
			}
		}

		public override string Description
		{
			get
			{
				return "Changes the position of markers in an image.";
			}
		}

		public override IEnumerable<string> ActionIds
		{
			get
			{
				yield return ImageMarkerPlacementTool.DoDragId;
				yield return ImageMarkerPlacementTool.EndDragId;
			}
		}



		#endregion
	}
}
