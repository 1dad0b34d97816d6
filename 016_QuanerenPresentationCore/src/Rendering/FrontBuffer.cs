/*
 * Wraps a WPF D3DImage shown in an Image control so that a Direct3D 9 surface can be presented on
 * screen. Create builds the image once and assigns it as the Canvas source, BindToBackBuffer
 * attaches a surface pointer, and Update marks the whole image dirty so WPF repaints it. Release
 * detaches the handler, clears the back buffer and drops the image. Every lock attempt waits at
 * most one second, and the work is skipped silently if there is no image, no front buffer or no
 * lock. When the front buffer becomes available again, the handler calls Update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Quaneren.Presentation.Core.Rendering {
    public class FrontBuffer {
        private D3DImage _image;
        /// <summary>
        /// Shared by every TryLock call, so no call here blocks the UI thread for more than one
        /// second.
        /// </summary>
        private readonly Duration _lockTimeout;


        public FrontBuffer(Image canvas) {
            Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            _lockTimeout = new Duration(TimeSpan.FromSeconds(1));
        }

        public Image Canvas { get; }

        /// <summary>
        /// The front buffer can be lost, for example when the device is lost, and comes back later;
        /// repainting at that point restores the displayed content.
        /// </summary>
        private void D3DImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var d3dImage = (D3DImage) sender;
            if (d3dImage.IsFrontBufferAvailable) {
                Update();
            }
        }

        public void Create() {
            // Already created? Do nothing.
            if (_image != null) {
                return;
            }

            // Create and configure Direct3D image.
            _image = new D3DImage();
            _image.IsFrontBufferAvailableChanged += D3DImage_IsFrontBufferAvailableChanged;

            // Assign it to the UI.
            Canvas.Source = _image;
        }

        public void Release() {
            // Done before the null check, so the canvas is cleared even if Create was never
            // called.
            Canvas.Source = null;

            // Already released? Do nothing.
            if (_image == null) {
                return;
            }

            // Detach
            _image.IsFrontBufferAvailableChanged -= D3DImage_IsFrontBufferAvailableChanged;
            if (_image.IsFrontBufferAvailable) {
                if (_image.TryLock(_lockTimeout)) {
                    // Setting a zero pointer drops the image's reference to the Direct3D surface,
                    // so the surface can be released elsewhere.
                    _image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    _image.Unlock();
                }
            }

            _image = null;
        }

        public void BindToBackBuffer(IntPtr surfacePointer) {
            if (_image == null) {
                return;
            }

            if (!_image.IsFrontBufferAvailable) {
                return;
            }

            if (!_image.TryLock(_lockTimeout)) {
                return;
            }

            // The true argument enables software fallback, so the surface can still be shown when
            // hardware rendering is unavailable.
            _image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surfacePointer, true);
            _image.Unlock();
        }

        public void Update() {
            if (_image == null) {
                return;
            }

            if (!_image.IsFrontBufferAvailable) {
                return;
            }

            if (!_image.TryLock(_lockTimeout)) {
                return;
            }

            // Invalidate the whole area
            _image.AddDirtyRect(new Int32Rect(0, 0, _image.PixelWidth, _image.PixelHeight));

            // Unlock and Present!
            _image.Unlock();
        }
    }
}
