/*
 * Renders the current nest's copies into a PNG sized for a projector, saves it to a fixed file and
 * asks the projector controller to upload it. There are two modes. In static-table mode, copies
 * are added as they complete, and an orange-red caution bar marks the leftmost copy still to be
 * cut. In conveyor mode, the visible window follows an X position and frame width. Event methods
 * feed copies into shared lists, GenerateImage builds render descriptions, renders, saves and
 * archives, then UploadImage turns machine X limits into pixel columns. InitializeImageGenerator
 * must run first, because Reset and every render read ProjectorController.
 */
using Quaneren.Presentation.Core;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Debugging;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Projection;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using DColor = System.Drawing.Color;
using DImage = System.Drawing.Image;
using DRectangle = System.Drawing.Rectangle;
using SSize2 = SharpDX.Size2;
using WColor = System.Windows.Media.Color;
using WPngBitmapEncoder = System.Windows.Media.Imaging.PngBitmapEncoder;
using WBitmapFrame = System.Windows.Media.Imaging.BitmapFrame;
using WBitmapSource = System.Windows.Media.Imaging.BitmapSource;
using WColors = System.Windows.Media.Colors;
using DImageFormat = System.Drawing.Imaging.ImageFormat;
using SRectangleF = SharpDX.RectangleF;
using SMatrix3x2 = SharpDX.Matrix3x2;
using CFileMode = System.IO.FileMode;
using CFileAccess = System.IO.FileAccess;
using CFileShare = System.IO.FileShare;
using Constants = Quaneren.Plotting.Constants;

namespace Quaneren.Presentation.Plotting.Projection
{
   public class NestImageGenerator
   {
      /// <summary>
      /// Pickup labels use this size in the same coordinate space as the copy geometry. GetView
      /// receives the same value.
      /// </summary>
      private const float PickupFontSize =  1.5f;
      private const string PickupFontName =  "Consolas";

      /// <summary>
      /// Uniform factor applied to each copy's perimeter before the copy's own placement transform.
      /// 1.0 leaves the geometry unchanged.
      /// </summary>
      public float PerimeterScaling { get; set; } =  1.0f;
      /// <summary>
      /// When true, a copy is drawn only if it is in _displayedCopies. When false, every copy in
      /// the nest is considered.
      /// </summary>
      public bool OnlyRenderCompletedCopies { get; set; } =  true;

      /// <summary>
      /// Bounds of the completed copy with the largest MaxXBounds seen so far. It is null until
      /// UpdateCopyBounds finds one, and Reset(true) clears it.
      /// </summary>
      private CopyBoundsInfo _maxCompletedCopyBounds;
      /// <summary>
      /// Read and written only under _imageGenerationLock.
      /// </summary>
      private bool _isGeneratingImage;

      /// <summary>
      /// Brushes created for one render. A brush's index in this list is the value BrushMap stores
      /// for its key, and GenerateImage disposes and clears the list after each image.
      /// </summary>
      private readonly List<Brush> _brushes =  new List<Brush>();
      private readonly ProjectDefinition _projectDefinition;
      private readonly LabelPrintingPlottingDataSource _labelPrintingPlottingDataSource;
      private readonly PlacementGroups _placementGroups;
      private readonly IVisionProjectorSettings _settings;

      /// <summary>
      /// Perimeters of non-box copies, filled by Reset and read by GetCopyDescriptions. Entries are
      /// only added, so a copy's perimeter is computed once.
      /// </summary>
      private readonly ConcurrentDictionary<Copy, PerimeterResult> _copyPerimeters =  new ConcurrentDictionary<Copy, PerimeterResult>();
      private readonly ConcurrentList<NumberedCopy> _displayedCopies =  new ConcurrentList<NumberedCopy>();
      /// <summary>
      /// Bounds of copies not yet completed, kept sorted by minimum bounds so index 0 is the
      /// leftmost. Conveyor mode also looks copies up here and skips any that are absent.
      /// </summary>
      private readonly ConcurrentCopyBoundsList _remainingCopyBounds =  new ConcurrentCopyBoundsList();

      /// <summary>
      /// Serializes every deletion, write, archive copy and upload of ImagePath, so the projector
      /// never reads a half-written file.
      /// </summary>
      private readonly object _imageSavingLock =  new object();
      private readonly object _imageGenerationLock =  new object();
      /// <summary>
      /// Reset when a generation starts and set when it ends. Within this class nothing waits on
      /// it.
      /// </summary>
      private readonly EventWaitHandle _generationWaitHandle =  new EventWaitHandle(false, EventResetMode.ManualReset);
      private readonly object _queueCopyLock =  new object();
      /// <summary>
      /// Copies passed in by static-table events and not yet drawn. A call that finds a generation
      /// running leaves its copies here, and the next generation picks them up.
      /// </summary>
      private readonly List<Copy> _queuedCopies =  new List<Copy>();

      /// <summary>
      /// Cached image bounds and scale. Static-table mode computes this once; conveyor mode
      /// recomputes it for every image because _xPosition moves.
      /// </summary>
      private ImageInfoContainer _currentContainer;
      private Point2d _jobStartPoint;
      private double _xPosition;
      private double _frameWidth;

