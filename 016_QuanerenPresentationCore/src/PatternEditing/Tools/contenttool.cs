/*
 * Base for tools that show a settings view in the host's panel. The constructor saves the panel
 * docking state, docks the panel, subscribes to changes of the host's active process tool and
 * fills ToolBrush and ToolName. Cleanup restores the docking, unsubscribes and clears the panel,
 * so every tool must be cleaned up to undo what its constructor did. Keyboard input arrives
 * through KeyDownCommand: Return accepts when that is allowed, and Escape cancels.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;

	using Quaneren.Presentation.Core.Actions;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.MarkupExtensions;

	using GalaSoft.MvvmLight.CommandWpf;

	/// <summary>
	/// ContentTools provide the main user interface for edit tool settings.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public abstract class ContentTool : PreviewTool, IFocusable, IContextWithBindImage, IViewScrollable
	{
		private Brush _toolBrush;
		private string _toolName;

		private RelayCommand<KeyEventArgs> _keyDownCommand;
		private RelayCommand _acceptCommand;
		private RelayCommand<CloseToolEventArgs> _closeCommand;

		/// <summary>
		/// Gets the view of the content tool.
		/// </summary>
		public abstract object View { get; }

		public virtual string Header { get { return this.Name; } }

		public abstract string ImageName { get; }

		public virtual int ImageWidth => 32;

		public virtual int ImageHeight => 32;

		public virtual Brush ToolBrush
		{
			get { return this._toolBrush; }
			private set { this.Set(() => this.ToolBrush, ref this._toolBrush, value); }
		}

		public virtual string ToolName
		{
			get { return this._toolName; }
			private set { this.Set(() => this.ToolName, ref this._toolName, value); }
		}

		/// <summary>
		/// With no process layer the display falls back to a black brush and "N/A". Otherwise the
		/// name and color come from the host's process tool for that layer.
		/// </summary>
		private void UpdateProcessTool()
		{
			if (this.Host.EditingSource.ProcessLayer == null)
			{
				this.ToolBrush = Brushes.Black;
				this.ToolName = "N/A";
			}
			else
			{
				var tool = this.Host.GetProcessTool(this.Host.EditingSource.ProcessLayer);
				this.ToolBrush = tool.Color.Brush;
				this.ToolName = tool.Name;
			}
		}

		private void Host_ActiveProcessToolChanged(object sender, EventArgs e)
		{
			this.UpdateProcessTool();
		}

		protected ContentTool(IToolHost host, Branch branch)
			: base(host, branch)
		{
			this.UpdateProcessTool();
			host.ActiveProcessToolChanged += this.Host_ActiveProcessToolChanged;
			host.SavePanelContentDockingState();
			host.DockPanelContent();
		}

		protected ContentTool(IToolHost host, Branch branch, bool isPreviewTimerEnabled)
			: base(host, branch, isPreviewTimerEnabled)
		{
			this.UpdateProcessTool();
			host.ActiveProcessToolChanged += this.Host_ActiveProcessToolChanged;
			host.SavePanelContentDockingState();
			host.DockPanelContent();
		}

		public override void Cleanup()
		{
			this.Host.RestorePanelContentDockingState();
			this.Host.ActiveProcessToolChanged -= this.Host_ActiveProcessToolChanged;
			this.Host.PanelContent = null;
			base.Cleanup();
		}

		/// <summary>
		/// Refreshes the process tool display after the base handling, which rebuilds the previews.
		/// </summary>
		protected override void OnSelectionChanged(object sender, EventArgs e)
		{
			base.OnSelectionChanged(sender, e);
			this.UpdateProcessTool();
		}

		public virtual void Focus()
		{
			this.OnFocusRequested(new EventArgs());
		}

		/// <summary>
		/// The state reaches listeners inside a FocusTargetEventArgs. The parameterless overload
		/// sends plain EventArgs.
		/// </summary>
		public virtual void Focus(object state)
		{
			this.OnFocusRequested(new FocusTargetEventArgs(state));
		}

		public event EventHandler FocusRequested;

		protected void OnFocusRequested(EventArgs e)
		{
			var handler = this.FocusRequested;
			if (handler == null)
			{
				return;
			}

			handler(this, e);
		}

		/// <summary>
		/// Return is marked handled only when CanAccept allows the accept. Escape always cancels
		/// with a null argument and is marked handled. All other keys are left unhandled.
		/// </summary>
		protected virtual void KeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					if (this.CanAccept())
					{
						this.Accept();
						e.Handled = true;
					}
					break;

				case Key.Escape:
					this.Cancel(null);
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// Each command is created on first access and the same instance is reused afterwards.
		/// </summary>
		public RelayCommand<KeyEventArgs> KeyDownCommand
		{
			get
			{
				return this._keyDownCommand
					?? (this._keyDownCommand
					= new RelayCommand<KeyEventArgs>(this.KeyDown));
			}
		}

		/// <summary>
		/// The base accept only moves keyboard focus back to the host's view.
		/// </summary>
		protected virtual void Accept()
		{
			this.Host.FocusView();
		}

		protected abstract bool CanAccept();

		/// <summary>
		/// CanAccept is the enable check here, the same test KeyDown applies to Return.
		/// </summary>
		public RelayCommand AcceptCommand
		{
			get
			{
				return this._acceptCommand
					?? (this._acceptCommand
					= new RelayCommand(this.Accept, this.CanAccept));
			}
		}

		public RelayCommand<CloseToolEventArgs> CloseCommand
		{
			get
			{
				return this._closeCommand
					?? (this._closeCommand
					= new RelayCommand<CloseToolEventArgs>(this.OnCloseRequested));
			}
		}

		public bool IsScrollingEnabled { get { return true; } }
	}
}
