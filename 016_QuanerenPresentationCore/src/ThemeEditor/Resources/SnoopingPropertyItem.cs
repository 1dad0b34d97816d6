/*
 * Swaps a brightened copy of a snooped solid brush into the application resources under the item's
 * key, and puts the prior entry back afterwards. StartPreviewCommand saves whatever the
 * application held under the key and installs the preview brush. When the timer setting is on, it
 * also starts a DispatcherTimer that alternates the preview with the item's own resource.
 * StopPreviewCommand, or Cleanup, stops the timer and restores the saved entry, and IsPreviewing
 * keeps start and stop to one pair.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// A snooped control property and the theme resource it resolves to. While previewed, a
    /// solid brush resource is shown brightened in the application (by the editor's preview
    /// brightness), blinking when the editor's preview timer is on, so its uses stand out.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class SnoopingPropertyItem : ObservableObject
    {
        /// <summary>
        /// Each tick flips between the preview and the original, so one full blink cycle takes one
        /// second.
        /// </summary>
        private const double PreviewBlinkMilliseconds = 500.0;

        private readonly ISnoopingPreviewSettings _context;
        private DispatcherTimer _previewTimer;
        private bool _isPreviewing;
        /// <summary>
        /// This tells a key that was absent apart from one stored with a null value, so StopPreview
        /// can leave an absent key absent.
        /// </summary>
        private bool _hadApplicationResource;
        private object _applicationResource;

        public SnoopingPropertyItem(ISnoopingPreviewSettings context, string propertyName, ResourceKey resourceKey, object resource)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            PropertyName = propertyName;
            ResourceKey = resourceKey;
            Resource = resource;
        }

        public string PropertyName { get; }

        public ResourceKey ResourceKey { get; }

        /// <summary>
        /// The id of a component resource key, else the key's text.
        /// </summary>
        public string ResourceKeyName => ResourceKey is ComponentResourceKey key ? key.ResourceId?.ToString() : ResourceKey?.ToString();

        public object Resource { get; }

        public bool IsPreviewing
        {
            get => _isPreviewing;
            private set => Set(() => IsPreviewing, ref _isPreviewing, value);
        }

        private Brush GetPreviewBrush()
        {
            if (!(Resource is SolidColorBrush brush))
            {
                return null;
            }

            // Each channel moves toward white by the brightness fraction.
            var brightness = Math.Max(0.0, Math.Min(1.0, _context.SnoopingPreviewBrightnessValue));
            // Clamping the fraction to 0..1 keeps the result within 255. For example, channel 100
            // at 0.5 gives 100 + 155 * 0.5 = 177.5, truncated to 177; alpha is kept.
            byte Brighten(byte channel) => (byte)(channel + (255 - channel) * brightness);
            var color = brush.Color;
            var preview = new SolidColorBrush(Color.FromArgb(color.A, Brighten(color.R), Brighten(color.G), Brighten(color.B)));
            // The brush is frozen so it can't be changed while it sits in the application
            // resources.
            preview.Freeze();
            return preview;
        }

        private static ResourceDictionary ApplicationResources => Application.Current?.Resources;

        private void SetPreviewResource(object value)
        {
            var resources = ApplicationResources;
            // ResourceDictionary.Add throws on an existing key, so any entry is removed first.
            if (resources.Contains(ResourceKey))
            {
                resources.Remove(ResourceKey);
            }

            resources.Add(ResourceKey, value);
        }

        private void StartPreview()
        {
            // Returning while already previewing stops a second call from overwriting the saved
            // application entry with the preview brush.
            if (IsPreviewing || !_context.IsSnoopingPreviewEnabled || ResourceKey == null || ApplicationResources == null)
            {
                return;
            }

            var preview = GetPreviewBrush();
            // Only solid brush resources give a preview; for any other resource nothing changes
            // and IsPreviewing stays false.
            if (preview == null)
            {
                return;
            }

            // The application's own entry, if any, is put back when the preview stops.
            _hadApplicationResource = ApplicationResources.Contains(ResourceKey);
            _applicationResource = _hadApplicationResource ? ApplicationResources[ResourceKey] : null;
            SetPreviewResource(preview);
            IsPreviewing = true;

            if (!_context.IsSnoopingPreviewTimerEnabled)
            {
                return;
            }

            // This starts true because the preview is already showing, so the first tick, after
            // 500 ms, shows the item's own resource.
            var showsPreview = true;
            _previewTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(PreviewBlinkMilliseconds) };
            _previewTimer.Tick += (s, e) =>
            {
                showsPreview = !showsPreview;
                SetPreviewResource(showsPreview ? preview : Resource);
            };
            _previewTimer.Start();
        }

        private void StopPreview()
        {
            if (!IsPreviewing)
            {
                return;
            }

            // The timer is stopped before restoring, so a later tick can't put the preview or the
            // original back over the restored entry.
            _previewTimer?.Stop();
            _previewTimer = null;

            var resources = ApplicationResources;
            if (resources != null)
            {
                // Removing the key first and re-adding only a saved entry returns the dictionary
                // to its state before StartPreview.
                resources.Remove(ResourceKey);
                if (_hadApplicationResource)
                {
                    resources.Add(ResourceKey, _applicationResource);
                }
            }

            _applicationResource = null;
            IsPreviewing = false;
        }

        private RelayCommand _startPreviewCommand;

        /// <summary>
        /// Both commands are created on first access and cached.
        /// </summary>
        public RelayCommand StartPreviewCommand => _startPreviewCommand ?? (_startPreviewCommand = new RelayCommand(StartPreview));

        private RelayCommand _stopPreviewCommand;

        public RelayCommand StopPreviewCommand => _stopPreviewCommand ?? (_stopPreviewCommand = new RelayCommand(StopPreview));

        public override void Cleanup()
        {
            // Stopping here restores the application's entry when the item is discarded
            // mid-preview.
            StopPreview();
            base.Cleanup();
        }
    }
}