      /// <summary>
      /// Builds the placement groups from the project once, at construction. They are later used to
      /// work out pickup text.
      /// </summary>
      public NestImageGenerator(ProjectDefinition projectDefinition, LabelPrintingPlottingDataSource labelPrintingPlottingDataSource, IVisionProjectorSettings settings)
      {
         _projectDefinition = projectDefinition;
         _labelPrintingPlottingDataSource = labelPrintingPlottingDataSource;
         _settings = settings;
         _placementGroups = new PlacementGroups(Project);
      }

      /// <summary>
      /// Stores the controller, deletes any image left from a previous run, then rebuilds the
      /// remaining-copy bounds. The current displayed-copy state is kept.
      /// </summary>
      public void InitializeImageGenerator(IProjectorController projectorController)
      {
         ProjectorController = projectorController;

         lock (_imageSavingLock)
            FileUtilities.DeleteFile(ImagePath);

         Reset(false);
      }

      /// <summary>
      /// With clearExisting false, the displayed copies, completed bounds and conveyor window are
      /// kept, and only fresh bounds are appended and re-sorted.
      /// </summary>
      public void Reset(bool clearExisting =  true)
      {
         if (clearExisting)
         {
            _displayedCopies.Clear();
            _remainingCopyBounds.Clear();
            _maxCompletedCopyBounds = null;
            _xPosition = 0;
            _frameWidth = 0;
         }

         ProjectorController.ResetPlottingPosition();

         var bounds = new List<CopyBoundsInfo>();
         foreach (var copy in Project.CurrentNest.Copies)
         {
            // Bounds come from the plot perimeter, not the cut perimeter, so the caution bar and
            // conveyor filtering use the plotted extent of each copy.
            var entities = copy.GetPlotPerimeterResult(new PerimeterPathOptions()).AllEntities;
            bounds.Add(new CopyBoundsInfo(copy.Id, new EntityCollection(entities).GetBounds()));

            // Box-perimeter copies are drawn from their nesting box and need no cached perimeter.
            // Other copies are computed only if not already cached.
            if (copy.PerimeterType != PerimeterType.Box && !_copyPerimeters.ContainsKey(copy))
               _copyPerimeters[copy] = copy.GetPerimeterResult();
         }

         _remainingCopyBounds.AddRange(bounds);
         // After sorting, _remainingCopyBounds[0] holds the smallest MinXBounds, which
         // GetMinRemainingCopyXPosition relies on.
         _remainingCopyBounds.SortByMinimumBounds();
      }

      private PresentationProject Project => _projectDefinition.Project;

      private IProjectorController ProjectorController { get; set; }
      private bool IsRotated => ProjectorController.ProjectorImageInfo.IsImageRotated;
      /// <summary>
      /// A single fixed file under the common plotting data folder. Saving, archiving and uploading
      /// all go through it.
      /// </summary>
      public string ImagePath => Path.Combine(Constants.PlottingCommonApplicationDataPath, "projector.png");
      public bool IsConveyor { get; set; }

      /// <summary>
      /// Clearing the remaining bounds first means the static image draws no caution bar. force
      /// makes the render run even if another one is in progress. Displayed copies are cleared only
      /// after rendering, so this image still shows them, but the next one starts empty.
      /// </summary>
      public bool AllCopiesCompleteEvent(Point2d jobStartPoint)
      {
         _jobStartPoint = jobStartPoint;
         _remainingCopyBounds.Clear();
         var success = GenerateAndUploadStaticTableImage(Project.CurrentNest.Copies, true);
         _displayedCopies.Clear();
         return success;
      }

      /// <summary>
      /// Returns false without rendering when the id is not in the current nest. Otherwise it moves
      /// the copy's bounds from remaining to completed before drawing.
      /// </summary>
      public bool CopyCompleteEvent(Point2d jobStartPoint, Guid completedCopyId)
      {
         var completedCopy = Project.CurrentNest.Copies.FirstOrDefault(c => c.Id == completedCopyId);
         if (completedCopy == null)
            return false;

         _jobStartPoint = jobStartPoint;
         
         UpdateCopyBounds(completedCopyId, true);
         return GenerateAndUploadStaticTableImage(new[] { completedCopy }, false);
      }

      /// <summary>
      /// With no copies displayed and a zero start point, GenerateImage draws the hide-perimeter
      /// fill when the nest has one, so this projects the hidden area alone.
      /// </summary>
      public bool GenerateHideOutline()
      {
         _jobStartPoint = Point2d.Zero;
         _displayedCopies.Clear();
         return GenerateAndUploadStaticTableImage(new Copy[]{ }, false);
      }

