/*
 * Exposes a COM object whose Run shows a CadShotWindow modally. When the window closes with
 * patterns in its project, the project becomes PSXML text raised through DataEvent to connected
 * COM clients, with failures shown in message boxes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using Quaneren.CadShot.UI;
using Quaneren.Psxml;
using System.IO;
using System.Xml;

namespace Quaneren.CadShot.Com
{
	[ComSourceInterfaces ( typeof(IDataEvent) )]
	[ComVisible ( true )]
	[Guid ( "5A0E8E3B-7C11-4A3E-9B58-2F6C1D4E7A91" )]
	[ProgId ( "Quaneren.CadShot.Com.Server" )]
	[ClassInterface ( ClassInterfaceType.None )]
	[ComDefaultInterface ( typeof(ICadShot) )]
	public class Server : StandardOleMarshalObject, ICadShot
	{
		/// <summary>
		/// Set by Run, read by OnClosing.
		/// </summary>
		CadShotWindow w;
		
		public Server ()
		{
		}
		
		public void Run ()
		{
			w = new CadShotWindow ();
			w.Closing += OnClosing;
			w.ShowDialog ();
		}
		
		void OnClosing ( object sender, CancelEventArgs e )
		{
			w.Closing -= OnClosing;
			
			// An empty project produces no PSXML and no event.
			if ( w.Project.Patterns.Count > 0 )
			{
				PsxmlDom dom = new PsxmlDom ();
				
				try
				{
					// Pass a predicate that keeps everything:
					dom.SetCleanupPredicate ( p => true );
					dom.BuildDom ( w.Project, false, true, 0 );
				}
				catch ( Exception ex )
				{
					MessageBox.Show ( ex.GetType () + " generating PSXML: " + ex.Message, "CadShot Error",
					                  MessageBoxButton.OK, MessageBoxImage.Error );
				}
				
				try
				{
					using ( StringWriter sw = new StringWriter () )
					{
						using ( XmlTextWriter tw = new XmlTextWriter ( sw ) )
						{
							dom.WriteXml ( tw );
						}
						
						// Disposing tw at the inner using's end flushes all XML into sw before it
						// is read.
						FireDataEvent ( sw.ToString () );
					}
				}
				catch ( Exception ex )
				{
					MessageBox.Show ( ex.GetType () + " sending PSXML to COM client: " + ex.Message, "CadShot Error",
					                  MessageBoxButton.OK, MessageBoxImage.Error );
				}
			}
		}

		protected virtual void FireDataEvent ( string data )
		{
			// The local copy keeps the null check and call on one delegate.
			var handler = DataEvent;

			if ( handler != null )
				handler(data);
		}

		/// <summary>
		/// Matched by name to IDataEvent.DataEvent, so COM sinks receive it.
		/// </summary>
		public event DataEventDelegate DataEvent;
	}
}
