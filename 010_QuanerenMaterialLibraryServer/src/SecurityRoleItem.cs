/*
 * Wraps a security role for binding, exposing its rights as separate on/off flags and its actions
 * as commands. Every flag setter writes straight through to the wrapped role's Rights, so the role
 * object holds the only copy of the rights and the item raises the change notifications for
 * dependent flags itself. Drops, role changes and removal are passed to the shared
 * MainWindowContext.
 */
using System;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server {
	public class SecurityRoleItem : ObservableObject {
		public SecurityRoleItem(MainWindowContext context, SecurityRole role, SecurityRoleItemFlags flags) {
			Context	= context ?? throw new ArgumentNullException(nameof(context));
			Role	= role ?? throw new ArgumentNullException(nameof(role));
			Flags	= flags;
		}
		public MainWindowContext Context { get; }
		public SecurityRole Role { get; }
		public SecurityRoleItemFlags Flags { get; }

		/// <summary>
		/// The flags passed at construction fix these three capabilities for the item's lifetime;
		/// they do not follow changes to Rights.
		/// </summary>
		public Boolean IsEditable => Flags.HasFlag(SecurityRoleItemFlags.CanEditRole);
		public Boolean IsRemovable => Flags.HasFlag(SecurityRoleItemFlags.CanRemoveRole);
		public Boolean IsDraggingEnabled => Flags.HasFlag(SecurityRoleItemFlags.CanDragRole);

		public SecurityRights Rights {
			get => Role.Rights;
			set {
				// Replacing the whole mask can change any of the three flags, so all three are
				// announced.
				Role.Rights = value;
				RaisePropertyChanged(() => IsCreatingAllowed);
				RaisePropertyChanged(() => IsRemovingAllowed);
				RaisePropertyChanged(() => IsEditingAllowed);
			}
		}

		public Boolean IsCreatingAllowed {
			get => Role.Rights.HasFlag(SecurityRights.AllowCreating);
			set {
				// Granting create also grants edit: Rights holding only AllowRemoving becomes
				// AllowRemoving, AllowCreating and AllowEditing. Revoking create leaves edit as it
				// is, so IsEditingAllowed is raised for the granting case.
				Role.Rights = value
					? Role.Rights | (SecurityRights.AllowCreating | SecurityRights.AllowEditing)
					: Role.Rights & ~(SecurityRights.AllowCreating);
				RaisePropertyChanged(() => IsCreatingAllowed);
				RaisePropertyChanged(() => IsEditingAllowed);
			}
		}
		public Boolean IsRemovingAllowed {
			get => Role.Rights.HasFlag(SecurityRights.AllowRemoving);
			set {
				Role.Rights = value
					? Role.Rights | (SecurityRights.AllowRemoving)
					: Role.Rights & ~(SecurityRights.AllowRemoving);
				RaisePropertyChanged(() => IsRemovingAllowed);
			}
		}
		public Boolean IsEditingAllowed {
			get => Role.Rights.HasFlag(SecurityRights.AllowEditing);
			set {
				Role.Rights = value
					? Role.Rights | (SecurityRights.AllowEditing)
					: Role.Rights & ~(SecurityRights.AllowEditing);
				RaisePropertyChanged(() => IsEditingAllowed);
			}
		}

		public event EventHandler IsSelectedChanged;
		private Boolean _isSelected;
		public Boolean IsSelected {
			get => _isSelected;
			set {
				Set(() => IsSelected, ref _isSelected, value);
				// Raised on every assignment, even when the value is unchanged, unlike
				// SecurityUserItem, which returns early on an equal value.
				IsSelectedChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private void Drop(DragEventArgs e) {
			// A single dragged user is checked first. A multi-user drag arrives as a
			// SecurityUserItemCollection, and each user in it gets a permission for this role. Any
			// other payload is ignored.
			if((e.Data.GetData(typeof(SecurityUserItem)) is SecurityUserItem u)) {
				Context.AddSecurityPermission(u, this);
				return;
			}
			if((e.Data.GetData(typeof(SecurityUserItemCollection)) is SecurityUserItemCollection c)) {
				c.ForEach(i => Context.AddSecurityPermission(i, this));
			}
		}
		private RelayCommand<DragEventArgs> _dropCommand;
		/// <summary>
		/// Commands are created on first access and then reused.
		/// </summary>
		public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));

		private void ChangeSelectedToRole() {
			Context.ChangeSelectedPermissionsToRole(this);
		}
		private RelayCommand _changeSelectedToRoleCommand;
		public RelayCommand ChangeSelectedToRoleCommand => _changeSelectedToRoleCommand ?? (_changeSelectedToRoleCommand = new RelayCommand(ChangeSelectedToRole));

		private void Remove() {
			Context.RemoveSecurityRole(this);
		}
		private Boolean CanRemove() {
			return IsRemovable;
		}
		private RelayCommand _removeCommand;
		/// <summary>
		/// CanRemove ties the command's enabled state to the CanRemoveRole flag, the same flag that
		/// drives RemoveVisibility.
		/// </summary>
		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove));

		public Visibility RemoveVisibility => IsRemovable ? Visibility.Visible : Visibility.Collapsed;
	}
}