      /// <summary>
      /// Copies are queued before the busy check, so a call that returns false still gets its
      /// copies drawn by the next generation. The finally block clears the busy flag even if
      /// rendering throws. Upload happens after the flag is cleared, so another render may already
      /// be running by then.
      /// </summary>
      private bool GenerateAndUploadStaticTableImage(IEnumerable<Copy> newCopies, bool force)
      {
         QueueCopies(newCopies);
         if (IsGeneratingImage && !force)
            return false;

         BeginGeneratingImage();

         foreach (var copy in DequeueCopies())
         {
            // A copy already in the list keeps its original entry and number.
            if(!_displayedCopies.Any(c => c.Copy == copy))
               _displayedCopies.Add(new NumberedCopy(copy));
         }

         bool success;
         double minRemainingX, maxCompletedX;
         try
         {
            success = GenerateImage(out minRemainingX, out maxCompletedX);
         }
         finally
         {
            DoneGeneratingImage();
         }
         
         if (success)
            success = UploadImage(minRemainingX, maxCompletedX);

         return success;
      }

      /// <summary>
      /// Uploads with a remaining limit of 0 and a completed limit of Double.MaxValue, the same
      /// values GenerateImage reports when nothing is remaining or completed.
      /// </summary>
      public bool GenerateAndUploadConveyorImage(Point2d jobStartPoint, double xPosition, double frameWidth, ConcurrentList<NumberedCopyId> completedCopies)
      {
         var success = GenerateConveyorImage(jobStartPoint, xPosition, frameWidth, completedCopies);
         if(success)
            success = UploadImage(0, Double.MaxValue);

         return success;
      }

      /// <summary>
      /// Unlike the static path, this neither checks nor waits on the busy flag and does not use
      /// the queue. Copy numbers come from the caller's NumberedCopyId entries, and ids not in the
      /// nest are ignored.
      /// </summary>
      public bool GenerateConveyorImage(Point2d jobStartPoint, double xPosition, double frameWidth, ConcurrentList<NumberedCopyId> completedCopies)
      {
         BeginGeneratingImage();

         foreach (var completedCopy in completedCopies)
         {
            var copy = Project.CurrentNest.Copies.FirstOrDefault(c => c.Id == completedCopy.Id);
            if (copy != null && !_displayedCopies.Any(c => c.Copy == copy))
               _displayedCopies.Add(new NumberedCopy(copy, completedCopy.Number));
         }

         // These must be set before GenerateImage, because GetImageInfo reads _xPosition and the
         // conveyor filters read _frameWidth.
         _jobStartPoint = jobStartPoint;
         _xPosition = xPosition;
         _frameWidth = frameWidth;
         bool success;
         try
         {
            success = GenerateImage(out _, out _);
         }
         finally
         {
            DoneGeneratingImage();
         }

         return success;
      }

      /// <summary>
      /// Keeps the completed bounds with the largest MaxXBounds. For example, if the current
      /// maximum is 120, a copy reaching 150 replaces it and one reaching 100 does not. An id not
      /// in the remaining list leaves everything unchanged.
      /// </summary>
      private void UpdateCopyBounds(Guid completedCopyId, bool remove)
      {
         var completedBounds = _remainingCopyBounds.Find(b => b.CopyId == completedCopyId);
         if(remove)
            _remainingCopyBounds.Remove(completedCopyId);

         if(completedBounds != null)
         {
            if (_maxCompletedCopyBounds == null || _maxCompletedCopyBounds.MaxXBounds < completedBounds.MaxXBounds)
               _maxCompletedCopyBounds = completedBounds;
         }
      }

      /// <summary>
      /// A null image counts as a failed save. The rotation setting decides which save path writes
      /// the file.
      /// </summary>
      private bool SaveImage(System.Windows.Media.ImageSource imageSource)
      {
         if (imageSource is null)
            return false;

         if (!IsRotated)
            return SaveNonRotatedImage(imageSource);

         return SaveRotatedImage(imageSource);
      }

      /// <summary>
      /// Encodes the bitmap as PNG and overwrites ImagePath with no sharing. Any exception is
      /// reported as false rather than thrown.
      /// </summary>
      private bool SaveNonRotatedImage(System.Windows.Media.ImageSource imageSource)
      {
         try
         {
            var png = new WPngBitmapEncoder();
            png.Frames.Add(WBitmapFrame.Create((WBitmapSource) imageSource));
            lock (_imageSavingLock)
            {
               using (var result = FileUtilities.CallabexOpenStream(ImagePath, CFileMode.Create, CFileAccess.ReadWrite, CFileShare.None))
                  png.Save(result.Stream);
            }

            return true;
         }
         catch
         {
            return false;
         }
      }

      private bool SaveRotatedImage(System.Windows.Media.ImageSource imageSource)
      {
         try
         {
            // RenderToBitmapGenerator has a bug which gives us the flipped image. We use this workaround to correct the orientation.
            var png = new WPngBitmapEncoder();
            png.Frames.Add(WBitmapFrame.Create((WBitmapSource)imageSource));
            var stream = new MemoryStream();
            png.Save(stream);
            // The PNG is round-tripped through System.Drawing so it can be turned 270 degrees
            // before being written to ImagePath.
            var img = DImage.FromStream(stream);
            img.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);

            lock (_imageSavingLock)
            {
               using (var result = FileUtilities.CallabexOpenStream(ImagePath, CFileMode.Create, CFileAccess.ReadWrite, CFileShare.None))
                  img.Save(result.Stream, DImageFormat.Png);
            }

            return true;
         }
         catch
         {
            return false;
         }
      }

