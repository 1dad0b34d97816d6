/*
 * Renders a pattern's perimeter to a bitmap off the UI thread and shows it through ImageSource.
 * Bitmaps are reused from a shared dictionary keyed by pattern and pixel size. Loading, or
 * changing Configuration while loaded, runs GenerateBitmap, which serves a cached image or runs
 * GenerateBitmapTask on ParallelJobManager or as a Task. The task draws with Direct2D and posts
 * back through the Dispatcher to AssignBitmapSource. Only the result matching the latest requested
 * configuration is shown, but every result that arrives there is cached. With positive ImageWidth
 * and ImageHeight, the control supplies its own size and the configured source's tools and cache
 * as a data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Quaneren.Core;
using Quaneren.Core.Threading;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformPatternImage : Control, IUniformPatternImageDataSource
    {
        /// <summary>
        /// Set only on the Task path; IsGeneratingImage reads it, so jobs queued on
        /// ParallelJobManager are not reflected there.
        /// </summary>
        Task _task;
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// The request whose result may be displayed. It is null after a cache hit or a null
        /// Configuration, so no pending result replaces what is shown.
        /// </summary>
        private UniformPatternImageConfiguration _requestedConfiguration;
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(UniformPatternImageConfiguration), typeof(UniformPatternImage), new PropertyMetadata(null,OnConfigurationChanged));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(UniformPatternImage), new PropertyMetadata(0));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(UniformPatternImage), new PropertyMetadata(0));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(UniformPatternImage), new PropertyMetadata(null));
        public static readonly DependencyProperty UseParallelJobManagerProperty = DependencyProperty.Register("UseParallelJobManager", typeof(Boolean), typeof(UniformPatternImage), new PropertyMetadata(true));

        /// <summary>
        /// Copied from ImageWidth, ImageHeight and the configured source in GenerateBitmap; 0 or
        /// null until both sizes are positive there.
        /// </summary>
        int _imageWidth = 0;
        int _imageHeight = 0;
        Dictionary<Pattern, List<UniformPatternImageCache>> _patternImageDictionary = null;

        static UniformPatternImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformPatternImage), new FrameworkPropertyMetadata(typeof(UniformPatternImage)));
        }

        public UniformPatternImage()
        {
            Loaded += UniformPatternImage_Loaded;
        }

        /// <summary>
        /// True while the last Task started by GenerateBitmap is scheduled or running.
        /// </summary>
        public Boolean IsGeneratingImage => _task != null && (_task.Status == TaskStatus.Running || _task.Status == TaskStatus.WaitingToRun || _task.Status == TaskStatus.WaitingForActivation || _task.Status == TaskStatus.WaitingForChildrenToComplete);

        /// <summary>
        /// Runs on the UI thread. Only the display step depends on the request check: a superseded
        /// result is still cached, so a later request for the same pattern and size is served
        /// without rendering.
        /// </summary>
        private void AssignBitmapSource(UniformPatternImageConfiguration configuration, BitmapSource source)
        {
            if (ReferenceEquals(configuration, _requestedConfiguration))
                ImageSource = source;

            var dictionary = configuration.DataSource.PatternImageDictionary;

            // Without a dictionary the result can only be shown, not cached.
            if (dictionary is null)
                return;
            
            if (!dictionary.ContainsKey(configuration.Pattern))            
                dictionary.Add(configuration.Pattern, new List<UniformPatternImageCache>());
                        
            var width = configuration.DataSource.GeneratePatternImageWidth;
            var height = configuration.DataSource.GeneratePatternImageHeight;

            var list = dictionary[configuration.Pattern];

            // Keeps one entry per pattern and size: an existing 200x160 entry is removed and the
            // new 200x160 image appended, while entries of other sizes stay.
            var cached = list.FirstOrDefault(c => c.Width == width && c.Height == height);

            if (cached != null)
                list.Remove(cached);

            list.Add(new UniformPatternImageCache(source, width, height));
        }

        /// <summary>
        /// Worker-thread job; all inputs come from the configuration passed as state.
        /// </summary>
        private void GenerateBitmapTask(Object state)
        {
            var configuration = (UniformPatternImageConfiguration)state;
            var size = new SharpDX.Size2(configuration.DataSource.GeneratePatternImageWidth, configuration.DataSource.GeneratePatternImageHeight);

            try
            {
                using (var generator = new RenderToBitmapGenerator(size))
                {
                    var brushes = new List<SharpDX.Direct2D1.Brush>();
                    var target = generator.RenderTarget;
                    // Each callback call appends a brush to brushes and returns its index (0, 1, 2
                    // and so on), so brushMap refers into the same list that GetImage receives.
                    var brushMap = configuration.DataSource.ToolCollection.ToBrushMap(t =>
                    {
                        brushes.Add(t.Color.Color.ToSolidColorBrush(target));
                        return brushes.Count - 1;
                    });

                    // The bounds come from the pattern, while the drawn entities are those of the
                    // perimeter returned by GetPerimeterWithNotches.
                    var bounds = configuration.Pattern.GetBounds().ToRectangleF();
                    var perimeter = configuration.Pattern.GetPerimeterWithNotches(false);
                    var renderDescriptions = new RenderDescriptions(VisualBuilder.BuildRenderDescriptions(configuration.DataSource.ToolMap, brushMap, perimeter.AllEntities, SharpDX.Matrix3x2.Identity));
                    var source = generator.GetImage(bounds, renderDescriptions, brushes);

                    // Posts to the UI thread without waiting, so the resources below are released
                    // right away.
                    Dispatcher.BeginInvoke(new Action<UniformPatternImageConfiguration, BitmapSource>(AssignBitmapSource), configuration, source);

                    foreach (var description in renderDescriptions)
                        description.DisposeUnsafe();

                    foreach (var brush in brushes)
                        brush.Dispose();
                    
                    brushes.Clear();
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Called on Loaded and on Configuration changes while loaded; cache first, then
        /// ParallelJobManager or a Task.
        /// </summary>
        private void GenerateBitmap()
        {
            if (Configuration is null)
            {
                // Clearing the request means any result still in flight is cached but not shown.
                _requestedConfiguration = null;
                ImageSource = null;
                return;
            }
                        
            var configuration = Configuration;

            // With both sizes positive, the control copies the source's tools and cache and passes
            // itself to configuration.With as the data source reporting ImageWidth x ImageHeight;
            // otherwise the configuration is used unchanged.
            if (ImageWidth > 0 && ImageHeight > 0)
            {
                ToolCollection = Configuration.DataSource.ToolCollection;
                ToolMap = Configuration.DataSource.ToolMap;
                _imageWidth = ImageWidth;
                _imageHeight = ImageHeight;
                _patternImageDictionary = Configuration.DataSource.PatternImageDictionary;
                configuration = configuration.With(this);
            }

            var dataSource = configuration.DataSource;
            
            // The cached size must match exactly, width and height both.
            if(dataSource.PatternImageDictionary != null && dataSource.PatternImageDictionary.TryGetValue(configuration.Pattern, out var value))
            {
                var match = value.FirstOrDefault(c => c.Width == dataSource.GeneratePatternImageWidth && c.Height == dataSource.GeneratePatternImageHeight);

                if(match != null)
                {
                    // Cleared rather than set, so a job still running for an earlier request
                    // cannot overwrite this cached image when it finishes.
                    _requestedConfiguration = null;
                    ImageSource = match.ImageSource;
                    return;
                }
            }

            // Every call queues another job; earlier queued jobs still run and are cached, but
            // only this request's result is shown.
            if(UseParallelJobManager)
            {
                _requestedConfiguration = configuration;
                ParallelJobManager.Default.QueueWork(GenerateBitmapTask, configuration);
                return;
            }
            
            // On the Task path, a request arriving while a Task runs is dropped without retry.
            if (IsGeneratingImage)
                return;
            
            _cts = new CancellationTokenSource();
            _requestedConfiguration = configuration;
            _task = Task.Factory.StartNew(GenerateBitmapTask, configuration, _cts.Token);
        }

        private void UniformPatternImage_Loaded(Object sender, RoutedEventArgs e)
        {
            GenerateBitmap();
        }

        /// <summary>
        /// Before loading, changes are ignored, since Loaded triggers generation.
        /// </summary>
        private void OnConfigurationChanged()
        {
            if (!IsLoaded)
                return;

            GenerateBitmap();
        }

        private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((d as UniformPatternImage)).OnConfigurationChanged();

        public UniformPatternImageConfiguration Configuration
        {
            get { return (UniformPatternImageConfiguration)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }
        /// <summary>
        /// No change callback on the sizes: a new size takes effect only at the next Loaded or
        /// Configuration change.
        /// </summary>
        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        public Boolean UseParallelJobManager
        {
            get { return (Boolean)GetValue(UseParallelJobManagerProperty); }
            set { SetValue(UseParallelJobManagerProperty, value); }
        }

        public int GeneratePatternImageWidth => _imageWidth;

        public int GeneratePatternImageHeight => _imageHeight;

        /// <summary>
        /// Set in GenerateBitmap; null until it runs with both sizes positive.
        /// </summary>
        public ToolCollection ToolCollection { get; private set; }

        public ToolMap ToolMap { get; private set; }

        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary => _patternImageDictionary;

        /// <summary>
        /// Defaults to 0; no change callback, and nothing here reads it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UniformPatternImage), new PropertyMetadata(new CornerRadius(0)));
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
