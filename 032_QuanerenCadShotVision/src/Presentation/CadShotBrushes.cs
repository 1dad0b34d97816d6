/*
 * Builds the CadShot editor's canvas brushes in two maps: one keyed by marker objects
 * (transparent, spatial grid line, paint cursor) and one keyed by colour (the mark, notch and
 * paint colours from user settings plus white, black and red). The constructor hands the canvas to
 * the inherited Build, and the two overrides supply the maps. Theme resources and settings are
 * read through the canvas dispatcher, and each resulting brush is then registered on the canvas
 * with AddBrush.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Quaneren.CadShotVision.Settings;
using CadShotResourceKeys = Quaneren.CadShotVision.Themes.AssetResourceKeys;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Imaging;

namespace Quaneren.CadShotVision.Presentation {
    /// <summary>
    /// A set of <see cref="CadShotVision" />-specific brushes for the application. This should only be instantiated once per
    /// application.
    /// </summary>
    public class CadShotBrushes : EditorBrushes {
        /// <summary>
        /// Initializes a new <see cref="CadShotBrushes" />.
        /// </summary>
        /// <param name="canvas">
        /// The canvas on which the brushes are used.
        /// </param>
        public CadShotBrushes( Canvas canvas ) {
            Build( canvas );
        }
        /// <summary>
        /// Retrieves the <see cref="EditorBrushes" /> from application resources
        /// </summary>
        /// <param name="canvas">
        /// The canvas to use.
        /// </param>
        /// <returns>
        /// A map of brush key to brush.
        /// </returns>
        public static Dictionary< object, Brush > GetCommonBrushesFromResources( Canvas canvas ) {
            // Only these two keys are produced here, and AddCommonBrushes indexes this dictionary
            // by exactly them, so removing or renaming an entry makes that indexer throw
            // KeyNotFoundException.
            return new Dictionary< object, Brush > {
                                                    {
                                                        EditorBrush.SpatialGridLine,
                                                        GetResourceBrush(canvas,
                                                                         AssetResourceKeys.ProjectBrushSpatialGridLine,
                                                                         Brushes.LightGray )
                                                    }, {
                                                           CadShotBrush.PaintCursor,
                                                           GetResourceBrush( canvas,
                                                                             CadShotResourceKeys.PaintToolCursor,
                                                                             Brushes.Black )
                                                       }
                                                };
        }
        /// <inheritdoc />
        protected override BrushMap< object > AddCommonBrushes( Canvas canvas ) {
            // Dispatcher.Invoke runs the lookup synchronously on the canvas's dispatcher thread
            // and blocks until it returns, so this override can be called from another thread.
            var commonBrushes = canvas.Dispatcher.Invoke( () => GetCommonBrushesFromResources( canvas ) );

            // Transparent is created straight from a colour, with no resource lookup; the other
            // two entries reuse the resolved brushes so that theme resources can change them.
            var brushMap = new BrushMap< object > {
                                                      {
                                                          EditorBrush.Transparent, canvas.AddBrush( Colors.Transparent )
                                                      }, {
                                                             EditorBrush.SpatialGridLine,
                                                             canvas.AddBrush(
                                                                 commonBrushes[
                                                                     EditorBrush.SpatialGridLine ] )
                                                         }, {
                                                             CadShotBrush.PaintCursor,
                                                             canvas.AddBrush( commonBrushes[ CadShotBrush.PaintCursor ]
                                                                                  )
                                                         }
                                                  };
            return brushMap;
        }
        /// <inheritdoc />
        protected override BrushMap< Color > AddUserBrushes( Canvas canvas ) {
            // Settings are fetched through the dispatcher in the same way as the resources above,
            // before any brush is added.
            var settings = canvas.Dispatcher.Invoke( () => Settings.Settings.Default );
            var brushMap = new BrushMap< Color >();
            TryAddBrush( brushMap, settings.PatternMarkColor, canvas );
            TryAddBrush( brushMap, settings.HoleMarkColor, canvas );
            TryAddBrush( brushMap, settings.TableMarkColor, canvas );
            TryAddBrush( brushMap, settings.NotchColor, canvas );
            TryAddBrush( brushMap, settings.SelectedPaintColor, canvas );

            // These three colours are requested whatever the settings contain, so brushes for
            // white, black and red are always asked for, even if a setting already uses one of
            // them.
            TryAddBrush( brushMap, Colors.White, canvas );
            TryAddBrush( brushMap, Colors.Black, canvas );
            TryAddBrush( brushMap, Colors.Red, canvas );

            return brushMap;
        }
    }
}
