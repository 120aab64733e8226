/*
 * Lets the user choose a program, either from a list built from
 * FileOperator.GetProgrammInformation or by browsing to a file, and exposes the choice as
 * ProgrammPath and ProgrammName. Both constructors set up the widgets, seed the current choice and
 * fill the list. Loaded centres the window over the main window and hooks up list selection. Every
 * change to ProgrammPath re-checks the path and enables OK only when it exists on disk. OK, Cancel
 * and Close all play a closing scale animation, and DialogResult is set only when that animation
 * completes.
 */
using System;
using System.IO;
using System.Globalization;

using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Input;

using Microsoft.Win32;

using ToolLibrary;
using UiLibrary;

namespace CaldeLor
{
	public partial class ProgrammSelectDlg : NotifyWindow
	{



		public ProgrammSelectDlg( string path )
		{
			InitializeComponent();

			InitDialog( path );

			this.SourceInitialized += ProgrammSelectDlg_SourceInitialized;
			this.Loaded += ProgrammSelectDlg_Loaded;
			this.Unloaded += ProgrammSelectDlg_Unloaded;

		}


		public ProgrammSelectDlg( string path, string name )
		{
			InitializeComponent();

			InitDialog( path, name );

			this.SourceInitialized += ProgrammSelectDlg_SourceInitialized;
			this.Loaded += ProgrammSelectDlg_Loaded;
			this.Unloaded += ProgrammSelectDlg_Unloaded;

		}



		private void ProgrammSelectDlg_SourceInitialized( object sender, EventArgs e )
		{
			// The opening animation passes 0.0 then 1.0 where the closing calls pass 1.0 then 0.0,
			// all over 250 ms.
			AnimationEffect.ScaleEasingAnimationShow( this, 0.5, 0.5, 0.0, 1.0, 5, new TimeSpan( 0, 0, 0, 0, 250 ), null );
		}

		#region Event Define

		private string _programmName;

		private string _programmPath;

		private void ProgrammSelectDlg_Loaded( object sender, RoutedEventArgs e )
		{
			// Centres the window over the main window, replacing the startup location. For
			// example, a main window at Left 100 with ActualWidth 800 and a dialog Width of 400
			// gives Left = 100 + (800 − 400) / 2 = 300.
			this.Left = Global.MainWndHadle.Left + ( Global.MainWndHadle.ActualWidth - this.Width ) / 2;
			this.Top = Global.MainWndHadle.Top + ( Global.MainWndHadle.ActualHeight - this.Height ) / 2;

			// Subscribed here and removed in Unloaded, so list selections update the fields only
			// while the window is loaded.
			lvProgram.SelectionChanged += new SelectionChangedEventHandler( LvProgram_SelectionChanged );

			// Clicking anywhere on the window with the left button drags it.
			this.MouseDown += new MouseButtonEventHandler(
				( x, y ) =>
				{
					if ( y.LeftButton == MouseButtonState.Pressed )
					{
						this.DragMove();
					}
				} );
		}

		private void ProgrammSelectDlg_Unloaded( object sender, RoutedEventArgs e )
		{
			// Removal works with a new delegate instance because delegates compare equal by target
			// and method.
			lvProgram.SelectionChanged -= new SelectionChangedEventHandler( LvProgram_SelectionChanged );
		}


		private void LvProgram_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			ListView lv = sender as ListView;
			int index = lv.SelectedIndex;
			// An index of -1 is skipped, so clearing the selection after browsing keeps the
			// browsed path. The icon changes only when the entry's file exists.
			if ( -1 != index )
			{
				ProgrammInformation info = ( lv.SelectedItem ) as ProgrammInformation;
				this.ProgrammPath = info.ProgrammPath;
				this.ProgrammName = info.Programm;
				if ( File.Exists( info.ProgrammPath ) )
				{
					imgIcon.Source = FileOperator.GetIcon( info.ProgrammPath );
				}
			}
		}


		public string ProgrammName
		{
			get { return _programmName; }
			set
			{
				if ( _programmName != value )
				{
					_programmName = value;
					NotifyPropertyChanged( "ProgrammName" );
				}
			}
		}

		public string ProgrammPath
		{
			get { return _programmPath; }
			set
			{
				if ( _programmPath != value )
				{
					_programmPath = value;
					NotifyPropertyChanged( "ProgrammPath" );
				}
				// Runs even when the value is unchanged, so assigning the same path still
				// re-evaluates the OK button.
				btnOK.IsEnabled = CheckPath( value );
			}
		}

		private bool CheckPath( string path )
		{
			bool ret = false;
			// A null or empty path always disables OK.
			if ( ( null == path ) || ( 0 == path.Length ) )
			{
				return ret;
			}
			FileInfo fileInfo = new FileInfo( path );
			// The directory flag decides which existence check applies, so an existing folder
			// enables OK just as an existing file does.
			if ( 0 != ( ( int )( fileInfo.Attributes & FileAttributes.Directory ) ) )
			{
				ret = Directory.Exists( path );
			}
			else
			{
				ret = File.Exists( path );
			}
			return ret;
		}

		#endregion

		#region Init Widget



