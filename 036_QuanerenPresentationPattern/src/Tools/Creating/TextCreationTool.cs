/*
 * Places text elements on the pattern canvas and edits their text, height, rotation and font
 * settings through bindable properties. The constructor copies the persisted tool settings into
 * fields, and Cleanup writes them back, so the next instance starts where this one stopped. Each
 * setter clamps its value and calls BuildPreviewVisual. That method renders BuildEntities(false)
 * at the origin and positions the result with GetTransform. Mouse, snapping and axis-drag handlers
 * route the pointer through SetCenterPoint, which usually only moves the existing preview.
 * ExitCreation, reached by clicking or by Accept, builds the placed entities with
 * BuildEntities(true) and adds them to the editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class TextCreationTool : CreationTool
  {
    /// <summary>
    /// Height in effect before SetCenterPoint adopted a layout height near an entity with a seam;
    /// zero means there is nothing to restore.
    /// </summary>
    private double _restoreHeight;
    /// <summary>
    /// Set when keyboard focus arrives while a mouse button is held, so that the FocusPanelContent
    /// call from that same click is skipped once.
    /// </summary>
    private bool _ignoreFocusingPanelContentOnce;
    private TextCreationToolSettings _settings;
    private string _text;
    /// <summary>
    /// Center of the text in canvas coordinates; SetCenterPoint is the only code that changes it.
    /// </summary>
    private double _centerX;
    private double _centerY;
    private double _height;
    /// <summary>
    /// Passed to Matrix3x2.Rotation in GetTransform, so it is in radians.
    /// </summary>
    private double _rotation;
    private bool _tangentToElement;
    private bool _isUsingSystemFont;
    private string _fontFamilyName;
    /// <summary>
    /// Kept between 36 and 100000 by the FontSize setter.
    /// </summary>
    private float _fontSize;
    private FontStyle _fontStyle;
    private double _fontScaleX;
    private double _fontScaleY;
    private bool _isCreatingCharacterElements;
    private bool _isRotatingCharacterElementsByCentroid;
    private bool _isClearingTextOnCreation;
    /// <summary>
    /// Preview render descriptions currently on the canvas; BuildPreviewVisual swaps them out and
    /// Cleanup removes them.
    /// </summary>
    private readonly List<RenderDescription> _previewRenderDescriptions = new List<RenderDescription>();

    public TextCreationTool(IEditor editor)
      : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/texts?section=text")
    {
      // Left mouse-down, alone or with Ctrl or Shift, routes to FocusPanelContent.
      ProfileManager.AddProfiles((IEnumerable<Profile>) this.FocusPanelContentProfiles, new System.Action<ProfileData>(this.FocusPanelContent));
      // With clearing on, the tool starts with blank text, so the preview shows the placeholder
      // box from BuildEntities.
      this._text = this.Settings.IsClearingTextOnCreation ? string.Empty : this.Settings.Text;
      this._height = this.Settings.Height;
      // In tangent mode, SetCenterPoint takes the rotation from the guide line, so the stored
      // rotation is not used; Cleanup likewise writes the rotation back only when not tangent.
      this._rotation = this.Settings.TangentToElement ? 0.0 : this.Settings.Rotation;
      this._tangentToElement = this.Settings.TangentToElement;
      this._isUsingSystemFont = this.Settings.IsUsingSystemFont;
      this._fontFamilyName = this.Settings.FontFamilyName;
      this._fontSize = this.Settings.FontSize;
      this._fontStyle = this.Settings.FontStyle;
      this._fontScaleX = this.Settings.FontScaleX;
      this._fontScaleY = this.Settings.FontScaleY;
      this._isCreatingCharacterElements = this.Settings.IsCreatingCharacterElements;
      this._isRotatingCharacterElementsByCentroid = this.Settings.IsRotatingCharacterElementsByCentroid;
      this._isClearingTextOnCreation = this.Settings.IsClearingTextOnCreation;
      this._isAutomaticallyClosing = this.Settings.IsAutomaticallyClosing;
      // The plotting tools offered depend on the entity type that will be created: TextEntity for
      // the built-in font, FontEntity for system fonts.
      this.GetAvailablePlottingTools(!this.Settings.IsUsingSystemFont ? typeof (TextEntity) : typeof (FontEntity), this.SettingsSource.PatternEditorSettings.LastTextEntityPlottingToolReference);
      // The preview stays hidden while the mouse is outside the view; UpdateCreation makes it
      // visible again on the next update.
      this.BuildPreviewVisual(this.View.IsMouseOver);
      if (this.View.IsMouseOver)
        this.SetCenterPoint(this.InputEventManager.TrackedCanvasPoint.ToPoint2d());
      // Continuous rendering stays on while the tool is active and is switched off in Cleanup.
      this.Canvas.EnableContinuousRendering(true);
      this.IsCreating = true;
    }

    public override void Cleanup()
    {
      // Leaves the axis-drag and snapping states first, so that no guide or snap visual outlives
      // the tool.
      if (this.CurrentState is AxisDrag)
      {
        this.RemoveAxisGuideVisual();
        this.Idle();
      }
      if (this.SnapController.Mode != null)
        this.SnapController.Disable(true);
      this.Canvas.EnableContinuousRendering(false);
      this.Canvas.RemoveRenderDescriptions((IEnumerable<RenderDescription>) this._previewRenderDescriptions, true);
      this.RemoveTangentGuideLine();
      // Remembers the plotting tool so the next instance can preselect it in
      // GetAvailablePlottingTools.
      this.SettingsSource.PatternEditorSettings.LastTextEntityPlottingToolReference = this.SettingsSource.ToolCollection.GetToolReference(this.SelectedPlottingTool);
      this.Settings.Text = this._text;
      this.Settings.Height = this._height;
      // A tangent-derived rotation is not persisted, which keeps the last manually set rotation
      // for the next non-tangent use.
      if (!this._tangentToElement)
        this.Settings.Rotation = this._rotation;
      this.Settings.TangentToElement = this._tangentToElement;
      this.Settings.IsUsingSystemFont = this._isUsingSystemFont;
      this.Settings.FontFamilyName = this._fontFamilyName;
      this.Settings.FontSize = this._fontSize;
      this.Settings.FontStyle = this._fontStyle;
      this.Settings.FontScaleX = this._fontScaleX;
      this.Settings.FontScaleY = this._fontScaleY;
      this.Settings.IsCreatingCharacterElements = this._isCreatingCharacterElements;
      this.Settings.IsRotatingCharacterElementsByCentroid = this._isRotatingCharacterElementsByCentroid;
      this.Settings.IsClearingTextOnCreation = this._isClearingTextOnCreation;
      this.Settings.IsAutomaticallyClosing = this.IsAutomaticallyClosing;
      base.Cleanup();
    }

    public override string Name => Quaneren.Presentation.Core.Properties.Resources.TextCreationTool;

    public override string Description => Quaneren.Presentation.Core.Properties.Resources.TextCreationToolDescription;

    public override string ImageName => "Text";

    public override Type ElementType => typeof (TextEntity);

    /// <summary>
    /// Fetched on first use and cached.
    /// </summary>
    public TextCreationToolSettings Settings => this._settings ?? (this._settings = this.GetSettings<TextCreationToolSettings>());

    public override bool IsUsingBitmapRenderingInCreation => false;

    public override bool IsUsingContinuousRenderingInCreation => true;

    public override bool PreventUndoWhenCreating => false;

    public string Text
    {
      get => this._text;
      set
      {
        this.Set<string>((Expression<Func<string>>) (() => this.Text), ref this._text, value);
        this.BuildPreviewVisual();
      }
    }

    public double CenterX
    {
      get => this._centerX;
      set => this.SetCenterPoint(new Point2d(value, this._centerY));
    }

    public double CenterY
    {
      get => this._centerY;
      set => this.SetCenterPoint(new Point2d(this._centerX, value));
    }

    public double Height
    {
      // With a system font the height is derived from the font size, e.g. FontSize 36 gives 36 /
      // 72 = 0.5.
      get => !this._isUsingSystemFont ? this._height : this._fontSize / 72f;
      set
      {
        // In system-font mode the height is read-only and changes only through FontSize.
        if (this._isUsingSystemFont)
          return;
        Layer selectedPlottingLayer = this.GetSelectedPlottingLayer();
        if (selectedPlottingLayer == (Layer) null)
        {
          // With no plotting layer, no minimum can be chosen; raising the change event without
          // storing lets bindings re-read the unchanged value.
          this.RaisePropertyChanged<double>((Expression<Func<double>>) (() => this.Height));
          return;
        }
        // The minimum is 0.0625 for a Reference process type and 0.125 otherwise, e.g. 0.05 on a
        // Reference layer becomes 0.0625.
        this.Set<double>((Expression<Func<double>>) (() => this.Height), ref this._height, Math.Max(value, this.GetPlottingTool(selectedPlottingLayer).ProcessType == ProcessType.Reference ? 0.0625 : 0.125));
        this.BuildPreviewVisual();
      }
    }

    public bool IsHeightReadOnly => this._isUsingSystemFont;

    public double Rotation
    {
      get => this._rotation;
      set
      {
        this.Set<double>((Expression<Func<double>>) (() => this.Rotation), ref this._rotation, value);
        this.BuildPreviewVisual();
      }
    }

    public bool TangentToElement
    {
      get => this._tangentToElement;
      // No preview rebuild here; the flag takes effect through SetCenterPoint and EnableSnapping.
      set => this.Set<bool>((Expression<Func<bool>>) (() => this.TangentToElement), ref this._tangentToElement, value);
    }

    public bool IsUsingSystemFont
    {
      get => this._isUsingSystemFont;
      set
      {
        this.Set<bool>((Expression<Func<bool>>) (() => this.IsUsingSystemFont), ref this._isUsingSystemFont, value);
        // Switches the offered plotting tools to the entity type of the new mode.
        this.GetAvailablePlottingTools(value ? typeof (FontEntity) : typeof (TextEntity), this.SettingsSource.PatternEditorSettings.LastTextEntityPlottingToolReference);
        if (value)
        {
          // Converts the height into a font size clamped to 36..100000 and then recomputes the
          // height from it. For example, height 0.25 gives 18, which is raised to 36, so the
          // height becomes 0.5.
          this.Set<float>((Expression<Func<float>>) (() => this.FontSize), ref this._fontSize, (float) (this._height * 72.0).MinMax(36.0, 100000.0));
          this.Set<double>((Expression<Func<double>>) (() => this.Height), ref this._height, (double) (this._fontSize / 72f));
          // The font-scale minimum depends on the font size, so both scales are clamped again
          // after the font size changes.
          this.Set<double>((Expression<Func<double>>) (() => this.FontScaleX), ref this._fontScaleX, this.GetFontScaleMinMaxed(this._fontScaleX));
          this.Set<double>((Expression<Func<double>>) (() => this.FontScaleY), ref this._fontScaleY, this.GetFontScaleMinMaxed(this._fontScaleY));
        }
        // Height and its read-only flag change in both directions of the switch, so they are
        // raised unconditionally.
        this.RaisePropertyChanged<double>((Expression<Func<double>>) (() => this.Height));
        this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsHeightReadOnly));
        this.RaisePropertyChanged<ReadOnlyCollection<Tool>>((Expression<Func<ReadOnlyCollection<Tool>>>) (() => this.AvailablePlottingTools));
        // Falls back to the first tool of the new list when no tool is selected.
        if (this.SelectedPlottingTool == null)
          this.SelectedPlottingTool = this.AvailablePlottingTools.First<Tool>();
        this.BuildPreviewVisual();
      }
    }

    public string FontFamilyName
    {
      get => this._fontFamilyName;
      set
      {
        this.Set<string>((Expression<Func<string>>) (() => this.FontFamilyName), ref this._fontFamilyName, value);
        this.BuildPreviewVisual();
      }
    }

    public float FontSize
    {
      get => this._fontSize;
      set
      {
        // Order matters here. The font size is clamped first, then the scales are re-clamped
        // against it, and then the height is synced to it. For example, 72 gives height 1.0.
        this.Set<float>((Expression<Func<float>>) (() => this.FontSize), ref this._fontSize, value.MinMax(36f, 100000f));
        this.Set<double>((Expression<Func<double>>) (() => this.FontScaleX), ref this._fontScaleX, this.GetFontScaleMinMaxed(this._fontScaleX));
        this.Set<double>((Expression<Func<double>>) (() => this.FontScaleY), ref this._fontScaleY, this.GetFontScaleMinMaxed(this._fontScaleY));
        this.Set<double>((Expression<Func<double>>) (() => this.Height), ref this._height, (double) (this._fontSize / 72f));
        this.BuildPreviewVisual();
      }
    }

    private void ChangeFontStyle(bool value, FontStyle style)
    {
      // ORs the flag in or masks it out, leaving the other style bits as they are.
      this._fontStyle = value ? this._fontStyle | style : this._fontStyle & ~style;
      // All four style properties read the same field, so each one is raised.
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsFontBold));
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsFontItalic));
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsFontUnderline));
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsFontStrikeout));
      this.BuildPreviewVisual();
    }

    public bool IsFontBold
    {
      get => this._fontStyle.HasFlag((Enum) FontStyle.Bold);
      set => this.ChangeFontStyle(value, FontStyle.Bold);
    }

    public bool IsFontItalic
    {
      get => this._fontStyle.HasFlag((Enum) FontStyle.Italic);
      set => this.ChangeFontStyle(value, FontStyle.Italic);
    }

    public bool IsFontUnderline
    {
      get => this._fontStyle.HasFlag((Enum) FontStyle.Underline);
      set => this.ChangeFontStyle(value, FontStyle.Underline);
    }

    public bool IsFontStrikeout
    {
      get => this._fontStyle.HasFlag((Enum) FontStyle.Strikeout);
      set => this.ChangeFontStyle(value, FontStyle.Strikeout);
    }

    /// <summary>
    /// The lower bound is 0.5 divided by the font size, e.g. about 0.0139 at size 36; there is no
    /// practical upper bound.
    /// </summary>
    private double GetFontScaleMinMaxed(double value) => value.MinMax(0.5 / (double) this._fontSize, double.MaxValue);

    public double FontScaleX
    {
      get => this._fontScaleX;
      set
      {
        this.Set<double>((Expression<Func<double>>) (() => this._fontScaleX), ref this._fontScaleX, this.GetFontScaleMinMaxed(value));
        this.BuildPreviewVisual();
      }
    }

    public double FontScaleY
    {
      get => this._fontScaleY;
      set
      {
        this.Set<double>((Expression<Func<double>>) (() => this._fontScaleY), ref this._fontScaleY, this.GetFontScaleMinMaxed(value));
        this.BuildPreviewVisual();
      }
    }

    public bool IsCreatingCharacterElements
    {
      get => this._isCreatingCharacterElements;
      set
      {
        this.Set<bool>((Expression<Func<bool>>) (() => this.IsCreatingCharacterElements), ref this._isCreatingCharacterElements, value);
        this.BuildPreviewVisual();
      }
    }

    public bool IsRotatingCharacterElementsByCentroid
    {
      get => this._isRotatingCharacterElementsByCentroid;
      set
      {
        this.Set<bool>((Expression<Func<bool>>) (() => this.IsRotatingCharacterElementsByCentroid), ref this._isRotatingCharacterElementsByCentroid, value);
        this.BuildPreviewVisual();
      }
    }

    public bool IsClearingTextOnCreation
    {
      get => this._isClearingTextOnCreation;
      set => this.Set<bool>((Expression<Func<bool>>) (() => this.IsClearingTextOnCreation), ref this._isClearingTextOnCreation, value);
    }

    /// <summary>
    /// Unused by this tool; entities come from BuildEntities, which can produce several.
    /// </summary>
    protected override Entity BuildEntity(IList<Point2d> points) => (Entity) null;

    /// <summary>
    /// With transform false, entities sit at the origin with no rotation, for the preview that
    /// GetTransform positions. With true, they are placed at the center with the rotation, for
    /// adding to the pattern.
    /// </summary>
    private IEnumerable<Entity> BuildEntities(bool transform = true)
    {
      // Falls back to the reference layer when no plotting layer is selected, so a preview can
      // still be built.
      Layer layer = this.GetSelectedPlottingLayer() ?? this.EditingSource.ReferenceLayer;
      ReadOnlyCollection<Layer> empty = new List<Layer>().AsReadOnly();
      Point2d center = new Point2d(this._centerX, this._centerY);
      Font font = new Font(this._fontFamilyName, this._fontSize, this._fontStyle);
      Point2d scale = new Point2d(this._fontScaleX, this._fontScaleY);
      // For blank text, the result is the bounding outline of a placeholder "ABC" at the current
      // height, so the user still sees the size and position.
      if (string.IsNullOrWhiteSpace(this._text))
      {
        Poly2d placeholderBoundingPoly = new TextEntity(layer, empty, Point2d.Zero, 0.0, "ABC", this._height).GetBounds().AsPoly;
        if (transform)
        {
          Transform2d transform2d = new Transform2d();
          // Rotating before translating turns the outline about its own origin and then moves it
          // to the center.
          transform2d.Rotate(this._rotation.ConstrainAngle(true));
          transform2d.Translate(center);
          placeholderBoundingPoly = (Poly2d) placeholderBoundingPoly.Transform((ITransform2d) transform2d).Result;
        }
        yield return (Entity) new PolyEntity(layer, empty, placeholderBoundingPoly);
      }
      else if (this._isCreatingCharacterElements)
      {
        if (this._isUsingSystemFont)
        {
          // When rotating by centroid, the rotation is given to the FontEntity and the characters
          // it produces are used as they are. Otherwise the font entity is unrotated and each
          // character is turned about the text center below.
          double num = this._isRotatingCharacterElementsByCentroid ? this._rotation.ConstrainAngle(true) : 0.0;
          FontEntity fontEntity = transform ? new FontEntity(layer, empty, center, num, this._text, font, scale, true) : new FontEntity(layer, empty, Point2d.Zero, 0.0, this._text, font, scale, true);
          foreach (Entity characterEntity in fontEntity.ToCharacterEntities())
          {
            if (this._isRotatingCharacterElementsByCentroid)
            {
              yield return characterEntity;
            }
            else
            {
              if (transform)
              {
                Transform2d transform2d = new Transform2d();
                // Translating by -center, rotating and translating back turns the character about
                // the text center instead of the canvas origin.
                transform2d.Translate(-center);
                transform2d.Rotate(this._rotation);
                transform2d.Translate(center);
                characterEntity.Transform((ITransform2d) transform2d);
              }
              yield return characterEntity;
            }
          }
        }
        else
        {
          // Built-in-font text is split after the whole text is rotated; the centroid option does
          // not apply here.
          TextEntity textEntity = transform ? new TextEntity(layer, empty, center, this._rotation.ConstrainAngle(true), this._text, this._height) : new TextEntity(layer, empty, Point2d.Zero, 0.0, this._text, this._height);
          foreach (Entity characterEntity in textEntity.ToCharacterEntities())
            yield return characterEntity;
        }
      }
      else if (transform)
        yield return !this._isUsingSystemFont ? (Entity) new TextEntity(layer, empty, center, this._rotation.ConstrainAngle(true), this._text, this._height) : (Entity) new FontEntity(layer, empty, center, this._rotation.ConstrainAngle(true), this._text, font, scale, true);
      else
        yield return !this._isUsingSystemFont ? (Entity) new TextEntity(layer, empty, Point2d.Zero, 0.0, this._text, this._height) : (Entity) new FontEntity(layer, empty, Point2d.Zero, 0.0, this._text, font, scale, true);
    }

    /// <summary>
    /// Rotates about the origin, then translates to the center, which matches the origin layout of
    /// BuildEntities(false).
    /// </summary>
    private SharpDX.Matrix3x2 GetTransform() => SharpDX.Matrix3x2.Rotation((float) this._rotation) * SharpDX.Matrix3x2.Translation((float) this._centerX, (float) this._centerY);

    private void BuildPreviewVisual(bool isVisible = true)
    {
      // Does nothing until the tool is initialized and a tool map exists.
      if (!this.IsInitialized || this.EditingSource.ToolMap == null)
        return;
      List<RenderDescription> list = VisualBuilder.BuildRenderDescriptions(this.EditingSource.ToolMap, this.Brushes.Tools, this.BuildEntities(false), this.GetTransform()).ToList<RenderDescription>();
      list.ForEach((System.Action<RenderDescription>) (d =>
      {
        // Preview elements are dimmed, carry no render flags, and are shown or hidden as
        // requested.
        d.IsVisible = isVisible;
        d.Element.Opacity = (float) DiscreteEntityDimmingOpacity;
        d.Flags = RenderDescriptionFlags.None;
      }));
      // The first build adds the descriptions. Later builds replace the old set on the canvas in
      // one call and then refill the tracked list.
      if (!this._previewRenderDescriptions.Any<RenderDescription>())
      {
        this.Canvas.AddRenderDescriptions((IEnumerable<RenderDescription>) list);
      }
      else
      {
        this.Canvas.ReplaceRenderDescriptions((IEnumerable<RenderDescription>) this._previewRenderDescriptions, (IEnumerable<RenderDescription>) list);
        this._previewRenderDescriptions.Clear();
      }
      this._previewRenderDescriptions.AddRange((IEnumerable<RenderDescription>) list);
    }

    private void SetCenterPoint(Point2d point)
    {
      (Point2d testCenter, double angle, double? guideLineAngle) = this.GetTextLayout(point, this._height);
      // While snapping, the raw point supplied by the snap controller is kept instead of the
      // layout center.
      if (this.SnapController.Mode != null)
        testCenter = point;
      this.Set<double>((Expression<Func<double>>) (() => this.CenterX), ref this._centerX, testCenter.X);
      this.Set<double>((Expression<Func<double>>) (() => this.CenterY), ref this._centerY, testCenter.Y);
      // Rotation follows the guide line only in tangent mode while the view has keyboard focus,
      // with 0 when there is no guide angle; otherwise it is kept.
      this.Set<double>((Expression<Func<double>>) (() => this.Rotation), ref this._rotation, !this._tangentToElement || !this.View.IsKeyboardFocused ? this._rotation : guideLineAngle ?? 0.0);
      if (!this._isUsingSystemFont)
      {
        // Near an entity with a seam, the built-in-font height adopts the layout value when it
        // differs by more than 0.0195, saving the previous height only once. Moving away from such
        // an entity restores that saved height.
        if (this.SelectionAssistant.ClosestEntity?.HasSeam() ?? false)
        {
          if (Math.Abs(this._height - angle) > 0.0195)
          {
            if (this._restoreHeight == 0.0)
              this._restoreHeight = this.Height;
            this.Height = angle;
            // The Height setter has already rebuilt the preview with the new center and rotation,
            // so the transform update below is not needed.
            return;
          }
        }
        else if (this._restoreHeight != 0.0)
        {
          this.Height = this._restoreHeight;
          this._restoreHeight = 0.0;
          return;
        }
      }
      // The usual path only moves existing preview elements instead of rebuilding them; elements
      // that are neither geometry nor bitmap are left as they are.
      SharpDX.Matrix3x2 transform = this.GetTransform();
      foreach (RenderDescription previewRenderDescription in this._previewRenderDescriptions)
      {
        RenderElement element = previewRenderDescription.Element;
        GeometryElement geometryElement;
        if ((object) (geometryElement = element as GeometryElement) == null)
        {
          BitmapElement bitmapElement;
          if ((object) (bitmapElement = element as BitmapElement) == null)
            continue;
          bitmapElement.Transform = transform;
        }
        else
          geometryElement.SetTransform(transform);
      }
    }

    /// <summary>
    /// Entities are only detected, which the tangent and seam logic in SetCenterPoint relies on;
    /// the cursor does not change over them.
    /// </summary>
    public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration()
    {
      AssistantMode = SelectionAssistantMode.DetectionOnly,
      DetectInteractivePoints = false,
      EntityDetectionRange = this.GetSettings<SelectorToolSettings>().EntityDetectionRange,
      DefaultCursor = this.DefaultCursor,
      CursorOnEntityDetection = this.DefaultCursor
    };

    private void FocusPanelContent(ProfileData data)
    {
      // Consumes the skip flag set in View_GotKeyboardFocus and does nothing else for that click.
      if (this._ignoreFocusingPanelContentOnce)
      {
        this._ignoreFocusingPanelContentOnce = false;
      }
      else
      {
        // Before focus moves, the axis-drag and snapping states are left, and continuous rendering
        // is turned back on after snapping is disabled.
        if (this.CurrentState is AxisDrag)
        {
          this.RemoveAxisGuideVisual();
          this.Idle();
        }
        if (this.SnapController.Mode != null)
        {
          this.SnapController.Disable(true);
          this.Canvas.EnableContinuousRendering(true);
        }
        this.Focus();
      }
    }

    /// <summary>
    /// Three left mouse-down profiles: plain, with one Ctrl key, and with one Shift key.
    /// </summary>
    public IEnumerable<Profile> FocusPanelContentProfiles
    {
      get
      {
        yield return (Profile) new MouseProfile(nameof (FocusPanelContent), MouseEvent.MouseDown, MouseButton.Left);
        yield return (Profile) new ModifierMouseProfile(nameof (FocusPanelContent), MouseEvent.MouseDown, MouseButton.Left, (IEnumerable<Key>) new Key[2]
        {
          Key.LeftCtrl,
          Key.RightCtrl
        }, ModifierKeyState.One);
        yield return (Profile) new ModifierMouseProfile(nameof (FocusPanelContent), MouseEvent.MouseDown, MouseButton.Left, (IEnumerable<Key>) new Key[2]
        {
          Key.LeftShift,
          Key.RightShift
        }, ModifierKeyState.One);
      }
    }

    protected override void UpdateCreation(ProfileData data = null)
    {
      base.UpdateCreation(data);
      // Shows a preview that was built hidden in the constructor once updates begin.
      if (this._previewRenderDescriptions.Any<RenderDescription>() && !this._previewRenderDescriptions[0].IsVisible)
        this._previewRenderDescriptions.ForEach((System.Action<RenderDescription>) (d => d.IsVisible = true));
      // The center follows the pointer only when not panning and while the view has keyboard
      // focus.
      if (this.CurrentState is Pan || !this.View.IsKeyboardFocused)
        return;
      this.SetCenterPoint(this.LastMutationCanvasPoint);
      this.UpdateTangentGuideLine(this._height);
    }

    protected override void EnableSnapping()
    {
      // Does nothing when snapping is switched off or already active.
      if (!this.IsSnappingEnabled || this.SnapController.Mode != null)
        return;
      if (this.TangentToElement)
        this.AddTangentGuideLine(this._height);
      this.SnapController.Enable((SnapControllerMode) new CursorPointMode(ModifierFlags.Ctrl));
      // Moves the text to the snap target right away, instead of waiting for the next pointer
      // move.
      this.SetCenterPoint(this.SnapController.TargetCanvasPosition);
      this.UpdateTangentGuideLine(this._height);
    }

    protected override void DisableSnapping()
    {
      if (this.SnapController.Mode == null)
        return;
      this.RemoveTangentGuideLine();
      this.SnapController.Disable(true);
      this.Canvas.EnableContinuousRendering(true);
      // Resets detection so that the closest entity is found again for the plain pointer position.
      this.SelectionAssistant.ClearDetectionState();
      this.SelectionAssistant.Detect((ProfileData) null);
      if (this.View.IsKeyboardFocused)
        this.SetCenterPoint(this.InputEventManager.TrackedCanvasPoint.ToPoint2d());
      this.SetCursor(this.DefaultCursor);
    }

    protected override void EnableAxisDragging()
    {
      // The current pointer position becomes the axis anchor shown by the guide.
      this.LastCreatedPoint = this.InputEventManager.TrackedCanvasPoint.ToPoint2d();
      this.AddAxisGuideVisual(this.LastCreatedPoint);
      this.SnapController.Enable((SnapControllerMode) new CursorPointMode(ModifierFlags.Ctrl));
      this.SetCenterPoint(this.LastMutationCanvasPoint);
      this.CurrentState = new AxisDrag();
    }

    protected override void DisableAxisDragging()
    {
      // Only acts in the AxisDrag state, so a second call is harmless.
      if (!(this.CurrentState is AxisDrag))
        return;
      this.RemoveAxisGuideVisual();
      this.SnapController.Disable(true);
      this.Canvas.EnableContinuousRendering(true);
      this.Idle();
      this.SetCenterPoint(this.LastMutationCanvasPoint);
    }

    protected override void OnSelectedPlottingToolChanged()
    {
      base.OnSelectedPlottingToolChanged();
      if (this.SelectedPlottingTool == null)
        return;
      // Uses the same minimum as the Height setter; with a system font it is raised to 0.5, which
      // equals the 36 minimum font size divided by 72.
      double val2 = this.SelectedPlottingTool.ProcessType == ProcessType.Reference ? 0.0625 : 0.125;
      if (this._isUsingSystemFont)
        val2 = Math.Max(val2, 0.5);
      // Only raises the height to the new minimum, never lowers it, e.g. 0.1 becomes 0.125 for a
      // non-Reference tool.
      this.Set<double>((Expression<Func<double>>) (() => this.Height), ref this._height, Math.Max(this._height, val2));
      this.BuildPreviewVisual();
    }

    protected override void Viewer_ViewChanged(object sender, EventArgs e)
    {
      base.Viewer_ViewChanged(sender, e);
      // Queued so that the update runs after the view change has been processed.
      this.Canvas.QueueDispatch((System.Action) (() => this.UpdateCreation()));
    }

    protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      base.View_GotKeyboardFocus(sender, e);
      if (!this.View.IsMouseOver)
        return;
      // A click that moved focus here is marked, so that FocusPanelContent does not move focus
      // straight back to the panel.
      if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
        this._ignoreFocusingPanelContentOnce = true;
      this.SelectionAssistant.Detect((ProfileData) null);
      this.SetCenterPoint(this.LastMutationCanvasPoint);
    }

    protected override void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      base.View_LostKeyboardFocus(sender, e);
      // With no closest entity, SetCenterPoint restores a saved height and stops following an
      // entity.
      this.SelectionAssistant.ClosestEntity = (Entity) null;
      this.RemoveTangentGuideLine();
    }

    protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
    {
      base.Editor_ChangesCompleted(sender, e);
      if (this.IsAutomaticallyClosing)
        return;
      // After a placement, holding Shift returns the tool to axis dragging for the next placement,
      // unless the tool closes automatically.
      if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        this.CurrentState = new AxisDrag();
    }

    /// <summary>
    /// isCreatingVisualPreview is not used; every click positions the text and rebuilds the
    /// preview.
    /// </summary>
    protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
    {
      this.SetCenterPoint(point);
      this.RebuildVisualPreview();
    }

    protected override void ContinueCreation(Point2d point) => this.EnterCreation(point);

    protected override void ExitCreation(Point2d point)
    {
      // While busy, placement proceeds only in the SnapCursor or AxisDrag states.
      if (this.IsBusy && !(this.CurrentState is SnapCursor) && !(this.CurrentState is AxisDrag))
        return;
      // Trims the stored text first, so whitespace-only text places nothing.
      this.Set<string>((Expression<Func<string>>) (() => this.Text), ref this._text, this._text.Trim());
      if (string.IsNullOrWhiteSpace(this._text))
        return;
      if (this._isCreatingCharacterElements)
      {
        // Character elements are added in one call with one report.
        ReadOnlyCollection<Entity> readOnly = this.BuildEntities().ToList<Entity>().AsReadOnly();
        TextCreationToolReport report = new TextCreationToolReport((IReadOnlyCollection<Entity>) readOnly);
        this.AddEntities(readOnly, report);
      }
      else
      {
        // Without character splitting, BuildEntities yields a single entity.
        Entity entity = this.BuildEntities().First<Entity>();
        TextCreationToolReport report = new TextCreationToolReport(entity);
        this.AddEntity(entity, report);
      }
      if (this._isClearingTextOnCreation)
        this.Set<string>((Expression<Func<string>>) (() => this.Text), ref this._text, string.Empty);
      // Snapping is turned off and then on again on the dispatcher, which restarts it and moves
      // the text to the pointer after the placement.
      if (this.IsAutomaticallyClosing || this.SnapController.Mode == null)
        return;
      this.IsSnappingEnabled = false;
      this.Canvas.QueueDispatch((System.Action) (() =>
      {
        this.IsSnappingEnabled = true;
        this.SnapController.Enable((SnapControllerMode) new CursorPointMode(ModifierFlags.Ctrl));
        this.SetCenterPoint(this.LastMutationCanvasPoint);
      }));
    }

    /// <summary>
    /// Placement happens in ExitCreation; nothing is left to do here.
    /// </summary>
    protected override void EndCreation(ProfileData data)
    {
    }

    public override void Cancel(ProfileData data = null)
    {
      // Closes the tool with Cancel as the reason, without placing anything.
      this.IsCreating = false;
      this.OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Cancel, false));
    }

    protected override bool CanAccept()
    {
      Layer selectedPlottingLayer = this.GetSelectedPlottingLayer();
      if (selectedPlottingLayer == (Layer) null)
        return false;
      // Repeats the minimum from OnSelectedPlottingToolChanged, e.g. a system-font height below
      // 0.5 cannot be accepted.
      double num = this.GetPlottingTool(selectedPlottingLayer).ProcessType == ProcessType.Reference ? 0.0625 : 0.125;
      if (this._isUsingSystemFont)
        num = Math.Max(num, 0.5);
      return !string.IsNullOrWhiteSpace(this._text) && this._height >= num;
    }

    /// <summary>
    /// Places the text at the current center, as a click there would.
    /// </summary>
    protected override void Accept(ProfileData data = null) => this.ExitCreation(new Point2d(this._centerX, this._centerY));

    protected override IEnumerable<object> GetHelpTextItems()
    {
      yield return (object) new HelpTextItem("LMB", Resources.TextCreationToolHelpTextForLmb);
      yield return (object) new HelpTextItem("Ctrl", Resources.TextCreationToolHelpTextForCtrl, (Enum) ModifierFlags.Ctrl);
      yield return (object) new HelpTextItem("Shift", Resources.BarcodeCreationToolHelpTextForShift, (Enum) ModifierFlags.Shift);
      yield return (object) new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
      yield return (object) new HelpTextItem("Esc", Resources.CancelElementCreationHelpText);
    }
  }
}
