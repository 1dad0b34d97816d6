/*
 * View-model for the pickup window. It builds two PickupView instances: one for the copies to pick
 * up now and one for the copies that come next. Both share the project definition, lifetime
 * manager and settings sources. Each view gets a one-shot Completed handler that binds its
 * placement-group and rendering properties to the live settings objects. The static Show creates
 * the dialog and its PickupWindow and opens the window without blocking. Closing the window cleans
 * up both views and raises WindowClosed, while Cleanup closes the window itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Plotting;



namespace Quaneren.Plotting.UI.Pickup
{
	/// <summary>
	/// View-model for PickupWindow
	/// </summary>
	public class PickupDialog : ObservableObject
	{
		/// <summary>
		/// Cleanup asks this proxy for the window so it can close it, since the view-model keeps no
		/// window field of its own.
		/// </summary>
		public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

		public PickupDialog(IReadOnlyCollection<NumberedCopy> pickupNumberedCopies,
			IReadOnlyCollection<NumberedCopy> nextupNumberedCopies,
			bool isLabeling,
			int labelsAlreadyTaken,
			ProjectDefinition projectDefinition,
			IPresentationSettingsSource settingsSource,
			IProjectorSettings projectorSettingsSource,
			IRenderingSettings renderingSettings,
			IPickupSettings pickupSettings,
			IResourceLifetimeManager lifetimeManager)
		{
			// Zoom mode can only be changed while labeling, because only the pickup view ever
			// receives the labeling flag.
			this.CanChangeZoomMode = isLabeling;
			this._pickupSettings = pickupSettings;
			// The pickup view starts with the stored zoom preference and the count of labels
			// already taken, so numbering can continue from there.
			this.PickupView = new PickupView(pickupNumberedCopies, isLabeling, this._pickupSettings.IsZoomingToCurrent, labelsAlreadyTaken)
			{
				ProjectDefinition = projectDefinition,
				ResourceLifetimeManager = lifetimeManager,
				PresentationSettingsSource = settingsSource,
				ProjectorSettingsSource = projectorSettingsSource,
				IsPlacementGroupsVisible = settingsSource.PlottingSettings.IsPlacementGroupsVisible
			};
			// The handler is declared as null first so the lambda can refer to itself and
			// unsubscribe, which makes the bindings get set only once.
			EventHandler pickupViewCompleted = null;
			pickupViewCompleted = (sender, args) =>
			{
				this.PickupView.Completed -= pickupViewCompleted;
				// Once the view has completed, these bindings replace the one-time copy of
				// IsPlacementGroupsVisible made in the initializer, so later changes to the
				// settings reach the view.
				BindingOperations.SetBinding(this.PickupView, PlottingViewBase.IsPlacementGroupsVisibleProperty, new Binding("IsPlacementGroupsVisible") { Source = settingsSource.PlottingSettings });
				BindingOperations.SetBinding(this.PickupView, PlottingViewBase.RendererOptionProperty, new Binding("SelectedRendererOption") { Source = renderingSettings });
				BindingOperations.SetBinding(this.PickupView, PlottingViewBase.EnableGeometrySmoothingProperty, new Binding("EnableGeometrySmoothing") { Source = renderingSettings });
				BindingOperations.SetBinding(this.PickupView, PlottingViewBase.EnableFillOutliningProperty, new Binding("EnableFillOutlining") { Source = renderingSettings });
			};
			this.PickupView.Completed += pickupViewCompleted;

			// The next-up view is always non-labeling, never zooms to the current copy, counts
			// zero labels taken and hides labels.
			this.NextupView = new PickupView(nextupNumberedCopies, false, false, 0)
			{
				ProjectDefinition = projectDefinition,
				ResourceLifetimeManager = lifetimeManager,
				PresentationSettingsSource = settingsSource,
				ProjectorSettingsSource = projectorSettingsSource,
				IsPlacementGroupsVisible = settingsSource.PlottingSettings.IsPlacementGroupsVisible,
				IsShowingLabels = false
			};
			EventHandler nextupViewCompleted = null;
			nextupViewCompleted = (sender, args) =>
			{
				this.NextupView.Completed -= nextupViewCompleted;
				BindingOperations.SetBinding(this.NextupView, PlottingViewBase.IsPlacementGroupsVisibleProperty, new Binding("IsPlacementGroupsVisible") { Source = settingsSource.PlottingSettings });
				BindingOperations.SetBinding(this.NextupView, PlottingViewBase.RendererOptionProperty, new Binding("SelectedRendererOption") { Source = renderingSettings });
				BindingOperations.SetBinding(this.NextupView, PlottingViewBase.EnableGeometrySmoothingProperty, new Binding("EnableGeometrySmoothing") { Source = renderingSettings });
				BindingOperations.SetBinding(this.NextupView, PlottingViewBase.EnableFillOutliningProperty, new Binding("EnableFillOutlining") { Source = renderingSettings });
			};
			this.NextupView.Completed += nextupViewCompleted;
		}

		/// <summary>
		/// Closed is detached before Close so Window_Closed does not also run: the views are
		/// cleaned up once, here, and WindowClosed is not raised.
		/// </summary>
		public override void Cleanup()
		{
			var window = this.RequestWindowReferenceProxy.GetWindowReference(false);
			window.Closed -= this.Window_Closed;
			window.Close();
			this.PickupView.Cleanup();
			this.NextupView.Cleanup();


			base.Cleanup();
		}

		public PickupView PickupView { get; }

		public PickupView NextupView { get; }

		public bool CanChangeZoomMode { get; }

		/// <summary>
		/// The value lives in the shared pickup settings, so it persists beyond this dialog.
		/// </summary>
		public bool IsZoomingToCurrent
		{
			get
			{
				return this._pickupSettings.IsZoomingToCurrent;
			}
			set
			{
				// Setting the value re-zooms only the pickup view at once, to the current copy
				// when true and to everything when false.
				this._pickupSettings.IsZoomingToCurrent = value;
				if (this._pickupSettings.IsZoomingToCurrent)
					this.PickupView.ZoomToCurrent();
				else
					this.PickupView.ZoomAll();
			}
		}

		private readonly IPickupSettings _pickupSettings;

		/// <summary>
		/// This runs when the window is closed by anything other than Cleanup: it releases both
		/// views and then tells subscribers.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			this.PickupView.Cleanup();
			this.NextupView.Cleanup();
			this.WindowClosed?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler WindowClosed;

		/// <summary>
		/// Creates an instance of PickupWindow without blocking the current execution path
		/// </summary>
		/// <returns>the ViewModel for the loaded PickupWindow</returns>
		public static PickupDialog Show(IReadOnlyCollection<NumberedCopy> pickupNumberedCopies,
			IReadOnlyCollection<NumberedCopy> nextupNumberedCopies,
			bool isLabeling,
			int labelsAlreadyTaken,
			ProjectDefinition projectDefinition,
			IPresentationSettingsSource settingsSource,
			IProjectorSettings projectorSettingsSource,
			IRenderingSettings renderingSettings,
			IPickupSettings pickupSettings,
			IResourceLifetimeManager lifetimeManager)
		{
			var pickupDialog = new PickupDialog(pickupNumberedCopies, nextupNumberedCopies, isLabeling, labelsAlreadyTaken, projectDefinition, settingsSource, projectorSettingsSource, renderingSettings, pickupSettings, lifetimeManager);
			var view = new PickupWindow(pickupSettings)
			{
				DataContext = pickupDialog
			};
			// Closed is hooked before Show, so the window reaches Window_Closed however it is
			// closed later on.
			view.Closed += pickupDialog.Window_Closed;
			view.SetupWindow(pickupSettings, null, true);
			// Show returns immediately, so the caller keeps the returned view-model to change
			// zoom, listen for WindowClosed or call Cleanup.
			view.Show();
			return pickupDialog;
		}
	}
}
