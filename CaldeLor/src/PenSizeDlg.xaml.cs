/*
 * Shows a small window at a given screen point where the user sets a pen or eraser size with a
 * slider. The constructor fills in the label, the position, the width and the slider. When the
 * window loses activation, a worker thread posts back to the application dispatcher. That posted
 * call reports the slider value through ContextMenuClosed and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Threading;

using UiLibrary;
using ToolLibrary;

namespace CaldeLor
{
	public partial class PenSizeDlg : Window
	{
		#region Event Define

		/// <summary>
		/// Receives the slider's value at the moment the dialog closes.
		/// </summary>
		public delegate void ContextMenuClosedEvent(double value);

		#endregion

		#region Variate Define

		public enum PenMode
		{
			Pen,
			Eraser
		}

		#endregion

        #region Callback Property Define

        public ContextMenuClosedEvent ContextMenuClosed;

        #endregion

        #region Construct

        public PenSizeDlg( System.Windows.Point point, int penSize, PenMode mode, int width = 300 )
		{
			InitializeComponent();

            SourceInitialized += PenSizeDlg_SourceInitialized;

			InitDialog( point, penSize, mode, width );

			Deactivated += PenSizeDlg_Deactivated;
		}

		#endregion

		#region Window Event

		private void PenSizeDlg_SourceInitialized( object sender, EventArgs e )
		{
            
		}

		private void PenSizeDlg_Deactivated(object sender, EventArgs e)
		{
			// Unsubscribed first so the close sequence is started only once for this window.
			Deactivated -= PenSizeDlg_Deactivated;
			Thread threadClose = new Thread( new ThreadStart( ThreadClose ) );
			threadClose.Start();
		}

		#endregion

		#region Init Widget

		private void InitDialog( Point point, int penSize, PenMode mode, int width = 300 )
		{
			// A mode other than Pen or Eraser leaves the label prefix unset.
			if ( PenMode.Pen == mode )
			{
				lbPenSize.SetResourceReference( LabelEx.PrefixProperty, "LangKey.Pen" );
			}
			else if ( PenMode.Eraser == mode )
			{
				lbPenSize.SetResourceReference( LabelEx.PrefixProperty, "LangKey.Eraser" );
			}

			this.Left = point.X;
			this.Top = point.Y;

			this.Width = width;

			// Maximum is set before Value so that a penSize up to 100 is not coerced against the
			// slider's earlier maximum; larger sizes end up at 100.
			sliderPenSize.Maximum = 100;
			sliderPenSize.Value = ( double )penSize;
		}




		#endregion

        #region Callback Function

        private void ThreadClose()
        {
            // The window and the slider may only be touched on the UI thread, so the work is
            // posted to the dispatcher; the callback receives the value before Close runs.
            System.Windows.Application.Current.Dispatcher.BeginInvoke( new Action( ( ) =>
            {
                if( this.ContextMenuClosed != null )
                {
                    this.ContextMenuClosed( sliderPenSize.Value );
                }
                this.Close();
            } ) );
        }
        #endregion

        #region Widget Event

        private void sliderSize_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
		}

		#endregion
	}

}
