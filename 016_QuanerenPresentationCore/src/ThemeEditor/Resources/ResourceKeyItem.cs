/*
 * Wraps one static ResourceKey property as a browsable item. The constructor reads the key from
 * the static getter, looks it up in the application's resources, sorts the found value into
 * ResourceType by its runtime type name, and derives display names from the browsing preferences.
 * That type picks both the preview elements bound as PreviewContent and LargePreviewContent, and
 * the value provider returned by GetResourceContent. Both paths sort the current Resource again
 * when the stored type is Unsupported but a value is present. Setting Resource rebuilds the
 * previews and refreshes the display properties that depend on it. Commands copy the key name, or
 * add brushes and their colors from the whole selection in the shared ThemeEditorContext to the
 * current theme's presets.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Corners;
using Quaneren.Presentation.Core.ThemeEditor.Frames;
using Quaneren.Presentation.Core.Clipboard;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    [Obfuscation(Exclude = true)]
    public class ResourceKeyItem : ObservableObject
    {
        readonly ThemeEditorContext _themeEditorContext;
        readonly ResourceKey _resourceKey;
        readonly string _resourceKeyName;
        readonly string _resourceKeyCategory;
        readonly string _friendlyResourceKeyName;
        /// <summary>
        /// Resource can replace this value later, but _resourceType and _resourceTypeName keep what
        /// the constructor derived from the first lookup.
        /// </summary>
        object _resource;
        readonly ResourceType _resourceType;
        readonly string _resourceTypeName;
        readonly Visibility _resourceTypeNameVisibility;
        readonly Presets _presets;
        object _previewContent;
        object _largePreviewContent;

        /// <summary>
        /// The property must be readable and static, and it must return a ResourceKey, because its
        /// getter is invoked with no target. Null arguments raise ArgumentNullException and a bad
        /// property raises InvalidOperationException, all before any resource lookup.
        /// </summary>
        public ResourceKeyItem(
            ThemeEditorContext themeEditorContext,
            Application application,
            PropertyInfo resourceKeyProperty,
            Presets presets,
            Preferences.BrowsingPreferencesDialog preferences)
        {
            if(application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if(resourceKeyProperty == null)
            {
                throw new ArgumentNullException(nameof(resourceKeyProperty));
            }

            if(!resourceKeyProperty.CanRead)
            {
                throw new InvalidOperationException("The resource key property is not readable.");
            }

            if(preferences == null)
            {
                throw new ArgumentNullException(nameof(preferences));
            }

            _themeEditorContext = themeEditorContext ?? throw new ArgumentNullException(nameof(themeEditorContext));
            _presets = presets ?? throw new ArgumentNullException(nameof(presets));

            // A null target works only for a static getter, and as turns a value that is not a
            // ResourceKey into null, which the next check rejects.
            _resourceKey = resourceKeyProperty.GetMethod.Invoke(null, null) as ResourceKey;
            if(_resourceKey == null)
            {
                throw new InvalidOperationException("The resource key property must be of type ResourceKey or a derived version.");
            }

            // TryFindResource returns null when no resource exists for the key, so the lookup does
            // not throw and the (Undefined) branch runs instead.
            _resource = application.TryFindResource(_resourceKey);
            if(_resource != null)
            {
                var resourceType = _resource.GetType();
                // The simple runtime type name is matched against ResourceType member names,
                // ignoring case. A SolidColorBrush instance parses to
                // ResourceType.SolidColorBrush, while a type name with no matching member, say
                // Foo, gives Unsupported and "Foo (Unsupported)".
                if(!Enum.TryParse(resourceType.Name, true, out _resourceType))
                {
                    _resourceType = ResourceType.Unsupported;
                    _resourceTypeName = $"{resourceType.Name} (Unsupported)";
                }
                else
                {
                    _resourceTypeName = resourceType.Name;
                }
            }
            else
            {
                _resourceType = ResourceType.Unsupported;
                _resourceTypeName = "(Undefined)";
            }

            _resourceKeyName = resourceKeyProperty.Name;
            _resourceKeyCategory = GetResourceKeyCategory(resourceKeyProperty);
            _friendlyResourceKeyName = BuildFriendlyResourceKeyName(_resourceKeyName, preferences);
            // The fields are readonly, so preferences are read only once, at construction.
            _resourceTypeNameVisibility = preferences.ShowResourceType ? Visibility.Visible : Visibility.Collapsed;

            // This must run last, because preview building reads the _resourceType and Resource
            // values set above.
            BuildPreview();
        }

        public ResourceKey ResourceKey => _resourceKey;

        public string ResourceKeyName => _resourceKeyName;

        static string GetResourceKeyCategory(MemberInfo propertyInfo)
        {
            // A property without a CategoryAttribute gets an empty category rather than null.
            return Attribute.GetCustomAttribute(propertyInfo, typeof(CategoryAttribute)) is CategoryAttribute cat ? cat.Category : "";
        }

        public string ResourceKeyCategory => _resourceKeyCategory;

        /// <summary>
        /// Falls back to the raw name when removing terms left nothing. With the name "Key" and the
        /// removal term "Key", the friendly name is "" and "Key" is shown.
        /// </summary>
        public string FriendlyResourceKeyName => String.IsNullOrWhiteSpace(_friendlyResourceKeyName) ? _resourceKeyName : _friendlyResourceKeyName;

        public object Resource
        {
            get { return _resource; }
            // The previews are rebuilt on every assignment. ResourceTypeName and
            // UnknownImageVisibility are computed from Resource, so they are raised here by hand.
            // The stored type is not derived again; the Unsupported fallback in BuildPreview is
            // what gives a newly set value a matching preview.
            set
            {
                Set(() => Resource, ref _resource, value);
                BuildPreview();
                RaisePropertyChanged(() => ResourceTypeName);
                RaisePropertyChanged(() => UnknownImageVisibility);
            }
        }

        public ResourceType ResourceType => _resourceType;

        /// <summary>
        /// An Unsupported item that holds a value shows the live runtime type name, so a value
        /// assigned later is named by its own type. Otherwise the constructor's name, such as
        /// "(Undefined)", is shown.
        /// </summary>
        public string ResourceTypeName => _resourceType == ResourceType.Unsupported && Resource != null ? Resource.GetType().Name : _resourceTypeName;

        public Visibility ResourceTypeNameVisibility => _resourceTypeNameVisibility;

        /// <summary>
        /// Visible only while an item whose key had no resource still has none. Hidden, unlike
        /// Collapsed, keeps the image's layout space.
        /// </summary>
        public Visibility UnknownImageVisibility => _resourceType == ResourceType.Unsupported && Resource == null
            ? Visibility.Visible
            : Visibility.Hidden;

        public Presets Presets => _presets;

        public object PreviewContent
        {
            get => _previewContent;
            set => Set(() => PreviewContent, ref _previewContent, value);
        }

        public object LargePreviewContent
        {
            get => _largePreviewContent;
            set => Set(() => LargePreviewContent, ref _largePreviewContent, value);
        }

        /// <summary>
        /// The small preview has no size, so it stretches to fill its host; the large one is fixed
        /// at 100 by 100.
        /// </summary>
        void BuildBrushPreview(Brush brush)
        {
            PreviewContent = new Border
            {
                Background = brush
            };

            LargePreviewContent = new Border
            {
                Background = brush,
                Width = 100.0,
                Height = 100.0
            };
        }

        /// <summary>
        /// Invariant culture keeps the decimal point fixed, so 1.5 reads "1.5" whatever the user's
        /// locale is.
        /// </summary>
        static TextBlock MakeDoublePreviewText(double value, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment) => new TextBlock
        {
            Text = value.ToString(System.Globalization.CultureInfo.InvariantCulture),
            Foreground = System.Windows.Media.Brushes.Black,
            FontSize = 10.0,
            FontWeight = FontWeights.Bold,
            VerticalAlignment = verticalAlignment,
            HorizontalAlignment = horizontalAlignment,
            Margin = new Thickness(3.0, 0.0, 3.0, 0.0)
        };

        /// <summary>
        /// The small preview places each of the four values at the side it belongs to. The large
        /// preview draws the thickness itself as a gray border inside a 25-unit margin.
        /// </summary>
        void BuildThicknessPreview(Thickness thickness)
        {
            var control = new Grid
            {
                Background = System.Windows.Media.Brushes.Transparent
            };

            control.Children.Add(MakeDoublePreviewText(thickness.Left, VerticalAlignment.Center, HorizontalAlignment.Left));
            control.Children.Add(MakeDoublePreviewText(thickness.Top, VerticalAlignment.Top, HorizontalAlignment.Center));
            control.Children.Add(MakeDoublePreviewText(thickness.Right, VerticalAlignment.Center, HorizontalAlignment.Right));
            control.Children.Add(MakeDoublePreviewText(thickness.Bottom, VerticalAlignment.Bottom, HorizontalAlignment.Center));

            PreviewContent = control;

            // Math.Abs keeps every side non-negative, which Border requires for BorderThickness; a
            // side of -4 shows as a 4-unit edge.
            LargePreviewContent = new Border
            {
                BorderBrush = System.Windows.Media.Brushes.Gray,
                BorderThickness = new Thickness(
                    Math.Abs(thickness.Left),
                    Math.Abs(thickness.Top),
                    Math.Abs(thickness.Right),
                    Math.Abs(thickness.Bottom)),
                Margin = new Thickness(25.0),
                Width = 100.0,
                Height = 100.0
            };
        }

        /// <summary>
        /// Each radius value sits in the corner it applies to. The large preview needs the 1-unit
        /// gray border so that the rounded shape is visible.
        /// </summary>
        void BuildCornerRadiusPreview(CornerRadius cornerRadius)
        {
            var control = new Grid
            {
                Background = System.Windows.Media.Brushes.Transparent
            };

            control.Children.Add(MakeDoublePreviewText(cornerRadius.TopLeft, VerticalAlignment.Top, HorizontalAlignment.Left));
            control.Children.Add(MakeDoublePreviewText(cornerRadius.TopRight, VerticalAlignment.Top, HorizontalAlignment.Right));
            control.Children.Add(MakeDoublePreviewText(cornerRadius.BottomRight, VerticalAlignment.Bottom, HorizontalAlignment.Right));
            control.Children.Add(MakeDoublePreviewText(cornerRadius.BottomLeft, VerticalAlignment.Bottom, HorizontalAlignment.Left));

            PreviewContent = control;

            LargePreviewContent = new Border
            {
                BorderBrush = System.Windows.Media.Brushes.Gray,
                BorderThickness = new Thickness(1.0),
                CornerRadius = cornerRadius,
                Margin = new Thickness(25.0),
                Width = 100.0,
                Height = 100.0
            };
        }

        /// <summary>
        /// All brush kinds share one preview, and Unsupported clears both previews. The casts need
        /// resource to be the exact value type named by resourceType. Any ResourceType member
        /// without a case here throws ArgumentOutOfRangeException.
        /// </summary>
        void BuildPreview(ResourceType resourceType, object resource)
        {
            switch(resourceType)
            {
            case ResourceType.Unsupported:
                PreviewContent = null;
                LargePreviewContent = null;
                break;
            case ResourceType.SolidColorBrush:
                BuildBrushPreview((Brush)resource);
                break;
            case ResourceType.LinearGradientBrush:
                BuildBrushPreview((Brush)resource);
                break;
            case ResourceType.RadialGradientBrush:
                BuildBrushPreview((Brush)resource);
                break;
            case ResourceType.Thickness:
                BuildThicknessPreview((Thickness)resource);
                break;
            case ResourceType.CornerRadius:
                BuildCornerRadiusPreview((CornerRadius)resource);
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses the same case-insensitive name match as the constructor; a name with no matching
        /// member maps to Unsupported.
        /// </summary>
        static ResourceType GetResourceType(Type type)
        {
            return Enum.TryParse(type.Name, true, out ResourceType resourceType)
                ? resourceType
                : ResourceType.Unsupported;
        }

        /// <summary>
        /// Example: an item built with an undefined key has the type Unsupported. If a
        /// LinearGradientBrush is later assigned to Resource, the first branch maps it to
        /// LinearGradientBrush and builds a brush preview. If Resource is still null, both previews
        /// are cleared.
        /// </summary>
        void BuildPreview()
        {
            if(_resourceType == ResourceType.Unsupported && Resource != null)
            {
                BuildPreview(GetResourceType(Resource.GetType()), Resource);
            }
            else
            {
                BuildPreview(_resourceType, Resource);
            }
        }

        /// <summary>
        /// Example: the name "WindowBackgroundBrushKey" with RemoveTerms "Key, Brush," splits into
        /// "Key", " Brush" and "". Trimming and the empty-term filter leave "Key" and "Brush",
        /// which gives "WindowBackground".
        /// </summary>
        static string BuildFriendlyResourceKeyName(string resourceKeyName, Preferences.BrowsingPreferencesDialog preferences)
        {
            var result = resourceKeyName;

            if(!String.IsNullOrWhiteSpace(preferences.RemoveTerms))
            {
                // String.Replace throws on an empty oldValue, so empty terms are filtered out
                // first. Replace is case-sensitive and removes the term anywhere in the name,
                // including inside longer words.
                result = preferences.RemoveTerms.Split(',')
                    .Select(i => i.Trim(' '))
                    .Where(i => i.Length > 0)
                    .Aggregate(result, (current, term) => current.Replace(term, ""));
            }

            if(preferences.DetectCamelCaseAndAddSeparator)
            {
                // Camel-case splitting runs after term removal, so it sees the shortened name; the
                // spaces it inserts are then replaced by SeparatorCharacters.
                result = result.SplitCamelCase().Replace(" ", preferences.SeparatorCharacters);
            }

            return result;
        }

        IResourceValueProvider GetUnknownResourceContent()
        {
            return new UnknownResource(_presets);
        }

        /// <summary>
        /// Like the preview casts, each of these factories needs _resource to hold the value type
        /// of the case that calls it. Only the unknown and brush providers receive the presets.
        /// </summary>
        IResourceValueProvider GetBrushResourceContent()
        {
            return new BrushResource(_presets, (Brush)_resource);
        }

        IResourceValueProvider GetThicknessResourceContent()
        {
            return new ThicknessResource((Thickness)_resource);
        }

        IResourceValueProvider GetCornerRadiusResourceContent()
        {
            return new CornerRadiusResource((CornerRadius)_resource);
        }

        /// <summary>
        /// Has the same case set as the preview switch, and an unlisted ResourceType member throws
        /// here too.
        /// </summary>
        IResourceValueProvider GetResourceContent(ResourceType type)
        {
            switch(type)
            {
            case ResourceType.Unsupported:
                return GetUnknownResourceContent();
            case ResourceType.SolidColorBrush:
                return GetBrushResourceContent();
            case ResourceType.LinearGradientBrush:
                return GetBrushResourceContent();
            case ResourceType.RadialGradientBrush:
                return GetBrushResourceContent();
            case ResourceType.Thickness:
                return GetThicknessResourceContent();
            case ResourceType.CornerRadius:
                return GetCornerRadiusResourceContent();
            default:
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Applies the same Unsupported fallback as BuildPreview, so the provider matches the
        /// preview for a value assigned after construction.
        /// </summary>
        public IResourceValueProvider GetResourceContent()
        {
            if(_resourceType == ResourceType.Unsupported && Resource != null)
            {
                return GetResourceContent(GetResourceType(Resource.GetType()));
            }

            return GetResourceContent(_resourceType);
        }

        /// <summary>
        /// Adds the brushes of every selected item in the shared context, not just this item. Each
        /// brush becomes an unnamed preset in the current theme's list, with no check for an
        /// existing one. The guard repeats CanExecute because the action can also be invoked
        /// directly.
        /// </summary>
        void AddToBrushPresets()
        {
            if(!CanAddToBrushPresets())
            {
                return;
            }

            // Filters on each item's live Resource with "is Brush", not on its stored
            // ResourceType.
            var items = _themeEditorContext.SelectedResourceKeyItems.Where(i => i.Resource is Brush);
            foreach(var item in items)
            {
                _presets.Brushes[_presets.CurrentTheme].Add(new BrushPreset("", (Brush)item.Resource));
            }
        }

        /// <summary>
        /// Enabled when this item has a brush type or any selected item passes IsBrushResource, so
        /// a non-brush item can still add the selection's brushes.
        /// </summary>
        bool CanAddToBrushPresets()
        {
            return ResourceUtilities.IsBrushResource(ResourceType) ||
                   _themeEditorContext.SelectedResourceKeyItems.Any(ResourceUtilities.IsBrushResource);
        }

        RelayCommand _addToBrushPresetsCommand;

        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public RelayCommand AddToBrushPresetsCommand => _addToBrushPresetsCommand
                                                        ?? (_addToBrushPresetsCommand = new RelayCommand(AddToBrushPresets, CanAddToBrushPresets));

        /// <summary>
        /// Every color GetColorsOfBrush yields becomes its own unnamed swatch in the current
        /// theme's list, so one brush can add several swatches.
        /// </summary>
        void AddToColorSwatchPresets()
        {
            if(!CanAddToColorSwatchPresets())
            {
                return;
            }

            var items = _themeEditorContext.SelectedResourceKeyItems.Where(i => i.Resource is Brush);
            foreach(var item in items)
            {
                ResourceUtilities.GetColorsOfBrush((Brush)item.Resource).ForEach(c =>
                {
                    _presets.ColorSwatches[_presets.CurrentTheme].Add(new Swatches.ColorSwatchPreset("", c));
                });
            }
        }

        /// <summary>
        /// Uses the same enabling rule as the brush preset command.
        /// </summary>
        bool CanAddToColorSwatchPresets()
        {
            return ResourceUtilities.IsBrushResource(ResourceType) ||
                   _themeEditorContext.SelectedResourceKeyItems.Any(ResourceUtilities.IsBrushResource);
        }

        RelayCommand _addToColorSwatchPresetsCommand;

        public RelayCommand AddToColorSwatchPresetsCommand =>
            _addToColorSwatchPresetsCommand
          ?? (_addToColorSwatchPresetsCommand = new RelayCommand(AddToColorSwatchPresets, CanAddToColorSwatchPresets));

        /// <summary>
        /// Copies the raw property name, not the friendly name, so the text matches the key
        /// property as declared.
        /// </summary>
        void CopyResourceKeyName()
        {
            ClipboardEx.SetText(ResourceKeyName, TextDataFormat.UnicodeText);
        }

        RelayCommand _copyResourceKeyNameCommand;

        public RelayCommand CopyResourceKeyNameCommand => _copyResourceKeyNameCommand
                                                          ?? (_copyResourceKeyNameCommand = new RelayCommand(CopyResourceKeyName));
    }
}
