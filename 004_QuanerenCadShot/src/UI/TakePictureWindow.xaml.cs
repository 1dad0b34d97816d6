/*
 * A dialog that downloads one picture from a camera URL. If the reply is a JPEG, it decodes it
 * into a frozen bitmap and closes with a true dialog result. A dispatcher timer starts the first
 * download once the window is idle, and after an error the URL can be edited and retried. Only one
 * WebClient exists at a time: Start creates it, the completion handler runs on the UI thread and
 * then disposes and clears it, and cancelling ends the dialog through that same handler.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;

using Quaneren.UI;

namespace Quaneren.CadShot.UI
{
	internal partial class TakePictureWindow: Window, IDisposable
	{
		private BitmapSource _source;
		private Uri _uri;
		private WebClient _client;

		internal TakePictureWindow()
		{
			InitializeComponent();

			DispatcherTimer timer = null;
			// The timer starts on construction and fires after 500 ticks (50 microseconds) at
			// application-idle priority. Stopping it inside the callback means Start runs only
			// once from here.
			timer = new DispatcherTimer(new TimeSpan(500L), DispatcherPriority.ApplicationIdle, (s, e) =>
			{
				this.Start();
				timer.Stop();
			}, this.Dispatcher);
			this.buttonRetry.IsEnabled = false;
		}

		#region Properties

		internal bool IsShowingError
		{
			get { return this.errorWrap.IsVisible; }
		}

		internal BitmapSource BitmapSource
		{
			get { return this._source; }
		}

		internal Uri CameraUri
		{
			get { return this._uri; }
			set
			{
				this._uri = value;
				// A null URI is stored but leaves the text box and retry button unchanged.
				if (this._uri != null)
				{
					this.cameraUrl.Text = this._uri.ToString();
					this.cameraUrl.Foreground = Brushes.Black;
					this.buttonRetry.IsEnabled = true;
				}
			}
		}

		#endregion

		private void ShowError(string error)
		{
			this.labelError.Content = error;
			this.errorWrap.Visibility = System.Windows.Visibility.Visible;
			this.buttonRetry.Focus();
		}

		private void Retry_Click(object sender, RoutedEventArgs e)
		{
			this.Start();
			this.errorWrap.Visibility = System.Windows.Visibility.Hidden;
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (this._client != null)
			{
				this.label.Content = "Canceling...";
				this.button.IsEnabled = false;
				this._client.CancelAsync();
			}
		}

		private void Start()
		{
			// Stops a second download from starting while one is still in progress.
			if (this._client != null)
				return;

			this.progress.Value = 0.0;
			this.label.Content = "Capturing image...";
			try
			{
				this._client = new WebClient();
				this._client.DownloadDataCompleted += (s, e) =>
				{
					// Invoke runs the handler on the window's dispatcher thread so that it can
					// touch controls.
					this.Dispatcher.Invoke(new Action<DownloadDataCompletedEventArgs>(HandleDownloadComplete), e);
				};
				this._client.DownloadDataAsync(this.CameraUri);
			}
			catch (Exception ex)
			{
				this._client.Dispose();
				this._client = null;
				this.ShowError(ex.Message);
			}
		}

		private void HandleDownloadComplete(DownloadDataCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				this.DialogResult = false;
				this.Close();
			}
			else if (e.Error != null)
			{
				this.ShowError(e.Error.Message);
			}
			else if (e.Result == null || e.Result.Length == 0)
			{
				this.DialogResult = false;
				this.Close();
			}
			else
			{
				this.LoadResult(e.Result);
			}

			// Runs after every outcome, so a later Start can create a new client.
			this._client.Dispose();
			this._client = null;
		}

		private void LoadResult(byte[] data)
		{
			// jpeg magic header
			if (data.Length > 2 && data[0] == 0xff && data[1] == 0xd8)
			{
				try
				{
					using (MemoryStream ms = new MemoryStream(data))
					{
						this.LoadImage(ms);
					}
				}
				catch (Exception ex)
				{
					this.ShowError(ex.Message);
					return;
				}

				try
				{
					// Saves a copy of the last good image in the logs folder under the data path.
					// A failure to write it does not stop the dialog from succeeding.
					File.WriteAllBytes(Path.Combine(Document.DataPath, @"logs\lastfile.jpg"), data);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}

				this.DialogResult = true;
				this.Close();
			}
			else
			{
				this.ShowError("Camera server returned an error.");
			}
		}

		private void LoadImage(Stream st)
		{
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.StreamSource = st;
			// OnLoad reads the whole stream during EndInit, so the caller can dispose the
			// MemoryStream right after. Freeze lets other threads use the bitmap.
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.EndInit();
			image.Freeze();

			this._source = image;
		}

		private void cameraUrl_TextChanged(object sender, TextChangedEventArgs e)
		{
			Uri uri;
			// Unparsable text keeps the last valid URI in _uri, but it disables retry and turns
			// the text red.
			if (Uri.TryCreate(this.cameraUrl.Text, UriKind.Absolute, out uri))
			{
				this._uri = uri;
				this.buttonRetry.IsEnabled = true;
				this.cameraUrl.Foreground = Brushes.Black;
			}
			else
			{
				this.buttonRetry.IsEnabled = false;
				this.cameraUrl.Foreground = Brushes.Red;
			}
		}

		#region IDisposable members

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && this._client != null)
			{
				this._client.Dispose();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