      /// <summary>
      /// When rotated, width and height are swapped so the bitmap matches the rotated projector
      /// layout.
      /// </summary>
      private RenderToBitmapGenerator GetBitmapGenerator()
      {
         if (IsRotated)
            return new RenderToBitmapGenerator(new SSize2(ProjectorController.ProjectorImageInfo.YResolution, ProjectorController.ProjectorImageInfo.XResolution));

         return new RenderToBitmapGenerator(new SSize2(ProjectorController.ProjectorImageInfo.XResolution, ProjectorController.ProjectorImageInfo.YResolution));
      }

      /// <summary>
      /// Maps the machine-side edges onto the image's left, right, top and bottom edges. When
      /// rotated, machine X runs along the image's vertical axis.
      /// </summary>
      private float GetLeftEdge(ImageInfoContainer container)
      {
         if (!IsRotated)
            return container.ImageLeftEdge;
         return container.ImageBottomEdge;
      }

      private float GetRightEdge(ImageInfoContainer container)
      {
         if (!IsRotated)
            return container.ImageRightEdge;
         return container.ImageTopEdge;
      }

      private float GetTopEdge(ImageInfoContainer container)
      {
         if (!IsRotated)
            return container.ImageTopEdge;
         return container.ImageLeftEdge;
      }

      private float GetBottomEdge(ImageInfoContainer container)
      {
         if (!IsRotated)
            return container.ImageBottomEdge;
         return container.ImageRightEdge;
      }

      /// <summary>
      /// Without rotation, X spans from _xPosition + TopLeft.X to _xPosition + BottomRight.X, and
      /// XPpi is display width in pixels divided by ImageLength. For example, 1920 px over a length
      /// of 960 gives 2 pixels per unit. With rotation, the X range uses BottomLeft and TopRight
      /// and the pixel ratios are taken from the display height and width instead.
      /// </summary>
      private ImageInfoContainer GetImageInfo()
      {
         // Image bounds in machine coords
         float left, right, top, bottom;

         // Ppi scalers
         float xPpi, yPpi;

         // Get image bounds and ppi
         if (IsRotated)
         {
            bottom = (float) (_xPosition + ProjectorController.ProjectorImageInfo.BottomLeft.X);
            top = (float)(_xPosition + ProjectorController.ProjectorImageInfo.TopRight.X);
            left = (float) ProjectorController.ProjectorImageInfo.TopLeft.Y;
            right = (float) ProjectorController.ProjectorImageInfo.BottomRight.Y;
            xPpi = (float) (ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Height / ProjectorController.ProjectorImageInfo.ImageLength);
            yPpi = (float) (ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Width / ProjectorController.ProjectorImageInfo.ImageHeight);
         }
         else
         {
            bottom = (float) ProjectorController.ProjectorImageInfo.BottomRight.Y;
            top = (float) ProjectorController.ProjectorImageInfo.TopRight.Y;
            left = (float) (_xPosition + ProjectorController.ProjectorImageInfo.TopLeft.X);
            right = (float) (_xPosition + ProjectorController.ProjectorImageInfo.BottomRight.X);
            xPpi = (float) (ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Width / ProjectorController.ProjectorImageInfo.ImageLength);
            yPpi = (float) (ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Height / ProjectorController.ProjectorImageInfo.ImageHeight);
         }

         return new ImageInfoContainer(bottom, top, left, right, xPpi, yPpi);
      }

      /// <summary>
      /// A black filled rectangle covering the whole image area in machine coordinates, drawn at
      /// the Material z-order.
      /// </summary>
      private RenderDescription GetBackgroundDescription(ImageInfoContainer container, BrushMap <object> brushMap)
      {
         return new RenderDescription(new RectangleElement(new SRectangleF(
            GetLeftEdge(container),
            GetBottomEdge(container),
            GetRightEdge(container) - GetLeftEdge(container),
            GetTopEdge(container) - GetBottomEdge(container)),
            SMatrix3x2.Identity,
            brushMap[BackgroundBrushKey], 
            -1, 
            BasicElementFlags.None,
            GeometryDrawMethod.Filled, 
            1.0f, 
            false))
         {
            ZOrder = ProjectRenderingZOrders.Material
         };
      }

      private IEnumerable<RenderDescription> GetRenderDescriptions(ImageInfoContainer container, BrushMap<object> brushMap, RenderTarget renderTarget)
      {
         if(!IsConveyor)
            return GetStaticTableRenderDescriptions(container, brushMap, renderTarget);

         return GetConveyorRenderDescriptions(container, brushMap, renderTarget);
      }

