/*
 * Wraps one theme resource key for the editor's key list, built either from a static property
 * whose getter returns a ComponentResourceKey or by hand as a new entry. Name, Identifier and
 * Category raise change notifications through Set so bindings refresh. Selection is kept in the
 * shared ResourceKeyManager: toggling IsSelected adds or removes the item from
 * SelectedContainerItems and then notifies the manager. Each copy command works on every selected
 * item of that manager, not only this one. It formats each item as an x:Static key, a
 * DynamicResource reference or a XAML resource declaration, and puts the lines on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.ThemeEditor.Resources;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
	[Obfuscation(Exclude = true)]
	public class ResourceKeyContainerItem : ObservableObject, IContextWithBindImage
	{
		#region  Instance Variables

		/// <summary>
		/// Shared with every other item; it owns the selection list and supplies
		/// SelectedContainerType for all formatted strings.
		/// </summary>
		private readonly ResourceKeyManager _resourceKeyManager;
		/// <summary>
		/// Stays null for items made by the hand-entry constructor.
		/// </summary>
		private readonly PropertyInfo _propertyInfo;
		private string _name;
		private string _identifier;
		private string _category;
		private readonly bool _isNew;
		private bool _isSelected;

		private RelayCommand _copyStaticKeyToClipboardCommand;
		private RelayCommand _copyDynamicResourceToClipboardCommand;
		private RelayCommand<ResourceType> _copyDeclaredResourceToClipboardCommand;

		#endregion

		#region  Constructors

		/// <summary>
		/// Reads the name, identifier and category from the property; the getter is invoked with no
		/// target, so it must be static.
		/// </summary>
		public ResourceKeyContainerItem(ResourceKeyManager resourceKeyManager, PropertyInfo propertyInfo)
		{
			if (resourceKeyManager == null)
			{
				throw new ArgumentNullException("resourceKeyManager");
			}

			if (propertyInfo == null)
			{
				throw new ArgumentNullException("propertyInfo");
			}

			_resourceKeyManager = resourceKeyManager;
			_propertyInfo = propertyInfo;
			_name = propertyInfo.Name;
			_identifier = GetIdentifier(propertyInfo);
			_category = GetCategory(propertyInfo);
			_isNew = false;
		}

		/// <summary>
		/// Creates a new, hand-entered item: name, identifier and category are taken as given
		/// without null checks, and IsNew is set.
		/// </summary>
		public ResourceKeyContainerItem(ResourceKeyManager resourceKeyManager, string name, string identifier, string category)
		{
			if (resourceKeyManager == null)
			{
				throw new ArgumentNullException("resourceKeyManager");
			}

			_resourceKeyManager = resourceKeyManager;
			_name = name;
			_identifier = identifier;
			_category = category;
			_isNew = true;
		}

		#endregion

		#region  Class Methods

		private static string GetIdentifier(PropertyInfo propertyInfo)
		{
			// Any getter result that is not a ComponentResourceKey gives an empty identifier.
			var componentResourceKey = propertyInfo.GetMethod.Invoke(null, null) as ComponentResourceKey;
			if (componentResourceKey == null)
			{
				return "";
			}

			return componentResourceKey.ResourceId.ToString();
		}

		public static string GetCategory(PropertyInfo propertyInfo)
		{
			// With no CategoryAttribute the text "None" is returned, which
			// ResourceKeyFileGenerator treats as no category.
			var categoryAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof (CategoryAttribute)) as CategoryAttribute;
			if (categoryAttribute != null)
			{
				return categoryAttribute.Category;
			}

			return "None";
		}

		#endregion

		#region  Public Properties

		public ResourceKeyManager ResourceKeyManager
		{
			get { return _resourceKeyManager; }
		}

		public PropertyInfo PropertyInfo
		{
			get { return _propertyInfo; }
		}

		public string Name
		{
			get { return _name; }
			set { Set(() => Name, ref _name, value); }
		}

		public string Identifier
		{
			get { return _identifier; }
			set { Set(() => Identifier, ref _identifier, value); }
		}

		public string Category
		{
			get { return _category; }
			set { Set(() => Category, ref _category, value); }
		}

		public bool IsNew
		{
			get { return _isNew; }
		}

		public string ImageName
		{
			// New items show the "Add" image; existing ones show none.
			get { return _isNew ? "Add" : ""; }
		}

		public int ImageWidth
		{
			get { return 16; }
		}

		public int ImageHeight
		{
			get { return 16; }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// The list update and manager notification below run on every assignment, even
				// when the value is unchanged.
				Set(() => IsSelected, ref _isSelected, value);

				if (value)
				{
					_resourceKeyManager.SelectedContainerItems.Add(this);
				}
				else
				{
					_resourceKeyManager.SelectedContainerItems.Remove(this);
				}

				_resourceKeyManager.OnSelectionChanged();
			}
		}

		#endregion

		#region  Public Methods

		public string GetStaticKeyString()
		{
			// Doubled braces are literal braces in string.Format; with container type MyKeys and
			// name WindowBackground this gives {x:Static themes:MyKeys.WindowBackground}.
			return string.Format("{{x:Static themes:{0}.{1}}}", _resourceKeyManager.SelectedContainerType.Name, _name);
		}

		public string GetDynamicResourceString()
		{
			// The example above becomes {DynamicResource {x:Static
			// themes:MyKeys.WindowBackground}}.
			return string.Format("{{DynamicResource {0}}}", GetStaticKeyString());
		}

		public ResourceType DetermineResourceTypeFromName()
		{
			// Matching ignores case and the first test that hits wins, so BorderBrushThickness
			// contains "brush" before "thickness" and maps to SolidColorBrush.
			var name = _name.ToLower();

			if (name.Contains("foreground"))
			{
				return ResourceType.SolidColorBrush;
			}

			if (name.Contains("background"))
			{
				return ResourceType.SolidColorBrush;
			}

			if (name.Contains("brush"))
			{
				return ResourceType.SolidColorBrush;
			}

			if (name.Contains("thickness"))
			{
				return ResourceType.Thickness;
			}

			if (name.Contains("corner") || name.Contains("radius"))
			{
				return ResourceType.CornerRadius;
			}

			return ResourceType.Unsupported;
		}

		public string GetResourceString(ResourceType resourceType)
		{
			// Only AutomaticMatch is resolved from the name; any other type is used as given.
			if (resourceType == ResourceType.AutomaticMatch)
			{
				resourceType = DetermineResourceTypeFromName();
			}

			switch (resourceType)
			{
				case ResourceType.SolidColorBrush:
					// Declarations carry placeholder values (Red, zero sides or corners) to be
					// edited after pasting.
					return string.Format("<SolidColorBrush x:Key=\"{0}\" Color=\"Red\"/>", GetStaticKeyString());
				case ResourceType.Thickness:
					return string.Format("<Thickness x:Key=\"{0}\" Left=\"0\" Top=\"0\" Right=\"0\" Bottom=\"0\"/>", GetStaticKeyString());
				case ResourceType.CornerRadius:
					return string.Format("<CornerRadius x:Key=\"{0}\" TopLeft=\"0\" TopRight=\"0\" BottomRight=\"0\" BottomLeft=\"0\"/>", GetStaticKeyString());
				// These types produce an empty string, so each such item becomes a blank clipboard
				// line.
				case ResourceType.Unsupported:
				case ResourceType.LinearGradientBrush:
				case ResourceType.RadialGradientBrush:
					return "";
				default:
					// Any other enum value throws.
					throw new ArgumentOutOfRangeException("resourceType", resourceType, null);
			}
		}

		#endregion

		#region  Private Methods

		/// <summary>
		/// Appends one line per selected item, in list order, using the given formatter.
		/// </summary>
		private void CopySelectedKeyContainerItemData(Func<ResourceKeyContainerItem, string> predicate)
		{
			var s = new StringBuilder();
			foreach (var keyContainerItem in _resourceKeyManager.SelectedContainerItems)
			{
				s.AppendLine(predicate.Invoke(keyContainerItem));
			}

			// Replaces clipboard contents as Unicode text; an empty selection copies an empty
			// string.
			ClipboardEx.SetText(s.ToString(), TextDataFormat.UnicodeText);
		}

		private void CopyStaticKey()
		{
			CopySelectedKeyContainerItemData(i => i.GetStaticKeyString());
		}

		public RelayCommand CopyStaticKeyToClipboardCommand
		{
			// Each command is created on first access and cached for later bindings.
			get { return _copyStaticKeyToClipboardCommand ?? (_copyStaticKeyToClipboardCommand = new RelayCommand(CopyStaticKey, false)); }
		}

		private void CopyDynamicResourceToClipboard()
		{
			CopySelectedKeyContainerItemData(i => i.GetDynamicResourceString());
		}

		public RelayCommand CopyDynamicResourceToClipboardCommand
		{
			get { return _copyDynamicResourceToClipboardCommand ?? (_copyDynamicResourceToClipboardCommand = new RelayCommand(CopyDynamicResourceToClipboard, false)); }
		}

		private void CopyDeclaredResourceToClipboard(ResourceType resourceType)
		{
			CopySelectedKeyContainerItemData(i => i.GetResourceString(resourceType));
		}

		public RelayCommand<ResourceType> CopyDeclaredResourceToClipboardCommand
		{
			// The command parameter supplies the ResourceType passed to GetResourceString for
			// every selected item.
			get { return _copyDeclaredResourceToClipboardCommand ?? (_copyDeclaredResourceToClipboardCommand = new RelayCommand<ResourceType>(CopyDeclaredResourceToClipboard, false)); }
		}

		#endregion
	}
}
