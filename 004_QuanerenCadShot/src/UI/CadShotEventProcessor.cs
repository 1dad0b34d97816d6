/*
 * Binds the CadShot editor's menu and toolbar commands to a CadShotView and runs the workflows
 * behind them. These cover camera capture through the calibration-download, picture and deskew
 * dialogs, scanner or file import, PSXML save, camera calibration with backup and restore, and a
 * zipped debug dump. Commands reach these handlers through the UISet attributes and the per-tool
 * bindings built in InitializeCommands, and most handlers act on the View property, whose setter
 * moves the CurrentToolChanged subscription so the toggled tool button follows the attached view.
 * Finish and Cancel set WasCanceled and raise Close; OnClose notifies listeners, may send the
 * project to a host as PSXML, then clears and detaches the view, so View is null afterwards.
 * Saving a calibration is static and takes an error callback, which by default asks for another
 * location and retries.
 */
namespace Quaneren.CadShot.UI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using Quaneren.CadShot.Core;
    using Quaneren.Core;
    using Quaneren.Fugue;
    using Quaneren.Mathematics;
    using Quaneren.Psxml;
    using Quaneren.UI;
    using Quaneren.UI.Wpf;
    
    using Cursor = System.Windows.Input.Cursor;
    using WPoint = System.Windows.Point;

    /// <summary>
    /// Represents a collection of event handlers for the CadShot application.
    /// </summary>
    public class CadShotEventProcessor: CommandCollection
    {
        /// <summary>
        /// Group of length-unit commands, reached through CommandUnits. UpdateToggledUnitCommands
        /// passes it to UISet.ToggleCommand as the set within which the current unit's command is
        /// shown toggled, and ClearCommands empties it together with the base command set.
        /// </summary>
        private readonly HashSet<ICommand> _commandUnits = new HashSet<ICommand>();
        /// <summary>
        /// One RoutedCommand per tool name, added in InitializeCommands; UpdateToggledToolCommands
        /// toggles the current tool's command within this set.
        /// </summary>
        private readonly HashSet<ICommand> _commandTools = new HashSet<ICommand>();
        
        /// <summary>
        /// Backing field for View; change it through the property so the CurrentToolChanged handler
        /// moves with it and is never left attached to an old view.
        /// </summary>
        private CadShotView _view;
        /// <summary>
        /// Backing delegate for the Close event; the accessors replace it with compare-and-swap,
        /// and OnClose reads it once into a local before invoking it.
        /// </summary>
        private EventHandler eventHandler;
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="CadShotEventProcessor"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="CadShotView"/> to control.
        /// </param>
        public CadShotEventProcessor(CadShotView view)
        {
            // Starts out canceled, so a close through Cancel or any path other than Finish reports
            // cancellation; only Finish sets it to false before raising Close.
            this.WasCanceled = true;
            View = view;
            
            // The static Units.Current event would otherwise keep this processor reachable through
            // its handler. The anonymous method captures only the weak reference, not this, so the
            // processor can be collected, and later unit changes skip it once the target is gone.
            WeakReference weakReference = new WeakReference(this);
            Units.Current.LengthUnitsChanged += delegate(object s, EventArgs e)
            {
                if(weakReference.IsAlive)
                {
                    ((CadShotEventProcessor)weakReference.Target).Current_LengthUnitsChanged(s,e);
                }
            };
        }
        #endregion
        
        #region Fields
        /// <summary>
        /// Gets the <see cref="CadShotView"/> associated with this
        /// <see cref="CadShotEventProcessor"/>.
        /// </summary>
        public CadShotView View
        {
            get
            {
                return this._view;
            }
            set
            {
                // Assigning the view that is already attached returns early, so the handler is
                // never subscribed twice to the same view.
                if(this._view == value)
                {
                    return;
                }
                
                //Release old view
                if(this._view != null)
                {
                    // Unhooks the old view first so its tool changes no longer re-toggle this
                    // processor's tool commands.
                    this._view.CurrentToolChanged -=
                        this.View_CurrentToolChanged;
                }
                
                this._view = value;
                
                //Set new view
                if(this._view != null)
                {
                    // From here on the new view's tool changes drive UpdateToggledToolCommands;
                    // assigning null, as OnClose does, leaves no subscription at all.
                    this._view.CurrentToolChanged +=
                        this.View_CurrentToolChanged;
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the <see cref="CadShotView" /> was
        /// canceled before it was finished.
        /// </summary>
        public bool WasCanceled
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the collection of commands associated with choosing a unit.
        /// </summary>
        public ICollection<ICommand> CommandUnits
        {
            get
            {
                return this._commandUnits;
            }
        }
        
        /// <summary>
        /// Gets the collection of commands associated with choosing a tool.
        /// </summary>
        public ICollection<ICommand> CommandTools
        {
            get
            {
                return this._commandTools;
            }
        }
        #endregion
        
        #region Events
        /// <summary>
        /// Occurs when the <see cref="CadShotView" /> is closed.
        /// </summary>
        public event EventHandler Close
        {
            // Lock-free add: combine the new handler with a snapshot of the field, then swap the
            // result in only if the field still holds that snapshot. If another thread changed it
            // in between, CompareExchange returns the newer value, the loop retries with it, and
            // no concurrent subscription is lost.
            add
            {
                EventHandler comparand, orig;
                comparand = this.eventHandler;
                do
                {
                    orig = comparand;
                    EventHandler comb = (EventHandler)Delegate.Combine(
                        orig, value);
                    comparand = Interlocked.CompareExchange(
                        ref this.eventHandler, comb, orig);
                } while(comparand != orig);
            }
            remove
            {
                // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler
                // that was never subscribed leaves the list as it was.
                EventHandler comparand, orig;
                comparand = this.eventHandler;
                do
                {
                    orig = comparand;
                    EventHandler comb = (EventHandler)Delegate.Remove(
                        orig, value);
                    comparand = Interlocked.CompareExchange(
                        ref this.eventHandler, comb, orig);
                } while(comparand != orig);
            }
        }

        /// <summary>
        /// Raises the <see cref="Close"/> event.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs" /> for the event.
        /// </param>
        protected virtual void OnClose(object sender, EventArgs e)
        {
            // Copying the field to a local makes the null check and the call use the same
            // delegate, even if a handler is removed on another thread in between.
            EventHandler handler = this.eventHandler;
            if(handler != null)
            {
                // Listeners run before the host hand-off and before the view is cleared, so they
                // can still read View, its project and WasCanceled.
                handler(sender, e);
            }
            
            //Save PSXML to host, if any
            if(Client.IsHosted && this.View.Project.Patterns.Count > 0)
            {
                PsxmlDom dom = new PsxmlDom();
                try
                {
                    // Same DOM build as SavePsxml, with a cleanup predicate that accepts every
                    // item.
                    dom.SetCleanupPredicate(p => true);
                    dom.BuildDom(this.View.Project, false, true, 0);
                }
                catch(Exception ex)
                {
                    // A failure while building is reported but does not stop the send step below,
                    // which then writes whatever the DOM holds.
                    MessageBox.Show(ex.GetType()+" generating PSXML: "+ex.Message,
                        "CadShot Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                try
                {
                    // The PSXML is written into memory through an invariant-culture writer and
                    // handed to the host as one string; a failure while writing or sending gets
                    // its own message box.
                    using(StringWriter writer =
                        new StringWriter(CultureInfo.InvariantCulture))
                    {
                        using(XmlTextWriter xml = new XmlTextWriter(writer))
                        {
                            dom.WriteXml(xml);
                            Client.SendToHost(writer.ToString());
                        }
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.GetType()+" sending PSXML to host: "+ex.Message,
                        "CadShot Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            
            //Delete registered object
            if(this.View != null)
            {
                // Clearing and then nulling View also runs the property setter, which detaches
                // CurrentToolChanged. After close, update handlers that check for null, such as
                // undo, redo and delete, leave their commands disabled.
                this.View.Clear();
                this.View = null;
            }
        }
        #endregion
        
        #region Settings and UI
        /// <summary>
        /// Loads the UI components.
        /// </summary>
        public override void LoadUI()
        {
            // The base UI is loaded first so UISet and the commands exist before UpdateLoadedSet
            // toggles the current tool and unit.
            base.LoadUI();
            UpdateLoadedSet();
        }

        /// <summary>
        /// Clears the commands.
        /// </summary>
        protected override void ClearCommands()
        {
            // Empties the unit group along with the base commands; the tool set is not touched
            // here.
            base.ClearCommands();
            this._commandUnits.Clear();
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            
            // Tool names can be needed before a view is attached; a throwaway CadShotView supplies
            // them then, and the bindings act on this.View only when they execute.
            CadShotView view = this.View ?? new CadShotView();
            
            //Tools
            foreach(string name in view.Tools)
            {
                // The command takes the tool's name. SetTool below receives c.Name, and
                // FindCommand in UpdateToggledToolCommands looks the command up by the current
                // tool's name, so both rely on the two names being equal.
                RoutedCommand command =
                    new RoutedCommand(name, this.GetType());
                // Per-iteration copy for the closure, so each binding opens the settings of its
                // own tool.
                string name1 = name;
                base.AddBinding(name, new CommandBinding(command,
                    delegate(object s, ExecutedRoutedEventArgs e)
                    {
                        RoutedCommand c = (RoutedCommand)e.Command;
                        // A right-click, signalled by the UISet's RightClickParameter object,
                        // opens this tool's settings instead of selecting the tool.
                        if(e.Parameter == WpfUISet.RightClickParameter)
                        {
                            ShowToolSettings(name1);
                            return;
                        }
                        
                        this.View.SetTool(c.Name);
                    },
                    (s,e) => e.CanExecute = true));
                this.CommandTools.Add(command);
            }
        }
        
        /// <summary>
        /// With a tool name, an editor that does not find it makes this return without showing
        /// anything; with null, as the ToolSettings command passes, the editor is shown without
        /// that check. The dialog is modal and centered on its parent.
        /// </summary>
        private static void ShowToolSettings(string toolName)
        {
            ToolSettingsEditor editor = new ToolSettingsEditor(
                toolName, "CadShot", typeof(EditorView), typeof(EntityTool));
            if(toolName != null && !editor.ToolNameFound)
            {
                return;
            }
            editor.StartPosition =
                System.Windows.Forms.FormStartPosition.CenterParent;
            editor.ShowDialog();
        }
        #endregion
        
        #region UISet
        /// <summary>
        /// Subscribed by the View setter; keeps the toggled tool button in step with the view's
        /// current tool.
        /// </summary>
        private void View_CurrentToolChanged(object sender, EventArgs e)
        {
            UpdateToggledToolCommands();
        }

        /// <summary>
        /// Does nothing without a view; otherwise finds the command named after the current tool
        /// and has UISet show it toggled within the tool group.
        /// </summary>
        void UpdateToggledToolCommands()
        {
            if(this.View == null)
            {
                return;
            }
            string name = this.View.CurrentTool;
            this.UISet.ToggleCommand(base.FindCommand(name), this.CommandTools);
        }
        #endregion
        
        #region Commands
        /// <summary>
        /// Shows the About box.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("About")]
        public void MenuAboutCadShotClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            AboutBox box = new AboutBox();
            box.ShowDialog();
        }

        /// <summary>
        /// Saves the pattern to PSXML
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Save")]
        public void MenuSaveClick(object sender, ExecutedRoutedEventArgs e)
        {
            // OverwritePrompt makes the dialog ask before an existing file is replaced.
            System.Windows.Forms.SaveFileDialog save =
                new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "PSXML Document (*.psxml, *.xml)|*.psxml;*.xml",
                    Title = "Save File As",
                    OverwritePrompt = true,

                };
            
            if(save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only on OK; a cancelled dialog saves nothing.
                SavePsxml(save.FileName);
            }
        }

        /// <summary>
        /// Determines whether a file can be saved.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="CanExecuteRoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Save")]
        public void MenuSaveUpdate(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save and Finished share this rights check; when it fails, WPF disables the command.
            e.CanExecute = PskRights.Current.IsKeyAllowed(
                PskRights.SaveOperation, Guid.Empty);
        }

        /// <summary>
        /// Saves the current view's project to a PSXML file at a location.
        /// </summary>
        /// <param name="fileName">
        /// A <see cref="string"/> that contains the location to save the PSXML.
        /// </param>
        public void SavePsxml(string fileName)
        {
            // Builds from the current view's project, so View must be set; it is null once OnClose
            // has run.
            PsxmlDom dom = new PsxmlDom();
            dom.SetCleanupPredicate(p => true);
            dom.BuildDom(this.View.Project, false, true, 0);
            
            // A null encoding makes XmlTextWriter write UTF-8; disposing it at the end of the
            // using flushes and closes the file.
            using(XmlTextWriter xml2 = new XmlTextWriter(fileName, null))
            {
                dom.WriteXml(xml2);
            }
        }

        /// <summary>
        /// Shows the image source settings dialog.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("ImageSourceSettings")]
        public void MenuSourceClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Owned by the window hosting the view and centered on it; ShowDialog blocks until it
            // closes.
            ImageSourceSettings settings = new ImageSourceSettings
            {
                Owner = Window.GetWindow(this.View),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            settings.ShowDialog();
        }

        /// <summary>
        /// Shows the display settings dialog.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("DisplaySettings")]
        public void MenuDisplaySettingsClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Same ownership and modal display as the image source settings dialog.
            DisplaySettings settings = new DisplaySettings
            {
                Owner = Window.GetWindow(this.View),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            settings.ShowDialog();
        }
        #endregion

        #region ToolBar
        /// <summary>
        /// Follows the workflow for capturing a CadShot image from a camera.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Capture")]
        public void ToolBarCaptureClick(object sender, ExecutedRoutedEventArgs e)
        {
            // The wait cursor is set on the view and as a global override for the whole modal
            // workflow, then both are restored after it returns.
            Cursor backupCursor = this.View.Cursor;
            this.View.Cursor = Cursors.Wait;
            Mouse.OverrideCursor = View.Cursor;
            // The scanner-mode setting chooses WIA scanning over the camera workflow; camera
            // capture passes the configured device and calibration locations and sample size, and
            // asks for the result to be cached.
            if(!Properties.Settings.Default.ScannerMode)
            {
                this.CaptureImage(Properties.Settings.Default.ImageUri,
                    Properties.Settings.Default.CalibrationUri,
                    Properties.Settings.Default.ImageSampleSize, true);
            }
            else
            {
                this.ScanImage();
            }
            this.View.Cursor = backupCursor;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Captures a CadShot image from a camera and calibration.
        /// </summary>
        /// <param name="imageUri">
        /// The <see cref="Uri"/> as a <see cref="string"/> to the image
        /// capture device.
        /// </param>
        /// <param name="calibrationUri">
        /// The <see cref="Uri"/> as a <see cref="string"/> to the calibration
        /// specific to the <paramref name="imageUri"/>.
        /// </param>
        /// <param name="imageSampleSize">
        /// The sample size for the source image.
        /// </param>
        /// <param name="cacheImage">
        /// A <see cref="bool"/> representing whether or not to cache the
        /// resulting image.
        /// <see langword="true"/> to cache; otherwise, <see langword="false"/>.
        /// </param>
        public void CaptureImage(Uri imageUri, Uri calibrationUri,
            int imageSampleSize, bool cacheImage)
        {
            // Each dialog in this workflow is owned by the window hosting the view and centered on
            // it.
            Window window = Window.GetWindow(this.View);
            DownloadDataWindow download = new DownloadDataWindow
            {
                Owner = window,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                CameraUri = calibrationUri,
            };
            // Step one downloads calibration data from calibrationUri; cancelling it ends the
            // workflow through the tail below.
            if(download.ShowDialog() == true)
            {
                TakePictureWindow take;
                take = new TakePictureWindow
                {
                    Owner = window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    CameraUri = imageUri,
                };
                // Step two takes a picture from imageUri.
                if(take.ShowDialog() == true)
                {
                    // Undo history is cleared as soon as a picture is accepted, before deskewing,
                    // so it is cleared even if the deskew dialog is then cancelled.
                    View.EditorView.Document.TaskManager.Clear();

                    DeskewImageWindow deskew;
                    // Step three deskews the picture using the downloaded calibration data and the
                    // sample size; the dialog produces the CadShotImage.
                    deskew = new DeskewImageWindow(take.BitmapSource,
                        download.CalibrationData, imageSampleSize)
                    {
                        Owner = window,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    if(deskew.ShowDialog() == true)
                    {
                        CadShotImage image = deskew.Image;
                        // SetImage already requeries command state, so the success path returns
                        // without the closing tail below.
                        SetImage(image);
                        if(cacheImage)
                        {
                            OperationWindow wait = new OperationWindow
                            {
                                Owner = window,
                                WindowStartupLocation =
                                    WindowStartupLocation.CenterOwner,
                            };
                            // The cache write runs while the operation window shows its message.
                            wait.ShowDialog(()=>CacheImage(image), "Caching image...");
                        }
                        return;
                    }
                }
            }
            // Reached whenever one of the three dialogs is cancelled; closes the download window
            // and makes WPF re-evaluate CanExecute.
            download.Close();
            CommandManager.InvalidateRequerySuggested();
        }
        
        /// <summary>
        /// Writes fixed file names under Document.DataPath with FileMode.Create, so each capture
        /// replaces the previous cache and only the latest one is kept.
        /// </summary>
        private static void CacheImage(CadShotImage image)
        {
            using(FileStream stream = new FileStream(
                System.IO.Path.Combine(Document.DataPath, "lastimage.bmp"),
                FileMode.Create))
            {
                // A single-frame BMP of the image as captured, before deskewing.
                new BmpBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(image.OriginalImage) },
                }.Save(stream);
            }
            
            using(FileStream stream = new FileStream(
                Path.Combine(Document.DataPath, "lastimage_deskewed.bmp"),
                FileMode.Create))
            {
                new BmpBitmapEncoder
                {
                    // The deskewed image goes to its own file in the same way.
                    Frames = { BitmapFrame.Create(image.DeskewedImage) },
                }.Save(stream);
            }

            // The calibration used for this image is stored beside the two bitmaps.
            image.CalibrationData.StoreCalibration(new Uri(
                System.IO.Path.Combine(Document.DataPath, "lastcals.dat")));
        }

        /// <summary>
        /// Scans an image into CadShot.
        /// </summary>
        public void ScanImage()
        {
            // The WIA acquire dialog is a COM call; MessageFilter is registered around it and
            // revoked after a successful acquire.
            WIA.CommonDialog scanner = new WIA.CommonDialogClass();
            MessageFilter.Register();
            WIA.ImageFile image = null;
            try
            {
                image = scanner.ShowAcquireImage(
                    WIA.WiaDeviceType.ScannerDeviceType,
                    WIA.WiaImageIntent.GrayscaleIntent,
                    WIA.WiaImageBias.MaximizeQuality,
                    WIA.FormatID.wiaFormatBMP, true, true, true);
            }
            catch(COMException ex)
            {
                // A COM error whose message contains this code gets a fixed message; any other COM
                // error shows its own text. Either way nothing is imported.
                if(ex.Message.Contains("0x80210015"))
                {
                    MessageBox.Show("No scanners available.",
                        "Scanning Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Scanning Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            MessageFilter.Revoke();
            
            // No image means nothing was acquired; the view is left unchanged.
            if(image == null)
            {
                return;
            }

            string imageFile = Path.Combine(Document.DataPath,
                "fromscanner.bmp");
            // Removes the previous scan before saving the new one; File.Delete does nothing when
            // the file is absent.
            File.Delete(imageFile);
            image.SaveFile(imageFile);

            BitmapFrame bitmap;
            using(FileStream stream = File.OpenRead(imageFile))
            {
                // OnLoad decodes every pixel now, so the frame stays usable after the stream is
                // closed below.
                bitmap =
                    BitmapFrame.Create(stream, BitmapCreateOptions.None,
                        BitmapCacheOption.OnLoad);
                stream.Close();
            }
            // Scans have no camera calibration, so one is built from the pixel size and
            // resolution; a 2550 by 3300 scan at 300 DPI gives calibration data for those values.
            CalibrationData cals = new CalibrationData(bitmap.PixelWidth,
                bitmap.PixelHeight, bitmap.DpiX, bitmap.DpiY);
            // Freezing makes the frame immutable before it is wrapped by the transform.
            bitmap.Freeze();
            
            //Deskew
            var transform = new TransformedBitmap(bitmap,
                new ScaleTransform(-1,1));
            transform.Freeze();
            CadShotImage cadImage =
                new CadShotImage(transform, transform, cals);
            SetImage(cadImage);
        }

        /// <summary>
        /// Imports an image from a file.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Import")]
        public void ImportImage(object sender, ExecutedRoutedEventArgs e)
        {
            // The wait cursor covers the file dialog and decoding.
            Cursor backupCursor = this.View.Cursor;
            this.View.Cursor = Cursors.Wait;
            Mouse.OverrideCursor = View.Cursor;
            
            System.Windows.Forms.OpenFileDialog open =
                new System.Windows.Forms.OpenFileDialog
                {
                    Filter =
                        "JPEG (*.jpg, *.jpeg)|*.jpg;*.jpeg|Bitmap (*.bmp)|*.bmp|All files (*.*)|*.*",
                    RestoreDirectory = true,
                };
            
            // A cancelled dialog restores the cursor and leaves the view untouched.
            if(open.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                this.View.Cursor = backupCursor;
                Mouse.OverrideCursor = null;
                return;
            }
            // OpenFile opens the chosen file for reading; the result is used as a FileStream.
            using(FileStream stream = (FileStream)open.OpenFile())
            {
                if(stream == null)
                {
                    return;
                }
                
                BitmapFrame bitmap;
                try
                {
                    // OnLoad decodes fully before the stream is closed; a decoding failure is
                    // reported, the cursor restored, and nothing changes.
                    bitmap =
                        BitmapFrame.Create(stream, BitmapCreateOptions.None,
                            BitmapCacheOption.OnLoad);
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.GetType()+" reading image: "+ex.Message,
                        "Import Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    this.View.Cursor = backupCursor;
                    Mouse.OverrideCursor = null;
                    return;
                }
                stream.Close();
                
                PixelFormat format = bitmap.Format;
                // Only 24 or 32 bits per pixel are accepted; an 8-bit grayscale JPEG or a 1-bit
                // BMP is rejected with a message and the view keeps its current image.
                if(format.BitsPerPixel != 24)
                {
                    if(format.BitsPerPixel != 32)
                    {
                        MessageBox.Show("24-bit or 32-bit color depth required.",
                            "Import Error", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        this.View.Cursor = backupCursor;
                        Mouse.OverrideCursor = null;
                        return;
                    }
                }
                
                // Calibration comes from pixel size and DPI, as for scans, and the decoded bitmap
                // is used for both original and deskewed images without the mirroring ScanImage
                // applies.
                CalibrationData cals = new CalibrationData(bitmap.PixelWidth,
                    bitmap.PixelHeight, bitmap.DpiX, bitmap.DpiY);
                CadShotImage image = new CadShotImage(bitmap, bitmap, cals);
                // The undo history is cleared only once the chosen file has been decoded and
                // accepted.
                View.EditorView.Document.TaskManager.Clear();
                SetImage(image);
            }
            
            this.View.Cursor = backupCursor;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Dumps debug information to a predefined directory.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("DebugDump")]
        public void DebugDump(object sender, ExecutedRoutedEventArgs e)
        {
            // Asks for the zip file that receives the dump; cancelling does nothing.
            System.Windows.Forms.SaveFileDialog save =
                new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "ZIP files (*.zip)|*.zip",
                    Title = "Save File As",
                    OverwritePrompt = true,
                };
                    
            if(save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Cursor backupCursor = this.View.Cursor;
                this.View.Cursor = Cursors.Wait;
                Mouse.OverrideCursor = View.Cursor;
                
                //Does directory exist?
                string dirName = Path.Combine(Path.GetTempPath(), "CadShot",
                    "Debug");
                try
                {
                    if(Directory.Exists(dirName))
                    {
                        // Recursive delete; a failure here is reported and the dump continues.
                        Directory.Delete(dirName, true);
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Error wiping debug directory: "+ex.Message,
                        "Debug Dump Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                
                //Create debug directory
                try
                {
                    Directory.CreateDirectory(dirName);
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Error creating debug directory: "+ex.Message,
                        "Debug Dump Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                
                //Dump images
                if(this._view.HasImage)
                {
                    using(FileStream stream =
                        new FileStream(Path.Combine(dirName, "original.jpg"), FileMode.Create))
                    {
                        new BmpBitmapEncoder
                        {
                            Frames =
                            {
                                BitmapFrame.Create(
                                    this._view.CalibratedImage.OriginalImage),
                            },
                        }.Save(stream);
                    }

                    //Dump cals
                    CalibrationData cals = View.CalibrationData;
                    try
                    {
                        // The serializer is built for the runtime type of the calibration data, so
                        // the XML reflects that type's public members.
                        System.Xml.Serialization.XmlSerializer formatter =
                            new System.Xml.Serialization.XmlSerializer(
                                cals.GetType());
                        using(FileStream stream = new FileStream(
                            Path.Combine(dirName, "cals.xml"), FileMode.Create))
                        {
                            formatter.Serialize(stream, cals);
                        }
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show("Error dumping cals.xml: "+ex.Message,
                            "Debug Dump Error", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    
                    try
                    {
                        cals.StoreCalibration(new Uri(
                            Path.Combine(dirName, "cals.dat")));
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show("Error dumping cals.dat: "+ex.Message,
                            "Debug Dump Error", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }

                    try
                    {
                        cals.WriteCalibrationPoints(
                            Path.Combine(dirName, "dots.psxml"));
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show("Error dumping dots.pxsml: "+ex.Message,
                            "Debug Dump Error", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }

                // Patterns are written through SavePsxml only when the view has edges.
                if(_view.HasEdges)
                {
                    SavePsxml(Path.Combine(dirName, "patterns.psxml"));
                }
                
                //Backup config
                File.Copy(Assembly.GetExecutingAssembly().Location+".config",
                    Path.Combine(dirName, "app.config"), true);
                try
                {
                    // Opening the per-user roaming and local configuration resolves the
                    // user.config path; the file is copied only if it exists.
                    System.Configuration.Configuration config =
                        System.Configuration.ConfigurationManager.OpenExeConfiguration(
                            System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
                    
                    string userFile = config.FilePath;
                    if(userFile != null && File.Exists(userFile))
                    {
                        File.Copy(userFile, Path.Combine(dirName,
                            "user.config"), true);
                        
                    }
                }
                catch(System.Configuration.ConfigurationException ex)
                {
                    // When that configuration fails to load, the exception still names the file,
                    // so a damaged user config is copied into the dump as well.
                    string userFile = ex.Filename;
                    if(userFile != null && File.Exists(userFile))
                    {
                        File.Copy(userFile, Path.Combine(dirName,
                            "user.config"), true);
                    }
                }
                
                //Compress directory
                using(FileStream destination =
                    File.Create(save.FileName))
                {
                    using(ICSharpCode.SharpZipLib.Zip.ZipOutputStream output =
                        new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(destination))
                    {
                        try
                        {
                            // Level 9 is maximum compression. Directory.GetFiles is not recursive,
                            // so only files directly in the staging folder are archived, each
                            // stored flat under its file name.
                            output.SetLevel(9);
                            string[] fileNames = Directory.GetFiles(dirName);
                            foreach(string fileName in fileNames)
                            {
                                FileInfo fi = new FileInfo(fileName);
                    
                                ICSharpCode.SharpZipLib.Zip.ZipEntry entry =
                                    new ICSharpCode.SharpZipLib.Zip.ZipEntry(
                                        Path.GetFileName(fileName));
                                // Each entry keeps the file's last-write time and length.
                                entry.DateTime = fi.LastWriteTime;
                                entry.Size = fi.Length;
                                output.PutNextEntry(entry);
                    
                                using(FileStream st = File.OpenRead(fileName))
                                {
                                    st.CopyTo(output);
                                }
                                output.CloseEntry();
                            }
                            // IsStreamOwner makes Close also close the destination file; the
                            // enclosing using blocks then dispose streams that are already closed.
                            output.IsStreamOwner = true;
                            output.Close();
                        }
                        catch(Exception ex)
                        {
                            MessageBox.Show("Error dumping dots.pxsml: "+ex.Message,
                                "Debug Dump Error", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                    }
                }
                
                // The cursor is restored once the archive is written.
                this.View.Cursor = backupCursor;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Backs up the current calibration data to a file.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("BackupCals")]
        public void BackupCalibration(object sender, ExecutedRoutedEventArgs e)
        {
            // Proposes cals.dat in a fixed folder as the backup target.
            System.Windows.Forms.SaveFileDialog save =
                new System.Windows.Forms.SaveFileDialog
                {
                    Title = "Save Calibration Data File",
                    InitialDirectory = @"C:\ProgramData\Quaneren\CadShot",
                    FileName = "cals.dat",
                    DefaultExt = ".dat",
                };

            if(save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Uri location = new Uri(save.FileName);

                try
                {
                    // Reads the calibration from the configured CalibrationUri, not from the view,
                    // and writes a copy to the chosen file; any failure is reported and the
                    // success message is skipped.
                    CalibrationData cals =
                        CalibrationData.LoadCalibration(
                            Properties.Settings.Default.CalibrationUri);
                    cals.StoreCalibration(location);
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.GetType()
                            +" while storing calibration: "+ex.Message,
                        "Calibration Backup", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                MessageBox.Show("Backup complete.", "Calibration Backup",
                    MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Restores calibration data from a file.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("RestoreCals")]
        public void RestoreCalibration(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open =
                new System.Windows.Forms.OpenFileDialog
                {
                    Title = "Restore Calibration Data File",
                    FileName = "cals.dat",
                    DefaultExt = ".dat",
                };

            if(open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The reverse of backup: loads the chosen file and writes it straight over the
                // configured CalibrationUri, without the overwrite prompt SaveCalibration gives.
                Uri location = new Uri(open.FileName);
                
                try
                {
                    CalibrationData cals =
                        CalibrationData.LoadCalibration(location);
                    cals.StoreCalibration(Properties.Settings.Default.CalibrationUri);
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.GetType()
                         +" while restoring calibration: "+ex.Message,
                        "Calibration Restore Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }
                
                MessageBox.Show("Restore complete.", "Calibration Restore",
                    MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Finishes the image processing.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Finished")]
        public void ToolBarAcceptPerimeterClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Same path as the public Finish, guarded by the rights check in the update handler
            // below.
            Finish();
        }

        /// <summary>
        /// Determines whether a file can be saved.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="CanExecuteRoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Finished")]
        public void ToolBarAcceptPerimeterUpdate(object sender,
            CanExecuteRoutedEventArgs e)
        {
            // Same rights check as Save, so Finished is disabled whenever saving is not allowed.
            e.CanExecute = PskRights.Current.IsKeyAllowed(
                PskRights.SaveOperation, Guid.Empty);
        }

        /// <summary>
        /// Raises the <see cref="Close"/> event.
        /// </summary>
        public void Finish()
        {
            // Count() enumerates the perimeter; zero means no outline was traced.
            if(this.View.Perimeter.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(
                    "No perimeter was defined, would you like to return the " +
                    "photo outline as the pattern outline?", "Confirmation",
                    MessageBoxButton.YesNo, MessageBoxImage.Question,
                    MessageBoxResult.No);
                // Yes adds the table bounds as a polygon and closes as finished; No returns
                // without closing and leaves WasCanceled as it was, so the editor stays open.
                if(result == MessageBoxResult.Yes)
                {
                    this.View.AddTableBoundsAsPoly();
                    this.WasCanceled = false;
                    OnClose(this, EventArgs.Empty);
                }
            }
            else
            {
                this.WasCanceled = false;
                // A traced perimeter closes as finished straight away.
                OnClose(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Cancel the view.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Cancel")]
        public void ToolBarFinishedCancelClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            Cancel();
        }
        
        /// <summary>
        /// Cancels the current <see cref="CadShotView"/>.
        /// </summary>
        public void Cancel()
        {
            // Marks the session canceled before Close is raised, so listeners see it; OnClose
            // still sends PSXML to a host when hosted and patterns exist.
            this.WasCanceled = true;
            OnClose(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Returns the image as the perimeter
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("ReturnPhoto")]
        public void ToolbarReturnPhoto_Click(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Adds the table bounds before Finish, which then checks the perimeter as usual.
            View.AddTableBoundsAsPoly();
            Finish();
        }

        /// <summary>
        /// Calibrates the camera.
        /// </summary>
        [UISetCommand("Calibrate")]
        public void MenuCalibrateClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Uses the configured camera and calibration locations; errors while saving go to
            // HandleCalibrationException, which asks for another location.
            Calibrate(Properties.Settings.Default.ImageUri,
                Properties.Settings.Default.CalibrationUri,
                HandleCalibrationException);
        }
        
        /// <summary>
        /// Calibrates the camera at a location.
        /// </summary>
        public static void Calibrate(Uri imageUri, Uri calibrationUri,
            Action<CalibrationData, Uri, Exception> saveCalibrationErrorHandler)
        {
            // The parameter dialog edits properties directly through SelectedObject; any result
            // other than Cancel continues.
            UserCalibrationProperties properties =
                new UserCalibrationProperties();
            CalibrationParameters settings = new CalibrationParameters
            {
                SelectedObject = properties
            };
            if(settings.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                // The user confirms the calibration chart is in place before the picture is taken;
                // Cancel ends here.
                MessageBoxResult message = MessageBox.Show(
                    "When the calibration chart is in place and ready for a " +
                    "picture, press OK", "Calibrate",
                    MessageBoxButton.OKCancel);
                if(message == MessageBoxResult.OK)
                {
                    TakePictureWindow take = new TakePictureWindow
                    {
                        CameraUri = imageUri
                    };
                    if(take.ShowDialog() == true)
                    {
                        //Get properties
                        Digitizer digi = new Digitizer();
                        // These fixed values overwrite whatever the dialog set for the same fields
                        // before the calibration data is built.
                        properties.WatchdogTimeout = 15;
                        properties.KeyClip = 0.5;
                        properties.InvertClip = 0.5;
                        properties.ColorMode = 1;
                        properties.CameraHeightIsValid = true;
                        CalibrationData cals = new CalibrationData(properties);
                        // The raw calibration bytes are also written to Data_dump.dat in the data
                        // folder before they are handed to the digitizer.
                        byte[] calData = cals.GetRawData();
                        BinaryWriter dump =
                            new BinaryWriter(
                                File.OpenWrite(Path.Combine(
                                    Document.DataPath, "Data_dump.dat")));
                        dump.Write(calData);
                        dump.Close();
                        
                        // The digitizer receives the initial calibration, then the picture as raw
                        // pixel data with its width, height and bits per pixel; an
                        // ArgumentException from the image step is reported and ends calibration.
                        digi.SetCalibration(calData);
                        
                        try
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                            digi.SetImage(
                                           Utilities.GetImageData(take.BitmapSource),
                                           take.BitmapSource.PixelWidth,
                                           take.BitmapSource.PixelHeight,
                                           take.BitmapSource.Format.BitsPerPixel);
                            Mouse.OverrideCursor = null;
                        }
                        catch(ArgumentException ex)
                        {
                            MessageBox.Show("Error: "+ex.Message,
                                "Calibration Error", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }
                        
                        // The user picks two points on the picture; cancelling returns without
                        // saving anything.
                        TwoPointSelection picker = new TwoPointSelection();
                        picker.SetImage(take.BitmapSource);
                        if(picker.ShowDialog() == true)
                        {
                            Point2d point1 = picker.FirstPoint;
                            Point2d point2 = picker.SecondPoint;
                            try
                            {
                                Mouse.OverrideCursor = Cursors.Wait;
                                // The digitizer calibrates from the two points, and its result is
                                // read back and replaces cals, so the checks and saves below use
                                // the new calibration.
                                digi.Calibrate(point1, point2);
                                
                                //Check calibration
                                calData = digi.GetCalibration();
                                cals = new CalibrationData(calData);
                                // Warns if fewer circles were found than the maximum on either
                                // axis; 14 of 15 horizontal with all vertical found still warns,
                                // and calibration is still reported complete and saved.
                                if(cals.NumberOfCirclesX <
                                    cals.MaximumHorizontalCircles
                                    || cals.NumberOfCirclesY <
                                        cals.MaximumVerticalCircles)
                                {
                                    MessageBox.Show("Warning: Calibration did not find all circles:\n"
                                            +"X: "+cals.NumberOfCirclesX
                                                .ToString(CultureInfo.CurrentCulture)+"\n"
                                            +"Y: "+cals.NumberOfCirclesY
                                                .ToString(CultureInfo.CurrentCulture));
                                }
                                MessageBox.Show("Calibration Complete",
                                    "CadShot Calibration", MessageBoxButton.OK);
                            }
                            catch(InvalidOperationException ex)
                            {
                                // An InvalidOperationException is reported and nothing is saved;
                                // the finally block clears the cursor on both paths.
                                MessageBox.Show("Calibration failed with error:\n"+ex.Message);
                                return;
                            }
                            finally
                            {
                                Mouse.OverrideCursor = null;
                            }
                        }
                        else
                        {
                            return;
                        }
                        
                        try
                        {
                            // Keeps a local copy in the data folder; a failure is reported but the
                            // save to calibrationUri below still goes ahead.
                            cals.StoreCalibration(new Uri(
                                Path.Combine(Document.DataPath, "cals.dat")));
                        }
                        catch(Exception ex)
                        {
                            MessageBox.Show(ex.GetType()+
                                " backing up calibration data. Make sure the program is installed correctly.",
                                "CadShot Calibration Error", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                        
                        // SaveCalibration asks before overwriting and routes storage errors to the
                        // callback.
                        SaveCalibration(cals, calibrationUri,
                            saveCalibrationErrorHandler);
                        return;
                    }
                    // Closes the picture window when taking the picture was cancelled.
                    take.Close();
                }
            }
        }
        
        /// <summary>
        /// Undoes the last action.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Undo")]
        public void ToolBarEditUndoClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Acts through the editor view's task manager, whose state the update handler reads.
            View.EditorView.Undo();
        }

        /// <summary>
        /// Determines whether the last action can be undone.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="CanExecuteRoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Undo")]
        public void MenuEditUndoUpdate(object sender,
            CanExecuteRoutedEventArgs e)
        {
            if(this.View != null)
            {
                // Without a view, CanExecute keeps its default of false.
                e.CanExecute = this.View.EditorView.Document.TaskManager.CanUndo;
            }
        }
        
        /// <summary>
        /// Redoes the last undone action.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Redo")]
        public void ToolBarEditRedoClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.EditorView.Redo();
        }

        /// <summary>
        /// Determines whether the last undone action can be redone.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="CanExecuteRoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("Redo")]
        public void MenuEditRedoUpdate(object sender,
            CanExecuteRoutedEventArgs e)
        {
            if(this.View != null)
            {
                // As for undo, no view leaves redo disabled.
                e.CanExecute = this.View.EditorView.Document.TaskManager.CanRedo;
            }
        }

        /// <summary>
        /// Copies the selected entities.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetBinding("Copy", typeof(ApplicationCommands))]
        public void MenuEditCopyClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.EditorView.CopySelectedEntities();
        }

        /// <summary>
        /// Cuts the selected entities.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetBinding("Cut", typeof(ApplicationCommands))]
        public void MenuEditCutClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.EditorView.CutSelectedEntities();
        }

        /// <summary>
        /// Pastes copied entities into the current pattern.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetBinding("Paste", typeof(ApplicationCommands))]
        public void MenuEditPasteClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.EditorView.PasteEntities();
        }

        /// <summary>
        /// Determines whether deletion is possible.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="CanExecuteRoutedEventArgs" /> for the event.
        /// </param>
        [UISetBinding("Delete", typeof(ApplicationCommands))]
        public void MenuEditDeleteUpdate(object sender,
            CanExecuteRoutedEventArgs e)
        {
            if(this.View != null)
            {
                // Delete is enabled only when at least one entity of the new pattern is selected.
                e.CanExecute = this.View.EditorView.NewPattern.Entities.Selected.Any();
            }
        }

        /// <summary>
        /// Deletes the selected entities.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetBinding("Delete", typeof(ApplicationCommands))]
        public void MenuEditDeleteClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.EditorView.DeleteSelectedEntities();
        }

        /// <summary>
        /// Shows the settings for the selected tool.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("ToolSettings")]
        public void ToolBarOptionsToolSettingsClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // Null opens the tool settings editor without the tool-name check.
            ShowToolSettings(null);
        }

        /// <summary>
        /// Zooms the view to display all entities.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetCommand("ZoomFullScreen")]
        public void ToolBarZoomAllClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            View.ZoomAll();
        }
        #endregion

        /// <summary>
        /// Brings the toggled tool and unit commands in line with current state once the UI has
        /// loaded.
        /// </summary>
        void UpdateLoadedSet()
        {
            this.UpdateToggledToolCommands();
            UpdateToggledUnitCommands();
        }
        
        /// <summary>
        /// Reached through the weak-reference subscription made in the constructor.
        /// </summary>
        void Current_LengthUnitsChanged(object sender, EventArgs e)
        {
            UpdateToggledUnitCommands();
        }

        void UpdateToggledUnitCommands()
        {
            // The unit command is found by the current LengthUnits value's ToString name and shown
            // toggled within CommandUnits.
            ICommand current = this.FindCommand(Units.Current.LengthUnits.ToString());
            this.UISet.ToggleCommand(current, this.CommandUnits);
        }

        /// <summary>
        /// Changes the type of units used by the current application.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs" /> for the event.
        /// </param>
        [UISetEnumCommand(typeof(LengthUnits), Collection="CommandUnits")]
        public void MenuUnitsClick(object sender,
            ExecutedRoutedEventArgs e)
        {
            // The executed command's registered name is parsed back into a LengthUnits value by
            // name; a null or empty name does nothing. Re-toggling the menu is left to
            // Current_LengthUnitsChanged.
            string name = base.FindCommandName(e.Command);
            if(!string.IsNullOrEmpty(name))
            {
                try
                {
                    LengthUnits units = (LengthUnits)Enum.Parse(
                        typeof(LengthUnits), name);
                    Units.Current.LengthUnits = units;
                }
                catch(FormatException)
                {
                }
            }
        }

        /// <summary>
        /// Forwards to the view, then asks WPF to re-run CanExecute handlers so commands that
        /// depend on the image update.
        /// </summary>
        internal void SetImage(CadShotImage source)
        {
            View.SetImage(source);
            CommandManager.InvalidateRequerySuggested();
        }

        #region SaveCalibration
        /// <summary>
        /// Saves the calibration to a location.
        /// </summary>
        public static void SaveCalibration(CalibrationData data, Uri location,
            Action<CalibrationData, Uri, Exception> errorHandler)
        {
            //Test for an existing calibration at that location
            if(location.IsFile && File.Exists(location.LocalPath))
            {
                //Confirm overwrite
                MessageBoxResult result = MessageBox.Show("Calibration file already exists. Overwrite?",
                    "CadShot Calibration", MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                // No keeps the existing file and returns; Yes falls through to the store below.
                if(result == MessageBoxResult.No)
                {
                    return;
                }
            }
            else
            {
                // Reached for non-file URIs and for file URIs whose file does not exist yet; a
                // HEAD request probes the location, and a response means something is already
                // there, so the user is asked first.
                WebRequest request = WebRequest.Create(location);
                request.Method = "HEAD";
                try
                {
                    request.GetResponse().Close();
                    MessageBoxResult result = MessageBox.Show("Calibration file already exists. Overwrite?",
                        "CadShot Calibration", MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    if(result == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                catch(WebException ex)
                {
                    //This could be okay
                    if(!ex.Message.Contains("404")
                        && !ex.Message.Contains("Could not find file"))
                    {
                        // A message containing "404" or "Could not find file" counts as nothing
                        // being there, as a missing local file can produce, and the store proceeds
                        // without a prompt; other web errors and I/O errors go to the error
                        // handler.
                        errorHandler(data, location, ex);
                    }
                }
                catch(IOException ex)
                {
                    errorHandler(data, location, ex);
                }
            }
            
            try
            {
                // Stores at the requested location; I/O and web failures are passed to the error
                // handler with the data and location.
                data.StoreCalibration(location);
            }
            catch(IOException ex)
            {
                errorHandler(data, location, ex);
            }
            catch(WebException ex)
            {
                errorHandler(data, location, ex);
            }
        }

        private static void HandleCalibrationException(CalibrationData data,
            Uri location, Exception exception)
        {
            // Default error handler: reports the failure and asks for another file. Choosing one
            // retries SaveCalibration with this same handler, so repeated failures keep prompting
            // until the user cancels.
            MessageBox.Show(
                exception.GetType()+" storing calibration to '"+location+"': "
                +exception.Message+"\n Please select a different location.",
                "Calibration Error", MessageBoxButton.OK, MessageBoxImage.Error);
            System.Windows.Forms.SaveFileDialog save =
                new System.Windows.Forms.SaveFileDialog
                {
                    Title = "Save Calibration Data File",
                    FileName = "cals.dat",
                    DefaultExt = ".dat",
                };
            
            if(save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Uri newLocation = new Uri(save.FileName);
                SaveCalibration(data, newLocation, HandleCalibrationException);
                // The setting is pointed at the new location after the retry returns.
                Properties.Settings.Default.CalibrationUri = newLocation;
            }
        }
        #endregion
    }
}