      /// <summary>
      /// A copy is skipped when it has not completed (if required), has no remaining bounds, or
      /// ends past the frame's right side. It is also skipped when it starts past the current
      /// minimum remaining X, or lies entirely outside the image's left or right edges. A copy that
      /// passes is recorded as completed without being removed from the remaining list.
      /// </summary>
      private IEnumerable<RenderDescription> GetConveyorRenderDescriptions(ImageInfoContainer container, BrushMap<object> brushMap, RenderTarget renderTarget)
      {
         foreach (var copy in Project.CurrentNest.Copies)
         {
            var displayedCopy = _displayedCopies.FirstOrDefault(c => c.Copy == copy);
            if (OnlyRenderCompletedCopies && displayedCopy is null)
               continue;

            var bounds = _remainingCopyBounds.Find(b => b.CopyId == copy.Id);
            if (bounds is null)
               continue;

            // A frame width of 0 or less turns off the frame-width check.
            if (_frameWidth > 0 && bounds.MaxXBounds > _xPosition + _frameWidth)
               continue;

            if (bounds.MinXBounds > GetMinRemainingCopyXPosition())
               continue;

            if (bounds.MaxXBounds < GetLeftEdge(container))
               continue;

            if (bounds.MinXBounds > GetRightEdge(container))
               continue;

            UpdateCopyBounds(copy.Id, false);

            var copyDescriptions = GetCopyDescriptions(copy, brushMap, renderTarget, out var pickupText);
            foreach (var copyDescription in copyDescriptions)
               yield return copyDescription;

            if (_settings.ShowProjectionLabel)
            {
               // The copy's number replaces the pickup text only when a label printer can be used
               // and the copy carries a displayable number.
               if (_labelPrintingPlottingDataSource.CanUseLabelPrinter() && displayedCopy != null && displayedCopy.CanDisplayNumber)
                  yield return GetTextDescription(container, brushMap, copy, displayedCopy.Number.ToString());
               else
                  yield return GetTextDescription(container, brushMap, copy, pickupText);
            }
         }

         // The caution bar is always drawn in conveyor mode, at _xPosition plus the job start and
         // tool offset.
         yield return GetWarningLineDescription(container, brushMap);
      }

      /// <summary>
      /// Draws each displayed copy with an optional pickup label. The caution bar is drawn only
      /// while some copy is still remaining.
      /// </summary>
      private IEnumerable<RenderDescription> GetStaticTableRenderDescriptions(ImageInfoContainer container, BrushMap<object> brushMap, RenderTarget renderTarget)
      {
         foreach (var copy in Project.CurrentNest.Copies)
         {
            if (OnlyRenderCompletedCopies && _displayedCopies.All(c => c.Copy != copy))
               continue;

            var copyDescriptions = GetCopyDescriptions(copy, brushMap, renderTarget, out var pickupText);
            foreach (var copyDescription in copyDescriptions) 
               yield return copyDescription;

            if (_settings.ShowProjectionLabel)
               yield return GetTextDescription(container, brushMap, copy, pickupText);
         }

         if (_remainingCopyBounds.Count > 0)
            yield return GetWarningLineDescription(container, brushMap);
      }

      /// <summary>
      /// The label is centred on the copy's location offset by the job start. On the conveyor it is
      /// turned a quarter turn clockwise. If its background sticks out past one image edge, it is
      /// rebuilt shifted back inside along X. For example, with the left edge at 0 and the text's
      /// left at -3, it moves +3. Only one side is corrected, and Y is never adjusted.
      /// </summary>
      private RenderDescription GetTextDescription(ImageInfoContainer container, BrushMap<object> brushMap, Copy copy, string pickupText)
      {
         var transform = SMatrix3x2.Translation((_jobStartPoint + copy.Location).ToVector2());
         var localTransform = IsConveyor ? SMatrix3x2.Rotation(-(float) (Math.PI * 0.5)) : SMatrix3x2.Identity;
         var pickupTextElement = CreateTextElement(pickupText, transform, localTransform, brushMap);
         var textBounds = pickupTextElement.BoundsWithBackground;
         var left = GetLeftEdge(container);
         var right = GetRightEdge(container);

         if (textBounds.Left < left)
         {
            var newTransform = transform * SMatrix3x2.Translation(left - textBounds.Left, 0.0f);
            pickupTextElement = CreateTextElement(pickupText, newTransform, localTransform, brushMap);
         }
         else if (textBounds.Right > right)
         {
            var newTransform = transform * SMatrix3x2.Translation(right - textBounds.Right, 0.0f);
            pickupTextElement = CreateTextElement(pickupText, newTransform, localTransform, brushMap);
         }

         return new RenderDescription(pickupTextElement)
         {
            ZOrder = ProjectRenderingZOrders.PatternLabel
         };
      }

