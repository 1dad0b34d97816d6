/*
 * Renders a nest (the transformed entities of all its copies) to a bitmap off the UI thread and
 * shows it through ImageSource. Bitmaps are reused from a shared dictionary keyed by nest and
 * pixel size. Loading the control, or changing Configuration while loaded, runs GenerateBitmap.
 * That method either serves a cached image, queues GenerateBitmapTask on ParallelJobManager, or
 * starts it as a Task. The task draws with Direct2D and posts back through the Dispatcher to
 * AssignBitmapSource, which shows and caches the result only if its configuration is still the
 * latest request. With positive ImageWidth and ImageHeight, the control serves as its own data
 * source.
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

using Quaneren.Core.Nesting;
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
    public class UniformNestImage : Control, IUniformNestImageDataSource
    {
        /// <summary>
        /// Set only on the Task path; IsGeneratingImage reads its status, so jobs queued on
        /// ParallelJobManager are not tracked by it.
        /// </summary>
        Task _task;
        private CancellationTokenSource _cts = new CancellationTokenSource();
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(UniformNestImageConfiguration), typeof(UniformNestImage), new PropertyMetadata(null,OnConfigurationChanged));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(UniformNestImage), new PropertyMetadata(0));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(UniformNestImage), new PropertyMetadata(0));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(UniformNestImage), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to true, so by default GenerateBitmap queues work on ParallelJobManager.Default
        /// instead of starting its own Task.
        /// </summary>
        public static readonly DependencyProperty UseParallelJobManagerProperty = DependencyProperty.Register("UseParallelJobManager", typeof(Boolean), typeof(UniformNestImage), new PropertyMetadata(true));

        /// <summary>
        /// Copied from ImageWidth and ImageHeight in GenerateBitmap when both are positive; they
        /// back GenerateNestImageWidth and GenerateNestImageHeight and stay 0 until then.
        /// </summary>
        int _imageWidth = 0;
        int _imageHeight = 0;

        /// <summary>
        /// Copied from the configured data source in the same step as the sizes, so this control
        /// can report them as its own data-source members.
        /// </summary>
        ToolCollection _toolCollection = null;
        ToolMap _toolMap = null;
        Dictionary<Nest, List<UniformNestImageCache>> _nestImageDictionary = null;

        // The configuration of the most recent request; results of older requests are ignored.
        UniformNestImageConfiguration _latestConfiguration = null;

        static UniformNestImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformNestImage), new FrameworkPropertyMetadata(typeof(UniformNestImage)));
        }

        public UniformNestImage()
        {
            Loaded += UniformNestImage_Loaded;
        }

        /// <summary>
        /// True while the last Task started by GenerateBitmap is scheduled or running; false once
        /// it has completed, faulted or been cancelled, or if no Task was ever started.
        /// </summary>
        public Boolean IsGeneratingImage => _task != null && (_task.Status == TaskStatus.Running || _task.Status == TaskStatus.WaitingToRun || _task.Status == TaskStatus.WaitingForActivation || _task.Status == TaskStatus.WaitingForChildrenToComplete);

        /// <summary>
        /// Runs on the UI thread through Dispatcher.BeginInvoke. A result whose configuration is
        /// not the very object held in _latestConfiguration belongs to a superseded request and is
        /// dropped completely: it is neither shown nor cached.
        /// </summary>
        private void AssignBitmapSource(UniformNestImageConfiguration configuration, BitmapSource source)
        {
            if (!ReferenceEquals(configuration, _latestConfiguration))
                return;

            ImageSource = source;

            var dictionary = configuration.DataSource.NestImageDictionary;

            // Without a dictionary the image is shown but not cached.
            if (dictionary is null)
                return;
            
            if (!dictionary.ContainsKey(configuration.Nest))            
                dictionary.Add(configuration.Nest, new List<UniformNestImageCache>());
                        
            var width = configuration.DataSource.GenerateNestImageWidth;
            var height = configuration.DataSource.GenerateNestImageHeight;

            var list = dictionary[configuration.Nest];

            // Keeps at most one entry per nest and size: a list holding 100x80 and 200x160 that
            // gets a new 200x160 image loses the old 200x160 entry, and the new one is appended at
            // the end.
            var cached = list.FirstOrDefault(c => c.Width == width && c.Height == height);

            if (cached != null)
                list.Remove(cached);
            
            list.Add(new UniformNestImageCache(source, width, height));
        }

        /// <summary>
        /// Runs on a worker thread with the configuration passed as state, so sizes, tools and the
        /// nest come from that snapshot and not from the control's dependency properties.
        /// </summary>
        private void GenerateBitmapTask(Object state)
        {
            var configuration = (UniformNestImageConfiguration)state;
            var size = new SharpDX.Size2(configuration.DataSource.GenerateNestImageWidth, configuration.DataSource.GenerateNestImageHeight);

            try
            {
                using (var generator = new RenderToBitmapGenerator(size))
                {
                    var brushes = new List<SharpDX.Direct2D1.Brush>();
                    var target = generator.RenderTarget;
                    // Each callback call creates a brush on the generator's render target and
                    // returns its position in brushes. The first call gets 0 and the second gets
                    // 1, so the map's indexes match the list handed to GetImage.
                    var brushMap = configuration.DataSource.ToolCollection.ToBrushMap(t =>
                    {
                        brushes.Add(t.Color.Color.ToSolidColorBrush(target));
                        return brushes.Count - 1;
                    });

                    // Entities are taken after their copy transforms, so the bounds cover the
                    // whole nest and rendering can use the identity matrix.
                    var entities = configuration.Nest.Copies.SelectMany(c => c.AllEntitiesTransformed()).ToList();
                    var bounds = new Quaneren.Core.Geometry.RectangularBounds(entities).ToRectangleF();
                    var renderDescriptions = new RenderDescriptions(VisualBuilder.BuildRenderDescriptions(configuration.DataSource.ToolMap, brushMap, entities, SharpDX.Matrix3x2.Identity));

                    var bitmapSource = generator.GetImage(bounds, renderDescriptions, brushes);

                    // ImageSource is a dependency property, so the result is posted to the UI
                    // thread; BeginInvoke does not wait, and the cleanup below runs at once.
                    Dispatcher.BeginInvoke(new Action<UniformNestImageConfiguration, BitmapSource>(AssignBitmapSource), configuration, bitmapSource);

                    // Releases the per-job render descriptions and brushes; the generator itself
                    // is disposed by the using block.
                    foreach (var description in renderDescriptions)
                        description.DisposeUnsafe();

                    foreach (var brush in brushes)
                        brush.Dispose();
                    
                    brushes.Clear();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Decides in order: no configuration clears the image, a cache hit is shown at once,
        /// otherwise a job is queued or a Task started. Each path that shows or schedules an image
        /// first records its configuration in _latestConfiguration.
        /// </summary>
        private void GenerateBitmap()
        {
            if (Configuration is null)
            {
                // Clearing the latest request makes AssignBitmapSource discard any result still in
                // flight.
                _latestConfiguration = null;
                ImageSource = null;
                return;
            }
                        
            var configuration = Configuration;

            // With both sizes positive, the configured source's tools and cache are copied, and
            // this control, whose data-source members return those copies and its own size, is
            // passed to configuration.With. Otherwise the configuration and its own data source
            // are used unchanged.
            if (ImageWidth > 0 && ImageHeight > 0)
            {
                _imageWidth = ImageWidth;
                _imageHeight = ImageHeight;
                _toolCollection = Configuration.DataSource.ToolCollection;
                _toolMap = Configuration.DataSource.ToolMap;
                _nestImageDictionary = Configuration.DataSource.NestImageDictionary;
                configuration = configuration.With(this);
            }

            var dataSource = configuration.DataSource;

            // Served from cache only when an entry exists for this nest with exactly the requested
            // width and height.
            if(dataSource.NestImageDictionary != null && dataSource.NestImageDictionary.ContainsKey(configuration.Nest))
            {
                var width = dataSource.GenerateNestImageWidth;
                var height = dataSource.GenerateNestImageHeight;
                var match = dataSource.NestImageDictionary[configuration.Nest].FirstOrDefault(c => c.Width == width && c.Height == height);

                if(match != null)
                {
                    _latestConfiguration = configuration;
                    ImageSource = match.ImageSource;
                    return;
                }
            }

            // Each call queues a new job without waiting for earlier ones; only the job whose
            // configuration matches _latestConfiguration when it finishes gets shown.
            if(UseParallelJobManager)
            {
                _latestConfiguration = configuration;
                ParallelJobManager.Default.QueueWork(GenerateBitmapTask, configuration);
                return;
            }
            
            // On the Task path, a request made while a Task is still running is dropped, not
            // queued, and nothing here retries it when that Task ends.
            if (IsGeneratingImage)
                return;
            
            _cts = new CancellationTokenSource();
            _latestConfiguration = configuration;
            _task = Task.Factory.StartNew(GenerateBitmapTask, configuration, _cts.Token);
        }

        private void UniformNestImage_Loaded(Object sender, RoutedEventArgs e)
        {
            GenerateBitmap();
        }

        /// <summary>
        /// A change before loading is ignored, because the Loaded handler generates the image
        /// anyway.
        /// </summary>
        private void OnConfigurationChanged()
        {
            if (!IsLoaded)
                return;

            GenerateBitmap();
        }

        private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((d as UniformNestImage)).OnConfigurationChanged();

        public UniformNestImageConfiguration Configuration
        {
            get { return (UniformNestImageConfiguration)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }
        /// <summary>
        /// ImageWidth and ImageHeight have no change callback, so changing them alone does not
        /// regenerate; the new size applies at the next Loaded or Configuration change.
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

        /// <summary>
        /// Data-source members backed by the fields copied in GenerateBitmap.
        /// </summary>
        public int GenerateNestImageWidth => _imageWidth;

        public int GenerateNestImageHeight => _imageHeight;

        public ToolCollection ToolCollection => _toolCollection;

        public ToolMap ToolMap => _toolMap;

        public Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary => _nestImageDictionary;

        /// <summary>
        /// Defaults to 0 and has no change callback; the code here never reads it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UniformNestImage), new PropertyMetadata(new CornerRadius(0)));
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