		private void InitDialog( string path )
		{
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			this.btnClose.SetResourceReference( OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground" );
			this.btnClose.SetResourceReference( ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground" );
			this.btnClose.SetResourceReference( Control.ForegroundProperty, "Theme.Color.Foreground" );

			tbPath.IsReadOnly = true;

			tbName.DataContext = this;
			tbPath.DataContext = this;

			tbName.IsReadOnly = true;

			// Init Widget
			if ( ( null != path ) &&  ( 0 != path.CompareTo( "" ) ) )
			{
				this.ProgrammPath = path;
				this.ProgrammName = System.IO.Path.GetFileName( this.ProgrammPath );
				if ( File.Exists( path ) )
				{
					imgIcon.Source = FileOperator.GetIcon( path );
				}
			}
			else
			{
				this.ProgrammPath = "";
				this.ProgrammName = "";
			}

			Dictionary< string, string > dic = FileOperator.GetProgrammInformation();
			List< ProgrammInformation > list = new List< ProgrammInformation >();
			foreach ( KeyValuePair< string, string > each in dic )
			{
				list.Add( new ProgrammInformation( each.Key, each.Value ) );
				// init 
				if ( ( 0 != this.ProgrammPath.Length ) && ( 0 == each.Value.ToLower( CultureInfo.InvariantCulture ).CompareTo( this.ProgrammPath.ToLower( CultureInfo.InvariantCulture ) ) ) )
				{
					this.ProgrammName = each.Key;
				}
			}

			lvProgram.ItemsSource = list;

		}

		private void InitDialog( string path, string name )
		{
			this.btnClose.SetResourceReference( OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground" );
			this.btnClose.SetResourceReference( ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground" );
			this.btnClose.SetResourceReference( Control.ForegroundProperty, "Theme.Color.Foreground" );

			tbName.DataContext = this;
			tbPath.DataContext = this;

			// Init Widget
			if ( ( null != path ) && ( null != name ) && ( 0 != path.CompareTo( "" ) ) )
			{
				this.ProgrammPath = path;
				this.ProgrammName = name;
				if ( File.Exists( path ) )
				{
					imgIcon.Source = FileOperator.GetIcon( path );
				}
			}
			else
			{
				this.ProgrammPath = "";
				this.ProgrammName = "";
			}

			Dictionary<string, string> dic = FileOperator.GetProgrammInformation();
			List<ProgrammInformation> list = new List<ProgrammInformation>();
			foreach ( KeyValuePair< string, string > each in dic )
			{
				list.Add( new ProgrammInformation( each.Key, each.Value ) );
				// init 
				if ( ( 0 == this.ProgrammName.Length ) && ( 0 != this.ProgrammPath.Length ) && ( 0 == each.Value.ToLower( CultureInfo.InvariantCulture ).CompareTo( this.ProgrammPath.ToLower( CultureInfo.InvariantCulture ) ) ) )
				{
					this.ProgrammName = each.Key;
				}
			}

			lvProgram.ItemsSource = list;

		}




		#endregion

		#region Widget Event ( Button )


		private void btnBrowse_Click( object sender, RoutedEventArgs e )
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.RestoreDirectory = true;
			ofd.InitialDirectory = Global.AppDirectory;
			ofd.DefaultExt = ".*";
			ofd.Filter = "File|*.*";
			bool? ret = ofd.ShowDialog();
			if ( true == ret )
			{
				this.ProgrammPath = ofd.FileName;
				this.ProgrammName = System.IO.Path.GetFileName( this.ProgrammPath );
				if ( File.Exists( ofd.FileName ) )
				{
					imgIcon.Source = FileOperator.GetIcon( ofd.FileName );
				}
				// Clears the list selection so no entry appears chosen; the SelectionChanged this
				// raises carries index -1 and is ignored.
				lvProgram.SelectedIndex = -1;
			}
		}

		private void btnOK_Click( object sender, RoutedEventArgs e )
		{
			AnimationEffect.ScaleEasingAnimationShow( this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan( 0, 0, 0, 0, 250 ), QuitWindowScaleAnimation_Completed );
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			AnimationEffect.ScaleEasingAnimationShow( this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan( 0, 0, 0, 0, 250 ), CloseWindowScaleAnimation_Completed );
		}

		#endregion

		#region Widget Event ( Window )
		/// <summary>
		/// Close button click of the dialog.
		/// </summary>
		private void btnClose_Click( object sender, RoutedEventArgs e )
		{
			AnimationEffect.ScaleEasingAnimationShow( this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan( 0, 0, 0, 0, 250 ), CloseWindowScaleAnimation_Completed );
		}

		private void QuitWindowScaleAnimation_Completed( object sender, EventArgs e ) 
		{ 
			// Setting DialogResult closes a window shown with ShowDialog and returns the value to
			// the caller.
			this.DialogResult = true;
		}

		private void CloseWindowScaleAnimation_Completed( object sender, EventArgs e ) 
		{ 
			this.DialogResult = false;
		}


		private void tbPath_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Pressing Enter arrives as the text "\r" and moves focus from the path box to the
			// program list.
			if ((sender is TextBox) && (e.Text == "\r")) 
			{ 
				this.lvProgram.Focus(); 
			}
		}

		#endregion

	}
}