      /// <summary>
      /// Bold white text on the half-transparent black background brush, centred both ways on the
      /// transform's origin.
      /// </summary>
      private TextElement CreateTextElement(string pickupText, SMatrix3x2 transform, SMatrix3x2 localTransform, BrushMap<object> brushMap)
      {
         return new TextElement(null, 
            transform, 
            pickupText, 
            PickupFontName, 
            PickupFontSize,
            brushMap[TextBrushKey], 
            BasicElementFlags.None, 
            fontWeight: FontWeight.Bold, 
            horizontalAlignment: TextElementHorizontalAlignment.Center,
            verticalAlignment: TextElementVerticalAlignment.Center, 
            localTransform: localTransform)
         {
            BackgroundFlags = TextElementBackgroundFlags.Filled,
            BackgroundFillBrush = brushMap[TextBackgroundBrushKey]
         };
      }

      /// <summary>
      /// Moves the image's left and bottom edges to the origin, then scales by the pixels-per-unit
      /// values with Y negated, because bitmap Y grows downward while machine Y grows upward.
      /// Finally it offsets into the display rectangle, using YResolution minus the rectangle's
      /// bottom as the X offset when rotated.
      /// </summary>
      private View GetView(ImageInfoContainer container)
      {
         var imageTransform = SMatrix3x2.Translation(-GetLeftEdge(container), -GetBottomEdge(container)) * SMatrix3x2.Scaling(container.XPpi, -container.YPpi);
         if (IsRotated)
         {
            var offset = ProjectorController.ProjectorImageInfo.YResolution - ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Bottom;
            imageTransform *= SMatrix3x2.Translation(offset, ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Right);
         }
         else
         {
            imageTransform *= SMatrix3x2.Translation(ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Left, ProjectorController.ProjectorImageInfo.ImageDisplayRectangle.Bottom);
         }

         return new View(imageTransform, WindowScaleManager.CurrentDpiScale, PickupFontSize, true);
      }

      /// <summary>
      /// Private object instances act as keys, so these fixed brushes cannot collide with the
      /// pickup-text strings or persistent ids used as keys for copy fill brushes.
      /// </summary>
      private static readonly object TextBrushKey = new object();
      private static readonly object BackgroundBrushKey = new object();
      private static readonly object TextBackgroundBrushKey = new object();
      private static readonly object CautionLineBrushKey = new object();
      private static readonly object HideFillBrushKey = new object();
      private static readonly object HideBorderBrushKey = new object();

      private bool IsGeneratingImage
      {
         get
         {
            lock (_imageGenerationLock) 
               return _isGeneratingImage;
         }
      }

      /// <summary>
      /// The wait handle is reset before the flag is raised, and signalled only after the flag is
      /// lowered.
      /// </summary>
      private void BeginGeneratingImage()
      {
         _generationWaitHandle.Reset();
         lock (_imageGenerationLock) 
            _isGeneratingImage = true;
      }

      private void DoneGeneratingImage()
      {
         lock (_imageGenerationLock) 
            _isGeneratingImage = false;

         _generationWaitHandle.Set();
      }

      private void QueueCopies(IEnumerable<Copy> copies)
      {
         lock (_queueCopyLock)
            _queuedCopies.AddRange(copies);
      }

      /// <summary>
      /// Copies the queue and clears it under one lock, so copies queued during a render wait for
      /// the next one instead of being lost.
      /// </summary>
      private IEnumerable<Copy> DequeueCopies()
      {
         lock (_queueCopyLock)
         {
            var result = new List<Copy>(_queuedCopies);
            _queuedCopies.Clear();
            return result;
         }
      }

      /// <summary>
      /// Runs only when the debug tools allow archiving. A failure to create the archive folder
      /// ends the attempt silently. The archive name is the project file name plus a timestamp to
      /// hundredths of a second, and an existing file with that name is overwritten.
      /// </summary>
      private void TryCopyImageToArchive()
      {
         if (!ProjectorDebugTools.CanArchiveImages(ImagePath))
            return;

         lock (_imageSavingLock)
         {
            if (!Directory.Exists(Constants.ProjectionImageArchivePath))
            {
               try
               {
                  CommonFolderAccess.CreateAppDataFolder(Constants.ProjectionImageArchivePath);
               }
               catch (Exception)
               {
                  // No point in logging as it is done in every projection for debugging purposes
                  return;
               }
            }

            var fileName = Path.GetFileNameWithoutExtension(_projectDefinition.FileSource.FileName) + DateTime.Now.ToString(" yyyy-MM-dd-THH_mm_ss_ff") + ".png";
            var destination = Path.Combine(Constants.ProjectionImageArchivePath, fileName);

            FileUtilities.CopyFile(ImagePath, destination, true);
         }
      }

      /// <summary>
      /// Adds a brush only for a new key and returns the stored index. Copies sharing a key
      /// therefore share the first colour seen. For example, two copies with the same pickup text
      /// but different fill colours both use the first copy's colour.
      /// </summary>
      private int AddBrush(object key, WColor color, BrushMap<object> brushMap, RenderTarget renderTarget)
      {
         if (!brushMap.ContainsKey(key))
         {
            _brushes.Add(color.ToSolidColorBrush(renderTarget));
            brushMap.Add(key, _brushes.Count - 1);
         }

         return brushMap[key];
      }


