/*
 * View models for users and permissions. Each user item wraps a security user and decides what a
 * drag carries, and each permission item pairs a user name with a role item. Drag payloads and
 * drops follow the current selection in Context.SecurityUserItems, and every change is forwarded
 * to MainWindowContext.
 */
using System;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Server.Data;
using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Server {
	public class SecurityUserItem : ObservableObject {
		public SecurityUserItem(MainWindowContext context, SecurityUser user) {
			Context	= context ?? throw new ArgumentNullException(nameof(context));
			User 	= user ?? throw new ArgumentNullException(nameof(user));
		}
		public MainWindowContext Context { get; }
		public SecurityUser User { get; }

		public String Name => User.Name;

		public Object DropData {
			get {
				// With two or more users selected, the drag carries all of them as a collection,
				// even if this user is not among them. Otherwise it carries only this item.
				var list = Context.SecurityUserItems.Where(i => i.IsSelected).ToList();
				if(list.Count > 1) {
					return new SecurityUserItemCollection(list);
				}
				return this;
			}
		}
		public void RaiseDropDataProperty() {
			RaisePropertyChanged(() => DropData);
		}

		public event EventHandler IsSelectedChanged;
		private Boolean _isSelected;
		public Boolean IsSelected {
			get => _isSelected;
			set {
				// Returning early on an equal value stops DropData and IsSelectedChanged from
				// firing again.
				if(_isSelected == value) {
					return;
				}
				Set(() => IsSelected, ref _isSelected, value);
				RaisePropertyChanged(() => DropData);
				IsSelectedChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private void Drop(DragEventArgs e) {
			if(!(e.Data.GetData(typeof(SecurityRoleItem)) is SecurityRoleItem role)) {
				return;
			}
			// Dropping a role on an unselected user affects only that user. On a selected user,
			// the role goes to the whole selection when it holds more than one user.
			if(!IsSelected) {
				Context.AddSecurityPermission(this, role);
				return;
			}
			var l = Context.SecurityUserItems.Where(i => i.IsSelected).ToList();
			if(l.Count > 1) {
				l.ForEach(i => Context.AddSecurityPermission(i, role));
			} else {
				Context.AddSecurityPermission(this, role);
			}
		}
		private RelayCommand<DragEventArgs> _dropCommand;
		public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));

		private void Remove() {
			Context.RemoveSecurityUser(this);
		}
		private RelayCommand _removeCommand;
		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove));
	}

	// SecurityPermissionItem

	public class SecurityPermissionItem : ObservableObject {
		public SecurityPermissionItem(MainWindowContext context, String userName, SecurityRoleItem roleItem) {
			Context 	= context ?? throw new ArgumentNullException(nameof(context));
			UserName	= userName;
			_roleItem 	= roleItem;
		}
		public MainWindowContext Context { get; }
		public String UserName { get; }

		private SecurityRoleItem _roleItem;
		public SecurityRoleItem RoleItem {
			get => _roleItem;
			set {
				Set(() => RoleItem, ref _roleItem, value);
				// Every assignment, even of the same role, is sent to Context using the new item's
				// Role.Name, so a role item is expected here.
				Context.ChangeRoleOnPermission(UserName, value.Role.Name, true);
			}
		}

		private Boolean _isSelected;
		public Boolean IsSelected {
			get => _isSelected;
			set => Set(() => IsSelected, ref _isSelected, value);
		}
	}

	public class SecurityUserItemCollection : System.Collections.ObjectModel.ObservableCollection<SecurityUserItem> {
		public SecurityUserItemCollection(IList<SecurityUserItem> list) : base(list) {
		}
		public SecurityUserItemCollection(IEnumerable<SecurityUserItem> items) : base(items.ToList()) {
		}
		/// <summary>
		/// Gives the collection a Name like SecurityUserItem's, returning a fixed placeholder
		/// instead of a user's name.
		/// </summary>
		public String Name => ". . .";
	}

}
