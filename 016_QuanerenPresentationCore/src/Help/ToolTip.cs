/*
 * A bindable help tooltip record. Each persisted string or flag is paired with a static
 * AtomicElement descriptor, and each of these properties raises change notifications through the
 * base Set. Title and Description also carry a Value and a Comment companion. Their Display
 * properties show either the authored text or that companion, depending on
 * IsViewingResourceValues. ImageSource and HelpUrl are computed lazily and cached. HelpUrl is
 * resolved by reflection on a nested type of WebHelpUrlConstants, chosen by
 * WebHelpManager.HelpTypeName. The attached Content property keeps a ToolTipBehavior on an element
 * in step with its resource key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.Presentation.Core.Help
{
    public class ToolTip : ObservableObject
    {
	    /// <summary>
	    /// Each persisted property follows one pattern: a public default, then an AtomicElement.
	    /// That element pairs the backing field name and the default with a version-1 string or
	    /// boolean reader and builder, keyed by the ToolTipXml V0001 constant. Then come the field
	    /// and a property setter going through Set.
	    /// </summary>
	    public static readonly string NameDefault = "";
		public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(@"_name", NameDefault,
			new AtomicVersion<string> (1, ToolTipXml.Constants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_name = NameDefault;
		public string					Name
	    {
		    get => _name;
		    set
		    {
				Set (() => Name, ref _name, value);
				OnNameChanged ();
			}
	    }
		/// <summary>
		/// Empty hook for subclasses. The Name setter calls it after Set, so _name already holds
		/// the new value when it runs.
		/// </summary>
		protected virtual void			OnNameChanged ()
		{
		}


		public static readonly string	TagsDefault = "";
	    public static readonly AtomicElement<string> TagsElement = new AtomicElement<string>(@"_tags", TagsDefault,
			new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.Tags, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string                  _tags = TagsDefault;
		public string                   Tags
	    {
		    get => _tags;
		    set => Set(() => Tags, ref _tags, value);
	    }

		public static readonly string	ResourceFileDefault = "";
		public static readonly AtomicElement<string> ResourceFileElement = new AtomicElement<string>(@"_resourceFile", ResourceFileDefault,
			new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.ResourceFile, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_resourceFile = ResourceFileDefault;
		public string					ResourceFile
		{
			get => _resourceFile;
			set => Set(() => ResourceFile, ref _resourceFile, value);
		}

        public static readonly string TitleDefault = "";
        public static readonly AtomicElement<string> TitleElement = new AtomicElement<string>(@"_title", TitleDefault,
            new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.Title, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_title = TitleDefault;
		public string					Title
	    {
		    get => _title;
		    set
		    {
			    Set(() => Title, ref _title, value);
			    // A new Title changes what TitleDisplay returns whenever resource values are not
			    // being viewed, so that property is notified too.
			    RaisePropertyChanged (() => TitleDisplay);
				OnTitleChanged ();
			}
	    }
		protected virtual void OnTitleChanged()
		{
		}

		/// <summary>
		/// TitleValue and TitleComment have no AtomicElement, unlike Title. TitleValue is what
		/// TitleDisplay returns while IsViewingResourceValues is true.
		/// </summary>
		private string					_titleValue;
		public string					TitleValue
		{
			get => _titleValue;
			set
			{
				Set(() => TitleValue, ref _titleValue, value);
				RaisePropertyChanged(() => TitleDisplay);
			}
		}

		private string					_titleComment;
		public string					TitleComment
		{
			get => _titleComment;
			set => Set(() => TitleComment, ref _titleComment, value);
		}

		/// <summary>
		/// Has no setter of its own, so Title, TitleValue and IsViewingResourceValues raise its
		/// notification. For example, with Title "OpenTitle" and TitleValue "Open", it returns
		/// "OpenTitle" until IsViewingResourceValues becomes true, then "Open".
		/// </summary>
		public string					TitleDisplay
		{
			get
			{
				if (!_isViewingResourceValues)
					return Title;

				return TitleValue;
			}
		}

		public static readonly string	DescriptionDefault = "";
        public static readonly AtomicElement<string> DescriptionElement = new AtomicElement<string>(@"_description", DescriptionDefault,
            new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.Description, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_description = DescriptionDefault;
		public string					Description
	    {
		    get => _description;
		    set
			{
				Set(() => Description, ref _description, value);
				// Same reason as for Title: DescriptionDisplay depends on this field when resource
				// values are not shown.
				RaisePropertyChanged(() => DescriptionDisplay);
				OnDescriptionChanged();
			}
		}
		protected virtual void OnDescriptionChanged()
		{
		}

		private string					_descriptionValue;
		public string					DescriptionValue
		{
			get => _descriptionValue;
			set
			{
				Set(() => DescriptionValue, ref _descriptionValue, value);
				RaisePropertyChanged(() => DescriptionDisplay);
			}
		}

		private string					_descriptionComment;
		public string					DescriptionComment
		{
			get => _descriptionComment;
			set => Set(() => DescriptionComment, ref _descriptionComment, value);
		}

		/// <summary>
		/// Same switch as TitleDisplay, choosing between Description and DescriptionValue on
		/// _isViewingResourceValues.
		/// </summary>
		public string					DescriptionDisplay
		{
			get
			{
				if (!_isViewingResourceValues)
					return Description;

				return DescriptionValue;
			}
		}

		public static readonly string	IconDefault = "";
        public static readonly AtomicElement<string> IconElement = new AtomicElement<string>(@"_icon", IconDefault,
            new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.Icon, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_icon = IconDefault;
		public string					Icon
	    {
		    get => _icon;
		    set
		    {
			    Set(() => Icon, ref _icon, value);
			    // Clears the cached image through Set, so the next read of ImageSource rebuilds it
			    // from the new icon name.
			    Set(() => ImageSource, ref _imageSource, null);
		    }
	    }

	    private ImageSource				_imageSource;
	    /// <summary>
	    /// Lazily builds a 32 by 32 image from _icon via BindImageExtension.Get and caches it. A
	    /// blank icon gives null. A null result leaves the cache empty, so the build is tried again
	    /// on each read.
	    /// </summary>
	    public ImageSource				ImageSource => _imageSource ?? (_imageSource = (string.IsNullOrWhiteSpace(_icon)) ? null : 
		    BindImageExtension.Get(_icon, 32, 32, null) as ImageSource);

	    public static readonly string	HotkeysDefault = "";
		public static readonly AtomicElement<string> HotkeysElement = new AtomicElement<string>(@"_hotkeys", HotkeysDefault,
			new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.Hotkeys, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_hotkeys = HotkeysDefault;
		public string					Hotkeys
	    {
		    get => _hotkeys;
		    set => Set(() => Hotkeys, ref _hotkeys, value);
	    }

	    /// <summary>
	    /// The only boolean persisted here, and the only default that is not an empty string: it
	    /// starts true.
	    /// </summary>
	    public static readonly bool		IsShowingF1Default = true;
		public static readonly AtomicElement<bool> IsShowingF1Element = new AtomicElement<bool>(@"_isShowingF1", IsShowingF1Default,
			new AtomicVersion<bool>(1, ToolTipXml.Constants.V0001.IsShowingF1, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
		private bool					_isShowingF1 = IsShowingF1Default;
		public bool						IsShowingF1
	    {
		    get => _isShowingF1;
		    set => Set(() => IsShowingF1, ref _isShowingF1, value);
	    }

	    public static readonly string	HelpUrlNameDefault = string.Empty;
		public static readonly AtomicElement<string> HelpUrlNameElement = new AtomicElement<string>(@"_helpUrlName", HelpUrlNameDefault,
			new AtomicVersion<string>(1, ToolTipXml.Constants.V0001.HelpUrlName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		private string					_helpUrlName = HelpUrlNameDefault;
		public string					HelpUrlName
	    {
		    get => _helpUrlName;
		    set => Set(() => HelpUrlName, ref _helpUrlName, value);
	    }

	    private string					_helpUrl;
	    /// <summary>
	    /// Resolved on first read and then kept. An empty result is kept as well, since only null
	    /// triggers GetHelpUrl.
	    /// </summary>
	    public string					HelpUrl => _helpUrl ?? (_helpUrl = GetHelpUrl ());

		/// <summary>
		/// Reads HelpUrlName as a public static string field declared directly on the nested type
		/// named by WebHelpManager.HelpTypeName. For example, HelpTypeName "Online" with
		/// HelpUrlName "Export" reads WebHelpUrlConstants.Online.Export. A blank name, a missing
		/// type or a missing or non-string field each yield an empty string.
		/// </summary>
		private string GetHelpUrl()
	    {
		    if (string.IsNullOrWhiteSpace(_helpUrlName))
			    return string.Empty;

	        // The nested type is cached in a static field shared by every tooltip. A failed lookup
	        // leaves it null, so a later call tries again, for instance after
	        // WebHelpManager.Initialize has run.
	        if (_currentSubType == null)
	        {
	            _currentSubType = typeof(WebHelpUrlConstants).GetNestedType(WebHelpManager.HelpTypeName, BindingFlags.Static | BindingFlags.Public);
				if (_currentSubType == null)
	                return string.Empty;
	        }
            
		    var field = _currentSubType.GetField (_helpUrlName, BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public);
		    if ((field == null) || (field.FieldType != typeof(string)))
		    {
				// Stops in an attached debugger so a help name with no matching string constant is
				// noticed. Without a debugger it just returns empty.
				if (Debugger.IsAttached)
					Debugger.Break ();
				return string.Empty;
			}

		    // The field is static, hence the null target. A null value also becomes an empty
		    // string.
		    return field.GetValue( null ) as string ?? string.Empty;
	    }

        public ToolTip()
        {
        }

	    /// <summary>
	    /// Assigns through the setters, so change hooks and notifications run. The Value and
	    /// Comment fields and the selection and view flags keep their defaults.
	    /// </summary>
	    public ToolTip(string name, string tags, string resourceFile, string title, string description, string icon, string hotkeys, bool isShowingF1, string helpUrlName)
		{
			Name = name;
			Tags = tags;
			ResourceFile = resourceFile;
			Title = title;
			Description = description;
			Icon = icon;
			Hotkeys = hotkeys;
			IsShowingF1 = isShowingF1;
			HelpUrlName = helpUrlName;
		}

	    /// <summary>
	    /// Copies through the setters, including the Value and Comment fields. The resolved help
	    /// URL is copied straight into the field, so the copy skips the reflection lookup. The
	    /// image cache is reset by the Icon setter and rebuilt on demand. IsSelected and
	    /// IsViewingResourceValues are not copied.
	    /// </summary>
	    public ToolTip(ToolTip toolTip)
		{
			Name = toolTip.Name;
			Tags = toolTip.Tags;
			ResourceFile = toolTip.ResourceFile;
			Title = toolTip.Title;
			TitleValue = toolTip.TitleValue;
			TitleComment = toolTip.TitleComment;
			Description = toolTip.Description;
			DescriptionValue = toolTip.DescriptionValue;
			DescriptionComment = toolTip.DescriptionComment;
			Icon = toolTip.Icon;
			Hotkeys = toolTip.Hotkeys;
			IsShowingF1 = toolTip.IsShowingF1;
			HelpUrlName = toolTip.HelpUrlName;
		    _helpUrl = toolTip._helpUrl;
		}

	    private static Type _currentSubType = null;

	    private bool					_isSelected;
	    public bool						IsSelected
	    {
		    get => _isSelected;
		    set => Set(() => IsSelected, ref _isSelected, value);
	    }

	    private bool					_isViewingResourceValues;

		/// <summary>
		/// Switching views changes what both Display properties return, so both are notified after
		/// the flag is stored.
		/// </summary>
		public bool						IsViewingResourceValues
		{
			get => _isViewingResourceValues;
			set
			{
				Set(() => IsViewingResourceValues, ref _isViewingResourceValues, value);

				RaisePropertyChanged(() => TitleDisplay);
				RaisePropertyChanged(() => DescriptionDisplay);
			}
		}

		/// <summary>
		/// Removes the ToolTipBehavior found on the element, then adds a new one built from the
		/// current key. When the key is null, clearing Content only removes the behavior.
		/// </summary>
		private static void OnContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
	    {
		    var behaviors = Interaction.GetBehaviors(obj);
		    var toolTipBehavior = behaviors.SingleOrDefault(b => b.GetType() == typeof(ToolTipBehavior));
		    if (toolTipBehavior != null)
			    behaviors.Remove(toolTipBehavior);

		    var key = GetContent(obj);
		    if (key == null)
			    return;
		
			behaviors.Add(new ToolTipBehavior (key));
	    }

		/// <summary>
		/// Registered as object but read back by GetContent with a cast to ComponentResourceKey, so
		/// values must be such keys or null. Every change runs OnContentPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty	ContentProperty = DependencyProperty.RegisterAttached ("Content", typeof(object), typeof(ToolTip), new UIPropertyMetadata(null, OnContentPropertyChanged));
        public static ComponentResourceKey          GetContent(DependencyObject obj)
        {
		    return (ComponentResourceKey) obj.GetValue(ContentProperty);
        }

        public static void				SetContent(DependencyObject obj, ComponentResourceKey value)
        {
		    obj.SetValue(ContentProperty, value);
        }
    }
}