      private IEnumerable<RenderDescription> GetCopyDescriptions(Copy copy, BrushMap<object> brushMap, RenderTarget renderTarget, out string pickupText)
      {
         // The order matters: scale the perimeter first, then apply the copy's placement
         // transform, then shift by the job start point.
         var transform = SMatrix3x2.Scaling(PerimeterScaling, PerimeterScaling) * PatternBaseVisualBuilder.GetTransform(copy) *  SMatrix3x2.Translation(_jobStartPoint.ToVector2());
         var perimeterFillColorBrushIndex = GetCopyFillColorIndex(copy, brushMap, renderTarget, out pickupText);

         // Box copies are drawn from their nesting box perimeter. Every other copy uses the
         // perimeter cached by Reset.
         if (copy.PerimeterType == PerimeterType.Box)
            return VisualBuilder.BuildBoxPerimeterRenderDescriptions(copy.Source.GetNestingBoxPerimeter(), perimeterFillColorBrushIndex, -1, transform);

         if (!_copyPerimeters.ContainsKey(copy))
            System.Diagnostics.Debugger.Break();

         return VisualBuilder.BuildPerimeterRenderDescriptions(_copyPerimeters[copy], perimeterFillColorBrushIndex, -1, false, transform);
      }

      /// <summary>
      /// A bar 2 units wide whose right side sits at the minimum remaining X, spanning the full
      /// image height in machine units.
      /// </summary>
      private RenderDescription GetWarningLineDescription(ImageInfoContainer container, BrushMap<object> brushMap)
      {
         float bottom = GetBottomEdge(container);
         float height = GetTopEdge(container) - bottom;
         return new RenderDescription(new RectangleElement(
            new SRectangleF((float) GetMinRemainingCopyXPosition() - 2, bottom, 2, height),
            SMatrix3x2.Identity,
            brushMap[CautionLineBrushKey],
            -1,
            BasicElementFlags.None,
            GeometryDrawMethod.Filled,
            1.0f,
            false))
         {
            ZOrder = ProjectRenderingZOrders.PatternPerimeterMask
         };
      }

      /// <summary>
      /// Conveyor mode uses _xPosition. Static mode uses the leftmost remaining MinXBounds, or 0
      /// when none remain. The job start X and maximum tool offset are then added. For example, a
      /// MinXBounds of 50, start X of 10 and offset of 5 give 65.
      /// </summary>
      private double GetMinRemainingCopyXPosition()
      {
         var minRemaining = IsConveyor ? _xPosition : _remainingCopyBounds.Count > 0 ? _remainingCopyBounds[0].MinXBounds : 0;
         return minRemaining + _jobStartPoint.X + ProjectorController.ProjectorImageInfo.MaxToolOffsetX;
      }

      /// <summary>
      /// Double.MaxValue stands for "no completed copy" and is passed through to the upload.
      /// </summary>
      private double GetMaxCompletedCopyXPosition()
      {
         if (_maxCompletedCopyBounds != null)
            return _maxCompletedCopyBounds.MaxXBounds + _jobStartPoint.X + ProjectorController.ProjectorImageInfo.MaxToolOffsetX;

         return Double.MaxValue;
      }

      /// <summary>
      /// ProjectionUtilities sets fillType through ref while producing the pickup text, and that
      /// type picks both the brush key and the colour. Copy, BinId and Group types are keyed by
      /// pickup text; OrderId is keyed by the source's persistent id.
      /// </summary>
      private int GetCopyFillColorIndex(Copy copy, BrushMap<object> brushMap, RenderTarget renderTarget, out string pickupText)
      {
         var defaultColor = WColors.White;

         WColor GetCopyFillColor()
         {
            switch (copy.Source.CopyFillColorStyle)
            {
               case CopyFillColorStyle.None:
                  return defaultColor;

               case CopyFillColorStyle.Custom:
                  return copy.Source.CopyFillColor.Color;

               case CopyFillColorStyle.Grade:
                  return copy.Source.ExtendedPatternProperties.GetProperty<PatternGradeProperty>()?.Grade.Color.Color ?? defaultColor;

               case CopyFillColorStyle.Group:
                  return Project.PatternGroups.TryGetValue(copy.Source.Group, out var group) ? group.Color.Color : defaultColor;

               default:
                  // A fill style outside the four handled values throws instead of defaulting.
                  throw new ArgumentOutOfRangeException();
            }
         }

         // Get pickup text and fill color
         ProjectionFillColorType fillType = default;
         object brushKey;

         pickupText = ProjectionUtilities.PickupGroupText(copy.Source, _placementGroups, _settings, ref fillType);

         WColor fillColor;

         switch (fillType)
         {
            case ProjectionFillColorType.Copy:
            case ProjectionFillColorType.BinId:
               fillColor = GetCopyFillColor();
               brushKey = pickupText;
               break;

            case ProjectionFillColorType.Group:
               brushKey = pickupText;
               fillColor = Project.PatternGroups[copy.Source.Group].Color.Color;
               break;

            case ProjectionFillColorType.OrderId:
               brushKey = copy.Source.PersistentId;
               fillColor = GetCopyFillColor();
               break;

            default:
               throw new ArgumentOutOfRangeException(nameof(fillType), fillType, null);
         }

         // Transparent and black fills would vanish on the black background, so they become white.
         if (fillColor == WColors.Transparent || fillColor == WColors.Black)
            fillColor = defaultColor;

         // Any transparency is dropped. For example, ARGB (128, 255, 0, 0) becomes opaque (255, 0,
         // 0).
         if (fillColor.A < 255)
            fillColor = WColor.FromRgb(fillColor.R, fillColor.G, fillColor.B);

         return AddBrush(brushKey, fillColor, brushMap, renderTarget);
      }

      /// <summary>
      /// Static mode computes the image bounds once and keeps them; conveyor mode recomputes them.
      /// The fixed brushes are registered before copy brushes, because the render descriptions
      /// refer to brushes by index in _brushes. After rendering, the descriptions and brushes are
      /// disposed before the image is saved, archived and its X limits reported.
      /// </summary>
      private bool GenerateImage(out double minRemainingX, out double maxCompletedX)
      {
         if (_currentContainer == null || IsConveyor)
            _currentContainer = GetImageInfo();

         System.Windows.Media.ImageSource writeableBitmapSource;

         using (var renderToBitmapGenerator = GetBitmapGenerator())
         {
            var renderTarget = renderToBitmapGenerator.RenderTarget;
            var brushMap = new BrushMap<object>();
            AddBrush(BackgroundBrushKey, WColors.Black, brushMap, renderTarget);
            AddBrush(TextBackgroundBrushKey, WColor.FromArgb(128, 0, 0, 0), brushMap, renderTarget);
            AddBrush(TextBrushKey, WColors.White, brushMap, renderTarget);
            AddBrush(CautionLineBrushKey, WColors.OrangeRed, brushMap, renderTarget);
            AddBrush(HideFillBrushKey, _settings.HideProjectionColor, brushMap, renderTarget);
            AddBrush(HideBorderBrushKey, _settings.HideBorderProjectionColor, brushMap, renderTarget);

            var renderDescriptions = new RenderDescriptions
            {
               GetBackgroundDescription(_currentContainer, brushMap)
            };

            renderDescriptions.AddRange(GetRenderDescriptions(_currentContainer, brushMap, renderTarget));

            if (Project.CurrentNest.HidePerimeter != null)
            {
               var geometry = PolylineBuilder.Make(Project.CurrentNest.HidePerimeter);

               // The hide area is filled only when no copies are displayed. Its 3-unit outline is
               // drawn whenever the nest has a hide perimeter.
               if (!_displayedCopies.Any())
               {
                  renderDescriptions.Add(new RenderDescription(new GeometryElement(geometry,
                        brushMap[HideFillBrushKey],
                        BasicElementFlags.None,
                        GeometryDrawMethod.Filled,
                        1.0F,
                        GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
                  {
                     ZOrder = ProjectRenderingZOrders.HidePerimeter
                  });
               }

               renderDescriptions.Add(new RenderDescription(new GeometryElement(geometry,
                     brushMap[HideBorderBrushKey],
                     BasicElementFlags.None,
                     GeometryDrawMethod.Stroked,
                     3.0F,
                     GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
               {
                  ZOrder = ProjectRenderingZOrders.HidePerimeter
               });
            }

            var view = GetView(_currentContainer);

            writeableBitmapSource = renderToBitmapGenerator.GetImage(SRectangleF.Empty, renderDescriptions, _brushes, null, null, null, view);

            // They are not disposed in order to maintain performance, so we do it ourselves here
            foreach (var description in renderDescriptions)
               description.DisposeUnsafe();

            renderDescriptions.Clear();

            foreach (var brush in _brushes)
               brush.Dispose();

            _brushes.Clear();
         }

         var success = SaveImage(writeableBitmapSource);

         // On a failed save the limits fall back to 0 and Double.MaxValue, although callers upload
         // only after a successful save.
         minRemainingX = success ? GetMinRemainingCopyXPosition() : 0;
         maxCompletedX = success ? GetMaxCompletedCopyXPosition() : Double.MaxValue;

         if (success)
            TryCopyImageToArchive();

         return success;
      }

      /// <summary>
      /// Converts the machine X limits to pixel columns with the cached XPpi. For example, 65 units
      /// at 2 pixels per unit gives column 130. If the image file is missing, the projector is set
      /// to black instead. _currentContainer must already exist, so a GenerateImage call must come
      /// first.
      /// </summary>
      private bool UploadImage(double minRemainingX, double maxCompletedX)
      {
         bool success;
         lock (_imageSavingLock)
         {
            var pixelRemainingX = (int)(minRemainingX * _currentContainer.XPpi);
            var pixelCompletedX = (int)(maxCompletedX * _currentContainer.XPpi);

            success = File.Exists(ImagePath) ?
               ProjectorController.UploadImage(ImagePath, pixelRemainingX, pixelCompletedX) :
               ProjectorController.SetProjectorImageToBlack();
         }

         return success;
      }
   }
}
